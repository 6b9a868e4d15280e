/*
 * Builds a protected Word registration form, or fills one built earlier, depending on UpdateForm,
 * and returns the saved file's path. CreateForm lays out a header table and a two-row panel table,
 * appends five form fields in a fixed order and saves the document with only form fields editable.
 * FillForm reopens the file named by OutputFileName and writes into those fields by position and
 * by name, so both methods depend on one field layout. Format and extension come from SaveAsFormat
 * and GetExtension, and a new GUID in each name makes every run write a new file.
 */
using ComponentPro.Word;
using System;
using System.Drawing;
using System.IO;

namespace ComponentPro.Samples
{
    /// <summary>
    /// This example shows how to create and fill forms.
    /// </summary>
    internal class FormFillingExample : WordExampleBase
    {
        /// <summary>
        /// Set by the caller before Execute: true fills the form named in OutputFileName, false
        /// builds a new one.
        /// </summary>
        public bool UpdateForm = false;
        /// <summary>
        /// Path of a form built earlier; only FillForm reads it.
        /// </summary>
        public string OutputFileName = null;

        public FormFillingExample(string commonDataPath, string outputDir)
            : base(commonDataPath, outputDir)
        { }

        public FormFillingExample(string commonDataPath, string outputDir, string xmlFile) :
            base(commonDataPath, outputDir, xmlFile)
        { }


        public override string Execute()
        {
            if (UpdateForm)
                return FillForm();
            else
                return CreateForm();
        }

