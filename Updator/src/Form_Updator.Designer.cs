namespace Updator
{
    partial class Form_Updator
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_Updator));
            this.UpdatePanel = new System.Windows.Forms.Panel();
            this.lblBytesReceived = new System.Windows.Forms.Label();
            this.lblCount = new System.Windows.Forms.Label();
            this.lblCheck = new System.Windows.Forms.Label();
            this.progressBarDownload = new System.Windows.Forms.ProgressBar();
            this.btn_OpenPrimarySoftware = new System.Windows.Forms.Button();
            this.btn_Save = new System.Windows.Forms.Button();
            this.btn_UpdateNoDownload = new System.Windows.Forms.Button();
            this.btn_Update = new System.Windows.Forms.Button();
            this.lblCurrentVerTitle = new System.Windows.Forms.Label();
            this.lblNewVerTitle = new System.Windows.Forms.Label();
            this.lblCurentVer = new System.Windows.Forms.Label();
            this.lblNewVer = new System.Windows.Forms.Label();
            this.PicturePanel = new System.Windows.Forms.Panel();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.picUpdate = new System.Windows.Forms.PictureBox();
            this.tabMain = new System.Windows.Forms.TabControl();
            this.tabUpdate = new System.Windows.Forms.TabPage();
            this.tabSettings = new System.Windows.Forms.TabPage();
            this.ServerPanel = new System.Windows.Forms.Panel();
            this.btn_ChIpServer = new System.Windows.Forms.Button();
            this.txt_IPSever = new System.Windows.Forms.TextBox();
            this.lblServerAddress = new System.Windows.Forms.Label();
            this.UpdatePanel.SuspendLayout();
            this.PicturePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUpdate)).BeginInit();
            this.tabMain.SuspendLayout();
            this.tabUpdate.SuspendLayout();
            this.tabSettings.SuspendLayout();
            this.ServerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // UpdatePanel
            // 
            this.UpdatePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.UpdatePanel.Controls.Add(this.lblBytesReceived);
            this.UpdatePanel.Controls.Add(this.lblCount);
            this.UpdatePanel.Controls.Add(this.lblCheck);
            this.UpdatePanel.Controls.Add(this.progressBarDownload);
            this.UpdatePanel.Controls.Add(this.btn_OpenPrimarySoftware);
            this.UpdatePanel.Controls.Add(this.btn_Save);
            this.UpdatePanel.Controls.Add(this.btn_UpdateNoDownload);
            this.UpdatePanel.Controls.Add(this.btn_Update);
            this.UpdatePanel.Controls.Add(this.lblCurrentVerTitle);
            this.UpdatePanel.Controls.Add(this.lblNewVerTitle);
            this.UpdatePanel.Controls.Add(this.lblCurentVer);
            this.UpdatePanel.Controls.Add(this.lblNewVer);
            this.UpdatePanel.Location = new System.Drawing.Point(379, 6);
            this.UpdatePanel.Name = "UpdatePanel";
            this.UpdatePanel.Size = new System.Drawing.Size(491, 278);
            this.UpdatePanel.TabIndex = 0;
            // 
            // lblBytesReceived
            // 
            this.lblBytesReceived.BackColor = System.Drawing.Color.Transparent;
            this.lblBytesReceived.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblBytesReceived.Location = new System.Drawing.Point(129, 224);
            this.lblBytesReceived.Name = "lblBytesReceived";
            this.lblBytesReceived.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblBytesReceived.Size = new System.Drawing.Size(355, 23);
            this.lblBytesReceived.TabIndex = 63;
            this.lblBytesReceived.Text = "Percent(%)";
            this.lblBytesReceived.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblCount
            // 
            this.lblCount.BackColor = System.Drawing.Color.Transparent;
            this.lblCount.Font = new System.Drawing.Font("Calibri", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblCount.Location = new System.Drawing.Point(8, 224);
            this.lblCount.Name = "lblCount";
            this.lblCount.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCount.Size = new System.Drawing.Size(115, 22);
            this.lblCount.TabIndex = 64;
            this.lblCount.Text = "Total File";
            this.lblCount.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblCheck
            // 
            this.lblCheck.BackColor = System.Drawing.Color.FromArgb(206, 206, 206);
            this.lblCheck.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCheck.Font = new System.Drawing.Font("IRANYekan", 8F, System.Drawing.FontStyle.Bold);
            this.lblCheck.Location = new System.Drawing.Point(8, 166);
            this.lblCheck.Name = "lblCheck";
            this.lblCheck.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.lblCheck.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lblCheck.Size = new System.Drawing.Size(476, 56);
            this.lblCheck.TabIndex = 62;
            // 
            // progressBarDownload
            // 
            this.progressBarDownload.Location = new System.Drawing.Point(8, 250);
            this.progressBarDownload.Name = "progressBarDownload";
            this.progressBarDownload.Size = new System.Drawing.Size(476, 23);
            this.progressBarDownload.TabIndex = 65;
            // 
            // btn_OpenPrimarySoftware
            // 
            this.btn_OpenPrimarySoftware.BackColor = System.Drawing.Color.FromArgb(0, 145, 134);
            this.btn_OpenPrimarySoftware.Font = new System.Drawing.Font("IRANYekan", 8F, System.Drawing.FontStyle.Bold);
            this.btn_OpenPrimarySoftware.ForeColor = System.Drawing.Color.White;
            this.btn_OpenPrimarySoftware.Image = global::Updator.Properties.Resources.Alpha_Quanerix_Icon_0509011111;
            this.btn_OpenPrimarySoftware.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_OpenPrimarySoftware.Location = new System.Drawing.Point(169, 122);
            this.btn_OpenPrimarySoftware.Name = "btn_OpenPrimarySoftware";
            this.btn_OpenPrimarySoftware.Padding = new System.Windows.Forms.Padding(10, 0, 7, 0);
            this.btn_OpenPrimarySoftware.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btn_OpenPrimarySoftware.Size = new System.Drawing.Size(315, 38);
            this.btn_OpenPrimarySoftware.TabIndex = 3;
            this.btn_OpenPrimarySoftware.Text = "اجرای نرم افزار اصلی و خروج از برنامه بروزرسانی";
            this.btn_OpenPrimarySoftware.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btn_OpenPrimarySoftware.UseVisualStyleBackColor = false;
            this.btn_OpenPrimarySoftware.Click += new System.EventHandler(this.btn_OpenPrimarySoftware_Click);
            // 
            // btn_Save
            // 
            this.btn_Save.BackColor = System.Drawing.Color.FromArgb(0, 145, 134);
            this.btn_Save.Font = new System.Drawing.Font("IRANYekan", 8F, System.Drawing.FontStyle.Bold);
            this.btn_Save.ForeColor = System.Drawing.Color.White;
            this.btn_Save.Image = global::Updator.Properties.Resources.Save_icon;
            this.btn_Save.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Save.Location = new System.Drawing.Point(169, 84);
            this.btn_Save.Name = "btn_Save";
            this.btn_Save.Padding = new System.Windows.Forms.Padding(14, 0, 7, 0);
            this.btn_Save.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btn_Save.Size = new System.Drawing.Size(315, 38);
            this.btn_Save.TabIndex = 2;
            this.btn_Save.Text = "ذخیره فایل های اجرایی و نصب دستی توسط کاربر";
            this.btn_Save.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btn_Save.UseVisualStyleBackColor = false;
            this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
            // 
            // btn_UpdateNoDownload
            // 
            this.btn_UpdateNoDownload.BackColor = System.Drawing.Color.FromArgb(0, 145, 134);
            this.btn_UpdateNoDownload.Font = new System.Drawing.Font("IRANYekan", 8F, System.Drawing.FontStyle.Bold);
            this.btn_UpdateNoDownload.ForeColor = System.Drawing.Color.White;
            this.btn_UpdateNoDownload.Image = global::Updator.Properties.Resources.Symbol_Refresh_211;
            this.btn_UpdateNoDownload.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_UpdateNoDownload.Location = new System.Drawing.Point(169, 46);
            this.btn_UpdateNoDownload.Name = "btn_UpdateNoDownload";
            this.btn_UpdateNoDownload.Padding = new System.Windows.Forms.Padding(10, 0, 7, 0);
            this.btn_UpdateNoDownload.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btn_UpdateNoDownload.Size = new System.Drawing.Size(315, 38);
            this.btn_UpdateNoDownload.TabIndex = 1;
            this.btn_UpdateNoDownload.Text = "بروزرسانی نرم افزار بدون دانلود فایل";
            this.btn_UpdateNoDownload.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btn_UpdateNoDownload.UseVisualStyleBackColor = false;
            this.btn_UpdateNoDownload.Click += new System.EventHandler(this.btn_UpdateNoDownload_Click);
            // 
            // btn_Update
            // 
            this.btn_Update.BackColor = System.Drawing.Color.FromArgb(0, 145, 134);
            this.btn_Update.Font = new System.Drawing.Font("IRANYekan", 8F, System.Drawing.FontStyle.Bold);
            this.btn_Update.ForeColor = System.Drawing.Color.White;
            this.btn_Update.Image = global::Updator.Properties.Resources.Network_Download_icon;
            this.btn_Update.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_Update.Location = new System.Drawing.Point(169, 8);
            this.btn_Update.Name = "btn_Update";
            this.btn_Update.Padding = new System.Windows.Forms.Padding(10, 0, 7, 0);
            this.btn_Update.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btn_Update.Size = new System.Drawing.Size(315, 38);
            this.btn_Update.TabIndex = 0;
            this.btn_Update.Text = "دانلود فایل ها و بروزرسانی خودکار نرم افزار";
            this.btn_Update.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btn_Update.UseVisualStyleBackColor = false;
            this.btn_Update.Click += new System.EventHandler(this.btn_Update_Click);
            // 
            // lblCurrentVerTitle
            // 
            this.lblCurrentVerTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblCurrentVerTitle.Font = new System.Drawing.Font("IRANYekan", 8F, System.Drawing.FontStyle.Bold);
            this.lblCurrentVerTitle.Location = new System.Drawing.Point(87, 15);
            this.lblCurrentVerTitle.Name = "lblCurrentVerTitle";
            this.lblCurrentVerTitle.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lblCurrentVerTitle.Size = new System.Drawing.Size(71, 20);
            this.lblCurrentVerTitle.TabIndex = 56;
            this.lblCurrentVerTitle.Text = "نسخه جاری:";
            this.lblCurrentVerTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNewVerTitle
            // 
            this.lblNewVerTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblNewVerTitle.Font = new System.Drawing.Font("IRANYekan", 8F, System.Drawing.FontStyle.Bold);
            this.lblNewVerTitle.Location = new System.Drawing.Point(89, 54);
            this.lblNewVerTitle.Name = "lblNewVerTitle";
            this.lblNewVerTitle.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lblNewVerTitle.Size = new System.Drawing.Size(69, 21);
            this.lblNewVerTitle.TabIndex = 57;
            this.lblNewVerTitle.Text = "نسخه جدید:";
            this.lblNewVerTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblCurentVer
            // 
            this.lblCurentVer.BackColor = System.Drawing.Color.Transparent;
            this.lblCurentVer.Location = new System.Drawing.Point(11, 15);
            this.lblCurentVer.Name = "lblCurentVer";
            this.lblCurentVer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCurentVer.Size = new System.Drawing.Size(70, 21);
            this.lblCurentVer.TabIndex = 58;
            this.lblCurentVer.Text = "|";
            this.lblCurentVer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblNewVer
            // 
            this.lblNewVer.BackColor = System.Drawing.Color.Transparent;
            this.lblNewVer.Location = new System.Drawing.Point(11, 54);
            this.lblNewVer.Name = "lblNewVer";
            this.lblNewVer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNewVer.Size = new System.Drawing.Size(70, 21);
            this.lblNewVer.TabIndex = 59;
            this.lblNewVer.Text = "|";
            this.lblNewVer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // PicturePanel
            // 
            this.PicturePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PicturePanel.Controls.Add(this.picLogo);
            this.PicturePanel.Controls.Add(this.picUpdate);
            this.PicturePanel.Location = new System.Drawing.Point(3, 6);
            this.PicturePanel.Name = "PicturePanel";
            this.PicturePanel.Size = new System.Drawing.Size(370, 278);
            this.PicturePanel.TabIndex = 1;
            // 
            // picLogo
            // 
            this.picLogo.BackColor = System.Drawing.Color.Transparent;
            this.picLogo.Image = global::Updator.Properties.Resources.zenlaza4;
            this.picLogo.Location = new System.Drawing.Point(21, 216);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(322, 52);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLogo.TabIndex = 65;
            this.picLogo.TabStop = false;
            // 
            // picUpdate
            // 
            this.picUpdate.BackColor = System.Drawing.Color.Transparent;
            this.picUpdate.Image = global::Updator.Properties.Resources.update;
            this.picUpdate.Location = new System.Drawing.Point(3, 2);
            this.picUpdate.Name = "picUpdate";
            this.picUpdate.Size = new System.Drawing.Size(362, 202);
            this.picUpdate.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picUpdate.TabIndex = 64;
            this.picUpdate.TabStop = false;
            // 
            // tabMain
            // 
            this.tabMain.Controls.Add(this.tabUpdate);
            this.tabMain.Controls.Add(this.tabSettings);
            this.tabMain.Font = new System.Drawing.Font("IRANYekan", 8F, System.Drawing.FontStyle.Bold);
            this.tabMain.Location = new System.Drawing.Point(1, 1);
            this.tabMain.Name = "tabMain";
            this.tabMain.RightToLeftLayout = true;
            this.tabMain.SelectedIndex = 0;
            this.tabMain.Size = new System.Drawing.Size(883, 325);
            this.tabMain.TabIndex = 2;
            // 
            // tabUpdate
            // 
            this.tabUpdate.BackColor = System.Drawing.Color.FromArgb(226, 226, 226);
            this.tabUpdate.Controls.Add(this.UpdatePanel);
            this.tabUpdate.Controls.Add(this.PicturePanel);
            this.tabUpdate.Location = new System.Drawing.Point(4, 28);
            this.tabUpdate.Name = "tabUpdate";
            this.tabUpdate.Padding = new System.Windows.Forms.Padding(3);
            this.tabUpdate.Size = new System.Drawing.Size(875, 293);
            this.tabUpdate.TabIndex = 0;
            this.tabUpdate.Text = "آپدیت نرم افزار";
            // 
            // tabSettings
            // 
            this.tabSettings.BackColor = System.Drawing.Color.FromArgb(226, 226, 226);
            this.tabSettings.Controls.Add(this.ServerPanel);
            this.tabSettings.Location = new System.Drawing.Point(4, 28);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabSettings.Size = new System.Drawing.Size(875, 293);
            this.tabSettings.TabIndex = 1;
            this.tabSettings.Text = "تنظیمات کلی";
            // 
            // ServerPanel
            // 
            this.ServerPanel.BackColor = System.Drawing.Color.FromArgb(206, 206, 206);
            this.ServerPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.ServerPanel.Controls.Add(this.btn_ChIpServer);
            this.ServerPanel.Controls.Add(this.txt_IPSever);
            this.ServerPanel.Controls.Add(this.lblServerAddress);
            this.ServerPanel.Location = new System.Drawing.Point(35, 24);
            this.ServerPanel.Name = "ServerPanel";
            this.ServerPanel.Size = new System.Drawing.Size(799, 100);
            this.ServerPanel.TabIndex = 1;
            // 
            // btn_ChIpServer
            // 
            this.btn_ChIpServer.BackColor = System.Drawing.Color.FromArgb(0, 145, 134);
            this.btn_ChIpServer.Font = new System.Drawing.Font("IRANYekan", 8F, System.Drawing.FontStyle.Bold);
            this.btn_ChIpServer.ForeColor = System.Drawing.Color.White;
            this.btn_ChIpServer.Image = global::Updator.Properties.Resources.Symbol_Refresh_211;
            this.btn_ChIpServer.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_ChIpServer.Location = new System.Drawing.Point(25, 33);
            this.btn_ChIpServer.Name = "btn_ChIpServer";
            this.btn_ChIpServer.Padding = new System.Windows.Forms.Padding(10, 0, 7, 0);
            this.btn_ChIpServer.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.btn_ChIpServer.Size = new System.Drawing.Size(261, 38);
            this.btn_ChIpServer.TabIndex = 1;
            this.btn_ChIpServer.Text = "تغییر و اتصال به سرور";
            this.btn_ChIpServer.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btn_ChIpServer.UseVisualStyleBackColor = false;
            this.btn_ChIpServer.Click += new System.EventHandler(this.btn_ChIpServer_Click);
            // 
            // txt_IPSever
            // 
            this.txt_IPSever.Font = new System.Drawing.Font("Calibri", 16F, System.Drawing.FontStyle.Bold);
            this.txt_IPSever.Location = new System.Drawing.Point(292, 36);
            this.txt_IPSever.Name = "txt_IPSever";
            this.txt_IPSever.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.txt_IPSever.Size = new System.Drawing.Size(388, 34);
            this.txt_IPSever.TabIndex = 0;
            // 
            // lblServerAddress
            // 
            this.lblServerAddress.BackColor = System.Drawing.Color.Transparent;
            this.lblServerAddress.Font = new System.Drawing.Font("IRANYekan", 8F, System.Drawing.FontStyle.Bold);
            this.lblServerAddress.Location = new System.Drawing.Point(679, 42);
            this.lblServerAddress.Name = "lblServerAddress";
            this.lblServerAddress.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.lblServerAddress.Size = new System.Drawing.Size(105, 20);
            this.lblServerAddress.TabIndex = 57;
            this.lblServerAddress.Text = "آی پی / دامنه سرور";
            this.lblServerAddress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Form_Updator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(206, 206, 206);
            this.ClientSize = new System.Drawing.Size(887, 330);
            this.Controls.Add(this.tabMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_Updator";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " بروزرسانی نرم افزار";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_Updator_FormClosing);
            this.Load += new System.EventHandler(this.Form_Updator_Load);
            this.UpdatePanel.ResumeLayout(false);
            this.PicturePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picUpdate)).EndInit();
            this.tabMain.ResumeLayout(false);
            this.tabUpdate.ResumeLayout(false);
            this.tabSettings.ResumeLayout(false);
            this.ServerPanel.ResumeLayout(false);
            this.ServerPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel UpdatePanel;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.PictureBox picUpdate;
        private System.Windows.Forms.Label lblBytesReceived;
        private System.Windows.Forms.Label lblCount;
        private System.Windows.Forms.Label lblCheck;
        private System.Windows.Forms.ProgressBar progressBarDownload;
        private System.Windows.Forms.Button btn_OpenPrimarySoftware;
        private System.Windows.Forms.Button btn_Save;
        private System.Windows.Forms.Button btn_UpdateNoDownload;
        private System.Windows.Forms.Button btn_Update;
        private System.Windows.Forms.Label lblCurrentVerTitle;
        private System.Windows.Forms.Label lblNewVerTitle;
        private System.Windows.Forms.Label lblCurentVer;
        private System.Windows.Forms.Label lblNewVer;
        private System.Windows.Forms.Panel PicturePanel;
        private System.Windows.Forms.TabControl tabMain;
        private System.Windows.Forms.TabPage tabUpdate;
        private System.Windows.Forms.TabPage tabSettings;
        private System.Windows.Forms.Button btn_ChIpServer;
        private System.Windows.Forms.TextBox txt_IPSever;
        private System.Windows.Forms.Label lblServerAddress;
        private System.Windows.Forms.Panel ServerPanel;
    }
}
