/*
 * Builds two small dialogs entirely in code. One shows an exception's message followed by its full
 * text in a read-only, scrolling box, with an OK button. The other lists procedure names, taken
 * from stored procedure objects or from any other item's text, under a note asking for shorter
 * names.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace ZenbeVel.SPGen
{
	/// <summary>
	/// Shows an error's message and details.
	/// </summary>
	internal class frmException : Form
	{
		public frmException(Exception ex)
		{
			TextBox details = new TextBox();
			details.Multiline = true;
			details.ReadOnly = true;
			details.ScrollBars = ScrollBars.Vertical;
			details.Dock = DockStyle.Fill;
			// ex's own ToString repeats the message and adds the exception type and stack trace
			// after the blank line.
			details.Text = ex.Message + "\r\n\r\n" + ex;
			Button ok = new Button();
			ok.Text = "OK";
			ok.Dock = DockStyle.Bottom;
			// Clicking a button with a DialogResult closes a modal form with that result, and
			// AcceptButton makes Enter do the same.
			ok.DialogResult = DialogResult.OK;
			// Docking runs from the last added control back to the first, so the button takes the
			// bottom strip and the text box fills the rest.
			this.Controls.Add(details);
			this.Controls.Add(ok);
			this.AcceptButton = ok;
			this.ClientSize = new Size(420, 200);
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "SPGen - Error";
		}
	}

	/// <summary>
	/// Lists the stored procedures whose names are longer than Oracle's 30 characters.
	/// </summary>
	internal class frmCheckOracle : Form
	{
		public frmCheckOracle(ArrayList procedures)
		{
			ListBox names = new ListBox();
			names.Dock = DockStyle.Fill;
			foreach (object procedure in procedures)
			{
				StoredProcedure sp = procedure as StoredProcedure;
				// Items other than StoredProcedure are shown through ToString, so plain strings
				// also work; a null item would throw.
				names.Items.Add(sp != null ? sp.ProcName : procedure.ToString());
			}
			Label note = new Label();
			note.Dock = DockStyle.Top;
			note.Text = "These names are longer than 30 characters; rename them in this step:";
			// The note, added last, is docked first and takes the top strip; the list fills what
			// remains.
			this.Controls.Add(names);
			this.Controls.Add(note);
			this.ClientSize = new Size(360, 200);
			this.Text = "SPGen - Oracle names";
		}
	}
}
