// Part of the TX Text Control stand-in (own code): the RTF work that WinForms' RichTextBox does
// not do under Mono.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;

namespace TXTextControl
{
	/// <summary>
	/// RichTextBox (Mono) reads RTF but writes it poorly: it drops page size and margins,
	/// paragraph alignment, indents and tab stops, writes the font it fell back to instead of
	/// the one asked for, and adds an empty paragraph at the end on every round trip. These
	/// helpers read what it drops before the RTF is handed to it, and mend what it writes.
	/// </summary>
	internal static class RtfText
	{
		/// <summary>
		/// RTF is 7-bit text with 8-bit escapes; this encoding keeps any raw byte as it is.
		/// </summary>
		internal static readonly Encoding Bytes = Encoding.GetEncoding(28591);

		/// <summary>
		/// The group the writer puts before the text; after it come no groups of its own.
		/// </summary>
		internal const string Generator = @"{\*\generator Mono RichTextBox;}";

		static int? Twips(string rtf, string word)
		{
			Match m = Regex.Match(rtf, @"\\" + word + @"(-?\d+)");
			return m.Success ? int.Parse(m.Groups[1].Value) : (int?)null;
		}

		static int Inch100(int twips)
		{
			return (int)Math.Round(twips * 100.0 / 1440);
		}

		static int ToTwips(int inch100)
		{
			return (int)Math.Round(inch100 * 1440.0 / 100);
		}

		/// <summary>
		/// Page size and margins (1/100 inch) from \paperw \paperh \margl \margt \margr \margb;
		/// what is not there stays as given.
		/// </summary>
		internal static void ReadPage(string rtf, ref Size size, ref PageMargins margins)
		{
			int? w = Twips(rtf, "paperw"), h = Twips(rtf, "paperh");
			int? l = Twips(rtf, "margl"), t = Twips(rtf, "margt"), r = Twips(rtf, "margr"), b = Twips(rtf, "margb");
			size = new Size(w.HasValue ? Inch100(w.Value) : size.Width, h.HasValue ? Inch100(h.Value) : size.Height);
			margins = new PageMargins(l.HasValue ? Inch100(l.Value) : margins.Left, t.HasValue ? Inch100(t.Value) : margins.Top,
				r.HasValue ? Inch100(r.Value) : margins.Right, b.HasValue ? Inch100(b.Value) : margins.Bottom);
		}

		/// <summary>
		/// Puts the page size and margins in front of the first paragraph.
		/// </summary>
		internal static string WritePage(string rtf, Size size, PageMargins margins)
		{
			int at = rtf.IndexOf(@"\pard", StringComparison.Ordinal);
			if (at < 0) at = rtf.LastIndexOf('}');
			string page = string.Format(@"\paperw{0}\paperh{1}\margl{2}\margr{3}\margt{4}\margb{5}",
				ToTwips(size.Width), ToTwips(size.Height), ToTwips(margins.Left), ToTwips(margins.Right), ToTwips(margins.Top), ToTwips(margins.Bottom));
			if (size.Width > size.Height) page += @"\landscape";
			return rtf.Insert(at, page);
		}

		static readonly Regex FontEntry = new Regex(@"\{\\f\d+(?:\\[a-z]+-?\d*|\{[^{}]*\}|\s)*([^;\\{}]+);");

		/// <summary>
		/// For each font of the font table that is not installed: the name of the font used in its
		/// place, mapped to the name asked for.
		/// </summary>
		internal static void ReadFontNames(string rtf, Dictionary<string, string> fallbacks)
		{
			int table = rtf.IndexOf(@"{\fonttbl", StringComparison.Ordinal);
			if (table < 0) return;
			foreach (Match m in FontEntry.Matches(rtf.Substring(table, Math.Min(rtf.Length - table, 20000))))
			{
				string name = m.Groups[1].Value.Trim();
				AddFont(name, fallbacks);
			}
		}

		internal static void AddFont(string name, Dictionary<string, string> fallbacks)
		{
			if (name == "") return;
			using (Font f = new Font(name, 10))
			{
				if (f.Name != name && !fallbacks.ContainsKey(f.Name)) fallbacks[f.Name] = name;
			}
		}

