/*
 * A modal dialog for adding or removing header and footer sections on the TextControl in tx. The
 * user picks a page kind (all, left or right pages) and either Header or Footer. Load looks for
 * existing sections in this order: odd, even, first, all-pages. The first one found chooses which
 * page and type buttons start checked. OK copies the type flags into headerFooterType, deletes the
 * matching sections through deleteHeaderFooter, and adds new sections that join the page kind with
 * those flags. tx must be set before ShowDialog, because Load already reads it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using TXTextControl;
namespace NordeLio
{
    public partial class frmHeaderSettings : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.GroupBox groupBoxPageOffset;
        private System.Windows.Forms.RadioButton radioButtonFirstPage;
        private System.Windows.Forms.RadioButton radioButtonEvenPage;
        private System.Windows.Forms.RadioButton radioButtonOddPage;
        private System.Windows.Forms.GroupBox groupBoxType;
        private System.Windows.Forms.RadioButton radioButtonFooter;
        private System.Windows.Forms.RadioButton radioButtonHeader;
        private System.Windows.Forms.Button remHeaderFooterButton;
        private IContainer components;

        /// <summary>
        /// The caller sets this before showing the dialog. The OK and remove handlers use it
        /// without a null check.
        /// </summary>
        public TextControl tx;
        private RadioButton rbAllPages;
        private RadioButton rbLeftPages;
        private RadioButton rbRightPages;
        /// <summary>
        /// Decides which sections deleteHeaderFooter may remove. It starts as AllPages and OK
        /// sets it to the chosen header or footer before any removal.
        /// </summary>
        HeaderFooterType headerFooterType;

        /// <summary>
        /// The designer builds the controls first, and headerFooterType gets its starting value
        /// afterwards.
        /// </summary>
        public frmHeaderSettings()
        {
            InitializeComponent();
            headerFooterType = HeaderFooterType.AllPages;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
		
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton            = new System.Windows.Forms.Button();
            this.cancelButton        = new System.Windows.Forms.Button();
            this.groupBoxPageOffset  = new System.Windows.Forms.GroupBox();
            this.rbRightPages        = new System.Windows.Forms.RadioButton();
            this.rbLeftPages         = new System.Windows.Forms.RadioButton();
            this.rbAllPages          = new System.Windows.Forms.RadioButton();
            this.radioButtonFirstPage = new System.Windows.Forms.RadioButton();
            this.radioButtonEvenPage = new System.Windows.Forms.RadioButton();
            this.radioButtonOddPage  = new System.Windows.Forms.RadioButton();
            this.groupBoxType        = new System.Windows.Forms.GroupBox();
            this.radioButtonFooter   = new System.Windows.Forms.RadioButton();
            this.radioButtonHeader   = new System.Windows.Forms.RadioButton();
            this.remHeaderFooterButton = new System.Windows.Forms.Button();
            this.groupBoxPageOffset.SuspendLayout();
            this.groupBoxType.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            
            okButton.BackgroundImage = global::NordeLio.Properties.Resources.button_blank_blue;
            this.okButton.BackColor = System.Drawing.SystemColors.Control;
            okButton.Size = new System.Drawing.Size(69, 23);
            okButton.ForeColor = System.Drawing.SystemColors.Desktop;
            okButton.FlatStyle = FlatStyle.Popup;
            okButton.UseVisualStyleBackColor = false;
            this.okButton.Location = new System.Drawing.Point(128, 194);
            this.okButton.Name = "okButton";
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            
            cancelButton.BackgroundImage = global::NordeLio.Properties.Resources.button_blank_blue;
            this.cancelButton.BackColor = System.Drawing.SystemColors.Control;
            cancelButton.Size = new System.Drawing.Size(69, 23);
            cancelButton.ForeColor = System.Drawing.SystemColors.Desktop;
            cancelButton.FlatStyle = FlatStyle.Popup;
            cancelButton.UseVisualStyleBackColor = false;
            this.cancelButton.Location = new System.Drawing.Point(213, 194);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = "Cancel";
            // 
            // groupBoxPageOffset
            // 
            this.groupBoxPageOffset.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxPageOffset.Controls.Add(this.rbRightPages);
            this.groupBoxPageOffset.Controls.Add(this.rbLeftPages);
            this.groupBoxPageOffset.Controls.Add(this.rbAllPages);
            this.groupBoxPageOffset.Location = new System.Drawing.Point(8, 8);
            this.groupBoxPageOffset.Name = "groupBoxPageOffset";
            this.groupBoxPageOffset.Size = new System.Drawing.Size(274, 112);
            this.groupBoxPageOffset.TabIndex = 4;
            this.groupBoxPageOffset.TabStop = false;
            this.groupBoxPageOffset.Text = "Page offset";
            // 
            // rbRightPages
            // 
            this.rbRightPages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.rbRightPages.Location = new System.Drawing.Point(8, 34);
            this.rbRightPages.Name = "rbRightPages";
            this.rbRightPages.Size = new System.Drawing.Size(264, 17);
            this.rbRightPages.TabIndex = 3;
            this.rbRightPages.TabStop = true;
            this.rbRightPages.Tag = "Right Pages";
            this.rbRightPages.Text = "Right Pages";
            this.rbRightPages.UseVisualStyleBackColor = true;
            this.rbRightPages.CheckedChanged += new System.EventHandler(this.pageRadioButton_CheckedChanged);
            // 
            // rbLeftPages
            // 
            this.rbLeftPages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.rbLeftPages.Location = new System.Drawing.Point(8, 16);
            this.rbLeftPages.Name = "rbLeftPages";
            this.rbLeftPages.Size = new System.Drawing.Size(264, 17);
            this.rbLeftPages.TabIndex = 2;
            this.rbLeftPages.TabStop = true;
            this.rbLeftPages.Tag = "Left Pages";
            this.rbLeftPages.Text = "Left Pages";
            this.rbLeftPages.UseVisualStyleBackColor = true;
            this.rbLeftPages.CheckedChanged += new System.EventHandler(this.pageRadioButton_CheckedChanged);
            // 
            // rbAllPages
            // 
            this.rbAllPages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.rbAllPages.Checked = true;
            this.rbAllPages.Location = new System.Drawing.Point(8, 52);
            this.rbAllPages.Name = "rbAllPages";
            this.rbAllPages.Size = new System.Drawing.Size(264, 17);
            this.rbAllPages.TabIndex = 1;
            this.rbAllPages.TabStop = true;
            this.rbAllPages.Tag = "All Pages";
            this.rbAllPages.Text = "All Pages";
            this.rbAllPages.UseVisualStyleBackColor = true;
            this.rbAllPages.CheckedChanged += new System.EventHandler(this.pageRadioButton_CheckedChanged);
            // 
            // radioButtonFirstPage
            // 
            this.radioButtonFirstPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonFirstPage.Location = new System.Drawing.Point(8, 16);
            this.radioButtonFirstPage.Name = "radioButtonFirstPage";
            this.radioButtonFirstPage.Size = new System.Drawing.Size(261, 17);
            this.radioButtonFirstPage.TabIndex = 3;
            this.radioButtonFirstPage.TabStop = true;
            this.radioButtonFirstPage.Tag = "First Page";
            this.radioButtonFirstPage.Text = "First Page";
            this.radioButtonFirstPage.UseVisualStyleBackColor = true;
            this.radioButtonFirstPage.CheckedChanged += new System.EventHandler(this.pageRadioButton_CheckedChanged);
            // 
            // radioButtonEvenPage
            // 
            this.radioButtonEvenPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonEvenPage.Location = new System.Drawing.Point(8, 34);
            this.radioButtonEvenPage.Name = "radioButtonEvenPage";
            this.radioButtonEvenPage.Size = new System.Drawing.Size(261, 17);
            this.radioButtonEvenPage.TabIndex = 4;
            this.radioButtonEvenPage.TabStop = true;
            this.radioButtonEvenPage.Tag = "Even Page";
            this.radioButtonEvenPage.Text = "Even Page";
            this.radioButtonEvenPage.UseVisualStyleBackColor = true;
            this.radioButtonEvenPage.CheckedChanged += new System.EventHandler(this.pageRadioButton_CheckedChanged);
            // 
            // radioButtonOddPage
            // 
            this.radioButtonOddPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonOddPage.Location = new System.Drawing.Point(8, 52);
            this.radioButtonOddPage.Name = "radioButtonOddPage";
            this.radioButtonOddPage.Size = new System.Drawing.Size(261, 17);
            this.radioButtonOddPage.TabIndex = 5;
            this.radioButtonOddPage.TabStop = true;
            this.radioButtonOddPage.Tag = "Odd Page";
            this.radioButtonOddPage.Text = "Odd Page";
            this.radioButtonOddPage.UseVisualStyleBackColor = true;
            this.radioButtonOddPage.CheckedChanged += new System.EventHandler(this.pageRadioButton_CheckedChanged);
            // 
            // groupBoxType
            // 
            this.groupBoxType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxType.Controls.Add(this.radioButtonFooter);
            this.groupBoxType.Controls.Add(this.radioButtonHeader);
            this.groupBoxType.Location = new System.Drawing.Point(8, 128);
            this.groupBoxType.Name = "groupBoxType";
            this.groupBoxType.Size = new System.Drawing.Size(274, 56);
            this.groupBoxType.TabIndex = 5;
            this.groupBoxType.TabStop = false;
            this.groupBoxType.Text = "Type";
            // 
            // radioButtonFooter
            // 
            this.radioButtonFooter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonFooter.Location = new System.Drawing.Point(8, 34);
            this.radioButtonFooter.Name = "radioButtonFooter";
            this.radioButtonFooter.Size = new System.Drawing.Size(261, 17);
            this.radioButtonFooter.TabIndex = 5;
            this.radioButtonFooter.TabStop = true;
            this.radioButtonFooter.Text = "Footer";
            this.radioButtonFooter.UseVisualStyleBackColor = true;
            this.radioButtonFooter.CheckedChanged += new System.EventHandler(this.radioButtonFooter_CheckedChanged);
            // 
            // radioButtonHeader
            // 
            this.radioButtonHeader.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            this.radioButtonHeader.Location = new System.Drawing.Point(8, 16);
            this.radioButtonHeader.Name = "radioButtonHeader";
            this.radioButtonHeader.Size = new System.Drawing.Size(261, 17);
            this.radioButtonHeader.TabIndex = 4;
            this.radioButtonHeader.TabStop = true;
            this.radioButtonHeader.Text = "Header";
            this.radioButtonHeader.UseVisualStyleBackColor = true;
            this.radioButtonHeader.CheckedChanged += new System.EventHandler(this.radioButtonHeader_CheckedChanged);
            // 
            // remHeaderFooterButton
            // 
            this.remHeaderFooterButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
            remHeaderFooterButton.BackgroundImage = global::NordeLio.Properties.Resources.button_blank_blue;
            this.remHeaderFooterButton.BackColor = System.Drawing.SystemColors.Control;
            remHeaderFooterButton.Size = new System.Drawing.Size(149, 23);
            remHeaderFooterButton.ForeColor = System.Drawing.SystemColors.Desktop;
            remHeaderFooterButton.FlatStyle = FlatStyle.Popup;
            remHeaderFooterButton.UseVisualStyleBackColor = false;
            this.remHeaderFooterButton.Location = new System.Drawing.Point(16, 194);
            this.remHeaderFooterButton.Name = "remHeaderFooterButton";
            this.remHeaderFooterButton.TabIndex = 6;
            this.remHeaderFooterButton.Text = "Remove Header/Footer";
            this.remHeaderFooterButton.Click += new System.EventHandler(this.remHeaderFooterButton_Click);
            // 
            // frmHeaderSettings
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(292, 224);
            this.Controls.Add(this.remHeaderFooterButton);
            this.Controls.Add(this.groupBoxType);
            this.Controls.Add(this.groupBoxPageOffset);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Name = "frmHeaderSettings";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Header or Footer";
            this.Load += new System.EventHandler(this.frmHeaderSettings_Load);
            this.groupBoxPageOffset.ResumeLayout(false);
            this.groupBoxType.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// Removes the header of page kind type when headerFooterType names a header, else its
        /// footer, when one exists.
        /// </summary>
        private void deleteHeaderFooter(HeaderFooterType type)
        {
            // The test runs on the enum's name text, not on its bits. A value whose name is
            // NoHeaderOrFooter contains "Header", so it also takes the header branch.
            if (headerFooterType.ToString().Contains("Header"))
            {
                // The page kind is joined with a single part flag. For example, OddPage joined
                // with Header looks up and removes only the odd-page header, and leaves the
                // odd-page footer alone.
                if (tx.HeadersAndFooters.GetItem(type | HeaderFooterType.Header) != null)
                {
                    tx.HeadersAndFooters.Remove(type | HeaderFooterType.Header);
                }
            }
            else
            {
                if (tx.HeadersAndFooters.GetItem(type | HeaderFooterType.Footer) != null)
                {
                    tx.HeadersAndFooters.Remove(type | HeaderFooterType.Footer);
                }
            }

        }
        /// <summary>
        /// Counts which sections exist for the selected page option. All Pages checks the odd, even
        /// and all-pages sections, Left checks first and even, and anything else checks first and
        /// odd. Returns Checked when all exist, Unchecked when none do, and Indeterminate for a
        /// mix. enbl stays Indeterminate for All Pages and is Unchecked otherwise.
        /// </summary>
        private CheckState getHeaderFooter(out CheckState enbl)
        { 
            enbl=CheckState.Indeterminate;
            bool chk0;
            int num = 0;
            // Each branch adds one to num for every section kind GetItem finds. The total is then
            // compared with the number of kinds checked: 3 here, 2 in the other branches.
            if (rbAllPages.Checked)
            {
                chk0 = tx.HeadersAndFooters.GetItem(HeaderFooterType.OddPage) != null;
                if (chk0) num++;
                chk0 = tx.HeadersAndFooters.GetItem(HeaderFooterType.EvenPage) != null;
                if (chk0) num++;
                chk0 = tx.HeadersAndFooters.GetItem(HeaderFooterType.AllPages) != null;
                if (chk0) num++;
                if (num == 0) return CheckState.Unchecked;
                if (num == 3) return CheckState.Checked;
                return CheckState.Indeterminate;
            }
            if (rbLeftPages.Checked)
            {
                enbl = CheckState.Unchecked;
                chk0 = tx.HeadersAndFooters.GetItem(HeaderFooterType.FirstPage) != null;
                if (chk0) num++;
                chk0 = tx.HeadersAndFooters.GetItem(HeaderFooterType.EvenPage) != null;
                if (chk0) num++;
                if (num == 0)
                {
                    return CheckState.Unchecked;
                }
                if (num == 2)
                {
                    return CheckState.Checked;
                }
                return CheckState.Indeterminate;
            }
            else
            {
                enbl = CheckState.Unchecked;
                chk0 = tx.HeadersAndFooters.GetItem(HeaderFooterType.FirstPage) != null;
                if (chk0) num++;
                chk0 = tx.HeadersAndFooters.GetItem(HeaderFooterType.OddPage) != null;
                if (chk0) num++;
                if (num == 0)
                {
                    return CheckState.Unchecked;
                }
                if (num == 2)
                {
                    return CheckState.Checked;
                }
                return CheckState.Indeterminate;
            }
        }
        /// <summary>
        /// Sets h to the first header or footer of page kind t, or to null when there is none.
        /// </summary>
        private void findHeaderFooter(out HeaderFooter h, HeaderFooterType t)
        {
            h = tx.HeadersAndFooters.GetItem(t);
        }

        private void okButton_Click(object sender, System.EventArgs e)
        {
            // Header and footer flags come from the type buttons. With neither checked, type stays
            // NoHeaderOrFooter.
            HeaderFooterType type = HeaderFooterType.NoHeaderOrFooter;

            // The paired CheckedChanged handlers keep at most one of these checked, so type
            // usually carries a single flag.
            if (this.radioButtonHeader.Checked)
                type |= HeaderFooterType.Header;

            if (this.radioButtonFooter.Checked)
                type |= HeaderFooterType.Footer;

            // deleteHeaderFooter removes only the part that is chosen here.
            headerFooterType = type;

            try
            {
                // All Pages replaces the odd, even and all-pages sections with one all-pages
                // section, then returns. Left Pages pairs the first page with even pages, and any
                // other choice pairs the first page with odd pages.
                if (this.rbAllPages.Checked)
                {
                    // Worked case with Header checked: this removes OddPage|Header,
                    // EvenPage|Header and AllPages|Header where they exist. It leaves every footer
                    // section in place, then adds one AllPages|Header.
                    deleteHeaderFooter(HeaderFooterType.OddPage);
                    deleteHeaderFooter(HeaderFooterType.EvenPage);
                    deleteHeaderFooter(HeaderFooterType.AllPages);
                    tx.HeadersAndFooters.Add(HeaderFooterType.AllPages | type);
                    return;
                }
                if (this.rbLeftPages.Checked)
                {
                    // The old first-page and even-page sections of the chosen part are removed
                    // before both are added again. Odd-page and all-pages sections of that part
                    // are not touched.
                    deleteHeaderFooter(HeaderFooterType.FirstPage);
                    deleteHeaderFooter(HeaderFooterType.EvenPage);
                    tx.HeadersAndFooters.Add(HeaderFooterType.FirstPage | type);
                    tx.HeadersAndFooters.Add(HeaderFooterType.EvenPage | type);
                }
                else
                {
                    // This branch runs for Right Pages, and also whenever neither All Pages nor
                    // Left Pages is checked.
                    deleteHeaderFooter(HeaderFooterType.FirstPage);
                    deleteHeaderFooter(HeaderFooterType.OddPage);
                    tx.HeadersAndFooters.Add(HeaderFooterType.FirstPage | type);
                    tx.HeadersAndFooters.Add(HeaderFooterType.OddPage | type);
                }

            }
            catch (Exception ex)
            {
                // Errors are only shown. The button's DialogResult is OK, so the dialog still
                // closes.
                MessageBox.Show(ex.Message);
            }

        }

        private void radioButtonHeader_CheckedChanged(object sender, System.EventArgs e)
        {
            // Each type button sets the other to its opposite, so one stays checked. The nested
            // event assigns a value that is already in place, which ends the chain.
            this.radioButtonFooter.Checked = !this.radioButtonHeader.Checked;
        }

        private void radioButtonFooter_CheckedChanged(object sender, System.EventArgs e)
        {
            this.radioButtonHeader.Checked = !this.radioButtonFooter.Checked;
        }

        private void remHeaderFooterButton_Click(object sender, System.EventArgs e)
        {
            // Removes every page kind, whatever options are chosen in the dialog.
            this.tx.HeadersAndFooters.Remove(HeaderFooterType.AllPages);
            // Each page kind is removed with no existence check, unlike deleteHeaderFooter, which
            // calls GetItem first.
            this.tx.HeadersAndFooters.Remove(HeaderFooterType.FirstPage);
            this.tx.HeadersAndFooters.Remove(HeaderFooterType.EvenPage);
            this.tx.HeadersAndFooters.Remove(HeaderFooterType.OddPage);
            // The right-hand assignment runs first, and the paired handlers react to each change.
            // If Footer was checked, clearing it checks Header; clearing Header then checks Footer
            // again. The result is Footer checked and Header clear whenever either was checked
            // before. Both stay clear only when both already were.
            this.radioButtonHeader.Checked = this.radioButtonFooter.Checked = false;
        }

        private void pageRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            // A radio group raises this for the button being unchecked too, so only the newly
            // checked one is handled.
            if (rb.Checked == false) return;
            HeaderFooterType t;
            // The Tag string is compared exactly, including case and spacing. The page buttons on
            // this form carry "Right Pages", "Left Pages" and "All Pages", which match none of the
            // strings below, so for them the method returns without changing the type buttons.
            string Tag = (rb.Tag as string);
            if (Tag == null) return;
            if (Tag == "FirstPage")
            {
                t = HeaderFooterType.FirstPage;
            }
            else if (Tag == "EvenPage")
            {
                t = HeaderFooterType.EvenPage;
            }
            else if (Tag == "OddPage")
            {
                t = HeaderFooterType.OddPage;
            }
            else if (Tag == "AllPages")
            {
                t = HeaderFooterType.AllPages;
            }
            else
            {
                return;
            }
             
            // The type buttons follow the Header and Footer bits of t. Each assignment can fire
            // the paired handlers, so the second line has the final say.
            this.radioButtonHeader.Checked = ((t & HeaderFooterType.Header) > 0);
            this.radioButtonFooter.Checked = ((t & HeaderFooterType.Footer) > 0);
        }

        private void frmHeaderSettings_Load(object sender, EventArgs e)
        {
            // Both type buttons start clear, so the state shown reflects only what the search
            // below finds.
            radioButtonHeader.Checked = false;
            radioButtonFooter.Checked = false;
            HeaderFooter h = null;
            // An odd-page section wins over even, first-page and all-pages sections. Only the
            // first section found affects the dialog.
            findHeaderFooter(out h, HeaderFooterType.OddPage);
            if (h != null)
            {
                // Checking a page button fires pageRadioButton_CheckedChanged. Its Tag matches
                // nothing there, so the type buttons set next keep their values.
                rbRightPages.Checked=true;
                if (h.Type.ToString().Contains("Header")) radioButtonHeader.Checked = true;
                // If the type name contained both words, checking Footer here would uncheck Header
                // through the paired handler, so Footer would win.
                if (h.Type.ToString().Contains("Footer")) radioButtonFooter.Checked = true;
                return;
            }
            findHeaderFooter(out h, HeaderFooterType.EvenPage);
            if (h != null)
            {
                rbLeftPages.Checked = true;
                if (h.Type.ToString().Contains("Header")) radioButtonHeader.Checked = true;
                if (h.Type.ToString().Contains("Footer")) radioButtonFooter.Checked = true;
                return;
            }
            findHeaderFooter(out h, HeaderFooterType.FirstPage);
            if (h != null)
            {
                // A first-page section maps to the All Pages button, not to Left or Right Pages.
                rbAllPages.Checked = true;
                if (h.Type.ToString().Contains("Header")) radioButtonHeader.Checked = true;
                if (h.Type.ToString().Contains("Footer")) radioButtonFooter.Checked = true;
                return;
            }
            findHeaderFooter(out h, HeaderFooterType.AllPages);
            if (h != null)
            {
                rbAllPages.Checked = true;
                if (h.Type.ToString().Contains("Header")) radioButtonHeader.Checked = true;
                if (h.Type.ToString().Contains("Footer")) radioButtonFooter.Checked = true;
                return;
            }
           // If no section of any page kind exists, both type buttons stay clear, and All Pages
           // stays checked from the designer.
           return;
        }

        private void checkBoxChanged(object sender, EventArgs e)
        {
            // Clearing Header when it is checked makes its handler check Footer, so this does not
            // always leave both clear.
            radioButtonHeader.Checked = false;
            radioButtonFooter.Checked = false;
        }
    }
}
