using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using Agilent.Instrumentation.Framework.EventBroker;
using Agilent.Instrumentation.Framework.Core;
using Agilent.Instrumentation.Framework.Core.UIImaging;
using Agilent.Instrumentation.Framework.Core.Exceptions;
using Agilent.Instrumentation.Framework.UI.UILayer;
using Agilent.Instrumentation.Framework.UI.UIScrollListBase;
using Agilent.Instrumentation.Framework.UI.UITextBox;
using Agilent.Instrumentation.Framework.UI.UITimeTextBox;
using System.Text.RegularExpressions;
using Agilent.Instrumentation.Framework.Core.Settings;
using Agilent.Instrumentation.Framework.Core.DragDropController;


namespace Agilent.Instrumentation.Framework.UI.UIThermalProfile
{
    /// <summary>
    /// Items are UIThermalProfileSegment objects laid out left to right with no gaps. A placeholder
    /// flagged IsNewSegment takes one m_subsegmentWidth, and any other segment takes
    /// m_subsegmentWidth per element of SegmentContent. GetItemXLocation, GetItemWidth,
    /// GetItemIndex and DisplayWidth all rely on that rule.
    /// </summary>
    public class UIThermalProfile : UIScrollListBoxBase<UIThermalProfileSegment>
    {
        /// <summary>
        /// Folder the control's images are loaded from: the directory of the executing assembly's
        /// CodeBase, followed directly by the application folder setting. The constructor appends
        /// "Images\\..." with no separator of its own, so the setting has to supply the separators
        /// between the parts.
        /// </summary>
        private string m_path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase) + Agilent.Instrumentation.Framework.Core.Settings.AppSetting.AppFolder;
        #region UI Animation

        #region Event declaration

        /// <summary>
        /// Raised with null EventArgs from the OnLostFocus override. RegisterEvent publishes it to
        /// the event broker under a form-qualified name.
        /// </summary>
        public event EventHandler LostFocus;

        /// <summary>
        /// Raised with null EventArgs when DropEnabled changes from false to true.
        /// </summary>
        public event EventHandler MouseEnter;

        /// <summary>
        /// Raised with null EventArgs when DropEnabled changes from true to false.
        /// </summary>
        public event EventHandler MouseLeave;

        /// <summary>
        /// Raised from OnItemDropped with the dropped sender, before the base class handles the
        /// drop.
        /// </summary>
        public event EventHandler OnDrop;

        /// <summary>
        /// Carries a ThermalProfileClickedEventArgs describing the committed change or the clicked
        /// area. Every raise site calls it without a null check, so a subscriber has to be attached
        /// before the user can commit an edit or click a settings, marker, new-segment or remove
        /// area.
        /// </summary>
        public event EventHandler SegmentClick;

        /// <summary>
        /// Raised with null EventArgs when a typed duration is outside the allowed range and debug
        /// mode is off; the element keeps its old duration.
        /// </summary>
        public event EventHandler InvalidDuration;

        /// <summary>
        /// Raised with null EventArgs when a typed cycle count is outside MinCycle up to the
        /// type-dependent maximum; the segment keeps its old count.
        /// </summary>
        public event EventHandler InvalidCycle;

        /// <summary>
        /// Raised with a ThermalProfileClickedEventArgs naming only the segment when a typed
        /// temperature is outside the melt or normal limits; the element keeps its old temperature.
        /// </summary>
        public event EventHandler InvalidTemperature;

        #endregion

        #region Variable declaration

        /// <summary>
        /// Horizontal inset used only to build the synthetic click point for remote access.
        /// </summary>
        private const int MARGIN_X = 5;
        /// <summary>
        /// Gap above the header and below the footer. Every vertical layout formula subtracts it,
        /// usually once for each side.
        /// </summary>
        private int MARGIN_Y = 10;
        /// <summary>
        /// Header and footer are 50 px tall on a screen exactly 1280 px wide and 30 px otherwise.
        /// The two heights are equal, which the erase rectangle in UIBeginPaint relies on when it
        /// uses FOOTER_HEIGHT for the top band as well.
        /// </summary>
        private int HEADER_HEIGHT = (Screen.PrimaryScreen.Bounds.Width == 1280) ? 50 : 30;
        /// <summary>
        /// Same rule as HEADER_HEIGHT; pFOOTER_HEIGHT exposes it so outside code can lay out
        /// against the same footer.
        /// </summary>
        private int FOOTER_HEIGHT = (Screen.PrimaryScreen.Bounds.Width == 1280) ? 50 : 30;
        private const int MAX_CYCLE_COUNT = 255;
        /// <summary>
        /// Pixels kept free between the footer and the temperature baseline. A temperature t is
        /// drawn at y = Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - m_dblResolution * (t -
        /// m_minTemperature).
        /// </summary>
        private int SCALE_OFFSET = 50;

        /// <summary>
        /// Properties object given to the constructor, returned unchanged by Properties.
        /// </summary>
        UIThermalProfileProperties m_properties = null;

        /// <summary>
        /// When set, each painted segment gets a solid divider on its right edge, plus one on its
        /// left edge at the two ends of the redrawn range.
        /// </summary>
        private bool m_drawDivider = true;
        /// <summary>
        /// When set, UIBeginPaint outlines the whole control with a 1 px black rectangle.
        /// </summary>
        private bool m_drawBorder = false;
        private bool m_longPressed = false;
        /// <summary>
        /// Enables DrawThermalStatus. The Mode setter sets it for RUN and DISPLAYRUN and clears it
        /// otherwise; SetRunMode also sets it.
        /// </summary>
        private bool m_displayThermalBubble = false;
        /// <summary>
        /// While true, TemperatureToColor returns yellow for any temperature, so the color table
        /// below is not consulted.
        /// </summary>
        private bool m_FixedBubbleColor = true;
        /// <summary>
        /// Visibility phase of the run bubble. blinkingTimer_Tick flips it, and StopBlinkingBubble
        /// forces it back on.
        /// </summary>
        private bool m_thermalBubbleOn = true;

        /// <summary>
        /// Thickness in pixels of the filled plateau bar drawn across the right half of each
        /// element.
        /// </summary>
        private int m_plateauWidth = 5;
        private int m_rampWidth = 1;
        /// <summary>
        /// Width of one element column, taken from ElementWidth. It is also the width of a
        /// placeholder, the basis of every x position, and a quarter of it is the auto-scroll step.
        /// </summary>
        private int m_subsegmentWidth = 140;
        /// <summary>
        /// Temperature axis maximum and minimum. Together with the plot height computed in OnResize
        /// they fix m_dblResolution, and m_minTemperature maps onto the baseline.
        /// </summary>
        private double m_maxTemperature = 120;
        private double m_minTemperature = 20;
        /// <summary>
        /// Temperature assumed before the first segment: the start of the first ramp and the
        /// bubble's initial level.
        /// </summary>
        private double m_defaultTemperature = 25;
        private Color m_dividerColor = Color.LightGray;
        private Color m_lineColor = Color.MediumBlue;
        private Color m_segmentTitleColor = Color.DimGray;
        private Color m_segmentTitleColorHighlighted = Color.RoyalBlue;
        private Color m_titleTextColor = Color.White;
        private Color m_endFillColor = Color.FromArgb(50, 220, 115);
        private Color m_startFillColor = Color.FromArgb(229, 255, 238);
        /// <summary>
        /// Eight colors used by TemperatureToColor when the fixed bubble color is off. Index 0
        /// covers up to 30 °C, the last entry covers above 90 °C, and the ones in between cover 10
        /// °C bands.
        /// </summary>
        private Color[] m_temperatureColor = { Color.Lime, Color.PaleGreen, Color.FromArgb(224, 239, 90), Color.Yellow, Color.Gold, Color.DarkOrange, Color.OrangeRed, Color.Red };

        /// <summary>
        /// Pointer position in client coordinates, refreshed on each tick of the cursor-tracking
        /// timer.
        /// </summary>
        private Point m_cursorPosition = Point.Empty;
        /// <summary>
        /// Bubble center: X is relative to the left edge of the current run element, Y is in client
        /// coordinates. Point.Empty means no position has been set yet, which StartBlinkingBubble
        /// checks.
        /// </summary>
        private Point m_bubblePosition = Point.Empty;
        /// <summary>
        /// Unrounded bubble X. In plateau mode SetRunInfo advances it by a fraction of a pixel per
        /// call, which the integer Point could not accumulate.
        /// </summary>
        private double m_dblBubblePositionX = 0;
        private double m_dblBubblePositionY = 0;

        /// <summary>
        /// Cycle number from the last SetRunInfo, or -1 before a run reports.
        /// </summary>
        private int m_intCurrentCycleCount = -1;
        /// <summary>
        /// Plot height in pixels, computed in OnResize as Height minus header, footer, both margins
        /// and SCALE_OFFSET. For a 400 px control with a 50 px header and footer it is 400 - 50 -
        /// 50 - 20 - 50 = 230.
        /// </summary>
        private int m_intCurrentHeight = 0;
        private double m_dblRange = 0;
        /// <summary>
        /// Pixels per degree, m_intCurrentHeight / m_dblRange. With 230 px over the default 20–120
        /// °C range it is 2.3, so 60 °C sits 92 px above the baseline.
        /// </summary>
        private double m_dblResolution = 0;

        private double m_dblCurrentTemp = 0;
        private double m_startingTemp = Double.NaN;

        /// <summary>
        /// Segment and element the run is in, as last given to SetRunInfo; both are -1 until then.
        /// </summary>
        private int m_intRunSegmentIndex = -1;
        private int m_intSubSegmentIndex = -1;
        /// <summary>
        /// Segment hit by the last mouse down, read back by mouse up. Outside EDIT mode it can
        /// differ from SelectedIndex.
        /// </summary>
        private int m_intSelectedSegmentIndex = -1;
        /// <summary>
        /// Element hit by the last mouse down, or the chosen row for a placeholder. Mouse up resets
        /// it to -1 once it has acted.
        /// </summary>
        private int m_intSelectedSubSegmentIndex = -1;
        /// <summary>
        /// Boundary index where a drop would insert, shown as a red bar while cursor tracking runs;
        /// -1 when tracking is off.
        /// </summary>
        private int m_insertCursorIndex = -1;

        /// <summary>
        /// Run type passed to SetRunInfo. The value 1 takes the ramp branch there and the dashed
        /// lead-in in DrawThermalStatus; any other value takes the plateau branch.
        /// </summary>
        private int m_intTemperatureRunMode = 0;

        /// <summary>
        /// Side of the selected segment where the last add button was pressed. Mouse up inserts the
        /// placeholder on that side, and UIBeginPaint uses it to pick which neighbour to redraw.
        /// </summary>
        private AddSegmentType m_intAddNewSegmentPosition = AddSegmentType.ADD_AFTER;

        private ThermalProfileMode m_mode = ThermalProfileMode.EDIT;

        /// <summary>
        /// Data-acquisition marker currently selected. Element objects point back to it through
        /// their Marker field, and adding or removing a segment drops it because indices shift.
        /// </summary>
        private UIThermalProfileSegment.MarkerInfo m_selectedMarker = null;

        /// <summary>
        /// Area hit by the last mouse down. Mouse move may cancel it, and mouse up acts on it and
        /// then resets it to NONE.
        /// </summary>
        private AttributeType m_pressedAttribute = AttributeType.NONE;

        /// <summary>
        /// Changed through ReadOnly and cleared by the Mode setter. While painting it switches the
        /// background and divider colors.
        /// </summary>
        private bool m_readonly = false;


        //data for min time and max time
        private int min_time = 0;
        /// <summary>
        /// Duration limits in seconds: a typed duration must be at least min_time and below
        /// max_time. min_time is overwritten on each duration commit, with min_time_datacollection
        /// for elements collecting plateau data and min_time_normal for the rest.
        /// </summary>
        private int max_time = 65535;
        private int min_time_normal = 1;
        private int min_time_datacollection = 3;
        //data for temperature
        private double m_maxAchievableTemperature = 99.9;
        /// <summary>
        /// Limits enforced on non-melt temperatures, both when typed and when a plateau is dragged.
        /// They are separate from the axis range used for scaling.
        /// </summary>
        private double m_minAchievableTemperature = 25;

        /// <summary>
        /// Limits enforced on temperatures of melt segments, typed or dragged.
        /// </summary>
        private double m_maxMeltAchievableTemperature = 99;
        private double m_minMeltAchievableTemperature = 40;
        //data for cycle max and min
        private int min_cycle = 1;
        /// <summary>
        /// Upper cycle limit for the segment being edited. Each cycle commit recomputes it, from
        /// max_cycle_meltsegment for melt segments and max_cycle_normal for the rest; min_cycle is
        /// the lower bound.
        /// </summary>
        private int max_cycle = 0;
        private int max_cycle_normal = 50;
        private int max_cycle_meltsegment = 1;
        
        
        //AsynCall setter from UI related to run scenario
        private bool m_DrawBubble = false;

        #endregion

        #region GDI Objects

        /// <summary>
        /// Win32 brush and pen handles for the rounded header and footer boxes. They are created
        /// once in the constructor, selected into the off-screen device context while painting and
        /// deleted in Dispose.
        /// </summary>
        private IntPtr hbrTitle = IntPtr.Zero;

        private IntPtr hbrTitle_Highlighted = IntPtr.Zero;

        private IntPtr hbrSegment = IntPtr.Zero;

        private IntPtr hbrSegment_Highlighted = IntPtr.Zero;

        private IntPtr hPTitle = IntPtr.Zero;

        private IntPtr hPTitle_Highlighted = IntPtr.Zero;

        #endregion

        #region GDI+ Objects

        /// <summary>
        /// Screen area of the pressed add button, kept from mouse down so mouse move can draw the
        /// normal image back over the same spot.
        /// </summary>
        private Rectangle m_drawRect = Rectangle.Empty;

        #region String Alignment

        /// <summary>
        /// Shared text layouts, all vertically centered: horizontally centered here, left-aligned
        /// and right-aligned below. Dispose disposes all three.
        /// </summary>
        private StringFormat strAlignCenter = new StringFormat()
        {
            LineAlignment = StringAlignment.Center,
            Alignment = StringAlignment.Center,
        };

        private StringFormat strAlignNear = new StringFormat()
        {
            LineAlignment = StringAlignment.Center,
            Alignment = StringAlignment.Near,
        };

        private StringFormat strAlignFar = new StringFormat()
        {
            LineAlignment = StringAlignment.Center,
            Alignment = StringAlignment.Far,
        };

        #endregion

        #region Pen & Brush

        /// <summary>
        /// GDI+ pens and brushes built in the constructor from the configured colors. UIBeginPaint
        /// recolors plateauBrush, titleTextBrush and the divider pens on each paint instead of
        /// creating new ones.
        /// </summary>
        private Pen rampPen = null;
        private Pen rampDashedPen = null;
        private SolidBrush plateauBrush = null;
        private Pen dividerPen = null;
        private Pen dividerDashedPen = null;

        private SolidBrush cycleTitleBrush = null;
        private SolidBrush titleTextBrush = new SolidBrush(Color.DarkGray);

        /// <summary>
        /// Fill of the run bubble, recolored through TemperatureToColor by SetRunInfo and
        /// StartBlinkingBubble.
        /// </summary>
        private SolidBrush bubbleBrush = new SolidBrush(Color.Empty);
        /// <summary>
        /// Erases the strip around a changed segment boundary before the connecting ramp is drawn
        /// again.
        /// </summary>
        private SolidBrush backColorBrush = new SolidBrush(Color.Empty);
        private SolidBrush MeltSettingsTextBrush = new SolidBrush(Color.FromArgb(200, 200, 200));
        private Pen blackPen = new Pen(Color.Black);
        private SolidBrush cursorBrush = new SolidBrush(Color.Red);
        private SolidBrush blackBrush = new SolidBrush(Color.Black);

        #endregion

        #endregion

        #region UIImages

        /// <summary>
        /// Copy of the last off-screen render, without the selection buttons or the bubble. The
        /// next partial repaint copies unchanged regions from it, and the BmpBackground setter
        /// disposes the previous copy.
        /// </summary>
        private Bitmap m_bmpBackground;
        /// <summary>
        /// Icons owned by this control. Each property setter disposes the previous image and
        /// reports its memory to the debug counter.
        /// </summary>
        private UIImage m_imgRemoveButton;
        private UIImage m_imgAquire;
        private UIImage m_imgAquireShadow;
        private UIImage m_imgAquireSelected;
        private UIImage m_imgAddNew;
        private UIImage m_imgAddNewPressed;
        private UIImage m_imgSetting;
        private UIImage m_imgPlateauLevel;

        #endregion

        #region UIEvents String Declaration

        /// <summary>
        /// Broker names of the form "form.control.Event", built in RegisterEvent and reused by
        /// UnRegisterEvents; empty until RegisterEvent runs.
        /// </summary>
        private string m_lostFocusEventString = string.Empty;

        private string m_mouseEnterEventString = string.Empty;

        private string m_mouseLeaveEventString = string.Empty;

        private string m_onDropEventString = string.Empty;

        private string m_segmentClickEventString = string.Empty;

        private string m_InvalidDuration = string.Empty;

        private string m_InvalidCycle = string.Empty;

        private string m_InvalidTemperature = string.Empty;

        #endregion

        #region Timer

        /// <summary>
        /// The cursor-tracking timer polls every 100 ms while a drag is tracked; the blinking timer
        /// toggles the run bubble.
        /// </summary>
        private Timer m_trackCursorTimer;
        private Timer m_blinkingTimer;

        #endregion

        /// <summary>
        /// Records which inline edit is open between mouse up and the text box losing focus. Mouse
        /// up sets exactly one of the three flags. While an instance exists, a plateau cannot be
        /// grabbed and the edited element's connecting ramp is redrawn.
        /// </summary>
        private class TextBoxArgs
        {
            public int SelectedIndex { get; set; }

            public int SelectedSubSegmentIndex { get; set; }

            public bool IsTemperaturePressed { get; set; }

            public bool IsTimePressed { get; set; }

            public bool IsCyclePressed { get; set; }

            /// <summary>
            /// Initialize an instance of the class.
            /// </summary>
            public TextBoxArgs() { }
        }

        /// <summary>
        /// Null when no edit is open. Mouse up sets it for CYCLE, DURATION and TEMPERATURE presses,
        /// and TextBox_UITextLostFocus clears it at the end.
        /// </summary>
        private TextBoxArgs m_textboxArgs;
        /// <summary>
        /// Inline editors for temperature, cycle count and duration. They stay hidden until mouse
        /// up shows one, and all three share TextBox_UITextLostFocus and textbox_pressed.
        /// </summary>
        private UITextBox.UITextBox txtBox;
        private UITextBox.UITextBox cycleTxtBox;
        private UITimeTextBox.UITimeTextBox timeTextBox;
        private Agilent.Instrumentation.Framework.UI.UITextBox.UITextBoxProperties txtBoxProp;
        private Agilent.Instrumentation.Framework.UI.UITextBox.UITextBoxProperties cycleTxtBoxProp;
        private Agilent.Instrumentation.Framework.UI.UITimeTextBox.UITimeTextBoxProperties timeTextBoxProp;

        #region UI Events

        /// <summary>
        /// Font taken from the properties object. Dispose disposes it, so the properties' TextFont
        /// is disposed along with this control.
        /// </summary>
        private Font m_fontTextNormal = null;

        /// <summary>
        /// Labels of the rows shown in a placeholder. Their count sets the row height both when
        /// painting and when a mouse down picks a row, and the row index is sent as
        /// SelectedSubSegment with SegmentClick.
        /// </summary>
        private string[] m_segmentTypes = { "RT", "UDG (DNA)", "Hot Start", "Amp. 2-Step", "Amp. 3-Step", "Melt" };

