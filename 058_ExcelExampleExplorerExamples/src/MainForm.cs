using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace ExcelExampleExplorer
{
    /// <summary>
    /// The explorer's start: a window showing the example page named on the command line (its class name, e.g.
    /// Pivot_Table), with the list of Excel versions and the Generate button the page's handler runs on.
    /// </summary>
    public class MainForm : Form
    {
        private readonly ExampleControlBase _page;
        private readonly ComboBox _versions = new ComboBox();
        private readonly Button _generate = new Button();

        public MainForm(ExampleControlBase page)
        {
            _page = page;
            page.MainForm = this;
            Text = page.Title;
            ClientSize = new Size(520, 240);
            StartPosition = FormStartPosition.CenterScreen;
            var description = new Label { Text = page.Description, Dock = DockStyle.Top, Height = 40 };
            page.Dock = DockStyle.Fill;
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
            _generate.AutoSize = true;
            _generate.Text = page.GenerateButtonText;
            _generate.Click += (sender, e) =>
            {
                _page.ExcelVersion = new[] { 97, 2007, 2010 }[_versions.SelectedIndex];
                try
                {
                    _page.GenerateButton_Click(sender, e);
                }
                catch (Exception error)
                {
                    MessageBox.Show(error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
            _versions.DropDownStyle = ComboBoxStyle.DropDownList;
            _versions.Items.AddRange(new object[] { "Excel 97-2003", "Excel 2007", "Excel 2010" });
            _versions.SelectedIndex = 1;
            _versions.Visible = page.ShowExcelVersionDropDown;
            bar.Controls.Add(_generate);
            bar.Controls.Add(_versions);
            Controls.Add(page);
            Controls.Add(description);
            Controls.Add(bar);
            AcceptButton = _generate;
            // The window opens with the button focused, as a user starts from it: Return presses it, and a page's own
            // control (Exporting_Data's empty DataGrid, whose OnLeave Mono ends in a NullReferenceException) is not
            // left by the press.
            ActiveControl = _generate;
        }

        public void UpdateGenerateButtonText(string text)
        {
            _generate.Text = text;
        }

        /// <summary>Asks whether to open the written file, then opens it with the desktop's program for it.</summary>
        public void AskAndOpen(string fileName)
        {
            if (MessageBox.Show("The file was written to " + fileName + ". Open it now?", Text, MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                try
                {
                    Process.Start(fileName);
                }
                catch (Exception error)
                {
                    MessageBox.Show(error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        [STAThread]
        static int Main(string[] args)
        {
            Type type = args.Length == 1 ? FindPage(args[0]) : null;
            if (type == null)
            {
                Console.Error.WriteLine("usage: ExcelExampleExplorer <page>, one of:");
                foreach (Type page in typeof(MainForm).Assembly.GetTypes())
                {
                    if (page.IsSubclassOf(typeof(ExampleControlBase))) Console.Error.WriteLine("  " + page.Name);
                }
                return 1;
            }
            Application.EnableVisualStyles();
            Application.Run(new MainForm((ExampleControlBase)Activator.CreateInstance(type)));
            return 0;
        }

        private static Type FindPage(string name)
        {
            foreach (Type type in typeof(MainForm).Assembly.GetTypes())
            {
                if (type.IsSubclassOf(typeof(ExampleControlBase)) && string.Equals(type.Name, name, StringComparison.OrdinalIgnoreCase)) return type;
            }
            return null;
        }
    }
}
