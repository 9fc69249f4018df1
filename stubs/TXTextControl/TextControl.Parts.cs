// Part of the TX Text Control stand-in for TextControl (own code, written from what NordeLio's
// files call): headers and footers, page number fields and images, on screen and in RTF.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// Headers and footers are RichTextBoxes of their own, shown as strips above and below the main
	/// text, each under a small title. Images and page number fields own a piece of the text of a
	/// box (an Anchor); whenever a box's text changes, the anchors behind the change move along and
	/// those inside it are let go.
	/// <para>
	/// RTF: Mono's RichTextBox drops \header…/\footer… groups, \pict and the result of \field, and
	/// writes a character it cannot map (such as the image placeholder) as a broken \'XXXX. So the
	/// control takes these out of the RTF before handing it to the box (pictures become placeholder
	/// characters, fields their result, page number fields in headers and footers a number), and
	/// writes them back into the RTF the box gives. Headers and footers are written by the control
	/// itself: paragraphs with alignment, bold, italic, underline, size, page numbers and images.
	/// </para>
	/// </summary>
	public partial class TextControl
	{
		const char PageMark = '\uFFFD';
		const int TitleHeight = 15;

		readonly List<Anchor> anchors = new List<Anchor>();
		readonly Dictionary<RichTextBox, string> boxTexts = new Dictionary<RichTextBox, string>();

		/// <summary>
		/// Called by the constructor: follows the main text's changes, and clicking into it ends
		/// editing a header or footer.
		/// </summary>
		void InitParts()
		{
			Track(body);
			body.Enter += (s, e) =>
			{
				HeaderFooter part = PartOf(active);
				if (part != null) DeactivatePart(part);
				Invalidate();
			};
		}

		internal RichTextBox BodyBox
		{
			get { return body; }
		}

		HeaderFooter PartOf(RichTextBox box)
		{
			foreach (HeaderFooter h in HeadersAndFooters.Items)
			{
				if (h.Box == box) return h;
			}
			return null;
		}

		internal void FocusBody()
		{
			body.Focus();
		}

		void Track(RichTextBox box)
		{
			boxTexts[box] = box.Text;
			box.TextChanged += (s, e) => MoveAnchors(box);
		}

		internal Anchor AddAnchor(RichTextBox box, int start, int length)
		{
			boxTexts[box] = box.Text;
			Anchor a = new Anchor(box, start, length);
			anchors.Add(a);
			return a;
		}

		internal void RemoveAnchor(Anchor a)
		{
			a.Box = null;
			anchors.Remove(a);
		}

		/// <summary>
		/// Finds what changed in a box's text (the part between the common beginning and end;
		/// the beginning goes no further than the caret), and moves or lets go its anchors.
		/// </summary>
		void MoveAnchors(RichTextBox box)
		{
			string old;
			string now = box.Text;
			if (!boxTexts.TryGetValue(box, out old)) return;
			boxTexts[box] = now;
			if (old == now) return;
			int max = Math.Min(old.Length, now.Length);
			int caret = box.SelectionStart;
			int prefix = 0;
			int limit = caret >= 0 && caret < max ? caret : max;
			while (prefix < limit && old[prefix] == now[prefix]) prefix++;
			int suffix = 0;
			while (suffix < max - prefix && old[old.Length - 1 - suffix] == now[now.Length - 1 - suffix]) suffix++;
			int oldEnd = old.Length - suffix;
			int delta = now.Length - old.Length;
			MoveIndents(box, old, now, prefix, oldEnd, now.Length - suffix);
			foreach (Anchor a in anchors.FindAll(x => x.Box == box))
			{
				if (a.Start >= oldEnd)
				{
					a.Start += delta;
				}
				else if (a.Start + a.Length > prefix)
				{
					RemoveAnchor(a);
				}
			}
		}

		/// <summary>
		/// Puts a new header or footer on screen.
		/// </summary>
		internal void AddPart(HeaderFooter part)
		{
			RichTextBox box = part.Box;
			box.BackColor = body.BackColor;
			Track(box);
			box.TextChanged += (s, e) => { OnTextChanged(); PerformLayout(); };
			box.Enter += (s, e) => { if (active != box) ActivatePart(part); Invalidate(); };
			Controls.Add(box);
			PerformLayout();
			Invalidate();
		}

		/// <summary>
		/// Takes a header or footer off the screen (ending its editing) and forgets its anchors.
		/// </summary>
		internal void RemovePart(HeaderFooter part)
		{
			if (active == part.Box) DeactivatePart(part);
			foreach (Anchor a in anchors.FindAll(x => x.Box == part.Box)) RemoveAnchor(a);
			boxTexts.Remove(part.Box);
			Controls.Remove(part.Box);
			part.Box.Dispose();
			PerformLayout();
			Invalidate();
		}

		/// <summary>
		/// The headers (first page, all pages, even, odd) or the footers in the order shown.
		/// </summary>
		internal List<HeaderFooter> PartsShown(HeaderFooterType kind)
		{
			List<HeaderFooter> list = new List<HeaderFooter>();
			foreach (HeaderFooterType page in new[] { HeaderFooterType.FirstPage, HeaderFooterType.NoHeaderOrFooter, HeaderFooterType.EvenPage, HeaderFooterType.OddPage })
			{
				HeaderFooter h = HeadersAndFooters.GetItem(kind | (page == 0 ? HeaderFooterType.AllPages : page));
				if (h != null) list.Add(h);
			}
			return list;
		}

		/// <summary>
		/// Called by OnLayout once the main text is placed: the headers go above it, the footers
		/// below, each as high as its lines (at most a quarter of the control) under its title.
		/// </summary>
		void LayoutParts()
		{
			if (HeadersAndFooters == null || HeadersAndFooters.Count == 0) return;
			Rectangle b = body.Bounds;
			int top = b.Top, bottom = b.Bottom;
			foreach (HeaderFooter h in PartsShown(HeaderFooterType.Header))
			{
				int height = PartHeight(h.Box);
				h.Box.SetBounds(b.Left, top + TitleHeight, b.Width, height);
				top += TitleHeight + height + 6;
			}
			List<HeaderFooter> footers = PartsShown(HeaderFooterType.Footer);
			footers.Reverse();
			foreach (HeaderFooter h in footers)
			{
				int height = PartHeight(h.Box);
				bottom -= height;
				h.Box.SetBounds(b.Left, bottom, b.Width, height);
				bottom -= TitleHeight + 6;
			}
			body.SetBounds(b.Left, top, b.Width, Math.Max(20, bottom - top));
		}

		int PartHeight(RichTextBox box)
		{
			int lines = Math.Max(1, box.Lines.Length);
			return Math.Min(lines * (box.Font.Height + 3) + 4, Math.Max(20, ClientSize.Height / 4));
		}

		/// <summary>
		/// The titles of the headers and footers; the one being edited is framed.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			foreach (HeaderFooter h in HeadersAndFooters.Items)
			{
				bool editing = h.Box == active;
				e.Graphics.DrawString(h.Title + (editing ? " (editing)" : ""), SystemFonts.DefaultFont, editing ? Brushes.Yellow : Brushes.White, h.Box.Left, h.Box.Top - TitleHeight);
				if (editing)
				{
					Rectangle r = h.Box.Bounds;
					r.Inflate(2, 2);
					e.Graphics.DrawRectangle(Pens.Yellow, r);
				}
			}
		}

		// ---- RTF ----

		internal static readonly Regex ControlWord = new Regex(@"\G\\([a-z]+)(-?\d+)? ?");
		static readonly Regex GroupWord = new Regex(@"\G\{\s*(\\\*)?\\([a-z]+) ?");
		static readonly string[] PartWords = { "header", "headerf", "headerl", "headerr", "footer", "footerf", "footerl", "footerr" };
		static readonly HeaderFooterType[] PartTypes =
		{
			HeaderFooterType.Header, HeaderFooterType.FirstPageHeader, HeaderFooterType.EvenPage | HeaderFooterType.Header, HeaderFooterType.OddPage | HeaderFooterType.Header,
			HeaderFooterType.Footer, HeaderFooterType.FirstPageFooter, HeaderFooterType.EvenPage | HeaderFooterType.Footer, HeaderFooterType.OddPage | HeaderFooterType.Footer,
		};

		/// <summary>
		/// Called by LoadRtf in place of handing the RTF to the main text: takes out headers,
		/// footers and pictures, loads the rest, and sets up the images and headers and footers.
		/// </summary>
		void LoadParts(string rtf)
		{
			List<Image> images = new List<Image>();
			List<KeyValuePair<int, string>> parts = new List<KeyValuePair<int, string>>();
			List<ParagraphIndents> paragraphs = new List<ParagraphIndents>();
			body.Rtf = RtfText.TakeIndents(Unpack(rtf, false, images, parts), paragraphs);
			boxTexts[body] = body.Text;
			indents[body] = paragraphs;
			PlaceImages(body, images);
			string tables = Group(rtf, @"{\fonttbl") + Group(rtf, @"{\colortbl");
			foreach (KeyValuePair<int, string> p in parts)
			{
				HeadersAndFooters.Add(PartTypes[p.Key]);
				HeaderFooter h = HeadersAndFooters.GetItem(PartTypes[p.Key]);
				List<Image> partImages = new List<Image>();
				List<ParagraphIndents> partParagraphs = new List<ParagraphIndents>();
				string content = RtfText.TakeIndents(Unpack(p.Value, true, partImages, null), partParagraphs);
				h.Box.Rtf = @"{\rtf1\ansi" + tables + @"\pard " + content + "}";
				boxTexts[h.Box] = h.Box.Text;
				indents[h.Box] = partParagraphs;
				string text = h.Box.Text;
				if (text.EndsWith("\n")) ReplaceQuietly(h.Box, text.Length - 1, 1, "");
				for (int at = h.Box.Text.IndexOf(PageMark); at >= 0; at = h.Box.Text.IndexOf(PageMark, at))
				{
					PageNumberField field = new PageNumberField(1, NumberFormat.PageNumber);
					ReplaceQuietly(h.Box, at, 1, field.StartNumber.ToString());
					h.PageNumberFields.Place(field, at);
				}
				PlaceImages(h.Box, partImages);
				h.Box.Select(0, 0);
				h.Box.ClearUndo();
			}
		}

		void PlaceImages(RichTextBox box, List<Image> images)
		{
			string text = box.Text;
			int k = 0;
			for (int at = text.IndexOf(ImageCollection.Placeholder); at >= 0 && k < images.Count; at = text.IndexOf(ImageCollection.Placeholder, at + 1))
			{
				Images.Place(images[k++], box, at);
			}
		}

		/// <summary>
		/// A whole group of the RTF starting with the given text, or "".
		/// </summary>
		internal static string Group(string rtf, string start)
		{
			int at = rtf.IndexOf(start, StringComparison.Ordinal);
			int end = at < 0 ? -1 : GroupEnd(rtf, at);
			return end < 0 ? "" : rtf.Substring(at, end + 1 - at);
		}

		/// <summary>
		/// The index of the brace closing the group opened at open, or -1.
		/// </summary>
		static int GroupEnd(string rtf, int open)
		{
			int depth = 0;
			for (int i = open; i < rtf.Length; i++)
			{
				char c = rtf[i];
				if (c == '\\') i++;
				else if (c == '{') depth++;
				else if (c == '}' && --depth == 0) return i;
			}
			return -1;
		}

		/// <summary>
		/// Takes pictures (into images; placeholder characters stay), fields (their result stays;
		/// in a header or footer a page number field leaves a mark) and, with parts given, the
		/// header and footer groups (type index, content) out of RTF.
		/// </summary>
		static string Unpack(string rtf, bool inPart, List<Image> images, List<KeyValuePair<int, string>> parts)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < rtf.Length; i++)
			{
				char c = rtf[i];
				if (c == '\\' && i + 1 < rtf.Length)
				{
					sb.Append(c).Append(rtf[++i]);
					continue;
				}
				Match m = c == '{' ? GroupWord.Match(rtf, i) : Match.Empty;
				int end = m.Success ? GroupEnd(rtf, i) : -1;
				if (end < 0)
				{
					sb.Append(c);
					continue;
				}
				string word = m.Groups[2].Value;
				string inner = rtf.Substring(i + m.Length, end - i - m.Length);
				int part = parts == null ? -1 : Array.IndexOf(PartWords, word);
				if (part >= 0)
				{
					parts.Add(new KeyValuePair<int, string>(part, inner));
				}
				else if (word == "pict")
				{
					Image image = ReadPicture(inner);
					if (image != null)
					{
						images.Add(image);
						sb.Append(@"\u9635?");
					}
				}
				else if (word == "shppict")
				{
					sb.Append(Unpack(inner, inPart, images, parts));
				}
				else if (word == "field")
				{
					string instruction = Regex.Replace(Group(inner, @"{\*\fldinst"), @"\\[a-z*]+-?\d* ?|[{}]", "").Trim();
					string result = Group(inner, @"{\fldrslt");
					if (inPart && Regex.IsMatch(instruction, @"^PAGE\b"))
					{
						sb.Append(@"\u65533?");
					}
					else if (result != "")
					{
						sb.Append('{').Append(Unpack(result.Substring(9, result.Length - 10), inPart, images, parts)).Append('}');
					}
				}
				else if (word != "nonshppict")
				{
					sb.Append(c);
					continue;
				}
				i = end;
			}
			return sb.ToString();
		}

		/// <summary>
		/// An image from a \pict group (PNG or JPEG), with its size and scaling; null for other
		/// picture kinds.
		/// </summary>
		static Image ReadPicture(string pict)
		{
			bool known = false;
			int width = 0, height = 0, scaleX = 100, scaleY = 100;
			StringBuilder hex = new StringBuilder();
			for (int i = 0; i < pict.Length; i++)
			{
				char c = pict[i];
				if (c == '{')
				{
					int end = GroupEnd(pict, i);
					if (end < 0) break;
					i = end;
					continue;
				}
				Match m = c == '\\' ? ControlWord.Match(pict, i) : Match.Empty;
				if (m.Success)
				{
					int value = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
					switch (m.Groups[1].Value)
					{
						case "pngblip": case "jpegblip": known = true; break;
						case "picwgoal": width = value; break;
						case "pichgoal": height = value; break;
						case "picscalex": scaleX = value; break;
						case "picscaley": scaleY = value; break;
					}
					i += m.Length - 1;
				}
				else if (Uri.IsHexDigit(c))
				{
					hex.Append(c);
				}
			}
			if (!known || hex.Length < 2) return null;
			byte[] data = new byte[hex.Length / 2];
			for (int k = 0; k < data.Length; k++) data[k] = Convert.ToByte(hex.ToString(2 * k, 2), 16);
			Image image = new Image();
			try
			{
				image.Load(data);
			}
			catch (ArgumentException)
			{
				return null;
			}
			if (width > 0 && height > 0) image.Size = new Size(width, height);
			image.HorizontalScaling = scaleX;
			image.VerticalScaling = scaleY;
			return image;
		}

		/// <summary>
		/// Called by GetRtf on the finished RTF: puts the pictures of the main text in place of
		/// their placeholders, and the headers and footers behind the page settings.
		/// </summary>
		string WriteParts(string rtf)
		{
			List<Image> images = Images.In(body);
			int k = 0;
			rtf = Regex.Replace(rtf, @"\\'25[aA]3|\\u9635\??", m => k < images.Count ? Picture(images[k++]) : "");
			if (HeadersAndFooters.Count == 0) return rtf;
			StringBuilder sb = new StringBuilder();
			bool first = false, facing = false;
			foreach (HeaderFooter h in HeadersAndFooters.Items)
			{
				int index = Array.IndexOf(PartTypes, h.Type);
				first |= (h.Type & HeaderFooterType.FirstPage) != 0;
				facing |= (h.Type & (HeaderFooterType.EvenPage | HeaderFooterType.OddPage)) != 0;
				sb.Append(@"{\").Append(PartWords[index]).Append(' ').Append(PartRtf(h)).Append('}');
			}
			if (first) sb.Insert(0, @"\titlepg");
			if (facing) sb.Insert(0, @"\facingp");
			Match page = Regex.Match(rtf, @"\\margb-?\d+(\\landscape)?");
			int at = page.Success ? page.Index + page.Length : rtf.IndexOf(@"\pard", StringComparison.Ordinal);
			return rtf.Insert(at < 0 ? rtf.LastIndexOf('}') : at, sb.ToString());
		}

		/// <summary>
		/// A \pict group (PNG or JPEG data) with the image's size in twips and its scaling.
		/// </summary>
		static string Picture(Image image)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(@"{{\pict{0}\picw{1}\pich{2}\picwgoal{3}\pichgoal{4}\picscalex{5}\picscaley{6}", image.IsJpeg ? @"\jpegblip" : @"\pngblip",
				image.Picture.Width, image.Picture.Height, image.Size.Width, image.Size.Height, image.HorizontalScaling, image.VerticalScaling);
			for (int i = 0; i < image.Data.Length; i++)
			{
				if (i % 64 == 0) sb.Append("\r\n");
				sb.Append(image.Data[i].ToString("x2"));
			}
			return sb.Append('}').ToString();
		}

		/// <summary>
		/// The content of a header or footer group: its paragraphs with alignment and character
		/// formatting, page number fields and pictures.
		/// </summary>
		string PartRtf(HeaderFooter h)
		{
			RichTextBox box = h.Box;
			string text = box.Text;
			int selStart = box.SelectionStart, selLength = box.SelectedText.Length;
			List<ParagraphIndents> paragraphs = IndentsOf(box);
			int paragraph = 0;
			Dictionary<int, PageNumberField> fields = new Dictionary<int, PageNumberField>();
			foreach (PageNumberField f in h.PageNumberFields.Items) fields[f.Anchor.Start] = f;
			Dictionary<int, Image> images = new Dictionary<int, Image>();
			foreach (Image image in Images.In(box)) images[image.Anchor.Start] = image;
			StringBuilder sb = new StringBuilder(@"\pard\plain");
			string format = null;
			for (int i = 0; i <= text.Length; i++)
			{
				if (i == 0 || (i < text.Length + 1 && text[i - 1] == '\n'))
				{
					if (i > 0) sb.Append(@"\par\pard\plain");
					box.Select(i, 0);
					System.Windows.Forms.HorizontalAlignment a = box.SelectionAlignment;
					sb.Append(a == System.Windows.Forms.HorizontalAlignment.Center ? @"\qc" : a == System.Windows.Forms.HorizontalAlignment.Right ? @"\qr" : "");
					sb.Append(paragraphs[paragraph++].Words());
					format = null;
				}
				if (i == text.Length) break;
				if (text[i] == '\n') continue;
				box.Select(i, 1);
				Font font = box.SelectionFont ?? box.Font;
				string now = string.Format(@"\fs{0}{1}{2}{3} ", (int)Math.Round(font.SizeInPoints * 2), font.Bold ? @"\b" : @"\b0", font.Italic ? @"\i" : @"\i0", font.Underline ? @"\ul" : @"\ulnone");
				if (now != format) sb.Append(format = now);
				PageNumberField field;
				Image image;
				if (fields.TryGetValue(i, out field))
				{
					sb.Append(@"{\field{\*\fldinst PAGE }{\fldrslt ").Append(text, i, field.Anchor.Length).Append("}}");
					i += field.Anchor.Length - 1;
				}
				else if (images.TryGetValue(i, out image))
				{
					sb.Append(Picture(image));
				}
				else
				{
					sb.Append(Escape(text[i]));
				}
			}
			box.Select(selStart, selLength);
			return sb.ToString();
		}

		static string Escape(char c)
		{
			if (c == '\t') return @"\tab ";
			if (c == ImageCollection.Placeholder) return "";
			return RtfText.Escape(c);
		}

		/// <summary>
		/// Size and scaling of the selected image (Images.GetItem()); changing them changes the
		/// document.
		/// </summary>
		public void ImageAttributesDialog()
		{
			Image image = Images.GetItem();
			if (image == null) return;
			using (ImageAttributesForm f = new ImageAttributesForm(image))
			{
				if (f.ShowDialog(FindForm()) == DialogResult.OK) OnTextChanged();
			}
		}

		/// <summary>
		/// Attributes of the selected text frame. The stand-in reads and makes no text frames
		/// (TextFrames.GetItem() is null), so it can only say so.
		/// </summary>
		public void TextFrameAttributesDialog()
		{
			if (TextFrames.GetItem() == null)
			{
				MessageBox.Show(FindForm(), "No text frame is selected.", "Text Frame", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}
	}
}