        private string CreateForm()
        {
            WordDocument document = new WordDocument();
            Section section = document.AddSection();
            section.AddParagraph();

            document.Background.Gradient.Color1 = Color.FromArgb(232, 232, 232);
            document.Background.Gradient.Color2 = Color.FromArgb(255, 255, 255);
            document.Background.Type = BackgroundType.Gradient;
            document.Background.Gradient.ShadingStyle = GradientShadingStyle.Horizontal;
            document.Background.Gradient.ShadingVariant = GradientShadingVariant.Style2;

            //Set the page margins
            section.PageSetup.Margins.All = 30;
            // With 30-unit margins on a 600 by 600 page, 600 - 2 * 30 = 540 units of width remain,
            // which fits the 500-wide tables below (200 + 300 in the header, 500 in the panel).
            section.PageSetup.PageSize = new SizeF(600, 600);

            //Create a new table to organize the elements in the form
            Table table = section.Body.AddTable();
            // One row with two cells: the logo goes on the left and the title on the right.
            table.ResetCells(1, 2);
            TableRow row = table.Rows[0];
            row.Height = 25;

            //Firstly, add existing picture to the file. 
            Paragraph para = row.Cells[0].AddParagraph();
            // Logo.gif must exist in CommonDataPath; otherwise Image.FromFile throws and the form
            // is abandoned before anything is saved.
            Image image = Image.FromFile(Path.Combine(CommonDataPath, "Logo.gif"));
            Picture picture = para.AppendPicture(image);
            picture.Height = 29;
            picture.Width = 137;

            //Secondly, add Registration Information text
            para = row.Cells[1].AddParagraph();
            row.Cells[1].CellFormat.VerticalAlignment = VerticalAlignment.Middle;
            row.Cells[1].CellFormat.BackColor = Color.FromArgb(97, 160, 255);
            TextRange TRange = para.AppendText("Registration Information");
            para.ParagraphFormat.HorizontalAlignment = HorizontalAlignment.Center;
            TRange.CharacterFormat.Bold = true;
            TRange.CharacterFormat.FontName = "Arial";
            TRange.CharacterFormat.FontSize = 18;

            row.Cells[0].Width = 200;
            row.Cells[1].Width = 300;
            row.Cells[1].CellFormat.Borders.BorderLineStyle = BorderStyle.Thick;

            section.AddParagraph();
            table = section.Body.AddTable();
            table.TableFormat.CellSpacing = 0;
            // Two rows in one column: row 0 is the blue heading and row 1 holds every label and
            // field.
            table.ResetCells(2, 1);
            row = table.Rows[0];
            row.Height = 20;
            row.Cells[0].Width = 500;

            //Add Personal information (blue panel)
            para = row.Cells[0].AddParagraph();
            row.Cells[0].CellFormat.Borders.BorderLineStyle = BorderStyle.Emboss3D;
            row.Cells[0].CellFormat.Borders.Color = Color.FromArgb(155, 205, 255);
            row.Cells[0].CellFormat.BackColor = Color.FromArgb(97, 160, 255);
            row.Cells[0].CellFormat.VerticalAlignment = VerticalAlignment.Middle;

            TRange = para.AppendText(" Personal Information");
            TRange.CharacterFormat.FontName = "Arial";
            TRange.CharacterFormat.Bold = true;
            TRange.CharacterFormat.FontSize = 11;


            //Add text form to form
            row = table.Rows[1];
            para = row.Cells[0].AddParagraph();

            //Full Name input fields (text form fields)
            row.Cells[0].Width = 500;
            row.Cells[0].CellFormat.Borders.BorderLineStyle = BorderStyle.Thick;
            row.Cells[0].CellFormat.Borders.Color = Color.FromArgb(155, 205, 255);
            row.Cells[0].CellFormat.BackColor = Color.FromArgb(245, 245, 245);
            // All labels share one paragraph, separated by line breaks, and tabs push each field
            // away from its label; Email gets five tabs where the others get four.
            TRange = para.AppendText("\n Full Name:\t\t\t\t");
            TRange.CharacterFormat.FontName = "Arial";
            TRange.CharacterFormat.FontSize = 11;

            // First field, unnamed; FillForm reaches it as FormFields[0], so inserting any field
            // before it shifts every index FillForm uses.
            TextFormField txtFormField = para.AppendTextFormField(null);
            txtFormField.TextRange.CharacterFormat.TextColor = Color.MidnightBlue;
            txtFormField.TextRange.CharacterFormat.FontName = "Arial";
            txtFormField.TextRange.CharacterFormat.FontSize = 11;

            TRange = para.AppendText("\n\n Birth Date:\t\t\t\t");
            TRange.CharacterFormat.FontName = "Arial";
            TRange.CharacterFormat.FontSize = 11;

            //Date picker
            txtFormField = para.AppendTextFormField("BirthDayField", DateTime.Now.ToString("M/d/yyyy"));
            // The field was named BirthDayField so that FillForm can find it by name. It starts at
            // today's date in the same M/d/yyyy pattern set here, so June 15, 1984 would show as
            // 6/15/1984.
            txtFormField.StringFormat = "M/d/yyyy";
            txtFormField.Type = TextFormFieldType.Date;

            //Set style
            txtFormField.TextRange.CharacterFormat.TextColor = Color.MidnightBlue;
            txtFormField.TextRange.CharacterFormat.FontName = "Arial";
            txtFormField.TextRange.CharacterFormat.FontSize = 11;
            ((TextRange)txtFormField).CharacterFormat.TextColor = Color.MidnightBlue;
            ((TextRange)txtFormField).CharacterFormat.FontName = "Arial";
            ((TextRange)txtFormField).CharacterFormat.FontSize = 11;

            //Phone input fields (regular text box in Word)
            TRange = para.AppendText("\n\n Phone:\t\t\t\t");
            TRange.CharacterFormat.FontName = "Arial";
            TRange.CharacterFormat.FontSize = 11;

            // Phone field, read as FormFields[2] in FillForm.
            txtFormField = para.AppendTextFormField(null);
            txtFormField.TextRange.CharacterFormat.TextColor = Color.MidnightBlue;
            txtFormField.TextRange.CharacterFormat.FontName = "Arial";
            txtFormField.TextRange.CharacterFormat.FontSize = 11;


            //Email input field (regular text box in Word
            TRange = para.AppendText("\n\n Email:\t\t\t\t\t");
            TRange.CharacterFormat.FontName = "Arial";
            TRange.CharacterFormat.FontSize = 11;

            // Email field, read as FormFields[3] in FillForm.
            txtFormField = para.AppendTextFormField(null);
            txtFormField.TextRange.CharacterFormat.TextColor = Color.MidnightBlue;
            txtFormField.TextRange.CharacterFormat.FontName = "Arial";
            txtFormField.TextRange.CharacterFormat.FontSize = 11;

            para.AppendText(("\n"));

            //Add Drop down for Job Title
            TRange = para.AppendText("\n Job Title:\t\t\t\t");
            TRange.CharacterFormat.FontName = "Arial";
            TRange.CharacterFormat.FontSize = 11;

            // Fifth field, FormFields[4] in FillForm; the order in which items are added sets
            // their indexes, so Developer is index 2.
            DropDownFormField dropDown = para.AppendDropDownFormField();
            dropDown.DropDownItems.Add("Manager");
            dropDown.DropDownItems.Add("Accountant");
            dropDown.DropDownItems.Add("Developer");
            dropDown.DropDownItems.Add("QA");

            //Set style
            ((TextRange)dropDown).CharacterFormat.TextColor = Color.MidnightBlue;
            ((TextRange)dropDown).CharacterFormat.FontName = "Arial";
            ((TextRange)dropDown).CharacterFormat.FontSize = 11;

            para.AppendText(("\n"));

            // Locks the document so only the form fields can be edited.
            document.ProtectionType = ProtectionType.AllowOnlyFormFields;
            // Joins OutputDir, a backslash, the class name, an underscore, a new GUID and the
            // extension, e.g. FormFillingExample_<guid>.docx for Docx. GetExtension throws for
            // formats it does not list, before anything is written.
            string outputFileName = OutputDir + @"\" + GetType().Name + "_" + Guid.NewGuid().ToString() + GetExtension(SaveAsFormat);
            document.Save(outputFileName, SaveAsFormat);
            document.Close();
            return outputFileName;
        }

