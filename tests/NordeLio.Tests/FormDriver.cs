using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NordeLio;
using TXTextControl;

namespace NordeLio.Tests
{
	/// <summary>
	/// The real Form1 (not shown, so that its Shown handler does not read the test host's
	/// command line), with its private handlers and fields reached as the menus reach them.
	/// </summary>
	sealed class FormDriver : IDisposable
	{
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		public readonly Form1 Form = new Form1();
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "nordelio-tests-" + Guid.NewGuid().ToString("N"));

		public FormDriver()
		{
			Directory.CreateDirectory(Dir);
		}

		public object Call(string method, params object[] args)
		{
			return typeof(Form1).GetMethod(method, Any).Invoke(Form, args);
		}

		/// <summary>
		/// Runs a Click or DropDownOpening handler.
		/// </summary>
		public void Menu(string handler)
		{
			Call(handler, Form, EventArgs.Empty);
		}

		public T Get<T>(string field)
		{
			return (T)typeof(Form1).GetField(field, Any).GetValue(Form);
		}

		public void Set(string field, object value)
		{
			typeof(Form1).GetField(field, Any).SetValue(Form, value);
		}

		public TextControl Text
		{
			get { return Get<TextControl>("textControl1"); }
		}

		/// <summary>
		/// All the text of the main text part.
		/// </summary>
		public string BodyText
		{
			get
			{
				TextControl tx = Text;
				int start = tx.Selection.Start, length = tx.Selection.Length;
				tx.Selection.Start = 0;
				tx.Selection.Length = int.MaxValue;
				string all = tx.Selection.Text;
				tx.Selection.Start = start;
				tx.Selection.Length = length;
				return all;
			}
		}

		public string File(string name, string content)
		{
			string path = Path.Combine(Dir, name);
			System.IO.File.WriteAllText(path, content);
			return path;
		}

		public const string Data = @"<?xml version=""1.0""?>
<Report>
  <Customer><Name>ACME Ltd.</Name></Customer>
  <Total Format=""0.00"">1234.5</Total>
  <Show>1</Show>
  <Hide>0</Hide>
  <LTF><T><Name>TITLE</Name><Data>Survey Report</Data></T></LTF>
</Report>";

		public const string Template = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\paperw11906\paperh16838\pard \{TITLE\} \{OTHER\}\par
Customer: <<Customer.Name>>\par
Total: <<Total,0.00>> Date: <<DATE,yyyy-MM-dd>>\par
\{\{<<Show>> kept text\}\}\par
\{\{<<Hide>> removed text\}\}\par
}";

		/// <summary>
		/// Loads data and template as the start with a command line does, and runs the report
		/// into result.rtf.
		/// </summary>
		public string RunReport()
		{
			string data = File("data.rig", Data);
			string template = File("template.tig", Template);
			string result = Path.Combine(Dir, "result.rtf");
			Set("datafile", data);
			Set("template", template);
			Set("resfile", result);
			Call("LoadTags", data);
			Call("FileOpen", template);
			Call("RunReport");
			return result;
		}

		/// <summary>
		/// Runs action while a modal dialog of the given type is open, then closes the dialog;
		/// show opens it.
		/// </summary>
		public void WithDialog(string typeName, Action<Form> action, Action show)
		{
			Timer timer = new Timer { Interval = 100 };
			Exception failure = null;
			timer.Tick += (s, e) =>
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f.GetType().Name != typeName || !f.Visible) continue;
					timer.Stop();
					try { action(f); }
					catch (Exception ex) { failure = ex; }
					f.Close();
					return;
				}
			};
			timer.Start();
			show();
			timer.Stop();
			timer.Dispose();
			if (failure != null) throw failure;
		}

		public void Dispose()
		{
			Set("needsave", false);
			Form.Dispose();
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}
}
