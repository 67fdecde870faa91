namespace RSO_GIS
{
    partial class RSOBusinessForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RSOBusinessForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblRequestFilter = new System.Windows.Forms.Label();
            this.tbRequestFile = new System.Windows.Forms.TextBox();
            this.btn_RequestFile = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.btnError = new System.Windows.Forms.Button();
            this.tbXLSFile = new System.Windows.Forms.TextBox();
            this.btnSelXLS = new System.Windows.Forms.Button();
            this.lbXLSCheck = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lbVers = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tbUserGUID = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbPIN = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.tbECP = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tbGUID = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tbTunnel = new System.Windows.Forms.TextBox();
            this.chbPositiveOnly = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btnLog = new System.Windows.Forms.Button();
            this.lbGISProgress = new System.Windows.Forms.Label();
            this.btnStartGIS = new System.Windows.Forms.Button();
            this.tbOGRN = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.btnTotalOpen = new System.Windows.Forms.Button();
            this.btnPartialOpen = new System.Windows.Forms.Button();
            this.btnNotFoundOpen = new System.Windows.Forms.Button();
            this.btnFindOpen = new System.Windows.Forms.Button();
            this.lbPartial = new System.Windows.Forms.Label();
            this.lbNotFound = new System.Windows.Forms.Label();
            this.lbFind = new System.Windows.Forms.Label();
            this.lbTotalRec = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.lbLicense = new System.Windows.Forms.Label();
            this.btnShedule = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.lblRequestFilter);
            this.panel1.Controls.Add(this.tbRequestFile);
            this.panel1.Controls.Add(this.btn_RequestFile);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.btnError);
            this.panel1.Controls.Add(this.tbXLSFile);
            this.panel1.Controls.Add(this.btnSelXLS);
            this.panel1.Controls.Add(this.lbXLSCheck);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new System.Drawing.Point(24, 21);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(796, 140);
            this.panel1.TabIndex = 0;
            // 
            // lblRequestFilter
            // 
            this.lblRequestFilter.AutoSize = true;
            this.lblRequestFilter.Location = new System.Drawing.Point(19, 122);
            this.lblRequestFilter.Name = "lblRequestFilter";
            this.lblRequestFilter.Size = new System.Drawing.Size(118, 13);
            this.lblRequestFilter.TabIndex = 18;
            this.lblRequestFilter.Text = "Результаты проверки";
            this.lblRequestFilter.Visible = false;
            // 
            // tbRequestFile
            // 
            this.tbRequestFile.Location = new System.Drawing.Point(18, 99);
            this.tbRequestFile.Name = "tbRequestFile";
            this.tbRequestFile.ReadOnly = true;
            this.tbRequestFile.Size = new System.Drawing.Size(533, 20);
            this.tbRequestFile.TabIndex = 17;
            // 
            // btn_RequestFile
            // 
            this.btn_RequestFile.Location = new System.Drawing.Point(567, 99);
            this.btn_RequestFile.Name = "btn_RequestFile";
            this.btn_RequestFile.Size = new System.Drawing.Size(29, 23);
            this.btn_RequestFile.TabIndex = 16;
            this.btn_RequestFile.Text = "...";
            this.btn_RequestFile.UseVisualStyleBackColor = true;
            this.btn_RequestFile.Click += new System.EventHandler(this.btn_RequestFile_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label4.Location = new System.Drawing.Point(16, 84);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(372, 13);
            this.label4.TabIndex = 15;
            this.label4.Text = "Файл с заранее сформированным списком запросов (не обязательно)";
            // 
            // btnError
            // 
            this.btnError.Location = new System.Drawing.Point(358, 53);
            this.btnError.Name = "btnError";
            this.btnError.Size = new System.Drawing.Size(75, 23);
            this.btnError.TabIndex = 14;
            this.btnError.Text = "открыть";
            this.btnError.UseVisualStyleBackColor = true;
            this.btnError.Visible = false;
            this.btnError.Click += new System.EventHandler(this.btnError_Click);
            // 
            // tbXLSFile
            // 
            this.tbXLSFile.Location = new System.Drawing.Point(18, 28);
            this.tbXLSFile.Name = "tbXLSFile";
            this.tbXLSFile.ReadOnly = true;
            this.tbXLSFile.Size = new System.Drawing.Size(533, 20);
            this.tbXLSFile.TabIndex = 3;
            // 
            // btnSelXLS
            // 
            this.btnSelXLS.Location = new System.Drawing.Point(567, 28);
            this.btnSelXLS.Name = "btnSelXLS";
            this.btnSelXLS.Size = new System.Drawing.Size(29, 23);
            this.btnSelXLS.TabIndex = 2;
            this.btnSelXLS.Text = "...";
            this.btnSelXLS.UseVisualStyleBackColor = true;
            this.btnSelXLS.Click += new System.EventHandler(this.btnSelXLS_Click);
            // 
            // lbXLSCheck
            // 
            this.lbXLSCheck.AutoSize = true;
            this.lbXLSCheck.Location = new System.Drawing.Point(15, 58);
            this.lbXLSCheck.Name = "lbXLSCheck";
            this.lbXLSCheck.Size = new System.Drawing.Size(118, 13);
            this.lbXLSCheck.TabIndex = 1;
            this.lbXLSCheck.Text = "Результаты проверки";
            this.lbXLSCheck.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label1.Location = new System.Drawing.Point(16, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(296, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Укажите файл с информацией о задолженности";
            // 
            // lbVers
            // 
            this.lbVers.AutoSize = true;
            this.lbVers.Location = new System.Drawing.Point(594, 537);
            this.lbVers.Name = "lbVers";
            this.lbVers.Size = new System.Drawing.Size(77, 13);
            this.lbVers.TabIndex = 2;
            this.lbVers.Text = "Версия: 00.00";
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.btnShedule);
            this.panel2.Controls.Add(this.tbUserGUID);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.tbPIN);
            this.panel2.Controls.Add(this.label9);
            this.panel2.Controls.Add(this.tbECP);
            this.panel2.Controls.Add(this.label8);
            this.panel2.Controls.Add(this.tbGUID);
            this.panel2.Controls.Add(this.label7);
            this.panel2.Controls.Add(this.tbTunnel);
            this.panel2.Controls.Add(this.chbPositiveOnly);
            this.panel2.Controls.Add(this.label6);
            this.panel2.Controls.Add(this.btnLog);
            this.panel2.Controls.Add(this.lbGISProgress);
            this.panel2.Controls.Add(this.btnStartGIS);
            this.panel2.Controls.Add(this.tbOGRN);
            this.panel2.Controls.Add(this.label5);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Location = new System.Drawing.Point(24, 167);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(796, 211);
            this.panel2.TabIndex = 3;
            // 
            // tbUserGUID
            // 
            this.tbUserGUID.Location = new System.Drawing.Point(216, 76);
            this.tbUserGUID.Name = "tbUserGUID";
            this.tbUserGUID.Size = new System.Drawing.Size(275, 20);
            this.tbUserGUID.TabIndex = 25;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(218, 60);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(283, 13);
            this.label3.TabIndex = 24;
            this.label3.Text = "GUID пользователя ГИС ЖКХ (для отправки ответов):";
            // 
            // tbPIN
            // 
            this.tbPIN.Location = new System.Drawing.Point(215, 163);
            this.tbPIN.Name = "tbPIN";
            this.tbPIN.PasswordChar = '*';
            this.tbPIN.Size = new System.Drawing.Size(153, 20);
            this.tbPIN.TabIndex = 23;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(213, 147);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(136, 13);
            this.label9.TabIndex = 22;
            this.label9.Text = "Пин-код ЭЦП (если есть):";
            // 
            // tbECP
            // 
            this.tbECP.Location = new System.Drawing.Point(216, 123);
            this.tbECP.Name = "tbECP";
            this.tbECP.Size = new System.Drawing.Size(274, 20);
            this.tbECP.TabIndex = 21;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(213, 107);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(149, 13);
            this.label8.TabIndex = 20;
            this.label8.Text = "Thumbprint (отпечаток)  ЭЦП";
            // 
            // tbGUID
            // 
            this.tbGUID.Location = new System.Drawing.Point(216, 36);
            this.tbGUID.Name = "tbGUID";
            this.tbGUID.Size = new System.Drawing.Size(275, 20);
            this.tbGUID.TabIndex = 19;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(218, 20);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(157, 13);
            this.label7.TabIndex = 18;
            this.label7.Text = "GUID организации ГИС ЖКХ:";
            // 
            // tbTunnel
            // 
            this.tbTunnel.Location = new System.Drawing.Point(19, 39);
            this.tbTunnel.Name = "tbTunnel";
            this.tbTunnel.Size = new System.Drawing.Size(152, 20);
            this.tbTunnel.TabIndex = 17;
            this.tbTunnel.Text = "http://127.0.0.1:8888/";
            // 
            // chbPositiveOnly
            // 
            this.chbPositiveOnly.AutoSize = true;
            this.chbPositiveOnly.Location = new System.Drawing.Point(18, 189);
            this.chbPositiveOnly.Name = "chbPositiveOnly";
            this.chbPositiveOnly.Size = new System.Drawing.Size(375, 17);
            this.chbPositiveOnly.TabIndex = 16;
            this.chbPositiveOnly.Text = "Отправлять только найденные задолженности (Задолженность=Да)";
            this.chbPositiveOnly.UseVisualStyleBackColor = true;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(16, 23);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(113, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "Адрес и порт stunnel:";
            // 
            // btnLog
            // 
            this.btnLog.Location = new System.Drawing.Point(522, 123);
            this.btnLog.Name = "btnLog";
            this.btnLog.Size = new System.Drawing.Size(170, 23);
            this.btnLog.TabIndex = 14;
            this.btnLog.Text = "открыть протокол работы";
            this.btnLog.UseVisualStyleBackColor = true;
            this.btnLog.Visible = false;
            this.btnLog.Click += new System.EventHandler(this.btnLog_Click);
            // 
            // lbGISProgress
            // 
            this.lbGISProgress.AutoSize = true;
            this.lbGISProgress.Location = new System.Drawing.Point(519, 83);
            this.lbGISProgress.Name = "lbGISProgress";
            this.lbGISProgress.Size = new System.Drawing.Size(103, 13);
            this.lbGISProgress.TabIndex = 8;
            this.lbGISProgress.Text = "прогресс загрузки\r\n";
            this.lbGISProgress.Visible = false;
            // 
            // btnStartGIS
            // 
            this.btnStartGIS.Location = new System.Drawing.Point(522, 23);
            this.btnStartGIS.Name = "btnStartGIS";
            this.btnStartGIS.Size = new System.Drawing.Size(124, 48);
            this.btnStartGIS.TabIndex = 7;
            this.btnStartGIS.Text = "Запустить обмен информацией";
            this.btnStartGIS.UseVisualStyleBackColor = true;
            this.btnStartGIS.Click += new System.EventHandler(this.btnStartGIS_Click);
            // 
            // tbOGRN
            // 
            this.tbOGRN.Location = new System.Drawing.Point(18, 83);
            this.tbOGRN.Name = "tbOGRN";
            this.tbOGRN.Size = new System.Drawing.Size(153, 20);
            this.tbOGRN.TabIndex = 6;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(16, 66);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(39, 13);
            this.label5.TabIndex = 5;
            this.label5.Text = "ОГРН:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.label2.Location = new System.Drawing.Point(20, 4);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(280, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Укажите реквизиты подключения к ГИС ЖКХ";
            // 
            // panel3
            // 
            this.panel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel3.Controls.Add(this.btnTotalOpen);
            this.panel3.Controls.Add(this.btnPartialOpen);
            this.panel3.Controls.Add(this.btnNotFoundOpen);
            this.panel3.Controls.Add(this.btnFindOpen);
            this.panel3.Controls.Add(this.lbPartial);
            this.panel3.Controls.Add(this.lbNotFound);
            this.panel3.Controls.Add(this.lbFind);
            this.panel3.Controls.Add(this.lbTotalRec);
            this.panel3.Enabled = false;
            this.panel3.Location = new System.Drawing.Point(24, 393);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(796, 134);
            this.panel3.TabIndex = 4;
            // 
            // btnTotalOpen
            // 
            this.btnTotalOpen.Location = new System.Drawing.Point(174, 4);
            this.btnTotalOpen.Name = "btnTotalOpen";
            this.btnTotalOpen.Size = new System.Drawing.Size(75, 23);
            this.btnTotalOpen.TabIndex = 13;
            this.btnTotalOpen.Text = "открыть";
            this.btnTotalOpen.UseVisualStyleBackColor = true;
            this.btnTotalOpen.Click += new System.EventHandler(this.btnTotalOpen_Click);
            // 
            // btnPartialOpen
            // 
            this.btnPartialOpen.Location = new System.Drawing.Point(221, 100);
            this.btnPartialOpen.Name = "btnPartialOpen";
            this.btnPartialOpen.Size = new System.Drawing.Size(75, 23);
            this.btnPartialOpen.TabIndex = 12;
            this.btnPartialOpen.Text = "открыть";
            this.btnPartialOpen.UseVisualStyleBackColor = true;
            this.btnPartialOpen.Click += new System.EventHandler(this.btnPartialOpen_Click);
            // 
            // btnNotFoundOpen
            // 
            this.btnNotFoundOpen.Location = new System.Drawing.Point(221, 72);
            this.btnNotFoundOpen.Name = "btnNotFoundOpen";
            this.btnNotFoundOpen.Size = new System.Drawing.Size(75, 23);
            this.btnNotFoundOpen.TabIndex = 11;
            this.btnNotFoundOpen.Text = "открыть";
            this.btnNotFoundOpen.UseVisualStyleBackColor = true;
            this.btnNotFoundOpen.Click += new System.EventHandler(this.btnNotFoundOpen_Click);
            // 
            // btnFindOpen
            // 
            this.btnFindOpen.Location = new System.Drawing.Point(221, 43);
            this.btnFindOpen.Name = "btnFindOpen";
            this.btnFindOpen.Size = new System.Drawing.Size(75, 23);
            this.btnFindOpen.TabIndex = 10;
            this.btnFindOpen.Text = "открыть";
            this.btnFindOpen.UseVisualStyleBackColor = true;
            this.btnFindOpen.Click += new System.EventHandler(this.btnFindOpen_Click);
            // 
            // lbPartial
            // 
            this.lbPartial.AutoSize = true;
            this.lbPartial.Location = new System.Drawing.Point(54, 105);
            this.lbPartial.Name = "lbPartial";
            this.lbPartial.Size = new System.Drawing.Size(112, 13);
            this.lbPartial.TabIndex = 9;
            this.lbPartial.Text = "Возможные ошибки:";
            // 
            // lbNotFound
            // 
            this.lbNotFound.AutoSize = true;
            this.lbNotFound.Location = new System.Drawing.Point(97, 79);
            this.lbNotFound.Name = "lbNotFound";
            this.lbNotFound.Size = new System.Drawing.Size(69, 13);
            this.lbNotFound.TabIndex = 8;
            this.lbNotFound.Text = "Не найдено:";
            // 
            // lbFind
            // 
            this.lbFind.AutoSize = true;
            this.lbFind.Location = new System.Drawing.Point(115, 53);
            this.lbFind.Name = "lbFind";
            this.lbFind.Size = new System.Drawing.Size(51, 13);
            this.lbFind.TabIndex = 7;
            this.lbFind.Text = "Найдено";
            // 
            // lbTotalRec
            // 
            this.lbTotalRec.AutoSize = true;
            this.lbTotalRec.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lbTotalRec.Location = new System.Drawing.Point(20, 9);
            this.lbTotalRec.Name = "lbTotalRec";
            this.lbTotalRec.Size = new System.Drawing.Size(99, 13);
            this.lbTotalRec.TabIndex = 6;
            this.lbTotalRec.Text = "Всего записей:";
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // lbLicense
            // 
            this.lbLicense.Location = new System.Drawing.Point(12, 537);
            this.lbLicense.Name = "lbLicense";
            this.lbLicense.Size = new System.Drawing.Size(374, 15);
            this.lbLicense.TabIndex = 5;
            this.lbLicense.Text = "Лицензия";
            // 
            // btnShedule
            // 
            this.btnShedule.BackgroundImage = global::RSO_GIS.Properties.Resources.stopwatch_start;
            this.btnShedule.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnShedule.Location = new System.Drawing.Point(736, 9);
            this.btnShedule.Name = "btnShedule";
            this.btnShedule.Size = new System.Drawing.Size(48, 40);
            this.btnShedule.TabIndex = 26;
            this.btnShedule.UseVisualStyleBackColor = true;
            this.btnShedule.Click += new System.EventHandler(this.btnShedule_Click);
            // 
            // RSOBusinessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DarkSeaGreen;
            this.ClientSize = new System.Drawing.Size(852, 561);
            this.Controls.Add(this.lbLicense);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.lbVers);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RSOBusinessForm";
            this.Text = "Предоставление ответов в ГИС ЖКХ";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BusinessForm_FormClosed);
            this.Load += new System.EventHandler(this.BusinessForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox tbXLSFile;
        private System.Windows.Forms.Button btnSelXLS;
        private System.Windows.Forms.Label lbXLSCheck;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lbVers;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnStartGIS;
        private System.Windows.Forms.TextBox tbOGRN;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label lbGISProgress;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Label lbPartial;
        private System.Windows.Forms.Label lbNotFound;
        private System.Windows.Forms.Label lbFind;
        private System.Windows.Forms.Label lbTotalRec;
        private System.Windows.Forms.Button btnTotalOpen;
        private System.Windows.Forms.Button btnPartialOpen;
        private System.Windows.Forms.Button btnNotFoundOpen;
        private System.Windows.Forms.Button btnFindOpen;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Button btnError;
        private System.Windows.Forms.Label lbLicense;
        private System.Windows.Forms.Button btnLog;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox chbPositiveOnly;
        private System.Windows.Forms.TextBox tbTunnel;
        private System.Windows.Forms.TextBox tbECP;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tbGUID;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tbPIN;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox tbUserGUID;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbRequestFile;
        private System.Windows.Forms.Button btn_RequestFile;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblRequestFilter;
        private System.Windows.Forms.Button btnShedule;
    }
}
