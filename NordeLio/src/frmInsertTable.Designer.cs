using System.Drawing;
using System.Windows.Forms;
namespace NordeLio
{
    partial class frmInsertTable
    {
        private System.ComponentModel.IContainer components = null;
        private Button okButton, cancelButton;
        private Label labelColumns, labelRows;
        private TextBox textBoxRows;
        private TextBox textBoxColumns;
        private GroupBox groupBoxTableSize;

        override protected void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.okButton        = new System.Windows.Forms.Button();
            this.cancelButton    = new System.Windows.Forms.Button();
            this.labelColumns    = new System.Windows.Forms.Label();
            this.labelRows       = new System.Windows.Forms.Label();
            this.textBoxRows     = new System.Windows.Forms.TextBox();
            this.textBoxColumns  = new System.Windows.Forms.TextBox();
            this.groupBoxTableSize = new System.Windows.Forms.GroupBox();
            this.groupBoxTableSize.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            okButton.BackgroundImage = global::NordeLio.Properties.Resources.button_blank_blue;
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            okButton.Size = new System.Drawing.Size(69, 23);
            okButton.ForeColor = System.Drawing.SystemColors.Desktop;
            okButton.FlatStyle = FlatStyle.Popup;
            okButton.UseVisualStyleBackColor = false;
            this.okButton.Location          = new System.Drawing.Point(8, 64);
            this.okButton.Name              = "okButton";
            this.okButton.TabIndex          = 5;
            this.okButton.Text              = "OK";
            this.okButton.Click             += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.BackgroundImage = global::NordeLio.Properties.Resources.button_blank_blue;
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            cancelButton.Size = new System.Drawing.Size(69, 23);
            cancelButton.ForeColor = System.Drawing.SystemColors.Desktop;
            cancelButton.FlatStyle = FlatStyle.Popup;
            cancelButton.UseVisualStyleBackColor = false;
            this.cancelButton.Location        = new System.Drawing.Point(80, 64);
            this.cancelButton.Name            = "cancelButton";
            this.cancelButton.TabIndex        = 6;
            this.cancelButton.Text            = "Cancel";
            // 
            // labelColumns
            // 
            this.labelColumns.Location        = new System.Drawing.Point(112, 24);
            this.labelColumns.Name            = "labelColumns";
            this.labelColumns.Size            = new System.Drawing.Size(32, 24);
            this.labelColumns.TabIndex        = 4;
            this.labelColumns.Text            = "Columns:";
            this.labelColumns.TextAlign       = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelRows
            // 
            this.labelRows.Location           = new System.Drawing.Point(8, 24);
            this.labelRows.Name               = "labelRows";
            this.labelRows.Size               = new System.Drawing.Size(32, 24);
            this.labelRows.TabIndex           = 2;
            this.labelRows.Text               = "Rows:";
            this.labelRows.TextAlign          = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // textBoxRows
            // 
            this.textBoxRows.Location         = new System.Drawing.Point(40, 24);
            this.textBoxRows.Anchor           = ((System.Windows.Forms.AnchorStyles.Left) 
						                   | (System.Windows.Forms.AnchorStyles.Right));
            this.textBoxRows.Name             = "textBoxRows";
            this.textBoxRows.Size             = new System.Drawing.Size(48, 20);
            this.textBoxRows.TabIndex         = 3;
            this.textBoxRows.Text             = "";
            // 
            // textBoxColumns
            // 
            this.textBoxColumns.Location      = new System.Drawing.Point(144, 24);
            this.textBoxColumns.Anchor        = ((System.Windows.Forms.AnchorStyles.Left) 
						                    | (System.Windows.Forms.AnchorStyles.Right));
            this.textBoxColumns.Name          = "textBoxColumns";
            this.textBoxColumns.Size          = new System.Drawing.Size(48, 20);
            this.textBoxColumns.TabIndex      = 5;
            this.textBoxColumns.Text          = "";
            // 
            // groupBoxTableSize
            // 
            this.groupBoxTableSize.Location   = new System.Drawing.Point(0, 0);
            this.groupBoxTableSize.Anchor     = ((System.Windows.Forms.AnchorStyles.Top) 
						          | (System.Windows.Forms.AnchorStyles.Bottom) 
						          | (System.Windows.Forms.AnchorStyles.Left) 
						          | (System.Windows.Forms.AnchorStyles.Right));
            this.groupBoxTableSize.Name       = "groupBoxTableSize";
            this.groupBoxTableSize.Size       = new System.Drawing.Size(200, 56);
            this.groupBoxTableSize.TabIndex   = 0;
            this.groupBoxTableSize.TabStop    = false;
            this.groupBoxTableSize.Text       = "Table size";
            // 
            // frmInsertTable
            // 
            this.AcceptButton                 = this.okButton;
            this.CancelButton                 = this.cancelButton;
            this.AutoScaleBaseSize            = new System.Drawing.Size(5, 13);
            this.ClientSize                   = new System.Drawing.Size(200, 96);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.textBoxColumns);
            this.Controls.Add(this.textBoxRows);
            this.Controls.Add(this.labelColumns);
            this.Controls.Add(this.labelRows);
            this.StartPosition                 = FormStartPosition.CenterParent;
            this.Controls.Add(this.groupBoxTableSize);
            this.Text                          = "Insert Table";
            this.groupBoxTableSize.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
