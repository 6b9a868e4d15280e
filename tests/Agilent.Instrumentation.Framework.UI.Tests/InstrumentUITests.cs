using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using Agilent.Instrumentation.Framework.RemoteInterface.Tests;
using Xunit;

namespace Agilent.Instrumentation.Framework.UI.Tests
{
    /// <summary>
    /// The controls of 069 in the example's form: driven by touches, selection and typing, their events reach the
    /// event broker; the remote server of 072 answers for them over a socket on 127.0.0.1.
    /// </summary>
    [Collection(InstrumentUIExample.Collection)]
    public class InstrumentUITests
    {
        private readonly InstrumentUIExample example;

        public InstrumentUITests(InstrumentUIExample example)
        {
            this.example = example;
        }

        [Fact]
        public void DrivenControlsPublishTheirEventsThroughTheBroker()
        {
            string[] expected =
            {
                "event Demo.button1.Click", "event Demo.check1.StateChanged", "event Demo.radio1.StateChanged",
                "event Demo.combo1.SelectedIndexChanged", "event Demo.list1.SelectedIndexChanged",
                "event Demo.table1.SelectedIndexChanged", "event Demo.grid1.CellChanged", "event Demo.slide1.OnSlide",
                "event Demo.keyboard1.KeyPressed", "event Demo.text1.UITextChanged", "event Demo.time1.UITextChanged",
                "event Demo.profile1.SelectedIndexChanged",
                "combo1 shows 384 wells", "text1 holds Sample A"
            };
            string[] lines = example.Lines;
            foreach (string line in expected)
                Assert.Contains(line, lines);
            Assert.Contains(lines, l => l.StartsWith("built UIGraph") || l.StartsWith("built UIFileExplorer"));
            Assert.Equal(14, lines.Count(l => l.StartsWith("built ")));
            // The file explorer opened the local folder it was given and lists its files.
            Assert.Contains(lines, l => l.StartsWith("files1 lists Images|") && l.Contains("|UIChecked.png"));
        }

        [Fact]
        public void RemoteCommandsAnswerForTheFormsControls()
        {
            using (RemoteClient client = new RemoteClient(InstrumentUIExample.Port))
            {
                Assert.Equal("\n1|MainScreen\r", client.Ask("pc:1:currentloadedcontainer?"));
                Assert.Equal("\nMainScreen\r", client.Ask("pc:1:currentactivecontainer?"));
                Assert.Equal("\nDemo\r", client.Ask("pc:1:MainScreen:currentloadedname?"));
                Assert.Equal("\n\r", client.Ask("pc:1:MainScreen:currentloadeddialog?"));
                string controls = client.Ask("pc:1:MainScreen:currentcontrol?");
                Assert.StartsWith("\n", controls);
                string[] names = controls.Trim('\n', '\r').Split('|');
                Assert.True(int.Parse(names[0]) >= 14);
                Assert.Contains("profile1", names);
                Assert.StartsWith("\n", client.Ask("pc:1:MainScreen:currentvisiblycontrol?"));

                Assert.Equal("\nUIButton\r", client.Ask("pc:1:MainScreen:Demo:button1:gettype?"));
                Assert.Equal("\nTrue\r", client.Ask("pc:1:MainScreen:Demo:button1:visible?"));
                Assert.Equal("\nTrue\r", client.Ask("pc:1:MainScreen:Demo:button1:enable?"));
                Assert.Equal("\n200,200,220\r", client.Ask("pc:1:MainScreen:Demo:button1:backcolor?"));
                Assert.Equal("\ncheck1|Enable:True|Visible:True|IsChecked:True\r", client.Ask("pc:1:MainScreen:Demo:check1:getinfo?"));
                Assert.Equal("\ncombo1|Enable:True|Visible:True|Text:384 wells|ItemCount:3|Items:96 wells,384 wells,Tubes\r",
                    client.Ask("pc:1:MainScreen:Demo:combo1:getinfo?"));

                // Set a text box's text through its remote event, then read it back.
                Assert.Equal("\nACK|OK\r", client.Ask("pc:1:MainScreen:Demo:text1 event|Plate 12"));
                Assert.Equal("\nPlate 12\r", client.Ask("pc:1:MainScreen:Demo:text1:maintext?"));
                Assert.Equal("\ntext1|Enable:True|Visible:True|Text:Plate 12\r", client.Ask("pc:1:MainScreen:Demo:text1:getinfo?"));

                // A remote click reaches the button's subscribers; the tag comes back in the reply.
                int clicks = example.Count("event Demo.button1.Click");
                Assert.Equal("\nACK|OK\r", client.Ask("pc:1:MainScreen:Demo:button1 mouse"));
                example.WaitFor(l => example.Count("event Demo.button1.Click") > clicks, 10);
                Assert.Equal("\nACK|t1|OK\r", client.Ask("pc:1:MainScreen:Demo:keyboard1 mouse|7|t1"));

                // Scrolling the list and the whole screen.
                Assert.Equal("\nACK|OK\r", client.Ask("pc:1:MainScreen:Demo:list1 scrolldown"));
                Assert.Equal("\nACK|OK\r", client.Ask("pc:1:MainScreen:Demo:list1 precisionscrollup"));
            }
        }

