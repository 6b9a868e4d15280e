using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Agilent.Instrumentation.Framework.UI.Tests
{
    using Agilent.Instrumentation.Framework.Core.UIControlBase;
    using Agilent.Instrumentation.Framework.UI.UILayer;
    using Agilent.Instrumentation.Framework.UI.UIScrollListBox;
    using Agilent.Instrumentation.Framework.UI.UIScrollTable;
    using Agilent.Instrumentation.Framework.UI.UITextBox;
    using Agilent.Instrumentation.Framework.UI.UIThermalProfile;

    /// <summary>
    /// The list, table, text box and layer of 069 built in the test process from layout attributes, as a screen builds
    /// them, and the thermal profile's item strip.
    /// </summary>
    [Collection(InstrumentUIExample.Collection)]
    public class ListAndTableRulesTests
    {
        private static T Build<T>(UIPropertiesBase p, string attributes) where T : Control
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<control name=\"c1\" form=\"Test\" " + attributes + " />");
            p.InitializerThis(doc.DocumentElement, "c1");
            return (T)p.Load();
        }

        private static ItemEntry Row(string name, params string[] children)
        {
            return new ItemEntry
            {
                ItemName = name, ItemData = "", ItemRunDate = "",
                ItemChild = children.Length == 0 ? null : children.Select(c => Row(c)).ToList()
            };
        }

        [Fact]
        public void ExpandingARowOfANewTreeShowsItsOwnChildren()
        {
            UIScrollTable table = Build<UIScrollTable>(new UIScrollTableProperties(), "control.size=\"200,150\" column.itemcount=\"1\" column.item1.label=\"Run\"");
            table.AddItem(Row("Old", "old child"), 0);
            table.ClearList();
            // Two runs of the same name: the second one is expanded.
            table.AddItem(Row("Run", "first child"), 0);
            table.AddItem(Row("Run", "second child"), 0);
            table.SelectedIndex = 1;
            table.ExpandSelectedItem();
            Assert.Equal(new[] { "[+]Run", "[-]Run", "second child" }, table.Items.Select(r => r[0].Trim()).ToArray());
        }

        private class Strip : UIThermalProfileBase<int>
        {
            public Rectangle HBar { get { return HScrollBar.Bounds; } }
            public Color TextOn(Color back) { return CalcTextColor(back); }
        }

        [Fact]
        public void AListItemKeepsItsSubtext()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<control name=\"c1\" form=\"Test\" listitem.itemcount=\"1\" listitem.item1.caption=\"Run 1\" " +
                "listitem.item1.subtextitemcount=\"1\" listitem.item1.subtext1.caption=\"12 steps\" />");
            UIScrollListBoxProperties p = new UIScrollListBoxProperties();
            p.InitializerThis(doc.DocumentElement, "c1");
            Assert.Equal("Run 1", p.ListBoxItems[0].MainText);
            Assert.Equal("12 steps", p.ListBoxItems[0].SubText1);
        }

        [Fact]
        public void AStripWithMoreItemsThanFitShowsItsScrollBarAtTheBottom()
        {
            using (Strip strip = new Strip { ItemWidth = 50 })
            {
                strip.Items.AddRange(Enumerable.Range(0, 10));
                strip.Size = new Size(200, 150);
                Assert.Equal(new Rectangle(1, 150 - 34 - 1, 199, 34), strip.HBar);
            }
        }

        [Fact]
        public void AStripWritesBlackOnWhiteAndWhiteOnBlack()
        {
            using (Strip strip = new Strip())
            {
                Assert.Equal(Color.Black, strip.TextOn(Color.White));
                Assert.Equal(Color.White, strip.TextOn(Color.Black));
            }
        }

        [Fact]
        public void ATableRowWithoutAValueStillLoads()
        {
            UIScrollTable table = Build<UIScrollTable>(new UIScrollTableProperties(),
                "control.size=\"200,150\" column.itemcount=\"1\" column.item1.label=\"Step\" listitem.itemcount=\"2\" listitem.item2.value=\"Extend\"");
            Assert.Equal(new[] { "", "Extend" }, table.Items.Select(r => r[0]).ToArray());
        }

        [Fact]
        public void ADoubleWithoutADecimalLimitKeepsItsDecimals()
        {
            UITextBox box = Build<UITextBox>(new UITextBoxProperties(), "control.size=\"180,40\" textbox.inputbox.size=\"120,30\" textbox.inputbox.border=\"FixedSingle,1,0x000000\" textbox.inputbox.type=\"double,8\"");
            box.MainText = "12.345";
            Assert.Equal("12.345", box.MainText);
        }

        [Fact]
        public void TextSetAfterTheHintIsTurnedOffIsKept()
        {
            UITextBox box = Build<UITextBox>(new UITextBoxProperties(), "control.size=\"180,40\" textbox.inputbox.size=\"120,30\" textbox.inputbox.border=\"FixedSingle,1,0x000000\" textbox.watermark=\"true\" textbox.hint=\"Name\"");
            box.SetWatermark(false);
            box.MainText = "Plate 7";
            Assert.Equal("Plate 7", box.MainText);
        }

        [Fact]
        public void CentredTextInABoxNarrowerThanOneCharacterIsPainted()
        {
            Exception error = null;
            Thread ui = new Thread(() =>
            {
                try
                {
                    // Painted into a picture: a form shown here could cover the example's window on its display.
                    UILayer layer = Build<UILayer>(new UILayerProperties(), "control.size=\"60,60\" text.itemcount=\"1\" text.text1.caption=\"ab\" " +
                        "text.text1.multiline=\"true\" text.text1.valignment=\"center\" text.text1.location=\"0,0\" text.text1.textboxsize=\"2,40\"");
                    using (Bitmap picture = new Bitmap(60, 60))
                        layer.DrawToBitmap(picture, new Rectangle(0, 0, 60, 60));
                }
                catch (Exception e)
                {
                    error = e;
                }
            }) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(30000), "painting does not end");
            Assert.Null(error);
        }
    }
}
