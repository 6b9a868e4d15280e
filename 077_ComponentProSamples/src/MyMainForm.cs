/*
 * Browse handlers for the two path boxes. Each opens a file dialog with the shared Word filters,
 * starting at the box's current path. The chosen file is written back only when the user confirms
 * with OK.
 */
using System;
using System.Windows.Forms;

using ComponentPro.Samples;

namespace ComponentPro.Samples
{
    public partial class MyMainForm : MainForm
    {

        private void btnBrowseSecond_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = FileFilters;
            openDialog.FileName = txtSecondFileName.Text;
            // Cancel leaves the text box unchanged.
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                txtSecondFileName.Text = openDialog.FileName;
            }
        }

        private void btnSource_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = FileFilters;
            openDialog.FileName = txtFirstFileName.Text;
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                txtFirstFileName.Text = openDialog.FileName;
            }
        }
    }
}
