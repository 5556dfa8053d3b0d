using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Printeri {
    public partial class GLOBAL_PARAMS : Form {
        public GLOBAL_PARAMS() {
            InitializeComponent();
        }

        private void GLOBAL_PARAMS_Load(object sender, EventArgs e) {
            if(gbool.bKuhProred) {
                chkProred.Checked = true;
            }
            else {
                chkProred.Checked = false;
            }

            if(gbool.bDoubleHight) {
                chkDoubleHight.Checked = true;
            }
            else {
                chkDoubleHight.Checked = false;
            }

            if (gbool.bIznosDblH)
            {
                chkIznosDBLH.Checked = true;
            }
            else
            {
                chkIznosDBLH.Checked = false;
            }

            if (gbool.bDrawerPIN2) {
                chkDrawerPin2.Checked = true;
            }
            else {
                chkDrawerPin2.Checked = false;
            }

            if(gbool.bAddEmptyRow) {
                chkAddRow.Checked = true;
            }
            else {
                chkAddRow.Checked = false;
            }

            if(gbool.bDirektA4) {
                chkDirektA4.Checked = true;
            }
            else {
                chkDirektA4.Checked = false;
            }

            if(gbool.bGraficQR) {
                chkGraficQR.Checked = true;
            }
            else {
                chkGraficQR.Checked = false;
            }

            if(gbool.bRightSideQR) {
                chkQrSide.Checked = true;
            }
            else {
                chkQrSide.Checked = false;
            }

            cmbLevel.Text = (gbool.iLevel == 0) ? "L" : (gbool.iLevel == 1) ? "M" : (gbool.iLevel == 2) ? "Q" : "H";
            numMultpleSize.Value = (decimal)gbool.dPrinterMult;
            gbool.iLineSpace = 0;
            numLineSpace.Value = (decimal)gbool.iLineSpace;
        }

        private void btn_odustani_Click(object sender, EventArgs e) {
            Close();
        }

        private void btn_spremi_Click(object sender, EventArgs e) {
            // pokupi postave i zapisi u Registri i u aktivne postavke
            gbool.bKuhProred = chkProred.Checked;
            gbool.bDoubleHight = chkDoubleHight.Checked;
            gbool.bIznosDblH = chkIznosDBLH.Checked;
            gbool.bDrawerPIN2 = chkDrawerPin2.Checked;
            gbool.bAddEmptyRow = chkAddRow.Checked;
            gbool.bDirektA4 = chkDirektA4.Checked;
            gbool.bGraficQR = chkGraficQR.Checked;
            gbool.bRightSideQR = chkQrSide.Checked;
            string sLevel = cmbLevel.Text;
            gbool.iLevel = (sLevel == "L") ? 0 : (sLevel == "M") ? 1 : (sLevel == "Q") ? 2 : 3;
            gbool.dPrinterMult = (double)numMultpleSize.Value;
            gbool.iLineSpace = 0;

            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\SELDARA\Xchange\Params", true);
            if(key != null) {
                key.SetValue("bProred", (gbool.bKuhProred) ? "1" : "0");
                key.SetValue("bDoubleHight", (gbool.bDoubleHight) ? "1" : "0");
                key.SetValue("bIznosDblH", (gbool.bIznosDblH) ? "1" : "0");
                key.SetValue("bDrawerPIN2", (gbool.bDrawerPIN2) ? "1" : "0");
                key.SetValue("bAddEmptyRow", (gbool.bAddEmptyRow) ? "1" : "0");
                key.SetValue("bDirektA4", (gbool.bDirektA4) ? "1" : "0");
                key.SetValue("bGraficQR", (gbool.bGraficQR) ? "1" : "0");
                key.SetValue("bRightSideQR", (gbool.bRightSideQR) ? "1" : "0");
                key.SetValue("sLevel", sLevel);
                key.SetValue("dPrinterMult", gbool.dPrinterMult.ToString());
                key.SetValue("iLineSpace", gbool.iLineSpace.ToString());
                key.Close();
            }
            Close();
        }
    }
}
