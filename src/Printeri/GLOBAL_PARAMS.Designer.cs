namespace Printeri {
    partial class GLOBAL_PARAMS {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.panel1 = new System.Windows.Forms.Panel();
            this.chkDrawerPin2 = new System.Windows.Forms.CheckBox();
            this.chkDoubleHight = new System.Windows.Forms.CheckBox();
            this.chkProred = new System.Windows.Forms.CheckBox();
            this.btn_odustani = new System.Windows.Forms.Button();
            this.btn_spremi = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.chkAddRow = new System.Windows.Forms.CheckBox();
            this.chkQrSide = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.numLineSpace = new System.Windows.Forms.NumericUpDown();
            this.numMultpleSize = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbLevel = new System.Windows.Forms.ComboBox();
            this.chkGraficQR = new System.Windows.Forms.CheckBox();
            this.chkDirektA4 = new System.Windows.Forms.CheckBox();
            this.chkIznosDBLH = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numLineSpace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMultpleSize)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.chkIznosDBLH);
            this.panel1.Controls.Add(this.chkDrawerPin2);
            this.panel1.Controls.Add(this.chkDoubleHight);
            this.panel1.Controls.Add(this.chkProred);
            this.panel1.Location = new System.Drawing.Point(5, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(642, 91);
            this.panel1.TabIndex = 101;
            // 
            // chkDrawerPin2
            // 
            this.chkDrawerPin2.AutoSize = true;
            this.chkDrawerPin2.Location = new System.Drawing.Point(7, 60);
            this.chkDrawerPin2.Name = "chkDrawerPin2";
            this.chkDrawerPin2.Size = new System.Drawing.Size(233, 17);
            this.chkDrawerPin2.TabIndex = 20;
            this.chkDrawerPin2.Text = "Drawer PIN-2 / PIN-5 (Unchecked is PIN-5)";
            this.chkDrawerPin2.UseVisualStyleBackColor = true;
            // 
            // chkDoubleHight
            // 
            this.chkDoubleHight.AutoSize = true;
            this.chkDoubleHight.Enabled = false;
            this.chkDoubleHight.Location = new System.Drawing.Point(7, 36);
            this.chkDoubleHight.Name = "chkDoubleHight";
            this.chkDoubleHight.Size = new System.Drawing.Size(152, 17);
            this.chkDoubleHight.TabIndex = 19;
            this.chkDoubleHight.Text = "Order line double hight text";
            this.chkDoubleHight.UseVisualStyleBackColor = true;
            // 
            // chkProred
            // 
            this.chkProred.AutoSize = true;
            this.chkProred.Location = new System.Drawing.Point(7, 13);
            this.chkProred.Name = "chkProred";
            this.chkProred.Size = new System.Drawing.Size(102, 17);
            this.chkProred.TabIndex = 18;
            this.chkProred.Text = "Order empty line";
            this.chkProred.UseVisualStyleBackColor = true;
            // 
            // btn_odustani
            // 
            this.btn_odustani.Location = new System.Drawing.Point(538, 200);
            this.btn_odustani.Name = "btn_odustani";
            this.btn_odustani.Size = new System.Drawing.Size(110, 23);
            this.btn_odustani.TabIndex = 103;
            this.btn_odustani.Text = "CANCEL";
            this.btn_odustani.UseVisualStyleBackColor = true;
            this.btn_odustani.Click += new System.EventHandler(this.btn_odustani_Click);
            // 
            // btn_spremi
            // 
            this.btn_spremi.Location = new System.Drawing.Point(389, 200);
            this.btn_spremi.Name = "btn_spremi";
            this.btn_spremi.Size = new System.Drawing.Size(110, 23);
            this.btn_spremi.TabIndex = 102;
            this.btn_spremi.Text = "SAVE";
            this.btn_spremi.UseVisualStyleBackColor = true;
            this.btn_spremi.Click += new System.EventHandler(this.btn_spremi_Click);
            // 
            // panel2
            // 
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.chkAddRow);
            this.panel2.Controls.Add(this.chkQrSide);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.numLineSpace);
            this.panel2.Controls.Add(this.numMultpleSize);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.cmbLevel);
            this.panel2.Controls.Add(this.chkGraficQR);
            this.panel2.Controls.Add(this.chkDirektA4);
            this.panel2.Location = new System.Drawing.Point(5, 103);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(642, 91);
            this.panel2.TabIndex = 104;
            // 
            // chkAddRow
            // 
            this.chkAddRow.AutoSize = true;
            this.chkAddRow.Location = new System.Drawing.Point(488, 8);
            this.chkAddRow.Name = "chkAddRow";
            this.chkAddRow.Size = new System.Drawing.Size(148, 17);
            this.chkAddRow.TabIndex = 28;
            this.chkAddRow.Text = "Add empty row before QR";
            this.chkAddRow.UseVisualStyleBackColor = true;
            // 
            // chkQrSide
            // 
            this.chkQrSide.AutoSize = true;
            this.chkQrSide.Location = new System.Drawing.Point(336, 8);
            this.chkQrSide.Name = "chkQrSide";
            this.chkQrSide.Size = new System.Drawing.Size(126, 17);
            this.chkQrSide.TabIndex = 27;
            this.chkQrSide.Text = "Print QR on right side";
            this.chkQrSide.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(394, 68);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(131, 13);
            this.label3.TabIndex = 26;
            this.label3.Text = "Printer line spacing (dflt=0)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(394, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(195, 13);
            this.label2.TabIndex = 25;
            this.label2.Text = "Printer multiple sizes (60 - 600, Dflt=200)";
            // 
            // numLineSpace
            // 
            this.numLineSpace.Enabled = false;
            this.numLineSpace.Location = new System.Drawing.Point(336, 66);
            this.numLineSpace.Maximum = new decimal(new int[] { 127, 0, 0, 0 });
            this.numLineSpace.Name = "numLineSpace";
            this.numLineSpace.ReadOnly = true;
            this.numLineSpace.Size = new System.Drawing.Size(52, 20);
            this.numLineSpace.TabIndex = 24;
            // 
            // numMultpleSize
            // 
            this.numMultpleSize.Increment = new decimal(new int[] { 2, 0, 0, 0 });
            this.numMultpleSize.Location = new System.Drawing.Point(336, 40);
            this.numMultpleSize.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
            this.numMultpleSize.Minimum = new decimal(new int[] { 60, 0, 0, 0 });
            this.numMultpleSize.Name = "numMultpleSize";
            this.numMultpleSize.Size = new System.Drawing.Size(52, 20);
            this.numMultpleSize.TabIndex = 23;
            this.numMultpleSize.Value = new decimal(new int[] { 200, 0, 0, 0 });
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(45, 63);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(116, 13);
            this.label1.TabIndex = 22;
            this.label1.Text = "Level (L,M,Q,H) Dflt=M";
            // 
            // cmbLevel
            // 
            this.cmbLevel.FormattingEnabled = true;
            this.cmbLevel.Items.AddRange(new object[] { "L", "M", "Q", "H" });
            this.cmbLevel.Location = new System.Drawing.Point(7, 58);
            this.cmbLevel.Name = "cmbLevel";
            this.cmbLevel.Size = new System.Drawing.Size(33, 21);
            this.cmbLevel.TabIndex = 21;
            // 
            // chkGraficQR
            // 
            this.chkGraficQR.AutoSize = true;
            this.chkGraficQR.Location = new System.Drawing.Point(7, 31);
            this.chkGraficQR.Name = "chkGraficQR";
            this.chkGraficQR.Size = new System.Drawing.Size(171, 17);
            this.chkGraficQR.TabIndex = 20;
            this.chkGraficQR.Text = "Ispis QR coda (grafic by pixsel)";
            this.chkGraficQR.UseVisualStyleBackColor = true;
            // 
            // chkDirektA4
            // 
            this.chkDirektA4.AutoSize = true;
            this.chkDirektA4.Location = new System.Drawing.Point(7, 8);
            this.chkDirektA4.Name = "chkDirektA4";
            this.chkDirektA4.Size = new System.Drawing.Size(222, 17);
            this.chkDirektA4.TabIndex = 19;
            this.chkDirektA4.Text = "PDF print direct to the specified printer A4";
            this.chkDirektA4.UseVisualStyleBackColor = true;
            // 
            // chkIznosDBLH
            // 
            this.chkIznosDBLH.AutoSize = true;
            this.chkIznosDBLH.Location = new System.Drawing.Point(488, 60);
            this.chkIznosDBLH.Name = "chkIznosDBLH";
            this.chkIznosDBLH.Size = new System.Drawing.Size(132, 17);
            this.chkIznosDBLH.TabIndex = 29;
            this.chkIznosDBLH.Text = "XChange iznos DBLH ";
            this.chkIznosDBLH.UseVisualStyleBackColor = true;
            // 
            // GLOBAL_PARAMS
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(655, 231);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.btn_odustani);
            this.Controls.Add(this.btn_spremi);
            this.Controls.Add(this.panel1);
            this.Name = "GLOBAL_PARAMS";
            this.Text = "Order global params";
            this.Load += new System.EventHandler(this.GLOBAL_PARAMS_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numLineSpace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numMultpleSize)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox chkDoubleHight;
        private System.Windows.Forms.CheckBox chkProred;
        private System.Windows.Forms.Button btn_odustani;
        private System.Windows.Forms.Button btn_spremi;
        private System.Windows.Forms.CheckBox chkDrawerPin2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox chkGraficQR;
        private System.Windows.Forms.CheckBox chkDirektA4;
        private System.Windows.Forms.ComboBox cmbLevel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown numLineSpace;
        private System.Windows.Forms.NumericUpDown numMultpleSize;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox chkQrSide;
        private System.Windows.Forms.CheckBox chkAddRow;
        private System.Windows.Forms.CheckBox chkIznosDBLH;
    }
}
