/*
 * Edits the OEM information INI file and OEM logo bitmap kept in the Windows system folder. On
 * load, the control reads both files into its text boxes and picture box. Save rewrites the INI
 * from the text boxes. Load logo resizes a chosen image and writes it as the logo BMP, and Remove
 * deletes it. Clean empties the fields and reuses the save handler. The TextChanged handlers keep
 * Clean, and the controls that depend on a manufacturer, enabled only when they have something to
 * act on. Errors from file work are shown in a message box and not rethrown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace OEM_Info_Editor
{
	public class ucXP : UserControl
	{
		/// <summary>
		/// Resized logo created by btnLogo_Click; it also becomes pbLogo.Image, so it is disposed
		/// through pbLogo.Image when a later logo replaces it.
		/// </summary>
		private Bitmap img;

		private IContainer components;

		internal GroupBox GroupBox2;

		internal LinkLabel lbllXP;

		internal GroupBox gbInfo;

		internal Button btnClean;

		internal TextBox tbSupport;

		internal Label Label9;

		internal Button btnSaveOEM;

		internal TextBox tbModel;

		internal TextBox tbManufacturer;

		internal Label Label8;

		internal Label Label7;

		internal GroupBox gbLOGO;

		internal Label lblSize;

		internal Button btnRLogo;

		internal Button btnLogo;

		internal PictureBox pbLogo;

		internal OpenFileDialog ofdLogo;

		public ucXP()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Attached to the Load event in InitializeComponent, so it runs once before the control is
		/// first shown.
		/// </summary>
		private void ucXP_Load(object sender, EventArgs e)
		{
			try
			{
				// If the logo file exists, the picture box loads it by path; otherwise the size
				// hint label stays visible and Remove is disabled.
				string path = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\OEMLOGO.BMP";
				if (File.Exists(path))
				{
					pbLogo.ImageLocation = path;
					lblSize.Visible = false;
					btnRLogo.Enabled = true;
				}
				else
				{
					lblSize.Visible = true;
					btnRLogo.Enabled = false;
				}
				path = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\OEMINFO.INI";
				if (File.Exists(path))
				{
					StreamReader streamReader = File.OpenText(path);
					string text = streamReader.ReadToEnd().Trim();
					streamReader.Close();
					// Splitting on '\n' leaves the '\r' of a Windows line end at the end of each
					// piece, which is why every test below trims the line first.
					string[] lines = text.Split(new char[] { '\n' });
					// The 1-based counter i is also advanced inside the Line1 branch, so lines
					// consumed there are not scanned again by this loop.
					for (int i = 1; i <= lines.Length; i++)
					{
						// The length test is strictly greater than the 13-character prefix, so a
						// bare "Manufacturer=" line is ignored and the box stays empty.
						if (lines[i - 1].Trim().Length > 13 && lines[i - 1].Trim().Substring(0, 13) == "Manufacturer=")
						{
							tbManufacturer.Text = lines[i - 1].Trim().Substring(13, lines[i - 1].Trim().Length - 13);
						}
						if (lines[i - 1].Trim().Length > 6 && lines[i - 1].Trim().Substring(0, 6) == "Model=")
						{
							tbModel.Text = lines[i - 1].Trim().Substring(6, lines[i - 1].Trim().Length - 6);
						}
						// Unlike the tests above, this one uses >=, so an empty "Line1=" still
						// starts the support block.
						if (lines[i - 1].Trim().Length >= 6 && lines[i - 1].Trim().Substring(0, 6) == "Line1=")
						{
							tbSupport.Text = lines[i - 1].Trim().Substring(6, lines[i - 1].Trim().Length - 6);
							i++;
							int lastLine = (lines.Length - i) + 2;
							// Only prefixes with one, two or three digits are matched below, so
							// numbering stops at 999.
							if (lastLine > 999)
							{
								lastLine = 999;
							}
							for (int j = 2; j <= lastLine; j++)
							{
								if (i <= lines.Length)
								{
									// For j 2–9 the prefix is six characters ("Line2="). A line of
									// six or more characters that does not match still uses up
									// that j, so later lines are compared with the next number.
									if (lines[i - 1].Trim().Length >= 6 && j >= 2 && j <= 9)
									{
										if (lines[i - 1].Trim().Substring(0, 6) == string.Concat("Line", j.ToString(), "="))
										{
											tbSupport.Text = string.Concat(tbSupport.Text, Environment.NewLine, lines[i - 1].Trim().Substring(6, lines[i - 1].Trim().Length - 6));
										}
									}
									else if (lines[i - 1].Trim().Length < 6 || j < 10 || j > 99)
									{
										if (lines[i - 1].Trim().Length < 6 || j < 100 || j > 999)
										{
											// A line shorter than six characters (such as a blank
											// one) cannot hold any prefix, so j is held back and
											// the next line is tested against the same number.
											j--;
										}
										else if (lines[i - 1].Trim().Length >= 8 && lines[i - 1].Trim().Substring(0, 8) == string.Concat("Line", j.ToString(), "="))
										{
											tbSupport.Text = string.Concat(tbSupport.Text, Environment.NewLine, lines[i - 1].Trim().Substring(8, lines[i - 1].Trim().Length - 8));
										}
									}
									else if (j > 9)
									{
										if (lines[i - 1].Trim().Length >= 7 && lines[i - 1].Trim().Substring(0, 7) == string.Concat("Line", j.ToString(), "="))
										{
											tbSupport.Text = string.Concat(tbSupport.Text, Environment.NewLine, lines[i - 1].Trim().Substring(7, lines[i - 1].Trim().Length - 7));
										}
									}
									i++;
								}
								else
								{
									break;
								}
							}
						}
					}
				}
				// Loading fires tbManufacturer_TextChanged only when text actually changed, so
				// this repeats its disabling for a file with no manufacturer or no file at all.
				if (tbManufacturer.Text.Trim().Length == 0)
				{
					gbLOGO.Enabled = false;
					tbModel.Enabled = false;
					tbSupport.Enabled = false;
					if (tbModel.Text.Trim().Length == 0 && tbSupport.Text.Trim().Length == 0)
					{
						btnClean.Enabled = false;
					}
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(string.Concat("The system returned the following information:\r\nSource : ", exception.Source, "\r\nDescription: ", exception.Message), "OEM Info Editor", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Every Line entry is rewritten from the text box, so line numbers are always renumbered
		/// 1..N. Example: "Call us\r\nWeb" saves as Line1=Call us and Line2=Web, with the trim
		/// removing each '\r'.
		/// </summary>
		private void btnSaveOEM_Click(object sender, EventArgs e)
		{
			string path = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\OEMINFO.INI";
			tbSupport.Text = tbSupport.Text.Trim();
			string text = tbSupport.Text;
			try
			{
				// File.CreateText replaces any existing INI, so entries not written here are
				// dropped.
				using (StreamWriter streamWriter = File.CreateText(path))
				{
					streamWriter.WriteLine("[General]");
					streamWriter.WriteLine(string.Concat("Manufacturer=", tbManufacturer.Text.Trim()));
					streamWriter.WriteLine(string.Concat("Model=", tbModel.Text.Trim()));
					streamWriter.WriteLine("[Support Information]");
					string[] lines = text.Split(new char[] { '\n' });
					for (int i = 1; i <= lines.Length; i++)
					{
						streamWriter.Write(string.Concat("Line", i.ToString(), "=", lines[i - 1].Trim(), Environment.NewLine));
					}
					streamWriter.Flush();
					streamWriter.Close();
				}
				MessageBox.Show("The settings have been saved.", "OEM Info Editor", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			catch (Exception exception)
			{
				MessageBox.Show(string.Concat("The system returned the following information:\r\nSource : ", exception.Source, "\r\nDescription: ", exception.Message), "OEM Info Editor", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		private void btnLogo_Click(object sender, EventArgs e)
		{
			if (ofdLogo.ShowDialog() == DialogResult.OK)
			{
				try
				{
					// Picking the system logo file itself is ignored, since it would be read and
					// overwritten in the same step.
					if (ofdLogo.FileName.ToUpper() != Environment.GetFolderPath(Environment.SpecialFolder.System).ToUpper() + "\\OEMLOGO.BMP")
					{
						// The whole file is read into memory and closed before decoding, so the
						// bitmap is built from a MemoryStream instead of holding the source file
						// open.
						FileStream fileStream = new FileStream(ofdLogo.FileName, FileMode.Open, FileAccess.Read);
						byte[] fileBytes = new byte[fileStream.Length + 1];
						fileStream.Read(fileBytes, 0, (int)fileStream.Length);
						fileStream.Close();
						Bitmap bitmap = (Bitmap)Bitmap.FromStream(new MemoryStream(fileBytes));
						// The image is stretched to 172×114 whatever its aspect ratio, matching
						// the picture box size and the hint text.
						img = new Bitmap(bitmap, new Size(172, 114));
						bitmap.Dispose();
						if (pbLogo.Image != null)
						{
							pbLogo.Image.Dispose();
						}
						pbLogo.Image = img;
						MemoryStream memoryStream = new MemoryStream();
						img.Save(memoryStream, ImageFormat.Bmp);
						memoryStream.Position = 0;
						byte[] bmpBytes = new byte[memoryStream.Length + 1];
						memoryStream.Read(bmpBytes, 0, (int)memoryStream.Length);
						FileStream logoStream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\OEMLOGO.BMP", FileMode.Create, FileAccess.Write);
						// This writes Length − 1 bytes, dropping the extra byte allocated in
						// bmpBytes, so exactly the saved BMP bytes reach the file.
						logoStream.Write(bmpBytes, 0, bmpBytes.Length - 1);
						logoStream.Close();
						lblSize.Visible = false;
						btnRLogo.Enabled = true;
					}
				}
				catch (Exception exception)
				{
					MessageBox.Show(string.Concat("The system returned the following information:\r\nSource : ", exception.Source, "\r\nDescription: ", exception.Message), "OEM Info Editor", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}

		/// <summary>
		/// The picture box is cleared and the hint restored before deletion, so the box shows no
		/// logo even if File.Delete then fails.
		/// </summary>
		private void btnRLogo_Click(object sender, EventArgs e)
		{
			pbLogo.ImageLocation = "";
			pbLogo.Image = null;
			lblSize.Visible = true;
			btnRLogo.Enabled = false;
			try
			{
				if (pbLogo.ImageLocation.Trim().Length == 0 && File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\OEMLOGO.BMP"))
				{
					File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\OEMLOGO.BMP");
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(string.Concat("The system returned the following information:\r\nSource : ", exception.Source, "\r\nDescription: ", exception.Message), "OEM Info Editor", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}

		/// <summary>
		/// Clearing the boxes fires the TextChanged handlers. The save that follows writes an INI
		/// with empty Manufacturer, Model and Line1 values; the logo file is left in place.
		/// </summary>
		private void btnClean_Click(object sender, EventArgs e)
		{
			tbModel.Text = "";
			tbManufacturer.Text = "";
			tbSupport.Text = "";
			btnClean.Enabled = false;
			btnSaveOEM_Click(sender, e);
		}

		/// <summary>
		/// Any failure to start the browser is swallowed without a message.
		/// </summary>
		private void lbllXP_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			try
			{
				Process.Start("http://www.vendor-tools.example/download.html");
			}
			catch
			{
			}
		}

		/// <summary>
		/// Clean stays enabled while any of the three fields holds non-whitespace text; the same
		/// test appears in the other two TextChanged handlers.
		/// </summary>
		private void tbModel_TextChanged(object sender, EventArgs e)
		{
			if (tbModel.Text.Trim().Length == 0 && tbManufacturer.Text.Trim().Length == 0 && tbSupport.Text.Trim().Length == 0)
			{
				btnClean.Enabled = false;
				return;
			}
			btnClean.Enabled = true;
		}

		private void tbManufacturer_TextChanged(object sender, EventArgs e)
		{
			if (tbModel.Text.Trim().Length == 0 && tbManufacturer.Text.Trim().Length == 0 && tbSupport.Text.Trim().Length == 0)
			{
				btnClean.Enabled = false;
			}
			else
			{
				btnClean.Enabled = true;
			}
			// Model, support text and the logo group can be edited only while a manufacturer is
			// entered.
			if (tbManufacturer.Text.Trim().Length == 0)
			{
				gbLOGO.Enabled = false;
				tbModel.Enabled = false;
				tbSupport.Enabled = false;
				return;
			}
			gbLOGO.Enabled = true;
			tbModel.Enabled = true;
			tbSupport.Enabled = true;
		}

		private void tbSupport_TextChanged(object sender, EventArgs e)
		{
			if (tbModel.Text.Trim().Length == 0 && tbManufacturer.Text.Trim().Length == 0 && tbSupport.Text.Trim().Length == 0)
			{
				btnClean.Enabled = false;
				return;
			}
			btnClean.Enabled = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the control tree and attaches every event handler above; pbLogo's 172×114 size is
		/// the size btnLogo_Click scales images to.
		/// </summary>
		private void InitializeComponent()
		{
			GroupBox2 = new GroupBox();
			lbllXP = new LinkLabel();
			gbInfo = new GroupBox();
			btnClean = new Button();
			tbSupport = new TextBox();
			Label9 = new Label();
			btnSaveOEM = new Button();
			tbModel = new TextBox();
			tbManufacturer = new TextBox();
			Label8 = new Label();
			Label7 = new Label();
			gbLOGO = new GroupBox();
			lblSize = new Label();
			btnRLogo = new Button();
			btnLogo = new Button();
			pbLogo = new PictureBox();
			ofdLogo = new OpenFileDialog();
			GroupBox2.SuspendLayout();
			gbInfo.SuspendLayout();
			gbLOGO.SuspendLayout();
			((ISupportInitialize)pbLogo).BeginInit();
			SuspendLayout();
			GroupBox2.Controls.Add(lbllXP);
			GroupBox2.Controls.Add(gbInfo);
			GroupBox2.Controls.Add(gbLOGO);
			GroupBox2.Location = new Point(8, 4);
			GroupBox2.Name = "GroupBox2";
			GroupBox2.Size = new Size(533, 215);
			GroupBox2.TabIndex = 0;
			GroupBox2.TabStop = false;
			lbllXP.AutoSize = true;
			lbllXP.Location = new Point(359, 20);
			lbllXP.Name = "lbllXP";
			lbllXP.Size = new Size(143, 13);
			lbllXP.TabIndex = 0;
			lbllXP.TabStop = true;
			lbllXP.Text = "Download Easy XP Manager";
			lbllXP.LinkClicked += new LinkLabelLinkClickedEventHandler(lbllXP_LinkClicked);
			gbInfo.Controls.Add(btnClean);
			gbInfo.Controls.Add(tbSupport);
			gbInfo.Controls.Add(Label9);
			gbInfo.Controls.Add(btnSaveOEM);
			gbInfo.Controls.Add(tbModel);
			gbInfo.Controls.Add(tbManufacturer);
			gbInfo.Controls.Add(Label8);
			gbInfo.Controls.Add(Label7);
			gbInfo.Location = new Point(6, 13);
			gbInfo.Name = "gbInfo";
			gbInfo.Size = new Size(321, 196);
			gbInfo.TabIndex = 0;
			gbInfo.TabStop = false;
			gbInfo.Text = "OEM Information";
			btnClean.Location = new Point(211, 167);
			btnClean.Name = "btnClean";
			btnClean.Size = new Size(99, 22);
			btnClean.TabIndex = 4;
			btnClean.Text = "&Clean";
			btnClean.UseVisualStyleBackColor = true;
			btnClean.Click += new EventHandler(btnClean_Click);
			tbSupport.Location = new Point(111, 71);
			tbSupport.Multiline = true;
			tbSupport.Name = "tbSupport";
			tbSupport.ScrollBars = ScrollBars.Both;
			tbSupport.Size = new Size(199, 90);
			tbSupport.TabIndex = 2;
			tbSupport.TextChanged += new EventHandler(tbSupport_TextChanged);
			Label9.AutoSize = true;
			Label9.Location = new Point(6, 48);
			Label9.Name = "Label9";
			Label9.Size = new Size(39, 13);
			Label9.TabIndex = 6;
			Label9.Text = "Model:";
			btnSaveOEM.Location = new Point(111, 167);
			btnSaveOEM.Name = "btnSaveOEM";
			btnSaveOEM.Size = new Size(99, 22);
			btnSaveOEM.TabIndex = 3;
			btnSaveOEM.Text = "&Save";
			btnSaveOEM.UseVisualStyleBackColor = true;
			btnSaveOEM.Click += new EventHandler(btnSaveOEM_Click);
			tbModel.Location = new Point(111, 45);
			tbModel.Name = "tbModel";
			tbModel.Size = new Size(199, 20);
			tbModel.TabIndex = 1;
			tbModel.TextChanged += new EventHandler(tbModel_TextChanged);
			tbManufacturer.Location = new Point(111, 19);
			tbManufacturer.Name = "tbManufacturer";
			tbManufacturer.Size = new Size(199, 20);
			tbManufacturer.TabIndex = 0;
			tbManufacturer.TextChanged += new EventHandler(tbManufacturer_TextChanged);
			Label8.AutoSize = true;
			Label8.Location = new Point(6, 72);
			Label8.Name = "Label8";
			Label8.Size = new Size(102, 13);
			Label8.TabIndex = 8;
			Label8.Text = "Support Information:";
			Label7.AutoSize = true;
			Label7.Location = new Point(6, 22);
			Label7.Name = "Label7";
			Label7.Size = new Size(73, 13);
			Label7.TabIndex = 10;
			Label7.Text = "Manufacturer:";
			gbLOGO.Controls.Add(lblSize);
			gbLOGO.Controls.Add(btnRLogo);
			gbLOGO.Controls.Add(btnLogo);
			gbLOGO.Controls.Add(pbLogo);
			gbLOGO.Location = new Point(333, 42);
			gbLOGO.Name = "gbLOGO";
			gbLOGO.Size = new Size(193, 167);
			gbLOGO.TabIndex = 2;
			gbLOGO.TabStop = false;
			gbLOGO.Text = "OEM Logo";
			lblSize.AutoSize = true;
			lblSize.Location = new Point(68, 71);
			lblSize.Name = "lblSize";
			lblSize.Size = new Size(53, 13);
			lblSize.TabIndex = 15;
			lblSize.Text = "172 * 114";
			btnRLogo.Location = new Point(97, 138);
			btnRLogo.Name = "btnRLogo";
			btnRLogo.Size = new Size(85, 22);
			btnRLogo.TabIndex = 1;
			btnRLogo.Text = "&Remove";
			btnRLogo.UseVisualStyleBackColor = true;
			btnRLogo.Click += new EventHandler(btnRLogo_Click);
			btnLogo.Location = new Point(10, 138);
			btnLogo.Name = "btnLogo";
			btnLogo.Size = new Size(85, 22);
			btnLogo.TabIndex = 0;
			btnLogo.Text = "&Load";
			btnLogo.UseVisualStyleBackColor = true;
			btnLogo.Click += new EventHandler(btnLogo_Click);
			pbLogo.BorderStyle = BorderStyle.Fixed3D;
			pbLogo.Location = new Point(10, 16);
			pbLogo.Name = "pbLogo";
			pbLogo.Size = new Size(172, 114);
			pbLogo.SizeMode = PictureBoxSizeMode.CenterImage;
			pbLogo.TabIndex = 14;
			pbLogo.TabStop = false;
			ofdLogo.Filter = "Images (*.bmp;*.gif;*.jpg;*.png)|*.bmp;*.gif;*.jpg;*.png";
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			BackColor = Color.WhiteSmoke;
			Controls.Add(GroupBox2);
			Name = "ucXP";
			Size = new Size(550, 227);
			Load += new EventHandler(ucXP_Load);
			GroupBox2.ResumeLayout(false);
			GroupBox2.PerformLayout();
			gbInfo.ResumeLayout(false);
			gbInfo.PerformLayout();
			gbLOGO.ResumeLayout(false);
			gbLOGO.PerformLayout();
			((ISupportInitialize)pbLogo).EndInit();
			ResumeLayout(false);
		}
	}
}
