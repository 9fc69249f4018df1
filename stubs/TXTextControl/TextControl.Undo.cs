// Part of the TX Text Control stand-in for TextControl (own code, written from what NordeLio's
// files call): undo and redo.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace TXTextControl
{
	/// <summary>
	/// Undo and redo of the whole document (Mono's RichTextBox undoes no paste, loses text when
	/// it undoes a cut, and its redo damages the text). The control keeps the document's RTF as
	/// it stood after each step of editing: a step is all that changes the document (raising
	/// Changed) while one message is handled, and ends when the control is back in its message
	/// loop (at once while it has no window). Undo loads the RTF from before the last step, redo
	/// the one from after the last step undone; the caret goes where the text changed.
	/// </summary>
	public partial class TextControl
	{
		readonly Stack<string> undoSteps = new Stack<string>();
		readonly Stack<string> redoSteps = new Stack<string>();
		string shown;
		bool stepping;

		/// <summary>
		/// Called on each change that raises Changed: the first of a step keeps the document as
		/// it stood before it.
		/// </summary>
		void Step()
		{
			if (stepping) return;
			stepping = true;
			undoSteps.Push(shown);
			redoSteps.Clear();
			if (IsHandleCreated) BeginInvoke((Action)EndStep);
			else EndStep();
		}

		void EndStep()
		{
			if (!stepping) return;
			stepping = false;
			WithoutStatus(() => shown = GetRtf(pageSize, margins));
		}

		/// <summary>
		/// Forgets the steps, when a document is made, loaded or emptied.
		/// </summary>
		void ClearSteps()
		{
			undoSteps.Clear();
			redoSteps.Clear();
			stepping = false;
			WithoutStatus(() => shown = GetRtf(pageSize, margins));
		}

		public void Undo() { StepBack(undoSteps, redoSteps); }
		public void Redo() { StepBack(redoSteps, undoSteps); }

		/// <summary>
		/// Loads the document of the last step of from, keeping the one shown in to.
		/// </summary>
		void StepBack(Stack<string> from, Stack<string> to)
		{
			EndStep();
			if (from.Count == 0) return;
			to.Push(shown);
			shown = from.Pop();
			string before = body.Text;
			Size size = pageSize;
			PageMargins pageMargins = margins;
			LoadRtf(shown, ref size, ref pageMargins);
			string now = body.Text;
			int at = 0;
			while (at < before.Length && at < now.Length && before[at] == now[at]) at++;
			body.Select(at, 0);
			body.ScrollToCaret();
			Changed?.Invoke(this, EventArgs.Empty);
		}
	}
}