		/// <summary>
		/// Writes the names asked for back into the font table.
		/// </summary>
		internal static string WriteFontNames(string rtf, Dictionary<string, string> fallbacks)
		{
			int table = rtf.IndexOf(@"{\fonttbl", StringComparison.Ordinal);
			if (table < 0 || fallbacks.Count == 0) return rtf;
			int end = rtf.IndexOf(";}}", table, StringComparison.Ordinal);
			if (end < 0) return rtf;
			string head = FontEntry.Replace(rtf.Substring(table, end + 3 - table), m =>
			{
				string name = m.Groups[1].Value.Trim();
				string asked;
				return fallbacks.TryGetValue(name, out asked) ? m.Value.Replace(name + ";", asked + ";") : m.Value;
			});
			return rtf.Substring(0, table) + head + rtf.Substring(end + 3);
		}

		/// <summary>
		/// Index of every \par control word (not \pard, not escaped) after the first \pard.
		/// </summary>
		internal static List<int> Pars(string rtf)
		{
			List<int> pars = new List<int>();
			int i = rtf.IndexOf(@"\pard", StringComparison.Ordinal);
			if (i < 0) return pars;
			for (i += 5; i < rtf.Length; i++)
			{
				if (rtf[i] != '\\') continue;
				if (i + 1 < rtf.Length && !char.IsLetter(rtf[i + 1]))
				{
					i++;
					continue;
				}
				if (string.CompareOrdinal(rtf, i, @"\par", 0, 4) == 0 && (i + 4 >= rtf.Length || !char.IsLetter(rtf[i + 4])))
				{
					pars.Add(i);
				}
			}
			return pars;
		}

		/// <summary>
		/// Takes the indents and tab stops (\li \ri \fi \tx, reset by \pard) of each paragraph
		/// out of RTF into list, a paragraph ending where the RichTextBox reader breaks the line;
		/// the RTF without them (the reader breaks lines wrongly on indents).
		/// </summary>
		internal static string TakeIndents(string rtf, List<ParagraphIndents> list)
		{
			ParagraphIndents now = new ParagraphIndents();
			rtf = Regex.Replace(rtf, @"\\([a-z]+)(-?\d+)? ?|\\.", m =>
			{
				int value = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
				switch (m.Groups[1].Value)
				{
					case "pard": now = new ParagraphIndents(); break;
					case "li": now.Left = value; return "";
					case "ri": now.Right = value; return "";
					case "fi": now.FirstLine = value; return "";
					case "tx":
						int[] tabs = now.Tabs;
						Array.Resize(ref tabs, tabs.Length + 1);
						tabs[tabs.Length - 1] = value;
						now.Tabs = tabs;
						return "";
					case "par": case "line": case "page": case "sect":
						list.Add(now);
						now = now.Copy();
						break;
				}
				return m.Value;
			});
			list.Add(now);
			return rtf;
		}

