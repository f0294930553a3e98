/*
 * Lets the user pick the display-language file to upload into the device. The device's [EXT_LANG]
 * section gives the language-file version it accepts (VER_<n>) and its languages (ID_<id>=<name>).
 * The form lists the .mot files of the languages folder that belong to one of those languages:
 * a file name (without ".mot") is read as "...#<version>#<id>", '#'-separated, the last part being
 * the language id and the one before it the version; anything before them (e.g. a device name) is
 * free. Only files whose version is the device's one and whose id is one of its languages are
 * listed. OK is possible only while the device is connected. execute returns the full path of the
 * chosen file and the language name, or "" and "" when cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.UI {
	public class UploadLanguageForm : Form {
		private const string FILE_PATTERN = "*.mot";
		private const char NAME_SEPARATOR = '#';

		/// <summary> A listed file and the language it holds </summary>
		private class LanguageFile {
			public string path;
			public ExternalLanguage language;
		}

		private bool result;
		private bool locConnected;

		private IContainer components = null;
		private Label labelFiles;
		private ListView listViewFiles;
		private ColumnHeader columnHeaderLanguage;
		private ColumnHeader columnHeaderFile;
		private Label labelNotConnected;
		private Button buttonOk;
		private Button buttonCancel;

		private UploadLanguageForm() {
			result = false;
			locConnected = false;
			InitializeComponent();
		}

		public static void execute(MainForm mainForm, SpecificSettings settings, Languages languages, DeviceConfiguration deviceConf,
			bool connected, string langPath, out string fileToUpload, out string languageName) {

			fileToUpload = "";
			languageName = "";

			UploadLanguageForm dlg = new UploadLanguageForm();
			dlg.locConnected = connected;
			if (settings != null) {
				settings.loadWindowInfos(dlg);
			}
			FormsUtil.checkOnScreen(dlg, mainForm);
			if (languages != null) {
				languages.loadFormAndControlTexts(dlg);
				// list view columns are not handled by loadFormAndControlTexts
				foreach (ColumnHeader column in dlg.listViewFiles.Columns) {
					string text = languages.getMessage(dlg.Name, dlg.listViewFiles.Name + "." + column.Name);
					if (text.Length > 0) {
						column.Text = text;
					}
				}
			}
			dlg.labelNotConnected.Visible = !connected;

			ExternalLanguages deviceLanguages = null;
			if (deviceConf != null) {
				deviceLanguages = deviceConf.externalLanguages;
			}
			foreach (LanguageFile file in findFiles(deviceLanguages, langPath)) {
				ListViewItem item = new ListViewItem(file.language.ToString());
				item.SubItems.Add(Path.GetFileName(file.path));
				item.Tag = file;
				dlg.listViewFiles.Items.Add(item);
			}
			if (dlg.listViewFiles.Items.Count > 0) {
				dlg.listViewFiles.Items[0].Selected = true;
			}
			dlg.enableControls();

			dlg.ShowDialog();

			if (dlg.result && dlg.listViewFiles.SelectedItems.Count > 0) {
				LanguageFile file = (LanguageFile)dlg.listViewFiles.SelectedItems[0].Tag;
				fileToUpload = file.path;
				languageName = file.language.languageName;
			}

			if (settings != null) {
				settings.saveWindowInfos(dlg);
			}
			dlg.Close();
			dlg.Dispose();
			dlg = null;
		}

		/// <summary>
		/// The files of the folder that hold one of the device's languages in the device's version,
		/// in the order of the languages in the .brd file, then by file name.
		/// </summary>
		private static List<LanguageFile> findFiles(ExternalLanguages deviceLanguages, string langPath) {
			List<LanguageFile> files = new List<LanguageFile>();
			if (deviceLanguages == null || deviceLanguages.version < 0 || deviceLanguages.Count == 0) {
				return files;
			}
			if (string.IsNullOrEmpty(langPath) || !Directory.Exists(langPath)) {
				Logger.LogError("language folder not found: '" + langPath + "'");
				return files;
			}
			string[] paths;
			try {
				paths = Directory.GetFiles(langPath, FILE_PATTERN);
			} catch (Exception e) {
				Logger.LogError(e.Message);
				return files;
			}
			Array.Sort(paths, StringComparer.OrdinalIgnoreCase);

			foreach (ExternalLanguage language in deviceLanguages) {
				string id = language.ID.Trim();
				foreach (string path in paths) {
					string[] parts = Path.GetFileNameWithoutExtension(path).Split(NAME_SEPARATOR);
					if (parts.Length < 2) {
						continue;
					}
					int version;
					if (!int.TryParse(parts[parts.Length - 2].Trim(), out version) || version != deviceLanguages.version) {
						continue;
					}
					if (string.Compare(parts[parts.Length - 1].Trim(), id, true) != 0) {
						continue;
					}
					LanguageFile file = new LanguageFile();
					file.path = path;
					file.language = language;
					files.Add(file);
				}
			}
			return files;
		}

		private void enableControls() {
			buttonOk.Enabled = locConnected && (listViewFiles.SelectedItems.Count > 0);
		}

		private void listViewFiles_SelectedIndexChanged(object sender, EventArgs e) {
			enableControls();
		}

		private void listViewFiles_DoubleClick(object sender, EventArgs e) {
			if (buttonOk.Enabled) {
				buttonOk_Click(sender, e);
			}
		}

		private void buttonOk_Click(object sender, EventArgs e) {
			result = true;
			// setting DialogResult ends the modal loop and, unlike Hide, raises FormClosed, with which
			// Mono enables again the forms the dialog disabled
			DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e) {
			result = false;
			DialogResult = DialogResult.Cancel;
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.labelFiles = new Label();
			this.listViewFiles = new ListView();
			this.columnHeaderLanguage = new ColumnHeader();
			this.columnHeaderFile = new ColumnHeader();
			this.labelNotConnected = new Label();
			this.buttonOk = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// labelFiles
			// 
			this.labelFiles.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelFiles.Location = new Point(12, 9);
			this.labelFiles.Name = "labelFiles";
			this.labelFiles.Size = new Size(464, 19);
			this.labelFiles.TabIndex = 0;
			this.labelFiles.Text = "labelFiles";
			// 
			// columnHeaderLanguage
			// 
			this.columnHeaderLanguage.Name = "columnHeaderLanguage";
			this.columnHeaderLanguage.Text = "columnHeaderLanguage";
			this.columnHeaderLanguage.Width = 180;
			// 
			// columnHeaderFile
			// 
			this.columnHeaderFile.Name = "columnHeaderFile";
			this.columnHeaderFile.Text = "columnHeaderFile";
			this.columnHeaderFile.Width = 260;
			// 
			// listViewFiles
			// 
			this.listViewFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listViewFiles.Columns.AddRange(new ColumnHeader[] { this.columnHeaderLanguage, this.columnHeaderFile });
			this.listViewFiles.FullRowSelect = true;
			this.listViewFiles.HideSelection = false;
			this.listViewFiles.Location = new Point(15, 31);
			this.listViewFiles.MultiSelect = false;
			this.listViewFiles.Name = "listViewFiles";
			this.listViewFiles.Size = new Size(461, 196);
			this.listViewFiles.TabIndex = 1;
			this.listViewFiles.UseCompatibleStateImageBehavior = false;
			this.listViewFiles.View = View.Details;
			this.listViewFiles.SelectedIndexChanged += new EventHandler(this.listViewFiles_SelectedIndexChanged);
			this.listViewFiles.DoubleClick += new EventHandler(this.listViewFiles_DoubleClick);
			// 
			// labelNotConnected
			// 
			this.labelNotConnected.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.labelNotConnected.ForeColor = Color.Red;
			this.labelNotConnected.Location = new Point(12, 233);
			this.labelNotConnected.Name = "labelNotConnected";
			this.labelNotConnected.Size = new Size(276, 54);
			this.labelNotConnected.TabIndex = 2;
			this.labelNotConnected.Text = "labelNotConnected";
			this.labelNotConnected.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOk.Image = global::BoardPrg4.Properties.Resources.image_Upload;
			this.buttonOk.ImageAlign = ContentAlignment.TopCenter;
			this.buttonOk.Location = new Point(294, 233);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new Size(88, 54);
			this.buttonOk.TabIndex = 3;
			this.buttonOk.Text = "buttonOk";
			this.buttonOk.TextAlign = ContentAlignment.BottomCenter;
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Image = global::BoardPrg4.Properties.Resources.image_Cancel;
			this.buttonCancel.ImageAlign = ContentAlignment.TopCenter;
			this.buttonCancel.Location = new Point(388, 233);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(88, 54);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "buttonCancel";
			this.buttonCancel.TextAlign = ContentAlignment.BottomCenter;
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// UploadLanguageForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(488, 299);
			this.Controls.Add(this.labelFiles);
			this.Controls.Add(this.listViewFiles);
			this.Controls.Add(this.labelNotConnected);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.MinimizeBox = false;
			this.MinimumSize = new Size(400, 250);
			this.Name = "UploadLanguageForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "UploadLanguageForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