        [Fact]
        public void ControlsAreFoundByNameAtAnyDepthOfTheContainer()
        {
            using (RemoteClient client = new RemoteClient(InstrumentUIExample.Port))
            {
                // The controls sit in the screen's main layer, two panels below the form.
                Assert.Equal("\nUIThermalProfile\r", client.Ask("pc:1:MainScreen:Demo:profile1:gettype?"));
                Assert.Equal("\nUISoftKeyboard\r", client.Ask("pc:1:MainScreen:Demo:keyboard1:gettype?"));
                // An unknown control name gives an empty answer, an unknown container an error.
                Assert.Equal("\n\r", client.Ask("pc:1:MainScreen:Demo:nosuch:gettype?"));
                Assert.Equal("\nACK|ERROR\r", client.Ask("pc:1:NoScreen:Demo:button1:gettype?"));
                // A remote event naming a control that is not loaded is dropped; the next command is answered.
                client.Send("pc:1:MainScreen:Demo:nosuch event|x");
                Assert.Equal("\nUIButton\r", client.Ask("pc:1:MainScreen:Demo:button1:gettype?"));
            }
        }

        [Fact]
        public void TheGraphsLineRunsAcrossItsPlotArea()
        {
            // graph1 (layout 270,270, 250 by 200) plots 20 points in blue; its plot area starts 50 pixels in, ends 5 before the right.
            using (Bitmap graph = example.Picture(new Rectangle(270, 270, 250, 200)))
            {
                int left = graph.Width, right = -1;
                for (int x = 0; x < graph.Width; x++)
                    for (int y = 0; y < graph.Height; y++)
                    {
                        Color c = graph.GetPixel(x, y);
                        if (c.B > 150 && c.R < 80 && c.G < 80)
                        {
                            left = Math.Min(left, x);
                            right = Math.Max(right, x);
                        }
                    }
                Assert.True(left >= 50 && right > 200, "blue from " + left + " to " + right);
            }
        }

        [Fact]
        public void RemoteScrollsMoveTheLists()
        {
            // A scroll of the whole screen drags each control; the file explorer's list (layout 10,270) is longer than it shows.
            Rectangle files = new Rectangle(10, 270, 250, 200);
            using (RemoteClient client = new RemoteClient(InstrumentUIExample.Port))
            using (Bitmap before = example.Picture(files))
            {
                string check = client.Ask("pc:1:MainScreen:Demo:check1:getinfo?");
                Assert.Equal("\nACK|OK\r", client.Ask("pc:1:MainScreen scrolldown"));
                Thread.Sleep(500);
                using (Bitmap after = example.Picture(files))
                    Assert.False(SamePicture(before, after), "the file list did not move");
                // A drag is no touch: the check box it crosses (and its mark) stays as it was.
                Assert.Equal(check, client.Ask("pc:1:MainScreen:Demo:check1:getinfo?"));
                Assert.Equal("\nACK|OK\r", client.Ask("pc:1:MainScreen scrollup"));
            }
        }

