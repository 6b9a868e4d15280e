/*
 * Draws a rectangular control panel with an optional rounded border, a background, a solid or
 * gradient fill, pictures and up to three text fields, and publishes click, hover and drop events.
 * Nearly every visual setting lives in one UILayerProperties object (m_thisProperties). Each
 * constructor fills that object and places the pictures, and OnResize places them again. Most
 * property setters change that object and call Refresh, which throws away the cached
 * BackgroundImage unless UISuspendLayout is set. The next paint goes through UIBeginPaint, which
 * builds an off-screen image, calls DrawString to lay out the texts, and copies the result to the
 * screen. RegisterEvent builds the event-broker topic names that UnRegisterEvents and Dispose
 * later reuse.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.Core.Utilities;
using Agilent.Instrumentation.Framework.EventBroker;
using System.IO;
using Agilent.Instrumentation.Framework.Core.FileSystem;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using System.Linq;
using Agilent.Instrumentation.Framework.Core.Remote;

#endregion Using directives

namespace Agilent.Instrumentation.Framework.UI.UILayer
{
    public class UILayer : Core.UIControlBase.UIBase
    {
        #region Fields

        /// <summary>
        /// The layout description this control draws from. Getters and setters read and change its
        /// LayerBorder, LayerFill, LayerPictures and LayerTexts directly, so a caller holding the
        /// same UILayerProperties instance sees the same changes. Dispose sets it to null, so no
        /// property or paint path should run after disposal.
        /// </summary>
        private UILayerProperties m_thisProperties;
        /// <summary>
        /// Cached copies of the MAIN, SUB1 and SUB2 LText.Text values. The setters compare against
        /// these to skip redundant updates, and DrawString overwrites them from the list on every
        /// paint, so the list is the source of truth.
        /// </summary>
        private string m_mainText;
        private string m_subText1;
        private string m_subText2;
        /// <summary>
        /// Pixel widths of the solid StartColor and EndColor bands that UIBeginPaint paints before
        /// and after the gradient. Only the UILayerProperties constructor copies them from
        /// LayerFill; the other constructors leave both at 0, which means no bands.
        /// </summary>
        private int m_startOffsetValue = 0;
        private int m_endOffsetValue = 0;
        /// <summary>
        /// Padding in pixels, used both for picture placement and for the text rectangles. Changing
        /// XPadding or YPadding moves text on the next paint, but already placed pictures move only
        /// when OnResize runs again.
        /// </summary>
        private int m_xPadding = 5;
        private int m_yPadding = 1;
        /// <summary>
        /// Backing field for UIHide. This class only stores it; nothing here reads it while
        /// painting.
        /// </summary>
        private bool m_isHide = false;
        /// <summary>
        /// While true, Refresh keeps the cached BackgroundImage instead of disposing it.
        /// </summary>
        private bool m_suspendLayout = false;
        /// <summary>
        /// Reset for each text in DrawString and set when non-centred word wrapping inserted line
        /// breaks. It then makes the text draw at its Location point instead of inside the computed
        /// rectangle.
        /// </summary>
        private bool m_isEditedMultipleLine = false;
        /// <summary>
        /// Broker topic names of the form "Form.Name.Event". RegisterEvent fills them in and
        /// UnRegisterEvents passes them back, so registration must come first for removal to match.
        /// </summary>
        private string m_OnClickEventString = string.Empty;
        private string m_OnMouseEnterEventString = string.Empty;
        private string m_OnMouseLeaveEventString = string.Empty;
        private string m_OnDropEventString = string.Empty;

        /// <summary>
        /// Raised with null EventArgs: Click from UIBaseSelected, MouseEnter and MouseLeave from
        /// the DropEnabled setter, and OnDrop from OnItemDropped. RegisterEvent hands these to the
        /// event broker by reference.
        /// </summary>
        public event EventHandler UILayer_Click;
        public event EventHandler UILayer_MouseEnter;
        public event EventHandler UILayer_MouseLeave;
        public event EventHandler UILayer_OnDrop;


        // For -Macro- purpose only. Developer can further set other custom object on this variable.
        public Core.UIImaging.UIImage CustomImage = null;
        // For -Macro- purpose only. Developer can set to true if they wish to be draw by user delegate at layer.
        public bool CustomMethod = false;
        #endregion Fields

        #region Properties

        #region Impelmentation

        /// <summary>
        /// Overrides BackColor so that a real change repaints the control and, when enabled,
        /// reports the new colour to the remote-access connection.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {

                // Acts only on an actual change. Color equality also compares the known-colour
                // identity and the name, so Color.Red and Color.FromArgb(255, 0, 0) count as
                // different and still trigger the refresh and the feedback.
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    this.Refresh();

                    //Feedback
                    if (Core.Remote.RemoteAccessLoader.remote.isConnected)
                        if (Core.Remote.RemoteAccessLoader.remote.ResponseChanges)
                            if (FeedbackOnUIChanges == true)
                            {
                                // Feedback is sent only when the remote side is connected, asks
                                // for change responses, and this control has FeedbackOnUIChanges
                                // set. The payload is "container:Form:Name argb"; for Color.Red
                                // the ARGB integer is -65536.
                                String tempName = FormName + ":" + Name;
                                Core.Remote.RemoteAccessLoader.remote.EventTrigger(TriggerType.UILayerEvent, getCurrentAttachedContainer(this) + ":" + tempName + " " + BackColor.ToArgb());
                            }
                }
            }
        }

        #endregion Impelmentation

        /// <summary>
        /// Gets or Sets the border color of UILayer View
        /// </summary>
        public Color BorderColor
        {
            // Returns Color.Empty when the layer has no border object, so callers cannot tell "no
            // border" from an empty colour.
            get
            {
                if (m_thisProperties.LayerBorder != null)
                {
                    return m_thisProperties.LayerBorder.Color;
                }

                return Color.Empty;
            }
            // Does nothing when there is no LayerBorder; the setter never creates one. When the
            // colour changes it repaints, and a disabled control still draws the border gray.
            set
            {
                if (m_thisProperties.LayerBorder != null)
                {
                    if (m_thisProperties.LayerBorder.Color != value)
                    {
                        m_thisProperties.LayerBorder.Color = value;
                        this.Refresh();
                    }

                }
            }
        }
        /// <summary>
        /// Gets or Sets the shape fill start color
        /// </summary>
        public Color FillStartColor
        {
            // Same pattern as BorderColor, but for LayerFill. It matters only when the fill style
            // is gradient, because FILL_SOLID paints with BackColor instead.
            get
            {
                if (m_thisProperties.LayerFill != null)
                {
                    return m_thisProperties.LayerFill.StartColor;
                }
                return Color.Empty;
            }
            set
            {
                if (m_thisProperties.LayerFill != null)
                {
                    if (m_thisProperties.LayerFill.StartColor != value)
                    {
                        m_thisProperties.LayerFill.StartColor = value;
                        this.Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// Gets or Sets the shape fill end color
        /// </summary>
        public Color FillEndColor
        {
            get
            {
                if (m_thisProperties.LayerFill != null)
                {
                    return m_thisProperties.LayerFill.EndColor;
                }
                return Color.Empty;
            }
            set
            {
                if (m_thisProperties.LayerFill != null)
                {
                    if (m_thisProperties.LayerFill.EndColor != value)
                    {
                        m_thisProperties.LayerFill.EndColor = value;
                        this.Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// Gets or Sets the image path
        /// </summary>
        public string ImagePath
        {
            // Exposes only the first picture's path; any further pictures in LayerPictures are not
            // reachable through this property. Returns null when there are no pictures.
            get
            {
                if (m_thisProperties.LayerPictures != null && m_thisProperties.LayerPictures.Count > 0)
                {
                    return m_thisProperties.LayerPictures[0].Path;
                }

                return null;
            }
            // Changes only the first picture's Path and repaints when the new string differs,
            // using ordinal string comparison. No picture entry is created when LayerPictures is
            // null.
            set
            {
                if (m_thisProperties.LayerPictures != null)
                {
                    if (!m_thisProperties.LayerPictures[0].Path.Equals(value))
                    {
                        m_thisProperties.LayerPictures[0].Path = value;
                        this.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Custom Property for LayerHide
        /// </summary>
        public override Boolean UIHide
        {
            // Stored only; setting it neither repaints nor affects what UIBeginPaint draws.
            get { return m_isHide;}
            set { m_isHide = value;}
        }

        /// <summary>
        /// Uses FileInfo.Name to return just the file-name part of ImagePath; for example
        /// "\Images\probe.png" gives "probe.png". Returns an empty string when there is no picture.
        /// </summary>
        public override String getImageName
        {
            get
            {
                if (ImagePath != null)
                {
                    FileInfo newFile = new FileInfo(ImagePath);
                    return newFile.Name;
                }
                else
                    return "";
            }

        }

        /// <summary>
        /// Disabling shows the control grayed out on the next paint: pictures are brightened and
        /// made grayscale, the border turns gray and text turns dark gray.
        /// </summary>
        public override bool UIEnabled
        {
            get
            {
                return base.UIEnabled;
            }
            set
            {
                // base.Enabled is written every time, even when the UIEnabled flag already
                // matches, so the two stay in step. The repaint happens only on a real change.
                base.Enabled = value;
                if (this.UIEnabled != value)
                {
                    base.UIEnabled = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Like UIEnabled, but for visibility. A change also sends a UIVisibilityChange message
        /// carrying the new Visible value when remote feedback is active.
        /// </summary>
        public override bool UIVisible
        {
            get
            {
                return base.UIVisible;
            }
            set
            {

                // Assigned before the comparison so the Windows Forms Visible state follows every
                // call, even one that leaves UIVisible unchanged.
                base.Visible = value;
                if (this.UIVisible != value)
                {
                    base.UIVisible = value;    
                    this.Refresh();

                    //Feedback
                    if (Core.Remote.RemoteAccessLoader.remote.isConnected)
                        if (Core.Remote.RemoteAccessLoader.remote.ResponseChanges)
                            if (FeedbackOnUIChanges == true)
                            {
                                String tempName = FormName + ":" + Name;
                                Core.Remote.RemoteAccessLoader.remote.EventTrigger(TriggerType.UIVisibilityChange, getCurrentAttachedContainer(this) + ":" + tempName + " " + Visible);
                            }              
                }
            }
        }

        /// <summary>
        /// Set this to true to keep the last painted image as BackgroundImage across Refresh calls.
        /// Setting it back to false repaints at once, and that repaint discards the cache.
        /// </summary>
        public bool UISuspendLayout
        {
            get { return this.m_suspendLayout; }
            set
            {
                if (this.m_suspendLayout != value)
                {
                    this.m_suspendLayout = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Gets or Sets the main text of UILayer
        /// </summary>
        public override string MainText
        {
            // Routes through UpdateText, which creates the MAIN LText entry if it is missing and
            // then refreshes. Assigning null stores a null Text, and DrawString skips that entry.
            get { return m_mainText; }
            set
            {
                // String inequality here compares values, so assigning the same text again does no
                // work and causes no repaint.
                if (m_mainText != value)
                {
                    m_mainText = value;
                    UpdateText(m_mainText, LTextType.MAIN);
                }
            }
        }
        /// <summary>
        /// Gets or Sets the sub text filed 1 of UILayer
        /// </summary>
        public override string SubText1
        {
            // Same as MainText but for the SUB1 slot. DrawString puts SUB1 in the lower half of
            // the text area, or its left quarter when SUB2 also exists.
            get { return m_subText1; }
            set
            {
                if (m_subText1 != value)
                {
                    m_subText1 = value;
                    UpdateText(m_subText1, LTextType.SUB1);
                }
            }
        }
        /// <summary>
        /// Gets or Sets the sub text filed 2 of UILayer
        /// </summary>
        public override string SubText2
        {
            // Same as MainText but for the SUB2 slot, which DrawString places in the lower-right
            // part of the text area.
            get { return m_subText2; }
            set
            {
                if (m_subText2 != value)
                {
                    m_subText2 = value;
                    UpdateText(m_subText2, LTextType.SUB2);
                }
            }
        }
        /// <summary>
        /// Gets or Sets the font of main text field
        /// </summary>
        public Font MainTextFont
        {
            // List.Find returns the first entry whose TextBoxType is MAIN, so any duplicate MAIN
            // entries are never reached. Returns null when the list or the entry is missing.
            get {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.MAIN;
                    }
                        );
                    if (text != null)
                        return text.Font;
                    else
                        return null;
                }
                else
                    return null;
            }
            // Ignored when there is no MAIN entry. Font does not overload !=, so this compares
            // references, and assigning an equal but separate Font object still repaints.
            set {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.MAIN;
                    });
                    // Changes only the existing entry's font. A fresh LText created by UpdateText
                    // keeps whatever default Font LText has until this is set.
                    if (text != null)
                        if (text.Font != value)
                        {
                            text.Font = value;
                            this.Refresh();
                        }
                }
            }
        }
        /// <summary>
        /// Gets or Sets the font of sub text field 1
        /// </summary>
        public Font SubText1Font
        {
            // Looks up the first SUB1 entry; returns null when the list or the entry is missing.
            get {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.SUB1;
                    }
                        );
                    if (text != null)
                        return text.Font;
                    else
                        return null;
                }
                else
                    return null;
            }
            // Same reference comparison as MainTextFont, applied to the SUB1 entry.
            set {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB1;
                    });
                    if (text != null)
                        if (text.Font != value)
                        {
                            text.Font = value;
                            this.Refresh();
                        }
                }
            }
        }
        /// <summary>
        /// Gets or Sets the font of sub text field 2
        /// </summary>
        public Font SubText2Font
        {
            // Looks up the first SUB2 entry; returns null when the list or the entry is missing.
            get {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.SUB2;
                    }
                        );
                    if (text != null)
                        return text.Font;
                    else
                        return null;
                }
                else
                    return null;
            }
            // Same reference comparison as MainTextFont, applied to the SUB2 entry.
            set {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB2;
                    });
                    if (text != null)
                        if (text.Font != value)
                        {
                            text.Font = value;
                            this.Refresh();
                        }
                }
            }
        }
        /// <summary>
        /// Gets or Sets the color of main text field
        /// </summary>
        public Color MainTextColor
        {
            // Returns Color.Empty when there is no MAIN entry. The stored colour is the one used
            // while the control is enabled; a disabled control draws text in DarkGray whatever
            // this holds.
            get {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.MAIN;
                    }
                       );
                    if (text != null)
                        return text.Color;
                    else
                        return Color.Empty;
                }
                else
                    return Color.Empty;
            }
            // Repaints only when the colour differs under Color equality, which also compares
            // known-colour identity and name.
            set {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.MAIN;
                    });
                    // Silently ignored when the text slot does not exist yet; set MainText first
                    // to create the entry.
                    if (text != null)
                        if (text.Color != value)
                        {
                            text.Color = value;
                            this.Refresh();
                        }
                }
            }
        }
        /// <summary>
        /// Gets or Sets the color of sub text field 1
        /// </summary>
        public Color SubText1Color
        {
            // Same lookup as MainTextColor but for SUB1.
            get {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.SUB1;
                    }
                        );
                    if (text != null)
                        return text.Color;
                    else
                        return Color.Empty;
                }
                else
                    return Color.Empty;
            }
            set {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB1;
                    });
                    if (text != null)
                        if (text.Color != value)
                        {
                            text.Color = value;
                            this.Refresh();
                        }
                }
            }
        }
        /// <summary>
        /// Gets or Sets the color of sub text field 2
        /// </summary>
        public Color SubText2Color
        {
            // Same lookup as MainTextColor but for SUB2.
            get {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText obj)
                    {
                        return obj.TextBoxType == LTextType.SUB2;
                    }
                        );
                    if (text != null)
                        return text.Color;
                    else
                        return Color.Empty;
                }
                else
                    return Color.Empty;
            }
            set {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB2;
                    });
                    if (text != null)
                        if (text.Color != value)
                        {
                            text.Color = value;
                            this.Refresh();
                        }
                }
            }
        }
        /// <summary>
        /// Gets or Sets the string alignment of the main text field.
        /// </summary>
        public StringFormat MainTextFormat
        {
            // Returns the StringFormat that DrawString copies for each paint. Its LineAlignment
            // decides whether multiline text is centred by hand.
            get {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                        {
                            return p.TextBoxType == LTextType.MAIN;
                        });
                    if (text != null)
                        return text.Alignment;
                    else
                        return null;
                }
                else
                    return null;
            }
            // Does not call Refresh, so a new alignment appears only at the next repaint triggered
            // some other way. StringFormat has no != operator, so this is a reference comparison.
            set {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.MAIN;
                    });
                    if (text != null)
                        if (text.Alignment != value)
                        {
                            text.Alignment = value;
                        }
                }
            }
        }
        /// <summary>
        /// Gets or Sets the stirng alignment of sub text field 1
        /// </summary>
        public StringFormat SubText1Format
        {
            // SUB1 counterpart of MainTextFormat; it also changes nothing on screen until the next
            // repaint.
            get {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB1;
                    });
                    if (text != null)
                        return text.Alignment;
                    else
                        return null;
                }
                else
                    return null;
            }
            set {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB1;
                    });
                    if (text != null)
                        if (text.Alignment != value)
                        {
                            text.Alignment = value;
                        }
                }
            }
        }
        /// <summary>
        /// Gets or Sets the stirng alignment of sub text field 2
        /// </summary>
        public StringFormat SubText2Format
        {
            // SUB2 counterpart of MainTextFormat; it also changes nothing on screen until the next
            // repaint.
            get {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB2;
                    });
                    if (text != null)
                        return text.Alignment;
                    else
                        return null;
                }
                else
                    return null;
            }
            set {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB2;
                    });
                    if (text != null)
                        if (text.Alignment != value)
                        {
                            text.Alignment = value;
                        }
                }
            }
        }

        /// <summary>
        /// Unlike the other text accessors, this has no null checks: it needs LayerTexts and a MAIN
        /// entry to exist. A non-empty size makes DrawString use the entry's Location and this size
        /// instead of the computed layout.
        /// </summary>
        public Size MainTextSize
        {
            get
            {
                LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.MAIN;
                    });
                return text.TextBoxSize;
            }
            // Neither setting nor getting repaints; the new box takes effect at the next paint.
            set
            {
                LText text = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.MAIN;
                    });
                // A copy of the incoming size is stored on the MAIN entry. Setting Size.Empty
                // sends the text back to automatic layout.
                text.TextBoxSize = new Size(value.Width, value.Height);
            }
        }

        /// <summary>
        /// Plain fields with no repaint. New values apply to text layout at the next paint and to
        /// picture placement at the next resize.
        /// </summary>
        public int XPadding
        {
            get { return m_xPadding; }
            set { m_xPadding = value; }
        }

        public int YPadding
        {
            get { return m_yPadding; }
            set { m_yPadding = value; }
        }

        /// <summary>
        /// Turning drop support on raises UILayer_MouseEnter and turning it off raises
        /// UILayer_MouseLeave, which gives broker subscribers a hover-style signal. Nothing fires
        /// when the value is unchanged.
        /// </summary>
        public override bool DropEnabled
        {
            get
            {
                return base.DropEnabled;
            }
            set
            {
                if (base.DropEnabled != value)
                {
                    base.DropEnabled = value;
                    if (base.DropEnabled)
                    {
                        if (UILayer_MouseEnter != null)
                            UILayer_MouseEnter(this, null);
                    }
                    else
                    {
                        if (UILayer_MouseLeave != null)
                            UILayer_MouseLeave(this, null);
                    }
                }
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Builds the control from a prepared UILayerProperties. It applies size, state and
        /// colours, fills the text caches, creates rotated fonts, normalises the fill, and places
        /// pictures that have no explicit location.
        /// </summary>
        public UILayer(UILayerProperties p)
            : base(p)
        {
            // Assigned before the setters below, because UIEnabled and UIVisible call Refresh, and
            // a paint reads m_thisProperties.
            m_thisProperties = p;

            this.Size = p.Size;
            this.UIEnabled = p.Enabled;
            this.UIVisible = p.Visible;
            this.TabIndex = p.TabIndex;

            // Written to base.BackColor directly, which skips the override's repaint and remote
            // feedback during construction.
            base.BackColor = p.BackColor;

            this.UIDraggable = p.Draggable;
            this.UIDroppable = p.Droppable;

            // Copies each text into its cache field; a later entry of the same type overwrites an
            // earlier one. Any other TextBoxType updates no cache field, but its font can still be
            // rotated below.
            if (m_thisProperties.LayerTexts != null)
            {
                foreach (LText text in m_thisProperties.LayerTexts)
                {
                    switch (text.TextBoxType)
                    {
                        case LTextType.MAIN:
                            m_mainText = text.Text;
                            break;
                        case LTextType.SUB1:
                            m_subText1 = text.Text;
                            break;
                        case LTextType.SUB2:
                            m_subText2 = text.Text;
                            break;
                    }

                    // Angles of 0 and 360 mean "not rotated" everywhere in this class, so no
                    // rotated font is built for them. DrawString checks the same three conditions
                    // before using RotateFont.
                    if (text.Rotate && (text.RotateAngle != 0) && (text.RotateAngle != 360))
                    {
                        // A short-lived Graphics supplies the DPI that CreateRotatedFont needs. It
                        // is disposed in finally even when font creation throws.
                        Graphics g = this.CreateGraphics();
                        try
                        {
                            // Font.Size is cast to int, so fractional sizes are truncated; 9.75
                            // becomes 9.
                            text.RotateFont = CreateRotatedFont(text.Font.Name, (int)text.Font.Size, text.RotateAngle, g);
                        }
                        finally
                        {
                            if (g != null)
                                g.Dispose();
                        }
                    }
                }
            }


            // Copies the gradient band widths for UIBeginPaint and raises a Transparency of 0 to
            // 1. The other constructors also set it to 1 when they create a fill.
            if (m_thisProperties.LayerFill != null)
            {
                m_startOffsetValue = m_thisProperties.LayerFill.StartColorOffset;
                m_endOffsetValue = m_thisProperties.LayerFill.EndColorOffset;

                if (m_thisProperties.LayerFill.Transparency == 0)
                    m_thisProperties.LayerFill.Transparency = 1;
            }

            // Places every picture that has no explicit location according to its LAlignment. For
            // a 100x40 client area, a 20x20 picture and padding 5/1: LEFT gives (5,10), RIGHT
            // (75,10), TOP (40,1), BOTTOM (40,19), and CENTER or any other value (40,10).
            if (m_thisProperties.LayerPictures != null)
            {
                foreach (LPicture pic in m_thisProperties.LayerPictures)
                {
                    if (pic.Bound.Size.IsEmpty)
                    {
                        if (pic.Bound.Width > this.ClientSize.Width || pic.Bound.Height > this.ClientSize.Height)
                        {
                            if (pic.Bound.Width > this.ClientSize.Width && pic.Bound.Height > this.ClientSize.Height)
                                pic.Size = new Size(this.ClientSize.Width, this.ClientSize.Height);
                            else if (pic.Bound.Width > this.ClientSize.Width)
                                pic.Size = new Size(this.ClientSize.Width, pic.Bound.Height);
                            else if (pic.Bound.Height > this.ClientSize.Height)
                                pic.Size = new Size(pic.Bound.Width, this.ClientSize.Height);

                        }
                    }

                    // Pictures with an explicit location keep it; only unplaced ones are
                    // positioned from ClientSize, which is why OnResize repeats this block.
                    if (!pic.HasLocation)
                    {
                        switch (pic.Alignment)
                        {
                            case LAlignment.LEFT:
                                pic.Location = new Point(m_xPadding, (this.ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                            case LAlignment.RIGHT:
                                pic.Location = new Point(this.ClientSize.Width - pic.Bound.Width - m_xPadding, (this.ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                            case LAlignment.TOP:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Width) / 2, m_yPadding);
                                break;
                            case LAlignment.BOTTOM:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Width) / 2, this.ClientSize.Height - pic.Bound.Height - m_yPadding);
                                break;
                            case LAlignment.CENTER:
                            default:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Width) / 2, (this.ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a self-contained layer from an image path plus up to three strings. It creates a
        /// fresh UILayerProperties with a gray solid border of width 10, no fill, an optional
        /// picture and a text entry for each non-empty string.
        /// </summary>
        internal UILayer(string imagePath, Size imageSize, LAlignment alignment, string Maintext, string SubText1, string SubText2)
            :base(null)
        {
            m_thisProperties = new UILayerProperties();
            // Puts the control's top-left corner at the bottom-right corner of the primary screen,
            // which is outside the visible screen area until a caller moves it.
            this.Location = new Point(Screen.PrimaryScreen.Bounds.Right,
                                      Screen.PrimaryScreen.Bounds.Bottom);

            this.UIEnabled = true;
            // No LayerFill is created here, so UIBeginPaint takes the no-fill background path for
            // layers built by this constructor.
            m_thisProperties.LayerBorder = new LBorder
            {
                Color = Color.Gray,
                IsRounded = false,
                Style = LBorderStyle.BORDER_SOLID,
                Width = 10
            };
            // A picture is added only when both a path and a non-empty size are given; otherwise
            // LayerPictures stays null and texts use the full width.
            if ((!string.IsNullOrEmpty(imagePath)) && (!imageSize.IsEmpty))
            {
                m_thisProperties.LayerPictures = new List<LPicture>();
                m_thisProperties.LayerPictures.Add(new LPicture
                {
                    Path = imagePath,
                    Alignment = alignment,
                    Bound = new System.Drawing.Rectangle(0, 0, imageSize.Width, imageSize.Height)
                });
            }

            // The texts list always exists after this constructor, even when all three strings are
            // empty, so MainText and similar setters can add entries later.
            m_thisProperties.LayerTexts = new List<LText>();
            // The main text is centred vertically and wraps. It is centred horizontally only when
            // there is no image; with an image it starts at the near edge, next to the picture.
            if (!string.IsNullOrEmpty(Maintext))
                m_thisProperties.LayerTexts.Add(new LText
                {
                    Text = Maintext,
                    Alignment = new StringFormat
                    {
                        LineAlignment = StringAlignment.Center,
                        Alignment = string.IsNullOrEmpty(imagePath) ? StringAlignment.Center : StringAlignment.Near
                    },
                    Multiline = true
                });
            // The sub texts are single-line and vertically centred, so DrawString truncates them
            // with "..." instead of wrapping.
            if (!string.IsNullOrEmpty(SubText1))
                m_thisProperties.LayerTexts.Add(new LText { Text = SubText1, TextBoxType = LTextType.SUB1, Alignment = new StringFormat { LineAlignment = StringAlignment.Center } });
            if (!string.IsNullOrEmpty(SubText2))
                m_thisProperties.LayerTexts.Add(new LText { Text = SubText2, TextBoxType = LTextType.SUB2, Alignment = new StringFormat { LineAlignment = StringAlignment.Center } });


            // The same placement as in the main constructor, using the ClientSize the control has
            // at this point, because this constructor never sets Size.
            if (m_thisProperties.LayerPictures != null)
            {
                foreach (LPicture pic in m_thisProperties.LayerPictures)
                {
                    if (pic.Bound.Size.IsEmpty)
                    {
                        if (pic.Bound.Width > this.ClientSize.Width || pic.Bound.Height > this.ClientSize.Height)
                        {
                            if (pic.Bound.Width > this.ClientSize.Width && pic.Bound.Height > this.ClientSize.Height)
                                pic.Size = new Size(this.ClientSize.Width, this.ClientSize.Height);
                            else if (pic.Bound.Width > this.ClientSize.Width)
                                pic.Size = new Size(this.ClientSize.Width, pic.Bound.Height);
                            else if (pic.Bound.Height > this.ClientSize.Height)
                                pic.Size = new Size(pic.Bound.Width, this.ClientSize.Height);
                        }
                    }

                    if (!pic.HasLocation)
                    {
                        switch (pic.Alignment)
                        {
                            case LAlignment.LEFT:
                                pic.Location = new Point(m_xPadding, (this.ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                            case LAlignment.RIGHT:
                                pic.Location = new Point(this.ClientSize.Width - pic.Bound.Width - m_xPadding, (this.ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                            case LAlignment.TOP:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Width) / 2, m_yPadding);
                                break;
                            case LAlignment.BOTTOM:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Width) / 2, this.ClientSize.Height - pic.Bound.Height - m_yPadding);
                                break;
                            case LAlignment.CENTER:
                            default:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Width) / 2, (this.ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a borderless layer showing only an image, sized and placed as given and attached
        /// to a parent control.
        /// </summary>
        public UILayer(string imagePath, Size imageSize, LAlignment alignment, Control parent, Size ControlSize, Point ControlPoint)
            : base(null)
        {
            m_thisProperties = new UILayerProperties();
            // This off-screen location is overwritten by ControlPoint a few steps later; the final
            // position is ControlPoint.
            this.Location = new Point(Screen.PrimaryScreen.Bounds.Right, Screen.PrimaryScreen.Bounds.Bottom);

            this.UIEnabled = true;

            // Size is set before the picture placement below, so the placement uses ControlSize
            // rather than a default size.
            this.Size = ControlSize;
            this.Location = ControlPoint;
            this.Parent = parent;

            // The border style is BORDER_NONE, so UIBeginPaint draws no outline even though a
            // colour is set.
            m_thisProperties.LayerBorder = new LBorder
            {
                Color = Color.Gray,
                IsRounded = false,
                Style = LBorderStyle.BORDER_NONE,
                Width = 0
            };
            // An empty fill object with Transparency 1. Unless its style is set later,
            // UIBeginPaint draws neither a gradient nor a solid fill, but the non-null LayerFill
            // still sends the background down the screen-copy path.
            m_thisProperties.LayerFill = new LFill();
            m_thisProperties.LayerFill.Transparency = 1;

            if ((!string.IsNullOrEmpty(imagePath)) && (!imageSize.IsEmpty))
            {
                m_thisProperties.LayerPictures = new List<LPicture>();
                m_thisProperties.LayerPictures.Add(new LPicture
                {
                    Path = imagePath,
                    Alignment = alignment,
                    Bound = new System.Drawing.Rectangle(0, 0, imageSize.Width, imageSize.Height)
                });
            }

            // The texts list starts empty; DrawString returns at once until text is added through
            // MainText, SubText1 or SubText2.
            m_thisProperties.LayerTexts = new List<LText>();

            // Places the single optional picture exactly as the other constructors do.
            if (m_thisProperties.LayerPictures != null)
            {
                foreach (LPicture pic in m_thisProperties.LayerPictures)
                {

                    if (pic.Bound.Size.IsEmpty)
                    {
                        if (pic.Bound.Width > this.ClientSize.Width || pic.Bound.Height > this.ClientSize.Height)
                        {
                            if (pic.Bound.Width > this.ClientSize.Width && pic.Bound.Height > this.ClientSize.Height)
                                pic.Size = new Size(this.ClientSize.Width, this.ClientSize.Height);
                            else if (pic.Bound.Width > this.ClientSize.Width)
                                pic.Size = new Size(this.ClientSize.Width, pic.Bound.Height);
                            else if (pic.Bound.Height > this.ClientSize.Height)
                                pic.Size = new Size(pic.Bound.Width, this.ClientSize.Height);
                        }
                    }

                    if (!pic.HasLocation)
                    {
                        switch (pic.Alignment)
                        {
                            case LAlignment.LEFT:
                                pic.Location = new Point(m_xPadding, (this.ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                            case LAlignment.RIGHT:
                                pic.Location = new Point(this.ClientSize.Width - pic.Bound.Width - m_xPadding, (this.ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                            case LAlignment.TOP:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Width) / 2, m_yPadding);
                                break;
                            case LAlignment.BOTTOM:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Width) / 2, this.ClientSize.Height - pic.Bound.Height - m_yPadding);
                                break;
                            case LAlignment.CENTER:
                            default:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Width) / 2, (this.ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                        }
                    }
                }
            }
        }
        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Draws texts
        /// </summary>
        /// <param name="gxBuffer">Graphics object of a buffer</param>

        private void DrawString(Graphics gxBuffer)
        {
            // Lays out and draws every LText that has non-null text onto the off-screen Graphics.
            // Each entry gets a rectangle (computed from the first picture's alignment, or taken
            // from its own Location and TextBoxSize). The text is then wrapped, truncated or
            // rotated to fit, and drawn with a temporary brush. Any exception is reported and
            // swallowed, so a bad text setting never breaks the rest of the paint.
            try
            {
                // With no texts there is nothing to measure; this also keeps the Find calls below
                // off a null list.
                if (m_thisProperties.LayerTexts == null || m_thisProperties.LayerTexts.Count == 0)
                    return;

                Rectangle textRect = new Rectangle();
                Rectangle textRotateRect = new Rectangle();

                int rotateTextWidth = 0, rotateTextHeight = 0;

                // A SUB3 entry's box width is reserved on the right: it is subtracted from the
                // MAIN and SUB1 widths and from the SUB2 width when there is a LEFT or RIGHT
                // picture. With a 200-pixel client, a 30-pixel LEFT picture, padding 5 and a
                // 40-pixel SUB3 box, MAIN gets 200-30-15-40 = 115 pixels.
                int maintextBoxXSize = 0;
                LText layertext = m_thisProperties.LayerTexts.Find(delegate(LText p)
                    {
                        return p.TextBoxType == LTextType.SUB3;
                    });
                if(layertext != null)
                {
                    maintextBoxXSize=layertext.TextBoxSize.Width;
                }
                // Entries with null Text are skipped entirely. Entries are drawn in list order, so
                // later ones paint over earlier ones where they overlap.
                foreach (LText text in this.m_thisProperties.LayerTexts.Where(text => text.Text != null))
                {
                    //set each text's location
                    if (text.TextBoxSize.IsEmpty)
                    {
                        // Automatic layout uses only the first picture. The text area is the side
                        // of the control that picture leaves free.
                        if (m_thisProperties.LayerPictures != null && m_thisProperties.LayerPictures.Count > 0)
                        {
                            LPicture firstPic = m_thisProperties.LayerPictures.First();
                            switch (text.TextBoxType)
                            {
                                // MAIN fills the free area and takes only the top half when a SUB1
                                // or SUB2 entry exists. With a 200x40 client, a 30-pixel LEFT
                                // picture and padding 5/1: x = 30+10 = 40, y = 1, width =
                                // 200-30-15 = 155, height = 38, or 19 with sub texts.
                                case LTextType.MAIN:
                                    m_mainText = text.Text;
                                    switch (firstPic.Alignment)
                                    {
                                        case LAlignment.LEFT:
                                            if (!m_thisProperties.LayerTexts.Exists(p => (p.TextBoxType == LTextType.SUB1 || p.TextBoxType == LTextType.SUB2)))
                                                textRect = new Rectangle(firstPic.Bound.Width + 2 * m_xPadding, m_yPadding, this.ClientSize.Width - firstPic.Bound.Width - 3 * m_xPadding - maintextBoxXSize, this.ClientSize.Height - 2 * m_yPadding);
                                            else
                                                textRect = new Rectangle(firstPic.Bound.Width + 2 * m_xPadding, m_yPadding, this.ClientSize.Width - firstPic.Bound.Width - 3 * m_xPadding - maintextBoxXSize, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.RIGHT:
                                            // With the picture on the right, text starts at the
                                            // left padding. The width again excludes the picture
                                            // and three paddings, for example 200-30-15 = 155.
                                            if (!m_thisProperties.LayerTexts.Exists(p => (p.TextBoxType == LTextType.SUB1 || p.TextBoxType == LTextType.SUB2)))
                                                textRect = new Rectangle(m_xPadding, m_xPadding, this.ClientSize.Width - firstPic.Bound.Width - 3 * m_xPadding, this.ClientSize.Height - 2 * m_yPadding);
                                            else
                                                textRect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - firstPic.Bound.Width - 3 * m_xPadding, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.TOP:
                                            // Text goes below a TOP picture. For a 60-pixel-high
                                            // client, a 20-pixel picture and y padding 1: y = 22
                                            // and height = 60-20-3 = 37.
                                            textRect = new Rectangle(m_xPadding, firstPic.Bound.Height + 2 * m_yPadding, this.ClientSize.Width - 2 * m_xPadding, this.ClientSize.Height - firstPic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        case LAlignment.BOTTOM:
                                            // With the picture at the bottom, text starts at the
                                            // top padding and uses the same reduced height, 37 in
                                            // the example above.
                                            textRect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - 2 * m_xPadding, this.ClientSize.Height - firstPic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        default:
                                            textRect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - 2 * m_xPadding, this.ClientSize.Height - 2 * m_yPadding);
                                            break;
                                    }
                                    break;
                                case LTextType.SUB1:
                                    m_subText1 = text.Text;
                                    // SUB1 takes the lower half, starting at y =
                                    // ClientSize.Height/2. When SUB2 exists it gets only half of
                                    // the free width, and SUB2 uses the other half.
                                    bool sub2IsExist = m_thisProperties.LayerTexts.Exists(p => p.TextBoxType == LTextType.SUB2);
                                    switch (firstPic.Alignment)
                                    {
                                        case LAlignment.LEFT:
                                            // LEFT picture with SUB2 present: 200x40 client,
                                            // 30-pixel picture, padding 5/1 gives (40, 20, 77,
                                            // 19), because integer division turns 155/2 into 77.
                                            if (!sub2IsExist)
                                                textRect = new Rectangle(firstPic.Bound.Width + 2 * m_xPadding, this.ClientSize.Height / 2, this.ClientSize.Width - firstPic.Bound.Width - 3 * m_xPadding - maintextBoxXSize, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                            else
                                                textRect = new Rectangle(firstPic.Bound.Width + 2 * m_xPadding, this.ClientSize.Height / 2, (this.ClientSize.Width - firstPic.Bound.Width - 3 * m_xPadding - maintextBoxXSize) / 2, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.RIGHT:
                                            if (!sub2IsExist)
                                                textRect = new Rectangle(m_xPadding, this.ClientSize.Height / 2, this.ClientSize.Width - firstPic.Bound.Width - 3 * m_xPadding, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                            else
                                                textRect = new Rectangle(m_xPadding, this.ClientSize.Height / 2, (this.ClientSize.Width - firstPic.Bound.Width - 3 * m_xPadding) / 2, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.TOP:
                                            textRect = new Rectangle(m_xPadding, firstPic.Bound.Height + 2 * m_yPadding, this.ClientSize.Width - 2 * m_xPadding, this.ClientSize.Height - firstPic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        case LAlignment.BOTTOM:
                                            textRect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - 2 * m_xPadding, this.ClientSize.Height - firstPic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        default:
                                            textRect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - 2 * m_xPadding, this.ClientSize.Height - 2 * m_yPadding);
                                            break;
                                    }
                                    break;
                                case LTextType.SUB2:
                                    m_subText2 = text.Text;
                                    switch (firstPic.Alignment)
                                    {
                                        case LAlignment.LEFT:
                                            // SUB2 starts around the middle of the free area. LEFT
                                            // picture: x = (200+30+5)/2 = 117, y = 20, width =
                                            // (200-30-15)/2 = 77, height = 19.
                                            textRect = new Rectangle((this.ClientSize.Width + firstPic.Bound.Width + m_xPadding) / 2, this.ClientSize.Height / 2, (this.ClientSize.Width - firstPic.Bound.Width - 3 * m_xPadding - maintextBoxXSize) / 2, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.RIGHT:
                                            // RIGHT picture: x = (200-30-5)/2 = 82, so SUB2 ends
                                            // before the picture; the width formula is the same as
                                            // in the LEFT case.
                                            textRect = new Rectangle((this.ClientSize.Width - firstPic.Bound.Width - m_xPadding) / 2, this.ClientSize.Height / 2, (this.ClientSize.Width - firstPic.Bound.Width - 3 * m_xPadding - maintextBoxXSize) / 2, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.TOP:
                                            textRect = new Rectangle(m_xPadding, firstPic.Bound.Height + 2 * m_yPadding, this.ClientSize.Width - 2 * m_xPadding, this.ClientSize.Height - firstPic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        case LAlignment.BOTTOM:
                                            textRect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - 2 * m_xPadding, this.ClientSize.Height - firstPic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        default:
                                            textRect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - 2 * m_xPadding, this.ClientSize.Height - 2 * m_yPadding);
                                            break;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // Layout without pictures uses the whole client area less padding. For
                            // 200x40 and padding 5/1, MAIN is (5, 1, 190, 38), or height 19 when
                            // SUB1 or SUB2 exists.
                            switch (text.TextBoxType)
                            {
                                case LTextType.MAIN:
                                    m_mainText = text.Text;
                                    if (!m_thisProperties.LayerTexts.Exists(p => (p.TextBoxType == LTextType.SUB1 || p.TextBoxType == LTextType.SUB2)))
                                        textRect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - 2 * m_xPadding - maintextBoxXSize, this.ClientSize.Height - 2 * m_yPadding);
                                    else
                                        textRect = new Rectangle(m_xPadding, m_yPadding, this.ClientSize.Width - 2 * m_xPadding - maintextBoxXSize, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                    break;
                                case LTextType.SUB1:
                                    m_subText1 = text.Text;
                                    bool sub21IsExist = m_thisProperties.LayerTexts.Exists(p => p.TextBoxType == LTextType.SUB2);
                                    // SUB1 starts at y = 20 with width 190, or 95 when SUB2 shares
                                    // the row.
                                    if (!sub21IsExist)
                                        textRect = new Rectangle(m_xPadding, this.ClientSize.Height / 2, this.ClientSize.Width - 2 * m_xPadding - maintextBoxXSize, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                    else
                                        textRect = new Rectangle(m_xPadding, this.ClientSize.Height / 2, (this.ClientSize.Width - 2 * m_xPadding - maintextBoxXSize) / 2, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                    break;
                                case LTextType.SUB2:
                                    m_subText2 = text.Text;
                                    // SUB2 starts at the horizontal centre, (100, 20, 95, 19) in
                                    // the 200x40 example, and does not subtract the SUB3
                                    // reservation.
                                    textRect = new Rectangle(this.ClientSize.Width / 2, this.ClientSize.Height / 2, (this.ClientSize.Width - 2 * m_xPadding) / 2, (this.ClientSize.Height - 2 * m_yPadding) / 2);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // An explicit box bypasses every automatic rule above; the entry's
                        // Location and TextBoxSize are used as given.
                        textRect = new Rectangle(text.Location.X, text.Location.Y, text.TextBoxSize.Width, text.TextBoxSize.Height);
                    }


                    string showText = string.Empty;
                    // A copy of the stored alignment, so the LineAlignment changes made below
                    // affect only this draw and not the entry's StringFormat.
                    StringFormat textFormat = new StringFormat(text.Alignment);
                    // Reset for each entry, so one wrapped text does not make the next one draw at
                    // its Location point.
                    m_isEditedMultipleLine = false;

                    // Multiline entries are wrapped. Single-line entries further down are
                    // truncated with "..." or drawn rotated.
                    if (text.Multiline)
                    {
                        // The two-character sequence backslash-n inside the text is treated as an
                        // explicit line break and replaced with a real newline; no automatic
                        // wrapping happens in that case.
                        if (text.Text.Contains("\\n"))
                        {
                            showText = text.Text.Replace("\\n", "\n");
                            if (text.Alignment.LineAlignment == StringAlignment.Center)
                            {
                                // Vertical centring is done by hand: the rectangle moves down by
                                // half of the unused height, and the text is then drawn with Near
                                // alignment. For a 38-pixel box and 24 pixels of measured text the
                                // offset is 7.
                                textRect.Offset(0, (textRect.Height - (int)gxBuffer.MeasureString(showText, text.Font).Height) / 2);
                            }
                            textFormat.LineAlignment = StringAlignment.Near;
                        }
                        else
                        {
                            // Greedy word wrap for centred text. Characters are added one by one,
                            // and each prefix is measured against the rectangle width until it no
                            // longer fits.
                            if (text.Alignment.LineAlignment == StringAlignment.Center)
                            {
                                char[] eachChar = text.Text.ToCharArray();

                                string currentString = "";

                                for (int i = 0; i < eachChar.Length; i++)
                                {
                                    currentString = currentString + eachChar[i].ToString();

                                    // MeasureString reports the widest line of a string that
                                    // contains newlines, so a broken line inside currentString
                                    // does not affect measuring the new line.
                                    if (gxBuffer.MeasureString(currentString, text.Font).Width < textRect.Width)
                                    {
                                        if (i == (eachChar.Length - 1))
                                        {
                                            showText = showText + currentString;
                                        }

                                    }
                                    else
                                    {
                                        // Prefers to break after the last space. Everything after
                                        // that space is handed back to the loop so the partial
                                        // word is measured again on the next line.
                                        int lastSpacePosition = (int)currentString.LastIndexOf(' ');
                                        if (lastSpacePosition >= 0)
                                        {
                                            // Rewind example: for "hello world" with the overflow
                                            // at i = 8 ('r'), currentString is "hello wor" with
                                            // the space at 5. i drops by 9-5-1 = 3 to 5, and the
                                            // loop's i++ resumes at 'w'.
                                            i -= (currentString.Length - lastSpacePosition) - 1;
                                            currentString = currentString.Remove((lastSpacePosition + 1), currentString.Length - lastSpacePosition - 1);
                                            currentString = currentString + '\n';
                                            showText = showText + currentString;
                                            currentString = "";
                                        }
                                        else
                                        {
                                            // Without a space, the word is cut at the character
                                            // that overflowed: it is removed, a newline is added
                                            // and i steps back so that character starts the next
                                            // line. LastIndexOf returns -1 when there is no
                                            // newline, so a two-character run already qualifies.
                                            if (currentString.Length - currentString.LastIndexOf('\n') > 2)
                                            {
                                                currentString = currentString.Remove(currentString.Length - 1, 1);
                                                currentString = currentString + '\n';
                                                i--;
                                            }
                                            else
                                            {
                                                // A line that cannot be split further is flushed as
                                                // it is. A newline is added only when characters
                                                // remain, so the text never ends with an empty line.
                                                showText = showText + currentString + (i < eachChar.Length - 1 ? "\n" : "");
                                                currentString = "";
                                            }
                                        }
                                    }

                                }
                                // After wrapping, the whole block is centred vertically the same
                                // way as for explicit breaks.
                                textRect.Offset(0, (textRect.Height - (int)gxBuffer.MeasureString(showText, text.Font).Height) / 2);
                                textFormat.LineAlignment = StringAlignment.Near;
                            }
                            else
                            {
                                // Non-centred text is wrapped only when its full width exceeds the
                                // rectangle. The same break rules apply, but a wrapped result is
                                // drawn from the entry's Location point instead of the rectangle.
                                SizeF textsize = gxBuffer.MeasureString(text.Text, text.Font);
                                if ((int)textsize.Width > textRect.Width)
                                {
                                    char[] eachChar = text.Text.ToCharArray();

                                    string currentString = "";

                                    for (int i = 0; i < eachChar.Length; i++)
                                    {
                                        currentString = currentString + eachChar[i].ToString();

                                        if (gxBuffer.MeasureString(currentString, text.Font).Width < textRect.Width)
                                        {
                                            if (i == (eachChar.Length - 1))
                                            {
                                                showText = showText + currentString;
                                            }

                                        }
                                        else
                                        {
                                            int lastSpacePosition = (int)currentString.LastIndexOf(' ');
                                            if (lastSpacePosition >=0)
                                            {
                                                i -= (currentString.Length - lastSpacePosition) - 1;
                                                currentString = currentString.Remove((lastSpacePosition + 1), currentString.Length - lastSpacePosition - 1);
                                                currentString = currentString + '\n';
                                                showText = showText + currentString;
                                                currentString = "";
                                            }
                                            else if (currentString.Length - currentString.LastIndexOf('\n') > 2)
                                            {
                                                currentString = currentString.Remove(currentString.Length - 1, 1);
                                                currentString = currentString + '\n';
                                                i--;
                                            }
                                            else
                                            {
                                                showText = showText + currentString + (i < eachChar.Length - 1 ? "\n" : "");
                                                currentString = "";
                                            }
                                        }

                                    }
                                    // Marks this entry so that the drawing step uses the point
                                    // overload at text.Location.
                                    m_isEditedMultipleLine = true;
                                }
                                else
                                {
                                    showText = text.Text;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Single-line text that is too wide is shortened with an ellipsis. Rotated
                        // text is checked against the client height, because it runs vertically,
                        // and other text against the rectangle width.
                        showText = text.Text;
                        if (text.Rotate && (text.RotateAngle != 0) && (text.RotateAngle != 360))
                        {
                            SizeF releaseTextSizeF = gxBuffer.MeasureString(showText, text.RotateFont);
                            // Leading characters are removed until the rest fits, and the fitting
                            // length decides how much of the original beginning is kept. Example:
                            // an 11-character text that fits after 3 removals keeps its first 8-2
                            // = 6 characters followed by "...".
                            if (gxBuffer.MeasureString(showText, text.RotateFont).Width > this.ClientSize.Height)
                            {
                                for (; gxBuffer.MeasureString(showText, text.RotateFont).Width > this.ClientSize.Height; showText = showText.Remove(0, 1))
                                {
                                }
                                // When not even one character fits, this return leaves DrawString,
                                // so entries after this one are not drawn in this paint.
                                int rlength = showText.Length;
                                if (rlength == 0)
                                    return;
                                else
                                {
                                    // Keeps two characters fewer than the fitting length to make
                                    // room for "..."; a fitting length of 2 or less leaves the
                                    // text empty.
                                    if (showText.Length > 2)
                                        showText = string.Format("{0}...", text.Text.Substring(0, showText.Length - 2));
                                    else
                                        showText = string.Empty;
                                }

                            }
                        }
                        else
                        {
                            if (gxBuffer.MeasureString(showText, text.Font).Width > textRect.Width)
                            {
                                // Same truncation as for rotated text, measured with the normal
                                // font against the rectangle width.
                                for (; gxBuffer.MeasureString(showText, text.Font).Width > textRect.Width; showText = showText.Remove(0, 1))
                                {
                                }
                                int rlength = showText.Length;
                                if (rlength == 0)
                                    return;
                                else
                                {
                                    if (showText.Length > 2)
                                        showText = string.Format("{0}...", text.Text.Substring(0, showText.Length - 2));
                                    else
                                        showText = string.Empty;
                                }


                            }
                        }
                    }

                    // Holds the alignment for rotated drawing only; non-rotated text uses
                    // textFormat. Both are disposed after the draw.
                    StringFormat drawFormat = new StringFormat();

                    // Builds the target rectangle for rotated text from the measured width W and
                    // height H of the rotated string. For 0–90 degrees it is (0, 0, W, H+W); with
                    // W = 60 and H = 12 that is (0, 0, 60, 72).
                    if (text.Rotate && (text.RotateAngle != 0) && (text.RotateAngle != 360))
                    {
                        if (text.RotateAngle > 0 && text.RotateAngle <= 90)
                        {
                            rotateTextWidth = (int)gxBuffer.MeasureString(showText, text.RotateFont).Width;
                            rotateTextHeight = (int)(gxBuffer.MeasureString(showText, text.RotateFont).Height + gxBuffer.MeasureString(showText, text.RotateFont).Width);
                            textRotateRect = new Rectangle(0, 0, rotateTextWidth, rotateTextHeight);
                        }
                        else if (text.RotateAngle >= 270 && text.RotateAngle < 360)
                        {
                            // For 270–360 degrees the width is 2H+W, which is 84 in the example,
                            // and the height is W.
                            rotateTextWidth = (int)(2 * gxBuffer.MeasureString(showText, text.RotateFont).Height + +gxBuffer.MeasureString(showText, text.RotateFont).Width);
                            rotateTextHeight = (int)gxBuffer.MeasureString(showText, text.RotateFont).Width;
                            textRotateRect = new Rectangle(0, 0, rotateTextWidth, rotateTextHeight);
                        }
                        else if (text.RotateAngle > 90 && text.RotateAngle <= 180)
                        {
                            // For 90–180 degrees the rectangle is anchored at the right edge less
                            // padding, with a negative width of twice 2H+W. The 180–270 case
                            // anchors at the right edge itself.
                            rotateTextWidth = (int)(2 * gxBuffer.MeasureString(showText, text.RotateFont).Height + +gxBuffer.MeasureString(showText, text.RotateFont).Width);
                            rotateTextHeight = (int)(2 * gxBuffer.MeasureString(showText, text.RotateFont).Height + +gxBuffer.MeasureString(showText, text.RotateFont).Width);
                            textRotateRect = new Rectangle(this.ClientSize.Width - m_xPadding, (int)m_yPadding, -2 * rotateTextWidth, rotateTextHeight);
                        }
                        else if (text.RotateAngle > 180 && text.RotateAngle < 270)
                        {
                            rotateTextWidth = (int)(2 * gxBuffer.MeasureString(showText, text.RotateFont).Height + +gxBuffer.MeasureString(showText, text.RotateFont).Width);
                            rotateTextHeight = (int)(2 * gxBuffer.MeasureString(showText, text.RotateFont).Height + +gxBuffer.MeasureString(showText, text.RotateFont).Width);
                            textRotateRect = new Rectangle(this.ClientSize.Width, 0, -2 * rotateTextWidth, rotateTextHeight);
                        }
                        // RotateHalignment accepts "near", "center" or "far", compared
                        // case-insensitively under the current culture; any other value leaves the
                        // rectangle where it is. For 0–90 degrees, "center" shifts by (ClientWidth
                        // - H - xPadding)/2, which is 91 for 200, 12 and 5.
                        if (text.RotateHalignment != null)
                        {
                            if ((text.RotateAngle > 0 && text.RotateAngle <= 90) || (text.RotateAngle >= 270 && text.RotateAngle < 360))
                            {
                                if (text.RotateHalignment.Equals("near", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(0, 0);
                                }
                                else if (text.RotateHalignment.Equals("center", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset((this.ClientSize.Width - (int)gxBuffer.MeasureString(showText, text.RotateFont).Height - (int)m_xPadding) / 2, 0);
                                }
                                else if (text.RotateHalignment.Equals("far", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(this.ClientSize.Width - (int)gxBuffer.MeasureString(showText, text.RotateFont).Height - (int)m_xPadding, 0);
                                }
                            }
                            else if ((text.RotateAngle > 90 && text.RotateAngle <= 180) || (text.RotateAngle > 180 && text.RotateAngle < 270))
                            {
                                // For angles between 90 and 270 the shift is based on the text
                                // width or the client width instead, because those rectangles are
                                // anchored at the right edge.
                                if (text.RotateHalignment.Equals("near", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset((int)gxBuffer.MeasureString(showText, text.RotateFont).Width / 2, 0);
                                }
                                else if (text.RotateHalignment.Equals("center", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset((this.ClientSize.Width) / 2, 0);
                                }
                                else if (text.RotateHalignment.Equals("far", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(this.ClientSize.Width - (int)gxBuffer.MeasureString(showText, text.RotateFont).Width / 2, 0);
                                }
                            }
                        }

                        // Vertical placement uses the same three keywords. For 0–90 degrees,
                        // "center" shifts by (ClientHeight - W - yPadding)/2, which is 19 for a
                        // 100-pixel client, W = 60 and padding 1.
                        if (text.RotateValignment != null)
                        {
                            if ((text.RotateAngle > 0 && text.RotateAngle <= 90) || (text.RotateAngle >= 270 && text.RotateAngle < 360))
                            {
                                if (text.RotateValignment.Equals("near", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(0, 0);
                                }
                                else if (text.RotateValignment.Equals("center", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(0, (this.ClientSize.Height - (int)gxBuffer.MeasureString(showText, text.RotateFont).Width - (int)m_yPadding) / 2);
                                }
                                else if (text.RotateValignment.Equals("far", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(0, this.ClientSize.Height - (int)gxBuffer.MeasureString(showText, text.RotateFont).Width - (int)m_yPadding);
                                }
                            }
                            else if ((text.RotateAngle > 90 && text.RotateAngle <= 180))
                            {
                                // For 90–180 degrees the keywords move the rectangle relative to
                                // half the client height.
                                if (text.RotateValignment.Equals("near", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(0, (int)gxBuffer.MeasureString(showText, text.RotateFont).Width - this.ClientSize.Height / 2);
                                }
                                else if (text.RotateValignment.Equals("center", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(0, (int)gxBuffer.MeasureString(showText, text.RotateFont).Width / 2);
                                }
                                else if (text.RotateValignment.Equals("far", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(0, this.ClientSize.Height / 2);
                                }
                            }
                            else if ((text.RotateAngle > 180 && text.RotateAngle < 270))
                            {
                                // For 180–270 degrees the offsets also include the text height H.
                                if (text.RotateValignment.Equals("near", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(0, (int)gxBuffer.MeasureString(showText, text.RotateFont).Height - this.ClientSize.Height / 2);
                                }
                                else if (text.RotateValignment.Equals("center", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(0, (int)gxBuffer.MeasureString(showText, text.RotateFont).Height - (int)gxBuffer.MeasureString(showText, text.RotateFont).Width / 2);
                                }
                                else if (text.RotateValignment.Equals("far", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    textRotateRect.Offset(0, (int)gxBuffer.MeasureString(showText, text.RotateFont).Height + this.ClientSize.Height / 2 - (int)gxBuffer.MeasureString(showText, text.RotateFont).Width);
                                }
                            }
                        }
                        // Angles from 270 to below 360 draw with Near line alignment; every other
                        // rotated angle uses Far. Both centre horizontally inside the rotated
                        // rectangle.
                        if (text.RotateAngle >= 270 && text.RotateAngle < 360)
                        {
                            drawFormat = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Near };
                        }
                        else
                        {
                            drawFormat = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Far };
                        }

                    }
                    // A disabled control draws every text in DarkGray whatever its configured
                    // colour is. The brush is created for each entry and disposed in finally.
                    var solidBrush = this.UIEnabled ? new SolidBrush(text.Color) : new SolidBrush(Color.DarkGray);

                    try
                    {
                        if (text.Rotate && (text.RotateAngle != 0) && (text.RotateAngle != 360))
                        {
                            gxBuffer.DrawString(showText, text.RotateFont, solidBrush, textRotateRect, drawFormat);
                        }
                        else
                        {
                            // Text with inserted line breaks is drawn from its Location point, so
                            // its lines are not clipped to the computed rectangle.
                            if (m_isEditedMultipleLine)
                                gxBuffer.DrawString(showText, text.Font, solidBrush, text.Location.X, text.Location.Y, textFormat);
                            else
                                gxBuffer.DrawString(showText, text.Font, solidBrush, textRect, textFormat);
                        }
                    }
                    finally
                    {
                        if (solidBrush != null)
                            solidBrush.Dispose();
                    }
                    // Both formats are disposed at the end of each pass through the loop. They are
                    // not in the finally, so an exception while drawing leaves them to the garbage
                    // collector.
                    drawFormat.Dispose();
                    textFormat.Dispose();
                }
            }
            catch (Exception e)
            {
                // Reported with the method name and swallowed, so UIBeginPaint still copies the
                // rest of the image to the screen.
                HandleException.Process("UILayer.cs - DrawString() : " + e.Message);
            }
        }

        /// <summary>
        /// Updates the text field of UILayer view
        /// </summary>
        /// <param name="text">Updated text</param>
        /// <param name="type">Which type of text box</param>
        private void UpdateText(string text, LTextType type)
        {
            // Sets the text of the first entry with the given type, or adds a new entry, creating
            // the list if needed, and repaints. Errors are reported, not thrown, so the cached
            // field in the caller may already hold the new value even if this fails.
            try
            {
                if (m_thisProperties.LayerTexts == null)
                    m_thisProperties.LayerTexts = new List<LText>();
                // A new entry gets only Text and TextBoxType; font, colour and alignment keep
                // LText's defaults until set through the matching properties.
                LText ltext = m_thisProperties.LayerTexts.Find(p => p.TextBoxType == type);
                if (ltext != null)
                {
                    ltext.Text = text;
                }
                else
                {
                    ltext = new LText();
                    ltext.Text = text;
                    ltext.TextBoxType = type;
                    m_thisProperties.LayerTexts.Add(ltext);
                }
                Refresh();
            }
            catch (Exception e)
            {
                HandleException.Process("UILayer.cs - UpdateText() : " + e.Message);
            }
        }

        /// <summary>
        /// Creates a rotated font
        /// </summary>
        /// <param name="fontname">a specific font name</param>
        /// <param name="height">a specific font height</param>
        /// <param name="angleInDegrees">a specific rotated angle</param>
        private Font CreateRotatedFont(String fontname, int height, int angleInDegrees, Graphics g)
        {
            // Builds a GDI font through the Windows CE LogFont structure. Its Escapement and
            // Orientation are in tenths of a degree, so 90 becomes 900 and both the text line and
            // each glyph turn by that angle.
            Microsoft.WindowsCE.Forms.LogFont f = new Microsoft.WindowsCE.Forms.LogFont();

            // A negative LOGFONT height asks for a character height, not a cell height. Scaling by
            // DpiY/96 turns 10 into -10 at 96 dpi and -20 at 192 dpi.
            f.Height = (int)(-1 * height * g.DpiY / 96);
            f.FaceName = fontname;
            f.Escapement = angleInDegrees * 10;
            f.Orientation = f.Escapement;

            f.CharSet = Microsoft.WindowsCE.Forms.LogFontCharSet.Default;
            f.OutPrecision = Microsoft.WindowsCE.Forms.LogFontPrecision.Default;
            f.ClipPrecision = Microsoft.WindowsCE.Forms.LogFontClipPrecision.Default;
            f.Quality = Microsoft.WindowsCE.Forms.LogFontQuality.Default;
            f.PitchAndFamily = Microsoft.WindowsCE.Forms.LogFontPitchAndFamily.Default;

            return f.ToFont();
        }

        #endregion Private Methods

        #region Protected Methods

        /// <summary>
        /// Handler for UIBaseClicked
        /// </summary>
        protected override void UIBaseClicked()
        {
        }

        /// <summary>
        /// Subscribers receive UILayer_Click before the base class handles the selection.
        /// </summary>
        protected override void UIBaseSelected(object sender)
        {
            if (UILayer_Click != null)
                UILayer_Click(this, null);
            base.UIBaseSelected(sender);
        }

        public override void RaiseRemoteAccessAction()
        {
        }

        /// <summary>
        /// Handler for UIBeginPaint
        /// </summary>
        /// <param name="e">System Paint Event Arguments</param>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
            // Composes the whole control in an off-screen image and copies it to the screen. The
            // steps run in this order: background, fill, pictures, border, rounded-corner masking,
            // then text. The final image is also kept as BackgroundImage so that Refresh and
            // UISuspendLayout can manage the cache.
            Boolean drawRounded;
            if (m_thisProperties.LayerBorder != null)
            {
                drawRounded = m_thisProperties.LayerBorder.IsRounded;
            }
            else
            {
                drawRounded = false;
            }
            try
            {
                // Both images are disposed by the using blocks. The mask image exists only for
                // rounded borders; otherwise it is null and unused.
                using (var gxDestination = UIImage.Create(ClientSize.Width, ClientSize.Height))
                using (var roundMask = drawRounded ?UIImage.Create(ClientSize.Width, ClientSize.Height) : null)
                {
                    // Fill, pictures and border go to this target. For rounded layers that is the
                    // mask image, which is copied through the rounded mask afterwards, so those
                    // parts are clipped to the rounded shape.
                    UIImage roundMaskOrDestination = drawRounded ? roundMask : gxDestination;
                    // Background clearing and text drawing go straight to the destination image,
                    // whatever the border shape.
                    Graphics graphics = gxDestination.Graphics;

                    // Draw background color
                    if (CustomMethod || !drawRounded && m_thisProperties.LayerFill == null && !BackColor.IsSystemColor)
                    {
                        // An unrounded layer with no fill and a non-system BackColor copies its
                        // parent's background: the matching part of the parent's BackgroundImage,
                        // or the parent's BackColor. With CustomMethod set, the layer's own
                        // BackColor is used instead.
                        if (!CustomMethod && !drawRounded && m_thisProperties.LayerFill == null && !BackColor.IsSystemColor)
                        {
                            // A parent that does not implement IControlBackground offers no
                            // background image, so its BackColor is used.
                            IControlBackground parent = Parent as IControlBackground;

                            if (parent == null)
                            {
                                graphics.Clear(Parent.BackColor);
                            }
                            else if (parent.BackgroundImage != null)
                            {
                                // Copies the part of the parent's image that lies under this
                                // control's Bounds to (0,0), which makes the layer blend into the
                                // parent.
                                graphics.DrawImage(parent.BackgroundImage, 0, 0, Bounds, GraphicsUnit.Pixel);
                            }
                            else
                            {
                                graphics.Clear(Parent.BackColor);
                            }
                        }
                        else
                        {
                            // Reached only when CustomMethod is set; the layer clears with its own
                            // BackColor.
                            graphics.Clear(BackColor);
                        }
                    }
                    else
                    {
                        // In every other case the pixels already on the paint surface are copied
                        // into the target through the device context, which is released right
                        // after the copy.
                        IntPtr backgroundHDC = e.Graphics.GetHdc();
                        GDI.BitBlt(roundMaskOrDestination.Hdc, 0, 0, Width, Height, backgroundHDC, 0, 0, GDI.SRCCOPY);
                        e.Graphics.ReleaseHdc(backgroundHDC);
                    }

                    // The gradient covers the area between the start and end bands. For a
                    // horizontal (LINEARX) fill 100 pixels wide with offsets 10 and 20: StartColor
                    // fills 0–10, the gradient runs from x = 10 with width 70, and EndColor fills
                    // from x = 80 with width 20.
                    if (m_thisProperties.LayerFill != null && m_thisProperties.LayerFill.Style == LFillStyle.FILL_GRADIENT)
                    {
                        // Bands are painted only for positive offsets; 0 means the gradient
                        // reaches that edge.
                        if (m_startOffsetValue > 0)
                        {
                            using (SolidBrush brush = new SolidBrush(m_thisProperties.LayerFill.StartColor))
                            {
                                if (m_thisProperties.LayerFill.Direction == GDI.FILLMODE.LINEARX)
                                {
                                    roundMaskOrDestination.Graphics.FillRectangle(brush, 0, 0, m_startOffsetValue, this.Height);
                                }
                                else
                                {
                                    roundMaskOrDestination.Graphics.FillRectangle(brush, 0, 0, this.Width, m_startOffsetValue);
                                }
                            }
                        }

                        // ClientRectangle is shrunk along the fill direction only; the other
                        // dimension keeps its full size.
                        Rectangle fillRectDraw = ClientRectangle;
                        if (m_thisProperties.LayerFill.Direction == GDI.FILLMODE.LINEARX)
                        {
                            fillRectDraw.X = m_startOffsetValue;
                            fillRectDraw.Width = fillRectDraw.Width - m_startOffsetValue - m_endOffsetValue;
                        }
                        else
                        {
                            fillRectDraw.Y = m_startOffsetValue;
                            fillRectDraw.Height = fillRectDraw.Height - m_startOffsetValue - m_endOffsetValue;
                        }

                        roundMaskOrDestination.GradientFill(fillRectDraw, m_thisProperties.LayerFill.StartColor,
                            m_thisProperties.LayerFill.EndColor, m_thisProperties.LayerFill.Direction);

                        // The end band starts right where the gradient rectangle stops, so the two
                        // meet without a gap.
                        if (m_endOffsetValue > 0)
                        {
                            using (SolidBrush brush = new SolidBrush(m_thisProperties.LayerFill.EndColor))
                            {
                                if (m_thisProperties.LayerFill.Direction == GDI.FILLMODE.LINEARX)
                                {
                                    roundMaskOrDestination.Graphics.FillRectangle(brush,
                                        fillRectDraw.X + fillRectDraw.Width, 0, m_endOffsetValue, this.Height);
                                }
                                else
                                {
                                    roundMaskOrDestination.Graphics.FillRectangle(brush, 0,
                                        fillRectDraw.Y + fillRectDraw.Height, Width, m_endOffsetValue);
                                }
                            }
                        }
                    }
                    else if (m_thisProperties.LayerFill != null && m_thisProperties.LayerFill.Style == LFillStyle.FILL_SOLID)
                    {
                        // A solid fill uses the control's BackColor, not the fill's StartColor.
                        roundMaskOrDestination.Graphics.Clear(BackColor);
                    }

                    if (null != m_thisProperties.LayerPictures && m_thisProperties.LayerPictures.Count > 0)
                    {
                        // Pictures are drawn at their Bound in list order, so later pictures cover
                        // earlier ones.
                        foreach (LPicture lp in m_thisProperties.LayerPictures)
                        {
                            // A disabled layer draws a temporary copy of each picture, brightened
                            // and then made grayscale; the stored image is left unchanged.
                            if (!base.UIEnabled)
                            {
                                using (UIImage disabledImage = new UIImage(lp.Image))
                                {
                                    disabledImage.AdjustBrightness(25.0F);
                                    disabledImage.ToGrayscale();
                                    roundMaskOrDestination.DrawImage(disabledImage, lp.Bound);
                                }
                            }
                            else
                            {
                                roundMaskOrDestination.DrawImage(lp.Image, lp.Bound);
                            }
                        }
                    }


                    // Draws the outline with a GDI pen of the configured style and width; the pen
                    // is gray when the control is disabled. The hollow brush keeps RoundRect and
                    // Rectangle from filling the interior.
                    if (m_thisProperties.LayerBorder != null && m_thisProperties.LayerBorder.Style != LBorderStyle.BORDER_NONE)
                    {
                        IntPtr hPen = GDI.CreatePen(m_thisProperties.LayerBorder.Style,
                            m_thisProperties.LayerBorder.Width,
                            ((!base.UIEnabled) ? GDI.ToWin32Color(Color.Gray) : GDI.ToWin32Color(m_thisProperties.LayerBorder.Color)));
                        IntPtr hNullBrush = GDI.GetStockObject(GDI.STOCKOBJECT.HOLLOW_BRUSH);

                        IntPtr hOldPen = GDI.SelectObject(roundMaskOrDestination.Hdc, hPen);
                        IntPtr hOldBrush = GDI.SelectObject(roundMaskOrDestination.Hdc, hNullBrush);

                        // The rounded outline is inset by half the pen width so the stroke stays
                        // inside the image. A width of 10 gives a rectangle from (5,5) to
                        // (Width-5, Height-5).
                        if (drawRounded)
                        {
                            GDI.RoundRect(roundMaskOrDestination.Hdc, m_thisProperties.LayerBorder.Width / 2,
                                          m_thisProperties.LayerBorder.Width / 2,
                                          (int)roundMask.ImageInfo.Width - (int)(m_thisProperties.LayerBorder.Width / 2),
                                          (int)roundMask.ImageInfo.Height - (int)(m_thisProperties.LayerBorder.Width / 2),
                                          m_thisProperties.LayerBorder.RoundRadius,
                                          m_thisProperties.LayerBorder.RoundRadius);
                        }
                        else
                        {
                            // The square outline uses the full client rectangle, so a wide pen is
                            // partly cut off at the edges.
                            GDI.Rectangle(roundMaskOrDestination.Hdc, 0, 0, ClientSize.Width, ClientSize.Height);
                        }

                        // The previous pen and brush are put back before deletion so that no
                        // deleted object stays selected in the device context.
                        GDI.SelectObject(roundMaskOrDestination.Hdc, hOldPen);
                        GDI.SelectObject(roundMaskOrDestination.Hdc, hOldBrush);

                        GDI.DeleteObject(hPen);
                        GDI.DeleteObject(hNullBrush);

                    }

                    // Builds a 1-bit mask of the rounded shape in a temporary memory device
                    // context. MaskBlt then copies the mask image onto the destination, choosing
                    // the operation for each pixel from that mask, so only the inside of the
                    // rounded shape receives the fill, pictures and border.
                    if (drawRounded)
                    {
                        // Make a temporary DC
                        IntPtr hTempDC = GDI.CreateCompatibleDC(IntPtr.Zero);

                        // Create a monochroma bitmap
                        IntPtr hTempMask = GDI.CreateBitmap((int)roundMask.ImageInfo.Width,
                            (int)roundMask.ImageInfo.Height, 1, 1, IntPtr.Zero);

                        // The white brush is selected last, so it is the brush that fills the
                        // rounded shape in the mask.
                        IntPtr hBlackBrush = GDI.GetStockObject(GDI.STOCKOBJECT.BLACK_BRUSH);
                        IntPtr hWhiteBrush = GDI.GetStockObject(GDI.STOCKOBJECT.WHITE_BRUSH);

                        // Select the bitmap and the brushes into the temporary DC
                        IntPtr hOldBmp = GDI.SelectObject(hTempDC, hTempMask);
                        // The previous bitmap and brush are saved here and restored before the
                        // mask and the context are deleted.
                        IntPtr hOldBrush = GDI.SelectObject(hTempDC, hBlackBrush);
                        IntPtr hOldWhiteBrush = GDI.SelectObject(hTempDC, hWhiteBrush);

                        // Create a rounded region
                        GDI.RoundRect(hTempDC, 0, 0, (int)roundMask.ImageInfo.Width, (int)roundMask.ImageInfo.Height,
                        m_thisProperties.LayerBorder.RoundRadius, m_thisProperties.LayerBorder.RoundRadius);


                        // Finally, perform the rounded
                        GDI.MaskBlt(gxDestination.Hdc, 0, 0, (int)roundMask.ImageInfo.Width,
                            (int)roundMask.ImageInfo.Height, roundMask.Hdc, 0, 0, hTempMask, 0, 0, 0xAACC0000);

                        // Clean up
                        GDI.SelectObject(hTempDC, hOldBmp);
                        GDI.SelectObject(hTempDC, hOldBrush);
                        GDI.SelectObject(hTempDC, hOldWhiteBrush);

                        GDI.DeleteObject(hTempMask);
                        GDI.DeleteObject(hBlackBrush);
                        GDI.DeleteObject(hWhiteBrush);

                        GDI.DeleteDC(hTempDC);
                    }

                    // Text is drawn last on the destination, so it sits above the fill, pictures,
                    // border and masked corners.
                    DrawString(graphics);

                    // The finished image goes to the screen at this control's screen position, and
                    // a separate Bitmap copy becomes the cached BackgroundImage.
                    base.DrawImage(gxDestination.Bitmap, e.Graphics, PointToScreen(new Point(0, 0)));
                    Image oldBackground = BackgroundImage;
                    // The old cached image is disposed only after its replacement is assigned, so
                    // BackgroundImage never refers to a disposed bitmap.
                    BackgroundImage = new Bitmap(gxDestination.Bitmap);
                    if (oldBackground != null) oldBackground.Dispose();
                }
            }
            catch (OutOfMemoryException)
            {
                // Running out of memory while building the images is reported with the control's
                // name and swallowed, so that paint simply produces no new image.
                Core.Exceptions.HandleException.Process("UILayer.cs - UIBeginPaint() - (" + Name + ") UIBeginPaint.OutofmemoryException ");
            }
            catch (Exception exc)
            {
                Core.Exceptions.HandleException.Process("UILayer.cs - UIBeginPaint()  (" + Name + ") : " + exc.Message);
            }

        }

        /// <summary>
        /// Places unplaced pictures again for the new ClientSize, using the same alignment rules as
        /// the constructors. This runs before base.OnResize, so Resize subscribers already see the
        /// new picture locations.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (m_thisProperties.LayerPictures != null)
            {
                foreach (LPicture pic in m_thisProperties.LayerPictures)
                {
                    if (pic.Bound.Size.IsEmpty)
                    {
                        if (pic.Bound.Width > this.ClientSize.Width || pic.Bound.Height > this.ClientSize.Height)
                        {
                            if (pic.Bound.Width > this.ClientSize.Width && pic.Bound.Height > this.ClientSize.Height)
                                pic.Size = new Size(this.ClientSize.Width, this.ClientSize.Height);
                            else if (pic.Bound.Width > this.ClientSize.Width)
                                pic.Size = new Size(this.ClientSize.Width, pic.Bound.Height);
                            else if (pic.Bound.Height > this.ClientSize.Height)
                                pic.Size = new Size(pic.Bound.Width, this.ClientSize.Height);

                        }
                    }
                    // Pictures with an explicit location keep it across resizes.
                    if (!pic.HasLocation)
                    {
                        switch (pic.Alignment)
                        {
                            case LAlignment.LEFT:
                                pic.Location = new Point(m_xPadding, (this.ClientSize.Height - pic.Bound.Size.Height) / 2);
                                break;
                            case LAlignment.RIGHT:
                                pic.Location = new Point(this.ClientSize.Width - pic.Bound.Size.Width - m_xPadding, (this.ClientSize.Height - pic.Bound.Size.Height) / 2);
                                break;
                            case LAlignment.TOP:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Size.Width) / 2, m_yPadding);
                                break;
                            case LAlignment.BOTTOM:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Size.Width) / 2, this.ClientSize.Height - pic.Bound.Size.Height - m_yPadding);
                                break;
                            case LAlignment.CENTER:
                            default:
                                pic.Location = new Point((this.ClientSize.Width - pic.Bound.Size.Width) / 2, (this.ClientSize.Height - pic.Bound.Size.Height) / 2);
                                break;
                        }
                    }
                }
            }
            // The base call raises the normal Resize event and layout.
            base.OnResize(e);
        }

        /// <summary>
        /// Passes on the sender it received, which is not necessarily this layer, to UILayer_OnDrop
        /// subscribers, and then lets the base class handle the drop.
        /// </summary>
        public override void OnItemDropped(object sender)
        {
            if (UILayer_OnDrop != null)
                UILayer_OnDrop(sender, null);
            base.OnItemDropped(sender);
        }
        /// <summary>
        /// Throws away the cached image so the next paint rebuilds it. While UISuspendLayout is
        /// true the cache is kept, and base.Refresh still runs.
        /// </summary>
        public override void Refresh()
        {
            if (!UISuspendLayout && this.BackgroundImage != null)
            {
                if (this.BackgroundImage != null)
                {
                    this.BackgroundImage.Dispose();
                    this.BackgroundImage = null;
                }
            }
            base.Refresh();
        }

        /// <summary>
        /// Register the LayerView's Click, MouseEnter, MouseLeave and OnDrop Event
        /// </summary>
        /// <param name="cName">This object's name</param>
        /// <param name="cFormName">A name of the form that contain this object</param>
        public void RegisterEvent(String cName, string cFormName)
        {
            // Sets Name and FormName and publishes the four events under names built from them.
            // For form "Main" and name "Probe", the click topic is "Main.Probe.Click".
            this.Name = cName;
            this.FormName = cFormName;
            // The topic strings are kept in fields because UnRegisterEvents must pass exactly the
            // same names back to the broker.
            m_OnClickEventString = cFormName + "." + this.Name + ".Click";
            CEventBroker.getInstance().AddPublication(m_OnClickEventString, this, ref UILayer_Click);

            m_OnMouseEnterEventString = cFormName + "." + this.Name + ".MouseEnter";
            CEventBroker.getInstance().AddPublication(m_OnMouseEnterEventString, this, ref UILayer_MouseEnter);

            m_OnMouseLeaveEventString = cFormName + "." + this.Name + ".MouseLeave";
            CEventBroker.getInstance().AddPublication(m_OnMouseLeaveEventString, this, ref UILayer_MouseLeave);

            m_OnDropEventString = cFormName + "." + this.Name + ".OnDrop";
            CEventBroker.getInstance().AddPublication(m_OnDropEventString, this, ref UILayer_OnDrop);

        }

        /// <summary>
        /// Unregister the UILayer object's all events
        /// </summary>
        public void UnRegisterEvents()
        {
            // Removes the four publications using the names saved by RegisterEvent.
            CEventBroker.getInstance().RemovePublication(m_OnClickEventString, this, ref UILayer_Click);
            CEventBroker.getInstance().RemovePublication(m_OnMouseEnterEventString, this, ref UILayer_MouseEnter);
            CEventBroker.getInstance().RemovePublication(m_OnMouseLeaveEventString, this, ref UILayer_MouseLeave);
            CEventBroker.getInstance().RemovePublication(m_OnDropEventString, this, ref UILayer_OnDrop);
        }

        /// <summary>
        /// The interface for UIBase
        /// </summary>
        protected override void UIBaseDisposing()
        {
            // Disposal started by the base class runs the same clean-up as a direct Dispose call.
            Dispose();
        }

        /// <summary>
        /// A off-build dispose operation
        /// </summary>
        public void Dispose()
        {
            // Unregisters the broker events, drops the properties object and disposes the base
            // control. Any exception is reported and swallowed, so a failed unregistration does
            // not stop the caller's shutdown.
            try
            {
                UnRegisterEvents();
                // After this, any property accessor, paint or resize that reads m_thisProperties
                // would fail, so none of them should run after disposal.
                m_thisProperties = null;
                base.Dispose();
            }
            catch (Exception e)
            {
                HandleException.Process("UILayer.cs - Dispose() : " + e.Message);
            }
        }

        #endregion Protected Methods
    }
}
