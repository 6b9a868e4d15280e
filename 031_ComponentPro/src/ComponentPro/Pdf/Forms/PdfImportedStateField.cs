/*
 * Shared base for check-box and radio-style fields whose widgets switch between an on-state name
 * and Off. The constructor builds items through the subclass's CreateItem, one per kid widget or
 * one over the field dictionary. Setting an item's Checked calls SyncSiblingItems, so items
 * sharing its on-state name follow it and the rest are cleared; isSyncingItems keeps the nested
 * setters from looping. GetOnStateName supplies the on-state name throughout, while
 * EnsureAppearanceDictionaries and DrawStateAppearance build and paint the per-state appearance
 * streams.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.Pdf.Xfa;
using ComponentPro.Pdf.Objects;
using ComponentPro.Pdf.Graphics;
using System.ComponentModel;

namespace ComponentPro.Pdf.Forms
{
    /// <summary>
    /// Abstract class for external state fields.
    /// </summary>
    public abstract class PdfImportedStateField : PdfImportedStyledField
    {
        #region Fields
        /// <summary>
        /// Supplied by the subclass so its indexer can return the subclass item type; holds one
        /// item per kid, or a single item when there are no Kids.
        /// </summary>
        private PdfImportedStateItemCollection stateItems;
        /// <summary>
        /// Set while SyncSiblingItems updates sibling items, so that Checked setters called from inside the
        /// loop do not start another pass.
        /// </summary>
        private bool isSyncingItems; // no recursive calls for internal itteration and changing state
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Called from the base constructor, so an override runs before the subclass's own
        /// constructor body and cannot rely on state set there.
        /// </summary>
        internal abstract PdfImportedStateItem CreateItem(int index, PdfDictionaryObject widget);
        #endregion

        #region Public/Protected Properties

        /// <summary>
        /// Gets a collection of <see cref="PdfImportedStateItem"/> states of the field.
        /// </summary>
        /// <value>
        /// A collection of <see cref="PdfImportedStateItem"/> states of the field.
        /// </value>
        public PdfImportedStateItemCollection Items { get { return stateItems; } }
        #endregion

        #region .ctor

        internal PdfImportedStateField(PdfDictionaryObject dictionary, PdfCrossTable crossTable, PdfImportedStateItemCollection items)
            : base(dictionary, crossTable)
        {
            #region Input Validation
            if (crossTable == null) { throw new ArgumentNullException("crossTable"); }
            if (dictionary == null) { throw new ArgumentNullException("dictionary"); }
            if (items == null) { throw new ArgumentNullException("items"); }
            #endregion
            // With Kids, item i wraps the i-th kid widget. Without them, the field dictionary
            // serves as its only widget at index 0, so Items is not empty in that case.
            PdfArrayObject kids = Kids; stateItems = items;
            if (kids != null)
            {
                for (int i = 0; i < kids.Count; i++)
                {
                    PdfDictionaryObject kidWidget = crossTable.GetObject(kids[i]) as PdfDictionaryObject;
                    PdfImportedStateItem item = CreateItem(i, kidWidget);
                    stateItems.Add(item);
                }
            }
            else
            {
                PdfImportedStateItem singleItem = CreateItem(0, dictionary);
                stateItems.Add(singleItem);
            }
        }//end_ctor
        #endregion

        #region Private/Internal Methods

        /// <summary>
        /// Uses the item's widget, or the field dictionary when item is null. Returns null when N
        /// is not a dictionary or holds no stream under the chosen name, and the caller then draws
        /// nothing.
        /// </summary>
        private PdfTemplate GetStateTemplate(CheckBoxState state, PdfImportedStateItem item)
        {
            PdfDictionaryObject widget = (item != null ? item.DictionaryObject : DictionaryObject);
            // Only Checked selects the on-state name; every other state draws the Off stream.
            string stateName = (state == CheckBoxState.Checked ? GetOnStateName(widget, CrossTable) : "Off");
            PdfDictionaryObject appearance = PdfCrossTable.Resolve(widget["AP"]) as PdfDictionaryObject;
            PdfDictionaryObject normal = PdfCrossTable.Resolve(appearance["N"]) as PdfDictionaryObject;
            PdfStreamObject stream = (normal != null ? PdfCrossTable.Resolve(normal[stateName]) as PdfStreamObject : null);
            PdfTemplate template = null;
            if (stream != null) { template = new PdfTemplate(stream); }
            return template;
        }

        /// <summary>
        /// Sets (checks/unchaeck) check box and radio buttons according to status value.
        /// </summary>
        /// <param name="value"> Status of button field status. </param>
        protected void SetCheckedStatus(bool value)
        {
            // Field-level counterpart of an item's SetChecked, used when there are no items. V and
            // AS are written on the field dictionary itself, and unchecking removes V without
            // checking which state it named.
            bool isChecked = value;
            if (isChecked)
            {
                string stateName = GetOnStateName(DictionaryObject, CrossTable);
                DictionaryObject.SetName("V", stateName);
                DictionaryObject.SetEntry("AS", new PdfNameObject(stateName));
            }
            else
            {
                DictionaryObject.RemoveEntry("V");
                DictionaryObject.SetEntry("AS", new PdfNameObject("Off"));
            }
            Changed = true;
        }

        /// <summary>
        /// A non-Off AS wins. Otherwise the first key of the normal appearance dictionary that is
        /// not Off is taken, in the dictionary's key order. Example: AS /Off with N keys Off and
        /// Yes gives Yes. An empty string comes back when neither source names a state.
        /// </summary>
        internal static string GetOnStateName(PdfDictionaryObject dictionary, PdfCrossTable crossTable)
        {
            string stateName = string.Empty;
            PdfNameObject name = null;
            if (dictionary.ContainsKey("AS"))
            {
                name = crossTable.GetObject(dictionary["AS"]) as PdfNameObject;
                if (name != null && name.Value != "Off") { stateName = name.Value; }
            }
            if (stateName == string.Empty && dictionary.ContainsKey("AP"))
            {
                PdfDictionaryObject appearance = crossTable.GetObject(dictionary["AP"]) as PdfDictionaryObject;
                if (appearance.ContainsKey("N"))
                {
                    PdfReferenceObject normalReference = crossTable.ToReference(appearance["N"]);
                    PdfDictionaryObject normal = crossTable.GetObject(normalReference) as PdfDictionaryObject; List<object> names = new List<object>();
                    foreach (PdfNameObject key in normal.Keys) { names.Add(key); }
                    for (int i = 0, count = names.Count; i < count; i++)
                    {
                        name = names[i] as PdfNameObject;
                        if (name.Value != "Off") { stateName = name.Value; break; }
                    }
                }
            }
            return stateName;
        }

        /// <summary>
        /// Items other than the source follow it: one with the same on-state name is set to
        /// isChecked, any other is unchecked. Example: on-states A, B, A; checking item 0 (A)
        /// unchecks item 1 and checks item 2. Each item.Checked setter re-enters here through
        /// SetChecked, and the flag turns those inner calls into no-ops.
        /// </summary>
        internal void SyncSiblingItems(PdfImportedStateItem source, string stateName, bool isChecked)
        {
            if (!isSyncingItems)
            {
                isSyncingItems = true;
                for (int i = 0, count = Items.Count; i < count; i++)
                {
                    PdfImportedStateItem item = Items[i];
                    if (item != source)
                    {
                        bool sameState = (GetOnStateName(item.DictionaryObject, CrossTable) == stateName);
                        // The setter skips read-only fields and items already in the requested
                        // state.
                        item.Checked = !sameState ? false : isChecked;
                    }
                }
                isSyncingItems = false;
            }
        }

        /// <summary>
        /// Fills in normal and down appearance dictionaries for a widget that already has AP with
        /// N. When N or D does not resolve to a dictionary, it is replaced by one holding an Off
        /// stream and a stream under the on-state name, both sized to the item or field bounds.
        /// Existing dictionaries are kept.
        /// </summary>
        internal void EnsureAppearanceDictionaries(PdfDictionaryObject widget, PdfImportedCheckBoxItem item)
        {
            if (widget != null && widget.ContainsKey("AP"))
            {
                PdfDictionaryObject appearance = CrossTable.GetObject(widget["AP"]) as PdfDictionaryObject;
                if (appearance != null && appearance.ContainsKey("N"))
                {
                    string stateName = string.Empty;
                    if (item != null)
                    {
                        stateName = GetOnStateName(item.DictionaryObject, item.CrossTable);
                    }
                    else
                    {
                        stateName = GetOnStateName(DictionaryObject, CrossTable);
                    }

                    RectangleF bounds = (item == null ? Bounds : item.Bounds);
                    // N may be a single stream rather than a per-state dictionary; that fails the
                    // cast and is rebuilt.
                    PdfObject entry = PdfCrossTable.Resolve(appearance["N"]);
                    PdfDictionaryObject normal = entry as PdfDictionaryObject; PdfTemplate normalOn; PdfTemplate normalOff;
                    if (normal == null)
                    {
                        normal = new PdfDictionaryObject();
                        normalOn = new PdfTemplate(bounds.Size);
                        normalOff = new PdfTemplate(bounds.Size);
                        DrawStateAppearance(normalOn.Graphics, CheckBoxState.Checked, item);
                        DrawStateAppearance(normalOff.Graphics, CheckBoxState.Unchecked, item);
                        normal.SetEntry("Off", new PdfReferenceHolderObject(normalOff));
                        normal.SetEntry(stateName, new PdfReferenceHolderObject(normalOn));
                        appearance["N"] = new PdfReferenceHolderObject(normal);
                    }
                    entry = PdfCrossTable.Resolve(appearance["D"]);
                    PdfDictionaryObject down = entry as PdfDictionaryObject;
                    if (down == null)
                    {
                        down = new PdfDictionaryObject();
                        PdfTemplate downOn = new PdfTemplate(bounds.Size);
                        PdfTemplate downOff = new PdfTemplate(bounds.Size);
                        DrawStateAppearance(downOn.Graphics, CheckBoxState.PressedChecked, item);
                        DrawStateAppearance(downOff.Graphics, CheckBoxState.PressedUnchecked, item);
                        down.SetEntry("Off", new PdfReferenceHolderObject(downOff));
                        down.SetEntry(stateName, new PdfReferenceHolderObject(downOn));
                        appearance["D"] = new PdfReferenceHolderObject(down);
                    }
                }
                widget.SetEntry("AP", appearance);
            }
        }

        /// <summary>
        /// Draws the stored stream for the requested state at the widget location: zero inside a
        /// template, the page position when flattening. If no stream exists, only the drawing mode
        /// is set.
        /// </summary>
        internal void DrawStateAppearance(PdfGraphics graphics, CheckBoxState state, PdfImportedStateItem item)
        {
            PdfImportedStyledField.WidgetGraphicsProperties properties; GetGraphicsProperties(out properties, item);
            if (!Flatten) { properties.Bounds.Location = PointF.Empty; }
            FieldPaintParams itemProperties = new FieldPaintParams(properties.Bounds, properties.BackBrush, properties.ForeBrush, properties.BorderPen, properties.BorderStyle, properties.BorderWidth, properties.ShadowBrush, properties.Rotation);
            graphics.DrawingState.SetMode(FieldGraphicsMode.c_APB);
            PdfTemplate template = GetStateTemplate(state, item);
            if (template != null)
            {
                RectangleF bounds = (item == null ? Bounds : item.Bounds);
                graphics.DrawPdfTemplate(template, properties.Bounds.Location);
            }
        }
        #endregion
    }//end_class PdfImportedStateField

    #region Child Class

    /// <summary>
    /// Represents check box and radio button state items (widget).
    /// </summary>
    public class PdfImportedStateItem : PdfImportedFieldItem
    {
        /// <summary>
        /// Gets or sets the value indicating whether the check field item is checked or not.
        /// </summary>
        /// <value>
        /// 	A <see cref="System.Boolean"/> value that represents check box value. If it set to <c>true</c>,
        /// check box is shown as checked, if it set to <c>false</c> check box is shown as unchecked.
        /// </value>
        /// <seealso cref="PdfImportedFormField.ReadOnly">PdfImportedFormField.ReadOnly property</seealso>
        public bool Checked
        {
            // An explicit AS decides, and anything but Off counts as checked. Without AS, the item
            // is checked when the field's V equals this widget's on-state name.
            get
            {
                bool isChecked = false;
                PdfNameObject appearanceState = PdfCrossTable.Resolve(DictionaryObject["AS"]) as PdfNameObject;
                if (appearanceState == null)
                {
                    PdfNameObject fieldValue = PdfImportedField.GetFieldEntry(OwnerField.DictionaryObject, OwnerField.CrossTable, "V", false) as PdfNameObject;
                    if (fieldValue != null) { isChecked = fieldValue.Value == PdfImportedStateField.GetOnStateName(DictionaryObject, CrossTable); }
                }
                else { isChecked = appearanceState.Value != "Off"; }
                return isChecked;
            }
            set
            {
                // Ignored on read-only fields. Writing the current value does nothing, which also
                // stops the sibling updates driven by SyncSiblingItems.
                if ((eFieldFlags.ReadOnly & (eFieldFlags)Field.Flags) == 0)
                {
                    if (value != Checked) { SetChecked(value); }
                }
            }
        }

        internal PdfImportedStateItem(PdfImportedStyledField field, int index, PdfDictionaryObject dictionary) : base(field, index, dictionary) { }

        private void SetChecked(bool value)
        {
            bool isChecked = value;
            string stateName = PdfImportedStateField.GetOnStateName(DictionaryObject, CrossTable);
            (OwnerField as PdfImportedStateField).SyncSiblingItems(this, stateName, value);
            if (isChecked)
            {
                // The fallback only applies to AS and V here; SyncSiblingItems has already been given the
                // empty name.
                if (stateName == null || stateName == string.Empty) { stateName = "Yes"; }
                // Checking writes the name to the field's V and to this widget's AS and V.
                OwnerField.DictionaryObject.SetName("V", stateName);
                DictionaryObject.SetEntry("AS", new PdfNameObject(stateName));
                DictionaryObject.SetEntry("V", new PdfNameObject(stateName));
            }
            else
            {
                // Unchecking clears the field's V only when it names this widget's on-state, so
                // turning off an item that is not the selected one leaves the selection in place.
                PdfNameObject fieldValue = PdfCrossTable.Resolve(OwnerField.DictionaryObject["V"]) as PdfNameObject;
                if (fieldValue != null && stateName == fieldValue.Value) { OwnerField.DictionaryObject.RemoveEntry("V"); }
                DictionaryObject.SetEntry("AS", new PdfNameObject("Off"));
            }
            OwnerField.Changed = true;
        }
    }//end_class PdfImportedStateItem

    /// <summary>
    /// Represents the collection of PdfImportedStateItem objects (widgets).
    /// </summary>
    public class PdfImportedStateItemCollection : Tables.PdfCollectionBase
    {
        /// <summary>
        /// Gets the <see cref="PdfImportedStateItem"/> at the specified index.
        /// </summary>
        public PdfImportedStateItem this[int index]
        {
            get
            {
                // An item of another type comes back as null through the cast.
                if (index < 0 || index >= Count) { throw new IndexOutOfRangeException("index"); }
                return List[index] as PdfImportedStateItem;
            }
        }

        /// <summary>
        /// Determines the index of a specific widget in the collection.
        /// </summary>
        /// <param name="item"><see cref="PdfImportedStateItem"/> to locate.</param>
        /// <returns>The index of <paramref name="item"/> if found in the collection; otherwise, -1.</returns>
        internal int IndexOf(PdfImportedStateItem item) { return List.IndexOf(item); }
        internal void Add(PdfImportedStateItem item)
        {
            // Null items are refused, so each stored entry is non-null.
            if (item == null) { throw new NullReferenceException("item"); }
            List.Add(item);
        }//end_c_WD
    }//end_class PdfImportedStateItemCollection
    #endregion
}//end_namespace ComponentPro.Pdf.Forms
