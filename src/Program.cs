/*
 * Hosts one ucXP panel in an auto-sizing window and runs it as the application.
 */
using System;
using System.Windows.Forms;

namespace OEM_Info_Editor
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Form form = new Form();
			form.Text = "OEM Info Editor";
			form.AutoSize = true;
			form.Controls.Add(new ucXP());
			Application.Run(form);
		}
	}
}
