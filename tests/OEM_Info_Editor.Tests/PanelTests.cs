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

	private readonly byte[] info;

	private readonly byte[] logo;

	private Form form;

	public PanelTests()
	{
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
		Application.DoEvents();
		return panel;
	}

	// Clicks the button and answers each modal dialog it opens: an Open dialog chooses the file,
	// a message box is closed. Returns the text of the last message box, or null.
	private string Click(Button button, string file)
	{
		string said = null;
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
				FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
				if (text != null)
				{
					said = (string)text.GetValue(dialog);
					dialog.Close();
					return;
				}
				foreach (Control control in dialog.Controls)
				{
					if (control.GetType() == typeof(ComboBox) && ((ComboBox)control).DropDownStyle == ComboBoxStyle.DropDown)
					{
						control.Text = file;
					}
				}
				((Button)dialog.AcceptButton).PerformClick();
				return;
			}
		};
		timer.Start();
		button.PerformClick();
		timer.Dispose();
		return said;
	}

	private static Bitmap ReadBitmap(string path)
	{
		return new Bitmap(new MemoryStream(File.ReadAllBytes(path)));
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
		panel.tbManufacturer.Text = " Contoso ";
		panel.tbModel.Text = "CX-100 ";
		panel.tbSupport.Text = "\n\n Call 555-0100\nsupport.example \nMon-Fri\n\n";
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
}
