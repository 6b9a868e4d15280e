using System.Globalization;
using System.Xml;
using Agilent.Instrumentation.Framework.UI.UIButton;
using Xunit;

namespace Agilent.Instrumentation.Framework.UI.Tests
{
    /// <summary>
    /// Rules of the controls' layout reading, run in this process (no control is shown: the example's tests own the
    /// display).
    /// </summary>
    [Collection(InstrumentUIExample.Collection)]
    public class ControlRulesTests
    {
        [Fact]
        public void AFractionalTextSizeIsReadAlikeInEveryCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                XmlDocument layout = new XmlDocument();
                layout.LoadXml("<control name=\"b\" text.itemcount=\"1\" text.text1.caption=\"Start\" text.text1.size=\"10.5\" />");
                UIButtonProperties p = new UIButtonProperties();
                p.InitializerThis(layout.DocumentElement, "b");
                Assert.Equal(10.5f, p.LayerTexts[0].Font.Size);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
