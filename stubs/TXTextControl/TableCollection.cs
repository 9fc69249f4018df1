// Stand-in for TX Text Control's TableCollection (own code, written from what NordeLio's files call).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// The tables of the main text (TextControl.Tables.cs tells how they stand in the text).
	/// <para>
	/// The collection follows every change of the main text: it compares the text with the text
	/// it saw last, and moves tables behind the change, or adds and drops rows where the change
	/// put or took line breaks inside a table. Its own edits (adding rows, columns...) it makes
	/// unfollowed and sets the rows itself.
	/// </para>
	/// </summary>
	public class TableCollection : IEnumerable
	{
		readonly TextControl owner;
		readonly List<Table> tables = new List<Table>();
		string seen = "";
		int editing;
		bool gridLines = true;

		internal TableCollection(TextControl owner)
		{
			this.owner = owner;
			Box.TextChanged += (s, e) => Follow();
			Box.VScroll += (s, e) => owner.ShowGridLines();
			Box.Resize += (s, e) => owner.ShowGridLines();
		}

		internal RichTextBox Box
		{
			get { return owner.MainBox; }
		}

		/// <summary>
		/// Whether the cell borders that are not printed show on screen.
		/// </summary>
		public bool GridLines
		{
			get { return gridLines; }
			set { gridLines = value; owner.ShowGridLines(); }
		}

		/// <summary>
		/// Whether a table can be inserted at the caret: the main text is being edited and the
		/// selection touches no table.
		/// </summary>
		public bool CanAdd
		{
			get
			{
				if (owner.ActiveBox != Box) return false;
				int start = Box.SelectionStart, end = start + Box.SelectedText.Length;
				string text = Box.Text;
				foreach (Table t in tables)
				{
					int[] b = t.Bounds(text);
					if (end >= b[0] && start < b[b.Length - 1]) return false;
				}
				return true;
			}
		}

		/// <summary>
		/// The table at the caret, or null.
		/// </summary>
		public Table GetItem()
		{
			return owner.ActiveBox == Box ? At(Box.Text, Box.SelectionStart) : null;
		}

		internal Table At(string text, int p)
		{
			foreach (Table t in tables)
			{
				if (t.RowAt(t.Bounds(text), p) >= 0) return t;
			}
			return null;
		}

		/// <summary>
		/// Inserts an empty table at the caret, as wide as the text; a paragraph the caret stands
		/// in is broken there. The caret goes to the first cell.
		/// </summary>
		public bool Add(int rows, int columns)
		{
			if (!CanAdd || rows < 1 || columns < 1) return false;
			string text = Box.Text;
			int p = Box.SelectionStart;
			StringBuilder insert = new StringBuilder();
			if (p > 0 && text[p - 1] != '\n') insert.Append('\n');
			int start = p + insert.Length;
			for (int i = 0; i < rows; i++) insert.Append('\t', columns - 1).Append('\n');
			Edit(p, () => Replace(p, Box.SelectedText.Length, insert.ToString()));
			int width = (owner.PageSize.Width - owner.PageMargins.Left - owner.PageMargins.Right) * 144 / 10;
			int[] widths = new int[columns];
			for (int i = 0; i < columns; i++) widths[i] = Math.Max(1, width / columns);
			Insert(new Table(this, start, rows, widths));
			Box.Select(start, 0);
			owner.ShowGridLines();
			return true;
		}

		/// <summary>
		/// Removes the table at the caret with its text.
		/// </summary>
		public bool Remove()
		{
			Table t = GetItem();
			if (t == null) return false;
			string text = Box.Text;
			int[] b = t.Bounds(text);
			Edit(b[0], () => Replace(b[0], Math.Min(b[b.Length - 1], text.Length) - b[0], ""));
			tables.Remove(t);
			Box.Select(b[0], 0);
			owner.ShowGridLines();
			return true;
		}

		public IEnumerator GetEnumerator()
		{
			return tables.ToArray().GetEnumerator();
		}

		internal int Count
		{
			get { return tables.Count; }
		}

		internal void Clear()
		{
			tables.Clear();
			owner.ShowGridLines();
		}

		internal void Insert(Table table)
		{
			tables.Add(table);
			tables.Sort((a, b) => a.Start.CompareTo(b.Start));
		}

		/// <summary>
		/// Runs an edit of the tables' own, unfollowed, at position at; the tables that start
		/// behind it move with the text.
		/// </summary>
		internal void Edit(int at, Action edit)
		{
			List<Table> behind = tables.FindAll(t => t.Start > at);
			int length = Box.Text.Length;
			editing++;
			try
			{
				edit();
			}
			finally
			{
				editing--;
				seen = Box.Text;
				foreach (Table t in behind) t.Start += seen.Length - length;
			}
		}

		/// <summary>
		/// Shows the gridlines anew after the tables' own edits.
		/// </summary>
		internal void Redraw()
		{
			owner.ShowGridLines();
		}

		internal void Replace(int start, int length, string text)
		{
			Box.Select(start, length);
			Box.SelectedText = text;
		}

		/// <summary>
		/// Takes the main text as it is now, without following a change (after loading).
		/// </summary>
		internal void Resync()
		{
			seen = Box.Text;
		}

		void Follow()
		{
			if (editing > 0) return;
			string now = Box.Text;
			if (tables.Count > 0 && now != seen) Follow(seen, now, Box.SelectionStart);
			seen = now;
			// Mono's RichTextBox does not redraw what is typed behind a tab at the end of a line.
			if (tables.Count > 0) Box.Invalidate();
			owner.ShowGridLines();
		}

		/// <summary>
		/// Works out the change from old to now: the text before and after it is the same. The
		/// caret, if it stands behind the change as after typing, bounds the part after it, so
		/// that a line break typed just behind a table is not taken as one typed at the end
		/// of its last row.
		/// </summary>
		void Follow(string old, string now, int caret)
		{
			int max = Math.Min(old.Length, now.Length);
			int cap = Math.Min(max, now.Length - Math.Min(caret, now.Length));
			int suffix = 0;
			while (suffix < cap && old[old.Length - 1 - suffix] == now[now.Length - 1 - suffix]) suffix++;
			int p = 0;
			while (p < max - suffix && old[p] == now[p]) p++;
			int removed = old.Length - suffix - p;
			string inserted = now.Substring(p, now.Length - suffix - p);
			foreach (Table t in tables.ToArray())
			{
				Follow(t, old, p, removed, inserted);
			}
		}

		/// <summary>
		/// Follows a change of removed characters at p, replaced by inserted, in one table.
		/// </summary>
		void Follow(Table t, string old, int p, int removed, string inserted)
		{
			int[] b = t.Bounds(old);
			int s = b[0], e = b[b.Length - 1];
			if (removed == 0 ? p < s : p + removed <= s)
			{
				t.Start += inserted.Length - removed;
				return;
			}
			if (p >= e) return;
			if (p <= s && p + removed >= e)
			{
				tables.Remove(t);
				return;
			}
			int from = Math.Max(p, s);
			int k = t.RowAt(b, from);
			int gone = 0;
			for (int i = from; i < Math.Min(p + removed, e) && i < old.Length; i++)
			{
				if (old[i] == '\n') gone++;
			}
			int come = 0;
			foreach (char c in inserted)
			{
				if (c == '\n') come++;
			}
			if (p < s) t.Start = p;
			List<TableRow> rows = t.Rows.rows;
			// Whole rows taken or put at the start of a row go there; else the row at the change
			// is broken or joined behind it.
			bool whole = from == b[k] && (removed == 0 || old[p + removed - 1] == '\n') && (inserted.Length == 0 || inserted[inserted.Length - 1] == '\n');
			int at = whole ? k : k + 1;
			int count = rows.Count - gone + come;
			TableRow model = rows[k];
			rows.RemoveRange(Math.Min(at, rows.Count), Math.Min(gone, rows.Count - Math.Min(at, rows.Count)));
			for (int i = 0; i < come; i++) rows.Insert(Math.Min(at, rows.Count), model.Copy(t));
			// Line breaks taken up to the end of the table take the rows behind the change.
			while (rows.Count > count) rows.RemoveAt(Math.Min(at + come, rows.Count - 1));
			if (rows.Count == 0) tables.Remove(t);
		}
	}
}