        [Fact]
        public void RemoteClicksByRowIndexSelectThatRow()
        {
            using (RemoteClient client = new RemoteClient(InstrumentUIExample.Port))
            {
                foreach (int row in new[] { 3, 0 })
                {
                    Assert.Equal("\nACK|OK\r", client.Ask("pc:1:MainScreen:Demo:list1 mouse|" + row));
                    Assert.Contains(";Index:" + row + "|", client.Ask("pc:1:MainScreen:Demo:list1:getinfo?"));
                }
                // table1 (layout 200,60) has a 24 pixel header and rows of 30; the selected row is highlighted.
                Assert.Equal("\nACK|OK\r", client.Ask("pc:1:MainScreen:Demo:table1 mouse|0"));
                Thread.Sleep(500);
                using (Bitmap table = example.Picture(new Rectangle(200, 60, 200, 120)))
                {
                    Color row0 = table.GetPixel(5, 24 + 15), row1 = table.GetPixel(5, 54 + 15), row2 = table.GetPixel(5, 84 + 15);
                    Assert.NotEqual(row2, row0);
                    Assert.Equal(row2, row1);
                }
            }
        }

        [Fact]
        public void ChangesArePushedToAClientThatAskedForThem()
        {
            using (RemoteClient client = new RemoteClient(InstrumentUIExample.Port))
            {
                client.Send("pc:1:enableresponsechanges");
                bool check = client.Ask("pc:1:MainScreen:Demo:check1:getinfo?").Contains("IsChecked:True");
                client.Send("pc:1:MainScreen:Demo:check1 event|" + !check);
                Assert.Equal(":remote:event:checkchanged:MainScreen:Demo:check1`" + !check + "\r", client.ReadReply());
                Assert.Equal("\nACK|OK\r", client.ReadReply());
                client.Send("pc:1:MainScreen:Demo:radio1 mouse");
                Assert.Equal(":remote:event:radiochanged:MainScreen:Demo:radio1 True\r", client.ReadReply());
                Assert.Equal("\nACK|OK\r", client.ReadReply());
                client.Send("pc:1:disableresponsechanges");
            }
        }

        [Fact]
        public void ATouchOnACheckOrRadioMarkActsOnItsControl()
        {
            // The marks sit at the left of check1 (layout 140,10) and radio1 (270,10); a real pointer click lands on them.
            using (RemoteClient client = new RemoteClient(InstrumentUIExample.Port))
            {
                bool check = client.Ask("pc:1:MainScreen:Demo:check1:getinfo?").Contains("IsChecked:True");
                int checks = example.Count("event Demo.check1.StateChanged"), radios = example.Count("event Demo.radio1.StateChanged");
                example.Xdo("mousemove " + (example.Form.X + 140 + 15) + " " + (example.Form.Y + 10 + 20) + " click 1");
                example.Xdo("mousemove " + (example.Form.X + 270 + 18) + " " + (example.Form.Y + 10 + 18) + " click 1");
                example.WaitFor(l => example.Count("event Demo.radio1.StateChanged") > radios, 10);
                Assert.Equal(checks + 1, example.Count("event Demo.check1.StateChanged"));
                Assert.Contains("IsChecked:" + !check + "\r", client.Ask("pc:1:MainScreen:Demo:check1:getinfo?"));
            }
        }

        private static bool SamePicture(Bitmap a, Bitmap b)
        {
            for (int x = 0; x < a.Width; x++)
                for (int y = 0; y < a.Height; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return false;
            return true;
        }
    }
}
