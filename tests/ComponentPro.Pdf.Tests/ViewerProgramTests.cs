using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ComponentPro.Windows.UI;
using WindowsFormsApplication1;
using Xunit;

namespace ComponentPro.Pdf.Tests
{
    /// <summary>
    /// Program 140: its form loads pdf-sample.pdf into the viewer, and the keys pressed in the viewer go to the
    /// form's own key handler: F5 and F6 select the next and previous match of the navigator's search text, F7 shows
    /// or hides the page list. The form runs on an STA thread under the X display in DISPLAY.
    /// </summary>
    public class ViewerProgramTests
    {
        public ViewerProgramTests()
        {
            PdfTestSupport.Accept();
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>A key pressed in the viewer: its KeyDown, which the form handles.</summary>
        private static void Press(PdfViewer viewer, Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, new object[] { new KeyEventArgs(key) });
        }

        private static void RunSta(Action body)
        {
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            Assert.True(thread.Join(60000), "The form did not finish (a message box may be open).");
            if (error != null)
            {
                throw new Exception(error.Message, error);
            }
        }

        /// <summary>
        /// The form finds its PDF at the application's base directory followed by the file name, as an exe's base
        /// directory ends with a slash; the test host's (Mono's live setup of this domain) is given its slash for the run.
        /// </summary>
        private static void RunFromBaseDirectory(Action body)
        {
            AppDomainSetup setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
            string baseDirectory = setup.ApplicationBase;
            setup.ApplicationBase = baseDirectory.TrimEnd('/') + "/";
            try
            {
                RunSta(body);
            }
            finally
            {
                setup.ApplicationBase = baseDirectory;
            }
        }

        [Fact]
        public void F5AndF6SelectTheNextAndPreviousMatchAndF7TogglesThePageList()
        {
            RunFromBaseDirectory(() =>
            {
                using (ViewerDemo form = new ViewerDemo())
                {
                    form.Show();
                    Application.DoEvents();
                    PdfViewer viewer = Field<PdfViewer>(form, "_pdfViewer1");
                    RichTextBox text = Field<RichTextBox>(viewer, "m_text");
                    Assert.Contains("This second page of the sample", viewer.Text);
                    List<int> matches = new List<int>();
                    for (int i = viewer.Text.IndexOf("sample", StringComparison.OrdinalIgnoreCase); i >= 0; i = viewer.Text.IndexOf("sample", i + 1, StringComparison.OrdinalIgnoreCase))
                    {
                        matches.Add(i);
                    }
                    Field<PdfViewerNavigator>(form, "pdfCommandBar1").SearchTextBox.Text = "sample";
                    Press(viewer, Keys.F5);
                    Assert.Equal(matches[0], text.SelectionStart);
                    Assert.Equal("Sample", viewer.SelectedText);
                    Press(viewer, Keys.F5);
                    Assert.Equal(matches[1], text.SelectionStart);
                    Press(viewer, Keys.F6);
                    Assert.Equal(matches[0], text.SelectionStart);
                    // Before the first match, the previous one is the last.
                    Press(viewer, Keys.F6);
                    Assert.Equal(matches[matches.Count - 1], text.SelectionStart);
                    // A text found nowhere keeps the selection.
                    Field<PdfViewerNavigator>(form, "pdfCommandBar1").SearchTextBox.Text = "nowhere";
                    Press(viewer, Keys.F5);
                    Assert.Equal(matches[matches.Count - 1], text.SelectionStart);
                    Assert.True(viewer.ThumbnailsVisible);
                    Press(viewer, Keys.F7);
                    Assert.False(viewer.ThumbnailsVisible);
                    Press(viewer, Keys.F7);
                    Assert.True(viewer.ThumbnailsVisible);
                    form.Close();
                }
            });
        }
    }
}
