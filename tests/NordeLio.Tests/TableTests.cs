/*
 * Exercises the editor's table features through FormDriver. Most tests start from "Intro" followed
 * by a table inserted through the Insert Table dialog, then move the caret with Tab or typed text
 * and run the table menu handlers. They compare the cell text, the caret's row and column, and the
 * menu states. The report test fills a template whose table rows repeat per data element, then
 * checks both the body text and the written RTF.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TXTextControl;
using Xunit;

namespace NordeLio.Tests
{
	public class TableTests
	{
		/// <summary>
		/// A new document with "Intro" and a table inserted behind it through the Insert Table dialog.
		/// </summary>
		static FormDriver NewTable(int rows, int columns)
		{
			FormDriver d = new FormDriver();
			d.Menu("newToolStripMenuItem_Click");
			d.Text.Selection.Text = "Intro";
			d.WithDialog("frmInsertTable", f =>
			{
				// The dialog's text boxes and OK button are private fields, so they are read by
				// reflection.
				Func<string, Control> field = name => (Control)f.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
				field("textBoxRows").Text = rows.ToString();
				field("textBoxColumns").Text = columns.ToString();
				((System.Windows.Forms.Button)field("okButton")).PerformClick();
			}, () => d.Menu("insertToolStripMenuItem1_Click"));
			// The caller owns the returned driver and disposes it.
			return d;
		}

		static KeyEventArgs Key(FormDriver d, Keys key)
		{
			KeyEventArgs e = new KeyEventArgs(key);
			// Control.OnKeyDown is protected, so it is invoked by reflection on the text control,
			// raising its KeyDown handling as a pressed key would.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(d.Text, new object[] { e });
			return e;
		}

		static void Type(FormDriver d, string text)
		{
			// The text replaces the current selection at the caret, as typing does.
			d.Text.Selection.Text = text;
		}

		[Fact]
		public void InsertTableDialogAddsTheTableAtTheCaret()
		{
			using (FormDriver d = NewTable(3, 2))
			{
				Table t = d.Text.Tables.GetItem();
				Assert.Equal(3, t.Rows.Count);
				Assert.Equal(2, t.Columns.Count);
				// The table starts on a new paragraph after "Intro", and each 2-column row shows
				// as one tab and a newline.
				Assert.Equal("Intro\n\t\n\t\n\t\n", d.BodyText);
				Assert.Equal(new[] { 1, 1 }, new[] { t.Cells.GetItem().Row, t.Cells.GetItem().Column });
				Assert.Equal(7, t.Cells.GetItem(1, 1).Start);
			}
		}

		[Fact]
		public void RowsAndColumnsAreInsertedAndDeletedAtTheCaret()
		{
			using (FormDriver d = NewTable(2, 2))
			{
				Table t = d.Text.Tables.GetItem();
				// "a" goes into cell (1,1), then Tab moves to (1,2) for "b".
				Type(d, "a");
				Key(d, Keys.Tab);
				Type(d, "b");
				d.Menu("rowBelowToolStripMenuItem_Click");
				// A row below row 1 and then a row above the caret's row leave "a b" as row 2 of
				// 4, with the caret still in it. Substring(6) skips "Intro\n".
				d.Menu("rowAboveToolStripMenuItem_Click");
				Assert.Equal("\t\na\tb\n\t\n\t\n", d.BodyText.Substring(6));
				Assert.Equal("b", t.Cells.GetItem(2, 2).Text);
				Assert.Equal(2, t.Cells.GetItem().Row);
				// With the caret in column 2, a new column on each side gives 4 columns, and "b"
				// moves to column 3 with the caret.
				d.Menu("columnToTheLeftToolStripMenuItem_Click");
				d.Menu("columnToTheRightToolStripMenuItem_Click");
				Assert.Equal(4, t.Columns.Count);
				Assert.Equal("\t\t\t\na\t\tb\t\n", d.BodyText.Substring(6, 10));
				Assert.Equal(3, t.Cells.GetItem().Column);
				// Deleting the caret's column removes column 3 with "b", leaving "a" and two empty
				// cells in row 2.
				d.Menu("columnsToolStripMenuItem_Click");
				Assert.Equal(3, t.Columns.Count);
				Assert.Equal("a\t\t\n", t.Cells.GetItem(2, 1).Text + "\t" + t.Cells.GetItem(2, 2).Text + "\t" + t.Cells.GetItem(2, 3).Text + "\n");
				// Deleting the caret's row removes row 2 with "a", leaving 3 empty rows of 3
				// cells.
				d.Menu("rowsToolStripMenuItem_Click");
				Assert.Equal(3, t.Rows.Count);
				Assert.Equal("Intro\n\t\t\n\t\t\n\t\t\n", d.BodyText);
				// Deleting the table also removes its rows from the text, and no table is left at
				// the caret.
				d.Menu("tableToolStripMenuItem2_Click");
				Assert.Equal("Intro\n", d.BodyText);
				Assert.Null(d.Text.Tables.GetItem());
			}
		}

		[Fact]
		public void SelectPicksTheTableTheRowOrTheCell()
		{
			using (FormDriver d = NewTable(2, 2))
			{
				Type(d, "a");
				Key(d, Keys.Tab);
				Type(d, "b");
				Key(d, Keys.Tab);
				Type(d, "c");
				// After typing "a", "b" and "c" the caret is in cell (2,1). The cell item selects
				// "c", the row item selects the second row, and the table item selects both rows.
				d.Menu("cellToolStripMenuItem_Click");
				Assert.Equal("c", d.Text.Selection.Text);
				d.Menu("rowToolStripMenuItem_Click");
				Assert.Equal("c\t\n", d.Text.Selection.Text);
				d.Menu("tableToolStripMenuItem3_Click");
				Assert.Equal("a\tb\nc\t\n", d.Text.Selection.Text);
			}
		}

		[Fact]
		public void TableMenusFollowTheCaretAndGridlinesToggle()
		{
			using (FormDriver d = NewTable(1, 2))
			{
				string[] items = { "propertiesToolStripMenuItem", "rowBelowToolStripMenuItem", "columnToTheLeftToolStripMenuItem", "tableToolStripMenuItem2", "rowsToolStripMenuItem", "tableToolStripMenuItem3", "rowToolStripMenuItem", "cellToolStripMenuItem" };
				Func<string, bool> enabled = item => d.Get<ToolStripMenuItem>(item).Enabled;
				foreach (bool inTable in new[] { true, false })
				{
					// Offset 7 lies in the table and offset 2 in "Intro". The four DropDownOpening
					// handlers refresh the items before they are read.
					d.Text.Selection.Start = inTable ? 7 : 2;
					foreach (string opening in new[] { "tableToolStripMenuItem_DropDownOpening", "insertToolStripMenuItem2_DropDownOpening", "deleteToolStripMenuItem1_DropDownOpening", "selectToolStripMenuItem_DropDownOpening" }) d.Menu(opening);
					Assert.All(items, item => Assert.Equal(inTable, enabled(item)));
					// Insert Table is enabled only outside a table, the reverse of the table
					// items.
					Assert.Equal(!inTable, enabled("insertToolStripMenuItem1"));
				}
				Assert.True(d.Get<ToolStripMenuItem>("gridlinesToolStripMenuItem").Checked);
				// The click turns grid lines off in the control, and the next opening shows the
				// item unchecked.
				d.Menu("gridlinesToolStripMenuItem_Click");
				d.Menu("tableToolStripMenuItem_DropDownOpening");
				Assert.False(d.Get<ToolStripMenuItem>("gridlinesToolStripMenuItem").Checked);
				Assert.False(d.Text.Tables.GridLines);
			}
		}

		[Fact]
		public void TabMovesThroughTheCellsAndAddsARowInTheLastCell()
		{
			using (FormDriver d = NewTable(1, 2))
			{
				Table t = d.Text.Tables.GetItem();
				// Tab in cell (1,1) moves to (1,2). Tab in the last cell adds row 2 and moves to
				// its first cell.
				Key(d, Keys.Tab);
				Assert.Equal(2, t.Cells.GetItem().Column);
				Key(d, Keys.Tab);
				Assert.Equal(2, t.Rows.Count);
				Assert.Equal(new[] { 2, 1 }, new[] { t.Cells.GetItem().Row, t.Cells.GetItem().Column });
				Type(d, "x");
				Assert.Equal("Intro\n\t\nx\t\n", d.BodyText);
			}
		}

		[Fact]
		public void ReportRepeatsTheTableRowsForEachDataRow()
		{
			using (FormDriver d = new FormDriver())
			{
				string data = d.File("items.rig", @"<?xml version=""1.0""?>
<R><Customer>ACME</Customer>
<Item><Name>Bolt</Name><Qty>10</Qty></Item>
<Item><Name>Nut</Name><Qty>20</Qty></Item>
<Item><Name>Washer</Name><Qty>30</Qty></Item>
<Staff><Who>Ann</Who><Role>Lead</Role></Staff>
<Staff><Who>Bob</Who><Role>Help</Role></Staff></R>");
				// The row with <<Item.…>> tags is written once per Item element, and the Staff row
				// once per Staff element. The header row has no tags and stays single.
				string template = d.File("items.tig", @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\pard\qc For <<Customer>>\par
\trowd\cellx3000\cellx6000\pard\intbl Name\cell Qty\cell\row
\trowd\cellx3000\cellx6000\pard\intbl <<Item.Name>>\cell <<Item.Qty>>\cell\row
\pard Staff\par
\trowd\cellx3000\cellx6000\pard\intbl <<Staff.Who>>\cell <<Staff.Role>>\cell\row
\pard Done\par
}");
				string result = Path.Combine(d.Dir, "result.rtf");
				d.Set("datafile", data);
				d.Set("template", template);
				d.Set("resfile", result);
				d.Call("LoadTags", data);
				d.Call("FileOpen", template);
				d.Call("RunReport");
				Assert.Equal("For ACME\nName\tQty\nBolt\t10\nNut\t20\nWasher\t30\nStaff\nAnn\tLead\nBob\tHelp\nDone\n", d.BodyText);
				string rtf = File.ReadAllText(result);
				// 1 header row, 3 Item rows and 2 Staff rows give 6 \row words.
				Assert.Equal(6, Regex.Matches(rtf, @"\\row\b").Count);
				Assert.Matches(@"Washer\\cell\s*30\s*\\cell\\row", rtf);
				// The Staff rows follow the Staff paragraph in data order, and "Done" comes after
				// them.
				Assert.Matches(@"\\pard\s*Staff\s*\\par\\trowd.*\s*Ann\\cell\s*Lead\s*\\cell\\row.*\s*Bob\\cell\s*Help\s*\\cell\\row\\pard\s*Done", rtf);
				// The centred title stays centred, the table's first row keeps its own (left) alignment.
				Assert.Matches(@"\\qc(\s*\\fs?\d+)*\s*For ACME", rtf);
				Assert.Single(Regex.Matches(rtf, @"\\qc\b"));
			}
		}
	}
}
