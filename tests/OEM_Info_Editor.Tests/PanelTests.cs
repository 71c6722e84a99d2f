/*
 * Exercises the ucXP panel through its own controls: fields are typed in, buttons are pressed
 * through Click, and the results are checked both on the panel and in the two files. The
 * constructor keeps and then deletes both files, so every test starts with neither file. Dispose
 * puts them back afterwards. Calling Open a second time disposes the earlier window and builds a
 * new panel, which acts as the next start of the program.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using OEM_Info_Editor;
using Xunit;

// Every test drives one ucXP in a Form, as Program hosts it, on the shared /OEMINFO.INI and
// /OEMLOGO.BMP; each test puts back what those files held before it.
public class PanelTests : IDisposable
{
	private const string Info = "/OEMINFO.INI";

	private const string Logo = "/OEMLOGO.BMP";

	/// <summary>
	/// Holds the INI file's bytes from before the test, or null when the file did not exist.
	/// </summary>
	private readonly byte[] info;

	private readonly byte[] logo;

	/// <summary>
	/// Holds the window around the current panel. Open replaces it and Dispose closes the last one.
	/// </summary>
	private Form form;

	public PanelTests()
	{
		// Both files are read before they are deleted so Dispose can restore them. File.Delete
		// does nothing when a file is missing.
		info = File.Exists(Info) ? File.ReadAllBytes(Info) : null;
		logo = File.Exists(Logo) ? File.ReadAllBytes(Logo) : null;
		File.Delete(Info);
		File.Delete(Logo);
	}

	public void Dispose()
	{
		if (form != null)
		{
			form.Dispose();
		}
		// Whatever the test wrote is deleted first, so a file that did not exist before stays
		// absent.
		File.Delete(Info);
		File.Delete(Logo);
		if (info != null)
		{
			File.WriteAllBytes(Info, info);
		}
		if (logo != null)
		{
			File.WriteAllBytes(Logo, logo);
		}
	}

	private ucXP Open()
	{
		if (form != null)
		{
			form.Dispose();
		}
		ucXP panel = new ucXP();
		form = new Form();
		form.AutoSize = true;
		form.Controls.Add(panel);
		form.Show();
		// DoEvents handles the messages that Show queued before the caller reads the controls.
		Application.DoEvents();
		return panel;
	}

	// Clicks the button and answers each modal dialog it opens: an Open dialog chooses the file,
	// a message box is closed. Returns the text of the last message box, or null.
	private string Click(Button button, string file)
	{
		string said = null;
		// The timer ticks inside the modal loop that PerformClick enters, which lets the dialogs
		// be answered on the same thread. Ticks with no dialog open find only the host form and do
		// nothing.
		Timer timer = new Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			foreach (Form dialog in Application.OpenForms)
			{
				if (dialog == form)
				{
					continue;
				}
				// A message box is recognised by this private field of its form. Its text is kept
				// and the box is closed.
				FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				if (text != null)
				{
					said = (string)text.GetValue(dialog);
					dialog.Close();
					return;
				}
				// Any other dialog is treated as an Open dialog. The file name goes into its
				// editable combo box, and the accept button confirms it.
				foreach (Control control in dialog.Controls)
				{
					if (control.GetType() == typeof(ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
					{
						control.Text = file;
					}
				}
				((Button)dialog.AcceptButton).PerformClick();
				// Only one dialog is answered per tick. A dialog opened by that answer is handled
				// on a later tick, so said ends up holding the last message.
				return;
			}
		};
		timer.Start();
		button.PerformClick();
		// PerformClick returns only after the dialogs it opened have closed, so the timer can go
		// here.
		timer.Dispose();
		return said;
	}

	[Fact]
	public void OpenShowsWhatTheSystemFolderHolds()
	{
		File.WriteAllText(Info, "[General]\r\nManufacturer=Contoso\r\nModel=CX-100\r\n[Support Information]\r\nLine1=Call 555-0100\r\nLine2=support.example\r\nLine3=Mon-Fri\r\n");
		new Bitmap(172, 114).Save(Logo, ImageFormat.Bmp);
		ucXP panel = Open();
		Assert.Equal("Contoso", panel.tbManufacturer.Text);
		Assert.Equal("CX-100", panel.tbModel.Text);
		Assert.Equal(new string[] { "Call 555-0100", "support.example", "Mon-Fri" }, panel.tbSupport.Lines);
		Assert.NotNull(panel.pbLogo.Image);
		// With a logo present, the size hint is hidden and the remove button is enabled.
		Assert.False(panel.lblSize.Visible);
		Assert.True(panel.btnRLogo.Enabled);
		Assert.True(panel.tbModel.Enabled && panel.tbSupport.Enabled && panel.gbLOGO.Enabled && panel.btnClean.Enabled);
	}

	[Fact]
	public void OpenWithNoFilesKeepsTheFieldsDisabled()
	{
		ucXP panel = Open();
		Assert.Equal("", panel.tbManufacturer.Text);
		Assert.False(panel.tbModel.Enabled || panel.tbSupport.Enabled || panel.gbLOGO.Enabled || panel.btnClean.Enabled);
		Assert.True(panel.lblSize.Visible);
		Assert.False(panel.btnRLogo.Enabled);
	}

	[Fact]
	public void SaveWritesEachFieldTrimmed()
	{
		ucXP panel = Open();
		// Spaces and blank lines are added around the values. For example, " Contoso " must be
		// saved as Manufacturer=Contoso, and the support text must give only Line1 to Line3.
		panel.tbManufacturer.Text = " Contoso ";
		panel.tbModel.Text = "CX-100 ";
		panel.tbSupport.Text = "\n\n Call 555-0100\nsupport.example \nMon-Fri\n\n";
		// A folder in the file's place cannot be written: the failure is told, not thrown.
		Directory.CreateDirectory(Info);
		try
		{
			Assert.StartsWith("The system returned the following information:", Click(panel.btnSaveOEM, null));
		}
		finally
		{
			Directory.Delete(Info);
		}
		// Once the folder is gone, the same click succeeds and writes the file.
		Assert.Equal("The settings have been saved.", Click(panel.btnSaveOEM, null));
		Assert.Equal(new string[] { "[General]", "Manufacturer=Contoso", "Model=CX-100", "[Support Information]", "Line1=Call 555-0100", "Line2=support.example", "Line3=Mon-Fri" }, File.ReadAllLines(Info));
	}

	[Fact]
	public void SavedFieldsComeBackAtTheNextStart()
	{
		ucXP panel = Open();
		panel.tbManufacturer.Text = "Contoso";
		panel.tbModel.Text = "CX-100";
		panel.tbSupport.Text = "Call 555-0100\nsupport.example\nMon-Fri";
		Click(panel.btnSaveOEM, null);
		panel = Open();
		Assert.Equal("Contoso", panel.tbManufacturer.Text);
		Assert.Equal("CX-100", panel.tbModel.Text);
		Assert.Equal(new string[] { "Call 555-0100", "support.example", "Mon-Fri" }, panel.tbSupport.Lines);
	}

	[Fact]
	public void LoadLogoScalesThePictureTo172By114()
	{
		// The Open dialog starts in an empty folder: Mono's dialog deadlocks when it is closed
		// while it still makes thumbnails of the pictures it shows.
		string folder = Path.Combine(Path.GetTempPath(), "oem-logo-test");
		string picture = Path.Combine(folder, "logo.png");
		Directory.CreateDirectory(Path.Combine(folder, "empty"));
		ucXP panel = Open();
		// The dialog starts in the empty subfolder, and the file is chosen by the full path typed
		// into its name box.
		panel.ofdLogo.InitialDirectory = Path.Combine(folder, "empty");
		// A manufacturer is needed first, because the logo group stays disabled while that field
		// is blank.
		panel.tbManufacturer.Text = "Contoso";
		// A file that is not a picture must fail with a reported message and leave no logo
		// written.
		File.WriteAllText(picture, "no picture");
		Assert.StartsWith("The system returned the following information:", Click(panel.btnLogo, picture));
		Assert.False(File.Exists(Logo));
		// A 300 by 200 PNG must come back as a 172 by 114 BMP, so both the size and the format are
		// converted.
		new Bitmap(300, 200).Save(picture, ImageFormat.Png);
		// Null means that success showed no message box.
		Assert.Null(Click(panel.btnLogo, picture));
		Directory.Delete(folder, true);
		// The bytes are copied into memory so the Bitmap keeps no lock on the file, and Dispose
		// can then delete it.
		Bitmap saved = new Bitmap(new MemoryStream(File.ReadAllBytes(Logo)));
		Assert.Equal(ImageFormat.Bmp, saved.RawFormat);
		Assert.Equal(new Size(172, 114), saved.Size);
		Assert.Equal(new Size(172, 114), panel.pbLogo.Image.Size);
		Assert.False(panel.lblSize.Visible);
		Assert.True(panel.btnRLogo.Enabled);
	}

	[Fact]
	public void RemoveLogoDeletesTheFile()
	{
		File.WriteAllText(Info, "[General]\r\nManufacturer=Contoso\r\n");
		new Bitmap(172, 114).Save(Logo, ImageFormat.Bmp);
		ucXP panel = Open();
		Click(panel.btnRLogo, null);
		Assert.False(File.Exists(Logo));
		Assert.Null(panel.pbLogo.Image);
		Assert.True(panel.lblSize.Visible);
		Assert.False(panel.btnRLogo.Enabled);
	}

	[Fact]
	public void CleanEmptiesTheFieldsAndSavesThem()
	{
		ucXP panel = Open();
		panel.tbManufacturer.Text = "Contoso";
		panel.tbModel.Text = "CX-100";
		panel.tbSupport.Text = "Call 555-0100";
		Assert.Equal("The settings have been saved.", Click(panel.btnClean, null));
		Assert.Equal("", panel.tbManufacturer.Text + panel.tbModel.Text + panel.tbSupport.Text);
		Assert.False(panel.btnClean.Enabled);
		// An empty support box still writes a Line1 entry.
		Assert.Equal(new string[] { "[General]", "Manufacturer=", "Model=", "[Support Information]", "Line1=" }, File.ReadAllLines(Info));
	}

	[Fact]
	public void FieldsFollowTheManufacturerAndCleanFollowsAnyText()
	{
		ucXP panel = Open();
		panel.tbManufacturer.Text = "Contoso";
		Assert.True(panel.tbModel.Enabled && panel.tbSupport.Enabled && panel.gbLOGO.Enabled && panel.btnClean.Enabled);
		panel.tbModel.Text = "CX-100";
		// A manufacturer made only of a space counts as blank. The dependent fields are disabled,
		// yet Clean stays on because Model still has text.
		panel.tbManufacturer.Text = " ";
		Assert.False(panel.tbModel.Enabled || panel.tbSupport.Enabled || panel.gbLOGO.Enabled);
		Assert.True(panel.btnClean.Enabled);
		// Clean follows the trimmed text of all three boxes: it turns off only when they are all
		// blank.
		panel.tbModel.Text = "";
		Assert.False(panel.btnClean.Enabled);
		panel.tbSupport.Text = "Call 555-0100";
		Assert.True(panel.btnClean.Enabled);
		panel.tbSupport.Text = " ";
		Assert.False(panel.btnClean.Enabled);
	}

	[Fact]
	public void DownloadLinkStartsThePageAddress()
	{
		// Mono looks for the address as a program below the working directory first, so a script
		// placed there stands in for the browser and leaves a marker when it runs.
		string folder = Path.Combine(Path.GetTempPath(), "oem-link-test");
		string page = Path.Combine(folder, "http:/www.vendor-tools.example/download.html");
		string marker = Path.Combine(folder, "started");
		Directory.CreateDirectory(Path.GetDirectoryName(page));
		File.WriteAllText(page, "#!/bin/sh\ntouch '" + marker + "'\n");
		// The script must be executable so it can run in place of a browser.
		System.Diagnostics.Process.Start("chmod", "+x '" + page + "'").WaitForExit();
		string directory = Directory.GetCurrentDirectory();
		// The working directory is changed only around the click and restored before the wait.
		Directory.SetCurrentDirectory(folder);
		ucXP panel = Open();
		// OnLinkClicked is protected, so reflection calls it to raise the click on the first link.
		typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel.lbllXP, new object[] { new LinkLabelLinkClickedEventArgs(panel.lbllXP.Links[0]) });
		Directory.SetCurrentDirectory(directory);
		// Waits at most about five seconds, 50 tries of 100 ms each, because the started process
		// runs on its own.
		for (int i = 0; i < 50 && !File.Exists(marker); i++)
		{
			System.Threading.Thread.Sleep(100);
		}
		// The result is read before the folder is deleted, so the cleanup happens even when the
		// assertion fails.
		bool started = File.Exists(marker);
		Directory.Delete(folder, true);
		Assert.True(started);
	}
}