        #endregion
        #endregion

        /// <summary>
        /// Copies the properties into fields before anything else. The text box sizes, pens,
        /// brushes and GDI handles created further down are derived from the element width and
        /// colors read here.
        /// </summary>
        public UIThermalProfile(UIThermalProfileProperties p) : base (p)
        {
            m_properties = p;

            // UIScrollBox
            Orientation = ListOrientation.HORIZONTAL;
            // Shared by the three text boxes and all painted text.
            m_fontTextNormal = p.TextFont;

            // UIBase
            this.UIDroppable = p.Droppable;
            this.UIDraggable = p.Draggable;
            // The Mode setter also sets bubble display and EnableSelectItem, and clears read-only.
            this.Mode = p.Mode;
            this.DrawBorder = p.DrawBorder;

            this.UIEnabled = p.Enabled;
            this.UIVisible = p.Visible;
            this.BackColor = p.BackColor;
            this.m_segmentTitleColor = p.TitleColor;
            this.m_segmentTitleColorHighlighted = p.TitleColorHighlighted;
            this.m_titleTextColor = p.TitleTextColor;
            this.m_lineColor = p.LineColor;
            this.m_dividerColor = p.DividerColor;
            // Must be stored before the text boxes are sized below, since each box is about half
            // an element wide.
            this.m_subsegmentWidth = p.ElementWidth;
            this.m_maxTemperature = p.MaxTemperature;
            this.m_minTemperature = p.MinTemperature;
            this.m_maxAchievableTemperature = p.MaxAchievableTemperature;
            this.m_minAchievableTemperature = p.MinAchievableTemperature;

            // The strip scrolls only horizontally.
            this.CanScrollVertical = false;

            //initialize images
            ImgRemoveButton = new UIImage(m_path +"Images\\close_20x20.png");
            // Images are loaded through their property setters, which register each bitmap's
            // memory with the debug counter. On a screen 1280 px wide the larger variants are
            // chosen.
            ImgAquireShadow = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new UIImage(m_path +"Images\\Aquire_shadow_56x50.png") : new UIImage(m_path +"Images\\Aquire_shadow_56x50.png");
            ImgAquire = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new UIImage(m_path +"Images\\Aquire_56x50.png") : new UIImage(m_path +"Images\\Aquire_30x30.png");
            ImgAquireSelected = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new UIImage(m_path +"Images\\Aquire_Selected_50x50.png") : new UIImage(m_path +"Images\\Aquire_Selected_30x30.png");
            ImgAddNew = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new UIImage(m_path +"Images\\addNew_50x50.png") : new UIImage(m_path +"Images\\addNew_30x30.png");
            ImgAddNewPressed = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new UIImage(m_path +"Images\\addNew_Pressed_50x50.png") : new UIImage(m_path +"Images\\addNew_Pressed_30x30.png");
            ImgSetting = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new UIImage(m_path +"Images\\setting_50x50.png") : new UIImage(m_path +"Images\\setting_30x30.png");
            ImgPlateauLevel = new UIImage(m_path +"Images\\Plateau_Level_30x50.png");

            #region UI TextBox

            // Temperature editor: half an element wide minus 2 px, 40 px tall on a screen 1280 px
            // wide and 20 px otherwise. It accepts a double with one decimal place.
            txtBoxProp = new Agilent.Instrumentation.Framework.UI.UITextBox.UITextBoxProperties();
            txtBoxProp.Name = "UIThermalProfileTextBox";
            txtBoxProp.Location = new Point(0, 0);
            txtBoxProp.Size = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new Size((m_subsegmentWidth / 2) - 2, 40) : new Size((m_subsegmentWidth / 2) - 2, 20);

            txtBoxProp.CtrlTextBox = new Agilent.Instrumentation.Framework.UI.UITextBox.Ctextbox();
            txtBoxProp.CtrlTextBox.Location = new Point(0, 0);
            txtBoxProp.CtrlTextBox.Size = txtBoxProp.Size;
            txtBoxProp.CtrlTextBox.BackColor = p.BackColor;
            txtBoxProp.CtrlTextBox.ForeColor = Color.Black;
            txtBoxProp.CtrlTextBox.Font = m_fontTextNormal;
            txtBoxProp.CtrlTextBox.Border = new Agilent.Instrumentation.Framework.UI.UITextBox.Cborder(Agilent.Instrumentation.Framework.UI.UITextBox.EBorderStyle.None, 0, Color.Black);
            txtBoxProp.CtrlTextBox.Type.Name = "double";
            txtBoxProp.CtrlTextBox.Type.DecimalPlace = 1;

            txtBoxProp.CtrlBehavior = new Agilent.Instrumentation.Framework.UI.UITextBox.Cbehavior();
            txtBoxProp.CtrlBehavior.Visible = false;

            // Hidden child placed above the control's own painting; mouse up moves it into place
            // and shows it.
            txtBox = new UITextBox.UITextBox(txtBoxProp);
            txtBox.UIVisible = false;
            txtBox.Parent = this;
            txtBox.BringToFront();
            // Losing focus commits the edit. Pressing Enter moves focus to the control, which
            // causes that loss of focus.
            txtBox.UITextLostFocus += new EventHandler(TextBox_UITextLostFocus);
            txtBox.UITextKeyPressed += new EventHandler(textbox_pressed);

            // Cycle editor: integer input on the highlighted title color with white text, so it
            // blends into the footer box it covers. On a screen 1280 px wide it is 12 px wider
            // than half an element.
            cycleTxtBoxProp = new Agilent.Instrumentation.Framework.UI.UITextBox.UITextBoxProperties();
            cycleTxtBoxProp.Name = "UIThermalProfileTextBox";
            cycleTxtBoxProp.Location = new Point(0, 0);
            cycleTxtBoxProp.Size = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new Size((m_subsegmentWidth / 2) + 10, 40) : new Size((m_subsegmentWidth / 2) - 2, 20);

            cycleTxtBoxProp.CtrlTextBox = new Agilent.Instrumentation.Framework.UI.UITextBox.Ctextbox();
            cycleTxtBoxProp.CtrlTextBox.Size = cycleTxtBoxProp.Size;
            cycleTxtBoxProp.CtrlTextBox.Location = new Point(0, 0);
            cycleTxtBoxProp.CtrlTextBox.BackColor = m_segmentTitleColorHighlighted;
            cycleTxtBoxProp.CtrlTextBox.ForeColor = Color.White;
            cycleTxtBoxProp.CtrlTextBox.Font = m_fontTextNormal;
            cycleTxtBoxProp.CtrlTextBox.Border = new Agilent.Instrumentation.Framework.UI.UITextBox.Cborder(Agilent.Instrumentation.Framework.UI.UITextBox.EBorderStyle.None, 0, Color.Black);
            cycleTxtBoxProp.CtrlTextBox.Type.Name = "integer";

            cycleTxtBoxProp.CtrlBehavior = new Agilent.Instrumentation.Framework.UI.UITextBox.Cbehavior();
            cycleTxtBoxProp.CtrlBehavior.Visible = false;

            cycleTxtBox = new UITextBox.UITextBox(cycleTxtBoxProp);
            cycleTxtBox.UIVisible = false;
            cycleTxtBox.Parent = this;
            cycleTxtBox.BringToFront();
            cycleTxtBox.UITextLostFocus += new EventHandler(TextBox_UITextLostFocus);
            cycleTxtBox.UITextKeyPressed += new EventHandler(textbox_pressed);

            // Duration editor: a time text box sized like the temperature editor and wired to the
            // same two handlers.
            timeTextBoxProp = new Agilent.Instrumentation.Framework.UI.UITimeTextBox.UITimeTextBoxProperties();
            timeTextBoxProp.Name = "UIThermalProfileTimeTextBox";
            timeTextBoxProp.Location = new Point(0, 0);
            timeTextBoxProp.Size = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new Size((m_subsegmentWidth / 2) - 2, 40) : new Size((m_subsegmentWidth / 2) - 2, 20);

            timeTextBoxProp.CtrlTextBox = new Agilent.Instrumentation.Framework.UI.UITimeTextBox.Ctextbox();
            timeTextBoxProp.CtrlTextBox.Location = new Point(0, 0);
            timeTextBoxProp.CtrlTextBox.Size = timeTextBoxProp.Size;
            timeTextBoxProp.CtrlTextBox.BackColor = p.BackColor;
            timeTextBoxProp.CtrlTextBox.ForeColor = Color.Black;
            timeTextBoxProp.CtrlTextBox.Font = m_fontTextNormal;
            timeTextBoxProp.CtrlTextBox.Border = new Agilent.Instrumentation.Framework.UI.UITimeTextBox.Cborder(Agilent.Instrumentation.Framework.UI.UITimeTextBox.EBorderStyle.None, 0, Color.Black); ;
            
            timeTextBoxProp.CtrlBehavior = new Agilent.Instrumentation.Framework.UI.UITimeTextBox.Cbehavior();
            timeTextBoxProp.CtrlBehavior.Visible = false;
            timeTextBox = new UITimeTextBox.UITimeTextBox(timeTextBoxProp);
            
            timeTextBox.UIVisible = false;
            timeTextBox.Parent = this;
            timeTextBox.BringToFront();
            timeTextBox.UITextLostFocus += new EventHandler(TextBox_UITextLostFocus);
            timeTextBox.UITextKeyPressed += new EventHandler(textbox_pressed);

            #endregion

            // Pen & Brush
            rampPen = new Pen(m_lineColor, m_rampWidth);
            // Pens and brushes are created only now, after the colors from the properties are
            // stored.
            rampDashedPen = new Pen(m_lineColor) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
            plateauBrush = new SolidBrush(m_lineColor);
            dividerPen = new Pen(m_dividerColor);
            dividerDashedPen = new Pen(m_dividerColor) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
            cycleTitleBrush = new SolidBrush(m_segmentTitleColor);

            //Brushes for GDI trasnformation
            backColorBrush.Color = this.BackColor;
            // Win32 objects for the rounded header and footer boxes. These handles are not tracked
            // by the garbage collector and are deleted explicitly in Dispose.
            hbrTitle = GDI.CreateSolidBrush(GDI.ToWin32Color(m_segmentTitleColor));
            hbrTitle_Highlighted = GDI.CreateSolidBrush(GDI.ToWin32Color(m_segmentTitleColorHighlighted));
            hbrSegment = GDI.CreateSolidBrush(GDI.ToWin32Color(this.BackColor));
            hbrSegment_Highlighted = GDI.CreateSolidBrush(GDI.ToWin32Color(Color.Gainsboro));
            hPTitle = GDI.CreatePen(GDI.PS.PS_SOLID, 1, GDI.ToWin32Color(m_segmentTitleColor));
            hPTitle_Highlighted = GDI.CreatePen(GDI.PS.PS_SOLID, 1, GDI.ToWin32Color(m_segmentTitleColorHighlighted));

            // Timer
            m_trackCursorTimer = new Timer();
            // Each tick redraws the insert cursor at the pointer and may auto-scroll;
            // StartTrackingCursor enables it.
            m_trackCursorTimer.Tick += new EventHandler(trackCursorTimer_Tick);
            m_trackCursorTimer.Interval = 100;

            m_blinkingTimer = new Timer();
            m_blinkingTimer.Tick += new EventHandler(blinkingTimer_Tick);
            // The bubble blinks at the base class's CLICK_THRESHOLD interval.
            m_blinkingTimer.Interval = CLICK_THRESHOLD;

        }
        
        /// <summary>
        /// Remote access actions are accepted and do nothing here.
        /// </summary>
        public override void  RaiseRemoteAccessAction()
        {

        }

        public override void RaiseRemoteAccessMethod(Object args)
        {
            base.RaiseRemoteAccessMethod(args);
        }

        #region Remote Access method

        /// <summary>
        /// Remote-control entry point. args must be a string; it is trimmed and lower-cased and
        /// takes one of three forms: "info?" for a strip summary, an index, a comma and an optional
        /// element number followed by "info?" for one segment or element, or
        /// "segment,element[,attribute]" to replay a click.
        /// </summary>
        public override void RaiseRemoteAccessMethod(object args, ref object rets)
        {
            // check args
            if (args == null)
                return;

            string strArgs = ((string)args).Trim().ToLower();

            // Query form: the answer is left in GetInfoString, which clears itself after one read.
            if (strArgs.EndsWith("info?"))
            {
                strArgs = strArgs.Replace("info?", "");

                if (string.IsNullOrEmpty(strArgs))
                {
                    // Summary of the strip: segment count, mode, whether it is editable, and the
                    // selected marker's segment, element and type. Each field ends with "|".
                    var sb = new StringBuilder();

                    // Count
                    sb.AppendFormat("Total segments:{0}|", ItemCount);

                    // Mode
                    sb.AppendFormat("Mode:{0}|", Mode.ToString("G"));

                    // Editable
                    sb.AppendFormat("Editable:{0}|", UIEnabled);

                    // Index / Selected
                    sb.AppendFormat("Segment:{0}|", (m_selectedMarker == null) ? "" : m_selectedMarker.Segment.ToString());

                    // Element
                    sb.AppendFormat("Element:{0}|", (m_selectedMarker == null) ? "" : m_selectedMarker.Element.ToString());

                    // Type ( Plateau or Ramp)
                    sb.AppendFormat("Type:{0}|", (m_selectedMarker != null) ? m_selectedMarker.Type.ToString("G") : "");

                    // Info 
                    base.GetInfoString = sb.ToString();
                }
                else
                {
                    // "2,info?" leaves "2,", which splits into "2" and "", so element is -1 and
                    // the whole segment is described. "2,1info?" describes only element 1. The
                    // comma is required because tokens[1] is read unconditionally.
                    string[] tokens = strArgs.Split(',');
                    int index = Int32.Parse(tokens[0]);
                    int element = (string.IsNullOrEmpty(tokens[1])) ? -1 : Int32.Parse(tokens[1]);

                    // An out-of-range index leaves GetInfoString as it was.
                    if ((index >= 0) && (index < this.ItemCount))
                    {
                        var sb = new StringBuilder();
                        var item = this.Items[index];
                        if (element < 0)
                        {
                            sb.AppendFormat("Type:{0}|", item.Type.ToString("G"));
                            sb.AppendFormat("Name:{0}|", item.SegmentName);
                            // During a run the cycle field shows progress, for example
                            // "Cycle:3/40|".
                            if (m_mode == ThermalProfileMode.RUN)
                            {
                                sb.AppendFormat("Cycle:{0}/{1}|", m_intCurrentCycleCount, item.CycleCount);
                            }
                            else
                            {
                                sb.AppendFormat("Cycle:{0}|", item.CycleCount);
                            }
                            for (int i = 0; i < item.SegmentContent.Count; i++)
                            {
                                // One entry per element, formatted by the element's own ToString.
                                sb.AppendFormat("Element{0}|" + item.SegmentContent[i].ToString() + "|", i);
                            }
                        }
                        else
                        {
                            // An element index past the end produces an empty answer.
                            if (element < item.SegmentContent.Count)
                            {
                                sb.Append(item.SegmentContent[element].ToString() + "|");
                            }
                        }
                        
                        // Info 
                        base.GetInfoString = sb.ToString();
                    }
                }
            }
            else
            {
                // Segment,Element,Attribute
                string[] tokens = strArgs.Split(',');
                // Replay form: "1,2,temperature" presses the temperature area of element 2 in
                // segment 1. Without a third token only the plain click is replayed.
                int segment = Int32.Parse(tokens[0]);
                int element = Int32.Parse(tokens[1]);
                // Scroll first, so that LeftOffset, used below to turn a content x into a client
                // x, already reflects the segment's final position.
                EnsureVisible(segment);
                bool focus = true;
                // Client point at the element's left edge on the header's top line. For segment 1
                // starting at x 280, 140 px elements, element 2 and no scroll, x is 5 + 280 + 280
                // = 565.
                Point p = new Point(-LeftOffset + MARGIN_X + GetItemXLocation(segment) + element * m_subsegmentWidth,
                    MARGIN_Y);
                MouseEventArgs mouseArgs = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);

                // The normal mouse-down handler chooses the segment and element from this point.
                // The attribute it sets is then overwritten from the third token.
                this.UIBaseMouseDown(this, mouseArgs);

                if (tokens.Length > 2)
                {
                    m_intSelectedSubSegmentIndex = element;
                    switch (tokens[2])
                    {
                        // For these attributes focus is not moved to the control afterwards. A
                        // text box opened by the replayed mouse up therefore keeps focus instead
                        // of committing at once.
                        case "duration": m_pressedAttribute = AttributeType.DURATION; focus = false; break;
                        case "temperature": m_pressedAttribute = AttributeType.TEMPERATURE; focus = false; break;
                        case "cycle": m_pressedAttribute = AttributeType.CYCLE; focus = false; break;
                        case "setting": m_pressedAttribute = AttributeType.SETTING; focus = false; break;
                        // Data collection and HRM presses select a marker only in the display
                        // modes; otherwise mouse up just raises SegmentClick.
                        case "datacollection": m_pressedAttribute = AttributeType.DATACOLLECTION; break;
                        case "hrm": m_pressedAttribute = AttributeType.HRM; break;
                        case "removesegment":
                            // Removal is replayed only for a placeholder or in EDIT mode, matching
                            // the mouse-down rules.
                            if (this.Items[segment].IsNewSegment || m_mode == ThermalProfileMode.EDIT)
                                m_pressedAttribute = AttributeType.REMOVESEGMENT;
                            break;
                        default:
                            {
                                // "newsegment3" picks the row at index 3 of m_segmentTypes, and
                                // only on a placeholder.
                                if (tokens[2].StartsWith("newsegment"))
                                {
                                    if (this.Items[segment].IsNewSegment)
                                    {
                                        m_pressedAttribute = AttributeType.NEWSEGMENT;
                                        m_intSelectedSubSegmentIndex = Int32.Parse(tokens[2].Replace("newsegment", ""));
                                    }
                                }
                                else if (tokens[2].StartsWith("addsegment"))
                                {
                                    if (m_mode == ThermalProfileMode.EDIT)
                                    {
                                        m_pressedAttribute = AttributeType.ADDSEGMENT;
                                        // "addsegment+" adds after the segment and "addsegment-"
                                        // before it; any other suffix keeps the side from the
                                        // previous add.
                                        if (tokens[2].EndsWith("+"))
                                            m_intAddNewSegmentPosition = AddSegmentType.ADD_AFTER;
                                        else if (tokens[2].EndsWith("-"))
                                            m_intAddNewSegmentPosition = AddSegmentType.ADD_BEFORE;
                                    }
                                }
                                break;
                            }

                    }
                }
                // The mouse up is posted to the UI thread's message queue, so it runs after this
                // method and the base handler return. Unless the attribute skipped it, the control
                // then takes focus.
                this.BeginInvoke(new Action(() =>
                {
                    this.UIBaseMouseUp(this, mouseArgs);

                    if (focus)
                        this.Focus();
                }));
            }

