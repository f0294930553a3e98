namespace BoardPrg4.Biz.Comm.UI
{
	partial class SelectCommResourceForm
	{
		/// <summary>
		/// Variabile di progettazione necessaria.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Pulire le risorse in uso.
		/// </summary>
		/// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
		protected override void Dispose(bool disposing)
		{
			if( disposing && (components != null) ) components.Dispose();
			base.Dispose( disposing );
		}

		#region Codice generato da Progettazione Windows Form

		/// <summary>
		/// Metodo necessario per il supporto della finestra di progettazione. Non modificare 
		/// il contenuto di questo metodo con l'editor di codice.
		/// </summary>
		private void InitializeComponent()
		{
            this.butConfig = new System.Windows.Forms.Button();
            this.butOk = new System.Windows.Forms.Button();
            this.butCancel = new System.Windows.Forms.Button();
            this.lvResources = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // butConfig
            // 
            this.butConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.butConfig.Location = new System.Drawing.Point(12, 228);
            this.butConfig.Name = "butConfig";
            this.butConfig.Size = new System.Drawing.Size(75, 23);
            this.butConfig.TabIndex = 1;
            this.butConfig.Text = "butConfig";
            this.butConfig.UseVisualStyleBackColor = true;
            this.butConfig.Click += new System.EventHandler(this.OnConfig_Click);
            // 
            // butOk
            // 
            this.butOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butOk.Location = new System.Drawing.Point(238, 228);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(75, 23);
            this.butOk.TabIndex = 2;
            this.butOk.Text = "butOk";
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.OnOk_Click);
            // 
            // butCancel
            // 
            this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.Location = new System.Drawing.Point(319, 228);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(75, 23);
            this.butCancel.TabIndex = 3;
            this.butCancel.Text = "butCancel";
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new System.EventHandler(this.OnCancel_Click);
            // 
            // lvResources
            // 
            this.lvResources.CheckOnClick = true;
            this.lvResources.FormattingEnabled = true;
            this.lvResources.Location = new System.Drawing.Point(12, 12);
            this.lvResources.Name = "lvResources";
            this.lvResources.Size = new System.Drawing.Size(382, 199);
            this.lvResources.Sorted = true;
            this.lvResources.TabIndex = 4;
            this.lvResources.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnlvResources_ItemCheck);
            // 
            // SelectCommResourceForm
            // 
            this.AcceptButton = this.butOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancel;
            this.ClientSize = new System.Drawing.Size(406, 263);
            this.Controls.Add(this.lvResources);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.butConfig);
            this.Name = "SelectCommResourceForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnForm_Closing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnForm_Closed);
            this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button butConfig;
		private System.Windows.Forms.Button butOk;
		private System.Windows.Forms.Button butCancel;
		private System.Windows.Forms.CheckedListBox lvResources;

	}
}
