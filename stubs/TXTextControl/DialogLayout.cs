// Part of the TX Text Control stand-in (own code): the layout shared by its small dialogs.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TXTextControl
{
	/// <summary>
	/// Lays out labelled fields above OK and Cancel; OK runs apply and closes.
	/// </summary>
	internal static class DialogLayout
	{
		internal static void Build(Form form, string[] labels, Control[] fields, Action apply)
		{
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
			form.StartPosition = FormStartPosition.CenterParent;
			int y = 12;
			for (int i = 0; i < fields.Length; i++)
			{
				form.Controls.Add(new Label { Text = labels[i], Location = new Point(12, y + 3), Size = new Size(200, 20) });
				fields[i].Location = new Point(215, y);
				fields[i].Width = 150;
				form.Controls.Add(fields[i]);
				y += 30;
			}
			System.Windows.Forms.Button ok = new System.Windows.Forms.Button { Text = "OK", Location = new Point(209, y + 8), DialogResult = DialogResult.OK };
			System.Windows.Forms.Button cancel = new System.Windows.Forms.Button { Text = "Cancel", Location = new Point(290, y + 8), DialogResult = DialogResult.Cancel };
			ok.Click += (s, e) => apply();
			form.Controls.Add(ok);
			form.Controls.Add(cancel);
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			form.ClientSize = new Size(380, y + 44);
		}
	}
}
