using System;
using System.Collections.Generic;
using TXTextControl;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Text;
using System.Xml;

namespace NordeLio
{
	public class Form1 : System.Windows.Forms.Form
	{
		System.ComponentModel.IContainer components;
		TXTextControl.StatusBar statusBar1;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem editToolStripMenuItem;
		private ToolStripMenuItem insertToolStripMenuItem;
		private ToolStripMenuItem formatToolStripMenuItem;
		private ToolStripMenuItem tableToolStripMenuItem;
		private ToolStripMenuItem newToolStripMenuItem;
		private ToolStripMenuItem openToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem saveToolStripMenuItem;
		private ToolStripMenuItem saveAsToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem pageSetupToolStripMenuItem;
		private ToolStripMenuItem printToolStripMenuItem;
		private ToolStripMenuItem printToolStripMenuItem1;
		private ToolStripSeparator toolStripMenuItem3;
		private ToolStripMenuItem exitToolStripMenuItem;
		private ToolStripMenuItem undoToolStripMenuItem;
		private ToolStripMenuItem redoToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem4;
		private ToolStripMenuItem cutToolStripMenuItem;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem5;
		private ToolStripMenuItem selectAllToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem6;
		private ToolStripMenuItem findToolStripMenuItem;
		private ToolStripMenuItem replaceToolStripMenuItem;
		private ToolStripMenuItem imageToolStripMenuItem;
		private ToolStripMenuItem characterToolStripMenuItem;
		private ToolStripMenuItem paragraphToolStripMenuItem;
		private ToolStripMenuItem tabsToolStripMenuItem;
		private ToolStripMenuItem textFrameToolStripMenuItem1;
		private ToolStripMenuItem bulletsAndNumberingToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem22;
		private ToolStripMenuItem propertiesToolStripMenuItem;
		private TXTextControl.ButtonBar buttonBar1;
		private Panel panel1;
		private SplitContainer splitContainer1;
		private TXTextControl.TextControl textControl1;
		private ToolStripSeparator toolStripMenuItem7;
		private ToolStripMenuItem insertToolStripMenuItem1;
		private ToolStripSeparator toolStripMenuItem8;
		private ToolStripMenuItem insertToolStripMenuItem2;
		private ToolStripMenuItem deleteToolStripMenuItem1;
		private ToolStripMenuItem rowBelowToolStripMenuItem;
		private ToolStripMenuItem rowAboveToolStripMenuItem;
		private ToolStripMenuItem columnToTheLeftToolStripMenuItem;
		private ToolStripMenuItem columnToTheRightToolStripMenuItem;
		private ToolStripMenuItem tableToolStripMenuItem2;
		private ToolStripMenuItem columnsToolStripMenuItem;
		private ToolStripMenuItem rowsToolStripMenuItem;
		private ToolStripMenuItem selectToolStripMenuItem;
		private ToolStripMenuItem tableToolStripMenuItem3;
		private ToolStripMenuItem rowToolStripMenuItem;
		private ToolStripMenuItem cellToolStripMenuItem;
		private Label label1;
		private ToolStripMenuItem toggleReportViewToolStripMenuItem;
		private ToolStripMenuItem imageToolStripMenuItem1;
		private OpenFileDialog openFileDialog1;
		private SaveFileDialog saveFileDialog1;
		private ToolTip toolTip1;
		private ToolStripMenuItem gridlinesToolStripMenuItem;
		private ToolStripMenuItem headerFooterToolStripMenuItem;
		private ToolStripMenuItem viewToolStripMenuItem;
		private ToolStripMenuItem headersAndFootersToolStripMenuItem;
		private ToolStripMenuItem wholePageToolStripMenuItem;
		private ToolStripMenuItem exportToolStripMenuItem;
		private ToolStripMenuItem openDataFileToolStripMenuItem;
		private string datafile;
		private bool needsave;
		private bool CtrlFlag;
		HeaderFooter header;
		static cdata tags;
		static cdata ltftags;
		string resfile = "";
		string template = "";
		string filename = "";
		string ltffile = "";
		string language = "English";
		Dictionary<string, string> ltf = new Dictionary<string, string>();
		TextField totpages = new TextField();
		private TabControl tabControl1;
		private TabPage tabPage1;
		private ListBox listBox1;
		private TabPage tabPage2;
		private ListBox listBox2;
		bool AllowHeaderDeactivate = true;
		private OpenFileDialog openFileDialog2;
		private OpenFileDialog openFileDialog3;
		NordeLio.Properties.Settings set;
		byte[] doc1;
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.statusBar1 = new TXTextControl.StatusBar();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openDataFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.pageSetupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.printToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.printToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
			this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
			this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
			this.findToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.replaceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripSeparator();
			this.toggleReportViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.headersAndFootersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.wholePageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.imageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.formatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.characterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.paragraphToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tabsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.textFrameToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.imageToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.bulletsAndNumberingToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.headerFooterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tableToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripSeparator();
			this.insertToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.rowBelowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rowAboveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.columnToTheLeftToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.columnToTheRightToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.tableToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.columnsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tableToolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.rowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.cellToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem22 = new System.Windows.Forms.ToolStripSeparator();
			this.gridlinesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.buttonBar1 = new TXTextControl.ButtonBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.textControl1 = new TXTextControl.TextControl();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.listBox2 = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
			this.openFileDialog3 = new System.Windows.Forms.OpenFileDialog();
			this.menuStrip1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusBar1
			// 
			resources.ApplyResources(this.statusBar1, "statusBar1");
			this.statusBar1.Name = "statusBar1";
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.editToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.insertToolStripMenuItem,
            this.formatToolStripMenuItem,
            this.tableToolStripMenuItem});
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Name = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.openToolStripMenuItem,
            this.openDataFileToolStripMenuItem,
            this.toolStripMenuItem1,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.exportToolStripMenuItem,
            this.toolStripMenuItem2,
            this.pageSetupToolStripMenuItem,
            this.printToolStripMenuItem,
            this.printToolStripMenuItem1,
            this.toolStripMenuItem3,
            this.exitToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			resources.ApplyResources(this.fileToolStripMenuItem, "fileToolStripMenuItem");
			this.fileToolStripMenuItem.DropDownOpening += new System.EventHandler(this.fileToolStripMenuItem_DropDownOpening);
			// 
			// newToolStripMenuItem
			// 
			this.newToolStripMenuItem.Name = "newToolStripMenuItem";
			resources.ApplyResources(this.newToolStripMenuItem, "newToolStripMenuItem");
			this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			resources.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
			this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// openDataFileToolStripMenuItem
			// 
			this.openDataFileToolStripMenuItem.Name = "openDataFileToolStripMenuItem";
			resources.ApplyResources(this.openDataFileToolStripMenuItem, "openDataFileToolStripMenuItem");
			this.openDataFileToolStripMenuItem.Click += new System.EventHandler(this.openDataFileToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
			// 
			// saveToolStripMenuItem
			// 
			this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
			resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
			this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
			// 
			// saveAsToolStripMenuItem
			// 
			this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
			resources.ApplyResources(this.saveAsToolStripMenuItem, "saveAsToolStripMenuItem");
			this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
			// 
			// exportToolStripMenuItem
			// 
			this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
			resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
			this.exportToolStripMenuItem.Click += new System.EventHandler(this.exportToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// pageSetupToolStripMenuItem
			// 
			this.pageSetupToolStripMenuItem.Name = "pageSetupToolStripMenuItem";
			resources.ApplyResources(this.pageSetupToolStripMenuItem, "pageSetupToolStripMenuItem");
			this.pageSetupToolStripMenuItem.Click += new System.EventHandler(this.pageSetupToolStripMenuItem_Click);
			// 
			// printToolStripMenuItem
			// 
			this.printToolStripMenuItem.Name = "printToolStripMenuItem";
			resources.ApplyResources(this.printToolStripMenuItem, "printToolStripMenuItem");
			this.printToolStripMenuItem.Click += new System.EventHandler(this.printToolStripMenuItem_Click);
			// 
			// printToolStripMenuItem1
			// 
			this.printToolStripMenuItem1.Name = "printToolStripMenuItem1";
			resources.ApplyResources(this.printToolStripMenuItem1, "printToolStripMenuItem1");
			this.printToolStripMenuItem1.Click += new System.EventHandler(this.printToolStripMenuItem1_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
			// 
			// exitToolStripMenuItem
			// 
			this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
			resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
			this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
			// 
			// editToolStripMenuItem
			// 
			this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem,
            this.toolStripMenuItem4,
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem,
            this.toolStripMenuItem5,
            this.selectAllToolStripMenuItem,
            this.toolStripMenuItem6,
            this.findToolStripMenuItem,
            this.replaceToolStripMenuItem,
            this.toolStripMenuItem7,
            this.toggleReportViewToolStripMenuItem});
			this.editToolStripMenuItem.Name = "editToolStripMenuItem";
			resources.ApplyResources(this.editToolStripMenuItem, "editToolStripMenuItem");
			// 
			// undoToolStripMenuItem
			// 
			this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
			resources.ApplyResources(this.undoToolStripMenuItem, "undoToolStripMenuItem");
			this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
			// 
			// redoToolStripMenuItem
			// 
			this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
			resources.ApplyResources(this.redoToolStripMenuItem, "redoToolStripMenuItem");
			this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			resources.ApplyResources(this.toolStripMenuItem4, "toolStripMenuItem4");
			// 
			// cutToolStripMenuItem
			// 
			this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
			resources.ApplyResources(this.cutToolStripMenuItem, "cutToolStripMenuItem");
			this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// pasteToolStripMenuItem
			// 
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
			// 
			// toolStripMenuItem5
			// 
			this.toolStripMenuItem5.Name = "toolStripMenuItem5";
			resources.ApplyResources(this.toolStripMenuItem5, "toolStripMenuItem5");
			// 
			// selectAllToolStripMenuItem
			// 
			this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
			resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
			this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
			// 
			// toolStripMenuItem6
			// 
			this.toolStripMenuItem6.Name = "toolStripMenuItem6";
			resources.ApplyResources(this.toolStripMenuItem6, "toolStripMenuItem6");
			// 
			// findToolStripMenuItem
			// 
			this.findToolStripMenuItem.Name = "findToolStripMenuItem";
			resources.ApplyResources(this.findToolStripMenuItem, "findToolStripMenuItem");
			this.findToolStripMenuItem.Click += new System.EventHandler(this.findToolStripMenuItem_Click);
			// 
			// replaceToolStripMenuItem
			// 
			this.replaceToolStripMenuItem.Name = "replaceToolStripMenuItem";
			resources.ApplyResources(this.replaceToolStripMenuItem, "replaceToolStripMenuItem");
			this.replaceToolStripMenuItem.Click += new System.EventHandler(this.replaceToolStripMenuItem_Click);
			// 
			// toolStripMenuItem7
			// 
			this.toolStripMenuItem7.Name = "toolStripMenuItem7";
			resources.ApplyResources(this.toolStripMenuItem7, "toolStripMenuItem7");
			// 
			// toggleReportViewToolStripMenuItem
			// 
			this.toggleReportViewToolStripMenuItem.Name = "toggleReportViewToolStripMenuItem";
			resources.ApplyResources(this.toggleReportViewToolStripMenuItem, "toggleReportViewToolStripMenuItem");
			this.toggleReportViewToolStripMenuItem.Click += new System.EventHandler(this.toggleReportViewToolStripMenuItem_Click);
			// 
			// viewToolStripMenuItem
			// 
			this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.headersAndFootersToolStripMenuItem,
            this.wholePageToolStripMenuItem});
			this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
			resources.ApplyResources(this.viewToolStripMenuItem, "viewToolStripMenuItem");
			this.viewToolStripMenuItem.DropDownOpening += new System.EventHandler(this.viewToolStripMenuItem_DropDownOpening);
			// 
			// headersAndFootersToolStripMenuItem
			// 
			this.headersAndFootersToolStripMenuItem.Name = "headersAndFootersToolStripMenuItem";
			resources.ApplyResources(this.headersAndFootersToolStripMenuItem, "headersAndFootersToolStripMenuItem");
			this.headersAndFootersToolStripMenuItem.Click += new System.EventHandler(this.headersAndFootersToolStripMenuItem_Click);
			// 
			// wholePageToolStripMenuItem
			// 
			this.wholePageToolStripMenuItem.Name = "wholePageToolStripMenuItem";
			resources.ApplyResources(this.wholePageToolStripMenuItem, "wholePageToolStripMenuItem");
			this.wholePageToolStripMenuItem.Click += new System.EventHandler(this.wholePageToolStripMenuItem_Click);
			// 
			// insertToolStripMenuItem
			// 
			this.insertToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.imageToolStripMenuItem});
			this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
			resources.ApplyResources(this.insertToolStripMenuItem, "insertToolStripMenuItem");
			// 
			// imageToolStripMenuItem
			// 
			this.imageToolStripMenuItem.Name = "imageToolStripMenuItem";
			resources.ApplyResources(this.imageToolStripMenuItem, "imageToolStripMenuItem");
			this.imageToolStripMenuItem.Click += new System.EventHandler(this.imageToolStripMenuItem_Click);
			// 
			// formatToolStripMenuItem
			// 
			this.formatToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.characterToolStripMenuItem,
            this.paragraphToolStripMenuItem,
            this.tabsToolStripMenuItem,
            this.textFrameToolStripMenuItem1,
            this.imageToolStripMenuItem1,
            this.bulletsAndNumberingToolStripMenuItem,
            this.headerFooterToolStripMenuItem});
			this.formatToolStripMenuItem.Name = "formatToolStripMenuItem";
			resources.ApplyResources(this.formatToolStripMenuItem, "formatToolStripMenuItem");
			this.formatToolStripMenuItem.DropDownOpening += new System.EventHandler(this.formatToolStripMenuItem_DropDownOpening);
			// 
			// characterToolStripMenuItem
			// 
			this.characterToolStripMenuItem.Name = "characterToolStripMenuItem";
			resources.ApplyResources(this.characterToolStripMenuItem, "characterToolStripMenuItem");
			this.characterToolStripMenuItem.Click += new System.EventHandler(this.characterToolStripMenuItem_Click);
			// 
			// paragraphToolStripMenuItem
			// 
			this.paragraphToolStripMenuItem.Name = "paragraphToolStripMenuItem";
			resources.ApplyResources(this.paragraphToolStripMenuItem, "paragraphToolStripMenuItem");
			this.paragraphToolStripMenuItem.Click += new System.EventHandler(this.paragraphToolStripMenuItem_Click);
			// 
			// tabsToolStripMenuItem
			// 
			this.tabsToolStripMenuItem.Name = "tabsToolStripMenuItem";
			resources.ApplyResources(this.tabsToolStripMenuItem, "tabsToolStripMenuItem");
			this.tabsToolStripMenuItem.Click += new System.EventHandler(this.tabsToolStripMenuItem_Click);
			// 
			// textFrameToolStripMenuItem1
			// 
			this.textFrameToolStripMenuItem1.Name = "textFrameToolStripMenuItem1";
			resources.ApplyResources(this.textFrameToolStripMenuItem1, "textFrameToolStripMenuItem1");
			this.textFrameToolStripMenuItem1.Click += new System.EventHandler(this.textFrameToolStripMenuItem1_Click);
			// 
			// imageToolStripMenuItem1
			// 
			this.imageToolStripMenuItem1.Name = "imageToolStripMenuItem1";
			resources.ApplyResources(this.imageToolStripMenuItem1, "imageToolStripMenuItem1");
			this.imageToolStripMenuItem1.Click += new System.EventHandler(this.imageToolStripMenuItem1_Click);
			// 
			// bulletsAndNumberingToolStripMenuItem
			// 
			this.bulletsAndNumberingToolStripMenuItem.Name = "bulletsAndNumberingToolStripMenuItem";
			resources.ApplyResources(this.bulletsAndNumberingToolStripMenuItem, "bulletsAndNumberingToolStripMenuItem");
			this.bulletsAndNumberingToolStripMenuItem.Click += new System.EventHandler(this.bulletsAndNumberingToolStripMenuItem_Click);
			// 
			// headerFooterToolStripMenuItem
			// 
			this.headerFooterToolStripMenuItem.Name = "headerFooterToolStripMenuItem";
			resources.ApplyResources(this.headerFooterToolStripMenuItem, "headerFooterToolStripMenuItem");
			this.headerFooterToolStripMenuItem.Click += new System.EventHandler(this.headerFooterToolStripMenuItem_Click);
			// 
			// tableToolStripMenuItem
			// 
			this.tableToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertToolStripMenuItem1,
            this.toolStripMenuItem8,
            this.insertToolStripMenuItem2,
            this.deleteToolStripMenuItem1,
            this.selectToolStripMenuItem,
            this.toolStripMenuItem22,
            this.gridlinesToolStripMenuItem,
            this.propertiesToolStripMenuItem});
			this.tableToolStripMenuItem.Name = "tableToolStripMenuItem";
			resources.ApplyResources(this.tableToolStripMenuItem, "tableToolStripMenuItem");
			this.tableToolStripMenuItem.DropDownOpening += new System.EventHandler(this.tableToolStripMenuItem_DropDownOpening);
			// 
			// insertToolStripMenuItem1
			// 
			this.insertToolStripMenuItem1.Name = "insertToolStripMenuItem1";
			resources.ApplyResources(this.insertToolStripMenuItem1, "insertToolStripMenuItem1");
			this.insertToolStripMenuItem1.Click += new System.EventHandler(this.insertToolStripMenuItem1_Click);
			// 
			// toolStripMenuItem8
			// 
			this.toolStripMenuItem8.Name = "toolStripMenuItem8";
			resources.ApplyResources(this.toolStripMenuItem8, "toolStripMenuItem8");
			// 
			// insertToolStripMenuItem2
			// 
			this.insertToolStripMenuItem2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.rowBelowToolStripMenuItem,
            this.rowAboveToolStripMenuItem,
            this.columnToTheLeftToolStripMenuItem,
            this.columnToTheRightToolStripMenuItem});
			this.insertToolStripMenuItem2.Name = "insertToolStripMenuItem2";
			resources.ApplyResources(this.insertToolStripMenuItem2, "insertToolStripMenuItem2");
			this.insertToolStripMenuItem2.DropDownOpening += new System.EventHandler(this.insertToolStripMenuItem2_DropDownOpening);
			// 
			// rowBelowToolStripMenuItem
			// 
			this.rowBelowToolStripMenuItem.Name = "rowBelowToolStripMenuItem";
			resources.ApplyResources(this.rowBelowToolStripMenuItem, "rowBelowToolStripMenuItem");
			this.rowBelowToolStripMenuItem.Click += new System.EventHandler(this.rowBelowToolStripMenuItem_Click);
			// 
			// rowAboveToolStripMenuItem
			// 
			this.rowAboveToolStripMenuItem.Name = "rowAboveToolStripMenuItem";
			resources.ApplyResources(this.rowAboveToolStripMenuItem, "rowAboveToolStripMenuItem");
			this.rowAboveToolStripMenuItem.Click += new System.EventHandler(this.rowAboveToolStripMenuItem_Click);
			// 
			// columnToTheLeftToolStripMenuItem
			// 
			this.columnToTheLeftToolStripMenuItem.Name = "columnToTheLeftToolStripMenuItem";
			resources.ApplyResources(this.columnToTheLeftToolStripMenuItem, "columnToTheLeftToolStripMenuItem");
			this.columnToTheLeftToolStripMenuItem.Click += new System.EventHandler(this.columnToTheLeftToolStripMenuItem_Click);
			// 
			// columnToTheRightToolStripMenuItem
			// 
			this.columnToTheRightToolStripMenuItem.Name = "columnToTheRightToolStripMenuItem";
			resources.ApplyResources(this.columnToTheRightToolStripMenuItem, "columnToTheRightToolStripMenuItem");
			this.columnToTheRightToolStripMenuItem.Click += new System.EventHandler(this.columnToTheRightToolStripMenuItem_Click);
			// 
			// deleteToolStripMenuItem1
			// 
			this.deleteToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tableToolStripMenuItem2,
            this.columnsToolStripMenuItem,
            this.rowsToolStripMenuItem});
			this.deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
			resources.ApplyResources(this.deleteToolStripMenuItem1, "deleteToolStripMenuItem1");
			this.deleteToolStripMenuItem1.DropDownOpening += new System.EventHandler(this.deleteToolStripMenuItem1_DropDownOpening);
			// 
			// tableToolStripMenuItem2
			// 
			this.tableToolStripMenuItem2.Name = "tableToolStripMenuItem2";
			resources.ApplyResources(this.tableToolStripMenuItem2, "tableToolStripMenuItem2");
			this.tableToolStripMenuItem2.Click += new System.EventHandler(this.tableToolStripMenuItem2_Click);
			// 
			// columnsToolStripMenuItem
			// 
			this.columnsToolStripMenuItem.Name = "columnsToolStripMenuItem";
			resources.ApplyResources(this.columnsToolStripMenuItem, "columnsToolStripMenuItem");
			this.columnsToolStripMenuItem.Click += new System.EventHandler(this.columnsToolStripMenuItem_Click);
			// 
			// rowsToolStripMenuItem
			// 
			this.rowsToolStripMenuItem.Name = "rowsToolStripMenuItem";
			resources.ApplyResources(this.rowsToolStripMenuItem, "rowsToolStripMenuItem");
			this.rowsToolStripMenuItem.Click += new System.EventHandler(this.rowsToolStripMenuItem_Click);
			// 
			// selectToolStripMenuItem
			// 
			this.selectToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tableToolStripMenuItem3,
            this.rowToolStripMenuItem,
            this.cellToolStripMenuItem});
			this.selectToolStripMenuItem.Name = "selectToolStripMenuItem";
			resources.ApplyResources(this.selectToolStripMenuItem, "selectToolStripMenuItem");
			this.selectToolStripMenuItem.DropDownOpening += new System.EventHandler(this.selectToolStripMenuItem_DropDownOpening);
			// 
			// tableToolStripMenuItem3
			// 
			this.tableToolStripMenuItem3.Name = "tableToolStripMenuItem3";
			resources.ApplyResources(this.tableToolStripMenuItem3, "tableToolStripMenuItem3");
			this.tableToolStripMenuItem3.Click += new System.EventHandler(this.tableToolStripMenuItem3_Click);
			// 
			// rowToolStripMenuItem
			// 
			this.rowToolStripMenuItem.Name = "rowToolStripMenuItem";
			resources.ApplyResources(this.rowToolStripMenuItem, "rowToolStripMenuItem");
			this.rowToolStripMenuItem.Click += new System.EventHandler(this.rowToolStripMenuItem_Click);
			// 
			// cellToolStripMenuItem
			// 
			this.cellToolStripMenuItem.Name = "cellToolStripMenuItem";
			resources.ApplyResources(this.cellToolStripMenuItem, "cellToolStripMenuItem");
			this.cellToolStripMenuItem.Click += new System.EventHandler(this.cellToolStripMenuItem_Click);
			// 
			// toolStripMenuItem22
			// 
			this.toolStripMenuItem22.Name = "toolStripMenuItem22";
			resources.ApplyResources(this.toolStripMenuItem22, "toolStripMenuItem22");
			// 
			// gridlinesToolStripMenuItem
			// 
			this.gridlinesToolStripMenuItem.Name = "gridlinesToolStripMenuItem";
			resources.ApplyResources(this.gridlinesToolStripMenuItem, "gridlinesToolStripMenuItem");
			this.gridlinesToolStripMenuItem.Click += new System.EventHandler(this.gridlinesToolStripMenuItem_Click);
			// 
			// propertiesToolStripMenuItem
			// 
			this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
			resources.ApplyResources(this.propertiesToolStripMenuItem, "propertiesToolStripMenuItem");
			this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.propertiesToolStripMenuItem_Click);
			// 
			// buttonBar1
			// 
			this.buttonBar1.ButtonOffsets = new int[] {
        0,
        0,
        10,
        0,
        0,
        10,
        0,
        0,
        0,
        10,
        0,
        10,
        10,
        0,
        0,
        0,
        0,
        0,
        0,
        0,
        0};
			this.buttonBar1.ButtonPositions = new TXTextControl.Button[] {
        TXTextControl.Button.New,
        TXTextControl.Button.Open,
        TXTextControl.Button.Save,
        TXTextControl.Button.Print,
        TXTextControl.Button.PrintPreview,
        TXTextControl.Button.Cut,
        TXTextControl.Button.Copy,
        TXTextControl.Button.Paste,
        TXTextControl.Button.Undo,
        TXTextControl.Button.Redo,
        TXTextControl.Button.Find,
        TXTextControl.Button.About,
        TXTextControl.Button.Cancel,
        default(TXTextControl.Button),
        default(TXTextControl.Button),
        default(TXTextControl.Button),
        default(TXTextControl.Button),
        default(TXTextControl.Button),
        default(TXTextControl.Button),
        default(TXTextControl.Button),
        default(TXTextControl.Button)};
			this.buttonBar1.ButtonSeparators = new bool[] {
        false,
        false,
        true,
        false,
        false,
        true,
        false,
        false,
        false,
        true,
        false,
        true,
        true,
        false,
        false,
        false,
        false,
        false,
        false,
        false,
        false};
			resources.ApplyResources(this.buttonBar1, "buttonBar1");
			this.buttonBar1.Name = "buttonBar1";
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.panel1.Controls.Add(this.splitContainer1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// splitContainer1
			// 
			this.splitContainer1.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.textControl1);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
			this.splitContainer1.Panel2.Controls.Add(this.label1);
			// 
			// textControl1
			// 
			this.textControl1.AllowDrop = true;
			resources.ApplyResources(this.textControl1, "textControl1");
			this.textControl1.HideSelection = false;
			this.textControl1.Name = "textControl1";
			this.textControl1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textControl1_KeyDown);
			this.textControl1.HeaderFooterDeactivated += new TXTextControl.HeaderFooterEventHandler(this.textControl1_HeaderFooterDeactivated);
			this.textControl1.VScroll += new System.EventHandler(this.textControl1_VScroll);
			this.textControl1.HeaderFooterActivated += new TXTextControl.HeaderFooterEventHandler(this.textControl1_HeaderFooterActivated);
			this.textControl1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textControl1_KeyPress);
			this.textControl1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textControl1_KeyUp);
			this.textControl1.Changed += new System.EventHandler(this.textControl1_Changed);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.listBox1);
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// listBox1
			// 
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.FormattingEnabled = true;
			this.listBox1.Name = "listBox1";
			this.listBox1.TabStop = false;
			this.toolTip1.SetToolTip(this.listBox1, resources.GetString("listBox1.ToolTip"));
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			this.listBox1.DoubleClick += new System.EventHandler(listBox1_DoubleClick_1);
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.listBox2);
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// listBox2
			// 
			resources.ApplyResources(this.listBox2, "listBox2");
			this.listBox2.FormattingEnabled = true;
			this.listBox2.Name = "listBox2";
			this.listBox2.SelectedIndexChanged += new System.EventHandler(this.listBox2_SelectedIndexChanged);
			this.listBox2.DoubleClick += new System.EventHandler(this.listBox2_DoubleClick);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
			// 
			// saveFileDialog1
			// 
			this.saveFileDialog1.DefaultExt = "RTF";
			resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
			// 
			// openFileDialog2
			// 
			this.openFileDialog2.FileName = "openFileDialog2";
			resources.ApplyResources(this.openFileDialog2, "openFileDialog2");
			// 
			// openFileDialog3
			// 
			this.openFileDialog3.FileName = "openFileDialog3";
			// 
			// Form1
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.buttonBar1);
			this.Controls.Add(this.statusBar1);
			this.Controls.Add(this.menuStrip1);
			this.KeyPreview = true;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "Form1";
			this.WindowState = FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Shown += new System.EventHandler(this.Form1_Shown);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			this.splitContainer1.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		void LoadTags(string xmlfile)
		{
			tags.Clear();
			ltftags.Clear();

			if (!File.Exists(xmlfile)) return;
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			StringReader sr = new StringReader(File.ReadAllText(xmlfile, Encoding.Default));
			doc.Load(sr);
			XmlNode root = doc.DocumentElement;
			ReadXML(root, "");
			XmlNode ltf = root["LTF"];
			if (ltf != null)
			{
				foreach (XmlNode node in ltf.ChildNodes)
				{
					XmlNode name = node["Name"];
					XmlNode data = node["Data"];
					ltftags.Add(name.InnerText, data.InnerText);
				}
			}
			listBox1.Items.Clear();
			listBox2.Items.Clear();

			foreach (string key in tags.Keys())
			{
				listBox1.Items.Add(key);
			}
			foreach (string key in ltftags.Keys())
			{
				listBox2.Items.Add(key);
			}
			listBox1.Items.Add("PAGENR");
			listBox1.Items.Add("PAGES");
			listBox1.Items.Add("DATE");
			listBox1.Items.Add("TIME");

		}
		void ReadXML(XmlNode root, string name)
		{
			if (root.ChildNodes == null) return;
			string punk = "";
			if (name != "")
			{
				punk = ".";
			}
			if (name == "LTF")
			{
				return;
			}
			string dat = "";

			foreach (XmlNode node in root.ChildNodes)
			{
				if (node.Value != null)
				{
					if (node.Name == "#text")
					{
						dat = node.Value;
						continue;
					}
					if (name.Contains("LTF_"))
					{
						if (node.Value.Trim() != "")
						{
							string ltftag = name.Replace("LTF_", "");
							ltftags.Add(ltftag, node.Value);
						}
					}
					else
					{
						tags.Add(name, node.Value);
					}
				}
				ReadXML(node, name + punk + node.Name);
			}
			string Format = "";
			if(root.Attributes!=null)
			{ 
				XmlNode at = root.Attributes.GetNamedItem("Format");
				if (at != null)
				{
					Format = at.InnerText;
				}
			}
			if (!root.HasChildNodes || dat != "")
			{
				if (name.Contains("LTF_"))
				{
					if (dat.Trim() != "")
					{
						string ltftag = name.Replace("LTF_", "");
						ltftags.Add(ltftag, dat);
					}
				}
				else
				{
					tags.Add(name, dat);
					tags.AddAttribute(name, Format);
				}
			}
		}
		public Form1()
		{
			InitializeComponent();
			tags = new cdata();
			ltftags = new cdata();
			this.textControl1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.textControl1_MouseWheel);
		}
		void LoadLTF(string skv, string language)
		{
			if (!File.Exists(skv)) return;
			string[] lines = File.ReadAllLines(skv, Encoding.Default);
			if (lines.Length < 2) return;
			string[] split;
			split = lines[0].Split(';');
			int col;
			for (col = 0; col < split.Length; col++)
			{
				if (split[col].Trim().ToUpper() == language.Trim().ToUpper()) break;
			}
			if (col >= split.Length) return;
			for (int row = 1; row < lines.Length; row++)
			{
				if (lines[row].Trim() == "") continue;
				split = lines[row].Split(';');
				if (split.Length > col) ltf[split[0]] = split[col];
			}
		}
		void Form1_Load(object sender, EventArgs e)
		{
			textControl1.ButtonBar = this.buttonBar1;
			textControl1.StatusBar = this.statusBar1;
			this.textControl1.ViewMode = ViewMode.PageView;
		}
		void NewDoc()
		{
			textControl1.Tables.GridLines = !splitContainer1.Panel2Collapsed;
			textControl1.ResetContents();
			filename = "<Untiteled>";
			needsave = true;
			this.Text = "DORROTRA Report - " + filename;
		}
		void textControl1_MouseWheel(object sender, MouseEventArgs e)
		{
			if (!CtrlFlag) return;
			try
			{
				textControl1.ZoomFactor += e.Delta / 20;
			}
			catch { }
		}
		private void tableToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			Table t = textControl1.Tables.GetItem();
			propertiesToolStripMenuItem.Enabled = t != null;
			gridlinesToolStripMenuItem.Checked = textControl1.Tables.GridLines;
			insertToolStripMenuItem1.Enabled = textControl1.Tables.CanAdd;
		}
		void RunReport()
		{
			if ((!SaveFile(filename)) && (File.GetAttributes(filename) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
			{
				MessageBox.Show("Please save file first");
				return;
			}
			FileOpen(filename);
			this.Text = "DORROTRA Report - Working...";
			textControl1.Tables.GridLines = false;
			splitContainer1.Visible = false;
			totpages = new TextField();
			textControl1.BackColor = Color.White;
			textControl1.Save(out doc1, BinaryStreamType.RichTextFormat);
			splitContainer1.Panel2Collapsed = true;
			RemoveHidden();
			TranslateText();
			ReplaceTables(textControl1.Tables);
			ReplaceText(0, -1, 0);
			ReplaceHeaderFooters();
			textControl1.Selection.Start = 0;
			textControl1.Selection.Length = 0;
			textControl1.ScrollLocation = new Point(textControl1.ScrollLocation.X,0);
			filename = resfile;
			SaveFile(filename);
			FileOpen(filename);
			splitContainer1.Visible = true;
		}
		void RemoveHidden()
		{
			int start = 0;
			while (true)
			{
				start = textControl1.Find("{{<<", start, FindOptions.MatchCase);
				if (start < 0) break;
				int end = textControl1.Find(">>",start,FindOptions.MatchCase);
				if (end < 0)
				{
					start++;
					continue; 
				}
				textControl1.Selection.Start = start;
				textControl1.Selection.Length = (end-start)+2;
				string txt = textControl1.Selection.Text;
				string ff = txt.Substring(4, txt.Length - 6);
				string[] split = ff.Split(new char[] { ',' });
				string val = tags.Get(split[0],0);
				int rc;

				if (!Int32.TryParse(val, out rc)) rc = 1;
				int sx = textControl1.Find("}}", start, FindOptions.MatchCase);
				if (sx < 0)
				{
					start++;
					continue;
				}
				if (rc == 1)
				{
					textControl1.Selection.Start = sx;
					textControl1.Selection.Length = 2;
					textControl1.Selection.Text = "";
					textControl1.Selection.Start = start;
					textControl1.Selection.Length = (end - start) + 2;
					textControl1.Selection.Text = "";
					start++;
					continue;
				}
				textControl1.Selection.Start = start;
				textControl1.Selection.Length = (sx - start) + 2;
				textControl1.Selection.Text = "";
				start++;
			}
		}
		void TranslateText()
		{
			int start = 0;
			while (true)
			{
				start = textControl1.Find("{", start, FindOptions.MatchCase);
				if (start < 0) break;
				int end = textControl1.Find("}", start, FindOptions.MatchCase);
				if (end < 0)
				{
					start++;
					continue;
				}
				textControl1.Selection.Start = start;
				textControl1.Selection.Length = (end - start) + 1;
				string txt = textControl1.Selection.Text; 
				string ff = txt.Substring(1, txt.Length - 2);

				string[] split = ff.Split(new char[] { ',' });
				string val = split[0];
				if (ltftags.TagExists(split[0]))
				{
					val=ltftags.Get(split[0],0);
				}
				textControl1.Selection.Text = val;
				start += val.Length;
			}
		}
		void TranslateTextHeader()
		{
			if (header == null) return;
			this.AllowHeaderDeactivate = false;
			int start = 0;
			while (true)
			{
				start = textControl1.Find("{", start, FindOptions.MatchCase);
				if (start < 0) break;
				int end = textControl1.Find("}", start, FindOptions.MatchCase);
				if (end < 0)
				{
					start++;
					continue;
				}
				header.Selection.Start = start;
				header.Selection.Length = (end - start) + 1;
				string txt = header.Selection.Text;
				string ff = txt.Substring(1, txt.Length - 2);

				string[] split = ff.Split(new char[] { ',' });
				string val = split[0];
				if (ltftags.TagExists(split[0]))
				{
					val = ltftags.Get(split[0], 0);
				}

				header.Selection.Text = val;
				start += val.Length;
			}
			this.AllowHeaderDeactivate = true;

		}
		void ReplaceHeaderFooters()
		{
			HeaderFooter h = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.Header);
			if (h != null)
			{
				h.Activate();
				TranslateTextHeader();
				ReplaceTextHeader(0, -1, 0);
				h.Deactivate();
			}
			h = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.FirstPageHeader);
			if (h != null)
			{
				h.Activate();
				TranslateTextHeader();
				ReplaceTextHeader(0, -1, 0);
				h.Deactivate();
			}
			h = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.FirstPageFooter);
			if (h != null)
			{
				h.Activate();
				TranslateTextHeader();
				ReplaceTextHeader(0, -1, 0);
				h.Deactivate();
			}
			h = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.Footer);
			if (h != null)
			{
				h.Activate();
				TranslateTextHeader();
				ReplaceTextHeader(0, -1, 0);
				h.Deactivate();
			}
		}
		void ReplaceTables(TableCollection tables)
		{
			foreach (Table t in tables)
			{
				ReplaceTable(t);
			}
		}
		void ReplaceTable(Table t)
		{
			int level = t.NestedLevel;
			int colCount = t.Columns.Count;
			for (int row = 1; row <= t.Rows.Count; row++)
			{
				int maxExpand = 0;
				for (int col = 1; col <= colCount; col++)
				{
					TableCell cell = t.Cells.GetItem(row, col);
					int ex = GetMaxExpand(cell.Text);
					if (ex > maxExpand) maxExpand = ex;
				}
				if (maxExpand > 1)
				{
					textControl1.Selection.Start = t.Cells.GetItem(row, 1).Start;
					textControl1.Selection.Length = 0;
					t.Rows.Add(TableAddPosition.Before, 1);
					t.Rows.GetItem(row + 1).Select();
					textControl1.Copy();
					textControl1.Selection.Length = 0;
					for (int i = row + 1; i < row + maxExpand; i++)
					{
						textControl1.Paste();
					}
					t.Rows.GetItem(row).Select();
					t.Rows.Remove();
				}
				for (int col = 1; col <= colCount; col++)
				{
					string s = t.Cells.GetItem(row, col).Text;
					int rowoff = 0;
					for (int rw = row; rw < row + maxExpand; rw++)
					{
						TableCell cell = t.Cells.GetItem(rw, col);
						if (cell.CellFormat.TopTextDistance <= 0)
						{
							cell.CellFormat.TopTextDistance = 17;
						}
						if (cell.CellFormat.BottomTextDistance <= 0)
						{
							cell.CellFormat.BottomTextDistance = 17;
						}


						ReplaceText(cell.Start, cell.Start + cell.Length, rowoff);
						rowoff++;
					}
				}
				if (maxExpand > 0)
				{
					row += maxExpand - 1;
				}
			}
		}
		int GetMaxExpand(string txt)
		{
			int count = 0;
			System.Text.RegularExpressions.Regex start = new System.Text.RegularExpressions.Regex("<<");
			System.Text.RegularExpressions.Regex end = new System.Text.RegularExpressions.Regex(">>");
			int idx = 0;
			System.Text.RegularExpressions.Match m = start.Match(txt, idx);
			while (m.Success)
			{
				int st = m.Index;
				m = end.Match(txt, st);
				if (m.Success==false) break;
				int en = m.Index;
				string val = txt.Substring(st + 2, en - st - 2);

				List<string> split;

				split = new List<string>(val.Split(new char[] { ',' }));
				val = split[0];
				if (tags.TagExists(val))
				{
					int rc = tags.RowCount(val);
					if (rc > count)
					{
						count = rc;
					}
				}
				m = start.Match(txt, en);
			}
			return count;
		}
		void ReplaceText(int start, int end, int row)
		{
			if (start < 1) start = 1;
			while (true)
			{
				start = textControl1.Find("<<", start - 1, FindOptions.MatchCase);
				if (start < 0) break;
				int end2 = textControl1.Find(">>", start, FindOptions.MatchCase);
				if (end2 < 0)
				{
					start += 2;
					continue;
				}
				
				if (end2 > end && end >= 0)
				{
					break;
				}
				textControl1.Selection.Start = start;
				textControl1.Selection.Length = (end2 - start) + 2;
				string txt = textControl1.Selection.Text;
				if (IsImage(txt))
				{
					InsertImage(txt, row);
					start++;
					if (end >= 0)
					{
						end -= txt.Length - 1;
					}
					continue;
				}
				string insert = GetData(txt, row);
				textControl1.Selection.Start = start;
				textControl1.Selection.Length = (end2 - start) + 2;
				textControl1.Selection.Text = insert;
				start += Math.Max(1, insert.Length);
				if(end>=0)
				{
					end -= txt.Length - insert.Length;
				}
			}
		}
		void ReplaceTextHeader(int start, int end, int row)
		{
			this.AllowHeaderDeactivate = false;
			if (start < 1) start = 1;
			while (true)
			{
				start = textControl1.Find("<<", start - 1, FindOptions.MatchCase);
				if (start < 0) break;
				int end2 = textControl1.Find(">>", start, FindOptions.MatchCase);
				if (end2 < 0)
				{
					start += 2;
					continue;
				}

				if (end2 > end && end >=0)
				{
					break;
				}
				header.Selection.Start = start;
				header.Selection.Length = (end2 - start) + 2;
				string txt = header.Selection.Text;
				if (IsImage(txt))
				{
					start += 2;
					continue;
				}
				string insert = GetData(txt, row);
				header.Selection.Start = start;
				header.Selection.Length = (end2 - start) + 2;
				header.Selection.Text = insert;
				start += Math.Max(1, insert.Length);
				if (end >= 0)
				{
					end -= txt.Length - insert.Length;
				}
			}
			this.AllowHeaderDeactivate = true;

		}

		bool IsImage(string tag)
		{
			string val = tag.Substring(2, tag.Length - 4);
			List<string> split = new List<string>(val.Split(new char[] { ',' }));
			val = split[0];
			string txt = "";
			if (tags.TagExists(val))
			{
				txt=tags.Get(val,0);
			}
			if (txt.Length < 5) return false;
			string extension = txt.Substring(0, 4);

			if (this.textControl1.Images == null)
			{
				return false;
			}
			if (extension[0] != '.') return false;
			string f = this.textControl1.Images.ImportFilters;
			List<string> flds = new List<string>(f.Split(new char[] { '|' }));
			for (int i = 0; i < flds.Count; i += 2)
			{
				if (flds[i].Contains(extension)) return true;
			}
			return false;
		}
		void InsertImage(string tag, int row)
		{
			textControl1.Selection.Text = "";

			string val = tag.Substring(2, tag.Length - 4);
			List<string> split = new List<string>(val.Split(new char[] { ',' }));
			val = split[0];

			string txt = "";
			if (tags.TagExists(val))
			{
				if (tags.RowCount(val) <= row)
				{
					row = tags.RowCount(val) - 1;
				}
				txt = tags.Get(val,row);
			}
			if (txt.Length < 5) return;
			string extension = txt.Substring(0, 4);
			txt = txt.Substring(4);
			string f = this.textControl1.Images.ImportFilters;
			List<string> flds = new List<string>(f.Split(new char[] { '|' }));
			int count = 0;
			for (int i = 0; i < flds.Count; i += 2)
			{
				count++;
				if (flds[i].Contains(extension)) break;
			}
			string fromfile = Application.UserAppDataPath+ "\\test"+ extension;
			B64StringToFile(txt, fromfile);
			TXTextControl.Image image = new TXTextControl.Image(fromfile, count);
			image.SaveMode = ImageSaveMode.ImageData;
			image.Moveable = true;
			image.Sizeable = true;
			textControl1.Images.Add(image, -1);
			File.Delete(fromfile);
			double ratio = (double)image.Size.Height / image.Size.Width;
			if (split.Count > 2)
			{
				double sizew = 0;
				double sizeh = 0;
				if (Double.TryParse(split[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sizew)
					&& Double.TryParse(split[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sizeh))
				{
					if(sizew > 0 || sizeh > 0)
					{ 
						if (sizew > 0 && sizeh > 0)
						{
							double d1 = sizeh / ratio;
							double d2 = sizew * ratio;
							if (d1 > sizew) sizeh = d2; else sizew = d1;
						}
						else
						{ 
							if (sizew <= 0) sizew = sizeh / ratio;
							if (sizeh <= 0) sizeh = sizew * ratio; 
						}
						int scalew = (int)((sizew * 1440.0 / 25.4) / image.Size.Width * 100);
						int scaleh = (int)((sizeh * 1440.0 / 25.4) / image.Size.Height * 100);

						image.HorizontalScaling = Math.Max(1,scalew);
						image.VerticalScaling = Math.Max(1,scaleh);
					}
				}
			}
		}

		TimeSpan SecondsToTime(double sectotal)
		{
			int day = (int)(sectotal / 86400.0);
			sectotal -= day * 86400;
			int hr = (int)(sectotal / 3600.0);
			sectotal -= hr * 3600;
			int min = (int)(sectotal / 60.0);
			sectotal -= min * 60;
			int sec = (int)sectotal;
			if (hr < 0 || hr > 23) hr = 0;
			if (min < 0 || min > 59) min = 0;
			if (sec < 0 || sec > 59) sec = 0;
			TimeSpan ts = new TimeSpan(day, hr, min, sec);
			return ts;
		}

		string GetData(string tag, int row)
		{
			try
			{
				string val = tag.Substring(2, tag.Length - 4);

				List<string> split = new List<string>(val.Split(new char[] { ',' }));
				val = split[0];

				string res;
				if (SpecialTag(split, out res)) return res;
				if (tags.TagExists(val))
				{
					if (tags.RowCount(val) <= row)
					{
						row = tags.RowCount(val) - 1;
					}
					if (split.Count > 1)
					{
						string s = tags.Get(val, row);
						double d;
						if (Double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
						{
							if (split[1] == "TS") return SecondsToTime(d).ToString();
							return string.Format("{0:" + split[1] + "}", d);
						}
					}
					else
					{
						return tags.Get(val, row);
					}
				}
				return "";
			}
			catch (Exception)
			{
				return tag;
			}
		}
		bool SpecialTag(List<string> split, out string res)
		{
			string tag = split[0].Trim().ToUpper();
			res = "";
			if (tag == "PAGENR")
			{
				if (header != null)
				{
					PageNumberField pf = new PageNumberField(1, NumberFormat.PageNumber);
					header.PageNumberFields.Add(pf);
				}
				return true;
			}
			if (tag == "PAGES")
			{
				totpages.Text = textControl1.Pages.ToString();
				if (header != null)
				{
					header.TextFields.Add(totpages);
				}
				else
				{
					textControl1.TextFields.Add(totpages);
				}
				return true;
			}
			if (tag == "DATE")
			{
				if (split.Count > 1)
				{
					res = string.Format("{0:" + split[1] + "}", DateTime.Now);
				}
				else
				{
					res = string.Format("{0:d}", DateTime.Now);
				}
				return true;
			}
			if (tag == "TIME")
			{
				if (split.Count > 1)
				{
					res = string.Format("{0:" + split[1] + "}", DateTime.Now);
				}
				else
				{
					res = string.Format("{0:T}", DateTime.Now);
				}
				return true;
			}
			return false;

		}
		void listBox1_DoubleClick_1(object sender, System.EventArgs e)
		{
			textControl1.Focus();
			if (listBox1.SelectedIndex < 0)
			{
				return;
			}
			string inInsert = "<<" + listBox1.SelectedItem.ToString() + ">>";
			string rowfld = tags.Attribute(listBox1.SelectedItem.ToString());
			if (rowfld != "")
			{
				 inInsert = "<<" + listBox1.SelectedItem.ToString() + "," + rowfld + ">>";
			}
			if (header != null)
			{
				header.Selection.Text = inInsert;
				return;
			}
			textControl1.Selection.Text = inInsert;
		}
		void toggleReportViewToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (splitContainer1.Panel2Collapsed)
			{
				if (needsave)
				{
					DialogResult rt = MessageBox.Show("Save changes to " + filename + "?", "Question", MessageBoxButtons.YesNoCancel);
					if (rt == DialogResult.Yes)
					{
						if (!Save()) return;
					}
					else if (rt == DialogResult.Cancel) return;
				}

				needsave = false;
				filename = template;
				this.Text = "DORROTRA Report - " + filename;
				if ((File.GetAttributes(filename) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					this.Text += " (Read only)";
				}

				textControl1.Load(doc1, BinaryStreamType.RichTextFormat);
				splitContainer1.Panel2Collapsed = false;
				textControl1.Tables.GridLines = true;
			}
			else
			{
				RunReport();
			}

		}
		void characterToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.FontDialog();
		}
		void paragraphToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.ParagraphFormatDialog();
		}
		void tabsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.TabDialog();
		}
		void textFrameToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			textControl1.TextFrameAttributesDialog();
		}
		void formatToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e)
		{
			textFrameToolStripMenuItem1.Enabled = textControl1.TextFrames.GetItem() != null;
			imageToolStripMenuItem1.Enabled = textControl1.Images.GetItem() != null;
		}
		void textframeToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
		}
		void bulletsAndNumberingToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.ListFormatDialog();
		}
		void undoToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Undo();
		}
		void redoToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Redo();
		}
		void cutToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Cut();
		}
		void copyToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Copy();
		}
		void pasteToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Paste();
		}
		void selectAllToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.SelectAll();
		}
		void findToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Find();
		}
		void replaceToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Replace();
		}
		void imageToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			TXTextControl.Image image = new TXTextControl.Image();
			textControl1.Images.Add(image, TXTextControl.HorizontalAlignment.Left, -1, TXTextControl.ImageInsertionMode.AddBestFit);
		}
		void imageToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			textControl1.ImageAttributesDialog();
		}
		void openToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (needsave)
			{
				DialogResult rt = MessageBox.Show("Save changes to " + filename + "?", "Question", MessageBoxButtons.YesNoCancel);
				if (rt == DialogResult.Yes)
				{
					if (!Save()) return;
				}
				else if (rt == DialogResult.Cancel) return;
			}
			FileOpen("");
		}
		private void FileOpen(string m_DocumentFileName)
		{
			LoadSettings settings = new LoadSettings();
			if (m_DocumentFileName == "") {
				if (splitContainer1.Panel2Collapsed) {
					openFileDialog3.Filter = "Rich Text Format (*.rtf)|*.rtf";
				}
				else {
					openFileDialog3.Filter = "DORROTRA Report template (*.tig)|*.tig";
				}
				openFileDialog3.FileName = "";
				if (openFileDialog3.ShowDialog() == DialogResult.OK) {
					m_DocumentFileName = openFileDialog3.FileName;
				}
			}
			if (m_DocumentFileName != "")
			{
				if (m_DocumentFileName.ToLower().EndsWith(".rtf"))
				{
					textControl1.Load(m_DocumentFileName, StreamType.RichTextFormat,settings);
				}
				else if (m_DocumentFileName.ToLower().EndsWith(".tig"))
				{
					textControl1.Load(m_DocumentFileName, StreamType.RichTextFormat,settings);
				}
				else if (m_DocumentFileName.ToLower().EndsWith(".doc"))
				{
					textControl1.Load(m_DocumentFileName, StreamType.MSWord,settings);
				}
				else if (m_DocumentFileName.ToLower().EndsWith(".txt"))
				{
					textControl1.Load(m_DocumentFileName, StreamType.PlainText,settings);
				}
				else if (m_DocumentFileName.ToLower().EndsWith(".htm") || (m_DocumentFileName.EndsWith(".html")))
				{
					textControl1.Load(m_DocumentFileName, StreamType.HTMLFormat,settings);
				}
				else
				{
					textControl1.Load(m_DocumentFileName, StreamType.PlainText,settings);
				}
			}
			if(settings.LoadedFile!="")
			{
				if (!splitContainer1.Panel2Collapsed)
				{
					 template=settings.LoadedFile;
				}
				if (set != null)
				{
					set.LastFile = template;
					set.Save();
				}
				filename = settings.LoadedFile;
				this.Text = "DORROTRA Report - " +filename;
				needsave = false;
				textControl1.PageMargins = settings.PageMargins;
				textControl1.PageSize = settings.PageSize;
				if ((File.GetAttributes(filename) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					this.Text += " (Read only)";
				}
			}
		}
		void newToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (needsave)
			{
				DialogResult rt = MessageBox.Show("Save changes to " + filename + "?", "Question", MessageBoxButtons.YesNoCancel);
				if (rt == DialogResult.Yes)
				{
					if (!Save()) return;
				}
				else if (rt == DialogResult.Cancel) return;
			}
			NewDoc();
		}
		void pageSetupToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			PageSetup setup = new PageSetup();
			setup.ShowDialog(textControl1);
		}
		void printToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.PrintPreview("");
		}

		void printToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			textControl1.Print("");
		}
		void saveToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			Save();
		}
		bool Save()
		{
			if (!File.Exists(filename)) return SaveAs();
			if (!SaveFile(filename))
			{
				MessageBox.Show("Unable to save file", "DORROTRA Report");
				return false;
			}
			return true;
		}
		bool SaveAs()
		{
			if (!splitContainer1.Panel2Collapsed)
			{
				saveFileDialog1.Filter = "DORROTRA Report template (*.tig)|*.tig";
			}
			else
			{
				saveFileDialog1.Filter = "Rich Text Format (*.rtf)|*.rtf";
			}
			if (File.Exists(filename))
			{
				saveFileDialog1.FileName = Path.GetFileName(filename);
				saveFileDialog1.InitialDirectory = filename;
			}
			if (saveFileDialog1.ShowDialog() == DialogResult.OK)
			{
				if (!SaveFile(saveFileDialog1.FileName))
				{
					System.Windows.Forms.MessageBox.Show("Unable to save file", "DORROTRA Report");
					return false;
				}
				return true;
			}
			return false;
		}
		void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		void saveAsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			SaveAs();
		}
		bool SaveFile(string fname)
		{
			SaveSettings sets = new SaveSettings();
			sets.PageMargins = textControl1.PageMargins;
			sets.PageSize = textControl1.PageSize;
			try
			{
				textControl1.Save(fname, StreamType.RichTextFormat, sets);
			}
			catch (System.Exception)
			{
				return false;
			}
			filename = fname;
			needsave = false;
			this.Text = "DORROTRA Report - " + filename;
			if ((File.GetAttributes(filename) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				this.Text += " (Read only)";
			}
			return true;
		}
		void propertiesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.TableFormatDialog();
		}
		void insertToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			frmInsertTable ins = new frmInsertTable();
			ins.tx = textControl1;
			ins.ShowDialog();
		}
		void rowBelowToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Tables.GetItem().Rows.Add(TableAddPosition.After, 1);
		}
		void rowAboveToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Tables.GetItem().Rows.Add(TableAddPosition.Before, 1);
		}
		void columnToTheLeftToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Tables.GetItem().Columns.Add(TableAddPosition.Before);
		}
		void columnToTheRightToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Tables.GetItem().Columns.Add(TableAddPosition.After);
		}
		void tableToolStripMenuItem2_Click(object sender, System.EventArgs e)
		{
			textControl1.Tables.Remove();
		}
		void columnsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Tables.GetItem().Columns.Remove();
		}
		void rowsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Tables.GetItem().Rows.Remove();
		}
		void deleteToolStripMenuItem1_DropDownOpening(object sender, System.EventArgs e)
		{
			Table t = textControl1.Tables.GetItem();
			if (t == null)
			{
				tableToolStripMenuItem2.Enabled = false;
				columnsToolStripMenuItem.Enabled = false;
				rowsToolStripMenuItem.Enabled = false;
				return;
			}
			tableToolStripMenuItem2.Enabled = t.Columns.CanRemove;
			columnsToolStripMenuItem.Enabled = t.Columns.CanRemove;
			rowsToolStripMenuItem.Enabled = t.Rows.CanRemove;
		}
		void gridlinesToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			textControl1.Tables.GridLines = !textControl1.Tables.GridLines;
		}
		void textControl1_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if (e.KeyChar == '\t')
			{
				Table t = textControl1.Tables.GetItem();
				if (t != null)
				{
					TableCell tc = t.Cells.GetItem();
					if (tc != null)
					{
						if (tc.Row == t.Rows.Count && tc.Column == t.Columns.Count)
						{
							textControl1.Selection.Length = 0;
							t.Rows.Add(TableAddPosition.After, 1);
							e.Handled = true;
						}
					}
				}
			}
		}
		void textControl1_Changed(object sender, System.EventArgs e)
		{
			needsave = true;
			totpages.Text = textControl1.Pages.ToString();
		}
		public void B64StringToFile(string base64String, string outfilename)
		{
			byte[] barray = null;
			try
			{
				barray = Convert.FromBase64String(base64String);
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("B64StringToFile: " + ex.Message + "- " + base64String);
			}
			FileStream stream = null;
			try
			{
				stream = new FileStream(outfilename, FileMode.Create, FileAccess.Write);
				stream.Write(barray, 0, barray.Length);
				stream.Close();
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show("B64StringToFile 2: " + ex.Message);
				return;
			}
		}
		void tableToolStripMenuItem3_Click(object sender, EventArgs e)
		{
			textControl1.Tables.GetItem().Select();
		}
		void rowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			textControl1.Tables.GetItem().Rows.GetItem().Select();
		}
		void cellToolStripMenuItem_Click(object sender, EventArgs e)
		{
			textControl1.Tables.GetItem().Cells.GetItem().Select();
		}
		void selectToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			Table table = null; ;
			TableRow row = null;
			TableCell cell = null;
			table = textControl1.Tables.GetItem();
			if (table != null)
			{
				row = table.Rows.GetItem();
				cell = table.Cells.GetItem();
			}
			tableToolStripMenuItem3.Enabled = table != null;
			rowToolStripMenuItem.Enabled = row != null;
			cellToolStripMenuItem.Enabled = cell != null;
		}
		void insertToolStripMenuItem2_DropDownOpening(object sender, System.EventArgs e)
		{
			Table t = textControl1.Tables.GetItem();
			if (t == null)
			{
				rowBelowToolStripMenuItem.Enabled = false;
				rowAboveToolStripMenuItem.Enabled = false;
				columnToTheLeftToolStripMenuItem.Enabled = false;
				columnToTheRightToolStripMenuItem.Enabled = false;
				return;
			}
			columnToTheLeftToolStripMenuItem.Enabled = t.Columns.CanAdd;
			columnToTheRightToolStripMenuItem.Enabled = t.Columns.CanAdd;
			rowAboveToolStripMenuItem.Enabled = t.Rows.CanAdd;
			rowBelowToolStripMenuItem.Enabled = t.Rows.CanAdd;

		}
		private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			set = new NordeLio.Properties.Settings();
			set.ZoomFactor = textControl1.ZoomFactor;
			set.Save();
			if (needsave)
			{
				DialogResult rt = MessageBox.Show("Save changes to " + filename + "?", "Question", MessageBoxButtons.YesNoCancel);
				if (rt == DialogResult.Yes)
				{
					if (!Save()) e.Cancel = true;
				}
				else if (rt == DialogResult.Cancel)
				{
					e.Cancel = true;
				}
			}
		}
		private void Form1_Shown(object sender, System.EventArgs e)
		{
			try
			{
				this.splitContainer1.Visible = false;
				set = new NordeLio.Properties.Settings();
				int zf = set.ZoomFactor;
				if (zf > 0)
				{
					textControl1.ZoomFactor = zf;
				}
				else
				{
					WholePage();
				}
				datafile = "c:/data.rig";
				template = "c:/standard.tig";
				resfile = "c:/report.rtf";
				string[] sArgs = Environment.GetCommandLineArgs();
				if (sArgs.Length > 1)
				{
					this.datafile = sArgs[1];
				}
				if (sArgs.Length > 2)
				{
					this.template = sArgs[2];
				}
				if (sArgs.Length > 3)
				{
					resfile = sArgs[3];
				}
				if (sArgs.Length == 2)
				{
					string from = "";
					set = new NordeLio.Properties.Settings();
					if (set.LastFile == "" || !File.Exists(set.LastFile))
					{
						string ini = Path.GetDirectoryName(Path.GetDirectoryName(Application.CommonAppDataPath)) + @"\DORROTRA_R8\gemsconfig.ini";
						if (File.Exists(ini))
						{
							string[] lines = File.ReadAllLines(ini);
							int idx = Array.FindIndex(lines, s => s.StartsWith("shared="));
							if (idx >= 0)
							{
								from = lines[idx].Substring(7);
							}
							if (from.Length > 0 && from[from.Length - 1] != '\\')
							{
								from += @"\";
							}
						}
						if (from == "")
						{
							template = Path.GetPathRoot(Path.GetFullPath(datafile)) + "standard.tig";
						}
						else
						{
							template = from + @"reports\postprocessor\postreport.tig";
						}
					}
					else
					{
						template = set.LastFile;
					}
					if (!File.Exists(template))
					{
						if( openFileDialog2.ShowDialog() == DialogResult.OK)
						{
							template = openFileDialog2.FileName;
						}
						else
						{
							Close(); 
						}
					}
					set.LastFile = template;
					set.Save();
					resfile = Path.GetDirectoryName(datafile) + "\\result.rtf";
				}


				if (File.Exists(template) && File.Exists(datafile))
				{
					LoadTags(datafile);
					FileOpen(template);
					RunReport();
				}
				else
				{
					MessageBox.Show("RIG or TIG file didn't exist " + datafile + " , " + template);
				}
				this.splitContainer1.Visible = true;
			}
			catch (System.Exception ex)
			{
				this.splitContainer1.Visible = true;
				MessageBox.Show(ex.Message, "DORROTRA Report");
				MessageBox.Show(ex.StackTrace);
				FileOpen(template);
			}
		}
		void textControl1_HeaderFooterActivated(object sender, HeaderFooterEventArgs e)
		{
			header = e.HeaderFooter;
		}
		void textControl1_HeaderFooterDeactivated(object sender, HeaderFooterEventArgs e)
		{
			if (AllowHeaderDeactivate)
			{
				header = null;
			}
		}
		void headerFooterToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			frmHeaderSettings hd = new frmHeaderSettings();
			hd.tx = textControl1;
			hd.ShowDialog();

		}
		void headersAndFootersToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (headersAndFootersToolStripMenuItem.Checked)
				{
					if (textControl1.HeadersAndFooters.GetItem(HeaderFooterType.Footer) != null)
					{
						textControl1.HeadersAndFooters.Remove(HeaderFooterType.Footer);
					}
					if (textControl1.HeadersAndFooters.GetItem(HeaderFooterType.FirstPageFooter) != null)
					{
						textControl1.HeadersAndFooters.Remove(HeaderFooterType.FirstPageFooter);
					}
					if (textControl1.HeadersAndFooters.GetItem(HeaderFooterType.Header) != null)
					{
						textControl1.HeadersAndFooters.Remove(HeaderFooterType.Header);
					}
					if (textControl1.HeadersAndFooters.GetItem(HeaderFooterType.FirstPageHeader) != null)
					{
						textControl1.HeadersAndFooters.Remove(HeaderFooterType.FirstPageHeader);
					}
					this.textControl1.Refresh();
				}
				else
				{
					if (textControl1.HeadersAndFooters.Count == 0)
					{
						textControl1.HeadersAndFooters.Add(HeaderFooterType.All);
					}
					textControl1.HeadersAndFooters.Styles = HeaderFooterStyles.UseTopBottomMargins;
					HeaderFooter h = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.Footer);
					if (h == null)
					{
						h = textControl1.HeadersAndFooters.GetItem(HeaderFooterType.Header);
					}
					if (h != null)
					{
						h.Activate();
					}
				}
				headersAndFootersToolStripMenuItem.Checked = !headersAndFootersToolStripMenuItem.Checked;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "DORROTRA Report");
			}
		}
		void viewToolStripMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			headersAndFootersToolStripMenuItem.Checked = ((textControl1.HeadersAndFooters.GetItem(HeaderFooterType.Header) != null)
				|| (textControl1.HeadersAndFooters.GetItem(HeaderFooterType.FirstPageHeader)) != null);
		}
		void wholePageToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			WholePage();
		}
		void WholePage()
		{
			int maxZoom = 400;
			int z = 100 * Width / (textControl1.PageSize.Width - textControl1.PageMargins.Left - textControl1.PageMargins.Right);
			int y = 100 * Height / (textControl1.PageSize.Height - textControl1.PageMargins.Bottom - textControl1.PageMargins.Top + maxZoom);
			if (z > maxZoom) z = maxZoom;
			if (y > maxZoom) y = maxZoom;
			if (z < 10) z = 10;
			if (y < 10) y = 10;
			if (z < y)
			{
				textControl1.ZoomFactor = z;
			}
			else
			{
				textControl1.ZoomFactor = y;
			}
		}
		void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			label1.Text = "";
			string s = tags.Get(listBox1.Text,0);
			if (s.Length <= 50 && s != "") { label1.Text += s; }
		}
		void exportToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			SaveSettings sets = new SaveSettings();
			textControl1.Save(StreamType.All, sets);
		}
		void textControl1_VScroll(object sender, System.EventArgs e)
		{
			if (CtrlFlag)
			{
				textControl1.ScrollLocation = new Point(textControl1.ScrollLocation.X, textControl1.InputPosition.Location.Y);
			}
		}
		void textControl1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.ControlKey)
			{
				CtrlFlag = true;
			}
		}
		void textControl1_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			CtrlFlag = false;
		}
		void openDataFileToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			openFileDialog1.FileName = Path.GetFileName(datafile);
			openFileDialog1.InitialDirectory = datafile;
			if (openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				datafile = openFileDialog1.FileName;
				LoadTags(datafile);
			}
		}
		void fileToolStripMenuItem_DropDownOpening(object sender, System.EventArgs e)
		{
			openDataFileToolStripMenuItem.Enabled = !splitContainer1.Panel2Collapsed;
		}
		private void listBox2_SelectedIndexChanged(object sender, EventArgs e)
		{
			label1.Text = "";
			string s = ltftags.Get(listBox2.Text,0);
			if (s.Length <= 50 && s != "") { label1.Text += s; }

		}
		private void listBox2_DoubleClick(object sender, EventArgs e)
		{
			this.textControl1.Focus();
			if (listBox2.SelectedIndex < 0)
			{
				return;
			}
			string inInsert = "{" + listBox2.SelectedItem.ToString() + "}";
			if (header != null)
			{
				header.Selection.Text = inInsert;
				return;
			}
			textControl1.Selection.Text = inInsert;
		}
	}
}
