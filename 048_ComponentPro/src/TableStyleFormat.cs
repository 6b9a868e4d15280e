/*
 * TableStyleFormat is a format with five table-style keys, read and written through typed
 * properties over the base indexer. c_ZQ2 supplies each key's default value, and c_VFX reports
 * whether a key is set. Getters unbox to fixed types, so each key must hold the matching boxed
 * type.
 */
using System;

using ComponentPro.Word;

internal class TableStyleFormat: ComponentPro.Word.FormatBase
{
    #region Property
    internal const int FontSizeKey = 1;
    internal const int BoldKey = 2;
    internal const int ItalicKey = 3;
    internal const int HeadingRowKey = 4;
    internal const int RowAlignmentKey = 5;
    internal bool IsBold
    {
        get { return (bool)this.GetStyleValue(BoldKey); }
        set { this.SetStyleValue(BoldKey, value); }
    }
    internal bool IsItalic
    {
        get { return (bool)this.GetStyleValue(ItalicKey); }
        set { this.SetStyleValue(ItalicKey, value); }
    }

    internal bool IsHeadingRow
    {
        get { return (bool)this.GetStyleValue(HeadingRowKey); }
        set { this.SetStyleValue(HeadingRowKey, value); }
    }

    internal float FontSize
    {
        get { return (float)this.GetStyleValue(FontSizeKey); }
        set { this.SetStyleValue(FontSizeKey, value); }
    }

    internal RowAlignment Alignment
    {
        get { return (RowAlignment)this.GetStyleValue(RowAlignmentKey); }
        set { this.SetStyleValue(RowAlignmentKey, value); }
    }
    #endregion

    #region Constructers and Functions
    internal TableStyleFormat(WordDocument document) :
        base(document)
    {
    }

    /// <summary>
    /// Calls EnsureUpdated before reading the base indexer.
    /// </summary>
    internal Object GetStyleValue(int key)
    {
        EnsureUpdated(key);
        return this[key];
    }

    internal void SetStyleValue(int key, Object value)
    {
        this[key] = value;
    }
    internal void EnsureUpdated(int key)
    {
        if (IsPropertyUpdated(key) == true)
        {
        }
    }

    /// <summary>
    /// True only when the key is set on this format.
    /// </summary>
    internal override bool c_VFX(int key)
    {
        if (HasKey(key))
            return true;
        return false;
    }

    /// <summary>
    /// Defaults are: font size -1f, bold false, italic false, heading row true, alignment Left. Any
    /// other key throws NotImplementedException.
    /// </summary>
    internal override Object c_ZQ2(int key)
    {
        Object val = null;
        switch (key)
        {
            default: throw new NotImplementedException();
            case FontSizeKey: val = -1f; break;
            case BoldKey: val = false; break;
            case ItalicKey: val = false; break;
            case HeadingRowKey: val = true; break;
            case RowAlignmentKey: val = RowAlignment.Left; break;
        }
        return val;
    }
    #endregion
}
