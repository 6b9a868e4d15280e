using System;
using System.IO;
using ComponentPro.Pdf.Forms;
using Xunit;

namespace ComponentPro.Pdf.Tests
{
    /// <summary>
    /// The button and choice fields of a loaded PDF (examples/Pdf/choices.pdf: a radio button group size with the
    /// buttons S, M (on) and L, a push button send captioned Send, a combo box country with export values (fr, France
    /// chosen), a multiple-choice list box fruit of plain options (Apple chosen) and a signature field approval),
    /// read, filled and saved.
    /// </summary>
    public class ChoiceFieldTests
    {
        public ChoiceFieldTests()
        {
            PdfTestSupport.Accept();
        }

        private static PdfImportedDocument Load()
        {
            return new PdfImportedDocument(PdfTestSupport.TreePath("examples/Pdf/choices.pdf"));
        }

        [Fact]
        public void RadioButtonPushButtonAndChoiceFieldsAreReadFilledAndSaved()
        {
            string file = Path.Combine(PdfTestSupport.NewFolder(), "chosen.pdf");
            using (PdfImportedDocument document = Load())
            {
                PdfImportedFormFieldCollection fields = document.Form.Fields;
                Assert.Equal(4, fields.Count);
                PdfImportedCheckBoxField size = (PdfImportedCheckBoxField)fields["size"];
                Assert.True(size.Items[1].Checked);
                Assert.Equal("Send", ((PdfImportedButtonField)fields["send"]).Text);
                PdfImportedChoiceField country = (PdfImportedChoiceField)fields["country"];
                Assert.Equal(new[] { "fr" }, country.SelectedValue);
                Assert.Equal("France", country.SelectedItem[0].Text);
                // Only one button of the group is on.
                size.Items[2].Checked = true;
                Assert.False(size.Items[1].Checked);
                ((PdfImportedButtonField)fields["send"]).Text = "Go";
                country.SelectedValue = new[] { "de" };
                Assert.Equal(new[] { 1 }, country.SelectedIndex);
                ((PdfImportedChoiceField)fields["fruit"]).SelectedIndex = new[] { 1, 2 };
                document.Save(file);
            }
            PdfTestSupport.Run("qpdf", "--check", file);
            // The changed fields show their new values.
            string text = PdfTestSupport.Run("pdftotext", file, "-");
            Assert.Contains("Go", text);
            Assert.Contains("Germany", text);
            Assert.Contains("Banana\nCherry", text);
            Assert.DoesNotContain("France", text);
            Assert.DoesNotContain("Apple", text);
            using (PdfImportedDocument document = new PdfImportedDocument(file))
            {
                PdfImportedFormFieldCollection fields = document.Form.Fields;
                PdfImportedCheckBoxField size = (PdfImportedCheckBoxField)fields["size"];
                Assert.Equal(new[] { false, false, true }, new[] { size.Items[0].Checked, size.Items[1].Checked, size.Items[2].Checked });
                Assert.Equal("Go", ((PdfImportedButtonField)fields["send"]).Text);
                Assert.Equal(new[] { "de" }, ((PdfImportedChoiceField)fields["country"]).SelectedValue);
                Assert.Equal(new[] { "Banana", "Cherry" }, ((PdfImportedChoiceField)fields["fruit"]).SelectedValue);
            }
        }

        [Fact]
        public void AChoiceFieldWithNoStoredAppearanceGetsOneThatShowsTheChoice()
        {
            // choices.pdf with the combo box's /AP blanked out (same length, so the cross-reference table still holds).
            string folder = PdfTestSupport.NewFolder();
            string source = Path.Combine(folder, "noap.pdf"), file = Path.Combine(folder, "chosen.pdf");
            string pdf = File.ReadAllText(PdfTestSupport.TreePath("examples/Pdf/choices.pdf"), System.Text.Encoding.GetEncoding(28591));
            File.WriteAllText(source, pdf.Replace("/AP << /N 16 0 R >>", new string(' ', 19)), System.Text.Encoding.GetEncoding(28591));
            using (PdfImportedDocument document = new PdfImportedDocument(source))
            {
                ((PdfImportedChoiceField)document.Form.Fields["country"]).SelectedValue = new[] { "de" };
                document.Save(file);
            }
            PdfTestSupport.Run("qpdf", "--check", file);
            Assert.Contains("Germany", PdfTestSupport.Run("pdftotext", file, "-"));
        }

        [Fact]
        public void ChoicesAreTheOptionsExportValuesOrTheirTexts()
        {
            using (PdfImportedDocument document = Load())
            {
                PdfImportedChoiceField country = (PdfImportedChoiceField)document.Form.Fields["country"];
                PdfImportedChoiceField fruit = (PdfImportedChoiceField)document.Form.Fields["fruit"];
                Assert.Equal("it", country.Values[2].Value);
                Assert.Equal("Italy", country.Values[2].Text);
                Assert.Equal("Cherry", fruit.Values[2].Value);
                // A value no option exports, an index past the options, or more indices than options are refused.
                Assert.Throws<ArgumentOutOfRangeException>(() => country.SelectedValue = new[] { "Italy" });
                Assert.Throws<ArgumentOutOfRangeException>(() => country.SelectedIndex = new[] { 3 });
                Assert.Throws<ArgumentOutOfRangeException>(() => fruit.SelectedIndex = new[] { 0, 1, 2, 0 });
                Assert.Equal(new[] { "fr" }, country.SelectedValue);
                // A read-only field keeps its choice.
                country.ReadOnly = true;
                country.SelectedIndex = new[] { 2 };
                Assert.Equal(new[] { 0 }, country.SelectedIndex);
            }
        }

        [Fact]
        public void AnEmptyChoiceClearsASingleStoredValue()
        {
            using (PdfImportedDocument document = Load())
            {
                PdfImportedChoiceField country = (PdfImportedChoiceField)document.Form.Fields["country"];
                country.SelectedValue = new string[0];
                Assert.Empty(country.SelectedValue);
            }
        }

        [Fact]
        public void CaptionsWithDelimitersAndCharactersBeyondLatin1AreWrittenAndReadBack()
        {
            string file = Path.Combine(PdfTestSupport.NewFolder(), "caption.pdf");
            const string caption = "Send (now) \\ \u2713";
            using (PdfImportedDocument document = Load())
            {
                ((PdfImportedButtonField)document.Form.Fields["send"]).Text = caption;
                document.Save(file);
            }
            PdfTestSupport.Run("qpdf", "--check", file);
            using (PdfImportedDocument document = new PdfImportedDocument(file))
            {
                Assert.Equal(caption, ((PdfImportedButtonField)document.Form.Fields["send"]).Text);
            }
        }
    }
}