		/// <summary>
		/// Sets the words of each paragraph (alignment "", \qc or \qr, then indents and tab
		/// stops), given that the writer ended every paragraph with \par (the last one too,
		/// unless it is empty).
		/// </summary>
		internal static string WriteAlignments(string rtf, IList<string> alignments)
		{
			List<int> pars = Pars(rtf);
			if (pars.Count != alignments.Count && pars.Count != alignments.Count - 1) return rtf;
			StringBuilder sb = new StringBuilder(rtf);
			for (int p = alignments.Count - 1; p >= 0; p--)
			{
				bool previous = p > 0 && alignments[p - 1] != "";
				if (alignments[p] == "" && !previous) continue;
				int at = p == 0 ? rtf.IndexOf(@"\pard", StringComparison.Ordinal) + 5 : pars[p - 1] + 4;
				sb.Insert(at, (p == 0 ? "" : @"\pard") + alignments[p] + " ");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Escapes the braces of the text that the writer left bare (it writes "}}" as "\}}").
		/// The writer puts no groups in the text after its generator group, so any bare brace
		/// there, but the closing one, is text.
		/// </summary>
		internal static string EscapeBraces(string rtf)
		{
			int from = rtf.IndexOf(Generator, StringComparison.Ordinal);
			int close = rtf.LastIndexOf('}');
			if (from < 0) return rtf;
			StringBuilder sb = new StringBuilder(rtf.Substring(0, from + Generator.Length));
			for (int i = from + Generator.Length; i < rtf.Length; i++)
			{
				char c = rtf[i];
				if (c == '\\' && i + 1 < rtf.Length && (rtf[i + 1] == '\\' || rtf[i + 1] == '{' || rtf[i + 1] == '}'))
				{
					sb.Append(c).Append(rtf[++i]);
					continue;
				}
				if ((c == '{' || c == '}') && i != close) sb.Append('\\');
				sb.Append(c);
			}
			return sb.ToString();
		}

		/// <summary>
		/// The writer's RTF with the characters of text (the box's text that it wrote) written
		/// anew, each once, as Escape writes it. The writer gives a character beyond ASCII as \'
		/// and its code in hexadecimal (four digits beyond Latin-1), and escapes backslashes and
		/// braces in only a part of a run that holds one, as many characters long as the run's
		/// text: a backslash may come doubled where it is none of the text (\\'FC for ü) and single
		/// where it is; the text tells which. Where the two cannot be matched, only the braces
		/// are escaped.
		/// </summary>
		internal static string WriteText(string rtf, string text)
		{
			int from = rtf.IndexOf(Generator, StringComparison.Ordinal);
			int close = rtf.LastIndexOf('}');
			if (from < 0) return rtf;
			StringBuilder sb = new StringBuilder(rtf, 0, from + Generator.Length, rtf.Length + 64);
			int at = 0;
			for (int i = from + Generator.Length; i < rtf.Length; i++)
			{
				char c = rtf[i], t = at < text.Length ? text[at] : '\0';
				Match m = c == '\\' ? TextControl.ControlWord.Match(rtf, i) : Match.Empty;
				if (m.Success && (t != '\\' || string.CompareOrdinal(text, at + 1, m.Value, 1, m.Length - 1) != 0))
				{
					sb.Append(m.Value);
					i += m.Length - 1;
					if (m.Groups[1].Value == "par") at++;
					continue;
				}
				if (c == '\r' || c == '\n' || (i == close && at >= text.Length))
				{
					sb.Append(c);
					continue;
				}
				int length = at < text.Length ? Written(rtf, i, t) : 0;
				if (length == 0) return EscapeBraces(rtf);
				sb.Append(Escape(t));
				i += length - 1;
				at++;
			}
			return sb.ToString();
		}

		/// <summary>
		/// How many characters of the writer's RTF at i stand for the character c, or 0.
		/// </summary>
		static int Written(string rtf, int i, char c)
		{
			if (c > 127)
			{
				int j = string.CompareOrdinal(rtf, i, @"\\'", 0, 3) == 0 ? i + 3 : string.CompareOrdinal(rtf, i, @"\'", 0, 2) == 0 ? i + 2 : -1;
				string hex = ((int)c).ToString("X");
				return j >= 0 && string.Compare(rtf, j, hex, 0, hex.Length, StringComparison.OrdinalIgnoreCase) == 0 ? j + hex.Length - i : 0;
			}
			if (rtf[i] == '\\' && i + 1 < rtf.Length && rtf[i + 1] == c && (c == '\\' || c == '{' || c == '}')) return 2;
			return rtf[i] == c ? 1 : 0;
		}

		/// <summary>
		/// A character of text as RTF: one of Latin-1 as \'xx, one beyond it as \uN? (the reader
		/// starts a new run at \uN?, and Mono draws a line of several runs and tabs askew).
		/// </summary>
		internal static string Escape(char c)
		{
			if (c == '\\' || c == '{' || c == '}') return "\\" + c;
			if (c >= 160 && c <= 255) return @"\'" + ((int)c).ToString("x2");
			return c > 127 ? @"\u" + (short)c + "?" : c.ToString();
		}

		/// <summary>
		/// Drops the \par that ends the last paragraph, so that reading the RTF back does not add
		/// an empty paragraph.
		/// </summary>
		internal static string DropLastPar(string rtf)
		{
			List<int> pars = Pars(rtf);
			if (pars.Count == 0) return rtf;
			int last = pars[pars.Count - 1];
			int close = rtf.LastIndexOf('}');
			if (close < last || rtf.Substring(last + 4, close - last - 4).Trim() != "") return rtf;
			return rtf.Remove(last, 4);
		}
	}
}
