// Stand-in for TX Text Control's ButtonBar (own code, written from what NordeLio's files call).
using System;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// A tool bar of text buttons working on the TextControl it is connected to
	/// (TextControl.ButtonBar). ButtonPositions lists the buttons in order (0: none),
	/// ButtonOffsets the gap in pixels before each, ButtonSeparators whether a separator
	/// comes before it.
	/// </summary>
	public class ButtonBar : ToolStrip
	{
		int[] offsets = new int[0];
		Button[] positions = new Button[0];
		bool[] separators = new bool[0];

		public ButtonBar()
		{
			GripStyle = ToolStripGripStyle.Hidden;
		}

		internal TextControl TextControl { get; set; }

		public int[] ButtonOffsets
		{
			get { return offsets; }
			set { offsets = value ?? new int[0]; Build(); }
		}

		public Button[] ButtonPositions
		{
			get { return positions; }
			set { positions = value ?? new Button[0]; Build(); }
		}

		public bool[] ButtonSeparators
		{
			get { return separators; }
			set { separators = value ?? new bool[0]; Build(); }
		}

		void Build()
		{
			Items.Clear();
			for (int i = 0; i < positions.Length; i++)
			{
				Button b = positions[i];
				if (b == 0) continue;
				if (i < separators.Length && separators[i]) Items.Add(new ToolStripSeparator());
				ToolStripButton item = new ToolStripButton(b == Button.PrintPreview ? "Preview" : b.ToString());
				item.Name = "button" + b;
				if (i < offsets.Length) item.Margin = new Padding(item.Margin.Left + offsets[i], item.Margin.Top, item.Margin.Right, item.Margin.Bottom);
				item.Click += (s, e) => Press(b);
				Items.Add(item);
			}
		}

		void Press(Button b)
		{
			TextControl tx = TextControl;
			if (tx == null) return;
			switch (b)
			{
				case Button.New: tx.ResetContents(); break;
				case Button.Open: tx.Open(); break;
				case Button.Save: tx.Save(StreamType.All, new SaveSettings()); break;
				case Button.Print: tx.Print(""); break;
				case Button.PrintPreview: tx.PrintPreview(""); break;
				case Button.Cut: tx.Cut(); break;
				case Button.Copy: tx.Copy(); break;
				case Button.Paste: tx.Paste(); break;
				case Button.Undo: tx.Undo(); break;
				case Button.Redo: tx.Redo(); break;
				case Button.Find: tx.Find(); break;
				case Button.About: MessageBox.Show("Text control: a stand-in for TX Text Control on WinForms' RichTextBox.", "About"); break;
				case Button.Cancel: tx.Selection.Length = 0; break;
			}
		}
	}
}