        private string FillForm()
        {
            // Opens the file from an earlier run, which MyMainForm passes in as the last
            // successful output.
            WordDocument document = new WordDocument(OutputFileName);
            // CreateForm adds a single section, so the last section holds every field.
            Section section = document.LastSection;

            // Lookups follow CreateForm's layout: 0 full name, "BirthDayField" (index 1), 2 phone,
            // 3 email, 4 job title. Because `as` yields null on a type mismatch, a changed layout
            // fails at the first assignment.
            TextFormField txtFormField1 = section.Body.FormFields[0] as TextFormField;

            txtFormField1.TextRange.Text = "John Smith";
            txtFormField1 = section.Body.FormFields["BirthDayField"] as TextFormField;
            txtFormField1.TextRange.Text = "June 15th, 1984";

            txtFormField1 = section.Body.FormFields[2] as TextFormField;
            txtFormField1.TextRange.Text = "(555) 123 3344";

            txtFormField1 = section.Body.FormFields[3] as TextFormField;
            txtFormField1.TextRange.Text = "john@sample.example";

            DropDownFormField dropDown = section.Body.FormFields[4] as DropDownFormField;
            // Index 2 selects Developer from Manager, Accountant, Developer and QA.
            dropDown.DropDownSelectedIndex = 2;

            // Protection is set again so the filled copy still only allows field edits.
            document.ProtectionType = ProtectionType.AllowOnlyFormFields;
            // Uses the same naming scheme as CreateForm, so the opened file stays unchanged and
            // the result goes to a new file.
            string outputFileName = Path.Combine(OutputDir, GetType().Name + "_" + Guid.NewGuid().ToString() + GetExtension(SaveAsFormat));
            document.Save(outputFileName, SaveAsFormat);
            document.Close();
            return outputFileName;
        }
    }
}
