using System;
using System.Drawing;

namespace ComponentPro.HtmlToPdf
{
    /// <summary>Contains information about the unit used to interpret page dimensions and margins.</summary>
    public enum PageSizeUnit
    {
        /// <summary>Measurement unit corresponding to one thousandth of a meter. An inch is approximately equal to 25.4 Millimeters.</summary>
        Millimeter,
        /// <summary>Measurement unit corresponding to 1/72 inch. A Point is 1/12 of a pica.</summary>
        Point,
        /// <summary>Inch-based measurement unit.</summary>
        Inch,
        /// <summary>Measurement unit corresponding to approximately 1/6 of an inch. A pica is 12 points.</summary>
        Pica,
        /// <summary>Typographic measurement unit common in Continental Europe and Russia.</summary>
        Didot,
        /// <summary>Typographic measurement unit corresponding to 12 didot points.</summary>
        Cicero,
    }

    /// <summary>Identifies when a conversion should be performed.</summary>
    [Flags]
    public enum WebPageWaitMode
    {
        /// <summary>The conversion task completes immediately when the 'load' event is fired for the web page.</summary>
        Immediately = 0,
        /// <summary>Wait a configurable interval after the web page's 'load' event is fired.</summary>
        Delay = 1,
        /// <summary>Wait until the JavaScript code on the web page sets a 'globalVariable.statusFlag.status' property to 'done'. A configurable maximum wait interval applies.</summary>
        DocumentReady = 2,
        /// <summary>Wait until the web browser engine state corresponds to the 'done' status. A configurable maximum wait interval applies.</summary>
        Manual = 4
    }
}
