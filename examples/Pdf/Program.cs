/*
 * Runs one PDF job per process from the command line. Main sets the license key, checks that a job
 * and a file are named, and hands the arguments to the job, turning any exception into a message
 * and exit code 1. The jobs that change a file open it as a PdfImportedDocument, draw or add
 * fields and annotations on its pages, and save it under the target name. Table builds a new
 * document from a DataTable, and text only reads. Forms uses Value to print each field after the
 * new values are in.
 */
using System;
using System.Data;
using System.Drawing;
using ComponentPro;
using ComponentPro.Licensing.Pdf;
using ComponentPro.Pdf;
using ComponentPro.Pdf.Annotations;
using ComponentPro.Pdf.Forms;
using ComponentPro.Pdf.Graphics;
using ComponentPro.Pdf.Tables;

namespace PdfExample
{
    /// <summary>
    /// Runs the PDF unit's jobs named on the command line:
    ///   PdfExample table out.pdf [rows] [repeat-header]   (a data table laid over pages; prints the row, cell and page events)
    ///   PdfExample text in.pdf                            (the text of each page)
    ///   PdfExample links in.pdf out.pdf                   (adds to the first page a bordered link to each other page)
    ///   PdfExample forms in.pdf out.pdf [name=value ...]  (prints the form's fields, fills the named ones: text, true/false
    ///                                                      for check boxes, a button's number in a radio group, a push
    ///                                                      button's caption, the chosen values of a choice field, comma-separated)
    ///   PdfExample signature-field in.pdf out.pdf [name] [text]  (adds to the first page an unsigned signature field, its
    ///                                                      widget showing the text in a box)
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            // The license key is set before any document is created or opened.
            LicenseManager.SetLicenseKey(LicenseKey.Key);
            // Every job needs at least two arguments. links, forms and signature-field also read
            // args[2], and when it is missing, the index error is caught below and ends with exit
            // code 1.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: PdfExample (table out.pdf [rows] [repeat-header] | text in.pdf | links in.pdf out.pdf | forms in.pdf out.pdf [name=value ...] | signature-field in.pdf out.pdf [name] [text])");
                return 2;
            }
            try
            {
                switch (args[0])
                {
                    case "table":
                        // Rows default to 120, and the header repeats only when the argument after
                        // rows is exactly repeat-header.
                        Table(args[1], args.Length > 2 ? int.Parse(args[2]) : 120, args.Length > 3 && args[3] == "repeat-header");
                        break;
                    case "text":
                        using (PdfImportedDocument document = new PdfImportedDocument(args[1]))
                        {
                            for (int i = 0; i < document.Pages.Count; i++)
                            {
                                // Page separators count from 1, and each page's text is written as
                                // extracted, with no line break added after it.
                                Console.WriteLine("--- page {0}", i + 1);
                                Console.Write(document.Pages[i].ExtractText());
                            }
                        }
                        break;
                    case "links":
                        Links(args[1], args[2]);
                        break;
                    case "forms":
                        Forms(args[1], args[2], args);
                        break;
                    case "signature-field":
                        SignatureField(args[1], args[2], args.Length > 3 ? args[3] : "signature", args.Length > 4 ? args[4] : "Sign here");
                        break;
                    default:
                        Console.Error.WriteLine("unknown job " + args[0]);
                        return 2;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Any exception from a job, such as an unreadable file or a bad form value, ends
                // here with exit code 1, while 2 stays for usage errors.
                Console.Error.WriteLine("error: " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// Draws on the first page a column of labels, one for each later page, and lays a bordered
        /// link annotation over each label that jumps to that page. A one-page document gets no
        /// links and prints 0.
        /// </summary>
        static void Links(string source, string target)
        {
            using (PdfImportedDocument document = new PdfImportedDocument(source))
            {
                PdfImportedPage first = document.Pages[0];
                PdfFont font = new PdfStandardFont(PdfFontFamily.Helvetica, 9);
                for (int i = 1; i < document.Pages.Count; i++)
                {
                    // Boxes are 80 by 14, set 90 units in from the right edge and 18 apart,
                    // starting at y 10. For example, on a page 595 wide, the link to page 2 sits
                    // at (505, 10) and the link to page 4 at (505, 46).
                    RectangleF bounds = new RectangleF(first.Size.Width - 90, 10 + (i - 1) * 18, 80, 14);
                    // The label starts 4 units right and 2 units down from the box's corner.
                    first.Graphics.DrawString("Go to page " + (i + 1), font, PdfBrushes.Blue, new PointF(bounds.X + 4, bounds.Y + 2));
                    PdfDocumentLinkAnnotation link = new PdfDocumentLinkAnnotation(bounds, new PdfDestination(document.Pages[i]));
                    link.Border = new PdfAnnotationBorder(1);
                    link.Color = new PdfColor(Color.Blue);
                    link.Text = "Page " + (i + 1);
                    first.Annotations.Add(link);
                }
                document.Save(target);
                Console.WriteLine("{0} links added to page 1", document.Pages.Count - 1);
            }
        }

        /// <summary>
        /// Fills the fields first and lists every field afterwards, so the listing shows the new
        /// values, then saves to the target.
        /// </summary>
        static void Forms(string source, string target, string[] args)
        {
            using (PdfImportedDocument document = new PdfImportedDocument(source))
            {
                for (int i = 3; i < args.Length; i++)
                {
                    // Only the first = splits, so a value may itself contain =. An argument
                    // without = has no pair[1] and throws once the value is read.
                    string[] pair = args[i].Split(new[] { '=' }, 2);
                    PdfImportedField field = document.Form.Fields[pair[0]];
                    int index;
                    // Order matters here. A check box whose value parses as an int has the button
                    // at that zero-based index turned on, so 1 means the second button rather than
                    // checked. Only a non-numeric value is passed to bool.Parse, which takes true
                    // or false in any case and throws on anything else. A choice field's value is
                    // split on commas, so a,b selects a and b.
                    if (field is PdfImportedTextBoxField)
                    {
                        ((PdfImportedTextBoxField)field).Text = pair[1];
                    }
                    else if (field is PdfImportedCheckBoxField && int.TryParse(pair[1], out index))
                    {
                        // A radio button group: the number of the button to turn on.
                        ((PdfImportedCheckBoxField)field).Items[index].Checked = true;
                    }
                    else if (field is PdfImportedCheckBoxField)
                    {
                        ((PdfImportedCheckBoxField)field).Checked = bool.Parse(pair[1]);
                    }
                    else if (field is PdfImportedButtonField)
                    {
                        ((PdfImportedButtonField)field).Text = pair[1];
                    }
                    else if (field is PdfImportedChoiceField)
                    {
                        ((PdfImportedChoiceField)field).SelectedValue = pair[1].Split(',');
                    }
                    else
                    {
                        // Any field that is none of the types above ends the job with this
                        // message.
                        throw new ArgumentException("no form field " + pair[0]);
                    }
                }
                foreach (PdfImportedField field in document.Form.Fields)
                {
                    // Read-only fields are marked after the value that Value returns.
                    Console.WriteLine("{0}: {1}{2}", field.Name, Value(field), field.ReadOnly ? " (read-only)" : "");
                }
                document.Save(target);
            }
        }

        static void SignatureField(string source, string target, string name, string text)
        {
            using (PdfImportedDocument document = new PdfImportedDocument(source))
            {
                PdfImportedPage page = document.Pages[0];
                PdfSignatureField field = new PdfSignatureField(page, name);
                // The 160 by 40 box sits 10 units from the right edge at y equal to height minus
                // 60. For example, on a 595 by 842 page it spans x 425 to 585 and y 782 to 822.
                field.Bounds = new RectangleF(page.Size.Width - 170, page.Size.Height - 60, 160, 40);
                // The widget's normal appearance is drawn in the field's own coordinates, from 0,0
                // to 160,40.
                PdfGraphics graphics = field.Appearance.Normal.Graphics;
                // The border is inset by half a unit and runs from 0.5 to 159.5, so the 1-unit
                // stroke, which is centred on its path, stays inside the box.
                graphics.DrawRectangle(new PdfPen(Color.Black), new RectangleF(0.5f, 0.5f, 159, 39));
                // The text is centred both ways in the whole box; the field itself is left
                // unsigned.
                graphics.DrawString(text, new PdfStandardFont(PdfFontFamily.Helvetica, 10), PdfBrushes.Black, new RectangleF(0, 0, 160, 40),
                    new PdfStringFormat(PdfTextAlignment.Center, PdfVerticalAlignment.Middle));
                document.Save(target);
                Console.WriteLine("signature field {0} added to page 1", name);
            }
        }

        /// <summary>A field's value as the example prints it.</summary>
        static string Value(PdfImportedField field)
        {
            PdfImportedCheckBoxField checkBox = field as PdfImportedCheckBoxField;
            // A check box with more than one item prints each button as on or off, in order, for
            // example off on off. A check box with one item prints True or False.
            if (checkBox != null && checkBox.Items.Count > 1)
            {
                string[] states = new string[checkBox.Items.Count];
                for (int i = 0; i < states.Length; i++)
                {
                    states[i] = checkBox.Items[i].Checked ? "on" : "off";
                }
                return string.Join(" ", states);
            }
            if (checkBox != null)
            {
                return checkBox.Checked.ToString();
            }
            if (field is PdfImportedButtonField)
            {
                return "button " + ((PdfImportedButtonField)field).Text;
            }
            // A choice field prints its selected values joined by commas, then of, then every
            // option as value=text, for example b of a=Apple b=Banana.
            PdfImportedChoiceField choice = field as PdfImportedChoiceField;
            if (choice != null)
            {
                string[] options = new string[choice.Values.Count];
                for (int i = 0; i < options.Length; i++)
                {
                    options[i] = choice.Values[i].Value + "=" + choice.Values[i].Text;
                }
                return string.Join(",", choice.SelectedValue) + " of " + string.Join(" ", options);
            }
            // Every other field is read as a text box.
            return ((PdfImportedTextBoxField)field).Text;
        }

        /// <summary>
        /// Builds rows of test data and lays them out as a table that runs from one starting page
        /// over as many pages as it needs. It counts row and cell events and prints each page's row
        /// range as that page is laid out.
        /// </summary>
        static void Table(string path, int rowCount, bool repeatHeader)
        {
            DataTable data = new DataTable("Orders");
            data.Columns.Add("Order", typeof(int));
            data.Columns.Add("Customer");
            data.Columns.Add("Description");
            data.Columns.Add("Amount", typeof(decimal));
            for (int i = 1; i <= rowCount; i++)
            {
                // Customer letters cycle from B: row 1 is Customer B, row 25 Customer Z and row 26
                // Customer A. Every seventh row gets a description long enough to wrap, and Amount
                // is 12.5 times the row number.
                data.Rows.Add(i, "Customer " + (char)('A' + i % 26),
                    i % 7 == 0 ? "A longer description that wraps over more than one line of its cell, row " + i : "Item " + i,
                    Math.Round(i * 12.5m, 2));
            }

            PdfDocument document = new PdfDocument();
            PdfPage page = document.Pages.Add();
            PdfSimpleTable table = new PdfSimpleTable();
            table.DataSource = data;
            table.Columns[2].Width = 3;
            table.Style.ShowHeader = true;
            table.Style.RepeatHeader = repeatHeader;
            table.Style.CellPadding = 2;
            table.Style.HeaderStyle = new PdfCellStyle(new PdfStandardFont(PdfFontFamily.Helvetica, 9, PdfFontStyle.Bold), PdfBrushes.White, PdfPens.Black)
            {
                BackgroundBrush = new PdfSolidBrush(Color.DarkBlue)
            };
            table.Style.AlternateStyle = new PdfCellStyle { BackgroundBrush = new PdfSolidBrush(Color.LightGray) };
            int rows = 0, cells = 0;
            table.BeforeRowLayout += (sender, e) =>
            {
                // The amounts over 1000 are drawn in red.
                if (e.RowIndex >= 0 && (decimal)data.Rows[e.RowIndex]["Amount"] > 1000)
                {
                    e.CellStyle = new PdfCellStyle { TextBrush = PdfBrushes.Red };
                }
            };
            // The counters are read only after Draw and Save have returned.
            table.AfterRowLayout += (sender, e) => rows++;
            table.AfterCellLayout += (sender, e) => cells++;
            table.AfterPageLayout += (sender, e) =>
            {
                // The arguments are cast to the simple-table type to reach the start and end row
                // indexes, and the page number comes from the page's position in the document,
                // counted from 1.
                SimpleTableAfterPageLayoutEventArgs args = (SimpleTableAfterPageLayoutEventArgs)e;
                Console.WriteLine("page {0}: rows {1} to {2}", document.Pages.IndexOf(args.Result.Page) + 1, args.StartRowIndex, args.EndRowIndex);
            };
            // The table starts 20 units down, so the title drawn afterwards at y 0 on the first
            // page sits above it. result gives the page and the bounds where the table ended.
            PdfLayoutResult result = table.Draw(page, new PointF(0, 20));
            page.Graphics.DrawString("Orders", new PdfStandardFont(PdfFontFamily.Helvetica, 12, PdfFontStyle.Bold), PdfBrushes.Black, new PointF(0, 0));
            document.Save(path);
            Console.WriteLine("{0} rows and {1} cells laid out on {2} pages; the table ends at y {3} on page {4}",
                rows, cells, document.Pages.Count, result.Bounds.Bottom, document.Pages.IndexOf(result.Page) + 1);
        }
    }
}
