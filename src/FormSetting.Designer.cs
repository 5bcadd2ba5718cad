namespace SambaPOSExt
{
    partial class FormSetting
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelRegistryID = new System.Windows.Forms.Label();
            this.textBoxRegistryID = new System.Windows.Forms.TextBox();
            this.labelRegistryName = new System.Windows.Forms.Label();
            this.textBoxRegistryName = new System.Windows.Forms.TextBox();
            this.labelBusinessName = new System.Windows.Forms.Label();
            this.textBoxBusinessName = new System.Windows.Forms.TextBox();
            this.labelVendorName = new System.Windows.Forms.Label();
            this.textBoxVendorName = new System.Windows.Forms.TextBox();
            this.labelPairingCode = new System.Windows.Forms.Label();
            this.textBoxPairingCode = new System.Windows.Forms.TextBox();
            this.labelSmartPayUrl = new System.Windows.Forms.Label();
            this.textBoxSmartPayUrl = new System.Windows.Forms.TextBox();
            this.labelTransactionTimeout = new System.Windows.Forms.Label();
            this.textBoxTransactionTimeout = new System.Windows.Forms.TextBox();
            this.checkBoxLiveMode = new System.Windows.Forms.CheckBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelRegistryID
            // 
            this.labelRegistryID.AutoSize = true;
            this.labelRegistryID.Location = new System.Drawing.Point(12, 18);
            this.labelRegistryID.Name = "labelRegistryID";
            this.labelRegistryID.Text = "Registry ID";
            // 
            // textBoxRegistryID
            // 
            this.textBoxRegistryID.Location = new System.Drawing.Point(170, 15);
            this.textBoxRegistryID.Name = "textBoxRegistryID";
            this.textBoxRegistryID.Size = new System.Drawing.Size(250, 22);
            this.textBoxRegistryID.TabIndex = 0;
            // 
            // labelRegistryName
            // 
            this.labelRegistryName.AutoSize = true;
            this.labelRegistryName.Location = new System.Drawing.Point(12, 52);
            this.labelRegistryName.Name = "labelRegistryName";
            this.labelRegistryName.Text = "Registry Name";
            // 
            // textBoxRegistryName
            // 
            this.textBoxRegistryName.Location = new System.Drawing.Point(170, 49);
            this.textBoxRegistryName.Name = "textBoxRegistryName";
            this.textBoxRegistryName.Size = new System.Drawing.Size(250, 22);
            this.textBoxRegistryName.TabIndex = 1;
            // 
            // labelBusinessName
            // 
            this.labelBusinessName.AutoSize = true;
            this.labelBusinessName.Location = new System.Drawing.Point(12, 86);
            this.labelBusinessName.Name = "labelBusinessName";
            this.labelBusinessName.Text = "Business Name";
            // 
            // textBoxBusinessName
            // 
            this.textBoxBusinessName.Location = new System.Drawing.Point(170, 83);
            this.textBoxBusinessName.Name = "textBoxBusinessName";
            this.textBoxBusinessName.Size = new System.Drawing.Size(250, 22);
            this.textBoxBusinessName.TabIndex = 2;
            // 
            // labelVendorName
            // 
            this.labelVendorName.AutoSize = true;
            this.labelVendorName.Location = new System.Drawing.Point(12, 120);
            this.labelVendorName.Name = "labelVendorName";
            this.labelVendorName.Text = "Vendor Name";
            // 
            // textBoxVendorName
            // 
            this.textBoxVendorName.Location = new System.Drawing.Point(170, 117);
            this.textBoxVendorName.Name = "textBoxVendorName";
            this.textBoxVendorName.Size = new System.Drawing.Size(250, 22);
            this.textBoxVendorName.TabIndex = 3;
            // 
            // labelPairingCode
            // 
            this.labelPairingCode.AutoSize = true;
            this.labelPairingCode.Location = new System.Drawing.Point(12, 154);
            this.labelPairingCode.Name = "labelPairingCode";
            this.labelPairingCode.Text = "Pairing Code";
            // 
            // textBoxPairingCode
            // 
            this.textBoxPairingCode.Location = new System.Drawing.Point(170, 151);
            this.textBoxPairingCode.Name = "textBoxPairingCode";
            this.textBoxPairingCode.Size = new System.Drawing.Size(250, 22);
            this.textBoxPairingCode.TabIndex = 4;
            // 
            // labelSmartPayUrl
            // 
            this.labelSmartPayUrl.AutoSize = true;
            this.labelSmartPayUrl.Location = new System.Drawing.Point(12, 188);
            this.labelSmartPayUrl.Name = "labelSmartPayUrl";
            this.labelSmartPayUrl.Text = "SmartPay URL";
            // 
            // textBoxSmartPayUrl
            // 
            this.textBoxSmartPayUrl.Location = new System.Drawing.Point(170, 185);
            this.textBoxSmartPayUrl.Name = "textBoxSmartPayUrl";
            this.textBoxSmartPayUrl.Size = new System.Drawing.Size(250, 22);
            this.textBoxSmartPayUrl.TabIndex = 5;
            // 
            // labelTransactionTimeout
            // 
            this.labelTransactionTimeout.AutoSize = true;
            this.labelTransactionTimeout.Location = new System.Drawing.Point(12, 222);
            this.labelTransactionTimeout.Name = "labelTransactionTimeout";
            this.labelTransactionTimeout.Text = "Transaction Timeout (s)";
            // 
            // textBoxTransactionTimeout
            // 
            this.textBoxTransactionTimeout.Location = new System.Drawing.Point(170, 219);
            this.textBoxTransactionTimeout.Name = "textBoxTransactionTimeout";
            this.textBoxTransactionTimeout.Size = new System.Drawing.Size(250, 22);
            this.textBoxTransactionTimeout.TabIndex = 6;
            // 
            // checkBoxLiveMode
            // 
            this.checkBoxLiveMode.AutoSize = true;
            this.checkBoxLiveMode.Location = new System.Drawing.Point(170, 253);
            this.checkBoxLiveMode.Name = "checkBoxLiveMode";
            this.checkBoxLiveMode.TabIndex = 7;
            this.checkBoxLiveMode.Text = "Live Mode";
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(320, 287);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(100, 32);
            this.buttonSave.TabIndex = 8;
            this.buttonSave.Text = "Save";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // FormSetting
            // 
            this.AcceptButton = this.buttonSave;
            this.ClientSize = new System.Drawing.Size(434, 333);
            this.Controls.Add(this.labelRegistryID);
            this.Controls.Add(this.textBoxRegistryID);
            this.Controls.Add(this.labelRegistryName);
            this.Controls.Add(this.textBoxRegistryName);
            this.Controls.Add(this.labelBusinessName);
            this.Controls.Add(this.textBoxBusinessName);
            this.Controls.Add(this.labelVendorName);
            this.Controls.Add(this.textBoxVendorName);
            this.Controls.Add(this.labelPairingCode);
            this.Controls.Add(this.textBoxPairingCode);
            this.Controls.Add(this.labelSmartPayUrl);
            this.Controls.Add(this.textBoxSmartPayUrl);
            this.Controls.Add(this.labelTransactionTimeout);
            this.Controls.Add(this.textBoxTransactionTimeout);
            this.Controls.Add(this.checkBoxLiveMode);
            this.Controls.Add(this.buttonSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FormSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Setting";
            this.Load += new System.EventHandler(this.FormSetting_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelRegistryID;
        private System.Windows.Forms.TextBox textBoxRegistryID;
        private System.Windows.Forms.Label labelRegistryName;
        private System.Windows.Forms.TextBox textBoxRegistryName;
        private System.Windows.Forms.Label labelBusinessName;
        private System.Windows.Forms.TextBox textBoxBusinessName;
        private System.Windows.Forms.Label labelVendorName;
        private System.Windows.Forms.TextBox textBoxVendorName;
        private System.Windows.Forms.Label labelPairingCode;
        private System.Windows.Forms.TextBox textBoxPairingCode;
        private System.Windows.Forms.Label labelSmartPayUrl;
        private System.Windows.Forms.TextBox textBoxSmartPayUrl;
        private System.Windows.Forms.Label labelTransactionTimeout;
        private System.Windows.Forms.TextBox textBoxTransactionTimeout;
        private System.Windows.Forms.CheckBox checkBoxLiveMode;
        private System.Windows.Forms.Button buttonSave;
    }
}
