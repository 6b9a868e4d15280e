/*
 * A Windows Forms label that draws up to three text slots (main, sub 1 and sub 2) over a filled,
 * optionally bordered background, and reports text, colour and visibility changes over the
 * remote-access channel. Appearance setters change the shared UILabelProperties object and then
 * call Repaint, unless layout is suspended. Repaint throws away the cached BackgroundImage and
 * runs UIBeginPaint again. UIBeginPaint builds an off-screen bitmap in a fixed order: background,
 * then fill and border (FastDraw, or SlowDraw and Draw for translucent fills), then text through
 * DrawString. It keeps a copy as BackgroundImage, so later paints do nothing until the next
 * Repaint. Clicks reach subscribers through UIBaseSelected, and RegisterEvent publishes the same
 * delegate field to the event broker.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Agilent.Instrumentation.Framework.Core.UI.UITitleLayer;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.Remote;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.EventBroker;

namespace Agilent.Instrumentation.Framework.UI.UILabel
{
    /// <summary>
    /// Label control showing a main text and two sub texts.
    /// </summary>
    public class UILabel : UIBase
    {
        #region Class Variables
        /// <summary>
        /// Properties object given to the constructor. Setters change this object in place, and
        /// every drawing step reads its fill, border and text entries, so what it holds decides
        /// what is painted.
        /// </summary>
        private UILabelProperties m_thisProperties;
        /// <summary>
        /// Backing delegate for UILabel_Click. UIBaseSelected invokes it, and RegisterEvent,
        /// UnRegisterEvents and Dispose pass it by ref to the event broker.
        /// </summary>
        private System.EventHandler m_uiLabelClick;
        /// <summary>
        /// Color.Empty means the label has no colour of its own: PaintBackground then copies the
        /// parent's background image or colour under the label instead.
        /// </summary>
        private Color m_controlBackColor = Color.Empty;
        /// <summary>
        /// Width in pixels of a solid start-colour band drawn before the gradient; 0 means the
        /// gradient starts at the edge. Example, horizontal, 100 px wide, start 10 and end 5: band
        /// 0..10, gradient from x=10 with width 85, end band from x=95 with width 5.
        /// </summary>
        private int m_startOffsetValue = 0;
        /// <summary>
        /// Width in pixels of the solid end-colour band after the gradient, measured back from the
        /// far edge; it is paired with m_startOffsetValue.
        /// </summary>
        private int m_endOffsetValue = 0;
        /// <summary>
        /// Horizontal inset DrawString uses only for text entries without a TextBoxSize; changing
        /// it does not repaint.
        /// </summary>
        private int m_xPadding = 5;
        /// <summary>
        /// Vertical inset for the same default text rectangles; with the value 1, a 40-pixel-high
        /// label gives a 38-pixel text area.
        /// </summary>
        private int m_yPadding = 1;

        /// <summary>
        /// Texts returned by the MainText, SubText1 and SubText2 getters; DrawString also
        /// overwrites them from LayerTexts entries that have no TextBoxSize.
        /// </summary>
        private string m_mainText;
        private string m_subText1;
        private string m_subText2;

        /// <summary>
        /// While true, appearance setters store their value but skip Repaint; clearing it through
        /// UISuspendLayout triggers a single repaint.
        /// </summary>
        private bool m_suspendLayout = false;

        /// <summary>
        /// Broker key in the form "Form.Name.Click", set by RegisterEvent; it stays empty until
        /// then, and UnRegisterEvents uses whatever it holds.
        /// </summary>
        private string m_EventStringData = string.Empty;
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Copies size, enabled, visible, tab order and back colour from the properties, then seeds
        /// the three text fields from LayerTexts. No painting happens here; the first render
        /// happens on UIBeginPaint.
        /// </summary>
        public UILabel(UILabelProperties p)
            : base(p)
        {
            m_thisProperties = p;
            Size = p.Size;
            UIEnabled = p.Enabled;
            UIVisible = p.Visible;
            TabIndex = p.TabIndex;

            m_controlBackColor = p.ControlBackColor;

            // Default display
            if (m_thisProperties.LayerTexts != null)
            {
                // Each entry fills the slot of its type, so when two entries share a type the
                // later one wins; entries of any other type are ignored here.
                foreach (LText lText in m_thisProperties.LayerTexts)
                {
                    switch (lText.TextBoxType)
                    {
                        case LTextType.MAIN: m_mainText = lText.Text; break;
                        case LTextType.SUB1: m_subText1 = lText.Text; break;
                        case LTextType.SUB2: m_subText2 = lText.Text; break;
                    }
                }
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Add and remove are Synchronized, which locks on this instance, so concurrent subscribers
        /// cannot lose updates to m_uiLabelClick. The event fires from UIBaseSelected.
        /// </summary>
        public event System.EventHandler UILabel_Click
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add                          // register the method
            {
                this.m_uiLabelClick += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove                          // unregister the method
            {
                this.m_uiLabelClick -= value;
            }
        }
        #endregion

        #region Properties
        #region BackColor
        /// <summary>
        /// The setter acts only when the value differs. UpdateBackColor copies the colour into the
        /// fill's SolidColor, so it becomes the fill colour and not just the control colour.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    UpdateBackColor();

                    // The remote message is sent only when the channel is connected, the remote
                    // side asks for change responses, and FeedbackOnUIChanges is set. Example:
                    // container "C", form "F", name "L", white: "C:F:L -1", since white's ARGB
                    // value is -1.
                    if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges && FeedbackOnUIChanges)
                    {
                        string name = FormName + ":" + Name;
                        RemoteAccessLoader.remote.EventTrigger(TriggerType.LabelBackColor, base.getCurrentAttachedContainer(this) + ":" + name + " " + BackColor.ToArgb());
                    }
                }
            }
        }
        #endregion
        #region BorderColor
        /// <summary>
        /// Returns Color.Empty when there is no LayerBorder. The setter then does nothing, so
        /// setting a colour cannot create a border.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                if (m_thisProperties.LayerBorder != null)
                    return m_thisProperties.LayerBorder.Color;
                else
                    return Color.Empty;
            }
            set
            {
                if (m_thisProperties.LayerBorder != null && m_thisProperties.LayerBorder.Color != value)
                {
                    m_thisProperties.LayerBorder.Color = value;
                    if (!m_suspendLayout) Repaint();
                }
            }
        }
        #endregion
        #region ControlBackColor
        /// <summary>
        /// Setting Color.Empty switches the background back to the parent's image or colour on the
        /// next render.
        /// </summary>
        public Color ControlBackColor
        {
            get
            {
                return m_controlBackColor;
            }
            set
            {
                if (m_controlBackColor != value)
                {
                    m_controlBackColor = value;
                    if (!m_suspendLayout) Repaint();
                }
            }
        }
        #endregion
        #region Enabled
        /// <summary>
        /// Hides the base Enabled. It repaints only when a render is already cached, and disabled
        /// rendering uses gray fill and border and DarkGray text. Code that sets Enabled through a
        /// base-type reference skips this repaint.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                if (base.Enabled != value)
                {
                    base.Enabled = value;
                    if (BackgroundImage != null) Repaint();
                }
            }
        }
        #endregion
        #region Event String
        /// <summary>
        /// Read-only key produced by RegisterEvent.
        /// </summary>
        public string EventString
        {
            get { return m_EventStringData ; }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Exposes the live properties object itself, so edits made through it bypass the setters
        /// and are not painted until the next Repaint.
        /// </summary>
        public UILabelProperties Properties
        {
            get
            {
                return m_thisProperties;
            }
        }
        #endregion
        #region MainText
        /// <summary>
        /// The setter stores the value, writes it into the MAIN entry of LayerTexts through
        /// UpdateText (which creates the entry if missing and repaints), and then reports all three
        /// texts remotely.
        /// </summary>
        public override string MainText
        {
            get { return m_mainText; }
            set
            {
                if (m_mainText != value)
                {
                    m_mainText = value;
                    UpdateText(m_mainText, LTextType.MAIN);

                    if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges && FeedbackOnUIChanges)
                    {
                        string name = FormName + ":" + Name;
                        string subText1 = string.Empty;
                        string subText2 = string.Empty;
                        string mainTemp = string.Empty;
                        // Colons become "~" because ":" separates container, form and name in the
                        // message; a null text is sent as empty. Example: main "V:1", sub 1 null,
                        // sub 2 "x" gives "...`V~1||x".
                        if (m_mainText != null)
                            mainTemp = m_mainText.Replace(":", "~");
                        if (m_subText1 != null)
                            subText1 = m_subText1.Replace(":", "~");
                        if (m_subText2 != null)
                            subText2 = m_subText2.Replace(":", "~");
                        // Message layout: container:form:name, a backtick, then main|sub1|sub2.
                        RemoteAccessLoader.remote.EventTrigger(TriggerType.LabelText, base.getCurrentAttachedContainer(this) + ":" + name + "`" + mainTemp + "|" + subText1 + "|" + subText2);
                    }
                }
            }
        }
        #endregion
        #region Main Text Color
        /// <summary>
        /// Reads the first MAIN entry in LayerTexts; returns Color.Empty when the list or the entry
        /// is missing.
        /// </summary>
        public Color MainTextColor
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText obj) { return obj.TextBoxType == LTextType.MAIN; });

                    if (lText != null)
                        return lText.Color;
                    else
                        return Color.Empty;
                }

                return Color.Empty;
            }
            // Only changes an existing MAIN entry; without one the colour is silently dropped,
            // unlike MainText, which creates the entry.
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.MAIN; });

                    if (lText != null && lText.Color != value)
                    {
                        lText.Color = value;
                        if (!m_suspendLayout) Repaint();
                    }
                }
            }
        }
        #endregion
        #region Main Text Font
        /// <summary>
        /// Returns null when there is no LayerTexts list or no MAIN entry.
        /// </summary>
        public Font MainTextFont
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText obj) { return obj.TextBoxType == LTextType.MAIN; });

                    if (lText != null)
                        return lText.Font;
                    else
                        return null;
                }
                return null;
            }
            // A changed font repaints at once unless layout is suspended; without a MAIN entry
            // nothing is stored.
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.MAIN; });

                    if (lText != null && lText.Font != value)
                    {
                        lText.Font = value;
                        if (!m_suspendLayout) Repaint();
                    }
                }
            }
        }
        #endregion
        #region MainTextFormat
        /// <summary>
        /// DrawString reads only the LineAlignment of this format, to decide whether to wrap
        /// multiline text; the final text draw uses its own NoWrap/NoClip format.
        /// </summary>
        public StringFormat MainTextFormat
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.MAIN; });

                    if (lText != null)
                        return lText.Alignment;
                    else
                        return null;
                }
                else
                    return null;
            }

            // The setter never repaints, so a new format shows only after another change or a
            // Repaint.
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.MAIN; });

                    if (lText != null && lText.Alignment != value)
                    {
                        lText.Alignment = value;
                    }
                }
            }
        }
        #endregion
        #region SubText 1
        /// <summary>
        /// Works like MainText but writes the SUB1 entry; the remote message still carries all
        /// three texts.
        /// </summary>
        public override string SubText1
        {
            get { return m_subText1; }
            set
            {
                if (m_subText1 != value)
                {
                    m_subText1 = value;
                    UpdateText(m_subText1, LTextType.SUB1);

                    if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges && FeedbackOnUIChanges)
                    {
                        string name = FormName + ":" + Name;
                        string subText1 = string.Empty;
                        string subText2 = string.Empty;
                        string mainTemp = string.Empty;
                        if (m_mainText != null)
                            mainTemp = m_mainText.Replace(":", "~");
                        if (m_subText1 != null)
                            subText1 = m_subText1.Replace(":", "~");
                        if (m_subText2 != null)
                            subText2 = m_subText2.Replace(":", "~");
                        RemoteAccessLoader.remote.EventTrigger(TriggerType.LabelText, base.getCurrentAttachedContainer(this) + ":" + name + "`" + mainTemp + "|" + subText1 + "|" + subText2);
                    }
                }
            }
        }
        #endregion
        #region SubText1 Color
        /// <summary>
        /// Looks up the first SUB1 entry; returns Color.Empty when the list or the entry is
        /// missing.
        /// </summary>
        public Color SubText1Color
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText obj) { return obj.TextBoxType == LTextType.SUB1; });

                    if (lText != null)
                        return lText.Color;
                    else
                        return Color.Empty;
                }
                return Color.Empty;
            }
            // Only an existing SUB1 entry is changed; its colour is used when text is drawn and
            // DarkGray is used instead while disabled.
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.SUB1; });

                    if (lText != null && lText.Color != value)
                    {
                        lText.Color = value;
                        if (!m_suspendLayout) Repaint();
                    }
                }
            }
        }
        #endregion
        #region SubText1 Font
        /// <summary>
        /// Returns null when there is no LayerTexts list or no SUB1 entry.
        /// </summary>
        public Font SubText1Font
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText obj) { return obj.TextBoxType == LTextType.SUB1; });

                    if (lText != null)
                        return lText.Font;
                    else
                        return null;
                }
                return null;
            }
            // Stores the font on the SUB1 entry and repaints unless layout is suspended.
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.SUB1; });

                    if (lText != null && lText.Font != value)
                    {
                        lText.Font = value;
                        if (!m_suspendLayout) Repaint();
                    }
                }
            }
        }
        #endregion
        #region SubText1Format
        /// <summary>
        /// As with MainTextFormat, only LineAlignment is read later, by the multiline wrapping in
        /// DrawString.
        /// </summary>
        public StringFormat SubText1Format
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.SUB1; });

                    if (lText != null)
                        return lText.Alignment;
                    else
                        return null;
                }
                else
                    return null;
            }

            // The setter does not repaint.
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.SUB1; });

                    if (lText != null && lText.Alignment != value)
                    {
                        lText.Alignment = value;
                    }
                }
            }
        }
        #endregion
        #region SubText2
        /// <summary>
        /// Works like MainText but writes the SUB2 entry and sends the same three-text remote
        /// message.
        /// </summary>
        public override string SubText2
        {
            get { return m_subText2; }
            set
            {
                if (m_subText2 != value)
                {
                    m_subText2 = value;
                    UpdateText(m_subText2, LTextType.SUB2);

                    if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges && FeedbackOnUIChanges)
                    {
                        string name = FormName + ":" + Name;
                        string subText1 = string.Empty;
                        string subText2 = string.Empty;
                        string mainTemp = string.Empty;
                        if (m_mainText != null)
                            mainTemp = m_mainText.Replace(":", "~");
                        if (m_subText1 != null)
                            subText1 = m_subText1.Replace(":", "~");
                        if (m_subText2 != null)
                            subText2 = m_subText2.Replace(":", "~");
                        RemoteAccessLoader.remote.EventTrigger(TriggerType.LabelText, base.getCurrentAttachedContainer(this) + ":" + name + "`" + mainTemp + "|" + subText1 + "|" + subText2);
                    }
                }
            }
        }
        #endregion
        #region SubText2 Color
        /// <summary>
        /// Looks up the first SUB2 entry; returns Color.Empty when the list or the entry is
        /// missing.
        /// </summary>
        public Color SubText2Color
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText obj) { return obj.TextBoxType == LTextType.SUB2; });

                    if (lText != null)
                        return lText.Color;
                    else
                        return Color.Empty;
                }
                return Color.Empty;
            }
            // Only an existing SUB2 entry is changed; a change repaints unless layout is
            // suspended.
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.SUB2; });

                    if (lText != null && lText.Color != value)
                    {
                        lText.Color = value;
                        if (!m_suspendLayout) Repaint();
                    }
                }
            }
        }
        #endregion
        #region SubText2 Font
        /// <summary>
        /// Returns null when there is no LayerTexts list or no SUB2 entry.
        /// </summary>
        public Font SubText2Font
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText obj) { return obj.TextBoxType == LTextType.SUB2; });

                    if (lText != null)
                        return lText.Font;
                    else
                        return null;
                }
                return null;
            }
            // Stores the font on the SUB2 entry and repaints unless layout is suspended.
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.SUB2; });

                    if (lText != null && lText.Font != value)
                    {
                        lText.Font = value;
                        if (!m_suspendLayout) Repaint();
                    }
                }
            }
        }
        #endregion
        #region SubText2Format
        /// <summary>
        /// Returns the SUB2 entry's StringFormat, or null when the list or the entry is missing.
        /// </summary>
        public StringFormat SubText2Format
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.SUB2; });

                    if (lText != null)
                        return lText.Alignment;
                    else
                        return null;
                }
                else
                    return null;
            }

            // The setter does not repaint.
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == LTextType.SUB2; });

                    if (lText != null && lText.Alignment != value)
                    {
                        lText.Alignment = value;
                    }
                }
            }
        }
        #endregion
        #region UIEnabled
        /// <summary>
        /// Writes base.Enabled directly and so bypasses this class's Enabled setter: no repaint
        /// follows, and the cached image keeps its old enabled look until the next Repaint.
        /// </summary>
        public override bool UIEnabled
        {
            get { return base.UIEnabled; }
            set
            {
                base.UIEnabled = value;
                base.Enabled = value;
            }
        }
        #endregion
        #region UISuspendLayout
        /// <summary>
        /// Resuming (true to false) repaints once, so several property changes made while suspended
        /// produce one render.
        /// </summary>
        public bool UISuspendLayout
        {
            get { return m_suspendLayout; }
            set
            {
                if (m_suspendLayout != value)
                {
                    m_suspendLayout = value;
                    if (!m_suspendLayout) Repaint();
                }
            }
        }
        #endregion
        #region UIVisible
        /// <summary>
        /// base.Visible is assigned on every call, but UIVisible is stored and reported only when
        /// it changes. The message carries Visible, for example "C:F:L True".
        /// </summary>
        public override bool UIVisible
        {
            get { return base.UIVisible; }
            set
            {
                base.Visible = value;
                if (base.UIVisible != value)
                {
                    base.UIVisible = value;

                    if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges && FeedbackOnUIChanges)
                    {
                        string name = FormName + ":" + Name;

                        RemoteAccessLoader.remote.EventTrigger(TriggerType.LabelVisibility, base.getCurrentAttachedContainer(this) + ":" + name + " " + Visible);
                    }
                }
            }
        }
        #endregion
        #region XPadding
        /// <summary>
        /// Takes effect only on the next render, because the setter neither validates nor repaints.
        /// </summary>
        public int XPadding
        {
            get
            {
                return m_xPadding;
            }
            set
            {
                m_xPadding = value;
            }
        }
        #endregion
        #region YPadding
        /// <summary>
        /// Takes effect only on the next render, because the setter neither validates nor repaints.
        /// </summary>
        public int YPadding
        {
            get
            {
                return m_yPadding;
            }
            set
            {
                m_yPadding = value;
            }
        }
        #endregion
        #endregion

        #region Methods
        #region Public Methods
        /// <summary>
        /// Handle the remote access label action click
        /// </summary>
        public override void RaiseRemoteAccessAction()
        {
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Renders only when no cached BackgroundImage exists, so each Repaint produces one render
        /// and other paints do nothing. The order matters: background first, then fill and border
        /// on top of it, then text last so it is not covered.
        /// </summary>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            try
            {
                if (BackgroundImage == null)
                {
                    Bitmap layer = null;
                    Bitmap backBuffer = null;
                    try
                    {
                        // Each bitmap allocation here retries once after waiting for pending
                        // finalizers, which can free unmanaged bitmap memory. A second
                        // OutOfMemoryException reaches the outer catch and nothing is cached.
                        layer = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppRgb);
                    }
                    catch (OutOfMemoryException)
                    {
                        Logger.LogDebug("UILabel.cs - OutOfMemoryException : (" + Name + ") UIBeginPaint.layer");
                        System.GC.WaitForPendingFinalizers();
                        layer = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppRgb);
                    }

                    PaintBackground(ref layer);

                    // The single-layer path is used when there is no fill, no border, or a fill
                    // Transparency of 255. Only a translucent fill that also has a border takes
                    // the alpha-blended path.
                    if (m_thisProperties.LayerFill == null || m_thisProperties.LayerBorder == null || m_thisProperties.LayerFill.Transparency == 255)
                    {
                        FastDraw(ref layer);

                    }
                    else
                    {
                        try
                        {
                            backBuffer = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppRgb);
                        }
                        catch (OutOfMemoryException)
                        {
                            Logger.LogDebug("UILabel.cs - OutOfMemoryException : (" + Name + ") UIBeginPaint.backBuffer");
                            System.GC.WaitForPendingFinalizers();
                            backBuffer = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppRgb);
                        }
                        // SlowDraw passes backBuffer on to Draw, which disposes it and assigns a
                        // new bitmap through the ref, so the Dispose below frees the bitmap Draw
                        // created.
                        SlowDraw(false, ref layer, ref backBuffer);

                        backBuffer.Dispose();
                        backBuffer = null;
                    }

                    //Draw String Text on label
                    DrawString(ref layer);

                    // Puts the finished layer on screen straight away, using the label's screen
                    // origin.
                    DrawImage(layer, e.Graphics, PointToScreen(new Point(0, 0)));

                    try
                    {
                        // A copy is cached because layer is disposed just below; the cached image
                        // is what makes later calls skip rendering.
                        BackgroundImage = new Bitmap(layer);
                    }
                    catch (OutOfMemoryException)
                    {
                        Logger.LogDebug("UILabel.cs - OutOfMemoryException : (" + Name + ") UIBeginPaint.base.BackgroundImage");
                        System.GC.WaitForPendingFinalizers();
                        BackgroundImage = new Bitmap(layer);
                    }


                    if (backBuffer != null)
                    {
                        backBuffer.Dispose();
                        backBuffer = null;
                    }

                    layer.Dispose();
                    layer = null;
                }
            }
            catch (OutOfMemoryException)
            {
                // Catches the second OutOfMemoryException of any retry above; the label then stays
                // uncached and tries again on the next paint.
                HandleException.Process("UILabel.cs - UIBeginPaint() - (" + Name + ") UIBeginPaint.OutofmemoryException ");
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - UIBeginPaint() : " + ex.Message);
            }
        }
        /// <summary>
        /// Clicks are handled in UIBaseSelected instead.
        /// </summary>
        protected override void UIBaseClicked()
        {

         }
        /// <summary>
        /// Forwards the base disposing hook to this class's Dispose, which frees the cached image
        /// and removes the broker publication.
        /// </summary>
        protected override void UIBaseDisposing()
        {
             Dispose();
        }
        /// <summary>
        /// Subscribers get null EventArgs and are called before the base selection handling. The
        /// delegate is copied to a local first, so an unsubscribe between the check and the call
        /// cannot null it.
        /// </summary>
        protected override void UIBaseSelected(object sender)
        {
             System.EventHandler handler = m_uiLabelClick;
             if (handler != null)
                 handler(this, null);

             base.UIBaseSelected(sender);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Does a fast (single layer) fill and border
        /// Should be used when there is no transparency on the layer
        /// </summary>
        /// <param name="layer"></param>
        private void FastDraw(ref Bitmap layer)
        {
            // Draws border and fill straight onto the layer with GDI. When a border and a gradient
            // are both present, it builds the result on a second bitmap and hands that back
            // through the ref, disposing the caller's bitmap.
            try
            {
                Graphics graphics = Graphics.FromImage(layer);
                IntPtr hdc, hBrush, hPen, hPrePen, hPreBrush;

                // If there is a border, paint it...
                if (m_thisProperties.LayerBorder != null)
                {
                    hdc = graphics.GetHdc();

                    // The border's inside is filled with the fill's SolidColor (white when there
                    // is no fill, gray when disabled). The gradient branch below uses that same
                    // colour as its transparency key.
                    hBrush = NativeMethods.CreateSolidBrush(HelperMethods.ColorToWin32(Enabled ? (m_thisProperties.LayerFill == null ? Color.White : m_thisProperties.LayerFill.SolidColor) : Color.Gray));
                    hPen = NativeMethods.CreatePen((int)m_thisProperties.LayerBorder.Style, m_thisProperties.LayerBorder.Width, HelperMethods.ColorToWin32(Enabled ? m_thisProperties.LayerBorder.Color : Color.Gray));
                    hPrePen = NativeMethods.SelectObject(hdc, hPen);
                    hPreBrush = NativeMethods.SelectObject(hdc, hBrush);

                    // A rounded border is inset by half the pen width so the stroke stays inside
                    // the bitmap. Example: width 4 on a 100x30 layer gives RoundRect(2, 2, 98, 28)
                    // with 20x20 corners. A square border uses the full client rectangle.
                    if (m_thisProperties.LayerBorder.IsRounded)
                        NativeMethods.RoundRect(hdc, m_thisProperties.LayerBorder.Width / 2, m_thisProperties.LayerBorder.Width / 2, layer.Width - m_thisProperties.LayerBorder.Width / 2, layer.Height - m_thisProperties.LayerBorder.Width / 2, 20, 20);
                    else
                        NativeMethods.Rectangle(hdc, 0, 0, ClientSize.Width, ClientSize.Height);

                    // The previous pen and brush are selected back before the HDC is released and
                    // the new objects deleted, because GDI objects should not be deleted while
                    // selected into a DC.
                    NativeMethods.SelectObject(hdc, hPrePen);
                    NativeMethods.SelectObject(hdc, hPreBrush);
                    graphics.ReleaseHdc(hdc);

                    NativeMethods.DeleteObject(hBrush);
                    NativeMethods.DeleteObject(hPen);
                }

                // Without a border the fill covers the whole layer. With a border, only a gradient
                // needs more work, since a solid fill was already painted by the border brush.
                if (m_thisProperties.LayerFill != null)
                {
                    if (m_thisProperties.LayerBorder == null)
                    {
                        // If there was no border specified then we can fill the back fill completely
                        if (m_thisProperties.LayerFill.Style == LFillStyle.FILL_GRADIENT)
                            FillLayer(ref layer, m_thisProperties.LayerFill);
                        else
                            graphics.Clear(m_thisProperties.LayerFill.SolidColor);
                    }
                    else
                    {
                        // Initalise the inner fill...
                        if (m_thisProperties.LayerFill.Style == LFillStyle.FILL_GRADIENT)
                        {
                            // The gradient is drawn on a temporary bitmap, and then the border
                            // layer is copied over it with the fill colour as the transparent key,
                            // so the gradient shows only inside the border.
                            Bitmap tempLayer = null;
                            try
                            {
                                tempLayer = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppRgb);
                            }
                            catch (OutOfMemoryException)
                            {
                                Logger.LogDebug("UILabel.cs - OutOfMemoryException : (" + Name + ") FastDraw.temp");
                                System.GC.WaitForPendingFinalizers();
                                tempLayer = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppRgb);
                            }
                            Graphics tempGraphics = Graphics.FromImage(tempLayer);

                            // Nothing in this class changes the offsets from 0, so these bands are
                            // skipped and the gradient spans the full rectangle unless the offsets
                            // are set.
                            if (m_startOffsetValue > 0)
                            {
                                if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                                    tempGraphics.FillRectangle(new SolidBrush(m_thisProperties.LayerFill.StartColor), 0, 0, m_startOffsetValue, Height);
                                else
                                    tempGraphics.FillRectangle(new SolidBrush(m_thisProperties.LayerFill.StartColor), 0, 0, Width, m_startOffsetValue);
                            }

                            Rectangle tempRectangle = ClientRectangle;
                            // The gradient rectangle shrinks by both offsets along the fill
                            // direction; see m_startOffsetValue for a worked example.
                            if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                            {
                                tempRectangle.X = m_startOffsetValue;
                                tempRectangle.Width = tempRectangle.Width - m_startOffsetValue - m_endOffsetValue;
                            }
                            else
                            {
                                tempRectangle.Y = m_startOffsetValue;
                                tempRectangle.Height = tempRectangle.Height - m_startOffsetValue - m_endOffsetValue;
                            }

                            GradientFill.Fill(tempGraphics, tempRectangle, m_thisProperties.LayerFill.StartColor, m_thisProperties.LayerFill.EndColor, m_thisProperties.LayerFill.Direction);

                            if (m_endOffsetValue > 0)
                            {
                                if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                                    tempGraphics.FillRectangle(new SolidBrush(m_thisProperties.LayerFill.EndColor), tempRectangle.X + tempRectangle.Width, 0, m_endOffsetValue, Height);
                                else
                                    tempGraphics.FillRectangle(new SolidBrush(m_thisProperties.LayerFill.EndColor), 0, tempRectangle.Y + tempRectangle.Height, Width, m_endOffsetValue);
                            }

                            // Apply the disabled flag...
                            if (!Enabled)
                            {
                                // Grayscale is applied to the border layer before compositing, so
                                // a disabled label's border is gray while the gradient keeps its
                                // colours.
                                HelperMethods.ColorToGrayscale(ref layer, true);
                                graphics = Graphics.FromImage(layer);
                            }

                            // The hPrePen variable is reused here to hold the temporary bitmap's
                            // HDC.
                            hdc = graphics.GetHdc();
                            hPrePen = tempGraphics.GetHdc();

                            // Copies layer onto the gradient bitmap, skipping pixels of the fill's
                            // SolidColor; the border and the area outside it come from layer, and
                            // the inside from the gradient.
                            NativeMethods.TransparentImage(hPrePen, 0, 0, ClientSize.Width, ClientSize.Height, hdc, 0, 0, ClientSize.Width, ClientSize.Height, (uint)HelperMethods.ColorToWin32(m_thisProperties.LayerFill.SolidColor));

                            graphics.ReleaseHdc(hdc);
                            tempGraphics.ReleaseHdc(hPrePen);

                            // Swaps bitmaps so the caller's ref now points at the composited
                            // bitmap, and disposes the old layer under the tempLayer name.
                            object tempObj = tempLayer;
                            tempLayer = layer;
                            layer = (Bitmap)tempObj;

                            tempLayer.Dispose();
                            tempLayer = null;

                            tempGraphics.Dispose();
                        }
                    }

                }

                graphics.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - FastDraw() : " + ex.Message);
            }
        }
        /// <summary>
        /// Does a slower (dual-layer) fill and border, should be used for items with transparency
        /// </summary>
        /// <param name="backLayer">Handle to the layer to fill/border</param>
        private void SlowDraw(bool pressed, ref Bitmap layer, ref Bitmap backLayer)
        {
            // Used for translucent fills: Draw builds fill and border with per-pixel alpha on
            // backLayer (replacing that bitmap), then AlphaBlend lays it over the background
            // already on layer.
            try
            {
                // Draw a border/fill on the backmost layer...
                Draw(pressed, ref backLayer);

                // Draw the selected text on the front layer (matching text area but no fill and no border)...
                Graphics mainGraphics = Graphics.FromImage(layer);
                Graphics backGraphics = Graphics.FromImage(backLayer);

                IntPtr drawToHDC = mainGraphics.GetHdc();
                IntPtr drawFromHDC = backGraphics.GetHdc();

                // AC_SRC_ALPHA with a constant alpha of 255 means only each pixel's own alpha
                // controls the blend, with no extra fade over the whole image.
                BlendFunction blend = new BlendFunction();
                blend.BlendOp = 0;      // AC_SRC_OVER
                blend.BlendFlags = 0;
                blend.SourceConstantAlpha = 255;
                blend.AlphaFormat = 1;  // AC_SRC_ALPHA

                // and then blend it
                PlatformAPIs.AlphaBlend(drawToHDC, 0, 0, layer.Width, layer.Height, drawFromHDC, 0, 0, backLayer.Width, backLayer.Height, blend);

                // free up our memor
                mainGraphics.ReleaseHdc(drawToHDC);
                backGraphics.ReleaseHdc(drawFromHDC);

                mainGraphics.Dispose();
                backGraphics.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - SlowDraw() : " + ex.Message);
            }
        }
        /// <summary>
        /// Draws the border and fill of the layer (but doesn't draw the text)
        /// </summary>
        /// <param name="layer">Handle to the layer to fill/border</param>
        private void Draw(bool pressed, ref Bitmap layer)
        {
            // Builds the fill and border on a new bitmap that replaces the ref argument. The
            // border is drawn on a separate image with Fuchsia outside and white inside, and then
            // merged onto the fill using white as the transparent key.
            try
            {
                // Create a temporary layer to store the border on...
                Bitmap roundedRectImage = null;
                try
                {
                    roundedRectImage = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppRgb);
                }
                catch (OutOfMemoryException)
                {
                    Logger.LogDebug("UILabel.cs - OutOfMemoryException : (" + Name + ") Draw.RoundedRectImage");
                    System.GC.WaitForPendingFinalizers();
                    roundedRectImage = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppRgb);
                }

                Graphics graphics = Graphics.FromImage(roundedRectImage);

                // Fuchsia marks everything outside the border shape; AdjustTransparency at the end
                // is called with this colour to handle those pixels.
                graphics.Clear(Color.Fuchsia);

                IntPtr hdc = graphics.GetHdc();
                // The interior is painted pure white so the later TransparentImage call can skip
                // it and leave the fill visible.
                IntPtr hBrush = NativeMethods.CreateSolidBrush(HelperMethods.ColorToWin32(Color.White));
                IntPtr hPen = NativeMethods.CreatePen((int)m_thisProperties.LayerBorder.Style, m_thisProperties.LayerBorder.Width, HelperMethods.ColorToWin32(Enabled ? m_thisProperties.LayerBorder.Color : Color.Gray));
                IntPtr hPrePen = NativeMethods.SelectObject(hdc, hPen);
                IntPtr hPreBrush = NativeMethods.SelectObject(hdc, hBrush);

                if (m_thisProperties.LayerBorder.IsRounded)
                    NativeMethods.RoundRect(hdc, m_thisProperties.LayerBorder.Width / 2, m_thisProperties.LayerBorder.Width / 2, roundedRectImage.Width - m_thisProperties.LayerBorder.Width / 2, roundedRectImage.Height - m_thisProperties.LayerBorder.Width / 2, 20, 20);
                else
                    NativeMethods.Rectangle(hdc, 0, 0, ClientSize.Width, ClientSize.Height);

                NativeMethods.SelectObject(hdc, hPrePen);
                NativeMethods.SelectObject(hdc, hPreBrush);
                graphics.ReleaseHdc(hdc);

                NativeMethods.DeleteObject(hBrush);
                NativeMethods.DeleteObject(hPen);

                // Called with 255 and false on the border image before the merge.
                HelperMethods.AdjustTransparency(ref roundedRectImage, 255, false);

                graphics = Graphics.FromImage(roundedRectImage);

                //Temp background image
                if (layer != null)
                    layer.Dispose();
                try
                {
                    // The ref argument is replaced with a new bitmap. The caller's bitmap is not
                    // drawn on; it is disposed just above.
                    layer = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppRgb);
                }
                catch (OutOfMemoryException)
                {
                    System.GC.WaitForPendingFinalizers();
                    layer = new Bitmap(ClientSize.Width, ClientSize.Height, PixelFormat.Format32bppRgb);
                }

                Graphics g = Graphics.FromImage(layer);

                // The pressed flag swaps start and end colours in the bands and the gradient;
                // UIBeginPaint always passes false.
                if (m_thisProperties.LayerFill.Style == LFillStyle.FILL_GRADIENT)
                {
                    if (m_startOffsetValue > 0)
                    {
                        if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                            g.FillRectangle(new SolidBrush(pressed ? m_thisProperties.LayerFill.EndColor : m_thisProperties.LayerFill.StartColor), 0, 0, m_startOffsetValue, Height);
                        else
                            g.FillRectangle(new SolidBrush(pressed ? m_thisProperties.LayerFill.EndColor : m_thisProperties.LayerFill.StartColor), 0, 0, Width, m_startOffsetValue);
                    }

                    Rectangle tempRectangle = ClientRectangle;
                    if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                    {
                        tempRectangle.X = m_startOffsetValue;
                        tempRectangle.Width = tempRectangle.Width - m_startOffsetValue - m_endOffsetValue;
                    }
                    else
                    {
                        tempRectangle.Y = m_startOffsetValue;
                        tempRectangle.Height = tempRectangle.Height - m_startOffsetValue - m_endOffsetValue;
                    }

                    GradientFill.Fill(g, tempRectangle, pressed ? m_thisProperties.LayerFill.EndColor : m_thisProperties.LayerFill.StartColor, pressed ? m_thisProperties.LayerFill.StartColor : m_thisProperties.LayerFill.EndColor, m_thisProperties.LayerFill.Direction);

                    if (m_endOffsetValue > 0)
                    {
                        if (m_thisProperties.LayerFill.Direction == GradientFill.FillDirection.Horizontal)
                            g.FillRectangle(new SolidBrush(pressed ? m_thisProperties.LayerFill.StartColor : m_thisProperties.LayerFill.EndColor), tempRectangle.X + tempRectangle.Width, 0, m_endOffsetValue, Height);
                        else
                            g.FillRectangle(new SolidBrush(pressed ? m_thisProperties.LayerFill.StartColor : m_thisProperties.LayerFill.EndColor), 0, tempRectangle.Y + tempRectangle.Height, Width, m_endOffsetValue);
                    }
                }
                else
                {
                    // A non-gradient fill covers the whole client rectangle with SolidColor.
                    g.FillRectangle(new SolidBrush(m_thisProperties.LayerFill.SolidColor), ClientRectangle);
                }

                // Apply the disabled flag...
                if (!Enabled)
                {
                    // When disabled, the fill is grayed before transparency is applied, so the
                    // alpha values are set on gray pixels.
                    HelperMethods.ColorToGrayscale(ref layer, false);

                    g = Graphics.FromImage(layer);
                }

                // Applies the fill's Transparency value to the fill layer, which is what
                // AlphaBlend in SlowDraw later uses.
                HelperMethods.AdjustTransparency(ref layer, m_thisProperties.LayerFill.Transparency, true);

                g = Graphics.FromImage(layer);

                hdc = graphics.GetHdc();
                hPrePen = g.GetHdc();

                // Copies the border image onto the fill layer, skipping white pixels, so the fill
                // shows inside the border while the border stroke and the Fuchsia outside
                // overwrite it.
                NativeMethods.TransparentImage(hPrePen, 0, 0, ClientSize.Width, ClientSize.Height, hdc, 0, 0, ClientSize.Width, ClientSize.Height, (uint)HelperMethods.ColorToWin32(Color.White));

                graphics.ReleaseHdc(hdc);
                g.ReleaseHdc(hPrePen);

                // Called with 0 and Fuchsia after the merge, for the area outside the border.
                HelperMethods.AdjustTransparency(ref layer, 0, Color.Fuchsia);

                graphics.Dispose();
                g.Dispose();
                roundedRectImage.Dispose();
                roundedRectImage = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - Draw() : " + ex.Message);
            }
        }
        /// <summary>
        /// Paints the control background (own back colour, or the parent's background) onto the layer
        /// </summary>
        /// <param name="layer">Handle to the layer to paint</param>
        private void PaintBackground(ref Bitmap layer)
        {
            // A set ControlBackColor clears the layer with it. Otherwise the parent's background
            // image (if the parent exposes IControlBackground and has one) or the parent's
            // BackColor is used. This needs a non-null Parent; with none, the caught exception
            // leaves the layer unpainted.
            try
            {
                Graphics graphics = Graphics.FromImage(layer);
                    if (m_controlBackColor.IsEmpty)
                {
                    IControlBackground parent = Parent as IControlBackground;
                    if (parent == null)
                    {
                        graphics.Clear(Parent.BackColor);
                    }
                    else
                    {
                        if (parent.BackgroundImage != null)
                        {
                            // Copies the part of the parent's image that lies under this label,
                            // which makes the label look transparent. Example: bounds (40, 10,
                            // 100, 20) copy parent pixels x 40..140 and y 10..30 to the layer
                            // origin.
                            graphics.DrawImage(parent.BackgroundImage, 0, 0, Bounds, GraphicsUnit.Pixel);
                        }
                        else
                        {
                            graphics.Clear(Parent.BackColor);
                        }
                    }
                }
                else
                {
                    graphics.Clear(m_controlBackColor);
                }

                graphics.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - PaintBackground() : " + ex.Message);
            }
        }
        /// <summary>
        /// Fills the specified layer with the gradient defined by the fill properties
        /// </summary>
        /// <param name="layer">Handle to the layer to fill</param>
        /// <param name="layerFill">Fill properties to apply</param>
        private void FillLayer(ref Bitmap layer, LFill layerFill)
        {
            // Fills the whole layer with the gradient plus the optional solid bands; FastDraw uses
            // it when there is no border to clip to.
            try
            {
                Graphics tempGraphics = Graphics.FromImage(layer);

                if (m_startOffsetValue > 0)
                {
                    if (layerFill.Direction == GradientFill.FillDirection.Horizontal)
                        tempGraphics.FillRectangle(new SolidBrush(layerFill.StartColor), 0, 0, m_startOffsetValue, Height);
                    else
                        tempGraphics.FillRectangle(new SolidBrush(layerFill.StartColor), 0, 0, Width, m_startOffsetValue);
                }

                Rectangle tempRectangle = ClientRectangle;
                if (layerFill.Direction == GradientFill.FillDirection.Horizontal)
                {
                    tempRectangle.X = m_startOffsetValue;
                    tempRectangle.Width = tempRectangle.Width - m_startOffsetValue - m_endOffsetValue;
                }
                else
                {
                    tempRectangle.Y = m_startOffsetValue;
                    tempRectangle.Height = tempRectangle.Height - m_startOffsetValue - m_endOffsetValue;
                }

                GradientFill.Fill(tempGraphics, tempRectangle, layerFill.StartColor, layerFill.EndColor, layerFill.Direction);

                if (m_endOffsetValue > 0)
                {
                    if (layerFill.Direction == GradientFill.FillDirection.Horizontal)
                        tempGraphics.FillRectangle(new SolidBrush(layerFill.EndColor), tempRectangle.X + tempRectangle.Width, 0, m_endOffsetValue, Height);
                    else
                        tempGraphics.FillRectangle(new SolidBrush(layerFill.EndColor), 0, tempRectangle.Y + tempRectangle.Height, Width, m_endOffsetValue);
                }

                tempGraphics.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - FillLayer() : " + ex.Message);
            }
        }
        /// <summary>
        /// Draws the string text on the Label
        /// </summary>
        private void DrawString(ref Bitmap layer)
        {
            // Lays out and draws each LayerTexts entry with non-null text. A null LayerTexts
            // throws inside the try, so nothing is drawn and the error goes to HandleException.
            try
            {
                Graphics labelGraphics = Graphics.FromImage(layer);

                Rectangle newRect = new Rectangle();

                foreach (LText lText in m_thisProperties.LayerTexts)
                {
                    if (lText.Text != null)
                    {
                        // Entries without a TextBoxSize get a default rectangle from the padding
                        // and from which other slots exist; these rectangles are used only to
                        // measure width for wrapping and truncation.
                        if (lText.TextBoxSize.IsEmpty)
                        {
                            bool tFlag = false;
                            //create new rect for the label
                            switch (lText.TextBoxType)
                            {
                                // Example, 100x40 client, padding 5 and 1: MAIN alone gives (5, 1,
                                // 90, 38), and MAIN with any sub text gives (5, 1, 90, 19), the
                                // top half.
                                case LTextType.MAIN:
                                    m_mainText = lText.Text;
                                    tFlag = m_thisProperties.LayerTexts.Exists(delegate(LText p) { return p.TextBoxType == LTextType.SUB1 || p.TextBoxType == LTextType.SUB2; });
                                    if (tFlag == false)
                                        newRect = new Rectangle(m_xPadding, m_yPadding, ClientSize.Width - 2 * m_xPadding, ClientSize.Height - 2 * m_yPadding);
                                    else
                                        newRect = new Rectangle(m_xPadding, m_yPadding, ClientSize.Width - 2 * m_xPadding, (ClientSize.Height - 2 * m_yPadding) / 2);
                                    break;
                                // SUB1 takes the bottom half from y = Height/2: (5, 20, 90, 19)
                                // alone, or a half-width (5, 20, 45, 19) when SUB2 exists.
                                case LTextType.SUB1:
                                    m_subText1 = lText.Text;
                                    tFlag = m_thisProperties.LayerTexts.Exists(delegate(LText p) { return p.TextBoxType == LTextType.SUB2; });
                                    if (tFlag == false)
                                        newRect = new Rectangle(m_xPadding, ClientSize.Height / 2, ClientSize.Width - 2 * m_xPadding, (ClientSize.Height - 2 * m_yPadding) / 2);
                                    else
                                        newRect = new Rectangle(m_xPadding, ClientSize.Height / 2, (ClientSize.Width - 2 * m_xPadding) / 2, (ClientSize.Height - 2 * m_yPadding) / 2);
                                    break;
                                // SUB2 always sits in the bottom-right quarter: (50, 20, 45, 19)
                                // for a 100x40 client.
                                case LTextType.SUB2:
                                    m_subText2 = lText.Text;
                                    newRect = new Rectangle(ClientSize.Width / 2, ClientSize.Height / 2, (ClientSize.Width - 2 * m_xPadding) / 2, (ClientSize.Height - 2 * m_yPadding) / 2);
                                    break;
                            }
                        }
                        else
                        {
                            // An explicit size together with the entry's Location gives the
                            // measuring rectangle directly.
                            newRect = new Rectangle(lText.Location.X, lText.Location.Y, lText.TextBoxSize.Width, lText.TextBoxSize.Height);
                        }

                        string tempString = string.Empty;
                        //Handle Line breaks if multiline is set to true,else leave it as it is
                        if (lText.Multiline)
                        {
                            //If text contains \n chars in it, break it into multiline
                            if (lText.Text.Contains("\\n"))
                            {
                                tempString = lText.Text.Replace(@"\n", System.Environment.NewLine);
                                lText.Alignment.LineAlignment = StringAlignment.Near;
                            }
                            else
                            {
                                if (lText.Alignment.LineAlignment == StringAlignment.Center)
                                {
                                    // Greedy wrap: characters are added to a line until
                                    // MeasureString reaches the rectangle width. The line is then
                                    // broken after its last space, with i rewound so the words
                                    // after that space are read again. Lines are added to
                                    // tempString only at such breaks or at the last character.
                                    char[] charArray = lText.Text.ToCharArray();
                                    string tempString1 = "";
                                    for (int i = 0; i < charArray.Length; i++)
                                    {
                                        tempString1 += charArray[i];
                                        if (labelGraphics.MeasureString(tempString1, lText.Font).Width < newRect.Width)
                                        {
                                            if (i == charArray.Length - 1)
                                                tempString += tempString1;
                                        }
                                        else
                                        {
                                            // Example: the line "hello wor" overflows, the last
                                            // space is at 5, i moves back 3, "hello \n" is added,
                                            // and "wor" is read again.
                                            int lastIndex = tempString1.LastIndexOf(' ');
                                            if (lastIndex >= 0)
                                            {
                                                i = i - (tempString1.Length - lastIndex - 1);
                                                tempString1 = tempString1.Remove(lastIndex + 1, tempString1.Length - lastIndex - 1);
                                                tempString1 += '\n';
                                                tempString += tempString1;
                                                tempString1 = "";
                                            }
                                            else if (tempString1.Length > 1 && tempString1[tempString1.Length - 2] != '\n')
                                            {
                                                tempString1 = tempString1.Remove(tempString1.Length - 1, 1);
                                                tempString1 += '\n';
                                                i--;
                                            }
                                            else if (i == charArray.Length - 1)
                                                tempString += tempString1;
                                        }
                                    }
                                    // The stored alignment stays as it is, so every paint wraps
                                    // the text again.
                                }
                                else
                                {
                                    // Multiline text that is neither marked with \n nor centred is
                                    // drawn unchanged.
                                    tempString = lText.Text;
                                }
                            }
                        }
                        else
                        {
                            //If not multiline the c++ solution was as follows,
                            // Go Over the text box and keep trying to remove the first character until it fits into the text box
                            tempString = lText.Text;
                            // The first characters are removed until the text fits, which gives
                            // how many characters fit; the text is then rebuilt as its head, "..."
                            // and its tail.
                            if (labelGraphics.MeasureString(tempString, lText.Font).Width > newRect.Width)
                            {
                                while (labelGraphics.MeasureString(tempString, lText.Font).Width > newRect.Width)
                                {
                                    tempString = tempString.Remove(0, 1);
                                }
                                int tempLen = tempString.Length;
                                // When not even one character fits, DrawString returns at once and
                                // the remaining entries are not drawn.
                                if (tempLen == 0)
                                    return;
                                // Example: 10-character "ABCDEFGHIJ" where 6 characters fit: the
                                // tail is Substring(8, 2) = "IJ", the head is Substring(0, 1) =
                                // "A", and the result is "A...IJ".
                                string tempString1 = lText.Text.Substring(lText.Text.Length - tempLen / 2 + 1, (tempLen / 2 - 1));
                                tempString = lText.Text.Substring(0, (((tempString.Length / 2)) - 2/*Include the new size of "..."*/));
                                tempString += "..." + tempString1;
                                tempString1 = null;
                            }
                        }

                        // Text is drawn at the entry's Location with NoWrap and NoClip, using a
                        // rotated copy of the font and DarkGray when disabled; the font and brush
                        // are disposed after each entry.
                        using (Font rotatedFont = RotateFont(lText.Font, lText.Rotation))
                        using (StringFormat textFormat = new StringFormat(StringFormatFlags.NoWrap | StringFormatFlags.NoClip))
                        using (SolidBrush textBrush = new SolidBrush(Enabled ? lText.Color : Color.DarkGray))
                            labelGraphics.DrawString(tempString, rotatedFont, textBrush, lText.Location.X, lText.Location.Y, textFormat);

                        tempString = null;
                    }
                }

                labelGraphics.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - DrawString() : " + ex.Message);
            }
        }
        /// <summary>
        /// Rotates the needed font placed on the Label
        /// </summary>
        private Font RotateFont(Font textFont, int degree)
        {
            // Builds a rotated font through a LogFont. The height is negative, which asks for that
            // character height, and is scaled by the screen's vertical DPI: 10 pt gives -10 at 96
            // DPI and -20 at 192 DPI.
            Microsoft.WindowsCE.Forms.LogFont x = new Microsoft.WindowsCE.Forms.LogFont();
            using (Graphics g = CreateGraphics())
            {
                x.Height = (int)(-1 * textFont.Size * g.DpiY / 96F);
            }
            x.FaceName = textFont.Name;

            // Only exact single styles match; a combined style such as Bold with Italic matches no
            // case and keeps the LogFont defaults.
            switch (textFont.Style)
            {
                case FontStyle.Bold:
                    x.Weight = Microsoft.WindowsCE.Forms.LogFontWeight.Bold;
                    break;
                case FontStyle.Italic:
                    x.Italic = 255;
                    break;
                case FontStyle.Regular:
                    x.Weight = Microsoft.WindowsCE.Forms.LogFontWeight.Normal;
                    break;
                case FontStyle.Strikeout:
                    x.StrikeOut = 255;
                    break;
                case FontStyle.Underline:
                    x.Underline = 255;
                    break;
            }

            // Escapement and Orientation are in tenths of a degree, so a Rotation of 90 becomes
            // 900; both are set so the baseline and the glyphs turn together.
            x.Escapement = degree * 10;
            x.Orientation = x.Escapement;
            x.CharSet = Microsoft.WindowsCE.Forms.LogFontCharSet.Default;
            x.OutPrecision = Microsoft.WindowsCE.Forms.LogFontPrecision.Default;
            x.ClipPrecision = Microsoft.WindowsCE.Forms.LogFontClipPrecision.Default;
            x.Quality = Microsoft.WindowsCE.Forms.LogFontQuality.Default;
            x.PitchAndFamily = Microsoft.WindowsCE.Forms.LogFontPitchAndFamily.Default;

            return x.ToFont();
        }
        /// <summary>
        /// Update the Text of Label based on Text Type
        /// </summary>
        /// <param name="text">Text to be displayed on the Label</param>
        /// <param name="type">Text Type - Main,Sub1 or Sub2 - read LTextType</param>
        private void UpdateText(string text, LTextType type)
        {
            // Keeps LayerTexts in step with the text setters: it creates the list if needed,
            // updates the first entry of the given type or appends a new entry with only Text and
            // TextBoxType set, and then repaints unless suspended.
            LText lText;

            try
            {
                if (m_thisProperties.LayerTexts == null)
                    m_thisProperties.LayerTexts = new List<LText>();       
                lText = m_thisProperties.LayerTexts.Find(delegate(LText p) { return p.TextBoxType == type; });

                if (lText != null)
                {
                    lText.Text = text;
                }
                else
                {
                    lText = new LText();
                    lText.Text = text;
                    lText.TextBoxType = type;
                    m_thisProperties.LayerTexts.Add(lText);
                }

                if (!m_suspendLayout) Repaint();
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - UpdateText() : " + ex.Message);
            }
        }
        /// <summary>
        /// Update the background color of the Label
        /// </summary>
        private void UpdateBackColor() 
        {
            // Makes BackColor the fill's SolidColor, creating an LFill when there is none. A new
            // LFill changes which drawing branches later renders take. It repaints only when a
            // render was already cached.
            try
            {
                if (m_thisProperties.LayerFill == null)
                    m_thisProperties.LayerFill = new LFill();
                m_thisProperties.LayerFill.SolidColor = BackColor;

                if (BackgroundImage != null)
                {
                    if (!m_suspendLayout) Repaint();
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - UpdateBackColor() : " + ex.Message);
            }
        }
        /// <summary>
        /// Repaint the label
        /// </summary>
        private void Repaint()
        {
            // Drops the cached image and renders again straight away. It does nothing without a
            // parent, and it returns early while a UIBase parent has no BackgroundImage yet, since
            // the label copies its background from the parent.
            try
            {
                if (Parent != null)
                {
                    if (Parent is UIBase && ((UIBase)Parent).BackgroundImage == null)
                        return;

                    if (BackgroundImage != null)
                    {
                        BackgroundImage.Dispose();
                        BackgroundImage = null;
                    }

                    // When layout is suspended the cache is still cleared, so the next real paint
                    // renders again.
                    if (!m_suspendLayout)
                        using (Graphics graphics = CreateGraphics())
                            UIBeginPaint(new PaintEventArgs(graphics, ClientRectangle));
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - Repaint() : " + ex.Message);
            }
        }
        /// <summary>
        /// Public Dispose Method Call
        /// </summary>
        public void Dispose()
        {
            // Frees the cached image and removes the click publication, whose key is built from
            // the properties' FormName and Name. It then releases the properties reference.
            try
            {
                if (BackgroundImage != null)
                {
                    BackgroundImage.Dispose();
                    BackgroundImage = null;
                }

                string eventName = m_thisProperties.FormName + "." + m_thisProperties.Name + ".Click";
                CEventBroker.getInstance().RemovePublication(eventName, this, ref m_uiLabelClick);

                m_thisProperties = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UILabel.cs - Dispose() : " + ex.Message);
            }
        }

        /// <summary>
        /// Sets the control's Name and FormName, builds the key, for example "Main.Status.Click",
        /// and registers m_uiLabelClick with the broker under it; it must run before
        /// UnRegisterEvents for that call to find the key.
        /// </summary>
        public void RegisterEvent(string cName, string cFormName)
        {
            this.Name = cName;
            this.FormName = cFormName;

            m_EventStringData = cFormName + "." + this.Name + ".Click";
            CEventBroker.getInstance().AddPublication(this.EventString, this, ref m_uiLabelClick);
        }

        /// <summary>
        /// Removes the publication under the stored EventString; the form-name argument is not used
        /// in building the key.
        /// </summary>
        public void UnRegisterEvents(string cFormName)
        {
            CEventBroker.getInstance().RemovePublication(this.EventString, this, ref m_uiLabelClick);
        }
        #endregion
        #endregion
    }
}
