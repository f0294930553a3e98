/*
 * A modal dialog that edits a device's bus address, timeout and delay, plus the link data for its
 * resource type. The static execute method is the only entry point: it copies the caller's ref
 * values into the controls, shows the dialog, and writes them back only if the user confirmed with
 * OK. enableControls shows exactly one of the Ethernet, modem or serial groups, chosen by the
 * resource type. Serial line settings travel as a comma-separated string read from and written
 * back through the comm client. The modem config button disables the controls while the comm
 * client runs its own resource configuration.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using BoardPrg4.GenericBiz;
using BoardPrg4.Biz.Comm;
using BoardPrg4.UI.UserControls;
using BoardPrg4.Biz.Utility;

namespace BoardPrg4.Biz.Comm.UI
{
	public class SelectAddressForm : Form
	{
		//---------------------------------------------------------

		public static ResultCondition execute(bool showResConfigButton, Form mainForm,
			SpecificSettings settings, Languages languages,
			CommClient commClient, CommResource resource,
			ref ushort timeoutMs, ref ushort delayMs, ref byte busAddress, ref string phoneNumber,
			ref IpAddressType ipType, ref string ipAddress, ref ushort tcpPort)
		{
			// The constructor is private, so every dialog is created here. Each ref argument
			// supplies the initial value and is overwritten only after OK.
			SelectAddressForm dlg = new SelectAddressForm();

			// data
			dlg.locShowResConfigButton = showResConfigButton;
			dlg.locCommClient = commClient;
			dlg.locResource = resource;
			dlg.locOwnerHandle = (uint)(int)mainForm.Handle;
			// Error is the default, so closing the dialog any way other than the OK button returns
			// Error.
			dlg.locResultValue = ResultCondition.Error;

			// -------------------
			// environment position
			if (settings != null)
			{
				settings.loadWindowInfos(dlg);
			}
			// Runs after the saved window position is loaded, so the check sees that position.
			FormsUtil.checkOnScreen(dlg, mainForm);

			//---------------------
			// languages
			if (languages != null)
			{
				languages.loadFormAndControlTexts(dlg);
			}

			// ---------------------
			// group boxes
			// at the same position
			dlg.grpModem.Top = dlg.grpEthernet.Top;
			// All three groups share the Ethernet group's top edge. enableControls makes at most
			// one of them visible, so whichever is shown appears in the same place.
			dlg.grpSerial.Top = dlg.grpEthernet.Top;

			//---------------
			// default values
			dlg.enableControls();
			dlg.txtModbusAddress.Text = busAddress.ToString();
			dlg.txtTimeout.Text = timeoutMs.ToString();
			dlg.txtDelay.Text = delayMs.ToString();
			switch (dlg.locResource.TypeOfRes)
			{
				default:
					break;
				case ResourceType.Ethernet:
					// Any type other than Simone, Explicit included, selects the explicit option.
					switch (ipType)
					{
						default:
							dlg.optIpExplicit.Checked = true;
							break;
						case IpAddressType.Simone:
							dlg.optIpSimone.Checked = true;
							break;
					}
					dlg.txtIpAddressOrName.Text = ipAddress;
					dlg.txtTcpPort.Text = tcpPort.ToString();
					break;
				case ResourceType.Modem:
					dlg.txtPhoneNumber.Text = phoneNumber;
					break;
				case ResourceType.SerialPort:
					// With bit 1 of Options set, line settings are neither loaded nor saved here,
					// and enableControls hides the serial group.
					if ((dlg.locResource.Options & 1) == 0)
					{
						// Example: "19200,8,e,1" becomes ["19200","8","E","1"]. Field 0 is the
						// baud rate, field 2 the parity and field 3 the stop bits. Field 1 is not
						// read.
						string[] values = dlg.locCommClient.GetCommResourceConfig(
							dlg.locResource.TypeOfRes, dlg.locResource.Name).ToUpper().Split(new char[] { ',' });
						int baudRate = 9600;
						if (values.Length >= 1)
						{
							// TryParse writes 0 on failure. For example, "abc" yields "0", which
							// is not in the list, so the selection falls back to "9600".
							Int32.TryParse(values[0], out baudRate);
						}
						string baudRateItem = baudRate.ToString();
						if (dlg.comboBoxBaudRate.Items.Contains(baudRateItem))
						{
							dlg.comboBoxBaudRate.SelectedItem = baudRateItem;
						}
						else
						{
							dlg.comboBoxBaudRate.SelectedItem = "9600";
						}
						string parity = "N";
						if (values.Length >= 3)
						{
							if (values[2].Length > 0)
							{
								// Only the first character counts, so "EVEN" and "E" both give E.
								// An empty or unknown field keeps N.
								switch (values[2][0])
								{
									case 'E':
									case 'e':
										// EVEN
										parity = "E";
										break;
									case 'O':
									case 'o':
										// ODD
										parity = "O";
										break;
									default:
										break;
								}
							}
						}
						dlg.comboBoxParity.SelectedItem = parity;
						int stopBits = 1;
						if (values.Length >= 4)
						{
							// For example, "1.5" fails to parse and gives 0. "0" is not among the
							// items "1" and "2", so one stop bit is selected.
							Int32.TryParse(values[3], out stopBits);
						}
						string stopBitsItem = stopBits.ToString();
						if (dlg.comboBoxStopBits.Items.Contains(stopBitsItem))
						{
							dlg.comboBoxStopBits.SelectedItem = stopBitsItem;
						}
						else
						{
							dlg.comboBoxStopBits.SelectedItem = (1).ToString();
						}
					}
					break;
			}

			// ---------------
			// dialog processing
			dlg.ShowDialog();
			// The form is hidden but not yet disposed, so its controls can still be read here.
			ResultCondition ret = dlg.locResultValue;
			if (ret == ResultCondition.Ok)
			{
				// On a parse failure TryParse stores 0 in the ref argument, so the caller receives
				// 0 along with the log entry. For example, the address "300" exceeds a byte and
				// yields 0.
				if (!Byte.TryParse(dlg.txtModbusAddress.Text, out busAddress))
				{
					Logger.LogError("wrong txtModbusAddress.Text field");
				}
				if (!UInt16.TryParse(dlg.txtTimeout.Text, out timeoutMs))
				{
					Logger.LogError("wrong txtTimeout.Text field");
				}
				if (!UInt16.TryParse(dlg.txtDelay.Text, out delayMs))
				{
					Logger.LogError("wrong txtDelay.Text field");
				}
				switch (dlg.locResource.TypeOfRes)
				{
					default:
						break;
					case ResourceType.Ethernet:
						if (dlg.optIpSimone.Checked)
						{
							ipType = IpAddressType.Simone;
						}
						else
						{
							ipType = IpAddressType.Explicit;
						}
						// Surrounding spaces are trimmed, but the address or name is not otherwise
						// checked.
						ipAddress = dlg.txtIpAddressOrName.Text.Trim();
						if (!UInt16.TryParse(dlg.txtTcpPort.Text, out tcpPort))
						{
							Logger.LogError("wrong txtTcpPort.Text field");
						}
						break;
					case ResourceType.Modem:
						phoneNumber = dlg.txtPhoneNumber.Text.Trim();
						break;
					case ResourceType.SerialPort:
						if ((dlg.locResource.Options & 1) == 0)
						{
							// The same Options test guarded the loading code, so each combo
							// already has a selection. Example: 19200, E and 2 are rebuilt as
							// "19200,8,E,2".
							string config = (string)dlg.comboBoxBaudRate.SelectedItem;
							config += ",8,"; // these 3 params are not yet managed in the dialog box, so don't modify them
							config += (string)dlg.comboBoxParity.SelectedItem;
							config += ",";
							config += (string)dlg.comboBoxStopBits.SelectedItem;
							dlg.locCommClient.SetCommResourceConfig(
								dlg.locResource.TypeOfRes, dlg.locResource.Name, config);
						}
						break;
				}
			}

			// ----------------------
			// dispose form & handles
			if (settings != null)
			{
				// Saved before Close and Dispose, while the form still holds its final bounds.
				settings.saveWindowInfos(dlg);
			}
			dlg.locCommClient = null;
			dlg.locResource = null;
			dlg.Close();
			dlg.Dispose();
			dlg = null;
			// -----------------------
			return ret;
		}

		private void OnForm_Closing(object sender, FormClosingEventArgs e)
		{
			// A close started by the user proceeds. Any other close is cancelled and becomes a
			// hide, so the form survives until execute disposes it.
			if (e.CloseReason != CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
		}

		private void butConfig_Click(object sender, EventArgs e)
		{
			showConfig();
		}

		private void OnOk_Click(object sender, EventArgs e)
		{
			// This is the only place the result becomes Ok; Cancel and other ways out leave the
			// Error default.
			locResultValue = ResultCondition.Ok;
			DialogResult = DialogResult.OK;
		}

		private void OnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		//---------------------------------------------------------

		private SelectAddressForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The common fields and OK/Cancel are always enabled. Each link group is visible and
		/// enabled only for its resource type, and the serial group is also hidden when Options bit
		/// 1 is set. The config button's visibility follows the caller's flag, but it is enabled
		/// only for a modem.
		/// </summary>
		private void enableControls()
		{
			lblModbusAddress.Enabled = true;
			txtModbusAddress.Enabled = true;
			lblTimeout.Enabled = true;
			txtTimeout.Enabled = true;
			lblDelay.Enabled = true;
			txtDelay.Enabled = true;
			// ethernet
			bool visible = (locResource.TypeOfRes == ResourceType.Ethernet);
			grpEthernet.Visible = visible;
			grpEthernet.Enabled = visible;
			optIpSimone.Enabled = visible;
			optIpExplicit.Enabled = visible;
			lblIpAddressOrName.Enabled = visible;
			txtIpAddressOrName.Enabled = visible;
			lblTcpPort.Enabled = visible;
			txtTcpPort.Enabled = visible;
			// modem
			visible = (locResource.TypeOfRes == ResourceType.Modem);
			grpModem.Visible = visible;
			grpModem.Enabled = visible;
			lblPhoneNumber.Enabled = visible;
			txtPhoneNumber.Enabled = visible;
			butConfig.Visible = locShowResConfigButton;
			butConfig.Enabled = visible;
			// serial port
			visible = (locResource.TypeOfRes == ResourceType.SerialPort);
			if (visible && ((locResource.Options & 1) != 0))
			{
				visible = false;
			}
			grpSerial.Visible = visible;
			grpSerial.Enabled = visible;
			labelBaudrate.Enabled = visible;
			comboBoxBaudRate.Enabled = visible;
			labelParity.Enabled = visible;
			comboBoxParity.Enabled = visible;
			labelStopBits.Enabled = visible;
			comboBoxStopBits.Enabled = visible;

			butCancel.Enabled = true;
			butOk.Enabled = true;
		}

		/// <summary>
		/// Disables the common fields, OK/Cancel and only the group matching the resource type, so
		/// nothing can be confirmed while an external configuration is running. Visibility is left
		/// unchanged.
		/// </summary>
		private void disableControls()
		{
			lblModbusAddress.Enabled = false;
			txtModbusAddress.Enabled = false;
			lblTimeout.Enabled = false;
			txtTimeout.Enabled = false;
			lblDelay.Enabled = false;
			txtDelay.Enabled = false;
			switch (locResource.TypeOfRes)
			{
				default:
					break;
				case ResourceType.Ethernet:
					grpEthernet.Enabled = false;
					optIpSimone.Enabled = false;
					optIpExplicit.Enabled = false;
					lblIpAddressOrName.Enabled = false;
					txtIpAddressOrName.Enabled = false;
					lblTcpPort.Enabled = false;
					txtTcpPort.Enabled = false;
					break;
				case ResourceType.Modem:
					grpModem.Enabled = false;
					lblPhoneNumber.Enabled = false;
					txtPhoneNumber.Enabled = false;
					butConfig.Enabled = false;
					break;
				case ResourceType.SerialPort:
					grpSerial.Enabled = false;
					labelBaudrate.Enabled = false;
					comboBoxBaudRate.Enabled = false;
					labelParity.Enabled = false;
					comboBoxParity.Enabled = false;
					labelStopBits.Enabled = false;
					comboBoxStopBits.Enabled = false;
					break;
			}
			butCancel.Enabled = false;
			butOk.Enabled = false;
		}

		/// <summary>
		/// Passes the current config string by ref to ConfigureTheResource with the owner handle,
		/// and stores the returned string only when that call reports Ok. enableControls then
		/// restores the enabled state in every case.
		/// </summary>
		private void showConfig()
		{
			if (locCommClient == null)
			{
				return;
			}
			string configString = locCommClient.GetCommResourceConfig(locResource.TypeOfRes, locResource.Name);
			disableControls();
			ResultCondition resultValue = locCommClient.ConfigureTheResource(
				locOwnerHandle,
				locResource.TypeOfRes, locResource.Name,
				ref configString);
			if (resultValue == ResultCondition.Ok)
			{
				locCommClient.SetCommResourceConfig(locResource.TypeOfRes, locResource.Name, configString);
			}
			enableControls();
		}

		//-------------------------------------
		private CommClient locCommClient;
		/// <summary>
		/// Its type and Options decide which group is shown and whether serial settings are
		/// exchanged. It is cleared in execute before disposal.
		/// </summary>
		private CommResource locResource;
		/// <summary>
		/// The main form's window handle, passed as the owner to ConfigureTheResource.
		/// </summary>
		private uint locOwnerHandle;
		/// <summary>
		/// Controls only the visibility of the config button; enabling it depends on the resource
		/// type.
		/// </summary>
		private bool locShowResConfigButton;
		/// <summary>
		/// Read by execute after ShowDialog returns.
		/// </summary>
		private ResultCondition locResultValue;

		//-------------------------------------
		protected override void Dispose(bool disposing)
		{
			// Releases the designer's component container, if one was created, before the base
			// disposal.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		//-------------------------------------
		// created by Designer
		private IContainer components;
		private System.Windows.Forms.Label lblModbusAddress;
		private BoardPrg4.UI.UserControls.EnhancedTextBox txtModbusAddress;
		private System.Windows.Forms.Button butCancel;
		private System.Windows.Forms.Button butOk;
		private System.Windows.Forms.RadioButton optIpExplicit;
		private System.Windows.Forms.RadioButton optIpSimone;
		private System.Windows.Forms.GroupBox grpEthernet;
		private System.Windows.Forms.Label lblTimeout;
		private System.Windows.Forms.Label lblDelay;
		private BoardPrg4.UI.UserControls.EnhancedTextBox txtTimeout;
		private BoardPrg4.UI.UserControls.EnhancedTextBox txtDelay;
		private BoardPrg4.UI.UserControls.EnhancedTextBox txtTcpPort;
		private System.Windows.Forms.Label lblTcpPort;
		private BoardPrg4.UI.UserControls.EnhancedTextBox txtIpAddressOrName;
		private System.Windows.Forms.Label lblIpAddressOrName;
		private System.Windows.Forms.GroupBox grpModem;
		private System.Windows.Forms.Button butConfig;
		private BoardPrg4.UI.UserControls.EnhancedTextBox txtPhoneNumber;
		private System.Windows.Forms.Label lblPhoneNumber;
		private System.Windows.Forms.GroupBox grpSerial;
		private System.Windows.Forms.Label labelStopBits;
		private System.Windows.Forms.Label labelParity;
		private System.Windows.Forms.Label labelBaudrate;
		private System.Windows.Forms.ComboBox comboBoxStopBits;
		private System.Windows.Forms.ComboBox comboBoxParity;
		private System.Windows.Forms.ComboBox comboBoxBaudRate;

		//-------------------------------------
		// Initialization




		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectAddressForm));
			this.lblModbusAddress = new System.Windows.Forms.Label();
			this.butCancel = new System.Windows.Forms.Button();
			this.butOk = new System.Windows.Forms.Button();
			this.optIpExplicit = new System.Windows.Forms.RadioButton();
			this.optIpSimone = new System.Windows.Forms.RadioButton();
			this.grpEthernet = new System.Windows.Forms.GroupBox();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.lblDelay = new System.Windows.Forms.Label();
			this.lblTcpPort = new System.Windows.Forms.Label();
			this.lblIpAddressOrName = new System.Windows.Forms.Label();
			this.grpModem = new System.Windows.Forms.GroupBox();
			this.lblPhoneNumber = new System.Windows.Forms.Label();
			this.butConfig = new System.Windows.Forms.Button();
			this.grpSerial = new System.Windows.Forms.GroupBox();
			this.comboBoxBaudRate = new System.Windows.Forms.ComboBox();
			this.comboBoxParity = new System.Windows.Forms.ComboBox();
			this.comboBoxStopBits = new System.Windows.Forms.ComboBox();
			this.labelBaudrate = new System.Windows.Forms.Label();
			this.labelParity = new System.Windows.Forms.Label();
			this.labelStopBits = new System.Windows.Forms.Label();
			this.txtPhoneNumber = new BoardPrg4.UI.UserControls.EnhancedTextBox();
			this.txtTcpPort = new BoardPrg4.UI.UserControls.EnhancedTextBox();
			this.txtIpAddressOrName = new BoardPrg4.UI.UserControls.EnhancedTextBox();
			this.txtDelay = new BoardPrg4.UI.UserControls.EnhancedTextBox();
			this.txtTimeout = new BoardPrg4.UI.UserControls.EnhancedTextBox();
			this.txtModbusAddress = new BoardPrg4.UI.UserControls.EnhancedTextBox();
			this.grpEthernet.SuspendLayout();
			this.grpModem.SuspendLayout();
			this.grpSerial.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblModbusAddress
			// 
			this.lblModbusAddress.Location = new System.Drawing.Point(15, 13);
			this.lblModbusAddress.Name = "lblModbusAddress";
			this.lblModbusAddress.Size = new System.Drawing.Size(174, 18);
			this.lblModbusAddress.TabIndex = 0;
			this.lblModbusAddress.Text = "lblModbusAddress";
			this.lblModbusAddress.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// butCancel
			// 
			this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butCancel.Image = ((System.Drawing.Image)(resources.GetObject("butCancel.Image")));
			this.butCancel.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.butCancel.Location = new System.Drawing.Point(427, 429);
			this.butCancel.Name = "butCancel";
			this.butCancel.Size = new System.Drawing.Size(94, 53);
			this.butCancel.TabIndex = 10;
			this.butCancel.Text = "butCancel";
			this.butCancel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.butCancel.UseVisualStyleBackColor = true;
			this.butCancel.Click += new System.EventHandler(this.OnCancel_Click);
			// 
			// butOk
			// 
			this.butOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.butOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.butOk.Image = ((System.Drawing.Image)(resources.GetObject("butOk.Image")));
			this.butOk.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.butOk.Location = new System.Drawing.Point(327, 429);
			this.butOk.Name = "butOk";
			this.butOk.Size = new System.Drawing.Size(94, 53);
			this.butOk.TabIndex = 9;
			this.butOk.Text = "butOk";
			this.butOk.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.butOk.UseVisualStyleBackColor = true;
			this.butOk.Click += new System.EventHandler(this.OnOk_Click);
			// 
			// optIpExplicit
			// 
			this.optIpExplicit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.optIpExplicit.AutoSize = true;
			this.optIpExplicit.Checked = true;
			this.optIpExplicit.Location = new System.Drawing.Point(421, 19);
			this.optIpExplicit.Name = "optIpExplicit";
			this.optIpExplicit.Size = new System.Drawing.Size(82, 17);
			this.optIpExplicit.TabIndex = 1;
			this.optIpExplicit.TabStop = true;
			this.optIpExplicit.Text = "optIpExplicit";
			this.optIpExplicit.UseVisualStyleBackColor = true;
			// 
			// optIpSimone
			// 
			this.optIpSimone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.optIpSimone.AutoSize = true;
			this.optIpSimone.Location = new System.Drawing.Point(248, 19);
			this.optIpSimone.Name = "optIpSimone";
			this.optIpSimone.Size = new System.Drawing.Size(84, 17);
			this.optIpSimone.TabIndex = 0;
			this.optIpSimone.Text = "optIpSimone";
			this.optIpSimone.UseVisualStyleBackColor = true;
			// 
			// grpEthernet
			// 
			this.grpEthernet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpEthernet.Controls.Add(this.txtTcpPort);
			this.grpEthernet.Controls.Add(this.lblTcpPort);
			this.grpEthernet.Controls.Add(this.txtIpAddressOrName);
			this.grpEthernet.Controls.Add(this.lblIpAddressOrName);
			this.grpEthernet.Controls.Add(this.optIpExplicit);
			this.grpEthernet.Controls.Add(this.optIpSimone);
			this.grpEthernet.Location = new System.Drawing.Point(12, 97);
			this.grpEthernet.Name = "grpEthernet";
			this.grpEthernet.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.grpEthernet.Size = new System.Drawing.Size(509, 103);
			this.grpEthernet.TabIndex = 6;
			this.grpEthernet.TabStop = false;
			this.grpEthernet.Text = "grpEthernet";
			this.grpEthernet.Visible = false;
			// 
			// lblTimeout
			// 
			this.lblTimeout.Location = new System.Drawing.Point(15, 39);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(174, 18);
			this.lblTimeout.TabIndex = 2;
			this.lblTimeout.Text = "lblTimeout";
			this.lblTimeout.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblDelay
			// 
			this.lblDelay.Location = new System.Drawing.Point(15, 65);
			this.lblDelay.Name = "lblDelay";
			this.lblDelay.Size = new System.Drawing.Size(174, 18);
			this.lblDelay.TabIndex = 4;
			this.lblDelay.Text = "lblDelay";
			this.lblDelay.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblTcpPort
			// 
			this.lblTcpPort.Location = new System.Drawing.Point(9, 71);
			this.lblTcpPort.Name = "lblTcpPort";
			this.lblTcpPort.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblTcpPort.Size = new System.Drawing.Size(162, 18);
			this.lblTcpPort.TabIndex = 4;
			this.lblTcpPort.Text = "lblTcpPort";
			this.lblTcpPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// lblIpAddressOrName
			// 
			this.lblIpAddressOrName.Location = new System.Drawing.Point(6, 45);
			this.lblIpAddressOrName.Name = "lblIpAddressOrName";
			this.lblIpAddressOrName.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblIpAddressOrName.Size = new System.Drawing.Size(166, 18);
			this.lblIpAddressOrName.TabIndex = 2;
			this.lblIpAddressOrName.Text = "lblIpAddressOrName";
			this.lblIpAddressOrName.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// grpModem
			// 
			this.grpModem.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpModem.Controls.Add(this.butConfig);
			this.grpModem.Controls.Add(this.txtPhoneNumber);
			this.grpModem.Controls.Add(this.lblPhoneNumber);
			this.grpModem.Location = new System.Drawing.Point(12, 206);
			this.grpModem.Name = "grpModem";
			this.grpModem.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.grpModem.Size = new System.Drawing.Size(509, 103);
			this.grpModem.TabIndex = 7;
			this.grpModem.TabStop = false;
			this.grpModem.Text = "grpModem";
			this.grpModem.Visible = false;
			// 
			// lblPhoneNumber
			// 
			this.lblPhoneNumber.Location = new System.Drawing.Point(6, 22);
			this.lblPhoneNumber.Name = "lblPhoneNumber";
			this.lblPhoneNumber.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.lblPhoneNumber.Size = new System.Drawing.Size(165, 18);
			this.lblPhoneNumber.TabIndex = 0;
			this.lblPhoneNumber.Text = "lblPhoneNumber";
			this.lblPhoneNumber.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// butConfig
			// 
			this.butConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.butConfig.Image = ((System.Drawing.Image)(resources.GetObject("butConfig.Image")));
			this.butConfig.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
			this.butConfig.Location = new System.Drawing.Point(409, 45);
			this.butConfig.Name = "butConfig";
			this.butConfig.Size = new System.Drawing.Size(94, 53);
			this.butConfig.TabIndex = 2;
			this.butConfig.Text = "butConfig";
			this.butConfig.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			this.butConfig.UseVisualStyleBackColor = true;
			this.butConfig.Click += new System.EventHandler(this.butConfig_Click);
			// 
			// grpSerial
			// 
			this.grpSerial.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.grpSerial.Controls.Add(this.labelStopBits);
			this.grpSerial.Controls.Add(this.labelParity);
			this.grpSerial.Controls.Add(this.labelBaudrate);
			this.grpSerial.Controls.Add(this.comboBoxStopBits);
			this.grpSerial.Controls.Add(this.comboBoxParity);
			this.grpSerial.Controls.Add(this.comboBoxBaudRate);
			this.grpSerial.Location = new System.Drawing.Point(12, 315);
			this.grpSerial.Name = "grpSerial";
			this.grpSerial.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.grpSerial.Size = new System.Drawing.Size(509, 102);
			this.grpSerial.TabIndex = 8;
			this.grpSerial.TabStop = false;
			this.grpSerial.Text = "grpSerial";
			this.grpSerial.Visible = false;
			// 
			// comboBoxBaudRate
			// 
			this.comboBoxBaudRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBaudRate.FormattingEnabled = true;
			this.comboBoxBaudRate.Items.AddRange(new object[] {
            "300",
            "600",
            "1200",
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
			this.comboBoxBaudRate.Location = new System.Drawing.Point(382, 19);
			this.comboBoxBaudRate.Name = "comboBoxBaudRate";
			this.comboBoxBaudRate.Size = new System.Drawing.Size(121, 21);
			this.comboBoxBaudRate.TabIndex = 1;
			// 
			// comboBoxParity
			// 
			this.comboBoxParity.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxParity.FormattingEnabled = true;
			this.comboBoxParity.Items.AddRange(new object[] {
            "N",
            "E",
            "O"});
			this.comboBoxParity.Location = new System.Drawing.Point(382, 46);
			this.comboBoxParity.Name = "comboBoxParity";
			this.comboBoxParity.Size = new System.Drawing.Size(121, 21);
			this.comboBoxParity.TabIndex = 3;
			// 
			// comboBoxStopBits
			// 
			this.comboBoxStopBits.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.comboBoxStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxStopBits.FormattingEnabled = true;
			this.comboBoxStopBits.Items.AddRange(new object[] {
            "1",
            "2"});
			this.comboBoxStopBits.Location = new System.Drawing.Point(382, 73);
			this.comboBoxStopBits.Name = "comboBoxStopBits";
			this.comboBoxStopBits.Size = new System.Drawing.Size(121, 21);
			this.comboBoxStopBits.TabIndex = 5;
			// 
			// labelBaudrate
			// 
			this.labelBaudrate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelBaudrate.Location = new System.Drawing.Point(12, 22);
			this.labelBaudrate.Name = "labelBaudrate";
			this.labelBaudrate.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.labelBaudrate.Size = new System.Drawing.Size(364, 18);
			this.labelBaudrate.TabIndex = 0;
			this.labelBaudrate.Text = "labelBaudrate";
			this.labelBaudrate.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelParity
			// 
			this.labelParity.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelParity.Location = new System.Drawing.Point(12, 49);
			this.labelParity.Name = "labelParity";
			this.labelParity.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.labelParity.Size = new System.Drawing.Size(364, 18);
			this.labelParity.TabIndex = 2;
			this.labelParity.Text = "labelParity";
			this.labelParity.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelStopBits
			// 
			this.labelStopBits.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelStopBits.Location = new System.Drawing.Point(12, 76);
			this.labelStopBits.Name = "labelStopBits";
			this.labelStopBits.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.labelStopBits.Size = new System.Drawing.Size(364, 18);
			this.labelStopBits.TabIndex = 4;
			this.labelStopBits.Text = "labelStopBits";
			this.labelStopBits.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtPhoneNumber
			// 
			this.txtPhoneNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtPhoneNumber.Location = new System.Drawing.Point(178, 19);
			this.txtPhoneNumber.Name = "txtPhoneNumber";
			this.txtPhoneNumber.Size = new System.Drawing.Size(325, 20);
			this.txtPhoneNumber.TabIndex = 1;
			// 
			// txtTcpPort
			// 
			this.txtTcpPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTcpPort.Location = new System.Drawing.Point(178, 68);
			this.txtTcpPort.Name = "txtTcpPort";
			this.txtTcpPort.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtTcpPort.Size = new System.Drawing.Size(325, 20);
			this.txtTcpPort.TabIndex = 5;
			// 
			// txtIpAddressOrName
			// 
			this.txtIpAddressOrName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtIpAddressOrName.CausesValidation = false;
			this.txtIpAddressOrName.Location = new System.Drawing.Point(178, 42);
			this.txtIpAddressOrName.Name = "txtIpAddressOrName";
			this.txtIpAddressOrName.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.txtIpAddressOrName.Size = new System.Drawing.Size(325, 20);
			this.txtIpAddressOrName.TabIndex = 3;
			// 
			// txtDelay
			// 
			this.txtDelay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtDelay.Location = new System.Drawing.Point(196, 62);
			this.txtDelay.Name = "txtDelay";
			this.txtDelay.Size = new System.Drawing.Size(325, 20);
			this.txtDelay.TabIndex = 5;
			// 
			// txtTimeout
			// 
			this.txtTimeout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTimeout.Location = new System.Drawing.Point(196, 36);
			this.txtTimeout.Name = "txtTimeout";
			this.txtTimeout.Size = new System.Drawing.Size(325, 20);
			this.txtTimeout.TabIndex = 3;
			// 
			// txtModbusAddress
			// 
			this.txtModbusAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtModbusAddress.Location = new System.Drawing.Point(196, 10);
			this.txtModbusAddress.Name = "txtModbusAddress";
			this.txtModbusAddress.Size = new System.Drawing.Size(325, 20);
			this.txtModbusAddress.TabIndex = 1;
			// 
			// SelectAddressForm
			// 
			this.AcceptButton = this.butOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.butCancel;
			this.ClientSize = new System.Drawing.Size(533, 494);
			this.Controls.Add(this.grpModem);
			this.Controls.Add(this.grpEthernet);
			this.Controls.Add(this.grpSerial);
			this.Controls.Add(this.txtDelay);
			this.Controls.Add(this.txtTimeout);
			this.Controls.Add(this.lblDelay);
			this.Controls.Add(this.lblTimeout);
			this.Controls.Add(this.butCancel);
			this.Controls.Add(this.butOk);
			this.Controls.Add(this.txtModbusAddress);
			this.Controls.Add(this.lblModbusAddress);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectAddressForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "frmSelectAddress";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnForm_Closing);
			this.grpEthernet.ResumeLayout(false);
			this.grpEthernet.PerformLayout();
			this.grpModem.ResumeLayout(false);
			this.grpModem.PerformLayout();
			this.grpSerial.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}


	//---------------------------------------------------------

}
