/*
 * Lets the user edit the shared print settings held in the static PrintOptions class. On Load each
 * flag, the QR error level and the size multiplier are copied from PrintOptions into the form's
 * controls. Save copies the control values back into PrintOptions first, so they take effect in
 * the running program, and then stores them as strings under a current-user registry key. Cancel
 * only closes the form and leaves PrintOptions as it was.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Printeri {
    public partial class GLOBAL_PARAMS : Form {
        public GLOBAL_PARAMS() {
            InitializeComponent();
        }

        private void GLOBAL_PARAMS_Load(object sender, EventArgs e) {
            // Each PrintOptions flag drives exactly one checkbox, and btn_spremi_Click reads the
            // same checkboxes back, so a new setting needs a change here, in the save handler and
            // in the registry writes.
            if(PrintOptions.bKuhProred) {
                chkProred.Checked = true;
            }
            else {
                chkProred.Checked = false;
            }

            if(PrintOptions.bDoubleHight) {
                chkDoubleHight.Checked = true;
            }
            else {
                chkDoubleHight.Checked = false;
            }

            if (PrintOptions.bIznosDblH)
            {
                chkIznosDBLH.Checked = true;
            }
            else
            {
                chkIznosDBLH.Checked = false;
            }

            if (PrintOptions.bDrawerPIN2) {
                chkDrawerPin2.Checked = true;
            }
            else {
                chkDrawerPin2.Checked = false;
            }

            if(PrintOptions.bAddEmptyRow) {
                chkAddRow.Checked = true;
            }
            else {
                chkAddRow.Checked = false;
            }

            if(PrintOptions.bDirektA4) {
                chkDirektA4.Checked = true;
            }
            else {
                chkDirektA4.Checked = false;
            }

            if(PrintOptions.bGraficQR) {
                chkGraficQR.Checked = true;
            }
            else {
                chkGraficQR.Checked = false;
            }

            if(PrintOptions.bRightSideQR) {
                chkQrSide.Checked = true;
            }
            else {
                chkQrSide.Checked = false;
            }

            // Level index maps 0 to L, 1 to M and 2 to Q; any other value shows H.
            cmbLevel.Text = (PrintOptions.iLevel == 0) ? "L" : (PrintOptions.iLevel == 1) ? "M" : (PrintOptions.iLevel == 2) ? "Q" : "H";
            // The control only accepts 60 to 600, so a multiplier outside that range makes this
            // assignment throw ArgumentOutOfRangeException.
            numMultpleSize.Value = (decimal)PrintOptions.dPrinterMult;
            // Line spacing is reset to 0 before display, so the read-only box shows 0 whatever was
            // loaded.
            PrintOptions.iLineSpace = 0;
            numLineSpace.Value = PrintOptions.iLineSpace;
        }

        private void btn_odustani_Click(object sender, EventArgs e) {
            Close();
        }

        private void btn_spremi_Click(object sender, EventArgs e) {
            // pokupi postave i zapisi u Registri i u aktivne postavke
            PrintOptions.bKuhProred = chkProred.Checked;
            PrintOptions.bDoubleHight = chkDoubleHight.Checked;
            PrintOptions.bIznosDblH = chkIznosDBLH.Checked;
            PrintOptions.bDrawerPIN2 = chkDrawerPin2.Checked;
            PrintOptions.bAddEmptyRow = chkAddRow.Checked;
            PrintOptions.bDirektA4 = chkDirektA4.Checked;
            PrintOptions.bGraficQR = chkGraficQR.Checked;
            PrintOptions.bRightSideQR = chkQrSide.Checked;
            string sLevel = cmbLevel.Text;
            // Inverse of the Load mapping. The combo box also accepts typed text, and any text
            // other than L, M or Q becomes 3, the same index as H.
            PrintOptions.iLevel = (sLevel == "L") ? 0 : (sLevel == "M") ? 1 : (sLevel == "Q") ? 2 : 3;
            PrintOptions.dPrinterMult = (double)numMultpleSize.Value;
            // Saved as 0, matching the value forced on Load.
            PrintOptions.iLineSpace = 0;

            // Opened writable. If the key does not exist, nothing is written, but PrintOptions has
            // already changed, so the new settings hold only for this session.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\SELDARA\Xchange\Params", true);
            if(key != null) {
                // Flags are stored as the strings "1" or "0", the level as its letter, and the
                // multiplier through ToString, which uses the current culture's number format.
                key.SetValue("bProred", (PrintOptions.bKuhProred) ? "1" : "0");
                key.SetValue("bDoubleHight", (PrintOptions.bDoubleHight) ? "1" : "0");
                key.SetValue("bIznosDblH", (PrintOptions.bIznosDblH) ? "1" : "0");
                key.SetValue("bDrawerPIN2", (PrintOptions.bDrawerPIN2) ? "1" : "0");
                key.SetValue("bAddEmptyRow", (PrintOptions.bAddEmptyRow) ? "1" : "0");
                key.SetValue("bDirektA4", (PrintOptions.bDirektA4) ? "1" : "0");
                key.SetValue("bGraficQR", (PrintOptions.bGraficQR) ? "1" : "0");
                key.SetValue("bRightSideQR", (PrintOptions.bRightSideQR) ? "1" : "0");
                key.SetValue("sLevel", sLevel);
                key.SetValue("dPrinterMult", PrintOptions.dPrinterMult.ToString());
                key.SetValue("iLineSpace", PrintOptions.iLineSpace.ToString());
                key.Close();
            }
            Close();
        }
    }
}