            // The base class receives every command after the local handling.
            base.RaiseRemoteAccessMethod(args, ref rets);
        }

        #endregion

        /// <summary>
        /// Control.Enabled is set on every assignment, but a repaint happens only when the base
        /// flag actually changes.
        /// </summary>
        public override bool UIEnabled
        {
            get { return base.UIEnabled; }
            set
            {
                this.Enabled = value;

                if (base.UIEnabled == value)
                    return;
                base.UIEnabled = value;
                Refresh();
            }
        }


        /// <summary>
        /// Recomputes the vertical scale whenever the size changes; any error is logged instead of
        /// thrown.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            try
            {
                this.DisplayHeight = this.Height;

                m_intCurrentHeight = Height - HEADER_HEIGHT - FOOTER_HEIGHT - 2 * MARGIN_Y - SCALE_OFFSET;
                m_dblRange = m_maxTemperature - m_minTemperature;
                // Pixels per degree. A 400 px tall control with a 50 px header and footer gives
                // 230 px over a 100 °C range, or 2.3 px/°C.
                m_dblResolution = m_intCurrentHeight / m_dblRange;

                base.OnResize(e);
            }
            catch (Exception ex)
            {
                HandleException.Process("UIThermalProfile.cs - OnResize() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Turns a click into a selection. In EDIT mode, a click on the add button that overhangs a
        /// neighbouring segment must not select that neighbour.
        /// </summary>
        protected override void SelectItem(Point point)
        {
            int absoluteX = point.X + leftOffset;

            int index = GetItemIndex(absoluteX);

            if (m_mode == ThermalProfileMode.EDIT)
            {
                // The add buttons are centered on the selected segment's edges. So the area within
                // 25 px outside either edge, inside the 50 px band above the footer, belongs to
                // the selected segment: with its left edge at 280, a click at x 265 in that band
                // is ignored here.
                if ((SelectedIndex >= 0) && (Math.Abs(index - SelectedIndex) == 1))
                {
                    int Xloc = GetItemXLocation(SelectedIndex);
                    int width = (m_items[SelectedIndex].SegmentContent.Count) * m_subsegmentWidth;
                    if ((absoluteX <= Xloc && (Xloc - absoluteX) <= 25) ||
                       (absoluteX >= Xloc + width && (absoluteX - (Xloc + width)) <= 25))
                    {
                        if ((point.Y > Height - 2 * MARGIN_Y - FOOTER_HEIGHT - 50) &&
                            (point.Y < Height - 2 * MARGIN_Y - FOOTER_HEIGHT))
                            return;
                    }
                }
            }

            int xLoc = GetItemXLocation(index);
            int itemWidth = GetItemWidth(index);
            // GetItemIndex clamps to the last item, so this check rejects clicks in the empty area
            // right of the last segment.
            if (absoluteX > xLoc + itemWidth)
                return;

            if ((index >= 0) && (index < ItemCount))
            {
                SelectedIndex = index;
            }
        }

        /// <summary>
        /// Paints the strip off-screen: either every visible segment, or only the segments affected
        /// by a scroll or selection change on top of pixels copied from BmpBackground. It then
        /// caches the result, adds the selection buttons and run status, and copies everything to
        /// the screen.
        /// </summary>
        protected override void UIBeginPaint(PaintEventArgs e)
        {

            // Bytes reported to the debug memory counter for the off-screen image, at 3 bytes per
            // pixel; added when it is created and subtracted after painting.
            long a = 0;
            try
            {
                a = 0;
                // Read-only is shown as a light gray background with darker gray dividers.
                if (m_readonly)
                {
                    this.BackColor = Color.WhiteSmoke;
                    dividerPen.Color = Color.DarkGray;
                    dividerDashedPen.Color = Color.DarkGray;
                }
                else
                {
                    this.BackColor = Color.White;
                    dividerPen.Color = Color.Gray;
                    dividerDashedPen.Color = Color.Gray;
                }

                // The image starts filled with the background color, so regions that are neither
                // copied nor drawn stay blank.
                using (UIImage offScreen = new UIImage(this.Width, this.Height, this.BackColor))
                {
                    a = offScreen.Bitmap.Height * offScreen.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, true);

                    Graphics graphics = offScreen.Graphics;
                    IntPtr offscreenHdc = offScreen.Hdc;
                    int iSave = 0;
                    if (ItemCount > 0)
                    {
                        int startIndex = -1;
                        int endIndex = -1;

                        // With no scroll and no selection, every segment from the one under the
                        // left edge to the one under the right edge is drawn fresh.
                        if (DeltaX == 0 && SelectedIndex == -1)
                        {
                            // nochange or start
                            startIndex = GetItemIndex(LeftOffset);
                            endIndex = GetItemIndex(RightOffset);
                        }
                        else
                        {
                            // After a placeholder is inserted the selection points at it, so the
                            // range covers it plus the segment it was added beside. Added before,
                            // that segment sits at SelectedIndex + 1; added after, SelectedIndex
                            // was advanced and the original sits at SelectedIndex - 1.
                            if (m_pressedAttribute == AttributeType.ADDSEGMENT)
                            {
                                startIndex = SelectedIndex + (m_intAddNewSegmentPosition == AddSegmentType.ADD_BEFORE ? 1 : -1);
                                endIndex = SelectedIndex;
                            }
                            else
                            {
                                // A new selection redraws the previously selected segment, if its
                                // index is still valid, and the new one, so the highlight moves.
                                if (SelectedIndex != PreviousIndex)
                                {
                                    startIndex = (PreviousIndex >= 0 && PreviousIndex <= ItemCount - 1) ? PreviousIndex : SelectedIndex;
                                    endIndex = SelectedIndex;
                                }
                                else
                                {
                                    // A scroll by DeltaX redraws only the segments in the
                                    // DeltaX-wide strip at the matching edge; the rest is shifted
                                    // in from the cache.
                                    if (DeltaX > 0)
                                    {
                                        startIndex = GetItemIndex(LeftOffset);
                                        endIndex = GetItemIndex(LeftOffset + DeltaX);
                                    }
                                    else if (DeltaX < 0)
                                    {
                                        startIndex = GetItemIndex(RightOffset + DeltaX);
                                        endIndex = GetItemIndex(RightOffset);
                                    }
                                    else
                                    {
                                        // Same selection and no scroll: only the selected segment
                                        // has changed.
                                        startIndex = SelectedIndex;
                                        endIndex = SelectedIndex;
                                    }
                                }
                            }

                            // The drawing loop below runs upward from startIndex.
                            if (startIndex > endIndex)
                            {
                                int temp = startIndex;
                                startIndex = endIndex;
                                endIndex = temp;
                            }

                            // draw old background
                            using (Graphics g = Graphics.FromImage(BmpBackground))
                            {
                                IntPtr bmpHdc = g.GetHdc();

                                if (DeltaX > 0)
                                {
                                    // Content right of the left edge of segment startIndex + 1 is
                                    // copied from the cache with its source shifted by DeltaX.
                                    int prevRightOffset = -LeftOffset + GetItemXLocation(startIndex + 1);
                                    GDI.BitBlt(offscreenHdc, prevRightOffset+1, MARGIN_Y, Width - prevRightOffset-1, Height - 2 * MARGIN_Y, bmpHdc, -DeltaX + prevRightOffset+1, MARGIN_Y, 0xCC0020);
                                }
                                else if (DeltaX < 0)
                                {
                                    int prevLeftOffset = -LeftOffset + GetItemXLocation(endIndex);
                                    GDI.BitBlt(offscreenHdc, 0, MARGIN_Y, prevLeftOffset, Height - 2 * MARGIN_Y, bmpHdc, -DeltaX, MARGIN_Y, 0xCC0020);
                                }
                                else
                                {
                                    // With no scroll, pixels left of the selected segment are
                                    // copied in place, and pixels right of it are copied from
                                    // wherever its old right edge was.
                                    int prevLeftOffset = -LeftOffset + GetItemXLocation(SelectedIndex);
                                    int width = GetItemWidth(SelectedIndex);
                                    int prevRightOffset = prevLeftOffset + width;
                                    int newRightPosition = prevLeftOffset + width;

                                    // If the segment just gained a column, its old right edge lay
                                    // one element further left. With the left edge at 280 and a
                                    // new width of 420, the copy lands at 701 but reads from 561.
                                    if (Items[SelectedIndex].PlateauAdded || (Items[SelectedIndex].IsNewSegment && EnableSelectItem))
                                    {
                                        newRightPosition -= m_subsegmentWidth;
                                    }
                                    else if (Items[SelectedIndex].PlateauRemoved)
                                    {
                                        newRightPosition += m_subsegmentWidth;
                                        endIndex = GetItemIndex(RightOffset);
                                    }

                                    GDI.BitBlt(offscreenHdc, 0, MARGIN_Y, prevLeftOffset + 1, Height - 2 * MARGIN_Y, bmpHdc, 0, MARGIN_Y, 0xCC0020);
                                    GDI.BitBlt(offscreenHdc, prevRightOffset+1, MARGIN_Y, Width - prevRightOffset -1, Height - 2 * MARGIN_Y, bmpHdc, newRightPosition+1, MARGIN_Y, 0xCC0020);
                                }

                                g.ReleaseHdc(bmpHdc);
                            }
                        }

                        // Client x of the first segment to draw.
                        int itemXLoc = -LeftOffset + GetItemXLocation(startIndex);
                        for (int i = startIndex; i <= endIndex; ++i)
                        {
                            var segment = Items[i];
                            int width = GetItemWidth(i);
                            // When the selection moved, segments strictly between the old and new
                            // selection are only skipped over; their pixels come from the cache
                            // copy.
                            if ((SelectedIndex != PreviousIndex) && ((i != startIndex) && (i != endIndex)))
                            {
                                itemXLoc += width;
                            }
                            else
                            {
                                // Saving and restoring the device context puts back the brush and
                                // pen it held before, so the selected handles are not left in it.
                                iSave = GDI.SaveDC(offscreenHdc);
                                if ((m_mode == ThermalProfileMode.EDIT) && (i == SelectedIndex))
                                {
                                    GDI.SelectObject(offscreenHdc, hbrTitle_Highlighted);
                                    GDI.SelectObject(offscreenHdc, hPTitle_Highlighted);
                                }
                                else
                                {
                                    GDI.SelectObject(offscreenHdc, hbrTitle);
                                    GDI.SelectObject(offscreenHdc, hPTitle);
                                }

                                // Rounded header box, inset 5 px on each side with 16 px corners;
                                // real segments also get a matching footer box.
                                GDI.RoundRect(offscreenHdc, itemXLoc + 5, MARGIN_Y, itemXLoc + width - 5,
                                    MARGIN_Y + HEADER_HEIGHT, 16, 16);
                                if (!segment.IsNewSegment)
                                {
                                    GDI.RoundRect(offscreenHdc, itemXLoc + 5, Height - MARGIN_Y - FOOTER_HEIGHT,
                                        itemXLoc + width - 5, Height - MARGIN_Y, 16, 16);
                                }
                                GDI.RestoreDC(offscreenHdc, iSave);

                                // Placeholder: one rounded box with its label for each entry of
                                // m_segmentTypes. Each row is (m_intCurrentHeight + SCALE_OFFSET)
                                // / 6 high, the same height mouse down divides by; with a 230 px
                                // plot that is 280 / 6 = 46.
                                if (segment.IsNewSegment)
                                {
                                    iSave = GDI.SaveDC(offscreenHdc);
                                    int yLoc = (m_intCurrentHeight + SCALE_OFFSET)/m_segmentTypes.Length;
                                    GDI.SelectObject(offscreenHdc, hbrSegment);
                                    GDI.SelectObject(offscreenHdc, hPTitle);
                                    for (int j = 0; j < m_segmentTypes.Length; j++)
                                    {
                                        GDI.RoundRect(offscreenHdc, itemXLoc + 10, MARGIN_Y + HEADER_HEIGHT + j * yLoc + MARGIN_Y / 2,
                                            itemXLoc + width - 10, yLoc + HEADER_HEIGHT + j * yLoc + MARGIN_Y / 2, 16, 16);
                                    }
                                    GDI.RestoreDC(offscreenHdc, iSave);
                                    for (int j = 0; j < m_segmentTypes.Length; j++)
                                    {
                                        graphics.DrawString(m_segmentTypes[j], m_fontTextNormal, blackBrush, new RectangleF(
                                            itemXLoc + 5, MARGIN_Y + HEADER_HEIGHT + j * yLoc, width, yLoc), strAlignCenter);
                                    }
                                }
                                else
                                {
                                    // The plateau being dragged is drawn red.
                                    plateauBrush.Color = (i == SelectedIndex && m_pressedAttribute == AttributeType.PLATEAUMOVE) ?
                                        Color.Red : m_lineColor;

                                    double scaledStartTemp = 0, scaledEndTemp = 0;

                                    for (int j = 0; j < segment.SegmentContent.Count; ++j)
                                    {
                                        GetScaledStartEndTemperature(i, j, out scaledStartTemp, out scaledEndTemp);
                                        // Without scrolling, the last element may have been edited
                                        // or the segment may have gained or lost a column. Then
                                        // the ramp into the next real segment starts at a new
                                        // level, so the area from this element's left edge to the
                                        // middle of the next segment's first element is erased and
                                        // that ramp is redrawn before this element is drawn over
                                        // it.
                                        if ((DeltaX == 0) && ((i != ItemCount - 1) && (!Items[i + 1].IsNewSegment)) &&
                                            (j == segment.SegmentContent.Count - 1) &&
                                            ((j == m_intSelectedSubSegmentIndex) || (m_textboxArgs != null && j == m_textboxArgs.SelectedSubSegmentIndex)
                                            || (Items[i].PlateauAdded) || (Items[i].PlateauRemoved)))
                                        {
                                            // The erase box uses FOOTER_HEIGHT for the top band
                                            // too. Header and footer heights are equal, so it
                                            // spans exactly the plot area between them.
                                            graphics.FillRectangle(backColorBrush, itemXLoc + j * m_subsegmentWidth + (int)dividerDashedPen.Width, MARGIN_Y + FOOTER_HEIGHT,
                                                m_subsegmentWidth * 3 / 2 - (int)dividerDashedPen.Width, Height - 2 * (MARGIN_Y + FOOTER_HEIGHT));
                                            double y1 = scaledEndTemp;
                                            // Height of the next segment's first plateau above the
                                            // baseline.
                                            double y2 = m_dblResolution * (Items[i + 1].SegmentContent.First().m_dblTemperature - m_minTemperature);
                                            graphics.DrawLine(rampPen, itemXLoc + (j+1) * m_subsegmentWidth + 1, Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)y1,
                                                itemXLoc + j * m_subsegmentWidth + m_subsegmentWidth*3/2, Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)y2);

                                            // If the next segment's first element collects data on
                                            // its ramp, its acquire icon was erased too and is
                                            // drawn again.
                                            if (Items[i+1].SegmentContent.First().AquiredData == UIThermalProfileSegment.DataAquireType.RAMP)
                                            {
                                                // The icon sits a quarter element into the ramp
                                                // minus 15 px, then shifts by up to 15 px with the
                                                // ramp's rise relative to the whole achievable
                                                // range. A rise of half that range moves it 7 px.
                                                int X_ImgAquire = itemXLoc + (j+1) * m_subsegmentWidth + m_subsegmentWidth/4 - 15 +
                                                    (int)(15*(y2-y1)/(m_dblResolution * (m_maxAchievableTemperature - m_minAchievableTemperature)));
                                                int Y_ImgAquire = Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)((y2+y1)/2);
                                                Rectangle rctImgAquire = new Rectangle(X_ImgAquire, Y_ImgAquire, 
                                                        ImgAquire.Bitmap.Width, ImgAquire.Bitmap.Height);
                                                offScreen.DrawImage(ImgAquire, rctImgAquire);
                                            }
                                        }

                                        // The ramp runs from the element's left edge at the start
                                        // level to its midpoint at the end level. The plateau bar
                                        // covers the right half, 2 px above the line and
                                        // m_plateauWidth thick.
                                        graphics.DrawLine(rampPen, itemXLoc + j * m_subsegmentWidth + 1, Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledStartTemp,
                                            itemXLoc + j * m_subsegmentWidth + m_subsegmentWidth / 2, Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledEndTemp);
                                        graphics.FillRectangle(plateauBrush, itemXLoc + j * m_subsegmentWidth + m_subsegmentWidth / 2, Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledEndTemp - 2, m_subsegmentWidth / 2, m_plateauWidth);

                                        // Dashed dividers separate elements inside a segment; the
                                        // segment's own edges get solid dividers later.
                                        if (j < segment.SegmentContent.Count - 1)
                                        {
                                            graphics.DrawLine(dividerDashedPen, itemXLoc + (j + 1) * m_subsegmentWidth, MARGIN_Y + HEADER_HEIGHT,
                                                itemXLoc + (j + 1) * m_subsegmentWidth, Height - MARGIN_Y - FOOTER_HEIGHT - 1);
                                        }

                                        var duration = TimeSpan.FromSeconds(segment.SegmentContent[j].m_dlbTime);
                                        // Durations under an hour drop the leading "00:", so 90 s
                                        // shows as "01:30"; 5400 s keeps the full "01:30:00".
                                        string durationString = (duration.Hours > 0) ? duration.ToString() : duration.ToString().Remove(0,3);
                                        // The rectangle named timeRect sits just below the plateau
                                        // line and receives the temperature text; tempRect sits
                                        // above it and receives the duration. Mouse down uses the
                                        // same layout, treating the band below the line as
                                        // temperature and the band above as duration.
                                        RectangleF timeRect = new RectangleF(itemXLoc + j * m_subsegmentWidth + m_subsegmentWidth / 2,
                                        Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledEndTemp, m_subsegmentWidth / 2 - 2, 20);
                                        RectangleF tempRect = new RectangleF(itemXLoc + j * m_subsegmentWidth + m_subsegmentWidth / 2,
                                        Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledEndTemp - 20, m_subsegmentWidth / 2 - 2, 20);

                                        if ((m_mode == ThermalProfileMode.EDIT) || (m_mode == ThermalProfileMode.RUN))
                                        {
                                            // In EDIT and RUN the two labels move 5 px further
                                            // from the line.
                                            timeRect.Y += 5;
                                            tempRect.Y -= 5;
                                        }

                                        titleTextBrush.Color = (this.Enabled) ? Color.Black : Color.DarkGray;
                                        float X_Loc = itemXLoc + j * m_subsegmentWidth + m_subsegmentWidth / 2;
                                        tempRect.X = X_Loc;
                                        timeRect.X = X_Loc;
                                        graphics.DrawString(string.Format("{0:0.0}", segment.SegmentContent[j].m_dblTemperature) + "°C",
                                            m_fontTextNormal, titleTextBrush, timeRect, strAlignNear);
                                        graphics.DrawString(durationString, m_fontTextNormal, titleTextBrush, tempRect, strAlignNear);
                                        // Melt ramps that collect data also show the melt
                                        // resolution and soak time beneath the ramp's acquire
                                        // icon.
                                        if (segment.SegmentContent[j].AquiredData == UIThermalProfileSegment.DataAquireType.RAMP)
                                        {
                                            string strMeltSetting = segment.MeltResolution.ToString("0.0") + "°C";
                                            string strRampTimeSoakTime = segment.MeltSoakTime.ToString() + "s";
                                            int X_RectangleF = itemXLoc + j * m_subsegmentWidth + m_subsegmentWidth / 4 - 15 +
                                                (int)(15 * (scaledEndTemp - scaledStartTemp) / (m_dblResolution * (m_maxAchievableTemperature - m_minAchievableTemperature)));
                                            int Y_RectangleF = Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)((scaledEndTemp + scaledStartTemp)/2);
                                            RectangleF rfSettingRectangleF = (Screen.PrimaryScreen.Bounds.Width == 1280) ? 
                                                new RectangleF(X_RectangleF, Y_RectangleF + ImgAquire.Bitmap.Height, 80, 20) :
                                                new RectangleF(X_RectangleF, Y_RectangleF + 30, 30, 15);
                                            RectangleF rfSoakTimeRectangleF = (Screen.PrimaryScreen.Bounds.Width == 1280) ?
                                                new RectangleF(X_RectangleF, Y_RectangleF + ImgAquire.Bitmap.Height + 20, 80, 20) :
                                                new RectangleF(X_RectangleF, Y_RectangleF + 45, 30, 15);
                                            if (!rfSettingRectangleF.IsEmpty)
                                            {
                                                graphics.DrawString(strMeltSetting, m_fontTextNormal, MeltSettingsTextBrush, rfSettingRectangleF, strAlignNear);
                                            }
                                            if (!rfSoakTimeRectangleF.IsEmpty)
                                            {
                                                graphics.DrawString(strRampTimeSoakTime, m_fontTextNormal, MeltSettingsTextBrush, rfSoakTimeRectangleF, strAlignNear);
                                            }
                                        }

                                        // Acquire icons are drawn for elements that collect data,
                                        // either while scrolling or, with no scroll, when nothing
                                        // is selected, when this is the selected segment, or when
                                        // the element index matches the open edit.
                                        if ((segment.SegmentContent[j].AquiredData != UIThermalProfileSegment.DataAquireType.NONE) &&
                                            ((DeltaX == 0 && (SelectedIndex == -1 || i == SelectedIndex || (m_textboxArgs != null && j == m_textboxArgs.SelectedSubSegmentIndex)))
                                            || (DeltaX != 0)))
                                        {
                                            int X1 = itemXLoc + j * m_subsegmentWidth + m_subsegmentWidth / 2 + (m_subsegmentWidth / 2 - 30) / 2;
                                            int Y1 = Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledEndTemp + 25;
                                            int X2 = itemXLoc + j * m_subsegmentWidth + m_subsegmentWidth / 4 - 15 +
                                                (int)(15 * (scaledEndTemp - scaledStartTemp) / (m_dblResolution * (m_maxAchievableTemperature - m_minAchievableTemperature)));
                                            int Y2 = Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)((scaledEndTemp + scaledStartTemp) / 2);
                                            Rectangle rctImgAquire = new Rectangle(X1, Y1, ImgAquire.Bitmap.Width, ImgAquire.Bitmap.Height);
                                            Rectangle rctImgAquireRamp = new Rectangle(X2, Y2, ImgAquire.Bitmap.Width, ImgAquire.Bitmap.Height);

                                            // While scrolling, the shifted rectangle is only a
                                            // test. The icon is drawn at its normal place if the
                                            // shifted copy would not fit in the client area, if
                                            // only one segment is being redrawn, or if this is the
                                            // segment at the scrolling edge. Otherwise it is
                                            // emptied and not drawn.
                                            if (DeltaX != 0)
                                            {
                                                rctImgAquire.Offset(-DeltaX, 0);
                                                rctImgAquireRamp.Offset(-DeltaX, 0);
                                                if (!ClientRectangle.Contains(rctImgAquire) || (startIndex == endIndex))
                                                {
                                                    rctImgAquire.Offset(DeltaX, 0);
                                                }
                                                else
                                                {
                                                    if (((DeltaX > 0) && (i == startIndex)) || ((DeltaX < 0) && (i == endIndex)))
                                                    {
                                                        rctImgAquire.Offset(DeltaX, 0);
                                                    }
                                                    else
                                                    {
                                                        rctImgAquire = Rectangle.Empty;
                                                    }
                                                }
                                                if (!ClientRectangle.Contains(rctImgAquireRamp) || (startIndex == endIndex))
                                                {
                                                    rctImgAquireRamp.Offset(DeltaX, 0);
                                                }
                                                else
                                                {
                                                    if (((DeltaX > 0) && (i == startIndex)) || ((DeltaX < 0) && (i == endIndex)))
                                                    {
                                                        rctImgAquireRamp.Offset(DeltaX, 0);
                                                    }
                                                    else
                                                    {
                                                        rctImgAquireRamp = Rectangle.Empty;
                                                    }
                                                }
                                            }

                                            // PLATEAU shows the icon above the plateau, RAMP shows
                                            // it on the ramp, and ALL shows both.
                                            switch (segment.SegmentContent[j].AquiredData)
                                            {
                                                case UIThermalProfileSegment.DataAquireType.PLATEAU:
                                                    if (!rctImgAquire.IsEmpty) offScreen.DrawImage(ImgAquire, rctImgAquire);
                                                    break;
                                                case UIThermalProfileSegment.DataAquireType.RAMP:
                                                    if (!rctImgAquireRamp.IsEmpty) offScreen.DrawImage(ImgAquire, rctImgAquireRamp);
                                                    break;
                                                case UIThermalProfileSegment.DataAquireType.ALL:
                                                    if (!rctImgAquireRamp.IsEmpty) offScreen.DrawImage(ImgAquire, rctImgAquireRamp);
                                                    if (!rctImgAquire.IsEmpty) offScreen.DrawImage(ImgAquire, rctImgAquire);
                                                    break;
                                            }
                                        
                                            // If a marker is selected on this element, the
                                            // highlighted icon is drawn over the one at the
                                            // marker's position.
                                            if (segment.SegmentContent[j].Marker != null)
                                            {
                                                UIThermalProfileSegment.DataAquireType type = segment.SegmentContent[j].Marker.Type;
                                                if (type == UIThermalProfileSegment.DataAquireType.PLATEAU)
                                                {
                                                    if (!rctImgAquire.IsEmpty) offScreen.DrawImage(ImgAquireSelected, rctImgAquire);
                                                }
                                                else
                                                {
                                                    if (!rctImgAquireRamp.IsEmpty) offScreen.DrawImage(ImgAquireSelected, rctImgAquireRamp);
                                                }
                                            }
                                        }
                                    }

                                    titleTextBrush.Color = (this.Enabled) ? m_titleTextColor : Color.DarkGray;
                                    string cycleTitle = string.Empty;
                                    // During a run, finished segments show "Cycle n/n", the
                                    // current one the reported cycle and later ones "Cycle 0/n".
                                    // With the run at segment 2, segment 1 of 40 cycles shows
                                    // "Cycle 40/40".
                                    if ((m_mode == ThermalProfileMode.RUN) || (m_mode == ThermalProfileMode.DISPLAYRUN))
                                    {
                                        if (i < m_intRunSegmentIndex)
                                        {
                                            cycleTitle = string.Format("Cycle {0}/{0}", segment.CycleCount);
                                        }
                                        else if (i == m_intRunSegmentIndex)
                                        {
                                            cycleTitle = string.Format("Cycle {0}/{1}", m_intCurrentCycleCount, segment.CycleCount);
                                        }
                                        else
                                        {
                                            cycleTitle = string.Format("Cycle 0/{0}", segment.CycleCount);
                                        }
                                    }
                                    else
                                    {
                                        // Outside a run the footer reads "1 Cycle" or, for
                                        // example, "3 Cycles".
                                        cycleTitle = segment.CycleCount.ToString() + " Cycle" + ((segment.CycleCount > 1) ? "s" : "");
                                    }
                                    graphics.DrawString(cycleTitle, m_fontTextNormal, titleTextBrush, new RectangleF(
                                        itemXLoc + 10, Height - MARGIN_Y - FOOTER_HEIGHT, width - 20, FOOTER_HEIGHT), strAlignCenter);
                                }

                                titleTextBrush.Color = (this.Enabled) ? m_titleTextColor : Color.DarkGray;
                                // The name area is inset 20 px on each side, leaving room for the
                                // remove button at the right end.
                                graphics.DrawString(((segment.IsNewSegment) ? "New" : segment.SegmentName), m_fontTextNormal, titleTextBrush, new RectangleF(
                                    itemXLoc + 20, MARGIN_Y, width - 40, HEADER_HEIGHT), strAlignCenter);
                                if (m_drawDivider)
                                {
                                    // Left dividers are drawn only at the ends of the redraw
                                    // range; elsewhere the previous segment's right divider
                                    // already marks the boundary.
                                    if (i == startIndex || i == endIndex)
                                    {
                                        graphics.DrawLine(dividerPen, itemXLoc, MARGIN_Y, itemXLoc, ClientSize.Height - MARGIN_Y);
                                    }
                                    graphics.DrawLine(dividerPen, itemXLoc + width, MARGIN_Y, itemXLoc + width, ClientSize.Height - MARGIN_Y);
                                }
                                // The added-column and removed-column flags are consumed by this
                                // paint.
                                Items[i].PlateauAdded = false;
                                Items[i].PlateauRemoved = false;
                                itemXLoc += width;
                            }
                        }
                        // Cached before the buttons and the bubble are drawn, so a later partial
                        // repaint never copies stale buttons or bubble positions.
                        BmpBackground = new Bitmap(offScreen.Bitmap);

                        //draw buttons on offscreen
                        if (m_mode == ThermalProfileMode.EDIT && SelectedIndex != -1)
                        {
                            var segment = Items[SelectedIndex];
                            int prevLeftOffset = -LeftOffset + GetItemXLocation(SelectedIndex);
                            int width = GetItemWidth(SelectedIndex);

                            if (!segment.IsNewSegment)
                            {
                                // Add buttons are centered on the segment's left edge and, after
                                // the offset by its width, on its right edge, just above the
                                // footer.
                                Rectangle rctAddNew = new Rectangle(prevLeftOffset - ImgAddNew.Bitmap.Width / 2,
                                    Height - 2 * MARGIN_Y - FOOTER_HEIGHT - ImgAddNew.Bitmap.Width,
                                    ImgAddNew.Bitmap.Width, ImgAddNew.Bitmap.Height);
                                offScreen.DrawImage(ImgAddNew, rctAddNew);

                                rctAddNew.Offset(width, 0);
                                offScreen.DrawImage(ImgAddNew, rctAddNew);

                                for (int i = 0; i < segment.SegmentContent.Count; i++)
                                {
                                    double scaledStartTemp = 0, scaledEndTemp = 0;
                                    GetScaledStartEndTemperature(SelectedIndex, i, out scaledStartTemp, out scaledEndTemp);

                                    int yValue = Convert.ToInt32(m_dblResolution * (segment.SegmentContent[i].m_dblTemperature - m_minTemperature));

                                    // Settings icon centered in the element's right half, one and
                                    // a half icon heights above the plateau.
                                    int X = prevLeftOffset + i * m_subsegmentWidth + m_subsegmentWidth / 2 + (m_subsegmentWidth / 2 - ImgSetting.Bitmap.Width) / 2;
                                    int Y = Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - yValue - ImgSetting.Bitmap.Height - ImgSetting.Bitmap.Height / 2;
                                    Rectangle rctImgSetting = new Rectangle(X, Y, ImgSetting.Bitmap.Width, ImgSetting.Bitmap.Height);
                                    offScreen.DrawImage(ImgSetting, rctImgSetting);

                                    // A 30 by 50 px handle straddles the line at the right end of
                                    // the plateau; mouse down's plateau-move zone covers the same
                                    // last 30 px.
                                    X = prevLeftOffset + (i + 1) * m_subsegmentWidth - 30;
                                    Y = Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - yValue - 24;
                                    Rectangle rctImgPlateauLevel = new Rectangle(X, Y, 30, 50);
                                    offScreen.DrawImage(ImgPlateauLevel, rctImgPlateauLevel);
                                }
                            }
                            // 20 px square remove button, 10 px from the header's right end and
                            // vertically centered; mouse down accepts a 30 px wide area around it.
                            Rectangle rctRemove = new Rectangle(prevLeftOffset + width - 10 - 20,
                                MARGIN_Y + (HEADER_HEIGHT - 20) / 2,
                                20, 20);

                            offScreen.DrawImage(ImgRemoveButton, rctRemove);
                        }
                    }

                    // A 5 px tall scrollbar indicator, 10 px above the bottom edge.
                    if (CanShowHScrollbar)
                    {
                        graphics.FillRectangle(blackBrush, new Rectangle(CalculateHScrollBarXLocation(),
                        Height - 10, CalculateHScrollBarLength(), 5));
                    }

                    if (m_drawBorder)
                    {
                        graphics.DrawRectangle(blackPen, 0, 0, Width - 1, Height - 1);
                    }

                    // BackgroundImage gets its own copy, with buttons but without the bubble.
                    // SetRunInfo draws the run status onto copies of it, and Refresh disposes it.
                    Image oldBackground = base.BackgroundImage;
                    base.BackgroundImage = new Bitmap(offScreen.Bitmap);
                    if (oldBackground != null) oldBackground.Dispose();

                    // Drawn onto the off-screen image only after both caches are taken, so the
                    // bubble never stays in them; DrawThermalStatus itself writes the footer
                    // counter into both.
                    DrawThermalStatus(graphics);

                    this.DrawImage(offScreen.Bitmap, e.Graphics, Point.Empty);
                    
                    // Recorded after painting, so the next paint compares the selection against
                    // what was last drawn.
                    if (SelectedIndex != PreviousIndex)
                        m_previousIndex = SelectedIndex;
                }
                Core.DebugMode.Instance.SetGraphicMemory(a, false);
            }
            catch (OutOfMemoryException outMemEx)
            {
                HandleException.Process("UIThermalProfile.cs - UIBeginPaint() - (" + this.Name + "): " +
                    outMemEx.Message + ", StackTrace: " + outMemEx.StackTrace);
            }
            catch (Exception ex)
            {
                HandleException.Process("UIThermalProfile.cs - UIBeginPaint() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Draws an image straight onto the screen at a content-coordinate rectangle, without a
        /// repaint. The screen pixels under it are copied into a temporary image, the image is
        /// drawn over them so its transparent parts keep the background, and the result is copied
        /// back.
        /// </summary>
        private void DrawUIImage(UIImage image, Rectangle rect)
        {
            // rect is in content coordinates; subtracting the scroll offset gives the client
            // position.
            rect.Offset(-LeftOffset, 0);
            using (UIImage offScreen = new UIImage((int)image.ImageInfo.Width, (int)image.ImageInfo.Height))
            {
                using (Graphics g = CreateGraphics())
                {
                    IntPtr offscreenHdc = offScreen.Hdc;
                    IntPtr graphicsHdc = g.GetHdc();
                    GDI.BitBlt(offscreenHdc, 0, 0, (int)offScreen.ImageInfo.Width, (int)offScreen.ImageInfo.Height, graphicsHdc, rect.X, rect.Y, 0xCC0020);

                    offScreen.DrawImage(image);
                    GDI.BitBlt(graphicsHdc, rect.X, rect.Y, Width, Height, offscreenHdc, 0, 0, 0xCC0020);

                    g.ReleaseHdc(graphicsHdc);
                }
            }
        }

        /// <summary>
        /// Run overlay: the live cycle counter in the running segment's footer, a dashed lead-in
        /// ramp when a cycle restarts, and the bubble. The counter is also written into
        /// BackgroundImage and BmpBackground, so later partial repaints keep it.
        /// </summary>
        private void DrawThermalStatus(Graphics graphics)
        {
            if (m_displayThermalBubble && m_intSubSegmentIndex >= 0)
            {
                var segment = Items[m_intRunSegmentIndex];
                int prevLeftOffset = GetItemXLocation(m_intRunSegmentIndex);
                int absoluteLeftOffset = -LeftOffset + prevLeftOffset;
                int width = GetItemWidth(m_intRunSegmentIndex);

                // At the start of the first element in ramp mode, the dashed line shows the ramp
                // from the previous level. That level is the segment's own last temperature when a
                // later cycle of a repeating segment begins, or the temperature recorded at the
                // first SetRunInfo for the first cycle of the first segment. Other cases draw no
                // line.
                if ((m_intSubSegmentIndex == 0) && (m_intTemperatureRunMode == 1) && bDrawBubble)
                {
                    int? prevTemp = null;
                    if (segment.CycleCount > 1 && m_intCurrentCycleCount > 1)
                        prevTemp = Convert.ToInt32(m_dblResolution * (segment.SegmentContent.Last().m_dblTemperature - m_minTemperature));
                    else if (m_intRunSegmentIndex == 0 && m_intCurrentCycleCount == 1 && !double.IsNaN(m_startingTemp))
                        prevTemp = Convert.ToInt32(m_dblResolution * (m_startingTemp - m_minTemperature));

                    if(prevTemp.HasValue)
                    {
                        int newTemp = Convert.ToInt32(m_dblResolution * (segment.SegmentContent[0].m_dblTemperature - m_minTemperature));

                        graphics.DrawLine(rampDashedPen, absoluteLeftOffset + 1,
                        Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - prevTemp.Value,
                        absoluteLeftOffset + m_subsegmentWidth / 2,
                        Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - newTemp);
                    }
                }

                // Overwrites the footer text painted by UIBeginPaint with the live count.
                string cycleTitle = string.Format("Cycle {0}/{1}", m_intCurrentCycleCount, segment.CycleCount);

                Rectangle rect = new Rectangle(
                    absoluteLeftOffset + 10, Height - MARGIN_Y - FOOTER_HEIGHT, width - 20, FOOTER_HEIGHT);

                graphics.FillRectangle(cycleTitleBrush, rect);
                graphics.DrawString(cycleTitle, m_fontTextNormal, titleTextBrush, rect, strAlignCenter);

                if (BackgroundImage != null)
                {
                    using (Graphics g = Graphics.FromImage(BackgroundImage))
                    {
                        g.FillRectangle(cycleTitleBrush, rect);
                        g.DrawString(cycleTitle, m_fontTextNormal, titleTextBrush, rect, strAlignCenter);
                    }
                }

                using (Graphics g = Graphics.FromImage(BmpBackground))
                {
                    g.FillRectangle(cycleTitleBrush, rect);
                    g.DrawString(cycleTitle, m_fontTextNormal, titleTextBrush, rect, strAlignCenter);
                }

                // Bubble X is relative to the current element's left edge. The bubble is 30 px
                // across on a screen 1280 px wide and 18 px otherwise, and it is hidden during the
                // off phase of blinking.
                if (m_thermalBubbleOn && bDrawBubble)
                {
                    int bubbleX = absoluteLeftOffset + m_intSubSegmentIndex * m_subsegmentWidth
                        + m_bubblePosition.X;
                    int bubbleY = m_bubblePosition.Y;

                    Rectangle rectBubble = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new Rectangle(bubbleX - 15, bubbleY - 15, 30, 30) :
                        new Rectangle(bubbleX - 9, bubbleY - 9, 18, 18);

                    graphics.FillEllipse(bubbleBrush, rectBubble);

                    graphics.DrawEllipse(blackPen, rectBubble);
                }
            }
        }

        /// <summary>
        /// Records which segment, element and area was pressed. Actions wait for mouse up, so a
        /// press that turns into a move can still be cancelled.
        /// </summary>
        protected override void UIBaseMouseDown(object sender, MouseEventArgs e)
        {
            base.UIBaseMouseDown(sender, e);

            // Content coordinate: client x plus the scroll offset.
            int absoluteX = e.X + leftOffset;
            
            m_intSelectedSegmentIndex = GetItemIndex(absoluteX);

            if (m_mode == ThermalProfileMode.EDIT)
            {
                // In EDIT mode, a press on an add button that overhangs a neighbour counts as a
                // press on the selected segment. Any other press outside the selected segment
                // stops here, so the first press on a segment only selects it.
                if (EnableSelectItem && SelectedIndex >= 0 && Math.Abs(m_intSelectedSegmentIndex - SelectedIndex) == 1)
                {
                    int Xloc = GetItemXLocation(SelectedIndex);
                    int width = (m_items[SelectedIndex].SegmentContent.Count) * m_subsegmentWidth;
                    if ((absoluteX <= Xloc && (Xloc - absoluteX) <= 25) ||
                       (absoluteX >= Xloc + width && (absoluteX - (Xloc + width)) <= 25))
                    {
                        if ((e.Y > Height - 2 * MARGIN_Y - FOOTER_HEIGHT - 50) &&
                            (e.Y < Height - 2 * MARGIN_Y - FOOTER_HEIGHT))
                        {
                            m_intSelectedSegmentIndex = SelectedIndex;
                        }
                    }
                }
                if (m_intSelectedSegmentIndex != SelectedIndex)
                    return;
            }

            int index = m_intSelectedSegmentIndex;

            if (index < 0)
                return;

            var item = this.Items[index];
            int xLoc = GetItemXLocation(index);
            int itemWidth = GetItemWidth(index);

            // Placeholder: the right end of its header holds the remove button, and the rest is
            // the type list.
            if (item.IsNewSegment)
            {
                if ((absoluteX > xLoc + itemWidth - 30 - 10) && (e.Y > MARGIN_Y + (HEADER_HEIGHT - 30) / 2) &&
                    (absoluteX < xLoc + itemWidth - 10) && (e.Y < MARGIN_Y + (HEADER_HEIGHT - 30) / 2 + 30))
                {
                    m_pressedAttribute = AttributeType.REMOVESEGMENT;
                }
                else if ((absoluteX > xLoc) && (absoluteX < xLoc + itemWidth) && (e.Y > MARGIN_Y + HEADER_HEIGHT) &&
                    (e.Y < Height - MARGIN_Y - FOOTER_HEIGHT))
                {
                    // Rows here match the painted rows, since both heights equal the band between
                    // header and footer divided by the row count. With Height 400, 10 px margins
                    // and a 50 px header and footer, a press at y 200 gives (200 - 60) / 46 = 3.
                    m_pressedAttribute = AttributeType.NEWSEGMENT;
                    int yStep = (Height - 2 * MARGIN_Y - HEADER_HEIGHT - FOOTER_HEIGHT) / m_segmentTypes.Length;
                    m_intSelectedSubSegmentIndex = (e.Y - MARGIN_Y - HEADER_HEIGHT) / yStep;
                }
            }
            else if (EnableSelectItem)
            {
                if ((absoluteX > xLoc + itemWidth - 30 - 10) && (e.Y > MARGIN_Y + (HEADER_HEIGHT - 30) / 2) &&
                    (absoluteX < xLoc + itemWidth - 10) && (e.Y < MARGIN_Y + (HEADER_HEIGHT - 30) / 2 + 30))
                {
                    // A real segment can be removed only in EDIT mode.
                    if (m_mode == ThermalProfileMode.EDIT) m_pressedAttribute = AttributeType.REMOVESEGMENT;
                }
                else if (e.Y > Height - 2 * MARGIN_Y - FOOTER_HEIGHT - 50 && (e.Y < Height - 2 * MARGIN_Y - FOOTER_HEIGHT) &&
                    ((absoluteX > xLoc - 25 && absoluteX < xLoc + 25) || (absoluteX > xLoc + itemWidth - 25 && absoluteX < xLoc + itemWidth + 25)))
                {
                    // The add zone is the 50 px band above the footer, within 25 px of either
                    // edge. The left edge means insert before and the right edge insert after, and
                    // the pressed image is drawn at once as feedback.
                    if (m_mode == ThermalProfileMode.EDIT)
                    {
                        m_pressedAttribute = AttributeType.ADDSEGMENT;
                        if (absoluteX > xLoc - 25 && absoluteX < xLoc + 25)
                        {
                            m_drawRect = new Rectangle(xLoc - ImgAddNewPressed.Bitmap.Width / 2,
                                Height - 2 * MARGIN_Y - FOOTER_HEIGHT - ImgAddNewPressed.Bitmap.Height,
                                ImgAddNewPressed.Bitmap.Width, ImgAddNewPressed.Bitmap.Height);
                            m_intAddNewSegmentPosition = AddSegmentType.ADD_BEFORE;
                        }
                        else
                        {
                            m_drawRect = new Rectangle(xLoc - ImgAddNewPressed.Bitmap.Width / 2 + itemWidth,
                                Height - 2 * MARGIN_Y - FOOTER_HEIGHT - ImgAddNewPressed.Bitmap.Height,
                                ImgAddNewPressed.Bitmap.Width, ImgAddNewPressed.Bitmap.Height);
                            m_intAddNewSegmentPosition = AddSegmentType.ADD_AFTER;
                        }
                        DrawUIImage(ImgAddNewPressed, m_drawRect);
                    }
                }
                else if (absoluteX < xLoc + itemWidth)
                {
                    // Element under the press: with the segment starting at 280 and 140 px
                    // elements, x 600 gives (600 - 280) / 140 = 2.
                    int subSegmentIndex = (absoluteX - xLoc) / m_subsegmentWidth;
                    int segmentXLoc = xLoc + subSegmentIndex * m_subsegmentWidth;

                    m_intSelectedSubSegmentIndex = subSegmentIndex;

                    double scaledStartTemp = 0, scaledEndTemp = 0;

                    GetScaledStartEndTemperature(index, subSegmentIndex, out scaledStartTemp, out scaledEndTemp);

                    // Client y of this element's plateau line, and of the ramp midpoint used for
                    // the ramp icon.
                    int yValue = Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledEndTemp;
                    int yValueAquire = Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)((scaledEndTemp+scaledStartTemp)/2);

                    // Zones relative to the plateau line are tested in this order, and the first
                    // match wins. They are the plateau handle (last 30 px, ±30 px), temperature
                    // (right half from 10 px before it, up to 30 px below), duration (up to 30 px
                    // above), the footer cycle box, settings (35–65 px above), plateau data
                    // collection (35–65 px below) and the ramp icon (5–25 px below the ramp
                    // midpoint).
                    if ((absoluteX > segmentXLoc + m_subsegmentWidth - 30) && (absoluteX < xLoc + (subSegmentIndex + 1) * m_subsegmentWidth) && 
                        (e.Y > yValue - 30) && (e.Y < yValue + 30))
                    {
                        if (m_mode == ThermalProfileMode.EDIT)
                        {
                            // Move Plateau
                            if (m_textboxArgs == null)
                            {
                                // A plateau cannot be grabbed while an inline edit is still open.
                                m_pressedAttribute = AttributeType.PLATEAUMOVE;
                                // Repaint at once so the grabbed plateau turns red.
                                Refresh();
                            }
                        }
                    }
                    else if ((absoluteX > segmentXLoc + m_subsegmentWidth / 2 - 10) && (e.Y > yValue) && (e.Y < yValue + 30))
                    {
                        // Temperature
                        m_pressedAttribute = AttributeType.TEMPERATURE;
                    }
                    else if ((absoluteX > segmentXLoc + m_subsegmentWidth / 2 - 10) && (e.Y > yValue - 30) && (e.Y < yValue))
                    {
                        // Duration
                        m_pressedAttribute = AttributeType.DURATION;
                    }
                    else if ((absoluteX > xLoc + 5) && (e.Y > Height - (FOOTER_HEIGHT + MARGIN_Y)) && (e.Y < Height - MARGIN_Y))
                    {
                        // Cycle
                        m_pressedAttribute = AttributeType.CYCLE;
                    }
                    else if ((absoluteX > segmentXLoc + m_subsegmentWidth / 2 - 30) && (e.Y > yValue - 65) && (e.Y < yValue - 35))
                    {
                        // Settings
                        m_pressedAttribute = AttributeType.SETTING;
                    }
                    else if ((absoluteX > segmentXLoc + m_subsegmentWidth / 2) && (e.Y < yValue + 65) && (e.Y > yValue + 35))
                    {
                        // DataAquisition
                        if ((item.SegmentContent[subSegmentIndex].AquiredData == UIThermalProfileSegment.DataAquireType.PLATEAU) ||
                            (item.SegmentContent[subSegmentIndex].AquiredData == UIThermalProfileSegment.DataAquireType.ALL))
                        {
                            // Only elements that collect data at the plateau react; for any other
                            // element this press leaves the attribute unchanged.
                            m_pressedAttribute = AttributeType.DATACOLLECTION;
                        }
                    }

                    else if ((absoluteX > segmentXLoc + m_subsegmentWidth / 4 - 15) && (e.Y < yValueAquire + 25) && (e.Y > yValueAquire + 5))
                    {
                        if ((item.SegmentContent[subSegmentIndex].AquiredData == UIThermalProfileSegment.DataAquireType.RAMP) ||
                            (item.SegmentContent[subSegmentIndex].AquiredData == UIThermalProfileSegment.DataAquireType.ALL))
                        {
                            // Likewise, only elements that collect data on the ramp react to a
                            // press on the ramp icon.
                            m_pressedAttribute = AttributeType.HRM;
                        }
                    }
                    else
                    {
                        // A press on empty plot area clears both the attribute and the element.
                        m_pressedAttribute = AttributeType.NONE;
                        m_intSelectedSubSegmentIndex = -1;
                    }
                }
            }
        }

        /// <summary>
        /// With the left button down, movement cancels any press except a plateau drag, so mouse up
        /// then does nothing. A plateau drag changes the temperature and returns before the base
        /// handler, so the move does not scroll.
        /// </summary>
        protected override void UIBaseMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                switch (m_pressedAttribute)
                {
                    case AttributeType.ADDSEGMENT:
                        // Put the normal add image back over the pressed one.
                        if (m_mode == ThermalProfileMode.EDIT) DrawUIImage(ImgAddNew, m_drawRect);
                        m_pressedAttribute = AttributeType.NONE;
                        break;
                    case AttributeType.CYCLE:
                    case AttributeType.DURATION:
                    case AttributeType.TEMPERATURE:
                    case AttributeType.SETTING:
                    case AttributeType.DATACOLLECTION:
                    case AttributeType.HRM:
                    case AttributeType.NEWSEGMENT:
                    case AttributeType.REMOVESEGMENT:
                        m_pressedAttribute = AttributeType.NONE;
                        break;

                    // Move plateau
                    case AttributeType.PLATEAUMOVE:
                        // Positive when the pointer moved up, since client y grows downward.
                        int deltaY = movePoint.Y - e.Y;

                        var segment = Items[SelectedIndex];
                        int subIndex = m_intSelectedSubSegmentIndex;
                        if ((subIndex < segment.SegmentContent.Count) && (subIndex >= 0))
                        {
                            // This scale leaves SCALE_OFFSET in the height, unlike
                            // m_dblResolution. For a 400 px control with a 50 px header and
                            // footer, 280 px over 100 °C is 2.8 px/°C, so 14 px of upward movement
                            // adds 5 °C.
                            int height = Height - HEADER_HEIGHT - FOOTER_HEIGHT - 2 * MARGIN_Y;
                            double range = m_maxTemperature - m_minTemperature;
                            double resolution = height / range;
                            double deltaTemp = deltaY / resolution;

                            segment.SegmentContent[subIndex].m_dblTemperature += deltaTemp;
                            // Rounded to whole degrees, then clamped to the melt or normal
                            // achievable range.
                            segment.SegmentContent[subIndex].m_dblTemperature = Math.Round(segment.SegmentContent[subIndex].m_dblTemperature, 0);
                            if (segment.Type == UIThermalProfileSegment.SegmentType.Melt)
                            {
                                if (segment.SegmentContent[subIndex].m_dblTemperature < m_minMeltAchievableTemperature)
                                {
                                    segment.SegmentContent[subIndex].m_dblTemperature = m_minMeltAchievableTemperature;
                                }
                                else if (segment.SegmentContent[subIndex].m_dblTemperature > m_maxMeltAchievableTemperature)
                                {
                                    segment.SegmentContent[subIndex].m_dblTemperature = m_maxMeltAchievableTemperature;
                                }
                            }
                            else
                            {
                                if (segment.SegmentContent[subIndex].m_dblTemperature < m_minAchievableTemperature)
                                {
                                    segment.SegmentContent[subIndex].m_dblTemperature = m_minAchievableTemperature;
                                }
                                else if (segment.SegmentContent[subIndex].m_dblTemperature > m_maxAchievableTemperature)
                                {
                                    segment.SegmentContent[subIndex].m_dblTemperature = m_maxAchievableTemperature;
                                }
                            }
                            // Repaints after each step. A drag starts only on the selected
                            // segment, so SelectedIndex is this segment.
                            Refresh();
                        }
                        // The reference point for the next step's delta.
                        movePoint = new Point(e.X, e.Y);
                        return;
                    case AttributeType.NONE:
                    default:
                        break;
                }
            }
            base.UIBaseMouseMove(sender, e);
        }

        /// <summary>
        /// Acts on the press recorded by mouse down, using that segment and element rather than the
        /// release point.
        /// </summary>
        protected override void UIBaseMouseUp(object sender, MouseEventArgs e)
        {
            base.UIBaseMouseUp(sender, e);

            int segmentIndex = m_intSelectedSegmentIndex;
            int subIndex = m_intSelectedSubSegmentIndex;

            // A press that hit no segment does nothing.
            if (segmentIndex < 0)
                return;

            var segment = this.Items[segmentIndex];
            int xLoc = GetItemXLocation(segmentIndex);
            int itemWidth = GetItemWidth(segmentIndex);

            switch (m_pressedAttribute)
            {
                case AttributeType.CYCLE:
                    if (subIndex < 0)
                        break;

                    // The cycle editor appears only for amplification segments in EDIT mode,
                    // centered in the footer. m_textboxArgs is recorded in every mode.
                    if (m_mode == ThermalProfileMode.EDIT && segment.Type == UIThermalProfileSegment.SegmentType.Amplification)
                    {
                        cycleTxtBox.Location = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new Point(xLoc - leftOffset +
                        (itemWidth - cycleTxtBox.Size.Width) / 2, Height - MARGIN_Y - (FOOTER_HEIGHT - cycleTxtBox.Size.Height) / 2 - cycleTxtBox.Size.Height + 4) :
                        new Point(xLoc - leftOffset +
                        (itemWidth - cycleTxtBox.Size.Width) / 2, Height - MARGIN_Y - (FOOTER_HEIGHT - cycleTxtBox.Size.Height) / 2 - cycleTxtBox.Size.Height + 2);
                        cycleTxtBox.MainText = segment.CycleCount.ToString();
                        // Select the whole text so typing replaces it.
                        cycleTxtBox.SelectionLength = cycleTxtBox.MainText.Length;

                        cycleTxtBox.UIVisible = true;
                        cycleTxtBox.Focus();
                    }

                    // No element index here, because a cycle count belongs to the segment.
                    m_textboxArgs = new TextBoxArgs()
                    {
                        SelectedIndex = segmentIndex,
                        IsCyclePressed = true
                    };
                    break;

                case AttributeType.DURATION:
                    if (subIndex < 0)
                        break;

                    if (m_mode == ThermalProfileMode.EDIT)
                    {
                        double scaledStartTemp = 0, scaledEndTemp = 0;
                        GetScaledStartEndTemperature(segmentIndex, subIndex, out scaledStartTemp, out scaledEndTemp);

                        timeTextBox.Location = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new Point(xLoc - leftOffset + subIndex * m_subsegmentWidth + m_subsegmentWidth / 2,
                            Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledEndTemp - 25) :
                            new Point(xLoc - leftOffset + subIndex * m_subsegmentWidth + m_subsegmentWidth / 2,
                            Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledEndTemp - 23);
                        // Shown in TimeSpan form, for example "00:01:30" for 90 s, which the
                        // lost-focus handler splits back into hours, minutes and seconds.
                        timeTextBox.MainText = TimeSpan.FromSeconds(segment.SegmentContent[subIndex].m_dlbTime).ToString();
                        
                        timeTextBox.UIVisible = true;
                        timeTextBox.Focus();
                    }

                    m_textboxArgs = new TextBoxArgs()
                    {
                        SelectedIndex = segmentIndex,
                        SelectedSubSegmentIndex = subIndex,
                        IsTimePressed = true
                    };
                    break;

                case AttributeType.TEMPERATURE:
                    if (subIndex < 0)
                        break;

                    if (m_mode == ThermalProfileMode.EDIT)
                    {
                        double scaledStartTemp = 0, scaledEndTemp = 0;
                        GetScaledStartEndTemperature(segmentIndex, subIndex, out scaledStartTemp, out scaledEndTemp);

                        // Placed just below the plateau line, where the temperature text is
                        // painted.
                        txtBox.Location = (Screen.PrimaryScreen.Bounds.Width == 1280) ? new Point(xLoc - leftOffset + subIndex * m_subsegmentWidth + m_subsegmentWidth / 2,
                            Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledEndTemp + 5) :
                            new Point(xLoc - leftOffset + subIndex * m_subsegmentWidth + m_subsegmentWidth / 2,
                            Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - (int)scaledEndTemp + 7);
                        txtBox.MainText = segment.SegmentContent[subIndex].m_dblTemperature.ToString();
                        txtBox.SelectionLength = txtBox.MainText.Length;

                        txtBox.UIVisible = true;
                        txtBox.Focus();
                    }

                    m_textboxArgs = new TextBoxArgs()
                    {
                        SelectedIndex = segmentIndex,
                        SelectedSubSegmentIndex = subIndex,
                        IsTemperaturePressed = true
                    };
                    break;

                case AttributeType.SETTING:
                    if (subIndex < 0)
                        break;

                    // Settings are handled entirely by the subscriber.
                    SegmentClick(this, new ThermalProfileClickedEventArgs
                    {
                        ChangingAttribure = m_pressedAttribute,
                        SelectedSegment = segmentIndex,
                        SelectedSubSegment = subIndex
                    });

                    break;
                case AttributeType.DATACOLLECTION:
                case AttributeType.HRM:
                    if (subIndex < 0)
                        break;

                    // In the display modes a marker click selects that element's data point. An
                    // unmarked element gets a new marker, of plateau type for DATACOLLECTION or
                    // ramp type for HRM; the previous marker is unlinked from its element and the
                    // new one is stored.
                    if (m_mode == ThermalProfileMode.DISPLAY || m_mode == ThermalProfileMode.DISPLAYRUN)
                    {
                        var marker = Items[segmentIndex].SegmentContent[subIndex].Marker;
                        if (marker == null)
                        {
                            marker = new UIThermalProfileSegment.MarkerInfo()
                            {
                                Segment = segmentIndex,
                                Element = subIndex,
                                Type = (m_pressedAttribute == AttributeType.DATACOLLECTION) ?
                                    UIThermalProfileSegment.DataAquireType.PLATEAU : UIThermalProfileSegment.DataAquireType.RAMP
                            };
                        }
                        else // reselect
                        {
                            // Only one selected marker is permitted
                            break;
                        }

                        // The SelectedMarker setter does not unlink the old marker when it is
                        // given a new one, so the unlinking happens here.
                        if (m_selectedMarker != null)
                        {
                            Items[m_selectedMarker.Segment].SegmentContent[m_selectedMarker.Element].Marker = null;
                        }

                        // The setter links the marker to its element, clears SelectedIndex and
                        // repaints once.
                        SelectedMarker = marker;
                    }

                    // Reached in every mode except when an already marked element is clicked again
                    // in a display mode.
                    SegmentClick(this, new ThermalProfileClickedEventArgs
                    {
                        ChangingAttribure = m_pressedAttribute,
                        SelectedSegment = segmentIndex,
                        SelectedSubSegment = subIndex
                    });
                    break;
                // Inserts a placeholder beside the pressed segment, then locks selection until a
                // type is chosen or the placeholder is removed.
                case AttributeType.ADDSEGMENT:
                    if (this.m_intAddNewSegmentPosition == AddSegmentType.ADD_BEFORE)
                    {
                        AddItem(new UIThermalProfileSegment() { IsNewSegment = true }, segmentIndex);
                        Refresh();
                    }
                    else
                    {
                        AddItem(new UIThermalProfileSegment() { IsNewSegment = true }, segmentIndex + 1);
                        // Keeps the selection on the inserted placeholder; inserting before gets
                        // the same result because the original segment shifts one place right.
                        SelectedIndex = SelectedIndex + 1;
                    }
                    EnableSelectItem = false;
                    break;
                // The chosen row index is sent in SelectedSubSegment.
                case AttributeType.NEWSEGMENT:
                    SegmentClick(this, new ThermalProfileClickedEventArgs
                    {
                        IsNewSegmentClicked = true,
                        SelectedSegment = segmentIndex,
                        SelectedSubSegment = subIndex
                    });
                    EnableSelectItem = true;
                    break;
                case AttributeType.REMOVESEGMENT:
                    // Suspending layout stops Refresh from repainting during the removal; clearing
                    // it repaints once.
                    UISuspendLayout = true;
                    RemoveItem(segmentIndex);
                    UISuspendLayout = false;
                    // RemoveItem has already set SelectedIndex to -1. Removing the first segment
                    // selects the new first one; any other index is adjusted by the numeric value
                    // of the last add side.
                    SelectedIndex = (m_intSelectedSegmentIndex == 0) ? 0 :
                            (int)m_intAddNewSegmentPosition + m_intSelectedSegmentIndex - 1;
                    // Removing a placeholder just unlocks selection; removing a real segment is
                    // reported to the subscriber.
                    if (segment.IsNewSegment)
                        EnableSelectItem = true;
                    else
                        SegmentClick(this, new ThermalProfileClickedEventArgs
                        {
                            IsRemoveClicked = true,
                            SelectedSegment = segmentIndex
                        });
                    break;
                // Releasing a drag reports a temperature change for that element. It then resets
                // state and repaints, so the plateau loses its red color, and returns early.
                case AttributeType.PLATEAUMOVE:
                    if (subIndex < 0)
                        break;

                    SegmentClick(this, new ThermalProfileClickedEventArgs()
                    {
                        ChangingAttribure = AttributeType.TEMPERATURE,
                        SelectedSegment = segmentIndex,
                        SelectedSubSegment = subIndex
                    });

                    m_intSelectedSubSegmentIndex = -1;
                    m_pressedAttribute = AttributeType.NONE;
                    Refresh();
                    return;
                // Nothing pressed: the element index is left as it is.
                case AttributeType.NONE:
                default:
                    return;
            }
            m_intSelectedSubSegmentIndex = -1;
            m_pressedAttribute = AttributeType.NONE;
        }

        /// <summary>
        /// A right click on a segment's header selects it and, for a real segment, raises the base
        /// right-click handling. Scrolling is disabled for this gesture.
        /// </summary>
        protected override void UIBaseRightClicked(object sender)
        {
            if (!m_disableRightClick && EnableSelectItem)
            {
                m_disableScroll = true;
                if (m_pressedAttribute == AttributeType.NONE)
                {
                    if (downPoint.Y >= MARGIN_Y && downPoint.Y <= MARGIN_Y + HEADER_HEIGHT)
                    {
                        SelectedIndex = GetItemIndex(leftOffset + downPoint.X);
                        if (!Items[SelectedIndex].IsNewSegment)
                            OnRightClicked(null);
                    }
                }
            }
        }
        /// <summary>
        /// Appends a segment or inserts it after the selection, then renumbers every name that
        /// shares its base name.
        /// </summary>
        public void AddItem(UIThermalProfileSegment item)
        {
            try
            {
                // If the first segment, no segment or the last segment is selected, the item is
                // appended. Otherwise it goes right after the selection and the selection moves to
                // it: with segment 2 of 5 selected it is inserted at 3 and SelectedIndex becomes
                // 3.
                if (SelectedIndex == 0)
                {
                    Items.Add(item);
                }
                else
                {
                    if ((SelectedIndex < 0) || (SelectedIndex == ItemCount - 1))
                    {
                        Items.Add(item);
                    }
                    else
                    {
                        // The increment happens inside the argument, so SelectedIndex already
                        // holds the new index when Insert runs.
                        Items.Insert(SelectedIndex += 1, item);
                    }
                }
                string title = item.SegmentName;
                    
                if (!string.IsNullOrEmpty(title))
                {
                    // Base name: the first run of non-digit characters, trimmed; "Hold 2" gives
                    // "Hold".
                    title = Regex.Match(item.SegmentName, @"\D+").Value.TrimEnd();
                    if (item.Type == UIThermalProfileSegment.SegmentType.Melt)
                    {
                        // Melt segments are numbered by their position among all melt-type
                        // segments, whichever of the two names they carry. Melts named "Melt",
                        // "High Resolution Melt", "Melt" become "Melt", "High Resolution Melt 2",
                        // "Melt 3".
                        var list = Items.FindAll(p => (p.Type == UIThermalProfileSegment.SegmentType.Melt));
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].SegmentName.IndexOf("Melt") == 0)
                            {
                                if (i == 0)
                                    list[i].SegmentName = "Melt";
                                else
                                    list[i].SegmentName = "Melt " + (i + 1).ToString();
                            }
                            else if (list[i].SegmentName.IndexOf("High Resolution Melt") == 0)
                            {
                                if (i == 0)
                                    list[i].SegmentName = "High Resolution Melt";
                                else
                                    list[i].SegmentName = "High Resolution Melt " + (i + 1).ToString();
                            }
                        }
                    }
                    else
                    {
                        // Other segments whose name contains the base name are renamed in list
                        // order, as "Hold", "Hold 2", "Hold 3".
                        var list = Items.FindAll(p => p.SegmentName.Contains(title));
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (i == 0)
                                list[i].SegmentName = title;
                            else
                                list[i].SegmentName = title + " " + (i + 1).ToString();
                        }
                    }
                }
                // Indices may have shifted, so the stored marker is dropped.
                m_selectedMarker = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIThermalProfile.cs - AddItem() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same as the other AddItem but at an explicit index. An index outside 0 to ItemCount
        /// makes Insert throw; the exception is logged and the list is left unchanged.
        /// </summary>
        public void AddItem(UIThermalProfileSegment item, int index)
        {
            try
            {
                Items.Insert(index, item);
                string title = item.SegmentName;

                if (!string.IsNullOrEmpty(title))
                {
                    title = Regex.Match(item.SegmentName, @"\D+").Value.TrimEnd();
                    if (item.Type == UIThermalProfileSegment.SegmentType.Melt)
                    {
                        var list = Items.FindAll(p => (p.Type == UIThermalProfileSegment.SegmentType.Melt));
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].SegmentName.IndexOf("Melt") == 0)
                            {
                                if (i == 0)
                                    list[i].SegmentName = "Melt";
                                else
                                    list[i].SegmentName = "Melt " + (i + 1).ToString();
                            }
                            else if (list[i].SegmentName.IndexOf("High Resolution Melt") == 0)
                            {
                                if (i == 0)
                                    list[i].SegmentName = "High Resolution Melt";
                                else
                                    list[i].SegmentName = "High Resolution Melt " + (i + 1).ToString();
                            }
                        }
                    }
                    else
                    {
                        var list = Items.FindAll(p => p.SegmentName.Contains(title));
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (i == 0)
                                list[i].SegmentName = title;
                            else
                                list[i].SegmentName = title + " " + (i + 1).ToString();
                        }
                    }
                }
                m_selectedMarker = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIThermalProfile.cs - AddItem() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }

        public void RemoveItem(UIThermalProfileSegment item)
        {
            try
            {
                // Base name with any whitespace-digit sequence removed, so "Hold 2" gives "Hold".
                // It is computed before the removal so the remaining segments can be renumbered.
                string title = (string.IsNullOrEmpty(item.SegmentName)) ? string.Empty : Regex.Replace(item.SegmentName, @"\s\d\s*", "");

                // Matched by reference.
                Items.Remove(item);

                if (!string.IsNullOrEmpty(title))
                {
                    if (item.Type == UIThermalProfileSegment.SegmentType.Melt)
                    {
                        var list = Items.FindAll(p => (p.Type == UIThermalProfileSegment.SegmentType.Melt));
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (list[i].SegmentName.IndexOf("Melt") == 0)
                            {
                                if (i == 0)
                                    list[i].SegmentName = "Melt";
                                else
                                    list[i].SegmentName = "Melt " + (i + 1).ToString();
                            }
                            else if (list[i].SegmentName.IndexOf("High Resolution Melt") == 0)
                            {
                                if (i == 0)
                                    list[i].SegmentName = "High Resolution Melt";
                                else
                                    list[i].SegmentName = "High Resolution Melt " + (i + 1).ToString();
                            }
                        }
                    }
                    else
                    {
                        var list = Items.FindAll(p => p.SegmentName.Contains(title));
                        for (int i = 0; i < list.Count; i++)
                        {
                            if (i == 0)
                                list[i].SegmentName = title;
                            else
                                list[i].SegmentName = title + " " + (i + 1).ToString();
                        }
                    }
                }
                m_selectedMarker = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIThermalProfile.cs - RemoveItem() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes by position, then clears both the selection and the marker.
        /// </summary>
        public void RemoveItem(int index)
        {
            try
            {
                var segment = Items[index];
                RemoveItem(segment);
                SelectedIndex = -1;
                m_selectedMarker = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIThermalProfile.cs - RemoveItem() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Resets run state and the base list, then repaints.
        /// </summary>
        public void ClearList()
        {
            try
            {
                Reset();
                Refresh();
                m_selectedMarker = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIThermalProfile.cs - ClearList() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Unless layout is suspended, drops the cached BackgroundImage, so SetRunInfo skips its
        /// overlay until the next paint creates a fresh one.
        /// </summary>
        public override void Refresh()
        {
            if (!UISuspendLayout)
            {
                if (base.BackgroundImage != null)
                {
                    base.BackgroundImage.Dispose();
                    base.BackgroundImage = null;
                }
                base.Refresh();
            }
        }

        /// <summary>
        /// Scrolls so the segment is fully visible with a 10 px margin, or just repaints if it
        /// already is. For a segment at 700 that is 280 px wide, in a 600 px control scrolled to 0,
        /// LeftOffset becomes 700 - 320 + 10 = 390, leaving the right edge 10 px inside.
        /// </summary>
        public override void EnsureVisible(int index)
        {
            if ((index >= 0) && (index < ItemCount))
            {
                int itemXLoc = GetItemXLocation(index);
                int itemWidth = GetItemWidth(index);

                if (itemXLoc < LeftOffset)
                {
                    LeftOffset = itemXLoc - 10;
                }
                else if (itemXLoc + itemWidth > RightOffset)
                {
                    LeftOffset = itemXLoc - (Width - itemWidth) + 10;
                }
                else
                {
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Clears the bubble, scrollbar and run progress before the base reset. The starting
        /// temperature is kept here; SetRunMode clears it.
        /// </summary>
        public override void Reset()
        {
            HScrollBarVisible = false;
            m_bubblePosition = Point.Empty;
            m_intRunSegmentIndex = -1;
            m_intCurrentCycleCount = -1;
            m_intTemperatureRunMode = 0;
            m_dblCurrentTemp = 0;
            m_intSubSegmentIndex = -1;
            base.Reset();
        }

        /// <summary>
        /// Takes run progress and moves the bubble, but only in RUN and DISPLAYRUN. In ramp mode
        /// (CurrentRunType 1) the bubble's X is where the current temperature lies between the
        /// previous and target levels. Otherwise the bubble walks along the plateau by a
        /// duration-dependent step on each call.
        /// </summary>
        public void SetRunInfo(int SegmentStep, int CycleCount, int subSegment, double CurrentTemperature, int CurrentRunType)
        {
            if (m_mode == ThermalProfileMode.RUN || m_mode == ThermalProfileMode.DISPLAYRUN)
            {
                try
                {
                	// In plateau mode, any change of element, cycle, segment or run type restarts
                	// the bubble at the plateau's left end, half an element in.
                	if ((m_intSubSegmentIndex != subSegment || m_intCurrentCycleCount != CycleCount || 
					     m_intRunSegmentIndex != SegmentStep || m_intTemperatureRunMode != CurrentRunType) && CurrentRunType == 0)
                    {
                        m_dblBubblePositionX = m_subsegmentWidth / 2d;
                    }

                    if (m_intRunSegmentIndex != SegmentStep)
                    {
                        // Scrolls to a segment the run has just entered.
                        EnsureVisible(SegmentStep);
                    }

                    m_intRunSegmentIndex = SegmentStep;
                    m_intCurrentCycleCount = CycleCount;
                    m_intTemperatureRunMode = CurrentRunType;

                    m_dblCurrentTemp = CurrentTemperature;
                    m_intSubSegmentIndex = subSegment;

                    // The first temperature after SetRunMode is kept as the level the run started
                    // from.
                    if (Double.IsNaN(m_startingTemp)) m_startingTemp = CurrentTemperature;

                    if (ItemCount > 0)
                    {
                        // With the fixed color on this is always yellow.
                        bubbleBrush.Color = TemperatureToColor(CurrentTemperature);

                        int prevTempResolutionValue, newTempResolutionValue, yTempValue;

                        if (m_intTemperatureRunMode == 1)
                        {

                            // calculate new temp resolution value

                            newTempResolutionValue = Convert.ToInt32(m_dblResolution * (Items[SegmentStep].SegmentContent[subSegment].m_dblTemperature - m_minTemperature));

                            // calculate prev temp resolution value

                            prevTempResolutionValue = 0;

                            // Previous level. For the first element of the first segment it is the
                            // segment's last temperature on later cycles, or the starting
                            // temperature on the first. For the first element of another segment
                            // it is its own last temperature on later cycles, or the previous
                            // segment's last. For any other element it is the previous element.
                            if ((SegmentStep == 0) && (subSegment == 0))
                            {
                                // segment 1 , subsegment 1

                                if (CycleCount > 1)
                                    prevTempResolutionValue = Convert.ToInt32(m_dblResolution * (Items[SegmentStep].SegmentContent.Last().m_dblTemperature - m_minTemperature));
                                else
                                    prevTempResolutionValue = Convert.ToInt32(m_dblResolution * (((Double.IsNaN(m_startingTemp)) ? m_defaultTemperature : m_startingTemp) - m_minTemperature));
                            }
                            else
                            {
                                if (subSegment == 0)
                                {
                                    // other segment, subsegment

                                    if (CycleCount > 1)
                                        prevTempResolutionValue = Convert.ToInt32(m_dblResolution * (Items[SegmentStep].SegmentContent.Last().m_dblTemperature - m_minTemperature));
                                    else
                                        prevTempResolutionValue = Convert.ToInt32(m_dblResolution * (Items[SegmentStep-1].SegmentContent.Last().m_dblTemperature - m_minTemperature));
                                }
                                else
                                {
                                    // other subsegment

                                    prevTempResolutionValue = Convert.ToInt32(m_dblResolution * (Items[SegmentStep].SegmentContent[subSegment - 1].m_dblTemperature - m_minTemperature));
                                }
                            }

                            // 標準化してパクセル幅に合わせる
                            // y軸は反転している
                            // calculate bubble Xlocation base on subsegment duration and pixel width
                            // calculate bubble Ylocation base on Prev temp value & new temp resolution value
                            yTempValue = Convert.ToInt32(m_dblResolution * (m_dblCurrentTemp - m_minTemperature));
                            // Client y of the current temperature, where the bubble is drawn.
                            int yPrevValue = Height - MARGIN_Y - FOOTER_HEIGHT - yTempValue - SCALE_OFFSET;
                            int yNewValue = Height - MARGIN_Y - FOOTER_HEIGHT - newTempResolutionValue - SCALE_OFFSET;
                            double xOldLoc = prevTempResolutionValue;
                            double xLoc = m_subsegmentWidth / 2d;
                            // Pixels of height per pixel of width along the ramp, which spans half
                            // an element. With the previous level at 10 px, the target at 150 px
                            // and 70 px of width this is 2, so a current height of 80 px puts the
                            // bubble at (80 - 10) / 2 = 35, halfway up the ramp.
                            double xDiff = (double)(newTempResolutionValue - xOldLoc) / xLoc;
                            double xNewLoc = (yTempValue - xOldLoc) / xDiff; ;

                            // set bubble point refrence for mouse like GUI with yellow circle

                            m_dblBubblePositionX = xNewLoc;
                            m_dblBubblePositionY = yPrevValue + m_rampWidth / 2;

                            // set pixel points for lines and bubbles
                            if (xDiff == 0)
                            {
                                // new point confirm.
                                m_dblBubblePositionX = m_subsegmentWidth / 2d;
                                // A flat ramp has no slope to divide by, so the bubble is placed
                                // at the start of the plateau.
                                m_bubblePosition = new Point((int)m_dblBubblePositionX, yPrevValue + m_rampWidth / 2);
                            }
                            else
                            {
                                m_bubblePosition = new Point((int)m_dblBubblePositionX, (int)m_dblBubblePositionY);
                            }
                        }
                        else
                        {
                            yTempValue = Convert.ToInt32(m_dblResolution * (m_dblCurrentTemp - m_minTemperature));

                            // calculate bubble Xlocation base on subsegment duration and pixel width
                            // calculate bubble Ylocation base on interpolated temp resolution value
                            if (m_dblBubblePositionX > m_subsegmentWidth)
                                m_dblBubblePositionX = m_subsegmentWidth;
                            // Plateau mode: X is clamped to the element width, and Y follows the
                            // current temperature.
                            m_dblBubblePositionY = Height - MARGIN_Y - FOOTER_HEIGHT - yTempValue - SCALE_OFFSET;
                            m_bubblePosition = new Point((int)m_dblBubblePositionX, (int)m_dblBubblePositionY);
                            // Each call moves X by half an element divided by (duration - 1). With
                            // 140 px elements and a 61 s plateau that is 70 / 60, about 1.17 px,
                            // so 60 calls cross the plateau half.
                            m_dblBubblePositionX += m_subsegmentWidth / (2f * (Items[SegmentStep].SegmentContent[m_intSubSegmentIndex].m_dlbTime - 1));

                        }

                        // Draws the status onto a copy of the last painted image and puts that
                        // copy on screen directly. With no image cached, nothing is drawn until
                        // the next paint.
                        if (BackgroundImage != null)
                        {
                            using (Graphics graphics = CreateGraphics())
                            {
                                using (Bitmap bmp = new Bitmap(BackgroundImage))
                                {
                                    using (Graphics g = Graphics.FromImage(bmp))
                                    {
                                        DrawThermalStatus(g);
                                        base.DrawImage(bmp, graphics, Point.Empty);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    HandleException.Process("UIThermalProfile.cs - SetRunInfo() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Prepares for a new run in RUN and DISPLAYRUN. It turns the bubble display on and clears
        /// position, progress and starting temperature, so the next SetRunInfo starts fresh.
        /// </summary>
        public void SetRunMode(bool Run)
        {
            if (m_mode == ThermalProfileMode.RUN || m_mode == ThermalProfileMode.DISPLAYRUN)
            {
                if (!m_displayThermalBubble)
                    m_displayThermalBubble = true;

                m_startingTemp = Double.NaN;
                HScrollBarVisible = false;
                m_bubblePosition = Point.Empty;
                m_intRunSegmentIndex = -1;
                m_intCurrentCycleCount = -1;
                m_intTemperatureRunMode = 0;
                m_dblCurrentTemp = 0;
                m_intSubSegmentIndex = -1;
            }
        }

        /// <summary>
        /// Captures the mouse and starts the 100 ms poll that draws the insert cursor.
        /// </summary>
        public void StartTrackingCursor()
        {
            Capture = true;
            m_trackCursorTimer.Enabled = true;
        }

        /// <summary>
        /// Setting InsertCursorIndex to -1 invalidates the control, which erases the red cursor
        /// bar.
        /// </summary>
        public void StopTrackingCursor()
        {
            Capture = false;
            m_trackCursorTimer.Enabled = false;
            InsertCursorIndex = -1;
        }

        /// <summary>
        /// Starts blinking. If the bubble has never been placed, it goes to the first element of
        /// the first segment at the default temperature's height.
        /// </summary>
        public void StartBlinkingBubble()
        {
            if (!m_blinkingTimer.Enabled)
                m_blinkingTimer.Enabled = true;

            if (m_bubblePosition.IsEmpty)
            {
                m_intRunSegmentIndex = 0;
                m_intSubSegmentIndex = 0;
                int yValue = Convert.ToInt32(m_dblResolution * (m_defaultTemperature - m_minTemperature));
                m_bubblePosition.Y = Height - MARGIN_Y - FOOTER_HEIGHT - SCALE_OFFSET - yValue; 
                bubbleBrush.Color = TemperatureToColor(m_defaultTemperature);
            }
        }

        /// <summary>
        /// Stops blinking; if it stopped in the off phase, the bubble is shown again.
        /// </summary>
        public void StopBlinkingBubble()
        {
            if (m_blinkingTimer.Enabled)
            {
                m_blinkingTimer.Enabled = false;
                if (!m_thermalBubbleOn)
                {
                    m_thermalBubbleOn = true;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Layout values exposed so outside code can map temperatures to the same y positions used
        /// here.
        /// </summary>
        public int pMARGIN_Y
        {
            get
            {
                return MARGIN_Y;
            }
        }

        public int pFOOTER_HEIGHT
        {
            get
            {
                return FOOTER_HEIGHT;
            }
        }

        public int pSCALE_OFFSET
        {
            get
            {
                return SCALE_OFFSET;
            }
        }

        /// <summary>
        /// Pixels per degree from the last OnResize.
        /// </summary>
        public double dblResolution
        {
            get
            {
                return m_dblResolution;
            }
        }

        /// <summary>
        /// Total content width: zero with no items, otherwise never less than the control's width.
        /// Segments of 2, 1 and 3 elements at 140 px give 840, so a 1000 px control reports 1000.
        /// </summary>
        public override int DisplayWidth
        {
            get
            {
                int itemCount = ItemCount;
                if (itemCount == 0)
                    return 0;

                int width = 0;
                foreach (var item in m_items)
                {
                    width += (item.IsNewSegment) ? m_subsegmentWidth : item.SegmentContent.Count * m_subsegmentWidth;
                }
                return (width <= Width) ? Width : width;
            }
        }

        public UIThermalProfileProperties Properties
        {
            get { return m_properties; }
        }

        /// <summary>
        /// Broker name under which MouseEnter is published; empty before RegisterEvent.
        /// </summary>
        public string MouseEnterEventString
        {
            get { return m_mouseEnterEventString; }
        }

        public string MouseLeaveEventString
        {
            get { return m_mouseLeaveEventString; }
        }

        public string OnDropEventString
        {
            get { return m_onDropEventString; }
        }

        public string SegmentClickEventString
        {
            get
            {
                return m_segmentClickEventString;
            }
        }

        /// <summary>
        /// Get set Flag if UIThermalProfile line will draw or not draw.
        /// Line divides segments in particular datum.
        /// </summary>
        public bool DrawDivider
        {
            get
            {
                return m_drawDivider;
            }
            set
            {
                m_drawDivider = value;
            }
        }

        /// <summary>
        /// Get set Flag if UIThermalProfile rectangle will draw or not draw.
        /// </summary>
        public bool DrawBorder
        {
            get
            {
                return m_drawBorder;
            }
            set
            {
                m_drawBorder = value;
            }
        }

        public override bool DropEnabled
        {
            get
            {
                return base.DropEnabled;
            }
            // MouseEnter or MouseLeave is raised only when the value actually changes.
            set
            {
                if (base.DropEnabled != value)
                {
                    base.DropEnabled = value;
                    if (base.DropEnabled)
                    {
                        if (MouseEnter != null) MouseEnter(this, null);
                    }
                    else
                    {
                        if (MouseLeave != null) MouseLeave(this, null);
                    }
                }
            }
        }

        public int InsertCursorIndex
        {
            get
            {
                return m_insertCursorIndex;
            }
            // Invalidates before storing, so the whole control repaints and the red bar drawn
            // directly by the tracking timer disappears.
            private set
            {

                if (m_insertCursorIndex != value)
                {
                    Invalidate();
                    m_insertCursorIndex = value;
                }
            }
        }

        public bool LongPressed
        {
            get
            {
                return m_longPressed;
            }
            set
            {
                m_longPressed = value;
            }
        }

        public bool UISuspendLayout
        {
            get
            {
                return m_suspendLayout;
            }
            // Shares the base class's suspend flag. Clearing it triggers one Refresh, so callers
            // wrap several changes between true and false to repaint only once.
            set
            {
                m_suspendLayout = value;
                if (!value)
                {
                    Refresh();
                }
            }
        }

        public ThermalProfileMode Mode
        {
            get
            {
                return m_mode;
            }
            // Also decides whether the run bubble is shown and whether segments can be selected,
            // and clears read-only; it does not repaint.
            set
            {
                m_mode = value;
                m_readonly = false;
                if (m_mode == ThermalProfileMode.RUN)
                {
                    m_displayThermalBubble = true;
                    EnableSelectItem = false;
                }
                else if (m_mode == ThermalProfileMode.DISPLAYRUN)
                {
                    m_displayThermalBubble = true;
                    EnableSelectItem = true;
                }
                else
                {
                    m_displayThermalBubble = false;
                    EnableSelectItem = true;
                }
            }
        }

        public UIThermalProfileSegment.MarkerInfo SelectedMarker
        {
            get
            {
                // When no marker is stored, the first element in list order that collects data
                // becomes the marker: plateau type if it collects only on the plateau, ramp type
                // for RAMP or ALL. Assigning it through the setter links it to the element and
                // repaints.
                if (m_selectedMarker == null)
                {
                    for (int i = 0; (m_selectedMarker == null) && i < Items.Count; i++)
                    {
                        for (int j = 0; (m_selectedMarker == null) && j < Items[i].SegmentContent.Count; j++)
                        {
                            if (Items[i].SegmentContent[j].AquiredData != UIThermalProfileSegment.DataAquireType.NONE)
                            {
                                var marker = new UIThermalProfileSegment.MarkerInfo()
                                {
                                    Segment = i,
                                    Element = j,
                                    Type = (Items[i].SegmentContent[j].AquiredData == UIThermalProfileSegment.DataAquireType.PLATEAU) ?
                                        UIThermalProfileSegment.DataAquireType.PLATEAU : UIThermalProfileSegment.DataAquireType.RAMP
                                };

                                SelectedMarker = marker;
                            }
                        }
                    }
                }

                return m_selectedMarker;
            }
            set
            {
                // Assigning the same reference does nothing. Null unlinks the current element; a
                // new marker is linked to its element without unlinking the old one. Either way
                // the selection is cleared, and layout suspension makes it a single repaint.
                if (m_selectedMarker == value)
                    return;

                UISuspendLayout = true;

                if (value == null && m_selectedMarker != null)
                {
                    Items[m_selectedMarker.Segment].SegmentContent[m_selectedMarker.Element].Marker = null;
                    m_selectedMarker = null;
                }
                else
                {
                    m_selectedMarker = value;
                    Items[m_selectedMarker.Segment].SegmentContent[m_selectedMarker.Element].Marker = m_selectedMarker;
                }
                SelectedIndex = -1;

                UISuspendLayout = false;
            }
        }

        /// <summary>
        /// Exclusive upper bound for typed durations, in seconds.
        /// </summary>
        public int MaxTime
        {
            get
            {
                return max_time;
            }
            set
            {
                max_time = value;
            }
        }
        
        /// <summary>
        /// Minimum duration for elements that do not collect plateau data.
        /// </summary>
        public int MinTimeNormal
        {
            get
            {
                return min_time_normal;
            }
            set
            {
                min_time_normal = value;
            }
        }
        /// <summary>
        /// Minimum duration for elements whose data collection is exactly PLATEAU.
        /// </summary>
        public int MinTimeDataCollection
        {
            get
            {
                return min_time_datacollection;
            }
            set
            {
                min_time_datacollection = value;
            }
        }

        /// <summary>
        /// Upper limit for non-melt temperatures, typed or dragged; not the axis maximum.
        /// </summary>
        public double MaximumTemperature
        {
            get
            {
                return m_maxAchievableTemperature;
            }
            set
            {
                m_maxAchievableTemperature = value;
            }
        }

        /// <summary>
        /// Reads and writes the lower achievable limit for non-melt temperatures, not the axis
        /// minimum m_minTemperature used for scaling.
        /// </summary>
        public double MinTemperature
        {
            get
            {
                return m_minAchievableTemperature;
            }
            set
            {
                m_minAchievableTemperature = value;
            }
        }

        /// <summary>
        /// Upper limit for melt-segment temperatures, typed or dragged.
        /// </summary>
        public double MaximumMeltTemperature
        {
            get
            {
                return m_maxMeltAchievableTemperature;
            }
            set
            {
                m_maxMeltAchievableTemperature = value;
            }
        }

        /// <summary>
        /// Lower limit for melt-segment temperatures, typed or dragged.
        /// </summary>
        public double MinMeltTemperature
        {
            get
            {
                return m_minMeltAchievableTemperature;
            }
            set
            {
                m_minMeltAchievableTemperature = value;
            }
        }

        /// <summary>
        /// Largest cycle count accepted for non-melt segments.
        /// </summary>
        public int MaxCycleNormal
        {
            get
            {
                return max_cycle_normal;
            }
            set
            {
                max_cycle_normal = value;
            }
        }
        /// <summary>
        /// Largest cycle count accepted for melt segments.
        /// </summary>
        public int MaxCycleMeltSegment
        {
            get
            {
                return max_cycle_meltsegment;
            }
            set
            {
                max_cycle_meltsegment = value;
            }
        }

        /// <summary>
        /// Smallest cycle count accepted for any segment.
        /// </summary>
        public int MinCycle
        {
            get
            {
                return min_cycle;
            }
            set
            {
                min_cycle = value;
            }
        }

        // ポーリング（UI->ROBOT）
        public override string GetInfoString
        {
            // Read-once: returning the answer clears it, so each remote query result is delivered
            // a single time.
            get
            {
                var info = base.GetInfoString;
                base.GetInfoString = null; // reset data
                return info;
            }
        }

        // Images
        private Bitmap BmpBackground
        {
            get
            {
                return m_bmpBackground;
            }
            set
            {
                // Takes ownership of the bitmap. The old one is disposed and its memory subtracted
                // from the debug counter, then the new one's memory is added.
                long a = 0; if (m_bmpBackground != null)
                {
                    a = m_bmpBackground.Height * m_bmpBackground.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, false);
                    m_bmpBackground.Dispose();
                    m_bmpBackground = null;
                }

                m_bmpBackground = value;

                if (m_bmpBackground != null)
                {
                    a = m_bmpBackground.Height * m_bmpBackground.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, true);
                }
            }
        }

        private UIImage ImgRemoveButton
        {
            get
            {
                return m_imgRemoveButton;
            }
            set
            {
                // Same pattern as BmpBackground: dispose the previous image, move its memory out
                // of the debug counter, and count the new one.
                long a = 0; if (m_imgRemoveButton != null)
                {
                    a = m_imgRemoveButton.Bitmap.Height * m_imgRemoveButton.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, false);
                    m_imgRemoveButton.Dispose();
                }

                m_imgRemoveButton = value;

                if (m_imgRemoveButton != null)
                {
                    a = m_imgRemoveButton.Bitmap.Height * m_imgRemoveButton.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, true);
                }
            }
        }

        private UIImage ImgAquire
        {
            get
            {
                return m_imgAquire;
            }
            set
            {
                // Same ownership and memory-counting pattern as the other image setters.
                long a = 0; if (m_imgAquire != null)
                {
                    a = m_imgAquire.Bitmap.Height * m_imgAquire.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, false);
                    m_imgAquire.Dispose();
                }

                m_imgAquire = value;

                if (m_imgAquire != null)
                {
                    a = m_imgAquire.Bitmap.Height * m_imgAquire.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, true);
                }
            }
        }

        private UIImage ImgAquireShadow
        {
            get
            {
                return m_imgAquireShadow;
            }
            set
            {
                // Same ownership and memory-counting pattern as the other image setters.
                long a = 0; if (m_imgAquireShadow != null)
                {
                    a = m_imgAquireShadow.Bitmap.Height * m_imgAquireShadow.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, false);
                    m_imgAquireShadow.Dispose();
                }

                m_imgAquireShadow = value;

                if (m_imgAquireShadow != null)
                {
                    a = m_imgAquireShadow.Bitmap.Height * m_imgAquireShadow.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, true);
                }
            }
        }

        private UIImage ImgAquireSelected
        {
            get
            {
                return m_imgAquireSelected;
            }
            set
            {
                // Same ownership and memory-counting pattern; this image marks the selected data
                // point.
                long a = 0; if (m_imgAquireSelected != null)
                {
                    a = m_imgAquireSelected.Bitmap.Height * m_imgAquireSelected.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, false);
                    m_imgAquireSelected.Dispose();
                }

                m_imgAquireSelected = value;

                if (m_imgAquireSelected != null)
                {
                    a = m_imgAquireSelected.Bitmap.Height * m_imgAquireSelected.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, true);
                }
            }
        }

        private UIImage ImgAddNew
        {
            get
            {
                return m_imgAddNew;
            }
            set
            {
                // Same ownership and memory-counting pattern; this is the add button in its normal
                // state.
                long a = 0; if (m_imgAddNew != null)
                {
                    a = m_imgAddNew.Bitmap.Height * m_imgAddNew.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, false);
                    m_imgAddNew.Dispose();
                }

                m_imgAddNew = value;

                if (m_imgAddNew != null)
                {
                    a = m_imgAddNew.Bitmap.Height * m_imgAddNew.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, true);
                }
            }
        }

        private UIImage ImgAddNewPressed
        {
            get
            {
                return m_imgAddNewPressed;
            }
            set
            {
                // Same ownership and memory-counting pattern; this is the add button while
                // pressed.
                long a = 0; if (m_imgAddNewPressed != null)
                {
                    a = m_imgAddNewPressed.Bitmap.Height * m_imgAddNewPressed.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, false);
                    m_imgAddNewPressed.Dispose();
                }

                m_imgAddNewPressed = value;

                if (m_imgAddNewPressed != null)
                {
                    a = m_imgAddNewPressed.Bitmap.Height * m_imgAddNewPressed.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, true);
                }
            }
        }

        private UIImage ImgSetting
        {
            get
            {
                return m_imgSetting;
            }
            set
            {
                // Same ownership and memory-counting pattern for the settings icon.
                long a = 0; if (m_imgSetting != null)
                {
                    a = m_imgSetting.Bitmap.Height * m_imgSetting.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, false);
                    m_imgSetting.Dispose();
                }

                m_imgSetting = value;

                if (m_imgSetting != null)
                {
                    a = m_imgSetting.Bitmap.Height * m_imgSetting.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, true);
                }
            }
        }

        private UIImage ImgPlateauLevel
        {
            get
            {
                return m_imgPlateauLevel;
            }
            set
            {
                // Same ownership and memory-counting pattern for the plateau handle.
                long a = 0; if (m_imgPlateauLevel != null)
                {
                    a = m_imgPlateauLevel.Bitmap.Height * m_imgPlateauLevel.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, false);
                    m_imgPlateauLevel.Dispose();
                }

                m_imgPlateauLevel = value;

                if (m_imgPlateauLevel != null)
                {
                    a = m_imgPlateauLevel.Bitmap.Height * m_imgPlateauLevel.Bitmap.Width * 3;
                    Core.DebugMode.Instance.SetGraphicMemory(a, true);
                }
            }
        }

        public bool bDrawBubble
        {
            get
            {
                return m_DrawBubble;
            }
            // Lets outside code switch bubble and lead-in drawing on and off; DrawThermalStatus
            // reads it on each call.
            set
            {
                m_DrawBubble = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return m_readonly;
            }
            set
            {
                // EnableSelectItem follows the opposite of the value on every assignment, but the
                // repaint happens only on a change.
                EnableSelectItem = !value;
                if (m_readonly != value)
                {
                    m_readonly = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Returns an element's ramp start level and plateau level, scaled to pixels above the
        /// baseline. The start is the previous element's temperature; for a first element it is the
        /// previous segment's last temperature, skipping one placeholder, or the default
        /// temperature at the start of the list. With resolution 2, axis minimum 20, a previous 60
        /// °C and this element at 95 °C, the outputs are 80 and 150.
        /// </summary>
        private void GetScaledStartEndTemperature(int segment, int element, out double dbScaledStartTemp, out double dbScaledEndTemp)
        {
            double startTemp = 0;
            var segmentInfo = Items[segment];

            if (element == 0)
            {
                if (segment == 0)
                {
                    startTemp = m_defaultTemperature;
                }
                else
                {
                    var prevSegmentInfo = Items[segment - 1];
                    if (prevSegmentInfo.IsNewSegment)
                    {
                        if (segment - 1 == 0)
                        {
                            startTemp = m_defaultTemperature;
                        }
                        else
                        {
                            prevSegmentInfo = Items[segment - 2];
                            startTemp = prevSegmentInfo.SegmentContent.Last().m_dblTemperature;
                        }
                    }
                    else
                    {
                        startTemp = prevSegmentInfo.SegmentContent.Last().m_dblTemperature;
                    }
                }
            }
            else
            {
                startTemp = segmentInfo.SegmentContent[element -1].m_dblTemperature;
            }
            dbScaledStartTemp = m_dblResolution * (startTemp - m_minTemperature);
            dbScaledEndTemp = m_dblResolution * (segmentInfo.SegmentContent[element].m_dblTemperature - m_minTemperature);
        }


        /// <summary>
        /// Maps a content x to a segment index by adding up widths. A negative x gives 0, and an x
        /// past DisplayWidth gives the last index. With widths 280, 140 and 420, x 300 passes the
        /// first total of 280 and falls under 420, giving 1.
        /// </summary>
        private int GetItemIndex(int leftOffset)
        {
            if (leftOffset < 0)
            {
                return 0;
            }
            else if (leftOffset > DisplayWidth)
            {
                return ItemCount - 1;
            }

            int totalWidth = 0;
            for (int i = 0; i < ItemCount; i++)
            {
                totalWidth += (m_items[i].IsNewSegment) ? m_subsegmentWidth : m_items[i].SegmentContent.Count * m_subsegmentWidth;
                if (leftOffset < totalWidth)
                {
                    return i;
                }
            }
            return ItemCount - 1;
        }

        /// <summary>
        /// Content x of a segment's left edge. Passing ItemCount returns the total width, which the
        /// cursor tracker uses for the slot after the last segment.
        /// </summary>
        private int GetItemXLocation(int index)
        {
            int totalWidth = 0;
            for (int i = 0; i < index; i++)
            {
                if(m_items[i].IsNewSegment)
                {
                    totalWidth += m_subsegmentWidth;
                }
                else
                {
                    totalWidth += m_items[i].SegmentContent.Count * m_subsegmentWidth;
                }
            }
            return totalWidth;
        }

        /// <summary>
        /// Placeholders are one element wide; real segments are one width per element.
        /// </summary>
        private int GetItemWidth(int index)
        {
            return (Items[index].IsNewSegment) ? m_subsegmentWidth : m_subsegmentWidth * Items[index].SegmentContent.Count;
        }

        /// <summary>
        /// Converts "h:m:s" to seconds: "01:02:03" gives 3600 + 120 + 3 = 3723. Fields after the
        /// third are ignored, and on failure it logs and returns 0.
        /// </summary>
        private int TimespanToTotalSeconds(string time)
        {
            try
            {
                string[] units = time.Split(new char[] { ':', '.' });
                return (Int32.Parse(units[0]) * 3600 + Int32.Parse(units[1]) * 60 + Int32.Parse(units[2]));
            }
            catch (Exception e)
            {
                HandleException.Process("UIThermalProfile.cs - TImespanToTotalSeconds() : " + e.Message);
                return 0;
            }
        }

        /// <summary>
        /// With the fixed color off, 45 °C gives ceil(1.5) = 2, the third color. Temperatures from
        /// just above 30 °C up to 40 °C give index 1, and the index reaches 6 at 90 °C.
        /// </summary>
        private Color TemperatureToColor(double temperature)
        {
            try
            {
                if (m_FixedBubbleColor)
                {
                    return Color.Yellow;
                }

                if (temperature <= 30)
                {
                    return m_temperatureColor[0];
                }

                if (temperature > 90)
                {
                    return m_temperatureColor.Last();
                }

                return m_temperatureColor[Convert.ToInt32(Math.Ceiling((temperature - 30) / 10))];
            }
            catch (Exception e)
            {
                HandleException.Process("UIThermalProfile.cs - TemperatureToColor() - (" + this.Name + "): " +
                    e.Message + ", StackTrace: " + e.StackTrace);
                return Color.Empty;
            }
        }

        /// <summary>
        /// Evaluates the straight line through the two points at xLoc: through (0,0) and (10,20), x
        /// 5 gives 10.
        /// </summary>
        private int CalculateYLocOnLine(Point point1, Point point2, int xLoc)
        {
            double slope = ((double)point2.Y - (double)point1.Y) / (double)(point2.X - point1.X);
            double constVal = (double)point1.Y - (slope * (double)point1.X);
            return (int)((slope * (double)xLoc) + constVal);
        }

        /// <summary>
        /// Builds a rotated font from a LOGFONT. A negative height requests the character height,
        /// scaled by DPI/96, so 12 at 192 DPI becomes -24; escapement and orientation are in tenths
        /// of a degree, so 90 becomes 900. Returns null on failure.
        /// </summary>
        private static Font CreateRotatedFont(string fontname, int height, int angleInDegrees, Graphics g)
        {
            try
            {
                Microsoft.WindowsCE.Forms.LogFont lf = new Microsoft.WindowsCE.Forms.LogFont();

                lf.Height = (int)(-1 * height * g.DpiY / 96);
                lf.FaceName = fontname;
                lf.Escapement = angleInDegrees * 10;
                lf.Orientation = lf.Escapement;
                lf.CharSet = Microsoft.WindowsCE.Forms.LogFontCharSet.Default;
                lf.OutPrecision = Microsoft.WindowsCE.Forms.LogFontPrecision.Default;
                lf.ClipPrecision = Microsoft.WindowsCE.Forms.LogFontClipPrecision.Default;
                lf.Quality = Microsoft.WindowsCE.Forms.LogFontQuality.Default;
                lf.PitchAndFamily = Microsoft.WindowsCE.Forms.LogFontPitchAndFamily.Default;

                return lf.ToFont();
            }
            catch (Exception e)
            {
                HandleException.Process("UIThermalProfile.cs - CreateRotatedFont(): " +
                    e.Message + ", StackTrace: " + e.StackTrace);
                return null;
            }
        }

        #region UI Events

        public void SetDragItem(Control form)
        {
            // Defaults to text style and top-left alignment.
            SetDragItem(form, PopupItemStyle.SHOW_TEXT, PopupItemAlignment.LEFT_TOP);
        }

        public void SetDragItem(Control form, PopupItemStyle style)
        {
            SetDragItem(form, style, PopupItemAlignment.LEFT_TOP);
        }

        /// <summary>
        /// Only a draggable control starts a drag, handing a 40 px square layer in its background
        /// color to the drag controller; errors are logged.
        /// </summary>
        public void SetDragItem(Control form, PopupItemStyle style, PopupItemAlignment alignment)
        {
            // UI drag layer
            try
            {
                if (this.UIDraggable)
                {
                    UILayer.UILayer layer = new UILayer.UILayer(null, Size.Empty, LAlignment.CENTER, null, null, null);
                    layer.Size = new Size(40, 40);
                    layer.BackColor = this.BackColor;
                    DragDropController.Instance.ActivateDrag(this, layer, alignment);
                }
            }
            catch (Exception ex)
            {
                HandleException.Process("UIThermalProfile.cs - SetDragItem() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }

        public override void OnItemDropped(object sender)
        {
            // Subscribers are notified before the base drop handling.
            if (OnDrop != null)
                OnDrop(sender, null);

            base.OnItemDropped(sender);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Any running horizontal auto-scroll stops when focus leaves.
            StopAutoScrollHorizontal();

            if (LostFocus != null)
                LostFocus(this, null);

            base.OnLostFocus(e);
        }

        // TEMPERATURE, TIME, CYCLE
        private void TextBox_UITextLostFocus(object sender, EventArgs e)
        {
            // Commits the open inline edit after checking it. All three boxes land here, and
            // m_textboxArgs says which one was edited. The handler ends by repainting and clearing
            // m_textboxArgs, so a second lost-focus does nothing.
            try
            {
                if (m_textboxArgs == null)
                    return;

                var segment = Items[m_textboxArgs.SelectedIndex];

                if (m_textboxArgs.IsTimePressed)
                {
                    int selectedTotalTime = 0;
                    if (timeTextBox.MainText != "")
                    {
                        try
                        {
                            // Each of the three fields may have at most two digits, with hours up
                            // to 23 and minutes and seconds up to 59. Anything else, including a
                            // parse failure, leaves 0, which then fails the minimum check.
                            string[] units = timeTextBox.MainText.Split(new char[] { ':', '.' });
                            if ((units[0].Length <= 2 && Int32.Parse(units[0]) <= 23) &&
                            (units[1].Length <= 2 && Int32.Parse(units[1]) <= 59) &&
                            (units[2].Length <= 2 && Int32.Parse(units[2]) <= 59))
                            {
                                selectedTotalTime = TimespanToTotalSeconds(timeTextBox.MainText);
                            }
                        }
                        catch { }
                    }

                    // Elements collecting plateau data need the longer minimum. With the defaults,
                    // "00:00:02" is rejected there but accepted elsewhere.
                    min_time = (segment.SegmentContent[m_textboxArgs.SelectedSubSegmentIndex].AquiredData == UIThermalProfileSegment.DataAquireType.PLATEAU) ? this.MinTimeDataCollection : this.MinTimeNormal;

                    // The lower bound is inclusive and MaxTime is exclusive, so with the default
                    // 65535 s is rejected.
                    if (selectedTotalTime >= min_time && selectedTotalTime < this.MaxTime)
                    {
                        segment.SegmentContent[m_textboxArgs.SelectedSubSegmentIndex].m_dlbTime = TimespanToTotalSeconds(timeTextBox.MainText);
                        SegmentClick(this, new ThermalProfileClickedEventArgs()
                        {
                            ChangingAttribure = AttributeType.DURATION,
                            SelectedSegment = m_textboxArgs.SelectedIndex,
                            SelectedSubSegment = m_textboxArgs.SelectedSubSegmentIndex
                        });
                    }
                    else
                    {
                        // In debug mode an out-of-range duration is still stored and reported.
                        if (!DebugMode.Instance.isDebugMode)
                        {
                            if (InvalidDuration != null)
                                InvalidDuration(this, null);
                        }
                        else
                        {
                            segment.SegmentContent[m_textboxArgs.SelectedSubSegmentIndex].m_dlbTime = TimespanToTotalSeconds(timeTextBox.MainText);
                            SegmentClick(this, new ThermalProfileClickedEventArgs()
                            {
                                ChangingAttribure = AttributeType.DURATION,
                                SelectedSegment = m_textboxArgs.SelectedIndex,
                                SelectedSubSegment = m_textboxArgs.SelectedSubSegmentIndex
                            });
                        }
                    }
                    timeTextBox.UIVisible = false;
                }
                else if (m_textboxArgs.IsTemperaturePressed)
                {
                    double selectedTemp = 0;
                    if (txtBox.MainText != "")
                    {
                        try
                        {
                            // Unparsable text leaves 0, which fails both ranges with the default
                            // limits.
                            selectedTemp = Double.Parse(txtBox.MainText);
                        }
                        catch { }
                    }

                    if (segment.Type == UIThermalProfileSegment.SegmentType.Melt)
                    {
                        if (selectedTemp >= this.MinMeltTemperature && selectedTemp <= this.MaximumMeltTemperature)
                        {
                            segment.SegmentContent[m_textboxArgs.SelectedSubSegmentIndex].m_dblTemperature = selectedTemp;
                            SegmentClick(this, new ThermalProfileClickedEventArgs()
                            {
                                ChangingAttribure = AttributeType.TEMPERATURE,
                                SelectedSegment = m_textboxArgs.SelectedIndex,
                                SelectedSubSegment = m_textboxArgs.SelectedSubSegmentIndex
                            });
                        }
                        else
                        {
                            if (InvalidTemperature != null)
                                InvalidTemperature(this, new ThermalProfileClickedEventArgs() { SelectedSegment = m_textboxArgs.SelectedIndex });
                        }
                    }
                    else
                    {
                        if (selectedTemp >= this.MinTemperature && selectedTemp <= this.MaximumTemperature)
                        {
                            segment.SegmentContent[m_textboxArgs.SelectedSubSegmentIndex].m_dblTemperature = selectedTemp;
                            SegmentClick(this, new ThermalProfileClickedEventArgs()
                            {
                                ChangingAttribure = AttributeType.TEMPERATURE,
                                SelectedSegment = m_textboxArgs.SelectedIndex,
                                SelectedSubSegment = m_textboxArgs.SelectedSubSegmentIndex
                            });
                        }
                        else
                        {
                            if (InvalidTemperature != null)
                                InvalidTemperature(this, new ThermalProfileClickedEventArgs() { SelectedSegment = m_textboxArgs.SelectedIndex });
                        }
                    }
                    txtBox.UIVisible = false;
                }
                else if (m_textboxArgs.IsCyclePressed)
                {
                    int selectedCycle = 0;
                    if (cycleTxtBox.MainText != "")
                    {
                        try
                        {
                            selectedCycle = Int32.Parse(cycleTxtBox.MainText);
                        }
                        catch { }
                    }

                    // With the defaults, melt segments allow exactly 1 cycle and other segments up
                    // to 50.
                    max_cycle = (segment.Type == UIThermalProfileSegment.SegmentType.Melt) ?
                                this.MaxCycleMeltSegment : this.MaxCycleNormal;

                    if (selectedCycle >= this.MinCycle && selectedCycle <= max_cycle)
                    {
                        segment.CycleCount = selectedCycle;
                        SegmentClick(this, new ThermalProfileClickedEventArgs()
                        {
                            ChangingAttribure = AttributeType.CYCLE,
                            SelectedSegment = m_textboxArgs.SelectedIndex
                        });
                    }
                    else
                    {
                        if (InvalidCycle != null)
                            InvalidCycle(this, null);
                    }
                    cycleTxtBox.UIVisible = false;
                }
                // Repaint, so that labels and ramps that depend on the edited value move to their
                // new positions.
                Refresh(); // other segment duration info positions update
                m_textboxArgs = null;
            }
            catch (Exception ex)
            {
                HandleException.Process("UIThermalProfile.cs - TextBox_UITextLostFocus() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Enter moves focus to the control, making the text box lose focus and commit its value.
        /// </summary>
        private void textbox_pressed(object sender, EventArgs e)
        {
            KeyPressEventArgs key = (KeyPressEventArgs)e;
            if (key.KeyChar == '\r')
            {
                this.Focus();
            }
        }

        #endregion

        /// <summary>
        /// Draws the drop cursor at the nearest segment boundary: past the middle of a segment it
        /// moves to the next boundary. The bar is drawn directly on screen, and within a quarter
        /// element of either side the view scrolls by a quarter element, 35 px for 140 px elements.
        /// </summary>
        private void trackCursorTimer_Tick(object sender, EventArgs e)
        {
            m_cursorPosition = PointToClient(Control.MousePosition);

            int index = GetItemIndex(leftOffset + m_cursorPosition.X);
            int xLoc = -LeftOffset + GetItemXLocation(index);

            if (m_cursorPosition.X > xLoc + GetItemWidth(index) / 2)
            {
                xLoc = -LeftOffset + GetItemXLocation(++index);
            }

            using (Graphics graphics = CreateGraphics())
            {
                graphics.FillRectangle(cursorBrush, xLoc - 1, MARGIN_Y,
                    3, ClientSize.Height - 2 * MARGIN_Y);
            }

            InsertCursorIndex = index;

            if (m_cursorPosition.X > ClientRectangle.Right - m_subsegmentWidth / 4)
            {
                LeftOffset += m_subsegmentWidth / 4;
            }
            else if (m_cursorPosition.X < ClientRectangle.Left + m_subsegmentWidth / 4)
            {
                LeftOffset -= m_subsegmentWidth / 4;
            }
        }

        private void blinkingTimer_Tick(object sender, EventArgs e)
        {
            // Each toggle triggers a full repaint so the bubble appears or disappears.
            m_thermalBubbleOn = !m_thermalBubbleOn;
            Refresh();
        }

        #region Register Events
        
        public override void RegisterEvent(string cName, string cFormName)
        {
            // Names follow "form.control.Event", so each instance publishes its events under
            // distinct keys.
            m_lostFocusEventString = cFormName + "." + this.Name + ".LostFocus";
            m_mouseEnterEventString = cFormName + "." + this.Name + ".MouseEnter";
            m_mouseLeaveEventString = cFormName + "." + this.Name + ".MouseLeave";
            m_onDropEventString = cFormName + "." + this.Name + ".OnDrop";
            m_segmentClickEventString = cFormName + "." + this.Name + ".SegmentClick";
            m_InvalidDuration = cFormName + "." + this.Name + ".InvalidDuration";
            m_InvalidCycle = cFormName + "." + this.Name + ".InvalidCycle";
            m_InvalidTemperature = cFormName + "." + this.Name + ".InvalidTemperature";
            CEventBroker.getInstance().AddPublication(m_lostFocusEventString, this, ref this.LostFocus);
            CEventBroker.getInstance().AddPublication(m_mouseEnterEventString, this, ref this.MouseEnter);
            CEventBroker.getInstance().AddPublication(m_mouseLeaveEventString, this, ref this.MouseLeave);
            CEventBroker.getInstance().AddPublication(m_onDropEventString, this, ref this.OnDrop);
            CEventBroker.getInstance().AddPublication(m_segmentClickEventString, this, ref this.SegmentClick);
            CEventBroker.getInstance().AddPublication(m_InvalidDuration, this, ref this.InvalidDuration);
            CEventBroker.getInstance().AddPublication(m_InvalidCycle, this, ref this.InvalidCycle);
            CEventBroker.getInstance().AddPublication(m_InvalidTemperature, this, ref this.InvalidTemperature);

            base.RegisterEvent(cName, cFormName);
        }

        public override void UnRegisterEvents()
        {
            // Uses the names stored by RegisterEvent, so both must run on the same instance.
            CEventBroker.getInstance().RemovePublication(m_lostFocusEventString, this, ref this.LostFocus);
            CEventBroker.getInstance().RemovePublication(m_mouseEnterEventString, this, ref this.MouseEnter);
            CEventBroker.getInstance().RemovePublication(m_mouseLeaveEventString, this, ref this.MouseLeave);
            CEventBroker.getInstance().RemovePublication(m_onDropEventString, this, ref this.OnDrop);
            CEventBroker.getInstance().RemovePublication(m_segmentClickEventString, this, ref this.SegmentClick);
            CEventBroker.getInstance().RemovePublication(m_InvalidDuration, this, ref this.InvalidDuration);
            CEventBroker.getInstance().RemovePublication(m_InvalidCycle, this, ref this.InvalidCycle);
            CEventBroker.getInstance().RemovePublication(m_InvalidTemperature, this, ref this.InvalidTemperature);
            base.UnRegisterEvents();
        }

        #endregion

        public override void DisposeBackgroundImage()
        {
            // Drops the cache and resets scroll delta and selection, so the next paint draws every
            // visible segment.
            DeltaX = 0;
            SelectedIndex = -1;
            BmpBackground = null;
            base.DisposeBackgroundImage();
        }

        protected override void UIBaseDisposing()
        {
            // Disposal started by the base class runs this control's full Dispose.
            Dispose();
        }

        /// <summary>
        /// Releases everything the constructor created. GDI handles go first, images go through
        /// their setters to keep the memory counter right, timers are stopped and unhooked before
        /// disposal, text box handlers are detached before the boxes are disposed, and broker
        /// publications are removed before the base Dispose.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                GDI.DeleteObject(hbrTitle);
                GDI.DeleteObject(hbrSegment);
                GDI.DeleteObject(hbrSegment_Highlighted);
                GDI.DeleteObject(hbrTitle_Highlighted);
                GDI.DeleteObject(hPTitle);
                GDI.DeleteObject(hPTitle_Highlighted);
                BmpBackground = null;
                ImgAquire = null;
                ImgAquireShadow = null;
                ImgAquireSelected = null;
                ImgAddNew = null;
                ImgAddNewPressed = null;
                ImgRemoveButton = null;
                ImgSetting = null;
                ImgPlateauLevel = null;

                if (m_trackCursorTimer != null)
                {
                    // Stopped before the handler is detached and the timer disposed, so no further
                    // tick reaches a half-disposed control.
                    m_trackCursorTimer.Enabled = false;
                    m_trackCursorTimer.Tick -= new EventHandler(trackCursorTimer_Tick);
                    m_trackCursorTimer.Dispose();
                    m_trackCursorTimer = null;
                }

                if (m_blinkingTimer != null)
                {
                    m_blinkingTimer.Enabled = false;
                    m_blinkingTimer.Tick -= new EventHandler(blinkingTimer_Tick);
                    m_blinkingTimer.Dispose();
                    m_blinkingTimer = null;
                }

                // Handlers are removed before the text boxes are disposed.
                txtBox.UITextLostFocus -= new EventHandler(TextBox_UITextLostFocus);
                txtBox.UITextKeyPressed -= new EventHandler(textbox_pressed);
                cycleTxtBox.UITextLostFocus -= new EventHandler(TextBox_UITextLostFocus);
                cycleTxtBox.UITextKeyPressed -= new EventHandler(textbox_pressed);
                timeTextBox.UITextLostFocus -= new EventHandler(TextBox_UITextLostFocus);
                timeTextBox.UITextKeyPressed -= new EventHandler(textbox_pressed);
                txtBox.Dispose();
                cycleTxtBox.Dispose();
                timeTextBox.Dispose();
                strAlignCenter.Dispose();
                strAlignNear.Dispose();
                strAlignFar.Dispose();

                rampPen.Dispose();
                rampDashedPen.Dispose();
                plateauBrush.Dispose();
                dividerPen.Dispose();
                dividerDashedPen.Dispose();
                cycleTitleBrush.Dispose();
                titleTextBrush.Dispose();
                bubbleBrush.Dispose();
                backColorBrush.Dispose();
                blackPen.Dispose();
                cursorBrush.Dispose();
                blackBrush.Dispose();

                // The font is shared with the properties object, which also loses it here.
                if (m_fontTextNormal != null)
                {
                    m_fontTextNormal.Dispose();
                }

                UnRegisterEvents();
                base.Dispose();
            }
            catch (Exception ex)
            {
                HandleException.Process("UIThermalProfile.cs - Dispose() - (" + this.Name + "): " +
                    ex.Message + ", StackTrace: " + ex.StackTrace);
            }
        }
    }
}
