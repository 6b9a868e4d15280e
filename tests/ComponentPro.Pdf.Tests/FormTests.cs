using System.Drawing;
using System.IO;
using System.Reflection;
using ComponentPro.Pdf.Forms;
using Xunit;

namespace ComponentPro.Pdf.Tests
{
    /// <summary>
    /// The form fields of a loaded PDF (examples/Pdf/form.pdf: text boxes name, city (read-only) and address.street
    /// (its type inherited), check boxes agree and notice (no AS: its value names its on state) and a check box group
    /// colour with the widgets Red and Blue), read,
    /// filled and saved.
    /// </summary>
    public class FormTests
    {
        public FormTests()
        {
            PdfTestSupport.Accept();
        }

        private static PdfImportedDocument Load()
        {
            return new PdfImportedDocument(PdfTestSupport.TreePath("examples/Pdf/form.pdf"));
        }

        /// <summary>The field's PDF dictionary, read by reflection (the object model is internal).</summary>
        private static PdfSharp.Pdf.PdfDictionary FieldDictionary(PdfImportedField field)
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            object dictionary = typeof(PdfImportedField).GetProperty("DictionaryObject", flags).GetValue(field);
            return (PdfSharp.Pdf.PdfDictionary)dictionary.GetType().GetProperty("Dictionary", flags).GetValue(dictionary);
        }

        [Fact]
        public void FieldsAreReadFilledAndSaved()
        {
            string file = Path.Combine(PdfTestSupport.NewFolder(), "filled.pdf");
            using (PdfImportedDocument document = Load())
            {
                PdfImportedFormFieldCollection fields = document.Form.Fields;
                Assert.Equal(6, fields.Count);
                Assert.Equal("Ada", ((PdfImportedTextBoxField)fields["name"]).Text);
                Assert.False(((PdfImportedCheckBoxField)fields["agree"]).Checked);
                ((PdfImportedTextBoxField)fields["name"]).Text = "Grace";
                ((PdfImportedTextBoxField)fields["address.street"]).Text = "Main St";
                ((PdfImportedCheckBoxField)fields["agree"]).Checked = true;
                document.Save(file);
            }
            PdfTestSupport.Run("qpdf", "--check", file);
            string text = PdfTestSupport.Run("pdftotext", file, "-");
            Assert.Contains("Grace", text);
            Assert.Contains("Main St", text);
            using (PdfImportedDocument document = new PdfImportedDocument(file))
            {
                Assert.Equal("Grace", ((PdfImportedTextBoxField)document.Form.Fields["name"]).Text);
                Assert.Equal("Main St", ((PdfImportedTextBoxField)document.Form.Fields["address.street"]).Text);
                Assert.True(((PdfImportedCheckBoxField)document.Form.Fields["agree"]).Checked);
            }
        }

        [Fact]
        public void ReadOnlyFieldsKeepTheirValue()
        {
            using (PdfImportedDocument document = Load())
            {
                PdfImportedTextBoxField city = (PdfImportedTextBoxField)document.Form.Fields["city"];
                Assert.True(city.ReadOnly);
                city.Text = "Rome";
                Assert.Equal("Paris", city.Text);
                PdfImportedCheckBoxField agree = (PdfImportedCheckBoxField)document.Form.Fields["agree"];
                agree.ReadOnly = true;
                agree.Checked = true;
                Assert.False(agree.Checked);
            }
        }

        [Fact]
        public void WithoutAnAppearanceStateTheValueNamingTheOnStateChecks()
        {
            using (PdfImportedDocument document = Load())
            {
                PdfImportedCheckBoxField notice = (PdfImportedCheckBoxField)document.Form.Fields["notice"];
                Assert.True(notice.Checked);
                notice.Checked = false;
                Assert.False(notice.Checked);
                Assert.False(FieldDictionary(notice).Elements.ContainsKey("/V"));
            }
        }

        [Fact]
        public void CheckingAWidgetUnchecksItsSiblingsAndUncheckingClearsOnlyItsOwnValue()
        {
            using (PdfImportedDocument document = Load())
            {
                PdfImportedCheckBoxField colour = (PdfImportedCheckBoxField)document.Form.Fields["colour"];
                Assert.True(colour.Items[0].Checked);
                Assert.False(colour.Items[1].Checked);
                colour.Items[1].Checked = true;
                Assert.False(colour.Items[0].Checked);
                Assert.True(colour.Items[1].Checked);
                Assert.Equal("/Blue", FieldDictionary(colour).Elements.GetName("/V"));
                // Unchecking the widget that is already off leaves the field's value (Blue) alone.
                colour.Items[0].Checked = false;
                Assert.True(colour.Items[1].Checked);
                colour.Items[1].Checked = false;
                Assert.False(FieldDictionary(colour).Elements.ContainsKey("/V"));
            }
        }

        [Fact]
        public void WidgetsAreFoundOnTheirPageWithTopDownBoundsAndTheirBorder()
        {
            using (PdfImportedDocument document = Load())
            {
                PdfImportedTextBoxField name = (PdfImportedTextBoxField)document.Form.Fields["name"];
                Assert.Same(document.Pages[0], name.Page);
                // Rect [10 150 150 170] on a page 200 high.
                Assert.Equal(new RectangleF(10, 30, 140, 20), name.Bounds);
                Assert.Equal(2, name.BorderWidth);
                Assert.Equal(PdfBorderStyle.Dashed, name.BorderStyle);
                Assert.Equal(10f, name.Font.Size);
                PdfImportedCheckBoxField colour = (PdfImportedCheckBoxField)document.Form.Fields["colour"];
                Assert.Equal(new RectangleF(220, 65, 15, 15), colour.Items[1].Bounds);
            }
        }
    }
}
