// Stand-in for TX Text Control's TextControl (own code, written from what NordeLio's files call).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// The word processing control, handing the text work on to WinForms' RichTextBox.
	/// <para>
	/// Text: the main text lives in one RichTextBox (body). A header or footer has a RichTextBox
	/// of its own; the part being edited is the active box (the body unless a header or footer is
	/// activated). Selection, Find, the clipboard and editing act on the active box. Positions
	/// are character indexes in the box's Text, a line break counting as one character.
	/// </para>
	/// <para>
	/// RTF: LoadRtf reads page size, margins and font names from the RTF (RtfText), then hands
	/// it to the body; GetRtf takes the body's RTF and mends what the RichTextBox writer drops.
	/// Changes made by the control itself (loading, resetting, updating fields) run "quietly":
	/// they do not raise Changed.
	/// </para>
	/// </summary>
	public partial class TextControl : Control
	{
		/// <summary>
		/// A4 in 1/100 inch.
		/// </summary>
		internal static readonly Size DefaultPageSize = new Size(827, 1169);

		internal static PageMargins DefaultMargins
		{
			get { return new PageMargins(100, 100, 100, 100); }
		}

		readonly RichTextBox body;
		RichTextBox active;
		int quiet;
		int pages;
		int zoom = 100;
		ButtonBar buttonBar;
		StatusBar statusBar;
		PageMargins margins = DefaultMargins;
		Size pageSize = DefaultPageSize;
		readonly Dictionary<string, string> fontFallbacks = new Dictionary<string, string>();

		public event EventHandler Changed;
		public event EventHandler VScroll;
		public event HeaderFooterEventHandler HeaderFooterActivated;
		public event HeaderFooterEventHandler HeaderFooterDeactivated;

		public TextControl()
		{
			body = CreateTextBox();
			active = body;
			Controls.Add(body);
			Selection = new Selection(() => active);
			TextFields = new TextFieldCollection(this, () => body);
			Tables = new TableCollection(this);
			HeadersAndFooters = new HeaderFooterCollection(this);
			Images = new ImageCollection(this);
			TextFrames = new TextFrameCollection();
			InitParts();
			body.TextChanged += (s, e) => OnTextChanged();
			body.SelectionChanged += (s, e) => ShowStatus();
			body.KeyDown += (s, e) => OnKeyDown(e);
			body.KeyUp += (s, e) => OnKeyUp(e);
			body.KeyPress += (s, e) => OnKeyPress(e);
			body.MouseWheel += (s, e) => OnMouseWheel(e);
			body.VScroll += (s, e) => VScroll?.Invoke(this, EventArgs.Empty);
			BackColor = Color.White;
			ClearSteps();
		}

		/// <summary>
		/// A text box for the main text or a header or footer.
		/// </summary>
		internal RichTextBox CreateTextBox()
		{
			RichTextBox box = new RichTextBox();
			box.AcceptsTab = true;
			box.BorderStyle = BorderStyle.None;
			box.HideSelection = false;
			box.Font = new Font("Arial", 10);
			RtfText.AddFont("Arial", fontFallbacks);
			return box;
		}

		internal RichTextBox ActiveBox
		{
			get { return active; }
		}

		public Selection Selection { get; }
		public TextFieldCollection TextFields { get; }
		public TableCollection Tables { get; }
		public HeaderFooterCollection HeadersAndFooters { get; }
		public ImageCollection Images { get; }
		public TextFrameCollection TextFrames { get; }

		public ViewMode ViewMode { get; set; }

		public bool HideSelection
		{
			get { return body.HideSelection; }
			set { body.HideSelection = value; }
		}

		public override bool AllowDrop
		{
			get { return base.AllowDrop; }
			set { base.AllowDrop = value; body.AllowDrop = value; }
		}

		/// <summary>
		/// Paper size in 1/100 inch.
		/// </summary>
		public Size PageSize
		{
			get { return pageSize; }
			set { pageSize = value; pages = 0; PerformLayout(); ShowStatus(); }
		}

		/// <summary>
		/// Page margins in 1/100 inch.
		/// </summary>
		public PageMargins PageMargins
		{
			get { return margins; }
			set { margins = value ?? DefaultMargins; pages = 0; PerformLayout(); ShowStatus(); }
		}

		/// <summary>
		/// Zoom in percent, 10 to 400.
		/// </summary>
		public int ZoomFactor
		{
			get { return zoom; }
			set
			{
				if (value < 10 || value > 400) throw new ArgumentOutOfRangeException("ZoomFactor", value, "The zoom factor must be between 10 and 400.");
				zoom = value;
				body.ZoomFactor = value / 100f;
				PerformLayout();
				ShowStatus();
			}
		}

		public ButtonBar ButtonBar
		{
			get { return buttonBar; }
			set { buttonBar = value; if (value != null) value.TextControl = this; }
		}

		public StatusBar StatusBar
		{
			get { return statusBar; }
			set { statusBar = value; ShowStatus(); }
		}

		/// <summary>
		/// The number of pages the main text fills, as the printout and the preview lay them out;
		/// kept while one message is handled, until the text changes (a key press reads it three
		/// times: Changed and the status bar after the text and the selection change).
		/// </summary>
		public int Pages
		{
			get
			{
				if (pages > 0) return pages;
				int count = new PagePainter(this, false).PageCount;
				if (IsHandleCreated)
				{
					pages = count;
					BeginInvoke((Action)(() => pages = 0));
				}
				return count;
			}
		}

		/// <summary>
		/// How far the main text is scrolled, in pixels.
		/// </summary>
		public Point ScrollLocation
		{
			get { return new Point(0, Math.Max(0, 1 - body.GetPositionFromCharIndex(0).Y)); }
			set
			{
				int index = value.Y <= 0 ? 0 : body.GetCharIndexFromPosition(new Point(1, value.Y - ScrollLocation.Y));
				int start = body.SelectionStart, length = body.SelectionLength;
				body.Select(index, 0);
				body.ScrollToCaret();
				body.Select(start, length);
			}
		}

		/// <summary>
		/// Where the caret is in the main text.
		/// </summary>
		public InputPosition InputPosition
		{
			get
			{
				Point p = body.GetPositionFromCharIndex(body.SelectionStart);
				return new InputPosition(new Point(p.X, p.Y + ScrollLocation.Y));
			}
		}

		/// <summary>
		/// Finds text in the active part from a 0-based position; the index found, or -1.
		/// </summary>
		public int Find(string text, int start, FindOptions options)
		{
			string all = active.Text;
			if (start < 0) start = 0;
			if (start >= all.Length) return -1;
			return all.IndexOf(text, start, (options & FindOptions.MatchCase) != 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Shows the find dialog.
		/// </summary>
		public void Find()
		{
			using (FindReplaceForm f = new FindReplaceForm(this, false)) f.ShowDialog(FindForm());
		}

		/// <summary>
		/// Shows the replace dialog.
		/// </summary>
		public void Replace()
		{
			using (FindReplaceForm f = new FindReplaceForm(this, true)) f.ShowDialog(FindForm());
		}

		public void Cut() { CopyTableRows(() => { CopyEscaped(); active.SelectedText = ""; }); }
		public void Copy() { CopyTableRows(CopyEscaped); }
		public void Paste() { if (!PasteTableRows()) PasteBehind(); }
		public void SelectAll() { active.SelectAll(); }

		/// <summary>
		/// Pastes into the active part and puts the caret behind what came in (RichTextBox leaves
		/// it one short after RTF that ends inside a paragraph, as CopyEscaped writes it).
		/// </summary>
		void PasteBehind()
		{
			int at = active.SelectionStart, rest = active.Text.Length - active.SelectedText.Length;
			active.Paste();
			active.Select(at + active.Text.Length - rest, 0);
		}

		/// <summary>
		/// Puts the selection of the active part on the clipboard, as text and as RTF with its
		/// text written anew (RtfText.WriteText; RichTextBox's Copy leaves braces bare) and without
		/// the \par that the writer puts behind a selection that ends inside a paragraph.
		/// </summary>
		void CopyEscaped()
		{
			string rtf = RtfText.WriteText(active.SelectedRtf, active.SelectedText);
			DataObject data = new DataObject();
			data.SetData(DataFormats.Rtf, active.SelectedText.EndsWith("\n", StringComparison.Ordinal) ? rtf : RtfText.DropLastPar(rtf));
			data.SetData(DataFormats.UnicodeText, active.SelectedText);
			Clipboard.SetDataObject(data);
		}

		/// <summary>
		/// Empties the document.
		/// </summary>
		public void ResetContents()
		{
			Quietly(() => { ClearParts(); body.Clear(); });
			fontFallbacks.Clear();
			RtfText.AddFont("Arial", fontFallbacks);
			body.ClearUndo();
			ShowStatus();
			ClearSteps();
		}

		/// <summary>
		/// Loads a file; settings gets the file name and the document's page size and margins.
		/// </summary>
		public void Load(string path, StreamType type, LoadSettings settings)
		{
			Size size = DefaultPageSize;
			PageMargins pageMargins = DefaultMargins;
			if (type == StreamType.RichTextFormat || type == StreamType.MSWord)
			{
				string rtf = RtfText.Bytes.GetString(File.ReadAllBytes(path));
				if (!rtf.StartsWith(@"{\rtf", StringComparison.Ordinal))
				{
					throw new IOException(path + " is not a Rich Text Format file; Word documents are read only in RTF.");
				}
				LoadRtf(rtf, ref size, ref pageMargins);
			}
			else
			{
				string text = File.ReadAllText(path, Encoding.Default);
				if (type == StreamType.HTMLFormat) text = HtmlToText(text);
				LoadText(text.Replace("\r\n", "\n"));
			}
			PageSize = size;
			PageMargins = pageMargins;
			settings.LoadedFile = path;
			settings.PageSize = size;
			settings.PageMargins = pageMargins;
			ClearSteps();
		}

		public void Load(byte[] data, BinaryStreamType type)
		{
			Size size = DefaultPageSize;
			PageMargins pageMargins = DefaultMargins;
			LoadRtf(RtfText.Bytes.GetString(data), ref size, ref pageMargins);
			PageSize = size;
			PageMargins = pageMargins;
			ClearSteps();
		}

		/// <summary>
		/// Saves to a file; the page size and margins of settings, or the control's, go with an RTF file.
		/// </summary>
		public void Save(string path, StreamType type, SaveSettings settings)
		{
			Size size = settings.PageSize.IsEmpty ? pageSize : settings.PageSize;
			PageMargins pageMargins = settings.PageMargins ?? margins;
			if (type == StreamType.PlainText)
			{
				File.WriteAllText(path, body.Text.Replace("\n", Environment.NewLine), Encoding.Default);
			}
			else if (type == StreamType.HTMLFormat)
			{
				File.WriteAllText(path, TextToHtml(body.Text), Encoding.UTF8);
			}
			else
			{
				File.WriteAllBytes(path, RtfText.Bytes.GetBytes(GetRtf(size, pageMargins)));
			}
		}

		public void Save(out byte[] data, BinaryStreamType type)
		{
			data = RtfText.Bytes.GetBytes(GetRtf(pageSize, margins));
		}

		/// <summary>
		/// Asks for a file name and format, and saves.
		/// </summary>
		public void Save(StreamType types, SaveSettings settings)
		{
			List<StreamType> offered = new List<StreamType>();
			List<string> filters = new List<string>();
			AddFormat(types, StreamType.RichTextFormat, "Rich Text Format (*.rtf)|*.rtf", offered, filters);
			AddFormat(types, StreamType.MSWord, "Microsoft Word, as RTF (*.doc)|*.doc", offered, filters);
			AddFormat(types, StreamType.HTMLFormat, "HTML (*.htm)|*.htm;*.html", offered, filters);
			AddFormat(types, StreamType.PlainText, "Text (*.txt)|*.txt", offered, filters);
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = string.Join("|", filters);
				if (dialog.ShowDialog(FindForm()) != DialogResult.OK) return;
				Save(dialog.FileName, offered[Math.Max(0, dialog.FilterIndex - 1)], settings);
			}
		}

		static void AddFormat(StreamType types, StreamType type, string filter, List<StreamType> offered, List<string> filters)
		{
			if ((types & type) == 0) return;
			offered.Add(type);
			filters.Add(filter);
		}

		/// <summary>
		/// Asks for a file to open (the ButtonBar's Open button).
		/// </summary>
		internal void Open()
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "Rich Text Format (*.rtf)|*.rtf|Text (*.txt)|*.txt|HTML (*.htm)|*.htm;*.html";
				if (dialog.ShowDialog(FindForm()) != DialogResult.OK) return;
				StreamType[] types = { StreamType.RichTextFormat, StreamType.PlainText, StreamType.HTMLFormat };
				Load(dialog.FileName, types[Math.Max(0, dialog.FilterIndex - 1)], new LoadSettings());
			}
		}

		void LoadRtf(string rtf, ref Size size, ref PageMargins pageMargins)
		{
			RtfText.ReadPage(rtf, ref size, ref pageMargins);
			fontFallbacks.Clear();
			RtfText.AddFont("Arial", fontFallbacks);
			RtfText.ReadFontNames(rtf, fontFallbacks);
			Quietly(() => { ClearParts(); LoadParts(ReadTables(rtf)); PlaceTables(); body.Select(0, 0); });
			body.ClearUndo();
			ShowStatus();
		}

		void LoadText(string text)
		{
			Quietly(() => { ClearParts(); body.Clear(); body.Text = text; body.Select(0, 0); });
			body.ClearUndo();
			ShowStatus();
		}

		/// <summary>
		/// The document as RTF, with the given page size and margins.
		/// </summary>
		internal string GetRtf(Size size, PageMargins pageMargins)
		{
			string rtf = RtfText.WriteText(body.Rtf, body.Text);
			rtf = RtfText.WriteAlignments(rtf, Alignments());
			rtf = RtfText.DropLastPar(rtf);
			rtf = WriteTables(rtf);
			rtf = RtfText.WriteFontNames(rtf, fontFallbacks);
			return WriteParts(RtfText.WritePage(rtf, size, pageMargins));
		}

		/// <summary>
		/// The alignment, indent and tab stop words of each paragraph of the main text.
		/// </summary>
		List<string> Alignments()
		{
			List<string> words = new List<string>();
			List<ParagraphIndents> paragraphs = IndentsOf(body);
			int start = body.SelectionStart, length = body.SelectedText.Length;
			int at = 0;
			foreach (string line in body.Text.Split('\n'))
			{
				body.Select(at, 0);
				System.Windows.Forms.HorizontalAlignment a = body.SelectionAlignment;
				words.Add((a == System.Windows.Forms.HorizontalAlignment.Center ? @"\qc" : a == System.Windows.Forms.HorizontalAlignment.Right ? @"\qr" : "") + paragraphs[words.Count].Words());
				at += line.Length + 1;
			}
			body.Select(start, length);
			return words;
		}

		static string HtmlToText(string html)
		{
			string s = Regex.Replace(html, @"<(head|script|style)[^>]*>.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"\s+", " ");
			s = Regex.Replace(s, @"<br\s*/?>|</(p|div|h\d|li|tr)\s*>", "\n", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"<[^>]*>", "");
			s = WebUtility.HtmlDecode(s);
			return Regex.Replace(s, @" *\n *", "\n").Trim();
		}

		static string TextToHtml(string text)
		{
			StringBuilder sb = new StringBuilder("<html>\n<head><meta charset=\"utf-8\"></head>\n<body>\n");
			foreach (string line in text.Split('\n'))
			{
				sb.Append("<p>").Append(WebUtility.HtmlEncode(line)).Append("</p>\n");
			}
			return sb.Append("</body>\n</html>\n").ToString();
		}

		/// <summary>
		/// Forgets the fields, tables, headers and footers of the document that goes.
		/// </summary>
		void ClearParts()
		{
			if (active != body) DeactivatePart(null);
			TextFields.Clear();
			Tables.Clear();
			HeadersAndFooters.Clear();
			Images.Clear();
			indents.Clear();
		}

		/// <summary>
		/// Runs a change of the control's own, which raises no Changed.
		/// </summary>
		internal void Quietly(Action change)
		{
			quiet++;
			try
			{
				change();
			}
			finally
			{
				quiet--;
			}
		}

		/// <summary>
		/// Replaces text in a box without raising Changed; the selection keeps to its text.
		/// </summary>
		internal void ReplaceQuietly(RichTextBox box, int start, int length, string text)
		{
			int selStart = box.SelectionStart, selLength = box.SelectionLength;
			Quietly(() => { box.Select(start, length); box.SelectedText = text; });
			if (selStart >= start + length) selStart += text.Length - length;
			box.Select(Math.Min(selStart, box.TextLength), selLength);
		}

		void OnTextChanged()
		{
			pages = 0;
			if (quiet == 0)
			{
				Changed?.Invoke(this, EventArgs.Empty);
				Step();
			}
			ShowStatus();
		}

		/// <summary>
		/// Makes a header or footer the part being edited.
		/// </summary>
		internal void ActivatePart(HeaderFooter part)
		{
			active = part.Box;
			part.Box.Focus();
			HeaderFooterActivated?.Invoke(this, new HeaderFooterEventArgs(part));
		}

		/// <summary>
		/// Makes the main text the part being edited again.
		/// </summary>
		internal void DeactivatePart(HeaderFooter part)
		{
			active = body;
			HeaderFooterDeactivated?.Invoke(this, new HeaderFooterEventArgs(part));
		}

		void ShowStatus()
		{
			if (statusBar == null) return;
			int index = body.SelectionStart;
			int line = body.GetLineFromCharIndex(index);
			int column = index - body.GetFirstCharIndexFromLine(line);
			int pages = Pages;
			statusBar.Text = string.Format("Page {0} of {1}    Line {2}    Column {3}    {4}%", 1 + line * pages / Math.Max(1, body.Lines.Length), pages, line + 1, column + 1, zoom);
		}

		/// <summary>
		/// BackColor is the colour behind the text.
		/// </summary>
		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			if (body != null) body.BackColor = BackColor;
		}

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			pevent.Graphics.Clear(SystemColors.AppWorkspace);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			active.Focus();
		}

		/// <summary>
		/// Page view: the text as wide as the page's text area, centred on a grey desk. (Under
		/// Mono RichTextBox draws text at 100 % whatever its ZoomFactor, so the width is too.)
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (body == null) return;
			int width = (pageSize.Width - margins.Left - margins.Right) * 96 / 100;
			width = Math.Max(50, Math.Min(width, ClientSize.Width - 20));
			body.SetBounds(Math.Max(10, (ClientSize.Width - width) / 2), 10, width, Math.Max(20, ClientSize.Height - 20));
			LayoutParts();
		}

		public void FontDialog()
		{
			using (System.Windows.Forms.FontDialog dialog = new System.Windows.Forms.FontDialog())
			{
				dialog.ShowColor = true;
				dialog.Font = active.SelectionFont ?? active.Font;
				dialog.Color = active.SelectionColor;
				if (dialog.ShowDialog(FindForm()) != DialogResult.OK) return;
				RtfText.AddFont(dialog.Font.Name, fontFallbacks);
				active.SelectionFont = dialog.Font;
				active.SelectionColor = dialog.Color;
			}
		}

		public void ListFormatDialog()
		{
			using (ListForm f = new ListForm(active)) f.ShowDialog(FindForm());
		}
	}
}
