// Part of the TX Text Control stand-in (own code): the dialog behind TextControl.TabDialog.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// The tab stops (in 1/100 inch) of the selected paragraphs.
	/// </summary>
	internal class TabForm : Form
	{
		readonly List<ParagraphIndents> paragraphs;
		readonly TextBox stops = new TextBox { Name = "stops" };

		internal TabForm(List<ParagraphIndents> paragraphs)
		{
			this.paragraphs = paragraphs;
			Text = "Tabs";
			List<string> now = new List<string>();
			foreach (int t in paragraphs[0].Tabs) now.Add(Math.Round(t / 14.4).ToString());
			stops.Text = string.Join("; ", now);
			DialogLayout.Build(this, new string[] { "Tab stops (1/100 in, separated by ;)" }, new Control[] { stops }, Apply);
		}

		void Apply()
		{
			List<int> tabs = new List<int>();
			foreach (string s in stops.Text.Split(new char[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int t;
				if (int.TryParse(s, out t) && t > 0) tabs.Add(t * 144 / 10);
			}
			tabs.Sort();
			foreach (ParagraphIndents p in paragraphs) p.Tabs = tabs.ToArray();
		}
	}
}
