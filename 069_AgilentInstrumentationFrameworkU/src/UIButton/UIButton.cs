/*
 * Draws and drives a layered push button for a Compact Framework form: a UIButtonProperties object
 * supplies fill, border, picture and text layers, and the control keeps that same object so later
 * property changes edit the layers in place. Each paint in UIBeginPaint composes the layers in an
 * off-screen UIImage and masks rounded or shrunken shapes through GDI. DrawString then lays out,
 * wraps, truncates or rotates each text layer before the result is copied to the screen and kept
 * as BackgroundImage, which Refresh drops unless UISuspendLayout is set. Mouse handling sets a
 * pressed flag that picks the press effect and raises click, mouse, edge-click and right-click
 * events. RegisterEvent publishes those events to the event broker under form.name.event names,
 * and UnRegisterEvents or Dispose removes them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Microsoft.WindowsCE.Forms;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.Core.UIControlBase;
using Agilent.Instrumentation.Framework.UI.UILayer;
using Agilent.Instrumentation.Framework.Core.UI;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.Core.Remote;

namespace  Agilent.Instrumentation.Framework.UI.UIButton
{
    /// <summary>
    /// The UIButton is a CompactFramework custom control that is suited to style of the UX. 
    /// It has background images for Pressed and Unpressed state or other UX specific effects.
    /// </summary>
    public class UIButton : UIBase
    {
        #region Data Member
        /// <summary>
        /// The event is raised whenever the Click action occurs with button.
        /// </summary>
        public event EventHandler UIButton_Click;
        /// <summary>
        /// Raised from OnDoubleClick, UIBaseMouseDown, UIBaseMouseUp, an edge press held for 250 ms
        /// and UIBaseRightClicked; RegisterEvent publishes each of these and Click to the event
        /// broker.
        /// </summary>
        public event EventHandler UIButton_DoubleClick;
        public event EventHandler UIButton_MouseDown;
        public event EventHandler UIButton_MouseUp;
        public event EventHandler UIButton_EdgeClick;
        public event EventHandler UIButton_RightClick; 
        /// <summary>
        /// Used only inside the two-argument RaiseRemoteAccessMethod, which adds its publication,
        /// fires it and clears it again within the same call.
        /// </summary>
        public event EventHandler UIButton_RemoteFireEvent; 
        
        /// <summary>
        /// The layer description the control was built from. The constructor stores the caller's
        /// object itself, so setters such as ImagePath or MainTextFont change that object in place,
        /// and Dispose sets this reference to null.
        /// </summary>
        UIButtonProperties m_thisProperties = null;
        /// <summary>
        /// Pixel widths of the solid StartColor and EndColor strips drawn at the two ends of a
        /// gradient fill. The first constructor reads them from LayerFill, and zero means no strip
        /// on that side.
        /// </summary>
        int m_startOffsetValue = 0;
        int m_endOffsetValue = 0;
        /// <summary>
        /// Pixel gaps from the client edges used to place pictures and automatic text areas.
        /// Pictures keep the location computed at construction or at the last resize, so changing
        /// XPadding or YPadding moves them only after the next resize.
        /// </summary>
        int m_xPadding = 5;
        int m_yPadding = 1;
        /// <summary>
        /// While true, Refresh keeps the cached BackgroundImage instead of disposing it before
        /// repainting.
        /// </summary>
        bool m_suspendLayout = false;

        /// <summary>
        /// Event-broker publication names, built by RegisterEvent as form.name.event.
        /// UnRegisterEvents removes publications by these same strings, so they must not change
        /// between the two calls.
        /// </summary>
        string m_OnClickEventString = string.Empty;
        string m_OnDoubleClickEventString = string.Empty;
        string m_OnMouseDownEventString = string.Empty;
        string m_OnMouseUpEventString = string.Empty;
        string m_OnEdgeClickEventString = string.Empty;
        string m_OnRightClickEventString = string.Empty;

        /// <summary>
        /// Chooses how a press is shown: DARKEN_ONPRESS redraws pictures at 95 percent,
        /// SHRINK_ONPRESS shrinks the masked image by 6 pixels, and SWITCH_ONPRESS swaps pictures
        /// by index.
        /// </summary>
        UIButtonEffect m_effect = UIButtonEffect.DARKEN_ONPRESS;

        /// <summary>
        /// Set on a normal mouse down and cleared on every mouse up; UIBeginPaint reads it to pick
        /// the pressed look, and forces it off when the button is disabled.
        /// </summary>
        bool m_isPressed = false;
        /// <summary>
        /// True while the current press started in an edge zone; it suppresses the click, mouse-up
        /// event and base mouse-up handling for that press.
        /// </summary>
        bool m_edgeClicked = false;
        bool m_enableEdgeDetection = false;

        /// <summary>
        /// 1-based positions in LayerPictures, read only under SWITCH_ONPRESS. Pictures listed in
        /// the pressed array are hidden while unpressed and those in the normal array while
        /// pressed; empty arrays hide nothing.
        /// </summary>
        int[] m_normalImagesIndices = new int[0];
        int[] m_pressedImagesIndices = new int[0];

        /// <summary>
        /// True for buttons made by the two convenience constructors; OnMouseDown and OnMouseUp
        /// then feed the mouse events into UIBaseMouseDown and UIBaseMouseUp themselves.
        /// </summary>
        bool isMsgBtn = false;
        /// <summary>
        /// Cached strings of the MAIN, SUB1 and SUB2 text layers. The setters push changes into the
        /// layers, and DrawString copies each layer's text back into these fields on every paint.
        /// </summary>
        string m_mainText;
        string m_subText1;
        string m_subText2;
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // Only a real change repaints and notifies, so assigning the current colour again
                // does nothing.
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    Refresh();
                    // The remote link is told only when it is connected, asks for change responses
                    // and this control has FeedbackOnUIChanges set. The message is the
                    // attached-container result, a colon, form:name, a space and the ARGB integer,
                    // for example Main:btnOk -16777216 after the container part for opaque black.
                    if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges && FeedbackOnUIChanges)
                    {
                        string controlName = FormName + ":" + Name;
                        RemoteAccessLoader.remote.EventTrigger(TriggerType.backgroundColorchange, getCurrentAttachedContainer(this) + ":" + controlName + " " + BackColor.ToArgb());
                    }
                }
            }
        }

        
        /// <summary>
        /// Get or set the background image for the button
        /// </summary>
        public string ImagePath
        {
            get
            {
                // Returns the path of the first picture layer, or null when there is no picture
                // list or it is empty.
                if (m_thisProperties.LayerPictures != null && m_thisProperties.LayerPictures.Count > 0)
                {
                    return m_thisProperties.LayerPictures[0].Path;
                   
               } 
                else
                    return null;
            }
            set
            {
                // Only the first picture layer is changed, and only when its path differs from the
                // new value, which triggers one repaint.
                if (m_thisProperties.LayerPictures != null && !m_thisProperties.LayerPictures[0].Path.Equals(value))
                {
                    m_thisProperties.LayerPictures[0].Path = value;
                    Refresh();
                }

            }
        }
        /// <summary>
        /// This method gets image name used in button.
        /// </summary>
        public override string getImageName
        {
            get
            {
                // Returns only the file-name part of the first picture's path, for example ok.png
                // for a path ending in Images\ok.png, and an empty string when there is no
                // picture.
                if(ImagePath !=null)
                {
                    FileInfo l_fi = new FileInfo(ImagePath);
                    return l_fi.Name;
                }
                else
                {
                    return "";
                }
            }         
        }

        /// <summary>
        /// Gets or sets whether the button is enabled.
        /// </summary>
        public override bool UIEnabled
        {
            get
            {
                return base.UIEnabled;
            }
            set
            {
                // base.Enabled is written on every call so the underlying control follows the
                // value, while the repaint below happens only when UIEnabled actually changes.
                base.Enabled = value;

                if (base.UIEnabled == value)
                    return;
                base.UIEnabled = value;
                Refresh();
               
            }
        }

        public override bool UIVisible
        {
            get
            {
                return base.UIVisible;
            }
            set
            {
                // base.Visible is written on every call; the repaint and the remote visibility
                // notice only follow a real change of UIVisible.
                base.Visible = value;

                if (base.UIVisible == value)
                    return;
                base.UIVisible = value;
                Refresh();
                // Sent only under the same three conditions as the back-colour notice, with the
                // current Visible value appended after a space.
                if (RemoteAccessLoader.remote.isConnected && RemoteAccessLoader.remote.ResponseChanges && FeedbackOnUIChanges)
                {
                    string controlName = FormName + ":" + Name;
                    RemoteAccessLoader.remote.EventTrigger(TriggerType.visiblechange, getCurrentAttachedContainer(this) + ":" + controlName + " " + Visible);
                }
            }
        }

        public bool UISuspendLayout
        {
            get
            {
                return m_suspendLayout;
            }
            set
            {
                // Turning suspension off repaints at once, and Refresh at that point disposes the
                // cached image again.
                if (m_suspendLayout != value)
                {
                    m_suspendLayout = value;
                    Refresh();
                }
            }
        }

        
        public override string MainText
        {
            get
            {
                return m_mainText; ;
            }
            set
            {
                // A changed value is written into the MAIN text layer by UpdateText, which creates
                // that layer when it is missing and repaints.
                if (m_mainText != value)
                {
                    m_mainText = value;
                    UpdateText(m_mainText, LTextType.MAIN);
                        
                }
            }
        }

        public override string SubText1
        {
            get
            {
                return m_subText1;
            }
            set
            {
                if (m_subText1 != value)
                {
                    // Stored in the SUB1 text layer through UpdateText, creating the layer when
                    // absent.
                    m_subText1 = value;
                    UpdateText(m_subText1, LTextType.SUB1);
                }
            }
        }
        public override string SubText2
        {
            get
            {
                return m_subText2;
            }
            set
            {
                if (m_subText2 != value)
                {
                    // Stored in the SUB2 text layer through UpdateText, creating the layer when
                    // absent.
                    m_subText2 = value;
                    UpdateText(m_subText2, LTextType.SUB2);
                }
            }
        }

        /// <summary>
        /// Gets or sets the font used for the MAIN text.
        /// </summary>
        public Font MainTextFont
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    // Looks up the first text layer of type MAIN; the getter returns null when
                    // there is no text list or no MAIN layer.
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText obj) { return obj.TextBoxType == LTextType.MAIN; });

                    if (mainText != null)
                    {
                        return mainText.Font;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.MAIN; });

                    // A font is only applied to an existing MAIN layer; with no such layer the
                    // value is dropped rather than creating one, and a repaint follows only when
                    // the font differs.
                    if (mainText != null && mainText.Font != value)
                    {
                        mainText.Font = value;
                        Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the font used for the SUB1 text.
        /// </summary>
        public Font SubText1Font
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    // Same lookup as MainTextFont but for the first SUB1 layer, returning null
                    // when it is absent.
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText obj) { return obj.TextBoxType == LTextType.SUB1; });

                    if (mainText != null)
                    {
                        return mainText.Font;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    // Applies only to an existing SUB1 layer and repaints only on a change.
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.SUB1; });

                    if (mainText != null && mainText.Font != value)
                    {
                        mainText.Font = value;
                        Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the font used for the SUB2 text.
        /// </summary> 
        public Font SubText2Font
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    // Same lookup for the first SUB2 layer, returning null when it is absent.
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText obj) { return obj.TextBoxType == LTextType.SUB2; });

                    if (mainText != null)
                    {
                        return mainText.Font;
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    // Applies only to an existing SUB2 layer and repaints only on a change.
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.SUB2; });

                    if (mainText != null && mainText.Font != value)
                    {
                        mainText.Font = value;
                        Refresh();
                    }
                }
            }
        }

        ///<summary>
        /// Gets or sets MainTextColor usedfor the drawing text.
        /// </summary>
        public Color MainTextColor
        {
             get
             {
                 // Returns the MAIN layer colour, or Color.Empty when there is no text list or no
                 // MAIN layer.
                 if (m_thisProperties.LayerTexts != null)
                 {
                     LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText obj) { return obj.TextBoxType == LTextType.MAIN; });

                     if (mainText != null)
                     {
                         return mainText.Color;
                     }
                     else
                         return Color.Empty;
                 }
                 else
                     return Color.Empty;
             }
             set
             {
                 if (m_thisProperties.LayerTexts != null)
                 {
                     LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.MAIN; });

                     // Applies only to an existing MAIN layer; a different colour repaints at
                     // once.
                     if (mainText != null && mainText.Color != value)
                     {
                         mainText.Color = value;
                         Refresh();
                     }
                 }
             }
        }

        /// <summary>
        /// Gets or sets SubText1Color usedfor the drawing text.
        /// </summary>
        public Color SubText1Color
        {
            get
            {
                // Returns the SUB1 layer colour, or Color.Empty when it is absent.
                if (m_thisProperties.LayerTexts != null)
                {
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText obj) { return obj.TextBoxType == LTextType.SUB1; });

                    if (mainText != null)
                    {
                        return mainText.Color;
                    }
                    else
                        return Color.Empty;
                }
                else
                    return Color.Empty;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.SUB1; });

                    // Applies only to an existing SUB1 layer and repaints on a change.
                    if (mainText != null && mainText.Color != value)
                    {
                        mainText.Color = value;
                        Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets SubText2Color usedfor the drawing text.
        /// </summary>
        public Color SubText2Color
        {
            get
            {
                // Returns the SUB2 layer colour, or Color.Empty when it is absent.
                if (m_thisProperties.LayerTexts != null)
                {
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText obj) { return obj.TextBoxType == LTextType.SUB2; });

                    if (mainText != null)
                    {
                        return mainText.Color;
                    }
                    else
                        return Color.Empty;
                }
                else
                    return Color.Empty;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.SUB2; });

                    // Applies only to an existing SUB2 layer and repaints on a change.
                    if (mainText != null && mainText.Color != value)
                    {
                        mainText.Color = value;
                        Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets MainTextFormat usedfor the drawing text.
        /// </summary>
        public StringFormat MainTextFormat
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    // Returns the MAIN layer's StringFormat object itself, so changes made through
                    // it alter the layer; null when the layer is absent.
                    LText mainText = m_thisProperties.LayerTexts.Find(
             delegate(LText p) { return p.TextBoxType == LTextType.MAIN; });
                    if (mainText != null)
                    {
                        return mainText.Alignment;
                    }
                    return null;
                }
                return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.MAIN; });

                    // Unlike the font and colour setters this one does not repaint, so a new
                    // alignment shows only at the next paint.
                    if (mainText != null && mainText.Alignment != value)
                    {
                        mainText.Alignment = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets SubText1Format usedfor the drawing text.
        /// </summary>
        public StringFormat SubText1Format
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.SUB1; });
                    if (mainText != null)
                    {
                        return mainText.Alignment;
                    }
                    return null;
                }
                return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.SUB1; });

                    // Changes only an existing SUB1 layer and, like the other format setters, does
                    // not repaint.
                    if (mainText != null && mainText.Alignment != value)
                    {
                        mainText.Alignment = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets SubText2Format usedfor the drawing text.
        /// </summary>
        public StringFormat SubText2Format
        {
            get
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.SUB2; });
                    if (mainText != null)
                    {
                        return mainText.Alignment;
                    }
                    return null;
                }
                return null;
            }
            set
            {
                if (m_thisProperties.LayerTexts != null)
                {
                    LText mainText = m_thisProperties.LayerTexts.Find(
            delegate(LText p) { return p.TextBoxType == LTextType.SUB2; });

                    // Changes only an existing SUB2 layer without repainting.
                    if (mainText != null && mainText.Alignment != value)
                    {
                        mainText.Alignment = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets / sets YPadding property of UIButton control.
        /// </summary>
        public int YPadding
        {
            // Stored only; it feeds into picture placement at the next resize and into automatic
            // text areas at the next paint.
            get { return m_yPadding; }
            set { m_yPadding = value; }
        }

        /// <summary>
        /// Gets/ sets XPadding property of UIButton control.
        /// </summary>
        public int XPadding
        {
            get { return m_xPadding; }
            set { m_xPadding = value; }
        }


        /// <summary>
        /// Get or set the effect for the UIButton
        /// </summary>
        public UIButtonEffect Effect
        {
            get
            {
                return m_effect;
            }
            set
            {
                // Stored without repainting; the new effect appears on the next press or paint.
                m_effect = value;
            }
        }

        public bool EnableEdgeDetection
        {
            get
            {
                return m_enableEdgeDetection;
            }
            set
            {
                // Read on each mouse down, so it takes effect from the next press.
                m_enableEdgeDetection = value;
            }
        }


        #endregion
        /// <summary>
        /// This constructor is used by the UIButton object and initializes basic data members.
        /// </summary>
        /// <param name="p">This parameter is an object of UIButtonProperties class that is the properties class of UIButton.</param>
        public UIButton(UIButtonProperties p)
            : base(p)
        {
            // The passed object is kept by reference and also handed to the base class, so both
            // see the same layers.
            m_thisProperties = p;
            Size = p.Size;
            // Assigning through UIEnabled and UIVisible also sets base Enabled and Visible, and
            // may repaint or notify the remote link before the layers below are prepared.
            UIEnabled = p.Enabled;
            UIVisible = p.Visible;
            TabIndex = p.TabIndex;
            // base.BackColor is used here so the overridden setter, with its repaint and remote
            // notice, is bypassed during construction.
            base.BackColor = p.BackColor;
            m_effect = p.Effect;
            m_enableEdgeDetection = p.EnableEdgeDetection;

            // The index arrays are copied, so later edits to the properties object do not change
            // which pictures switch; an empty source leaves the default empty arrays.
            if (p.NormalStateImagesIndices.Length > 0)
            {
                m_normalImagesIndices = new int[p.NormalStateImagesIndices.Length];
                Array.Copy(p.NormalStateImagesIndices, m_normalImagesIndices, p.NormalStateImagesIndices.Length);
            }

            if (p.PressedStateImagesIndices.Length > 0)
            {
                m_pressedImagesIndices = new int[p.PressedStateImagesIndices.Length];
                Array.Copy(p.PressedStateImagesIndices, m_pressedImagesIndices, p.PressedStateImagesIndices.Length);
            }

            if (m_thisProperties.LayerFill != null)
            {
                // The offsets are read once here, so changing LayerFill offsets after construction
                // has no effect on painting.
                m_startOffsetValue = m_thisProperties.LayerFill.StartColorOffset;
                m_endOffsetValue = m_thisProperties.LayerFill.EndColorOffset;
                // A stored transparency of 0 is raised to 1 in the shared properties object.
                if (m_thisProperties.LayerFill.Transparency == 0)
                    m_thisProperties.LayerFill.Transparency = 1;
          }

            if (m_thisProperties.LayerTexts != null)
            {
                // Seeds the cached text fields from the layers; when several layers share a type,
                // the last one in the list wins.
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
                            default:
                                break;
                        }

                    //Creating rotated fonts
                    if ((text.Rotate) && (text.RotateAngle != 0) && (text.RotateAngle != 360))                        
                    {                        
                        // Rotated fonts are built once here for layers whose Rotate flag is set
                        // and whose angle is neither 0 nor 360, using a temporary Graphics for the
                        // screen DPI. DrawString only reads RotateFont, so a later angle change
                        // keeps the old font.
                        using (Graphics graphics = this.CreateGraphics())
                        {
                            // The point size is truncated to an int, so 8.5 becomes 8, and only
                            // the face name and size are passed; the style of the original font is
                            // not.
                            text.RotateFont = CreateRotatedFont(text.Font.Name, (int)text.Font.Size, text.RotateAngle, graphics);
                        }
                    }
                }
            }

            if (m_thisProperties.LayerPictures != null)
            {
                foreach (LPicture pic in m_thisProperties.LayerPictures)
                {
                    if (pic.Bound.Size.IsEmpty)
                    {
                        if (pic.Bound.Width > ClientSize.Width || pic.Bound.Height > ClientSize.Height)
                        {
                            if (pic.Bound.Width > ClientSize.Width && pic.Bound.Height > ClientSize.Height)
                                pic.Size = new Size(ClientSize.Width, ClientSize.Height);
                            else if (pic.Bound.Width > ClientSize.Width)
                                pic.Size = new Size(ClientSize.Width, pic.Bound.Height);
                            else if (pic.Bound.Height > ClientSize.Height)
                                pic.Size = new Size(pic.Bound.Width, ClientSize.Height);
                        }
                    } 

                    // Pictures without an explicit location are placed by alignment in the client
                    // area. For example, client 100x40, picture 20x20 and x padding 5: LEFT gives
                    // (5, 10), RIGHT gives (75, 10), CENTER gives (40, 10).
                    if (!pic.HasLocation)
                    {
                        switch (pic.Alignment)
                        {
                            case LAlignment.LEFT:
                                pic.Location = new Point(m_xPadding, (ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                            case LAlignment.RIGHT:
                                pic.Location = new Point(ClientSize.Width - pic.Bound.Width - m_xPadding, (ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                            case LAlignment.TOP:
                                // TOP centres across and sits y padding below the top edge; with
                                // the same numbers and y padding 1 the picture lands at (40, 1).
                                pic.Location = new Point((ClientSize.Width - pic.Bound.Width) / 2, m_yPadding);
                                break;
                            case LAlignment.BOTTOM:
                                // BOTTOM centres across and sits y padding above the bottom edge;
                                // with the same numbers that is (40, 19).
                                pic.Location = new Point((ClientSize.Width - pic.Bound.Width) / 2, ClientSize.Height - pic.Bound.Height - m_yPadding);
                                break;
                            case LAlignment.CENTER:
                            default:

                                pic.Location = new Point((ClientSize.Width - pic.Bound.Width) / 2,
                                                         (ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Builds a self-contained text button with a rounded border, a vertical gradient fill and
        /// one text layer centred both ways in Tahoma at TextSize points, all stored in a new
        /// properties object.
        /// </summary>
        public UIButton(int Width, int Height, int BorderRadius, int BorderWidth, Color cBorder, string txtBtn, int TextSize, Color cText, Color StartGradient, Color EndGradient)
            :base(null)
        {
             // Marks the button so OnMouseDown and OnMouseUp route events into the UIBase handlers
             // directly.
             isMsgBtn = true;
            UIButtonProperties p = new UIButtonProperties();
             m_thisProperties = p;
            Size = new Size(Width, Height);
            UIEnabled = true;
            m_effect = UIButtonEffect.DARKEN_ONPRESS;

            m_thisProperties.LayerBorder = new LBorder();
            m_thisProperties.LayerBorder.IsRounded = true;
            m_thisProperties.LayerBorder.RoundRadius = BorderRadius;
            m_thisProperties.LayerBorder.Width = BorderWidth;
            m_thisProperties.LayerBorder.Color = cBorder;


            m_thisProperties.LayerFill = new LFill();
            m_thisProperties.LayerFill.Style = LFillStyle.FILL_GRADIENT;
            m_thisProperties.LayerFill.Direction = GDI.FILLMODE.FILL_VREDIENT;
            m_thisProperties.LayerFill.StartColor = StartGradient;
            m_thisProperties.LayerFill.EndColor = EndGradient;
            // A fresh list with one layer is created; only Text, Alignment, Color and Font are set
            // on it, the other fields stay as the LText constructor leaves them.
            m_thisProperties.LayerTexts = new List<LText>();
            m_thisProperties.LayerTexts.Add(new LText());
            m_thisProperties.LayerTexts[0].Text =  txtBtn;
            m_thisProperties.LayerTexts[0].Alignment = new StringFormat();
            m_thisProperties.LayerTexts[0].Alignment.Alignment = StringAlignment.Center;
            m_thisProperties.LayerTexts[0].Alignment.LineAlignment = StringAlignment.Center; 
            m_thisProperties.LayerTexts[0].Color = cText;
            // TextSize is converted to a float by parsing its string form, so 12 becomes 12.0.
            m_thisProperties.LayerTexts[0].Font = new Font("Tahoma", Single.Parse(TextSize+""), FontStyle.Regular);
        }

        /// <summary>
        /// Builds a picture-only button whose single picture layer is given the full button size
        /// and centre alignment, then placed with the same rules as the first constructor.
        /// </summary>
        public UIButton(string ImagePath, int Width, int Height)
            : base(null)
        {
            isMsgBtn = true;
            UIButtonProperties p = new UIButtonProperties();
            m_thisProperties = p;
            Size = new Size(Width, Height);
            UIEnabled = true;
            m_effect = UIButtonEffect.DARKEN_ONPRESS;


            m_thisProperties.LayerPictures = new List<LPicture>();
            m_thisProperties.LayerPictures.Add(new LPicture()
            {
                Path = ImagePath,
                Size = new Size(Width, Height),
                Alignment = LAlignment.CENTER
            });

            // The list was just created with one entry, so this loop places that single picture by
            // its CENTER alignment.
            if (m_thisProperties.LayerPictures != null)
            {
                foreach (LPicture pic in m_thisProperties.LayerPictures)
                {
                    if (pic.Bound.Size.IsEmpty)
                    {
                        if (pic.Bound.Width > ClientSize.Width || pic.Bound.Height > ClientSize.Height)
                        {
                            if (pic.Bound.Width > ClientSize.Width && pic.Bound.Height > ClientSize.Height)
                                pic.Size = new Size(ClientSize.Width, ClientSize.Height);
                            else if (pic.Bound.Width > ClientSize.Width)
                                pic.Size = new Size(ClientSize.Width, pic.Bound.Height);
                            else if (pic.Bound.Height > ClientSize.Height)
                                pic.Size = new Size(pic.Bound.Width, ClientSize.Height);
                        }
                    }                    
                     if (!pic.HasLocation)
                    {
                        switch (pic.Alignment)
                        {   
                            case LAlignment.LEFT:
                                pic.Location = new Point(m_xPadding, (ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                            case LAlignment.RIGHT:
                                pic.Location = new Point(ClientSize.Width - pic.Bound.Width - m_xPadding, (ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                            case LAlignment.TOP:
                                pic.Location = new Point((ClientSize.Width - pic.Bound.Width) / 2, m_yPadding);
                                break;
                            case LAlignment.BOTTOM:
                                pic.Location = new Point((ClientSize.Width - pic.Bound.Width) / 2, ClientSize.Height - pic.Bound.Height - m_yPadding);
                                break;
                            case LAlignment.CENTER:
                            default:

                                pic.Location = new Point((ClientSize.Width - pic.Bound.Width) / 2,
                                                         (ClientSize.Height - pic.Bound.Height) / 2);
                                break;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// This method draws the text part of the button.
        /// </summary>
        /// <param name="gxBuffer">This Parameter is an object of class Graphics which will used for drawing text.</param>
        private void DrawString(Graphics gxBuffer)
        {
            // textArea is the layout box for normal text and rct the box for rotated text; both
            // are rebuilt for each layer in the loop below.
            Rectangle textArea = new Rectangle();
            Rectangle rct = new Rectangle();
            
            try
            {
                // With no text layers nothing is drawn and the cached text fields are left as they
                // are.
                if (m_thisProperties.LayerTexts == null || m_thisProperties.LayerTexts.Count == 0)
                    return;

                int rotateHeight = 0;
                int rotateWidth = 0;
                int xPadding = 0;
                // A SUB3 layer has no case in the automatic layout; its box width is instead
                // subtracted from the width of several automatic areas, reserving that much room
                // on the right.
                LText mainText = m_thisProperties.LayerTexts.Find(
                        delegate(LText p) { return p.TextBoxType == LTextType.SUB3; });

                if (mainText != null)
                {
                    xPadding = mainText.TextBoxSize.Width;
                }

                // Layers whose Text is null are skipped entirely; an empty string is still laid
                // out and passed to DrawString.
                foreach (LText text in m_thisProperties.LayerTexts.Where(
                    delegate(LText item)
                    { return (item.Text != null); }))
                {
                    #region To configure drawing area rectangle for the string
                    // An empty TextBoxSize asks for automatic layout, based on the first picture's
                    // alignment when there is a picture and on which other text types are present.
                    if (text.TextBoxSize.IsEmpty)
                    {
                        if (m_thisProperties.LayerPictures != null && m_thisProperties.LayerPictures.Count > 0)
                        {
                            // Only the first picture decides the layout, even when several
                            // pictures exist.
                            LPicture pic = m_thisProperties.LayerPictures.First();
                            switch (text.TextBoxType)
                            {
                                case LTextType.MAIN:
                                    // The cached fields are refreshed from the layers on each
                                    // paint, so the layers stay the source the properties read
                                    // back.
                                    m_mainText = text.Text; 
                                    switch (pic.Alignment)
                                    {
                                        case LAlignment.LEFT:
                                            // MAIN beside a left picture, for example 20 wide in a
                                            // 100x40 client with padding 5 and 1 and no SUB3: x =
                                            // 20 + 10 = 30, width 100 - 20 - 15 = 65, and height
                                            // 38 when alone or the top half 19 when a SUB1 or SUB2
                                            // layer exists.
                                            if (!m_thisProperties.LayerTexts.Exists(
                                                delegate(LText p) { return (p.TextBoxType == LTextType.SUB1 || p.TextBoxType == LTextType.SUB2); }))
                                                textArea = new Rectangle(pic.Bound.Width + 2 * m_xPadding,
                                                                         m_yPadding,
                                                                         ClientSize.Width - pic.Bound.Width - 3 * m_xPadding - xPadding,
                                                                         ClientSize.Height - 2 * m_yPadding);
                                            else
                                                textArea = new Rectangle(pic.Bound.Width + 2 * m_xPadding,
                                                                         m_yPadding,
                                                                         ClientSize.Width - pic.Bound.Width - 3 * m_xPadding - xPadding,
                                                                         (ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.RIGHT:
                                            if (!m_thisProperties.LayerTexts.Exists(
                                                delegate(LText p) { return (p.TextBoxType == LTextType.SUB1 || p.TextBoxType == LTextType.SUB2); }))
                                                textArea = new Rectangle(m_xPadding,
                                                             m_xPadding,
                                                             ClientSize.Width - pic.Bound.Width - 3 * m_xPadding,
                                                             ClientSize.Height - 2 * m_yPadding);
                                            else
                                                textArea = new Rectangle(m_xPadding,
                                                                         m_yPadding,
                                                                         ClientSize.Width - pic.Bound.Width - 3 * m_xPadding,
                                                                         (ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.TOP:
                                            // A top picture pushes the text below it; for a
                                            // 16-high picture in a 40-high client with y padding 1
                                            // the area starts at y 18 and is 40 - 16 - 3 = 21
                                            // high.
                                            textArea = new Rectangle(m_xPadding,
                                                                     pic.Bound.Height + 2 * m_yPadding,
                                                                     ClientSize.Width - 2 * m_xPadding,
                                                                     ClientSize.Height - pic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        case LAlignment.BOTTOM:
                                            // A bottom picture keeps the text at the top with the
                                            // picture height and three y paddings taken off the
                                            // height.
                                            textArea = new Rectangle(m_xPadding,
                                                                     m_yPadding,
                                                                     ClientSize.Width - 2 * m_xPadding,
                                                                     ClientSize.Height - pic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        default:
                                            // A centred picture leaves text the whole padded
                                            // client area, drawn over the picture.
                                            textArea = new Rectangle(m_xPadding, m_yPadding, ClientSize.Width - 2 * m_xPadding,
                                                                     ClientSize.Height - 2 * m_yPadding);
                                            break;
                                    }
                                    break;

                                case LTextType.SUB1:
                                    m_subText1 = text.Text; 
                                    // SUB1 beside a picture sits in the lower half from y =
                                    // ClientSize.Height / 2, with the same x as MAIN; its width is
                                    // halved when a SUB2 layer exists so SUB2 can take the right
                                    // half.
                                    bool MaintextExists;
                                    if (!m_thisProperties.LayerTexts.Exists(
                                                delegate(LText p) { return (p.TextBoxType == LTextType.SUB2); }))
                                      MaintextExists = false;
                                    else
                                        MaintextExists = true;
                                    switch (pic.Alignment)
                                    {
                                        case LAlignment.LEFT:
                                            // With the 100x40 example and a 20-wide left picture,
                                            // SUB1 is at (30, 20) with width 65, or 32 when SUB2
                                            // is present, and height 19.
                                            if (!MaintextExists)
                                                textArea = new Rectangle(pic.Bound.Width + 2 * m_xPadding,
                                                                     ClientSize.Height / 2,
                                                                     ClientSize.Width - pic.Bound.Width - 3 * m_xPadding - xPadding,
                                                                     (ClientSize.Height - 2 * m_yPadding) / 2);
                                            else
                                                textArea = new Rectangle(pic.Bound.Width + 2 * m_xPadding,
                                                                     ClientSize.Height / 2,
                                                                     (ClientSize.Width - pic.Bound.Width - 3 * m_xPadding - xPadding) / 2,
                                                                     (ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.RIGHT:
                                            if (!MaintextExists)
                                                textArea = new Rectangle(m_xPadding,
                                                                     ClientSize.Height / 2,
                                                                     ClientSize.Width - pic.Bound.Width - 3 * m_xPadding,
                                                                     (ClientSize.Height - 2 * m_yPadding) / 2);
                                            else
                                                textArea = new Rectangle(m_xPadding,
                                                                     ClientSize.Height / 2,
                                                                     (ClientSize.Width - pic.Bound.Width - 3 * m_xPadding) / 2,
                                                                     (ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.TOP:
                                            // For top, bottom and centred pictures SUB1 gets the
                                            // same box as MAIN, so the two texts overlap unless
                                            // their alignments differ.
                                            textArea = new Rectangle(m_xPadding,
                                                                     pic.Bound.Height + 2 * m_yPadding,
                                                                     ClientSize.Width - 2 * m_xPadding,
                                                                     ClientSize.Height - pic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        case LAlignment.BOTTOM:
                                            textArea = new Rectangle(m_xPadding,
                                                                     m_yPadding,
                                                                     ClientSize.Width - 2 * m_xPadding,
                                                                     ClientSize.Height - pic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        default:
                                            textArea = new Rectangle(m_xPadding, m_yPadding, ClientSize.Width - 2 * m_xPadding,
                                                                     ClientSize.Height - 2 * m_yPadding);
                                            break;
                                    }
                                    break;
                                case LTextType.SUB2:
                                    m_subText2 = text.Text;
                                    switch (pic.Alignment)
                                    {
                                        case LAlignment.LEFT:
                                            // SUB2 beside a left picture takes the lower-right
                                            // quarter; with the 100x40 example, x = (100 + 20 + 5)
                                            // / 2 = 62 and width = 65 / 2 = 32.
                                            textArea = new Rectangle((ClientSize.Width + pic.Bound.Width + m_xPadding) / 2,
                                                                 ClientSize.Height / 2,
                                                                 (ClientSize.Width - pic.Bound.Width - 3 * m_xPadding - xPadding) / 2,
                                                                 (ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.RIGHT:
                                            // For a right picture SUB2 starts at (100 - 20 - 5) /
                                            // 2 = 37 in the same example and keeps the halved
                                            // width.
                                            textArea = new Rectangle((ClientSize.Width - pic.Bound.Width - m_xPadding) / 2,
                                                                 ClientSize.Height / 2,
                                                                 (ClientSize.Width - pic.Bound.Width - 3 * m_xPadding - xPadding) / 2,
                                                                 (ClientSize.Height - 2 * m_yPadding) / 2);
                                            break;
                                        case LAlignment.TOP:
                                            // As with SUB1, top, bottom and centred pictures give
                                            // SUB2 the same box as MAIN.
                                            textArea = new Rectangle(m_xPadding,
                                                                     pic.Bound.Height + 2 * m_yPadding,
                                                                     ClientSize.Width - 2 * m_xPadding,
                                                                     ClientSize.Height - pic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        case LAlignment.BOTTOM:
                                            textArea = new Rectangle(m_xPadding,
                                                                     m_yPadding,
                                                                     ClientSize.Width - 2 * m_xPadding,
                                                                     ClientSize.Height - pic.Bound.Height - 3 * m_yPadding);
                                            break;
                                        default:
                                            textArea = new Rectangle(m_xPadding, m_yPadding, ClientSize.Width - 2 * m_xPadding,
                                                                     ClientSize.Height - 2 * m_yPadding);
                                            break;
                                    }
                                    break;
                            }
                        }
                        else
                        {
                            switch (text.TextBoxType)
                            {
                                // Without a picture, MAIN in a 100x40 client with padding 5 and 1
                                // and no SUB3 gets (5, 1, 90, 38) alone, or (5, 1, 90, 19) when a
                                // SUB1 or SUB2 layer exists.
                                case LTextType.MAIN:
                                    m_mainText = text.Text; 
                                    bool m_subTextExists;
                                    if (!m_thisProperties.LayerTexts.Exists(
                                        delegate(LText p) { return (p.TextBoxType == LTextType.SUB1 || p.TextBoxType == LTextType.SUB2); }))
                                        m_subTextExists = false;
                                    else
                                        m_subTextExists = true;
                                    if (!m_subTextExists)
                                        textArea = new Rectangle(m_xPadding,
                                                             m_yPadding,
                                                             ClientSize.Width - 2 * m_xPadding - xPadding,
                                                             ClientSize.Height - 2 * m_yPadding);
                                    else
                                        textArea = new Rectangle(m_xPadding,
                                                            m_yPadding,
                                                             ClientSize.Width - 2 * m_xPadding - xPadding,
                                                             (ClientSize.Height - 2 * m_yPadding) / 2);

                                    break;
                                // SUB1 without a picture starts at half the client height; in the
                                // same example it gets (5, 20, 90, 19), or width 45 when a SUB2
                                // layer exists.
                                case LTextType.SUB1:
                                    m_subText1 = text.Text; 
                                    bool m_MainTextExists;
                                    if (!m_thisProperties.LayerTexts.Exists(
                                        delegate(LText p) { return (p.TextBoxType == LTextType.SUB2); }))
                                        m_MainTextExists = false;
                                    else
                                        m_MainTextExists = true;
                                    if (!m_MainTextExists)
                                        textArea = new Rectangle(m_xPadding,
                                                                 ClientSize.Height / 2,
                                                                 ClientSize.Width - 2 * m_xPadding - xPadding,
                                                                 (ClientSize.Height - 2 * m_yPadding) / 2);
                                    else
                                        textArea = new Rectangle(m_xPadding,
                                                                 ClientSize.Height / 2,
                                                                 (ClientSize.Width - 2 * m_xPadding - xPadding) / 2,
                                                                 (ClientSize.Height - 2 * m_yPadding) / 2);
                                    break;
                                case LTextType.SUB2:
                                    m_subText2 = text.Text;
                                    // SUB2 without a picture takes the lower-right quarter, (50,
                                    // 20, 45, 19) in the same example; the SUB3 reserve is not
                                    // subtracted here.
                                    textArea = new Rectangle(ClientSize.Width / 2,
                                                             ClientSize.Height / 2,
                                                             (ClientSize.Width - 2 * m_xPadding) / 2,
                                                             (ClientSize.Height - 2 * m_yPadding) / 2);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // An explicit box uses the layer's Location and TextBoxSize exactly,
                        // without any padding.
                        textArea = new Rectangle(text.Location.X, text.Location.Y, text.TextBoxSize.Width, text.TextBoxSize.Height);
                    }
                    #endregion

                    #region To configure the string for display using predefined rectangle
                    string resultString = string.Empty;
                    // formatString is a copy of the layer's alignment, so the line-alignment
                    // changes below affect only this paint and not the stored layer.
                    StringFormat formatString = new StringFormat(text.Alignment);
                    // Multiline layers are wrapped or split here; single-line layers go to the
                    // truncation branch further down.
                    if (text.Multiline)
                    {
                        // A two-character backslash-n sequence in the text marks manual line
                        // breaks; each is replaced by a real newline and no automatic wrapping is
                        // done.
                        if (text.Text.Contains("\\n"))
                        {
                            resultString = text.Text.Replace("\\n", "\n");
                            if (text.Alignment.LineAlignment == StringAlignment.Center)
                            {
                                // For vertically centred text the area is moved down by half its
                                // spare height and the format switched to Near, which centres the
                                // whole block; area height 40 and measured text height 22 give an
                                // offset of 9.
                                textArea.Offset(0, (textArea.Height - (int)gxBuffer.MeasureString(resultString, text.Font).Height) / 2);
                            }
                            formatString.LineAlignment = StringAlignment.Near;
                        }
                        else
                        {
                            // Automatic wrapping runs only for vertically centred multiline text;
                            // other line alignments pass the text through unchanged.
                            if (text.Alignment.LineAlignment == StringAlignment.Center)
                            {
                                char[] chArr = text.Text.ToCharArray();
                                string tempStr = "";
                                // Builds each line one character at a time and measures it against
                                // the area width. On overflow the line is cut at its last space,
                                // or, with no space, a lone character stays on its own line, or
                                // else the overflowing character is pushed to the next line.
                                for (int i = 0; i < chArr.Length; i++)
                                {
                                    tempStr = tempStr + chArr[i];
                                    // While the line still fits nothing is emitted, except that
                                    // reaching the last character flushes the remaining line into
                                    // the result.
                                    if (gxBuffer.MeasureString(tempStr, text.Font).Width < textArea.Width)
                                    {
                                        if (i == chArr.Length - 1)
                                            resultString = resultString + tempStr;
                                    }
                                    else
                                    {
                                        // With a space on the line, the cut comes after the last
                                        // space and i moves back so the cut-off word is read
                                        // again; for hello world first overflowing at hello worl,
                                        // spindex is 5, i steps back by 4 and hello plus its space
                                        // becomes the first line.
                                        int spindex = tempStr.LastIndexOf(" ");
                                        if (spindex >= 0)
                                        {
                                            i = i - (tempStr.Length - spindex - 1);
                                            tempStr = tempStr.Remove(spindex + 1, (tempStr.Length - spindex - 1));
                                            tempStr = tempStr + "\n";
                                            resultString = resultString + tempStr;
                                            tempStr = "";
                                        }
                                        else if (tempStr.Length == 1 || tempStr[tempStr.Length - 2] == '\n')
                                        {
                                            // A single character wider than the area stays on its own line.
                                            if (i == chArr.Length - 1)
                                                resultString = resultString + tempStr;
                                            else
                                                tempStr = tempStr + "\n";
                                        }
                                        else
                                        {
                                            // A word with no space that overflows is broken
                                            // mid-word: the last character is dropped, a newline
                                            // added, and i steps back so that character starts the
                                            // next line. The line is not flushed here, so later
                                            // measurements cover every line since the last flush.
                                            tempStr = tempStr.Remove((tempStr.Length - 1), 1);
                                            tempStr = tempStr + "\n";
                                            i--;
                                        }
                                    }
                                }
                                // After wrapping, the finished block is centred vertically the
                                // same way as for manual breaks, by offsetting the area and
                                // switching to Near.
                                textArea.Offset(0, (textArea.Height - (int)gxBuffer.MeasureString(resultString, text.Font).Height) / 2);
                                formatString.LineAlignment = StringAlignment.Near;
                            }
                            else
                            {
                                resultString = text.Text;
                            }
                        }
                    }
                    else
                    {
                        // Single-line text is drawn as given unless it is too long, in which case
                        // the middle is replaced by an ellipsis.
                        resultString = text.Text;

                        // Rotated text is measured with its rotated font against ClientSize.Height
                        // rather than the area width.
                        if ((text.Rotate) && (text.RotateAngle != 0) && (text.RotateAngle != 360))
                        {
                            SizeF stringSize = gxBuffer.MeasureString(resultString, text.RotateFont);

                            if (gxBuffer.MeasureString(resultString, text.RotateFont).Width > ClientSize.Height)
                            {
                                // Leading characters are dropped until the rest fits, so its
                                // length is the number of characters that fit, which decides how
                                // much of each end survives.
                                while (gxBuffer.MeasureString(resultString, text.RotateFont).Width > ClientSize.Height)
                                    resultString = resultString.Remove(0, 1);

                                // The text is rebuilt from both ends around three dots; a
                                // 20-character text of which 10 fit keeps the last 4 characters
                                // from index 16 and the first 10 / 2 - 2 = 3, giving 3 + 3 + 4 =
                                // 10 characters.
                                int splitLine = resultString.Length;
                                // When not even one character fits, the whole method returns, so
                                // text layers after this one are not drawn in this paint.
                                if (splitLine == 0)
                                    return;

                                string addString = text.Text.Substring(text.Text.Length - splitLine / 2 + 1, splitLine / 2 - 1);
                                resultString = text.Text.Substring(0, resultString.Length / 2 - 2);

                                resultString = resultString + "..." + addString;
                                addString = null;
                            }
                        }
                        else
                        {
                            // Unrotated single-line text is checked against textArea.Width and
                            // shortened the same way as the rotated case.
                            if (gxBuffer.MeasureString(resultString, text.Font).Width > textArea.Width)
                            {
                                while (gxBuffer.MeasureString(resultString, text.Font).Width > textArea.Width)
                                    resultString = resultString.Remove(0, 1);

                                int splitLine = resultString.Length;
                                // As above, a box too narrow for a single character ends text
                                // drawing for the rest of the layers in this paint.
                                if (splitLine == 0)
                                    return;

                                string addString = text.Text.Substring(text.Text.Length - splitLine / 2 + 1, splitLine / 2 - 1);
                                resultString = text.Text.Substring(0, resultString.Length / 2 - 2);

                                resultString = resultString + "..." + addString;
                                addString = null;
                            }
                        }
                    }
                    #endregion

                    #region To configure rectangle for rotated drawing string
                    // A default format is created even for unrotated text, so the disposal at the
                    // end of each pass always has an object to release.
                    StringFormat rotateFormatString = new StringFormat();
                    if ((text.Rotate) && (text.RotateAngle != 0) && (text.RotateAngle != 360))
                    {
                        // The rotated drawing box is derived from the text measured with the
                        // rotated font, with one case per quadrant of the angle; angles above 90
                        // and below 270 start at the right side with a negative width.
                        if (text.RotateAngle > 0 && text.RotateAngle <= 90)
                        {
                            // For 1 to 90 degrees the box is as wide as the text and as tall as
                            // its height plus width.
                            rotateWidth = (int)gxBuffer.MeasureString(resultString, text.RotateFont).Width;
                            rotateHeight = (int)(gxBuffer.MeasureString(resultString, text.RotateFont).Height + gxBuffer.MeasureString(resultString, text.RotateFont).Width);
                            rct = new Rectangle(0, 0, rotateWidth, rotateHeight);
                        }
                        else if (text.RotateAngle >= 270 && text.RotateAngle < 360)
                        {
                            // For 270 to 359 degrees the box is two text heights plus the width
                            // wide and as tall as the text width.
                            rotateWidth = (int)(2 * gxBuffer.MeasureString(resultString, text.RotateFont).Height + gxBuffer.MeasureString(resultString, text.RotateFont).Width);
                            rotateHeight = (int)gxBuffer.MeasureString(resultString, text.RotateFont).Width;
                            rct = new Rectangle(0, 0, rotateWidth, rotateHeight);
                        }
                        else if (text.RotateAngle > 90 && text.RotateAngle <= 180)
                        {
                            rotateWidth = (int)(2 * gxBuffer.MeasureString(resultString, text.RotateFont).Height + gxBuffer.MeasureString(resultString, text.RotateFont).Width);
                            rotateHeight = (int)(2 * gxBuffer.MeasureString(resultString, text.RotateFont).Height + gxBuffer.MeasureString(resultString, text.RotateFont).Width);
                            // For 91 to 180 degrees the box starts at the right edge less x
                            // padding and extends leftwards by twice the computed width.
                            rct = new Rectangle(ClientSize.Width - m_xPadding, m_yPadding, -2 * rotateWidth, rotateHeight);
                        }
                        else if (text.RotateAngle > 180 && text.RotateAngle < 270)
                        {
                            rotateWidth = (int)(2 * gxBuffer.MeasureString(resultString, text.RotateFont).Height + gxBuffer.MeasureString(resultString, text.RotateFont).Width);
                            rotateHeight = (int)(2 * gxBuffer.MeasureString(resultString, text.RotateFont).Height + gxBuffer.MeasureString(resultString, text.RotateFont).Width);
                            // For 181 to 269 degrees the box starts at the client's right edge,
                            // extending leftwards by twice the computed width.
                            rct = new Rectangle(ClientSize.Width, 0, -2 * rotateWidth, rotateHeight);
                        }

                        // Horizontal placement accepts near, center or far in any letter case; any
                        // other value leaves the box where the quadrant case put it.
                        if (text.RotateHalignment != null)
                        {
                            if ((text.RotateAngle > 0 && text.RotateAngle <= 90) ||
                                (text.RotateAngle >= 270 && text.RotateAngle < 360))
                            {
                                if (text.RotateHalignment.Equals("near", StringComparison.OrdinalIgnoreCase))
                                {
                                    rct.Offset(0, 0);
                                }
                                else if (text.RotateHalignment.Equals("center", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Centring shifts right by half the width left over beside the
                                    // text; for client width 100, measured height 16 and x padding
                                    // 5 the shift is (100 - 16 - 5) / 2 = 39.
                                    rct.Offset((this.ClientSize.Width - (int)gxBuffer.MeasureString(resultString, text.RotateFont).Height - m_xPadding) / 2, 0);
                                }
                                else if (text.RotateHalignment.Equals("far", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Far moves the box to the right edge less the text height and
                                    // x padding, 79 in the same example.
                                    rct.Offset(this.ClientSize.Width - (int)gxBuffer.MeasureString(resultString, text.RotateFont).Height - m_xPadding, 0);
                                }
                            }
                            else if ((text.RotateAngle > 90 && text.RotateAngle <= 180) ||
                                (text.RotateAngle > 180 && text.RotateAngle < 270))
                            {
                                if (text.RotateHalignment.Equals("near", StringComparison.OrdinalIgnoreCase))
                                {
                                    // For the two middle quadrants the shifts use half the
                                    // measured text width or half the client width instead.
                                    rct.Offset((int)gxBuffer.MeasureString(resultString, text.RotateFont).Width / 2, 0);
                                }
                                else if (text.RotateHalignment.Equals("center", StringComparison.OrdinalIgnoreCase))
                                {
                                    rct.Offset(this.ClientSize.Width / 2, 0);
                                }
                                else if (text.RotateHalignment.Equals("far", StringComparison.OrdinalIgnoreCase))
                                {
                                    rct.Offset(this.ClientSize.Width - (int)gxBuffer.MeasureString(resultString, text.RotateFont).Width / 2, 0);
                                }
                            }
                        }

                        // Vertical placement reads near, center or far the same way, with separate
                        // offset rules for each group of angles.
                        if (text.RotateValignment != null)
                        {
                            if ((text.RotateAngle > 0 && text.RotateAngle <= 90) ||
                                (text.RotateAngle >= 270 && text.RotateAngle < 360))
                            {
                                if (text.RotateValignment.Equals("near", StringComparison.OrdinalIgnoreCase))
                                {
                                    rct.Offset(0, 0);
                                }
                                else if (text.RotateValignment.Equals("center", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Centring moves down by half the spare height; client height
                                    // 120, measured width 60 and y padding 1 give (120 - 60 - 1) /
                                    // 2 = 29.
                                    rct.Offset(0, (this.ClientSize.Height - (int)gxBuffer.MeasureString(resultString, text.RotateFont).Width - m_yPadding) / 2);
                                }
                                else if (text.RotateValignment.Equals("far", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Far places the text end y padding above the bottom edge, 59
                                    // in the same example.
                                    rct.Offset(0, this.ClientSize.Height - (int)gxBuffer.MeasureString(resultString, text.RotateFont).Width - m_yPadding);
                                }
                            }
                            else if (text.RotateAngle > 90 && text.RotateAngle <= 180)
                            {
                                if (text.RotateValignment.Equals("near", StringComparison.OrdinalIgnoreCase))
                                {
                                    // For 91 to 180 degrees the offsets are taken from the
                                    // measured width and half the client height.
                                    rct.Offset(0, (int)gxBuffer.MeasureString(resultString, text.RotateFont).Width - this.ClientSize.Height / 2);
                                }
                                else if (text.RotateValignment.Equals("center", StringComparison.OrdinalIgnoreCase))
                                {
                                    rct.Offset(0, (int)gxBuffer.MeasureString(resultString, text.RotateFont).Width / 2);
                                }
                                else if (text.RotateValignment.Equals("far", StringComparison.OrdinalIgnoreCase))
                                {
                                    rct.Offset(0, this.ClientSize.Height / 2);
                                }
                            }
                            else if (text.RotateAngle > 180 && text.RotateAngle < 270)
                            {
                                if (text.RotateValignment.Equals("near", StringComparison.OrdinalIgnoreCase))
                                {
                                    // For 181 to 269 degrees the offsets also add the measured
                                    // text height.
                                    rct.Offset(0, (int)gxBuffer.MeasureString(resultString, text.RotateFont).Height - this.ClientSize.Height / 2);
                                }
                                else if (text.RotateValignment.Equals("center", StringComparison.OrdinalIgnoreCase))
                                {
                                    rct.Offset(0, (int)gxBuffer.MeasureString(resultString, text.RotateFont).Height - (int)gxBuffer.MeasureString(resultString, text.RotateFont).Width / 2);
                                }
                                else if (text.RotateValignment.Equals("far", StringComparison.OrdinalIgnoreCase))
                                {
                                    rct.Offset(0, (int)gxBuffer.MeasureString(resultString, text.RotateFont).Height + this.ClientSize.Height / 2 - (int)gxBuffer.MeasureString(resultString, text.RotateFont).Width);
                                }
                            }
                        }

                        // For 270 to 359 degrees the text is aligned to the near line edge of the
                        // box; other rotations use the far edge, and all rotations centre along
                        // the line.
                        if (text.RotateAngle >= 270 && text.RotateAngle < 360)
                        {
                            rotateFormatString = new StringFormat()
                            {
                                Alignment = StringAlignment.Center,
                                LineAlignment = StringAlignment.Near,
                            };
                        }
                        else
                        {
                            rotateFormatString = new StringFormat()
                            {
                                Alignment = StringAlignment.Center,
                                LineAlignment = StringAlignment.Far,
                            };
                        }
                    }
                    #endregion

                    // Disabled buttons draw all text in DarkGray instead of the layer colour; a
                    // new brush is made and disposed for each layer.
                    using (SolidBrush btnBrush = (base.UIEnabled ? new SolidBrush(text.Color) : new SolidBrush(Color.DarkGray)))
                    {
                        if ((text.Rotate) && (text.RotateAngle != 0) && (text.RotateAngle != 360))
                        {
                        // Rotated layers draw with RotateFont in rct and rotateFormatString; the
                        // layer's own Font, textArea and formatString are not used for them.
                        gxBuffer.DrawString(resultString, text.RotateFont, btnBrush, rct, rotateFormatString);
                    }
                        else
                            gxBuffer.DrawString(resultString, text.Font, btnBrush, textArea, formatString);
                    }
                    // Both formats are disposed on every pass because new ones are created for
                    // each layer.
                    rotateFormatString.Dispose();
                    formatString.Dispose();
                }
            }
            catch (Exception e)
            {
                // Any layout or drawing error ends text drawing for this paint and is reported
                // through HandleException instead of reaching the paint code.
                HandleException.Process("UIButton.cs - DrawString() : " + e.Message);
            }
        }

        /// <summary>
        /// Stores text in the first layer of the given type, creating the list or a layer with only
        /// Text and TextBoxType set when missing, then repaints. A new layer's font, colour and
        /// alignment are whatever the LText constructor gives.
        /// </summary>
        private void UpdateText(string text, LTextType type)
        {
            LText mainText;
            if (m_thisProperties.LayerTexts == null)
                m_thisProperties.LayerTexts = new List<LText>();
            mainText = m_thisProperties.LayerTexts.Find(
                                            delegate(LText p) { return p.TextBoxType == type; });
            if (mainText != null)
            {
                mainText.Text = text;
            }
            else
            {
                mainText = new LText();
                mainText.Text = text;
                mainText.TextBoxType = type;
                m_thisProperties.LayerTexts.Add(mainText);
            }
            Refresh();
        }
        /// <summary>
        /// This method creates a rotated font.
        /// </summary>
        /// <param name="fontname">A valid font name, eg., "Arial"</param>
        /// <param name="height">Height of the font in device units.</param>
        /// <param name="angleInDegrees">Angle by which to rotate the font, in device units.</param>
        /// <param name="g">An instance of the graphics context.</param>
        /// <returns>Returns a device-independent rotated font.</returns> 
        private Font CreateRotatedFont(string fontname, int height, int angleInDegrees, Graphics g)
        {
            // Fills a LOGFONT-style description and converts it with ToFont. The negative height
            // asks for that character height rather than cell height, scaled from 96 DPI to the
            // device, so size 10 at 192 DPI gives -20.
            LogFont logFont = new LogFont();              
                                                          
            // Calculate height based on screen resolution
            logFont.Height = (int)(-1 * height * g.DpiY / 96);         
            logFont.FaceName = fontname;                        
            // Escapement is in tenths of a degree, so 90 becomes 900, and Orientation gets the
            // same value so the glyphs turn with the line.
            logFont.Escapement = angleInDegrees * 10;           
            logFont.Orientation = logFont.Escapement;           
            logFont.CharSet = LogFontCharSet.Default;              
            logFont.OutPrecision = LogFontPrecision.Default;    
            logFont.ClipPrecision = LogFontClipPrecision.Default;      
            logFont.Quality = LogFontQuality.Default;    
            logFont.PitchAndFamily = LogFontPitchAndFamily.Default;    
                                                                       
            return logFont.ToFont();                          
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Buttons from the two convenience constructors pass the mouse event into
            // UIBaseMouseDown directly, before the normal OnMouseDown handling.
            if (isMsgBtn)
            {
                UIBaseMouseDown(null, e);
        }
            base.OnMouseDown(e);
        } 
        
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // The same direct routing is done for mouse up on those buttons.
            if (isMsgBtn)
            {
                UIBaseMouseUp(null, e);
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Left empty so no click is raised here; the Click event comes from UIBaseSelected
        /// instead.
        /// </summary>
        protected override void UIBaseClicked()
        {
        }

        protected override void UIBaseSelected(object sender)
        {

            // A locked control, or a press that started in an edge zone, raises no click and also
            // skips the base selection handling.
            if (LockComponent || m_edgeClicked)
                return;
            if (UIButton_Click != null)
                UIButton_Click(this, null);
            base.UIBaseSelected(sender);
        }

        protected override void UIBaseMouseDown(object sender, MouseEventArgs e)
        {
            if (LockComponent)
                return;

            // The edge flag is reset on every press, so a normal press after an edge press raises
            // its events again.
            m_edgeClicked = false;
            // With edge detection on, a press within 15 pixels of the left or right edge is an
            // edge press; Width 100 and X 90 give 10. The handler then blocks for 250 ms and
            // raises EdgeClick only if the left button is still held, so a quick tap there raises
            // nothing.
            if (m_enableEdgeDetection && (Math.Abs(e.X) < 15 || Math.Abs(Width - e.X) < 15))
            {
                if (Math.Abs(e.X) < 15 || Math.Abs(Width - e.X)<15)
                {
                    m_edgeClicked = true;
                    Thread.Sleep(250);
                    if (Control.MouseButtons == MouseButtons.Left)
                    {
                        if (UIButton_EdgeClick != null)
                            UIButton_EdgeClick(this, e);
                    }
                }
            }
            else
            {
                // Only a normal press sets the pressed look and raises MouseDown, before the base
                // handler runs.
                m_isPressed = true;
                Refresh();
                if (UIButton_MouseDown != null)
                    UIButton_MouseDown(this, null);
                base.UIBaseMouseDown(sender, e);
            }
        }

        protected override void UIBaseMouseUp(object sender, MouseEventArgs e)
        {
            // The pressed look is always cleared and repainted; locked controls and edge presses
            // skip the MouseUp event and the base handling.
            if (LockComponent || m_edgeClicked)
            {
                m_isPressed = false;
                Refresh();
            }
            else
            {
                m_isPressed = false;
                Refresh();
                if (UIButton_MouseUp != null)
                    UIButton_MouseUp(this, null);
                base.UIBaseMouseUp(sender, e);
            }
        }

        protected override void UIBaseRightClicked(object sender)
        {
            // Right clicks raise RightClick with null event data before the base handling.
            if (UIButton_RightClick != null)
                UIButton_RightClick(this, null);
            base.UIBaseRightClicked(sender);
        }
        #region metric support
        /// <summary>
        /// This event handler is called when the button is double-clicked.
        /// </summary>
        /// <param name="e">This Parameter indicates parameter data for DoubleClick event.</param>
        protected override void OnDoubleClick(EventArgs e)
        {
            // The double click event receives the original EventArgs, unlike Click and the mouse
            // events, which pass null.
            if (UIButton_DoubleClick != null)
                UIButton_DoubleClick(this, e);

            base.OnDoubleClick(e);
        }

        #endregion
    

        /// <summary>
        /// This method raises event for remoteaccess action.
        /// </summary>
        public override void RaiseRemoteAccessAction()
        {

         
        }

        /// <summary>
        /// This method raises event for remoteaccess method with input argument.
        /// </summary>
        public override void RaiseRemoteAccessMethod(object args)
        {
            // A remote call without an output argument acts like a click: Click subscribers run,
            // then the base handling, without the lock and edge checks of UIBaseSelected.
            if (UIButton_Click != null)
                UIButton_Click(this, null); 
            base.RaiseRemoteAccessMethod(args);
        }

        /// <summary>
        ///  This method raises event for remoteaccess method with input and output arguments.
        /// </summary>
        /// <param name="args"> This argument is the input argument of the method</param>
        /// <param name="rets"> This argument is the output argument of the method</param>
        public override void RaiseRemoteAccessMethod(object args, ref object rets)
        {
            // Any exception, such as non-string args or a string without a comma, is caught and
            // dropped, and the base handling after it is then skipped too.
            try
            {
                if (args != null)
                {
                    String[] parameters;

                    // args is trimmed and split on commas; the first two fields go into
                    // RemoteCommandEventArgs, so start,5 passes start and 5, and any later fields
                    // are ignored.
                    string value = ((string)args).Trim();
                    parameters = value.Split(',');

                    // The publication exists only for this call: it is added under
                    // form.name.UIButtonRemoteFireEvent, fired, removed, and the event field
                    // cleared so no handler stays attached.
                    String publicationDef = FormName + "." + Name + "." + "UIButtonRemoteFireEvent";
                    CEventBroker eb = CEventBroker.getInstance();
                    eb.AddPublication(publicationDef, this, ref UIButton_RemoteFireEvent);
                    UIButton_RemoteFireEvent(this, new RemoteCommandEventArgs(parameters[0], parameters[1]));
                    eb.RemovePublication(publicationDef, this, ref UIButton_RemoteFireEvent);
                    UIButton_RemoteFireEvent = null;
                }
                base.RaiseRemoteAccessMethod(args);
            }
            catch
            {
            }
        }

        /// <summary>
        /// This event handler is called whenever the button is painted on the screen
        /// </summary>
        /// <param name="e">PaintEventArgs e includes the graphics reference for drawing) </param>
        protected override void UIBeginPaint(PaintEventArgs e)
        {
                //To be considered when control is set with Disabled State
                bool isPressedState = (!UIEnabled) ? !m_isPressed : true;
                // When disabled the pressed flag is forced off, so a disabled button always paints
                // unpressed; when enabled it is left unchanged.
                m_isPressed = (!isPressedState) ? false : m_isPressed;

                try
                {
                    // A rounded border or a shrinking press both need the second buffer and the
                    // mask step below.
                    bool bStyleRounded = (m_thisProperties.LayerBorder != null) ? m_thisProperties.LayerBorder.IsRounded : false;
                    bool bShrink = (m_isPressed &&
                                    m_effect == UIButtonEffect.SHRINK_ONPRESS) ? true : false;
                    // gxZBuffer holds the final image; gxCBuffer exists only for rounded or
                    // shrinking styles. Fill, pictures and border go to gxOBuffer, which is
                    // gxCBuffer when it exists, so they can be masked onto gxZBuffer afterwards.
                    using (var gxZBuffer = new UIImage(ClientSize.Width, ClientSize.Height))
                    using (var gxCBuffer = (bStyleRounded || bShrink) ? new UIImage(ClientSize.Width, ClientSize.Height) : null)
                    {
                        var gxOBuffer = bStyleRounded || bShrink ? gxCBuffer : gxZBuffer;
                        // The background and text are drawn straight into gxZBuffer, so text is
                        // never masked or shrunk.
                        Graphics gxBuffer = gxZBuffer.Graphics;

                        // A square button with no fill layer and a non-system back colour clears
                        // to BackColor; otherwise the parent is painted behind it, from its
                        // background image when it has one, so the parent shows outside a rounded
                        // shape.
                        if (!bStyleRounded && m_thisProperties.LayerFill == null && !BackColor.IsSystemColor)
                        {
                            gxBuffer.Clear(BackColor);
                        }
                        else
                        {
                            var thisTabOrderAdvancer = Parent as IControlBackground;
                            if (thisTabOrderAdvancer == null)
                            {
                                gxBuffer.Clear(Parent.BackColor);
                            }
                            else if (thisTabOrderAdvancer.BackgroundImage != null)
                            {
                                // Bounds is this control's rectangle in parent coordinates, so the
                                // slice of the parent image behind the button is copied to (0, 0).
                                gxBuffer.DrawImage(thisTabOrderAdvancer.BackgroundImage, 0, 0, Bounds, GraphicsUnit.Pixel);
                            }
                            else
                            {
                                gxBuffer.Clear(Parent.BackColor);
                            }
                        }
                        // A pressed button with a visible border and a fill layer is painted flat
                        // DarkGray instead of its fill.
                        if (m_isPressed && m_thisProperties.LayerBorder != null &&
                            m_thisProperties.LayerBorder.Style != LBorderStyle.BORDER_NONE)
                        {
                            if (m_thisProperties.LayerFill != null)
                            {
                                gxOBuffer.Graphics .Clear(Color.DarkGray);
                            }
                        }
                        else
                        {
                            if (m_thisProperties.LayerFill != null &&
                                m_thisProperties.LayerFill.Style == LFillStyle.FILL_GRADIENT)
                            {
                                if (m_startOffsetValue > 0)
                                {
                                    using (SolidBrush offsetBrush = new SolidBrush(m_thisProperties.LayerFill.StartColor))
                                    {
                                        if (m_thisProperties.LayerFill.Direction == GDI.FILLMODE.FILL_HREDIENT)
                                        {
                                            gxOBuffer.Graphics.FillRectangle(offsetBrush, 0, 0, m_startOffsetValue, Height);
                                        }
                                        else
                                        {
                                            gxOBuffer.Graphics.FillRectangle(offsetBrush, 0, 0, Width, m_startOffsetValue);
                                        }
                                    }
                                }
                                // With horizontal direction, width 100, start offset 10 and end
                                // offset 5, StartColor fills x 0 to 9, the gradient covers x 10 to
                                // 94 (width 85) and EndColor fills x 95 to 99.
                                Rectangle rect = ClientRectangle;
                                if (m_thisProperties.LayerFill.Direction == GDI.FILLMODE.FILL_HREDIENT)
                                {
                                    rect.X = m_startOffsetValue;
                                    rect.Width = rect.Width - m_startOffsetValue - m_endOffsetValue;
                                }
                                else
                                {
                                    rect.Y = m_startOffsetValue;
                                    rect.Height = rect.Height - m_startOffsetValue - m_endOffsetValue;
                                }

                                // GradientFill draws on the buffer's device context directly
                                // rather than through its Graphics object.
                                GDI.GradientFill(gxOBuffer.Hdc, rect, m_thisProperties.LayerFill.StartColor,
                                                        m_thisProperties.LayerFill.EndColor,
                                                        m_thisProperties.LayerFill.Direction);

                                if (m_endOffsetValue > 0)
                                {
                                    using (SolidBrush endOffsetBrush = new SolidBrush(m_thisProperties.LayerFill.EndColor))
                                    {
                                        if (m_thisProperties.LayerFill.Direction == GDI.FILLMODE.FILL_HREDIENT)
                                        {
                                            gxOBuffer.Graphics.FillRectangle(endOffsetBrush, rect.X + rect.Width, 0, m_endOffsetValue, Height);
                                        }
                                        else
                                        {
                                            gxOBuffer.Graphics.FillRectangle(endOffsetBrush, 0, rect.Y + rect.Height, Width, m_endOffsetValue);
                                        }
                                    }
                                }
                            }
                            else if (m_thisProperties.LayerFill != null &&
                                m_thisProperties.LayerFill.Style == LFillStyle.FILL_SOLID)
                            {
                                // A solid fill layer paints with the control's BackColor, not with
                                // a colour from the layer.
                                gxOBuffer.Graphics.Clear(BackColor);
                            }
                        }

                        //Draw Picture(s)
                        if (m_thisProperties.LayerPictures != null &&
                            m_thisProperties.LayerPictures.Count > 0)
                        {
                            foreach (LPicture picture in m_thisProperties.LayerPictures)
                            {
                                // With three pictures, normal indices 1 and pressed indices 2, an
                                // unpressed button shows pictures 1 and 3 and a pressed one shows
                                // 2 and 3.
                                if (m_effect == UIButtonEffect.SWITCH_ONPRESS)
                                {
                                    if (m_isPressed == false && Enumerable.Contains(m_pressedImagesIndices, m_thisProperties.LayerPictures.IndexOf(picture) + 1))
                                        continue;
                                    if (m_isPressed == true && Enumerable.Contains(m_normalImagesIndices, m_thisProperties.LayerPictures.IndexOf(picture) + 1))
                                        continue;
                                }

                                // Disabled pictures are copied, brightened by 25, turned to
                                // grayscale and drawn in the picture's bounds.
                                if (!UIEnabled)
                                {
                                    using (UIImage disabledImg = new UIImage(picture.Image))
                                    {
                                        disabledImg.AdjustBrightness(25);
                                        disabledImg.ToGrayscale();
                                        gxOBuffer.DrawImage(disabledImg, picture.Bound);
                                    }
                                }
                                else
                                {
                                    // A pressed DARKEN_ONPRESS button draws a resized copy at 95
                                    // percent, so 40x20 becomes 38x19; zero-sized pictures are not
                                    // drawn while pressed.
                                    if ((m_isPressed) && (m_effect == UIButtonEffect.DARKEN_ONPRESS))
                                    {
                                        if (picture != null && picture.Size.Height > 0 && picture.Size.Width > 0)
                                        {
                                            //Draw selected state
                                            LPicture picture2resize = new LPicture(picture);
                                            picture2resize.Size = new Size(Convert.ToInt16(picture.Size.Width * 0.95), Convert.ToInt16(picture.Size.Height * 0.95));
                                            using (UIImage picBuffer = new UIImage(picture2resize.Image))
                                            {
                                                gxOBuffer.DrawImage(picBuffer, picture2resize.Bound);
                                            }
                                            picture2resize.Dispose();
                                        }
                                    }
                                    else
                                    {
                                        // Unpressed, or pressed under another effect, the picture
                                        // is drawn as is in its bounds.
                                        gxOBuffer.DrawImage(picture.Image, picture.Bound);
                                    }
                                }
                            }
                        }

                        // Pressed buttons get a black border, disabled ones gray, others the layer
                        // colour; the hollow stock brush keeps the inside from being filled.
                        if (m_thisProperties.LayerBorder != null &&
                            m_thisProperties.LayerBorder.Style != LBorderStyle.BORDER_NONE)
                        {
                            IntPtr hPen = IntPtr.Zero;
                            if (m_isPressed)
                            {
                                hPen = GDI.CreatePen(m_thisProperties.LayerBorder.Style,
                                                     m_thisProperties.LayerBorder.Width,
                                                     GDI.ToWin32Color(Color.Black));
                            }
                            else
                            {
                                hPen = GDI.CreatePen(m_thisProperties.LayerBorder.Style,
                                                     m_thisProperties.LayerBorder.Width,
                                                     GDI.ToWin32Color((!UIEnabled) ? Color.Gray : m_thisProperties.LayerBorder.Color));
                            }
                            IntPtr hStock = GDI.GetStockObject(GDI.STOCKOBJECT.HOLLOW_BRUSH);

                            // The previous pen and brush are selected back before the pen is
                            // deleted, since a GDI object should not be deleted while selected in
                            // a device context.
                            IntPtr hOldPen = GDI.SelectObject(gxOBuffer.Hdc, hPen);
                            IntPtr hOldBrush = GDI.SelectObject(gxOBuffer.Hdc, hStock);
                            if (bStyleRounded)
                            {
                                // Insetting by half the pen width keeps a thick rounded border
                                // inside the bitmap; width 4 on a 100x40 buffer draws from (2, 2)
                                // to (98, 38).
                                GDI.RoundRect(gxOBuffer.Hdc, m_thisProperties.LayerBorder.Width / 2,
                                                             m_thisProperties.LayerBorder.Width / 2,
                                             (int)gxZBuffer.ImageInfo.Width - m_thisProperties.LayerBorder.Width / 2,
                                             (int)gxZBuffer.ImageInfo.Height - m_thisProperties.LayerBorder.Width / 2,
                                              m_thisProperties.LayerBorder.RoundRadius,
                                              m_thisProperties.LayerBorder.RoundRadius);
                            }
                            else
                            {
                                GDI.Rectangle(gxOBuffer.Hdc, 0, 0, ClientSize.Width, ClientSize.Height);
                            }


                            GDI.SelectObject(gxOBuffer.Hdc, hOldPen);
                            GDI.SelectObject(gxOBuffer.Hdc, hOldBrush);
                            GDI.DeleteObject(hPen);
                            GDI.DeleteObject(hStock);
                        }

                        if (bStyleRounded || bShrink)
                        {
                            // For a shrinking press the second buffer is made 6 pixels smaller
                            // each way, so 100x40 becomes 94x34.
                            if (bShrink) gxCBuffer.Resize(gxZBuffer.ImageInfo.Width - 6, gxZBuffer.ImageInfo.Height - 6);
                            // A monochrome bitmap the size of gxCBuffer gets the button's shape
                            // drawn with a white pen and brush in a memory DC, and serves as the
                            // mask when MaskBlt copies gxCBuffer onto gxZBuffer.
                            var gxFBuffer = GDI.CreateCompatibleDC(IntPtr.Zero);
                            var hMyBitmap = GDI.CreateBitmap((int)gxCBuffer.ImageInfo.Width, (int)gxCBuffer.ImageInfo.Height, 1, 1, IntPtr.Zero);
                            var hPen = GDI.GetStockObject(GDI.STOCKOBJECT.WHITE_PEN);
                            var hBrush = GDI.GetStockObject(GDI.STOCKOBJECT.WHITE_BRUSH);

                            var hOldBitmap = GDI.SelectObject(gxFBuffer, hMyBitmap);
                            var hOldPen = GDI.SelectObject(gxFBuffer, hPen);
                            var hOldBrush = GDI.SelectObject(gxFBuffer, hBrush);
                            if (bStyleRounded)
                            {
                                GDI.RoundRect(gxFBuffer, 0, 0, (int)gxCBuffer.ImageInfo.Width, (int)gxCBuffer.ImageInfo.Height,
                                                         m_thisProperties.LayerBorder.RoundRadius,
                                                         m_thisProperties.LayerBorder.RoundRadius);
                            }
                            else
                            {
                                GDI.Rectangle(gxFBuffer, 0, 0, (int)gxCBuffer.ImageInfo.Width, (int)gxCBuffer.ImageInfo.Height);
                            }
                            if (bShrink)
                            {
                                // The shrunken image is placed 3 pixels in from the top-left,
                                // centring it inside the 6-pixel reduction.
                                GDI.MaskBlt(gxZBuffer.Hdc, 3, 3, (int)gxCBuffer.ImageInfo.Width, (int)gxCBuffer.ImageInfo.Height,
                                        gxCBuffer.Hdc, 0, 0, hMyBitmap, 0, 0, 0xAACC0000);
                            }
                            else
                            {
                                GDI.MaskBlt(gxZBuffer.Hdc, 0, 0, (int)gxCBuffer.ImageInfo.Width, (int)gxCBuffer.ImageInfo.Height,
                                        gxCBuffer.Hdc, 0, 0, hMyBitmap, 0, 0, 0xAACC0000);
                            }

                            // The memory DC's original objects are restored before the mask bitmap
                            // and the DC itself are released.
                            GDI.SelectObject(gxFBuffer, hOldBitmap);
                            GDI.SelectObject(gxFBuffer, hOldPen);
                            GDI.SelectObject(gxFBuffer, hOldBrush);
                            GDI.DeleteObject(hMyBitmap);
                            GDI.DeleteObject(hPen);
                            GDI.DeleteObject(hBrush);
                            GDI.DeleteDC(gxFBuffer);
                        }

                        // Text is drawn after masking, on the final buffer, so it keeps full size
                        // even during a shrinking press.
                        DrawString(gxBuffer);

                        // The finished bitmap is drawn to the screen at the control's screen
                        // origin, and a copy becomes BackgroundImage; the old image is disposed
                        // only after the new one is assigned.
                        DrawImage(gxZBuffer.Bitmap, e.Graphics, PointToScreen(new Point(0, 0)));
                        Image oldBackground = this.BackgroundImage;
                        this.BackgroundImage = new Bitmap(gxZBuffer.Bitmap);
                        if (oldBackground != null) oldBackground.Dispose();
                    }
                }
                catch (OutOfMemoryException)
                {
                    // Running out of memory while building the buffers is reported with the
                    // control name, and the paint is abandoned.
                    HandleException.Process("UIButton.cs - UIBeginPaint() - (" + Name + ") UIBeginPaint.OutofmemoryException " );
                }
                catch (Exception ex)
                {
                    HandleException.Process("UIButton.cs - UIBeginPaint() - (" + Name + "): " + ex.Message);
                }

        }

        /// <summary>
        /// OnResize() method is called whenever there is resizing of button occurs.
        /// </summary>
        /// <param name="e">This Parameter indicates parameter data for Resized event.</param>
        protected override void OnResize(EventArgs e)
        {
            // Re-places pictures without an explicit location for the new client size, using the
            // same alignment rules as the constructors; pictures with an explicit location keep
            // it.
            if (m_thisProperties.LayerPictures != null)
            {
                foreach (LPicture pic in m_thisProperties.LayerPictures)
                {
                    if (pic.Bound.Size.IsEmpty)
                    {
                        if (pic.Bound.Width > ClientSize.Width || pic.Bound.Height > ClientSize.Height)
                        {
                            if (pic.Bound.Width > ClientSize.Width && pic.Bound.Height > ClientSize.Height)
                                pic.Size = new Size(ClientSize.Width, ClientSize.Height);
                            else if (pic.Bound.Width > ClientSize.Width)
                                pic.Size = new Size(ClientSize.Width, pic.Bound.Height);
                            else if (pic.Bound.Height > ClientSize.Height)
                                pic.Size = new Size(pic.Bound.Width, ClientSize.Height);
                        }
                    }
                    if (!pic.HasLocation)
                    {
                        switch (pic.Alignment)
                        {
                            case LAlignment.LEFT:
                                pic.Location = new Point(m_xPadding, (ClientSize.Height - pic.Bound.Size.Height) / 2);
                                break;
                            case LAlignment.RIGHT:
                                pic.Location = new Point(ClientSize.Width - pic.Bound.Size.Width - m_xPadding, (ClientSize.Height - pic.Bound.Size.Height) / 2);
                                break;
                            case LAlignment.TOP:
                                pic.Location = new Point((ClientSize.Width - pic.Bound.Size.Width) / 2, m_yPadding);
                                break;
                            case LAlignment.BOTTOM:
                                pic.Location = new Point((ClientSize.Width - pic.Bound.Size.Width) / 2, ClientSize.Height - pic.Bound.Size.Height - m_yPadding);
                                break;
                            case LAlignment.CENTER:
                            default:
                                pic.Location = new Point((ClientSize.Width - pic.Bound.Size.Width) / 2,
                                                         (ClientSize.Height - pic.Bound.Size.Height) / 2);
                                break;
                        }
                    }
                }
            }
            // The base resize handling runs after the pictures have been moved.
            base.OnResize(e);
        }

        public override void Refresh()
        {
            // Unless layout is suspended, the cached image from the last paint is disposed and
            // cleared before the base refresh.
            if (!UISuspendLayout)
            {
                if (BackgroundImage != null)
                {
                    BackgroundImage.Dispose();
                    BackgroundImage = null;
                }
            }
            base.Refresh();
        }

        /// <summary>
        /// PackagePrivate Registration for  Publication Method
        /// </summary>
        /// <param name="cName">Specifies Button Name </param>
        /// <param name="cFormName">Specifies Form Name </param>
        public void RegisterEvent(string cName, string cFormName)
        {
            // Sets the form and control names used for broker topics; form Main and name btnOk
            // give Main.btnOk.Click, Main.btnOk.MouseDown and so on.
            FormName = cFormName ;
            Name = cName;
            m_OnClickEventString = cFormName + "." + Name + "." + "Click";
            m_OnMouseDownEventString = cFormName + "." + Name + "." + "MouseDown";
            m_OnMouseUpEventString = cFormName + "." + Name + "." + "MouseUp";
            m_OnEdgeClickEventString = cFormName + "." + Name + "." + "EdgeClick";
            m_OnDoubleClickEventString = cFormName + "." + Name + "." + "DoubleClick";
            m_OnRightClickEventString = cFormName + "." + Name + "." + "RightClick";
            
            CEventBroker eb = CEventBroker.getInstance();
            // Each event field is passed by reference along with its topic; call this once, and
            // pair it with UnRegisterEvents, which removes the same six topics.
            eb.AddPublication(m_OnClickEventString, this, ref UIButton_Click);
            eb.AddPublication(m_OnMouseDownEventString, this, ref UIButton_MouseDown);
            eb.AddPublication(m_OnMouseUpEventString, this, ref UIButton_MouseUp);
            eb.AddPublication(m_OnEdgeClickEventString, this, ref UIButton_EdgeClick);
            eb.AddPublication(m_OnDoubleClickEventString, this, ref UIButton_DoubleClick);
            eb.AddPublication(m_OnRightClickEventString, this, ref UIButton_RightClick);
      
        }
        /// <summary>
        /// This method is for resource release event unregistration .
        /// </summary>
        public void UnRegisterEvents()
        {
            // Release Event Resource
            CEventBroker eb = CEventBroker.getInstance();
            // Removes the six publications by the stored names, so it relies on RegisterEvent
            // having set them; before that the names are empty strings.
            eb.RemovePublication(m_OnClickEventString, this, ref UIButton_Click);
            eb.RemovePublication(m_OnMouseDownEventString, this, ref UIButton_MouseDown);
            eb.RemovePublication(m_OnMouseUpEventString, this, ref UIButton_MouseUp);
            eb.RemovePublication(m_OnEdgeClickEventString, this, ref UIButton_EdgeClick);
            eb.RemovePublication(m_OnDoubleClickEventString, this, ref UIButton_DoubleClick);
            eb.RemovePublication(m_OnRightClickEventString, this, ref UIButton_RightClick);

        }
       
        protected override void UIBaseDisposing()
        {
            // Base disposal notifications are routed into this class's Dispose, which also
            // unregisters the broker publications.
            Dispose();
        }
        /// <summary>
        /// This is an API for Dispose the Buttons
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Unregisters the broker publications, drops the properties reference and disposes
                // the control; any error is reported through HandleException rather than thrown.
                UnRegisterEvents();
                m_thisProperties = null;
                base.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UIButton.cs - Dispose() : " + ex.Message);
            }
        }
    }
}
