namespace FenreMex
{
	partial class SelectAddressForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if( disposing && (components != null) ) components.Dispose();
			base.Dispose( disposing );
		}

		#region Codice generato da Progettazione Windows Form

		private void InitializeComponent()
		{
            this.lblModbusAddress = new System.Windows.Forms.Label();
            this.txtModbusAddress = new System.Windows.Forms.TextBox();
            this.butCancel = new System.Windows.Forms.Button();
            this.butOk = new System.Windows.Forms.Button();
            this.txtPhoneNumber = new System.Windows.Forms.TextBox();
            this.lblPhoneNumber = new System.Windows.Forms.Label();
            this.optIpExplicit = new System.Windows.Forms.RadioButton();
            this.optIpSimone = new System.Windows.Forms.RadioButton();
            this.optIpTunnel = new System.Windows.Forms.RadioButton();
            this.grpEthernet = new System.Windows.Forms.GroupBox();
            this.txtTcpPort = new System.Windows.Forms.TextBox();
            this.lblTcpPort = new System.Windows.Forms.Label();
            this.txtIpAddressOrName = new System.Windows.Forms.TextBox();
            this.lblIpAddressOrName = new System.Windows.Forms.Label();
            this.lblTimeout = new System.Windows.Forms.Label();
            this.lblDelay = new System.Windows.Forms.Label();
            this.txtTimeout = new System.Windows.Forms.TextBox();
            this.txtDelay = new System.Windows.Forms.TextBox();
            this.grpEthernet.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblModbusAddress
            // 
            this.lblModbusAddress.Location = new System.Drawing.Point(13, 67);
            this.lblModbusAddress.Name = "lblModbusAddress";
            this.lblModbusAddress.Size = new System.Drawing.Size(177, 18);
            this.lblModbusAddress.TabIndex = 4;
            this.lblModbusAddress.Text = "lblModbusAddress";
            this.lblModbusAddress.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtModbusAddress
            // 
            this.txtModbusAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtModbusAddress.Location = new System.Drawing.Point(196, 64);
            this.txtModbusAddress.Name = "txtModbusAddress";
            this.txtModbusAddress.Size = new System.Drawing.Size(217, 20);
            this.txtModbusAddress.TabIndex = 5;
            this.txtModbusAddress.Enter += new System.EventHandler(this.txtModbusAddress_Enter);
            // 
            // butCancel
            // 
            this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.Location = new System.Drawing.Point(338, 229);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(75, 23);
            this.butCancel.TabIndex = 17;
            this.butCancel.Text = "butCancel";
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new System.EventHandler(this.OnCancel_Click);
            // 
            // butOk
            // 
            this.butOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butOk.Location = new System.Drawing.Point(257, 229);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(75, 23);
            this.butOk.TabIndex = 16;
            this.butOk.Text = "butOk";
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.OnOk_Click);
            // 
            // txtPhoneNumber
            // 
            this.txtPhoneNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPhoneNumber.Location = new System.Drawing.Point(196, 90);
            this.txtPhoneNumber.Name = "txtPhoneNumber";
            this.txtPhoneNumber.Size = new System.Drawing.Size(217, 20);
            this.txtPhoneNumber.TabIndex = 7;
            this.txtPhoneNumber.Visible = false;
            this.txtPhoneNumber.Enter += new System.EventHandler(this.txtPhoneNumber_Enter);
            // 
            // lblPhoneNumber
            // 
            this.lblPhoneNumber.Location = new System.Drawing.Point(13, 90);
            this.lblPhoneNumber.Name = "lblPhoneNumber";
            this.lblPhoneNumber.Size = new System.Drawing.Size(177, 18);
            this.lblPhoneNumber.TabIndex = 6;
            this.lblPhoneNumber.Text = "lblPhoneNumber";
            this.lblPhoneNumber.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblPhoneNumber.Visible = false;
            // 
            // optIpExplicit
            // 
            this.optIpExplicit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.optIpExplicit.AutoSize = true;
            this.optIpExplicit.Checked = true;
            this.optIpExplicit.Location = new System.Drawing.Point(311, 19);
            this.optIpExplicit.Name = "optIpExplicit";
            this.optIpExplicit.Size = new System.Drawing.Size(82, 17);
            this.optIpExplicit.TabIndex = 11;
            this.optIpExplicit.TabStop = true;
            this.optIpExplicit.Text = "optIpExplicit";
            this.optIpExplicit.UseVisualStyleBackColor = true;
            // 
            // optIpSimone
            // 
            this.optIpSimone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.optIpSimone.AutoSize = true;
            this.optIpSimone.Location = new System.Drawing.Point(207, 19);
            this.optIpSimone.Name = "optIpSimone";
            this.optIpSimone.Size = new System.Drawing.Size(84, 17);
            this.optIpSimone.TabIndex = 10;
            this.optIpSimone.Text = "optIpSimone";
            this.optIpSimone.UseVisualStyleBackColor = true;
            // 
            // optIpTunnel
            // 
            this.optIpTunnel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.optIpTunnel.AutoSize = true;
            this.optIpTunnel.Location = new System.Drawing.Point(96, 19);
            this.optIpTunnel.Name = "optIpTunnel";
            this.optIpTunnel.Size = new System.Drawing.Size(82, 17);
            this.optIpTunnel.TabIndex = 9;
            this.optIpTunnel.Text = "optIpTunnel";
            this.optIpTunnel.UseVisualStyleBackColor = true;
            this.optIpTunnel.Visible = false;
            // 
            // grpEthernet
            // 
            this.grpEthernet.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpEthernet.Controls.Add(this.optIpExplicit);
            this.grpEthernet.Controls.Add(this.optIpSimone);
            this.grpEthernet.Controls.Add(this.optIpTunnel);
            this.grpEthernet.Location = new System.Drawing.Point(12, 116);
            this.grpEthernet.Name = "grpEthernet";
            this.grpEthernet.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.grpEthernet.Size = new System.Drawing.Size(399, 49);
            this.grpEthernet.TabIndex = 8;
            this.grpEthernet.TabStop = false;
            this.grpEthernet.Text = "grpEthernet";
            this.grpEthernet.Visible = false;
            // 
            // txtTcpPort
            // 
            this.txtTcpPort.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTcpPort.Location = new System.Drawing.Point(196, 197);
            this.txtTcpPort.Name = "txtTcpPort";
            this.txtTcpPort.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtTcpPort.Size = new System.Drawing.Size(217, 20);
            this.txtTcpPort.TabIndex = 15;
            this.txtTcpPort.Visible = false;
            this.txtTcpPort.Enter += new System.EventHandler(this.txtTcpPort_Enter);
            // 
            // lblTcpPort
            // 
            this.lblTcpPort.Location = new System.Drawing.Point(9, 197);
            this.lblTcpPort.Name = "lblTcpPort";
            this.lblTcpPort.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblTcpPort.Size = new System.Drawing.Size(181, 18);
            this.lblTcpPort.TabIndex = 14;
            this.lblTcpPort.Text = "lblTcpPort";
            this.lblTcpPort.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblTcpPort.Visible = false;
            // 
            // txtIpAddressOrName
            // 
            this.txtIpAddressOrName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtIpAddressOrName.CausesValidation = false;
            this.txtIpAddressOrName.Location = new System.Drawing.Point(196, 171);
            this.txtIpAddressOrName.Name = "txtIpAddressOrName";
            this.txtIpAddressOrName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txtIpAddressOrName.Size = new System.Drawing.Size(217, 20);
            this.txtIpAddressOrName.TabIndex = 13;
            this.txtIpAddressOrName.Visible = false;
            this.txtIpAddressOrName.Enter += new System.EventHandler(this.txtIpAddressOrName_Enter);
            // 
            // lblIpAddressOrName
            // 
            this.lblIpAddressOrName.Location = new System.Drawing.Point(9, 171);
            this.lblIpAddressOrName.Name = "lblIpAddressOrName";
            this.lblIpAddressOrName.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblIpAddressOrName.Size = new System.Drawing.Size(181, 18);
            this.lblIpAddressOrName.TabIndex = 12;
            this.lblIpAddressOrName.Text = "lblIpAddressOrName";
            this.lblIpAddressOrName.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.lblIpAddressOrName.Visible = false;
            // 
            // lblTimeout
            // 
            this.lblTimeout.Location = new System.Drawing.Point(12, 9);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.Size = new System.Drawing.Size(177, 18);
            this.lblTimeout.TabIndex = 0;
            this.lblTimeout.Text = "lblTimeout";
            this.lblTimeout.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblDelay
            // 
            this.lblDelay.Location = new System.Drawing.Point(12, 35);
            this.lblDelay.Name = "lblDelay";
            this.lblDelay.Size = new System.Drawing.Size(177, 18);
            this.lblDelay.TabIndex = 2;
            this.lblDelay.Text = "lblDelay";
            this.lblDelay.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // txtTimeout
            // 
            this.txtTimeout.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTimeout.Location = new System.Drawing.Point(194, 6);
            this.txtTimeout.Name = "txtTimeout";
            this.txtTimeout.Size = new System.Drawing.Size(217, 20);
            this.txtTimeout.TabIndex = 1;
            this.txtTimeout.Enter += new System.EventHandler(this.txtTimeout_Enter);
            // 
            // txtDelay
            // 
            this.txtDelay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDelay.Location = new System.Drawing.Point(194, 32);
            this.txtDelay.Name = "txtDelay";
            this.txtDelay.Size = new System.Drawing.Size(217, 20);
            this.txtDelay.TabIndex = 3;
            this.txtDelay.Enter += new System.EventHandler(this.txtDelay_Enter);
            // 
            // SelectAddressForm
            // 
            this.AcceptButton = this.butOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ClientSize = new System.Drawing.Size(425, 264);
            this.Controls.Add(this.txtDelay);
            this.Controls.Add(this.txtTimeout);
            this.Controls.Add(this.lblDelay);
            this.Controls.Add(this.lblTimeout);
            this.Controls.Add(this.txtTcpPort);
            this.Controls.Add(this.lblTcpPort);
            this.Controls.Add(this.txtIpAddressOrName);
            this.Controls.Add(this.lblIpAddressOrName);
            this.Controls.Add(this.grpEthernet);
            this.Controls.Add(this.txtPhoneNumber);
            this.Controls.Add(this.lblPhoneNumber);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.txtModbusAddress);
            this.Controls.Add(this.lblModbusAddress);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectAddressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "frmSelectAddress";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnForm_Closing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnForm_Closed);
            this.grpEthernet.ResumeLayout(false);
            this.grpEthernet.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

		private System.Windows.Forms.Label		lblModbusAddress;
		private System.Windows.Forms.TextBox		txtModbusAddress;
		private System.Windows.Forms.Button		butCancel;
		private System.Windows.Forms.Button		butOk;
		private System.Windows.Forms.TextBox		txtPhoneNumber;
		private System.Windows.Forms.Label			lblPhoneNumber;
		private System.Windows.Forms.RadioButton	optIpExplicit;
		private System.Windows.Forms.RadioButton	optIpSimone;
		private System.Windows.Forms.RadioButton	optIpTunnel;
		private System.Windows.Forms.GroupBox		grpEthernet;
		private System.Windows.Forms.TextBox		txtTcpPort;
		private System.Windows.Forms.Label			lblTcpPort;
		private System.Windows.Forms.TextBox		txtIpAddressOrName;
		private System.Windows.Forms.Label			lblIpAddressOrName;
		private System.Windows.Forms.Label			lblTimeout;
		private System.Windows.Forms.Label			lblDelay;
		private System.Windows.Forms.TextBox		txtTimeout;
		private System.Windows.Forms.TextBox		txtDelay;
	}
}
