using System;
using System.Windows.Forms;
using System.Drawing;

namespace SambaPOSExt
{
    partial class FormMain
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
            this.components = new System.ComponentModel.Container();
            this.textBoxDetail = new System.Windows.Forms.TextBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxAdjust = new System.Windows.Forms.TextBox();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.buttonCancel = new SambaPasyment.RoundButton();
            this.buttonSetting = new SambaPasyment.RoundButton();
            this.buttonRefund = new SambaPasyment.RoundButton();
            this.buttonPurchase = new SambaPasyment.RoundButton();
            this.SuspendLayout();
            // 
            // textBoxDetail
            // 
            this.textBoxDetail.BackColor = System.Drawing.Color.White;
            this.textBoxDetail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.textBoxDetail.Enabled = false;
            this.textBoxDetail.Font = new System.Drawing.Font("Segoe UI", 13.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxDetail.Location = new System.Drawing.Point(12, 12);
            this.textBoxDetail.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.textBoxDetail.Multiline = true;
            this.textBoxDetail.Name = "textBoxDetail";
            this.textBoxDetail.Size = new System.Drawing.Size(357, 169);
            this.textBoxDetail.TabIndex = 4;
            // 
            // timer1
            // 
            this.timer1.Interval = 2500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 13.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(9, 193);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(194, 29);
            this.label1.TabIndex = 8;
            this.label1.Text = "Adjusted Amount";
            // 
            // textBoxAdjust
            // 
            this.textBoxAdjust.Font = new System.Drawing.Font("Segoe UI", 13.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxAdjust.Location = new System.Drawing.Point(251, 188);
            this.textBoxAdjust.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.textBoxAdjust.Name = "textBoxAdjust";
            this.textBoxAdjust.Size = new System.Drawing.Size(115, 34);
            this.textBoxAdjust.TabIndex = 9;
            this.textBoxAdjust.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxAdjust.TextChanged += new System.EventHandler(this.textBoxAdjust_TextChanged);
            // 
            // timer2
            // 
            this.timer2.Interval = 30000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = System.Drawing.Color.White;
            this.buttonCancel.CornerRadius = 30;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCancel.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonCancel.Location = new System.Drawing.Point(195, 356);
            this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(175, 59);
            this.buttonCancel.TabIndex = 10;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonSetting
            // 
            this.buttonSetting.BackColor = System.Drawing.Color.White;
            this.buttonSetting.CornerRadius = 30;
            this.buttonSetting.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonSetting.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSetting.Location = new System.Drawing.Point(12, 356);
            this.buttonSetting.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonSetting.Name = "buttonSetting";
            this.buttonSetting.Size = new System.Drawing.Size(175, 59);
            this.buttonSetting.TabIndex = 7;
            this.buttonSetting.Text = "Setting";
            this.buttonSetting.UseVisualStyleBackColor = true;
            this.buttonSetting.Click += new System.EventHandler(this.buttonSetting_Click);
            // 
            // buttonRefund
            // 
            this.buttonRefund.BackColor = System.Drawing.Color.White;
            this.buttonRefund.CornerRadius = 30;
            this.buttonRefund.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonRefund.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonRefund.ForeColor = System.Drawing.Color.White;
            this.buttonRefund.Location = new System.Drawing.Point(15, 292);
            this.buttonRefund.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonRefund.Name = "buttonRefund";
            this.buttonRefund.Size = new System.Drawing.Size(355, 59);
            this.buttonRefund.TabIndex = 6;
            this.buttonRefund.Text = "Refund";
            this.buttonRefund.UseVisualStyleBackColor = false;
            this.buttonRefund.Click += new System.EventHandler(this.buttonRefund_Click_1);
            // 
            // buttonPurchase
            // 
            this.buttonPurchase.BackColor = System.Drawing.Color.White;
            this.buttonPurchase.CornerRadius = 30;
            this.buttonPurchase.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonPurchase.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonPurchase.ForeColor = System.Drawing.Color.White;
            this.buttonPurchase.Location = new System.Drawing.Point(12, 228);
            this.buttonPurchase.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonPurchase.Name = "buttonPurchase";
            this.buttonPurchase.Size = new System.Drawing.Size(357, 59);
            this.buttonPurchase.TabIndex = 5;
            this.buttonPurchase.Text = "Purchase";
            this.buttonPurchase.UseVisualStyleBackColor = false;
            this.buttonPurchase.Click += new System.EventHandler(this.buttonPurchase_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(383, 422);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.textBoxAdjust);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonSetting);
            this.Controls.Add(this.buttonRefund);
            this.Controls.Add(this.buttonPurchase);
            this.Controls.Add(this.textBoxDetail);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BELVOZA Payment";
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Shown += new System.EventHandler(this.FormMain_Shown);
            this.Resize += new System.EventHandler(this.FormMain_Resize);
            this.Validated += new System.EventHandler(this.FormMain_Validated);
            this.ResumeLayout(false);
            this.PerformLayout();

            BackColor = ColorTranslator.FromHtml("#F3F4F6");

            buttonPurchase.BackColor = ColorTranslator.FromHtml("#2563EB");
            buttonPurchase.ForeColor = ColorTranslator.FromHtml("#FFFFFF");
            buttonPurchase.FlatStyle = FlatStyle.Flat;
            buttonPurchase.UseVisualStyleBackColor = false;

            buttonRefund.BackColor = ColorTranslator.FromHtml("#DC2626");
            buttonRefund.ForeColor = ColorTranslator.FromHtml("#FFFFFF");
            buttonRefund.FlatStyle = FlatStyle.Flat;
            buttonRefund.UseVisualStyleBackColor = false;

            buttonSetting.BackColor = ColorTranslator.FromHtml("#E5E7EB");
            buttonSetting.ForeColor = ColorTranslator.FromHtml("#1F2937");
            buttonSetting.FlatStyle = FlatStyle.Flat;
            buttonSetting.UseVisualStyleBackColor = false;

            buttonCancel.BackColor = ColorTranslator.FromHtml("#E5E7EB");
            buttonCancel.ForeColor = ColorTranslator.FromHtml("#1F2937");
            buttonCancel.FlatStyle = FlatStyle.Flat;
            buttonCancel.UseVisualStyleBackColor = false;

            buttonPurchase.BackColor = ColorTranslator.FromHtml("#4C1D95");
            buttonPurchase.ForeColor = ColorTranslator.FromHtml("#FFFFFF");
            buttonPurchase.Text = "Purchase";
            buttonPurchase.Font = new Font(buttonPurchase.Font, FontStyle.Bold);

            buttonRefund.BackColor = ColorTranslator.FromHtml("#F5B700");
            buttonRefund.ForeColor = ColorTranslator.FromHtml("#1F2937");
            buttonRefund.Text = "Refund";
            buttonRefund.Font = new Font(buttonRefund.Font, FontStyle.Bold);

            buttonSetting.BackColor = ColorTranslator.FromHtml("#E5E7EB");
            buttonSetting.ForeColor = ColorTranslator.FromHtml("#1F2937");
            buttonSetting.Text = "Setting";

            buttonCancel.BackColor = ColorTranslator.FromHtml("#E5E7EB");
            buttonCancel.ForeColor = ColorTranslator.FromHtml("#1F2937");

        }

        #endregion
        SambaPasyment.RoundButton buttonCancel;
        System.ComponentModel.BackgroundWorker backgroundWorker1;

        // Set by the first SaveLogs or UpdateTransaction; later calls write nothing.
        bool resultFinalized = false;
        // Set when Purchase is clicked, so a second click is ignored.
        bool purchaseInFlight = false;
    }
}
