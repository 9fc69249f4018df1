// Part of the TX Text Control stand-in (own code): the indents and tab stops of a paragraph.
using System;
using System.Text;

namespace TXTextControl
{
	/// <summary>
	/// The indents and tab stops of one paragraph, in twips, which Mono's RichTextBox does not
	/// keep: the control keeps them for each paragraph of each text part.
	/// </summary>
	internal class ParagraphIndents
	{
		internal int Left, Right, FirstLine;
		internal int[] Tabs = new int[0];

		internal ParagraphIndents Copy()
		{
			return new ParagraphIndents { Left = Left, Right = Right, FirstLine = FirstLine, Tabs = Tabs };
		}

		/// <summary>
		/// The RTF words: \li, \ri and \fi when not 0, a \tx for each tab stop.
		/// </summary>
		internal string Words()
		{
			StringBuilder sb = new StringBuilder();
			if (Left != 0) sb.Append(@"\li").Append(Left);
			if (Right != 0) sb.Append(@"\ri").Append(Right);
			if (FirstLine != 0) sb.Append(@"\fi").Append(FirstLine);
			foreach (int t in Tabs) sb.Append(@"\tx").Append(t);
			return sb.ToString();
		}
	}
}
