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
		readonly RichTextBox box;
		readonly TextBox stops = new TextBox();

		internal TabForm(RichTextBox box)
		{
			this.box = box;
			Text = "Tabs";
			List<string> now = new List<string>();
			foreach (int t in box.SelectionTabs) now.Add((t * 100 / 96).ToString());
			stops.Text = string.Join("; ", now);
			DialogLayout.Build(this, new string[] { "Tab stops (1/100 in, separated by ;)" }, new Control[] { stops }, Apply);
		}

		void Apply()
		{
			List<int> tabs = new List<int>();
			foreach (string s in stops.Text.Split(new char[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int t;
				if (int.TryParse(s, out t) && t > 0) tabs.Add(t * 96 / 100);
			}
			tabs.Sort();
			box.SelectionTabs = tabs.ToArray();
		}
	}
}
