/*
 * Dialog that inserts a table, with the typed number of rows and columns, into the TextControl
 * assigned to tx.
 */
using System;
using System.Windows.Forms;
using TXTextControl;

namespace NordeLio
{
    public partial class frmInsertTable : Form
    {
        /// <summary>
        /// Must be set by the caller before OK is clicked.
        /// </summary>
        public TextControl tx;

        public frmInsertTable()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            try
            {
                int rows, columns;
                // Non-numeric input makes Int32.Parse throw. The message is shown and the dialog
                // stays open.
                rows = Int32.Parse(this.textBoxRows.Text);
                columns = Int32.Parse(this.textBoxColumns.Text);
                tx.Tables.Add(rows, columns);
                this.Close();
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message); 
            }
        }
    }
}
