/*
 * Creates the wizard form and runs the message loop only if construction left it undisposed.
 */
using System;
using System.Windows.Forms;

namespace ZenbeVel.SPGen
{
	internal class StartupLauncher
	{
		[STAThread]
		private static void Main()
		{
			MainForm mainForm = new MainForm();
			
			if(!mainForm.IsDisposed)
			{
				System.Windows.Forms.Application.Run(mainForm);
			}
		}
  }
}
