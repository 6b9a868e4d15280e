using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ComponentPro.Licensing.Word;
using Xunit;

namespace ComponentPro.Word.Tests
{
    /// <summary>
    /// Program 077 (AppendDocument) as a person starts it: its form shows its title, intro and the two documents of
    /// WordCommonData, and its Generate button, with the licence check as the unit ships it (the blank key), ends in
    /// the error box telling of the refusal. The form runs on an STA thread under the X display in DISPLAY.
    /// </summary>
    public class SampleProgramTests
    {
        private static readonly FieldInfo LicenceState =
            typeof(UltimateLicenseManager).GetField("s_state", BindingFlags.NonPublic | BindingFlags.Static);

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void AppendDocumentsGenerateShowsTheLicenceRefusal()
        {
            object saved = LicenceState.GetValue(null);
            // Not checked yet: the check runs as in a program just started.
            LicenceState.SetValue(null, -1);
            string message = null;
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (var form = new ComponentPro.Samples.MyMainForm())
                    {
                        form.Show();
                        Application.DoEvents();
                        Assert.Equal("Append Document", form.Text);
                        Assert.EndsWith("WordCommonData\\Test Document.doc", Field<System.Windows.Forms.TextBox>(form, "txtFirstFileName").Text);
                        Assert.EndsWith("WordCommonData\\Test Document 2.docx", Field<System.Windows.Forms.TextBox>(form, "txtSecondFileName").Text);
                        // The error box is read and closed as a user would (Mono's message box keeps its text in
                        // msgbox_text).
                        var timer = new System.Windows.Forms.Timer { Interval = 300 };
                        timer.Tick += (sender, e) =>
                        {
                            foreach (System.Windows.Forms.Form box in Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f != form).ToArray())
                            {
                                FieldInfo text = box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                                message = box.Text + ": " + (text == null ? null : text.GetValue(box));
                                box.Close();
                            }
                        };
                        timer.Start();
                        Field<System.Windows.Forms.Button>(form, "btnGenerate").PerformClick();
                        timer.Stop();
                        form.Close();
                    }
                }
                catch (Exception ex) { error = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            try
            {
                thread.Start();
                Assert.True(thread.Join(60000), "The form did not finish (a message box may be open).");
            }
            finally
            {
                LicenceState.SetValue(null, saved);
            }
            if (error != null)
                throw new Exception(error.Message, error);
            Assert.Equal("Error: Your license key for ComponentPro Word is expired or used for an older version.", message);
        }
    }
}
