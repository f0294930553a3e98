/*
 * Edits the program options. The folders of the option tree (VoidOption) are shown in a tree on
 * the left; selecting one lays out the controls of its other options (check box, text box) in the
 * panel on the right, through Option.createControl, and removes the previous ones through
 * destroyControl. The edits live in the options (initEdit on opening); OK confirms them
 * (confirmEdit), Cancel leaves them, Default resets them to the defaults after a confirmation.
 * somethingAffectLanguage reports that "ForgetMyChoices" was confirmed, i.e. that the remembered
 * answers of the confirmation boxes must be cleared (the caller runs CLEAR_CHOICES).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.UI {
	public class OptionsForm : Form {
		private bool result;
		private MainForm locMainForm;
		private Languages locLanguages;
		private Options locOptions;
		/// <summary> the options whose controls are in panelOptions now </summary>
		private List<Option> locShown;

		private IContainer components = null;
		private TreeView treeViewFolders;
		private Panel panelOptions;
		private Button buttonDefault;
		private Button buttonOk;
		private Button buttonCancel;

		private OptionsForm() {
			result = false;
			locShown = new List<Option>();
			InitializeComponent();
		}

		/// <summary>
		/// Returns true when OK was pressed and at least one option value changed.
		/// </summary>
		public static bool execute(MainForm mainForm, SpecificSettings settings, Languages languages, Options options,
			ref bool somethingAffectLanguage) {

			if (options == null) {
				Logger.LogError("options is null");
				return false;
			}
			OptionsForm dlg = new OptionsForm();
			dlg.locMainForm = mainForm;
			dlg.locLanguages = languages;
			dlg.locOptions = options;
			if (settings != null) {
				settings.loadWindowInfos(dlg);
			}
			FormsUtil.checkOnScreen(dlg, mainForm);
			if (languages != null) {
				languages.loadFormAndControlTexts(dlg);
			}

			options.initEdit();

			dlg.treeViewFolders.BeginUpdate();
			dlg.treeViewFolders.Nodes.Clear();
			foreach (Option option in options) {
				dlg.addFolder(dlg.treeViewFolders.Nodes, option);
			}
			if (settings != null) {
				settings.loadTreeViewExpanded(dlg.treeViewFolders, dlg.Name);
			}
			if (dlg.treeViewFolders.SelectedNode == null && dlg.treeViewFolders.Nodes.Count > 0) {
				dlg.treeViewFolders.SelectedNode = dlg.treeViewFolders.Nodes[0];
			}
			dlg.treeViewFolders.EndUpdate();
			dlg.showOptions(dlg.treeViewFolders.SelectedNode);

			dlg.ShowDialog();

			bool ret = false;
			if (dlg.result) {
				List<object> before = new List<object>();
				dlg.collectValues(options, before);
				options.confirmEdit();
				List<object> after = new List<object>();
				dlg.collectValues(options, after);
				for (int i = 0; i < before.Count && i < after.Count; i++) {
					if (!object.Equals(before[i], after[i])) {
						ret = true;
						break;
					}
				}
				if (options.getBooleanOption(SpecificSettings.KEY_CONFDATA_FORGET_MY_CHOICES, false)) {
					somethingAffectLanguage = true;
					ret = true;
				}
			}

			dlg.clearOptions();
			if (settings != null) {
				settings.saveWindowInfos(dlg);
				settings.saveTreeViewExpanded(dlg.treeViewFolders, dlg.Name);
			}
			dlg.locMainForm = null;
			dlg.locLanguages = null;
			dlg.locOptions = null;
			dlg.Close();
			dlg.Dispose();
			dlg = null;
			return ret;
		}

		/// <summary> Adds a node for a folder and its sub-folders; other options have no node </summary>
		private void addFolder(TreeNodeCollection nodes, Option option) {
			if (!(option is VoidOption)) {
				return;
			}
			string text = "";
			if (locLanguages != null) {
				text = locLanguages.getMessage(Name, option.messageKey);
			}
			if (text.Length == 0) {
				text = option.name;
			}
			TreeNode node = nodes.Add(option.name, text);
			node.Tag = option;
			if (option.imageKey != null) {
				node.ImageKey = option.imageKey;
				node.SelectedImageKey = option.imageKey;
			}
			foreach (Option subOption in option.subOptions) {
				addFolder(node.Nodes, subOption);
			}
		}

		/// <summary> The current values of all options, in tree order </summary>
		private void collectValues(List<Option> options, List<object> values) {
			foreach (Option option in options) {
				values.Add(option.getCurrentValue());
				collectValues(option.subOptions, values);
			}
		}

		/// <summary> Removes the controls of the shown options </summary>
		private void clearOptions() {
			panelOptions.SuspendLayout();
			foreach (Option option in locShown) {
				option.destroyControl(panelOptions);
			}
			locShown.Clear();
			panelOptions.ResumeLayout();
		}

		/// <summary> Lays out the controls of the options of the node's folder </summary>
		private void showOptions(TreeNode node) {
			clearOptions();
			Option folder = (node != null) ? node.Tag as Option : null;
			if (folder == null) {
				return;
			}
			panelOptions.SuspendLayout();
			panelOptions.AutoScrollPosition = new Point(0, 0);
			int top = 0;
			addControls(folder, ref top);
			panelOptions.ResumeLayout();
		}

		/// <summary> Creates the controls of the sub-options that are not folders, recursively </summary>
		private void addControls(Option option, ref int top) {
			foreach (Option subOption in option.subOptions) {
				if (subOption is VoidOption) {
					continue;
				}
				subOption.createControl(locLanguages, Name, panelOptions, ref top);
				locShown.Add(subOption);
				addControls(subOption, ref top);
			}
		}

		private void treeViewFolders_BeforeSelect(object sender, TreeViewCancelEventArgs e) {
			// a text box with a wrong value keeps its folder on view
			if (locShown.Count > 0 && !ValidateChildren()) {
				e.Cancel = true;
			}
		}

		private void treeViewFolders_AfterSelect(object sender, TreeViewEventArgs e) {
			showOptions(e.Node);
		}

		private void buttonDefault_Click(object sender, EventArgs e) {
			if (locMainForm != null) {
				if (locMainForm.askConfirm(SpecificSettings.KEY_CONFIRM_DEFAULT_OPTIONS, "DoYouWantToDefaultOptions",
					MessageBoxButtons.YesNo) != DialogResult.Yes) {
					return;
				}
			}
			locOptions.initEditAsDefault();
			showOptions(treeViewFolders.SelectedNode);
		}

		private void buttonOk_Click(object sender, EventArgs e) {
			// the text boxes take their value when validated
			if (!ValidateChildren()) {
				return;
			}
			result = true;
			DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, EventArgs e) {
			result = false;
			DialogResult = DialogResult.Cancel;
		}

		private void OptionsForm_FormClosing(object sender, FormClosingEventArgs e) {
			// closing the window is a Cancel, even with a wrong value in a text box
			e.Cancel = false;
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.treeViewFolders = new TreeView();
			this.panelOptions = new Panel();
			this.buttonDefault = new Button();
			this.buttonOk = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// treeViewFolders
			// 
			this.treeViewFolders.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.treeViewFolders.HideSelection = false;
			this.treeViewFolders.Location = new Point(12, 12);
			this.treeViewFolders.Name = "treeViewFolders";
			this.treeViewFolders.Size = new Size(180, 277);
			this.treeViewFolders.TabIndex = 0;
			this.treeViewFolders.BeforeSelect += new TreeViewCancelEventHandler(this.treeViewFolders_BeforeSelect);
			this.treeViewFolders.AfterSelect += new TreeViewEventHandler(this.treeViewFolders_AfterSelect);
			// 
			// panelOptions
			// 
			this.panelOptions.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panelOptions.AutoScroll = true;
			this.panelOptions.BorderStyle = BorderStyle.FixedSingle;
			this.panelOptions.Location = new Point(198, 12);
			this.panelOptions.Name = "panelOptions";
			this.panelOptions.Size = new Size(338, 277);
			this.panelOptions.TabIndex = 1;
			// 
			// buttonDefault
			// 
			this.buttonDefault.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonDefault.CausesValidation = false;
			this.buttonDefault.Image = global::BoardPrg4.Properties.Resources.image_Default;
			this.buttonDefault.ImageAlign = ContentAlignment.TopCenter;
			this.buttonDefault.Location = new Point(12, 295);
			this.buttonDefault.Name = "buttonDefault";
			this.buttonDefault.Size = new Size(88, 54);
			this.buttonDefault.TabIndex = 2;
			this.buttonDefault.Text = "buttonDefault";
			this.buttonDefault.TextAlign = ContentAlignment.BottomCenter;
			this.buttonDefault.UseVisualStyleBackColor = true;
			this.buttonDefault.Click += new EventHandler(this.buttonDefault_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOk.Image = global::BoardPrg4.Properties.Resources.image_Ok;
			this.buttonOk.ImageAlign = ContentAlignment.TopCenter;
			this.buttonOk.Location = new Point(354, 295);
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
			this.buttonCancel.CausesValidation = false;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Image = global::BoardPrg4.Properties.Resources.image_Cancel;
			this.buttonCancel.ImageAlign = ContentAlignment.TopCenter;
			this.buttonCancel.Location = new Point(448, 295);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(88, 54);
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "buttonCancel";
			this.buttonCancel.TextAlign = ContentAlignment.BottomCenter;
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// OptionsForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(548, 361);
			this.Controls.Add(this.treeViewFolders);
			this.Controls.Add(this.panelOptions);
			this.Controls.Add(this.buttonDefault);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.MinimizeBox = false;
			this.MinimumSize = new Size(400, 300);
			this.Name = "OptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "OptionsForm";
			this.FormClosing += new FormClosingEventHandler(this.OptionsForm_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
