// Part of the TX Text Control stand-in (own code): the dialog behind TextControl.Find() and Replace().
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// Finds text in the part being edited, from the selection on and round to the start again;
	/// the replace dialog also replaces the found text, or every occurrence.
	/// </summary>
	internal class FindReplaceForm : Form
	{
		readonly TextControl tx;
		readonly TextBox findText = new TextBox { Name = "findText" };
		readonly TextBox replaceText = new TextBox { Name = "replaceText" };
		readonly CheckBox matchCase = new CheckBox { Name = "matchCase", Text = "Match case" };
		readonly Label status = new Label { Name = "status" };

		internal FindReplaceForm(TextControl tx, bool replace)
		{
			this.tx = tx;
			Text = replace ? "Replace" : "Find";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Controls.Add(new Label { Text = "Find what:", Location = new Point(12, 15), AutoSize = true });
			findText.SetBounds(100, 12, 200, 22);
			findText.Text = tx.ActiveBox.SelectedText;
			Controls.Add(findText);
			int y = 42;
			if (replace)
			{
				Controls.Add(new Label { Text = "Replace with:", Location = new Point(12, y + 3), AutoSize = true });
				replaceText.SetBounds(100, y, 200, 22);
				Controls.Add(replaceText);
				y += 30;
			}
			matchCase.SetBounds(100, y, 200, 22);
			Controls.Add(matchCase);
			status.SetBounds(12, y + 28, 290, 22);
			Controls.Add(status);
			int by = 12;
			AddButton("findNext", "Find Next", ref by, (s, e) => FindNext());
			if (replace)
			{
				AddButton("replace", "Replace", ref by, (s, e) => ReplaceOne());
				AddButton("replaceAll", "Replace All", ref by, (s, e) => ReplaceAll());
			}
			AddButton("close", "Close", ref by, (s, e) => Close());
			ClientSize = new Size(420, Math.Max(by, y + 56));
		}

		void AddButton(string name, string text, ref int y, EventHandler click)
		{
			System.Windows.Forms.Button b = new System.Windows.Forms.Button { Name = name, Text = text };
			b.SetBounds(315, y, 95, 25);
			b.Click += click;
			Controls.Add(b);
			if (name == "findNext") AcceptButton = b;
			if (name == "close") CancelButton = b;
			y += 31;
		}

		StringComparison Comparison
		{
			get { return matchCase.Checked ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase; }
		}

		bool FindNext()
		{
			RichTextBox box = tx.ActiveBox;
			string what = findText.Text;
			if (what == "") return false;
			int at = box.Text.IndexOf(what, box.SelectionStart + box.SelectionLength, Comparison);
			if (at < 0) at = box.Text.IndexOf(what, 0, Comparison);
			if (at < 0)
			{
				status.Text = "\"" + what + "\" was not found.";
				return false;
			}
			box.Select(at, what.Length);
			box.ScrollToCaret();
			status.Text = "";
			return true;
		}

		void ReplaceOne()
		{
			RichTextBox box = tx.ActiveBox;
			if (findText.Text != "" && string.Equals(box.SelectedText, findText.Text, Comparison))
			{
				box.SelectedText = replaceText.Text;
			}
			FindNext();
		}

		void ReplaceAll()
		{
			RichTextBox box = tx.ActiveBox;
			string what = findText.Text;
			if (what == "") return;
			int count = 0;
			int at = box.Text.IndexOf(what, 0, Comparison);
			while (at >= 0)
			{
				box.Select(at, what.Length);
				box.SelectedText = replaceText.Text;
				count++;
				at = box.Text.IndexOf(what, at + replaceText.Text.Length, Comparison);
			}
			status.Text = count + " replaced.";
		}
	}
}
