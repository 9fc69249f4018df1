/*
 * Drives the real editor form through FormDriver. Each test builds a fresh driver with its own
 * temporary folder and calls menu handlers and private methods by name, in the order a user would
 * trigger them. It then checks the document through BodyText, the files written and the window
 * title. Modal dialogs are filled in by WithDialog, which searches the process-wide
 * Application.OpenForms; with parallel runs turned off, only one test's dialog can be open at a
 * time. In body text, cells are separated by tabs, and each table row and paragraph ends with a
 * newline.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TXTextControl;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NordeLio.Tests
{
	public class Form1Tests
	{
		[Fact]
		public void ReportRunFillsTheTemplate()
		{
			using (FormDriver d = new FormDriver())
			{
				string result = d.RunReport();
				string rtf = File.ReadAllText(result);
				// {TITLE} takes the TITLE entry of the data's LTF list, "Survey Report". {OTHER}
				// names no entry and is written as its bare name, without braces.
				Assert.Contains("Survey Report OTHER", rtf);
				Assert.Contains("Customer: ACME Ltd.", rtf);
				// Total 1234.5 with the tag's 0.00 format gives 1234.50, and DATE is today's date
				// in the tag's own format.
				Assert.Contains("Total: 1234.50 Date: " + DateTime.Now.ToString("yyyy-MM-dd"), rtf);
				// The {{…}} block with Show = 1 keeps its text, the block with Hide = 0 is dropped
				// whole, and no unfilled << tag is left.
				Assert.Contains(" kept text", rtf);
				Assert.DoesNotContain("removed text", rtf);
				Assert.DoesNotContain("<<", rtf);
				// The result's page size is checked as 11909 by 16834, not the template's 11906 by
				// 16838.
				Assert.Contains(@"\paperw11909\paperh16834", rtf);
				Assert.Equal("DORROTRA Report - " + result, d.Form.Text);
				// Running the report leaves the template file on disk unchanged.
				Assert.Contains("<<Customer.Name>>", File.ReadAllText(Path.Combine(d.Dir, "template.tig")));
			}
		}

		[Fact]
		public void DataFileFillsTheFieldListAndDoubleClickInsertsAField()
		{
			using (FormDriver d = new FormDriver())
			{
				d.Menu("newToolStripMenuItem_Click");
				d.Text.Selection.Text = "Sum: .";
				d.Call("LoadTags", d.File("data.rig", FormDriver.Data));
				ListBox fields = d.Get<ListBox>("listBox1");
				// The data's leaf elements come first, nested ones named by their path
				// (Customer.Name), followed by PAGENR, PAGES, DATE and TIME. The LTF entry goes to
				// the second list.
				Assert.Equal(new[] { "Customer.Name", "Total", "Show", "Hide", "PAGENR", "PAGES", "DATE", "TIME" }, fields.Items.Cast<string>());
				Assert.Equal(new[] { "TITLE" }, d.Get<ListBox>("listBox2").Items.Cast<string>());
				// Offset 5 lies between "Sum: " and the closing ".".
				d.Text.Selection.Start = 5;
				fields.SelectedItem = "Total";
				// Selecting a field shows its raw value, 1234.5, not the formatted one.
				Assert.Equal("1234.5", d.Get<Label>("label1").Text);
				// A double click inserts the tag at the caret with the data's Format attribute, so
				// Total becomes <<Total,0.00>>.
				d.Call("listBox1_DoubleClick_1", fields, EventArgs.Empty);
				Assert.Equal("Sum: <<Total,0.00>>.", d.BodyText);
			}
		}

		[Fact]
		public void ToggleReportViewRestoresTheTemplate()
		{
			using (FormDriver d = new FormDriver())
			{
				d.RunReport();
				SplitContainer split = d.Get<SplitContainer>("splitContainer1");
				// A report run collapses the second panel. Toggling opens it again and puts the
				// template back, showing the RTF's escaped braces as literal { and }.
				Assert.True(split.Panel2Collapsed);
				d.Menu("toggleReportViewToolStripMenuItem_Click");
				Assert.False(split.Panel2Collapsed);
				Assert.StartsWith("{TITLE} {OTHER}\nCustomer: <<Customer.Name>>", d.BodyText);
				Assert.Equal("DORROTRA Report - " + Path.Combine(d.Dir, "template.tig"), d.Form.Text);
				d.Menu("toggleReportViewToolStripMenuItem_Click");
				// Toggling a second time shows the filled report again.
				Assert.StartsWith("Survey Report OTHER\nCustomer: ACME Ltd.", d.BodyText);
			}
		}

		[Fact]
		public void SavedDocumentOpensWithItsTextPageSizeAndMargins()
		{
			using (FormDriver d = new FormDriver())
			{
				d.Menu("newToolStripMenuItem_Click");
				Assert.Equal("DORROTRA Report - <Untiteled>", d.Form.Text);
				// The C# string holds a single backslash, so the body ends in \x. Braces, the
				// backslash, €, ° and ü must all survive saving and reopening.
				d.Text.Selection.Text = "Line one\nLine {two}\nEnd € 5° {ü} \\x";
				// Two tables; rows added to the first leave the second in its place.
				d.Text.Selection.Start = 20;
				// Offset 20 is the start of "End…", because "Line one\n" takes 9 characters and
				// "Line {two}\n" takes 11. So this 2 by 2 table goes before the third paragraph.
				d.Text.Tables.Add(2, 2);
				d.Text.Selection.Text = "x";
				// GetItem without arguments gives the table holding the caret.
				Table t = d.Text.Tables.GetItem();
				t.Cells.GetItem(1, 2).Select();
				d.Text.Selection.Text = "{b}";
				t.Rows.GetItem(1).MinimumHeight = 400;
				t.Cells.GetItem(2, 2).CellFormat.TopTextDistance = 17;
				d.Text.Selection.Start = 9;
				// Offset 9 is the start of "Line {two}", so this 1 by 2 table comes first in the
				// document; the two rows added below give it 3 rows.
				d.Text.Tables.Add(1, 2);
				d.Text.Selection.Text = "a";
				d.Menu("rowBelowToolStripMenuItem_Click");
				d.Menu("rowBelowToolStripMenuItem_Click");
				d.Text.PageSize = new Size(1169, 827);
				d.Text.PageMargins = new PageMargins(50, 60, 70, 80);
				string path = Path.Combine(d.Dir, "doc.rtf");
				Assert.True((bool)d.Call("SaveFile", path));
				Assert.False(d.Get<bool>("needsave"));
				string rtf = File.ReadAllText(path);
				// 3 rows plus 2 rows give 5 \row words, and \trrh400 is the 400 minimum height of
				// the 2 by 2 table's first row.
				Assert.Equal(5, Regex.Matches(rtf, @"\\row\b").Count);
				Assert.Contains(@"\trrh400", rtf);
				d.Menu("newToolStripMenuItem_Click");
				// New clears the document, so after reopening only what the file carried is seen.
				Assert.Equal("", d.BodyText);
				d.Call("FileOpen", path);
				Assert.Equal("Line one\na\t\n\t\n\t\nLine {two}\nx\t{b}\n\t\nEnd € 5° {ü} \\x", d.BodyText);
				// Each table shows before the paragraph it was inserted at, so tables[1] is the 2
				// by 2 table.
				Table[] tables = d.Text.Tables.Cast<Table>().ToArray();
				Assert.Equal(new[] { 3, 2 }, tables.Select(x => x.Rows.Count));
				Assert.Equal("{b}", tables[1].Cells.GetItem(1, 2).Text);
				Assert.Equal(400, tables[1].Rows.GetItem(1).MinimumHeight);
				Assert.Equal(17, tables[1].Cells.GetItem(2, 2).CellFormat.TopTextDistance);
				Assert.Equal(new Size(1169, 827), d.Text.PageSize);
				PageMargins m = d.Text.PageMargins;
				Assert.Equal(new[] { 50, 60, 70, 80 }, new[] { m.Left, m.Top, m.Right, m.Bottom });
				Assert.Equal("DORROTRA Report - " + path, d.Form.Text);
			}
		}

		[Fact]
		public void CutAndPasteKeepTheBracesAndUndoAndRedoStepThroughThem()
		{
			using (FormDriver d = new FormDriver())
			{
				d.Menu("newToolStripMenuItem_Click");
				d.Text.Selection.Text = "Say {BYE} now";
				// Start 4 and length 5 select "{BYE}", and cutting it leaves two spaces.
				d.Text.Selection.Start = 4;
				d.Text.Selection.Length = 5;
				d.Menu("cutToolStripMenuItem_Click");
				Assert.Equal("Say  now", d.BodyText);
				d.Text.Selection.Start = 8;
				d.Menu("pasteToolStripMenuItem_Click");
				Assert.Equal("Say  now{BYE}", d.BodyText);
				// The caret ends after the pasted text: 8 + 5 = 13.
				Assert.Equal(13, d.Text.Selection.Start);
				// Each undo takes back one step: first the paste, then the cut.
				d.Menu("undoToolStripMenuItem_Click");
				Assert.Equal("Say  now", d.BodyText);
				d.Menu("undoToolStripMenuItem_Click");
				Assert.Equal("Say {BYE} now", d.BodyText);
				d.Menu("redoToolStripMenuItem_Click");
				Assert.Equal("Say  now", d.BodyText);
				// Redoing the cut puts the caret where the cut text was, at 4.
				Assert.Equal(4, d.Text.Selection.Start);
				d.Menu("redoToolStripMenuItem_Click");
				Assert.Equal("Say  now{BYE}", d.BodyText);
			}
		}

		[Fact]
		public void ParagraphAndTabsDialogsFormatsAreSavedAfterAPasteAndReopened()
		{
			using (FormDriver d = new FormDriver())
			{
				d.Menu("newToolStripMenuItem_Click");
				d.Text.Selection.Text = "Title\nBody";
				d.Text.Selection.Start = 0;
				d.WithDialog("ParagraphForm", f =>
				{
					f.Controls.OfType<ComboBox>().First().SelectedIndex = 1;
					((NumericUpDown)f.Controls["left"]).Value = 100;
					((NumericUpDown)f.Controls["right"]).Value = 50;
					((NumericUpDown)f.Controls["firstLine"]).Value = -25;
					((IButtonControl)f.AcceptButton).PerformClick();
				}, () => d.Menu("paragraphToolStripMenuItem_Click"));
				// The stops are entered out of order. The file lists them ascending, and the
				// dialog reads them back as "150; 300".
				d.WithDialog("TabForm", f =>
				{
					f.Controls["stops"].Text = "300; 150";
					((IButtonControl)f.AcceptButton).PerformClick();
				}, () => d.Menu("tabsToolStripMenuItem_Click"));
				// With the caret still at 0, length 6 copies "Title" with its paragraph end.
				// Pasting it at 10, the end of "Body", gives "BodyTitle" and a new paragraph end.
				d.Text.Selection.Length = 6;
				d.Menu("copyToolStripMenuItem_Click");
				d.Text.Selection.Start = 10;
				d.Menu("pasteToolStripMenuItem_Click");
				Assert.Equal("Title\nBodyTitle\n", d.BodyText);
				string path = Path.Combine(d.Dir, "doc.rtf");
				Assert.True((bool)d.Call("SaveFile", path));
				// Dialog values are written multiplied by 14.4: left 100 gives \li1440, right 50
				// gives \ri720, first line -25 gives \fi-360, and stops 150 and 300 give \tx2160
				// and \tx4320.
				Assert.Contains(@"\pard\qc\li1440\ri720\fi-360\tx2160\tx4320 \f0\fs20 Title", File.ReadAllText(path));
				d.Menu("newToolStripMenuItem_Click");
				d.Call("FileOpen", path);
				// Offset 2 lies in the first paragraph, so the dialogs show its reopened format.
				d.Text.Selection.Start = 2;
				d.WithDialog("ParagraphForm", f => Assert.Equal(-25, ((NumericUpDown)f.Controls["firstLine"]).Value), () => d.Menu("paragraphToolStripMenuItem_Click"));
				d.WithDialog("TabForm", f => Assert.Equal("150; 300", f.Controls["stops"].Text), () => d.Menu("tabsToolStripMenuItem_Click"));
			}
		}

		[Fact]
		public void NumberingNumbersTheSelectedParagraphs()
		{
			using (FormDriver d = new FormDriver())
			{
				d.Menu("newToolStripMenuItem_Click");
				d.Text.Selection.Text = "one\ntwo\nthree";
				d.Text.Selection.Start = 0;
				// Length 7 covers "one\ntwo", so only those two paragraphs get numbers, and
				// "three" stays plain.
				d.Text.Selection.Length = 7;
				d.WithDialog("ListForm", f =>
				{
					f.Controls.OfType<ComboBox>().First().SelectedIndex = 2;
					((IButtonControl)f.AcceptButton).PerformClick();
				}, () => d.Menu("bulletsAndNumberingToolStripMenuItem_Click"));
				Assert.Equal("1. one\n2. two\nthree", d.BodyText);
			}
		}

		[Fact]
		public void ReplaceDialogReplacesEveryOccurrence()
		{
			using (FormDriver d = new FormDriver())
			{
				d.Menu("newToolStripMenuItem_Click");
				d.Text.Selection.Text = "red, Red and red";
				d.WithDialog("FindReplaceForm", f =>
				{
					f.Controls["findText"].Text = "red";
					f.Controls["replaceText"].Text = "blue";
					((CheckBox)f.Controls["matchCase"]).Checked = true;
					((System.Windows.Forms.Button)f.Controls["replaceAll"]).PerformClick();
					// Match case leaves "Red" alone, so two of the three words change.
					Assert.Equal("2 replaced.", f.Controls["status"].Text);
				}, () => d.Menu("replaceToolStripMenuItem_Click"));
				Assert.Equal("blue, Red and blue", d.BodyText);
				d.WithDialog("FindReplaceForm", f =>
				{
					f.Controls["findText"].Text = "RED";
					((System.Windows.Forms.Button)f.Controls["findNext"]).PerformClick();
				}, () => d.Menu("findToolStripMenuItem_Click"));
				// The new dialog's search for "RED" stops on "Red" at 6, the length of "blue, ".
				Assert.Equal(6, d.Text.Selection.Start);
				Assert.Equal("Red", d.Text.Selection.Text);
			}
		}

		[Fact]
		public void MenuStatesFollowTheViewAndTheCaret()
		{
			using (FormDriver d = new FormDriver())
			{
				ToolStripMenuItem openData = d.Get<ToolStripMenuItem>("openDataFileToolStripMenuItem");
				// The DropDownOpening handlers set the items' Enabled and Checked states, so each
				// handler runs before its items are read.
				d.Menu("fileToolStripMenuItem_DropDownOpening");
				Assert.True(openData.Enabled);
				// In the report view, opening a data file, images, text frames and table
				// properties are disabled, and gridlines and headers/footers show unchecked.
				d.RunReport();
				d.Menu("fileToolStripMenuItem_DropDownOpening");
				Assert.False(openData.Enabled);
				d.Menu("formatToolStripMenuItem_DropDownOpening");
				Assert.False(d.Get<ToolStripMenuItem>("imageToolStripMenuItem1").Enabled);
				Assert.False(d.Get<ToolStripMenuItem>("textFrameToolStripMenuItem1").Enabled);
				d.Menu("tableToolStripMenuItem_DropDownOpening");
				Assert.False(d.Get<ToolStripMenuItem>("propertiesToolStripMenuItem").Enabled);
				Assert.False(d.Get<ToolStripMenuItem>("gridlinesToolStripMenuItem").Checked);
				d.Menu("viewToolStripMenuItem_DropDownOpening");
				Assert.False(d.Get<ToolStripMenuItem>("headersAndFootersToolStripMenuItem").Checked);
			}
		}

		[Fact]
		public void MissingDataOrTemplateGivesTheMessage()
		{
			// Form1_Shown takes data, template and result from the command line; the test host's
			// arguments name no such files.
			using (FormDriver d = new FormDriver())
			{
				string message = null;
				// The message box is found by its form type name, and its text is read from its
				// private string fields, joined with "|".
				d.WithDialog("MessageBoxForm", f =>
				{
					message = string.Join("|", f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
						.Where(x => x.FieldType == typeof(string)).Select(x => (string)x.GetValue(f)));
				}, () => d.Call("Form1_Shown", d.Form, EventArgs.Empty));
				Assert.Contains("RIG or TIG file didn't exist", message);
				// After the message, no document is loaded.
				Assert.Equal("", d.BodyText);
			}
		}
	}
}
