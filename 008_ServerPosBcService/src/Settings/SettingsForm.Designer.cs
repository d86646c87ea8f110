namespace ServerPosBcService.Settings
{
	partial class SettingsForm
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
			this.groupBoxLocalCashProfile = new System.Windows.Forms.GroupBox();
			this.ctlCashierPsw = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.buttonBankTerminalSetting = new System.Windows.Forms.Button();
			this.buttonPrinterSetting = new System.Windows.Forms.Button();
			this.ctlBankTerminalInfo = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.ctlPrinterInfo = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.ctlSystemId = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.ctlSareaId = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.ctlCashDeskProfile = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.ctlServerPort = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.buttonBonusTerminalSetting = new System.Windows.Forms.Button();
			this.ctlBonusTerminalInfo = new System.Windows.Forms.TextBox();
			this.buttonDeleteBonusTreminal = new System.Windows.Forms.Button();
			this.groupBoxLocalCashProfile.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxLocalCashProfile
			// 
			this.groupBoxLocalCashProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBoxLocalCashProfile.Controls.Add(this.buttonDeleteBonusTreminal);
			this.groupBoxLocalCashProfile.Controls.Add(this.buttonBonusTerminalSetting);
			this.groupBoxLocalCashProfile.Controls.Add(this.ctlBonusTerminalInfo);
			this.groupBoxLocalCashProfile.Controls.Add(this.label7);
			this.groupBoxLocalCashProfile.Controls.Add(this.ctlCashierPsw);
			this.groupBoxLocalCashProfile.Controls.Add(this.label6);
			this.groupBoxLocalCashProfile.Controls.Add(this.buttonBankTerminalSetting);
			this.groupBoxLocalCashProfile.Controls.Add(this.buttonPrinterSetting);
			this.groupBoxLocalCashProfile.Controls.Add(this.ctlBankTerminalInfo);
			this.groupBoxLocalCashProfile.Controls.Add(this.label5);
			this.groupBoxLocalCashProfile.Controls.Add(this.ctlPrinterInfo);
			this.groupBoxLocalCashProfile.Controls.Add(this.label4);
			this.groupBoxLocalCashProfile.Controls.Add(this.ctlSystemId);
			this.groupBoxLocalCashProfile.Controls.Add(this.label3);
			this.groupBoxLocalCashProfile.Controls.Add(this.ctlSareaId);
			this.groupBoxLocalCashProfile.Controls.Add(this.label2);
			this.groupBoxLocalCashProfile.Controls.Add(this.ctlCashDeskProfile);
			this.groupBoxLocalCashProfile.Controls.Add(this.label1);
			this.groupBoxLocalCashProfile.Controls.Add(this.ctlServerPort);
			this.groupBoxLocalCashProfile.Controls.Add(this.label9);
			this.groupBoxLocalCashProfile.Location = new System.Drawing.Point(12, 12);
			this.groupBoxLocalCashProfile.Name = "groupBoxLocalCashProfile";
			this.groupBoxLocalCashProfile.Size = new System.Drawing.Size(391, 231);
			this.groupBoxLocalCashProfile.TabIndex = 2;
			this.groupBoxLocalCashProfile.TabStop = false;
			// 
			// ctlCashierPsw
			// 
			this.ctlCashierPsw.Location = new System.Drawing.Point(215, 118);
			this.ctlCashierPsw.Name = "ctlCashierPsw";
			this.ctlCashierPsw.PasswordChar = '*';
			this.ctlCashierPsw.Size = new System.Drawing.Size(170, 20);
			this.ctlCashierPsw.TabIndex = 4;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(6, 121);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(93, 13);
			this.label6.TabIndex = 13;
			this.label6.Text = "Пароль кассира:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// buttonBankTerminalSetting
			// 
			this.buttonBankTerminalSetting.Location = new System.Drawing.Point(355, 170);
			this.buttonBankTerminalSetting.Name = "buttonBankTerminalSetting";
			this.buttonBankTerminalSetting.Size = new System.Drawing.Size(30, 20);
			this.buttonBankTerminalSetting.TabIndex = 6;
			this.buttonBankTerminalSetting.Text = "...";
			this.buttonBankTerminalSetting.UseVisualStyleBackColor = true;
			this.buttonBankTerminalSetting.Click += new System.EventHandler(this.buttonBankTerminalSetting_Click);
			// 
			// buttonPrinterSetting
			// 
			this.buttonPrinterSetting.Location = new System.Drawing.Point(355, 144);
			this.buttonPrinterSetting.Name = "buttonPrinterSetting";
			this.buttonPrinterSetting.Size = new System.Drawing.Size(30, 20);
			this.buttonPrinterSetting.TabIndex = 5;
			this.buttonPrinterSetting.Text = "...";
			this.buttonPrinterSetting.UseVisualStyleBackColor = true;
			this.buttonPrinterSetting.Click += new System.EventHandler(this.buttonPrinterSetting_Click);
			// 
			// ctlBankTerminalInfo
			// 
			this.ctlBankTerminalInfo.Enabled = false;
			this.ctlBankTerminalInfo.Location = new System.Drawing.Point(215, 170);
			this.ctlBankTerminalInfo.Name = "ctlBankTerminalInfo";
			this.ctlBankTerminalInfo.Size = new System.Drawing.Size(134, 20);
			this.ctlBankTerminalInfo.TabIndex = 12;
			this.ctlBankTerminalInfo.TabStop = false;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(6, 173);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(123, 13);
			this.label5.TabIndex = 11;
			this.label5.Text = "Банковский терминал:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ctlPrinterInfo
			// 
			this.ctlPrinterInfo.Enabled = false;
			this.ctlPrinterInfo.Location = new System.Drawing.Point(215, 144);
			this.ctlPrinterInfo.Name = "ctlPrinterInfo";
			this.ctlPrinterInfo.Size = new System.Drawing.Size(134, 20);
			this.ctlPrinterInfo.TabIndex = 10;
			this.ctlPrinterInfo.TabStop = false;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(6, 147);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(121, 13);
			this.label4.TabIndex = 9;
			this.label4.Text = "Фискальный принтер:";
			this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ctlSystemId
			// 
			this.ctlSystemId.Location = new System.Drawing.Point(215, 92);
			this.ctlSystemId.Name = "ctlSystemId";
			this.ctlSystemId.Size = new System.Drawing.Size(170, 20);
			this.ctlSystemId.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(6, 95);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(79, 13);
			this.label3.TabIndex = 7;
			this.label3.Text = "Номер кассы:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ctlSareaId
			// 
			this.ctlSareaId.Location = new System.Drawing.Point(215, 66);
			this.ctlSareaId.Name = "ctlSareaId";
			this.ctlSareaId.Size = new System.Drawing.Size(170, 20);
			this.ctlSareaId.TabIndex = 2;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 69);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(147, 13);
			this.label2.TabIndex = 5;
			this.label2.Text = "Номер торговой плащадки:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ctlCashDeskProfile
			// 
			this.ctlCashDeskProfile.DisplayMember = "ProfileName";
			this.ctlCashDeskProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ctlCashDeskProfile.FormattingEnabled = true;
			this.ctlCashDeskProfile.Location = new System.Drawing.Point(103, 39);
			this.ctlCashDeskProfile.Name = "ctlCashDeskProfile";
			this.ctlCashDeskProfile.Size = new System.Drawing.Size(282, 21);
			this.ctlCashDeskProfile.TabIndex = 1;
			this.ctlCashDeskProfile.ValueMember = "ProfileId";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(185, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "Порт взаимодействия с сервисом:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// ctlServerPort
			// 
			this.ctlServerPort.Location = new System.Drawing.Point(215, 13);
			this.ctlServerPort.Name = "ctlServerPort";
			this.ctlServerPort.Size = new System.Drawing.Size(170, 20);
			this.ctlServerPort.TabIndex = 0;
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(6, 42);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(91, 13);
			this.label9.TabIndex = 0;
			this.label9.Text = "Профиль кассы:";
			this.label9.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Location = new System.Drawing.Point(188, 249);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(104, 26);
			this.buttonOk.TabIndex = 10;
			this.buttonOk.Text = "Принять";
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(298, 249);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(104, 26);
			this.buttonCancel.TabIndex = 11;
			this.buttonCancel.Text = "Отменить";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(6, 199);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(99, 13);
			this.label7.TabIndex = 14;
			this.label7.Text = "Оплата бонусами:";
			this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// buttonBonusTerminalSetting
			// 
			this.buttonBonusTerminalSetting.Location = new System.Drawing.Point(355, 196);
			this.buttonBonusTerminalSetting.Name = "buttonBonusTerminalSetting";
			this.buttonBonusTerminalSetting.Size = new System.Drawing.Size(30, 20);
			this.buttonBonusTerminalSetting.TabIndex = 15;
			this.buttonBonusTerminalSetting.Text = "...";
			this.buttonBonusTerminalSetting.UseVisualStyleBackColor = true;
			this.buttonBonusTerminalSetting.Click += new System.EventHandler(this.buttonBonusTerminalSetting_Click);
			// 
			// ctlBonusTerminalInfo
			// 
			this.ctlBonusTerminalInfo.Enabled = false;
			this.ctlBonusTerminalInfo.Location = new System.Drawing.Point(215, 196);
			this.ctlBonusTerminalInfo.Name = "ctlBonusTerminalInfo";
			this.ctlBonusTerminalInfo.Size = new System.Drawing.Size(134, 20);
			this.ctlBonusTerminalInfo.TabIndex = 16;
			this.ctlBonusTerminalInfo.TabStop = false;
			// 
			// buttonDeleteBonusTreminal
			// 
			this.buttonDeleteBonusTreminal.Location = new System.Drawing.Point(150, 196);
			this.buttonDeleteBonusTreminal.Name = "buttonDeleteBonusTreminal";
			this.buttonDeleteBonusTreminal.Size = new System.Drawing.Size(59, 20);
			this.buttonDeleteBonusTreminal.TabIndex = 17;
			this.buttonDeleteBonusTreminal.Text = "Удалить";
			this.buttonDeleteBonusTreminal.UseVisualStyleBackColor = true;
			this.buttonDeleteBonusTreminal.Click += new System.EventHandler(this.buttonDeleteBonusTreminal_Click);
			// 
			// SettingsForm
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(414, 287);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.groupBoxLocalCashProfile);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Настройки сервера  POSBC";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SettingsForm_FormClosing);
			this.groupBoxLocalCashProfile.ResumeLayout(false);
			this.groupBoxLocalCashProfile.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.GroupBox groupBoxLocalCashProfile;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox ctlServerPort;
		private System.Windows.Forms.TextBox ctlSareaId;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox ctlCashDeskProfile;
		private System.Windows.Forms.TextBox ctlSystemId;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TextBox ctlBankTerminalInfo;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox ctlPrinterInfo;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button buttonBankTerminalSetting;
		private System.Windows.Forms.Button buttonPrinterSetting;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox ctlCashierPsw;
		private System.Windows.Forms.Button buttonBonusTerminalSetting;
		private System.Windows.Forms.TextBox ctlBonusTerminalInfo;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button buttonDeleteBonusTreminal;
	}
}
