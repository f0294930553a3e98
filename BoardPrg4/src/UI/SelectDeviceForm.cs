/*
 * Lets the user choose the device to work with: a category, a device of that category (one .brd
 * file), one of its product codes and the firmware release (major*100+minor, typed as "M.mm").
 * Without a list every device of the Devices list is offered; with a list of SpecificDevice (the
 * devices matching a file or a connected controller) only those are offered and the release is
 * shown but not edited. When the "HideProductCodes" option is set, each software code of a device
 * is shown by its description (SWDescr_n) instead of its product codes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using BoardPrg4.Biz;
using BoardPrg4.Biz.Utility;
using BoardPrg4.GenericBiz;


namespace BoardPrg4.UI {
	public class SelectDeviceForm : Form {

		/// <summary>
		/// One selectable product: the device, the product code that goes into the SpecificDevice,
		/// the mask of the software code the product code belongs to, and the text shown.
		/// </summary>
		private class DeviceChoice {
			public Device device;
			public string productCode;
			public int mask;
			public SpecificDevice specificDevice;   // the caller's object, in list mode
			public string text;

			public override string ToString() {
				return text;
			}
		}

		/// <summary> A category as shown in the category combo </summary>
		private class CategoryItem {
			public DeviceCategories category;
			public string text;

			public override string ToString() {
				return text;
			}
		}

		private const string HIDE_PRODUCT_CODES_OPTION = "HideProductCodes";

		// "3", "3.15" or "3,15": forms VersionUtil.parseVersion reads as a release ("15" alone would
		// be read as 0.15, so a number without decimals is accepted only with one digit)
		private static readonly Regex VERSION_PATTERN = new Regex(@"^\s*(\d|\d{1,3}[.,]\d{1,2})\s*$");

		private bool result;
		private bool locVersionReadOnly;
		private bool locFilling;       // the combos are being filled: their events are ignored
		private List<DeviceChoice> locChoices;
		private Languages locLanguages;

		private IContainer components = null;
		private Label labelCategory;
		private ComboBox comboBoxCategory;
		private Label labelDevice;
		private ComboBox comboBoxDevice;
		private Label labelProductCode;
		private ComboBox comboBoxProductCode;
		private Label labelVersion;
		private TextBox textBoxVersion;
		private Button buttonOk;
		private Button buttonCancel;

		public SelectDeviceForm() {
			result = false;
			locVersionReadOnly = false;
			locFilling = false;
			locChoices = new List<DeviceChoice>();
			InitializeComponent();
		}

		/// <summary>
		/// Shows the form and disposes it. specificDevice and version give the initial selection
		/// (specificDevice may be null) and receive the chosen one after OK.
		/// Without a list the return value is true only after OK with a selection different from
		/// the initial one (device, product code or release), so that the caller reloads the device
		/// only when something changed; with a list it is true after OK.
		/// </summary>
		public bool Execute(MainForm mainForm, Languages languages, SpecificSettings settings, Devices devices, Options options,
			List<SpecificDevice> specificDevices, ref SpecificDevice specificDevice, ref int version) {

			bool hideProductCodes = false;
			if (options != null) {
				hideProductCodes = options.getBooleanOption(HIDE_PRODUCT_CODES_OPTION, false);
			}

			locLanguages = languages;
			if (settings != null) {
				settings.loadWindowInfos(this);
			}
			FormsUtil.checkOnScreen(this, mainForm);
			if (languages != null) {
				languages.loadFormAndControlTexts(this);
			}

			// offered products
			if (specificDevices != null) {
				foreach (SpecificDevice item in specificDevices) {
					if (item == null || item.device == null) {
						continue;
					}
					DeviceChoice choice = new DeviceChoice();
					choice.device = item.device;
					choice.productCode = item.productCode;
					choice.mask = item.versionMask;
					choice.specificDevice = item;
					choice.text = choiceText(item.device, item.productCode, hideProductCodes);
					locChoices.Add(choice);
				}
			} else if (devices != null) {
				foreach (Device device in devices) {
					foreach (SofwareCode code in device) {
						if (code.Count == 0) {
							continue;
						}
						if (hideProductCodes) {
							// one entry per software code; the product code of the initial
							// selection is kept when it belongs to this software code
							DeviceChoice choice = new DeviceChoice();
							choice.device = device;
							choice.productCode = code[0];
							if (specificDevice != null && specificDevice.device == device && code.Contains(specificDevice.productCode)) {
								choice.productCode = specificDevice.productCode;
							}
							choice.mask = code.mask;
							choice.text = softwareCodeText(code);
							locChoices.Add(choice);
						} else {
							foreach (string productCode in code) {
								DeviceChoice choice = new DeviceChoice();
								choice.device = device;
								choice.productCode = productCode;
								choice.mask = code.mask;
								choice.text = productCode;
								locChoices.Add(choice);
							}
						}
					}
				}
			}

			// release
			locVersionReadOnly = (specificDevices != null);
			textBoxVersion.ReadOnly = locVersionReadOnly;
			textBoxVersion.Text = VersionUtil.formatVersion(version);

			// initial selection
			DeviceChoice initial = null;
			if (specificDevice != null) {
				foreach (DeviceChoice choice in locChoices) {
					if (choice.specificDevice != null && choice.specificDevice == specificDevice) {
						initial = choice;
						break;
					}
				}
				if (initial == null) {
					foreach (DeviceChoice choice in locChoices) {
						if (choice.device == specificDevice.device && string.Compare(choice.productCode, specificDevice.productCode, true) == 0) {
							initial = choice;
							break;
						}
					}
				}
				if (initial == null && specificDevice.device != null) {
					foreach (DeviceChoice choice in locChoices) {
						if (choice.device == specificDevice.device) {
							initial = choice;
							break;
						}
					}
				}
			}
			if (initial == null && locChoices.Count > 0) {
				initial = locChoices[0];
			}
			locFilling = true;
			fillCategories(initial);
			locFilling = false;
			enableControls();

			ShowDialog();

			bool ret = false;
			DeviceChoice selected = comboBoxProductCode.SelectedItem as DeviceChoice;
			if (result && selected != null) {
				int newVersion = version;
				if (!locVersionReadOnly) {
					newVersion = VersionUtil.parseVersion(textBoxVersion.Text.Trim());
				}
				if (specificDevices != null) {
					ret = true;
				} else if (specificDevice == null || specificDevice.device != selected.device
					|| !string.Equals(specificDevice.productCode, selected.productCode)
					|| newVersion != version) {
					ret = true;
				}
				if (ret) {
					if (selected.specificDevice != null) {
						specificDevice = selected.specificDevice;
					} else {
						specificDevice = new SpecificDevice(selected.device, selected.productCode, selected.mask);
					}
					version = newVersion;
				}
			}

			if (settings != null) {
				settings.saveWindowInfos(this);
			}
			locLanguages = null;
			locChoices.Clear();
			Close();
			Dispose();
			return ret;
		}

		/// <summary>
		/// Text of a product: the product code, or with hidden product codes the description of
		/// the software code the product code belongs to.
		/// </summary>
		private static string choiceText(Device device, string productCode, bool hideProductCodes) {
			if (hideProductCodes) {
				foreach (SofwareCode code in device) {
					if (code.Contains(productCode)) {
						return softwareCodeText(code);
					}
				}
			}
			return productCode;
		}

		/// <summary> Description of a software code, or its code when it has none </summary>
		private static string softwareCodeText(SofwareCode code) {
			string description = code.description.Trim();
			if (description.Length > 0) {
				return description;
			}
			return code.code;
		}

		private string categoryText(DeviceCategories category) {
			string text = "";
			if (locLanguages != null) {
				text = locLanguages.getMessage(Name, "Category." + category.ToString());
			}
			if (text.Length == 0) {
				text = category.ToString();
			}
			return text;
		}

		/// <summary> Fills the category combo with the categories of the offered products </summary>
		private void fillCategories(DeviceChoice initial) {
			List<DeviceCategories> categories = new List<DeviceCategories>();
			foreach (DeviceChoice choice in locChoices) {
				if (!categories.Contains(choice.device.category)) {
					categories.Add(choice.device.category);
				}
			}
			categories.Sort();

			comboBoxCategory.Items.Clear();
			CategoryItem selected = null;
			foreach (DeviceCategories category in categories) {
				CategoryItem item = new CategoryItem();
				item.category = category;
				item.text = categoryText(category);
				comboBoxCategory.Items.Add(item);
				if (initial != null && initial.device.category == category) {
					selected = item;
				}
			}
			fillDevices(selected, initial);
		}

		/// <summary> Fills the device combo with the devices of the category, sorted by name </summary>
		private void fillDevices(CategoryItem category, DeviceChoice initial) {
			if (category != null) {
				comboBoxCategory.SelectedItem = category;
			} else if (comboBoxCategory.Items.Count > 0) {
				comboBoxCategory.SelectedIndex = 0;
				category = (CategoryItem)comboBoxCategory.SelectedItem;
			}

			List<Device> list = new List<Device>();
			if (category != null) {
				foreach (DeviceChoice choice in locChoices) {
					if (choice.device.category == category.category && !list.Contains(choice.device)) {
						list.Add(choice.device);
					}
				}
			}
			list.Sort(delegate (Device a, Device b) { return string.Compare(a.name, b.name, true); });

			comboBoxDevice.Items.Clear();
			foreach (Device device in list) {
				comboBoxDevice.Items.Add(device);
			}
			Device selected = null;
			if (initial != null && list.Contains(initial.device)) {
				selected = initial.device;
			}
			fillProductCodes(selected, initial);
		}

		/// <summary> Fills the product combo with the products of the device </summary>
		private void fillProductCodes(Device device, DeviceChoice initial) {
			if (device != null) {
				comboBoxDevice.SelectedItem = device;
			} else if (comboBoxDevice.Items.Count > 0) {
				comboBoxDevice.SelectedIndex = 0;
				device = (Device)comboBoxDevice.SelectedItem;
			}

			comboBoxProductCode.Items.Clear();
			if (device != null) {
				foreach (DeviceChoice choice in locChoices) {
					if (choice.device == device) {
						comboBoxProductCode.Items.Add(choice);
					}
				}
			}
			if (initial != null && comboBoxProductCode.Items.Contains(initial)) {
				comboBoxProductCode.SelectedItem = initial;
			} else if (comboBoxProductCode.Items.Count > 0) {
				comboBoxProductCode.SelectedIndex = 0;
			}
		}

		/// <summary> OK needs a product and, when editable, a valid release </summary>
		private void enableControls() {
			bool versionOk = true;
			if (!locVersionReadOnly) {
				versionOk = VERSION_PATTERN.IsMatch(textBoxVersion.Text);
				textBoxVersion.BackColor = versionOk ? SystemColors.Window : Color.Red;
			}
			buttonOk.Enabled = versionOk && (comboBoxProductCode.SelectedItem != null);
		}

		private void comboBoxCategory_SelectedIndexChanged(object sender, EventArgs e) {
			if (locFilling) {
				return;
			}
			locFilling = true;
			fillDevices(comboBoxCategory.SelectedItem as CategoryItem, null);
			locFilling = false;
			enableControls();
		}

		private void comboBoxDevice_SelectedIndexChanged(object sender, EventArgs e) {
			if (locFilling) {
				return;
			}
			locFilling = true;
			fillProductCodes(comboBoxDevice.SelectedItem as Device, null);
			locFilling = false;
			enableControls();
		}

		private void comboBoxProductCode_SelectedIndexChanged(object sender, EventArgs e) {
			if (locFilling) {
				return;
			}
			enableControls();
		}

		private void textBoxVersion_TextChanged(object sender, EventArgs e) {
			enableControls();
		}

		private void buttonOk_Click(object sender, EventArgs e) {
			result = true;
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
			this.labelCategory = new Label();
			this.comboBoxCategory = new ComboBox();
			this.labelDevice = new Label();
			this.comboBoxDevice = new ComboBox();
			this.labelProductCode = new Label();
			this.comboBoxProductCode = new ComboBox();
			this.labelVersion = new Label();
			this.textBoxVersion = new TextBox();
			this.buttonOk = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// 
			// labelCategory
			// 
			this.labelCategory.Location = new Point(12, 12);
			this.labelCategory.Name = "labelCategory";
			this.labelCategory.Size = new Size(126, 21);
			this.labelCategory.TabIndex = 0;
			this.labelCategory.Text = "labelCategory";
			this.labelCategory.TextAlign = ContentAlignment.MiddleRight;
			// 
			// comboBoxCategory
			// 
			this.comboBoxCategory.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.comboBoxCategory.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxCategory.Location = new Point(144, 12);
			this.comboBoxCategory.Name = "comboBoxCategory";
			this.comboBoxCategory.Size = new Size(332, 21);
			this.comboBoxCategory.TabIndex = 1;
			this.comboBoxCategory.SelectedIndexChanged += new EventHandler(this.comboBoxCategory_SelectedIndexChanged);
			// 
			// labelDevice
			// 
			this.labelDevice.Location = new Point(12, 39);
			this.labelDevice.Name = "labelDevice";
			this.labelDevice.Size = new Size(126, 21);
			this.labelDevice.TabIndex = 2;
			this.labelDevice.Text = "labelDevice";
			this.labelDevice.TextAlign = ContentAlignment.MiddleRight;
			// 
			// comboBoxDevice
			// 
			this.comboBoxDevice.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.comboBoxDevice.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxDevice.Location = new Point(144, 39);
			this.comboBoxDevice.Name = "comboBoxDevice";
			this.comboBoxDevice.Size = new Size(332, 21);
			this.comboBoxDevice.TabIndex = 3;
			this.comboBoxDevice.SelectedIndexChanged += new EventHandler(this.comboBoxDevice_SelectedIndexChanged);
			// 
			// labelProductCode
			// 
			this.labelProductCode.Location = new Point(12, 66);
			this.labelProductCode.Name = "labelProductCode";
			this.labelProductCode.Size = new Size(126, 21);
			this.labelProductCode.TabIndex = 4;
			this.labelProductCode.Text = "labelProductCode";
			this.labelProductCode.TextAlign = ContentAlignment.MiddleRight;
			// 
			// comboBoxProductCode
			// 
			this.comboBoxProductCode.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.comboBoxProductCode.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxProductCode.Location = new Point(144, 66);
			this.comboBoxProductCode.Name = "comboBoxProductCode";
			this.comboBoxProductCode.Size = new Size(332, 21);
			this.comboBoxProductCode.TabIndex = 5;
			this.comboBoxProductCode.SelectedIndexChanged += new EventHandler(this.comboBoxProductCode_SelectedIndexChanged);
			// 
			// labelVersion
			// 
			this.labelVersion.Location = new Point(12, 93);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new Size(126, 21);
			this.labelVersion.TabIndex = 6;
			this.labelVersion.Text = "labelVersion";
			this.labelVersion.TextAlign = ContentAlignment.MiddleRight;
			// 
			// textBoxVersion
			// 
			this.textBoxVersion.BackColor = SystemColors.Window;
			this.textBoxVersion.Location = new Point(144, 94);
			this.textBoxVersion.Name = "textBoxVersion";
			this.textBoxVersion.Size = new Size(80, 20);
			this.textBoxVersion.TabIndex = 7;
			this.textBoxVersion.TextChanged += new EventHandler(this.textBoxVersion_TextChanged);
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOk.Image = global::BoardPrg4.Properties.Resources.image_Ok;
			this.buttonOk.ImageAlign = ContentAlignment.TopCenter;
			this.buttonOk.Location = new Point(294, 131);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new Size(88, 54);
			this.buttonOk.TabIndex = 8;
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
			this.buttonCancel.Location = new Point(388, 131);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(88, 54);
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "buttonCancel";
			this.buttonCancel.TextAlign = ContentAlignment.BottomCenter;
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// SelectDeviceForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(488, 197);
			this.Controls.Add(this.labelCategory);
			this.Controls.Add(this.comboBoxCategory);
			this.Controls.Add(this.labelDevice);
			this.Controls.Add(this.comboBoxDevice);
			this.Controls.Add(this.labelProductCode);
			this.Controls.Add(this.comboBoxProductCode);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.textBoxVersion);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectDeviceForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "SelectDeviceForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
