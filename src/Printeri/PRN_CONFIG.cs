/*
 * Edits the settings of one of seven printer slots held in PrinterParams.Printers. Choosing a slot
 * reloads the stored printer parameters through InitServices and copies that slot's PrinterModel
 * into the controls, or resets the controls to defaults when the slot is null. Saving fills in
 * defaults, builds a new PrinterModel from the controls, stores it in PrinterParams.Printers at
 * pm.iPosition and persists everything through InitServices.SaveSettings. Test builds the same
 * model and hands it to PrintServices.PrintTest without storing it. A picker lists installed print
 * queues and copies the chosen name into the name box.
 */
using Printeri.Models;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Printing;
using System.Windows.Forms;

namespace Printeri
{
    public class PRN_CONFIG : Form
    {
        /// <summary>
        /// Model of the slot most recently loaded by InitializePrinter; it is only read there.
        /// </summary>
        private PrinterModel pr;
        /// <summary>
        /// Must list the same strings in the same order as cb_driver's Items, because
        /// InitializePrinter matches the saved driver here and uses the position as the combo
        /// index.
        /// </summary>
        private string[] aDriver = new string[] { "Epson TM-T88", "STAR KITCHEN" };
        /// <summary>
        /// Must mirror cb_code's Items in order, for the same index matching of the saved code-page
        /// string.
        /// </summary>
        private string[] aCode = new string[] { "1250->852", "1250->437", "1250->csdz", "1250->1250" };

        public PRN_CONFIG()
        {
            InitializeComponent();
        }

        /// <summary>
        /// InitializePrinter runs first, and the lines after it override the loaded values: wait is
        /// forced to 4, upper and raw are checked and locked, and the queue picker starts hidden.
        /// </summary>
        private void PRN_CONFIG_Load(object sender, System.EventArgs e)
        {
            InitializePrinter();

            lblPreview.Text = "If share printer before name need add host --> \\\\host\\PrinterName";
            num_wait.Value = 4;
            cb_upper.Checked = true;
            cb_upper.Enabled = false;
            cb_raw.Checked = true;
            cb_raw.Enabled = false;
            cmb_printers.Hide();
        }
        
        private void btn_odustani_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// SetDfltParams runs first so the new model never gets an empty driver, code page or port.
        /// The constructor arguments must stay in the same order as in btn_test_Click.
        /// </summary>
        private void btn_spremi_Click(object sender, System.EventArgs e)
        {
            SetDfltParams();

            PrinterModel pm = new PrinterModel(cb_printer.SelectedIndex, tb_naziv.Text, cb_driver.Text, cb_code.Text, tb_printer_port.Text, cb_upper.Checked, cb_raw.Checked, (int)num_left.Value, (int)num_cut.Value, (int)num_wait.Value, (int)num_skip.Value, (int)numCopy1.Value, (int)numCopy2.Value, chkDisableCut1.Checked, chkDisableCut2.Checked, false);
            PrinterParams.Printers[pm.iPosition] = pm;

            InitServices.SaveSettings();
        }

        private void btnGlobalParams_Click(object sender, System.EventArgs e)
        {
            // The using block disposes the modal dialog once ShowDialog returns.
            using (GLOBAL_PARAMS glob = new GLOBAL_PARAMS())
                glob.ShowDialog();
        }

        private void btnPrnInfo_Click(object sender, System.EventArgs e)
        {
            MessageBox.Show("1 => RAČUN (Dflt printer)\n" +
                            "2 =>do not use\n" +
                            "3 =>do not use\n" +
                            "4 =>do not use\n" + 
                            "5 => A4 Printer (PDF)\n" +
                            "6 =>do not use\n" +
                            "7 =>do not use\n");
        }

        /// <summary>
        /// Builds the model exactly as save does but discards it, so an untested slot stays
        /// unchanged in PrinterParams. A false result shows a message and returns.
        /// </summary>
        private void btn_test_Click(object sender, System.EventArgs e)
        {
            SetDfltParams();
            bool bResult = Printeri.Services.PrintServices.PrintTest(new PrinterModel(cb_printer.SelectedIndex, tb_naziv.Text, cb_driver.Text, cb_code.Text, tb_printer_port.Text, cb_upper.Checked, cb_raw.Checked, (int)num_left.Value, (int)num_cut.Value, (int)num_wait.Value, (int)num_skip.Value, (int)numCopy1.Value, (int)numCopy2.Value, chkDisableCut1.Checked, chkDisableCut2.Checked, false));
            if (!bResult)
            {
                MessageBox.Show("Ne mogu pronaći printer??");
                return;
            }
        }

        /// <summary>
        /// The list is cleared and refilled on each click. Preselecting the first entry means
        /// leaving the combo copies a name even if the user picks nothing.
        /// </summary>
        private void btnPrintTo_Click(object sender, System.EventArgs e)
        {
            cmb_printers.Show();
            cmb_printers.Items.Clear();
            foreach (string printer in InstalledPrinters)
            {
                cmb_printers.Items.Add(printer);
            }
            if (cmb_printers.Items.Count > 0) cmb_printers.SelectedIndex = 0;
        }

        /// <summary>
        /// Text holds either the picked item or whatever was typed, so a typed share path such as
        /// \\host\name is also accepted.
        /// </summary>
        private void cmb_printers_Leave(object sender, System.EventArgs e)
        {
            tb_naziv.Text = cmb_printers.Text;
            cmb_printers.Hide();
        }

        private void cmb_printers_MouseUp(object sender, MouseEventArgs e)
        {
            tb_naziv.Text = cmb_printers.SelectedText;
            cmb_printers.Hide();
        }

        /// <summary>
        /// Asks the local print server for both local queues and connected (shared) queues and
        /// returns their names.
        /// </summary>
        private List<string> InstalledPrinters
        {
            get
            {
                using (LocalPrintServer server = new LocalPrintServer())
                using (PrintQueueCollection queues = server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections }))
                {
                    // The names are copied into a new list before the queues are disposed on the
                    // next line, so the returned strings do not depend on the disposed queues or
                    // server.
                    List<string> names = queues.ToList().Cast<PrintQueue>().Select(printer => printer.Name).ToList();
                    foreach (PrintQueue printer in queues) printer.Dispose();
                    return names;
                }
            }
        }

        /// <summary>
        /// Stored parameters are reloaded on every call, so edits made to another slot are lost
        /// unless they were saved before switching.
        /// </summary>
        private void InitializePrinter()
        {
            InitServices init = new InitServices();
            init.LoadManualPrinterParams();

            int iPos = 0;
            // Before any choice, SelectedIndex is -1. Setting it to 0 raises SelectedIndexChanged,
            // which calls this method again. That inner call sees index 0 and fills the controls,
            // and then the outer call repeats the load with iPos 0.
            if (cb_printer.SelectedIndex < 0)
            {
                cb_printer.SelectedIndex = 0;
                iPos = 0;
            }
            else iPos = cb_printer.SelectedIndex;

            pr = PrinterParams.Printers[iPos];
            if (pr != null)
            {
                tb_naziv.Text = pr.GetNaziv();

                // If the saved driver matches no entry, the combo keeps its previous selection.
                // The code-page loop below behaves the same way.
                for (int i = 0; i < aDriver.Length; i++)
                    if (aDriver[i] == pr.szDriver)
                    {
                        cb_driver.SelectedIndex = i;
                        break;
                    }

                for (int i = 0; i < aCode.Length; i++)
                    if (aCode[i] == pr.szKodnaStrana)
                    {
                        cb_code.SelectedIndex = i;
                        break;
                    }

                tb_printer_port.Text = pr.szPort;
                num_left.Value = pr.iLeftMargin;
                num_cut.Value = pr.iSjekac;
                num_skip.Value = pr.iSkip;
                numCopy1.Value = pr.iCopy1;
                numCopy2.Value = pr.iCopy2;
                cb_raw.Checked = pr.bRaw;
                chkDisableCut1.Checked = pr.bDisableCut1;
                chkDisableCut2.Checked = pr.bDisableCut2;
            }
            else
            {
                tb_naziv.Text = "";
                cb_driver.SelectedIndex = 0;
                cb_code.SelectedIndex = 0;
                tb_printer_port.Text = "";
                cb_upper.Checked = true;
                cb_raw.Checked = true;
                num_left.Value = 0;
                num_cut.Value = 0;
                num_wait.Value = 4;
                num_skip.Value = 0;
                numCopy1.Value = 0;
                numCopy2.Value = 0;
                chkDisableCut1.Checked = false;
                chkDisableCut2.Checked = false;
            }
        }

        /// <summary>
        /// Reloads the slot first, then labels it by index. Any index outside 0–6 falls to the
        /// default label.
        /// </summary>
        private void cb_printer_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            InitializePrinter();

            int i = cb_printer.SelectedIndex;
            switch (i)
            {
                case 0: //1
                    lblPrinter.Text = "RAČUN";
                    break;
                case 1: //2
                    lblPrinter.Text = "2-do not use";
                    break;
                case 2: //3
                    lblPrinter.Text = " do not use";
                    break;
                case 3: //4
                    lblPrinter.Text = "do not use";
                    break;
                case 4: //5
                    lblPrinter.Text = "A4 Printer";
                    break;
                case 5:
                    lblPrinter.Text = "28-do not use";
                    break;
                case 6:
                    lblPrinter.Text = "29-do not use";
                    break;
                default:
                    lblPrinter.Text = "ERROR NIJE ODREĐEN";
                    break;
            }

            // The Aktivan box comes only from whether a name is present, not from any model field.
            if (string.IsNullOrEmpty(tb_naziv.Text)) chkAktivan.Checked = false;
            else chkAktivan.Checked = true;
        }

        /// <summary>
        /// Changes the controls themselves, so the user sees the filled-in values after save or
        /// test. For example, an empty port becomes "FILE" and is saved as such.
        /// </summary>
        private void SetDfltParams()
        {
            if (string.IsNullOrEmpty(cb_driver.Text)) cb_driver.Text = "Epson TM-T88";
            if (string.IsNullOrEmpty(cb_code.Text)) cb_code.Text = "1250->852";
            if (string.IsNullOrEmpty(tb_printer_port.Text)) tb_printer_port.Text = "FILE";
            if (!cb_raw.Checked) cb_raw.Checked = true;
            if (!cb_upper.Checked) cb_upper.Checked = true;
        }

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
        /// The item lists of cb_driver and cb_code here must stay aligned with aDriver and aCode.
        /// The decimal arrays with the sign flag give num_cut a range of −1 to 25 and num_left a
        /// minimum of −10. The copy counters run 0–7, skip 0–20, and wait 0–10, with wait read-only
        /// and disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.btn_spremi = new System.Windows.Forms.Button();
            this.btn_odustani = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblPreview = new System.Windows.Forms.Label();
            this.cmb_printers = new System.Windows.Forms.ComboBox();
            this.btnPrintTo = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.chkDisableCut2 = new System.Windows.Forms.CheckBox();
            this.chkDisableCut1 = new System.Windows.Forms.CheckBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.numCopy2 = new System.Windows.Forms.NumericUpDown();
            this.numCopy1 = new System.Windows.Forms.NumericUpDown();
            this.btn_test = new System.Windows.Forms.Button();
            this.chkAktivan = new System.Windows.Forms.CheckBox();
            this.btnPrnInfo = new System.Windows.Forms.Button();
            this.lblPrinter = new System.Windows.Forms.Label();
            this.cb_raw = new System.Windows.Forms.CheckBox();
            this.cb_upper = new System.Windows.Forms.CheckBox();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.num_skip = new System.Windows.Forms.NumericUpDown();
            this.num_wait = new System.Windows.Forms.NumericUpDown();
            this.num_cut = new System.Windows.Forms.NumericUpDown();
            this.num_left = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.tb_printer_port = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cb_driver = new System.Windows.Forms.ComboBox();
            this.cb_code = new System.Windows.Forms.ComboBox();
            this.tb_naziv = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cb_printer = new System.Windows.Forms.ComboBox();
            this.btnGlobalParams = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCopy2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCopy1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_skip)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_wait)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_cut)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_left)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_spremi
            // 
            this.btn_spremi.Location = new System.Drawing.Point(385, 257);
            this.btn_spremi.Name = "btn_spremi";
            this.btn_spremi.Size = new System.Drawing.Size(110, 23);
            this.btn_spremi.TabIndex = 83;
            this.btn_spremi.Text = "Spremi";
            this.btn_spremi.UseVisualStyleBackColor = true;
            this.btn_spremi.Click += new System.EventHandler(this.btn_spremi_Click);
            // 
            // btn_odustani
            // 
            this.btn_odustani.Location = new System.Drawing.Point(530, 257);
            this.btn_odustani.Name = "btn_odustani";
            this.btn_odustani.Size = new System.Drawing.Size(110, 23);
            this.btn_odustani.TabIndex = 84;
            this.btn_odustani.Text = "Odustani";
            this.btn_odustani.UseVisualStyleBackColor = true;
            this.btn_odustani.Click += new System.EventHandler(this.btn_odustani_Click);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.lblPreview);
            this.panel1.Controls.Add(this.cmb_printers);
            this.panel1.Controls.Add(this.btnPrintTo);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.btn_test);
            this.panel1.Controls.Add(this.chkAktivan);
            this.panel1.Controls.Add(this.btnPrnInfo);
            this.panel1.Controls.Add(this.lblPrinter);
            this.panel1.Controls.Add(this.cb_raw);
            this.panel1.Controls.Add(this.cb_upper);
            this.panel1.Controls.Add(this.label11);
            this.panel1.Controls.Add(this.label10);
            this.panel1.Controls.Add(this.label9);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.num_skip);
            this.panel1.Controls.Add(this.num_wait);
            this.panel1.Controls.Add(this.num_cut);
            this.panel1.Controls.Add(this.num_left);
            this.panel1.Controls.Add(this.label7);
            this.panel1.Controls.Add(this.tb_printer_port);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.cb_driver);
            this.panel1.Controls.Add(this.cb_code);
            this.panel1.Controls.Add(this.tb_naziv);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.cb_printer);
            this.panel1.Location = new System.Drawing.Point(14, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(626, 235);
            this.panel1.TabIndex = 100;
            // 
            // lblPreview
            // 
            this.lblPreview.Location = new System.Drawing.Point(482, 51);
            this.lblPreview.Name = "lblPreview";
            this.lblPreview.Size = new System.Drawing.Size(139, 43);
            this.lblPreview.TabIndex = 26;
            this.lblPreview.Text = "...";
            // 
            // cmb_printers
            // 
            this.cmb_printers.FormattingEnabled = true;
            this.cmb_printers.Location = new System.Drawing.Point(110, 71);
            this.cmb_printers.Name = "cmb_printers";
            this.cmb_printers.Size = new System.Drawing.Size(365, 21);
            this.cmb_printers.TabIndex = 25;
            this.cmb_printers.Leave += new System.EventHandler(this.cmb_printers_Leave);
            // 
            // btnPrintTo
            // 
            this.btnPrintTo.Location = new System.Drawing.Point(5, 50);
            this.btnPrintTo.Name = "btnPrintTo";
            this.btnPrintTo.Size = new System.Drawing.Size(99, 23);
            this.btnPrintTo.TabIndex = 24;
            this.btnPrintTo.Text = "Printer name";
            this.btnPrintTo.UseVisualStyleBackColor = true;
            this.btnPrintTo.Click += new System.EventHandler(this.btnPrintTo_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkDisableCut2);
            this.groupBox1.Controls.Add(this.chkDisableCut1);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.numCopy2);
            this.groupBox1.Controls.Add(this.numCopy1);
            this.groupBox1.Location = new System.Drawing.Point(318, 107);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(304, 84);
            this.groupBox1.TabIndex = 23;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Double Ticket";
            // 
            // chkDisableCut2
            // 
            this.chkDisableCut2.AutoSize = true;
            this.chkDisableCut2.Location = new System.Drawing.Point(205, 58);
            this.chkDisableCut2.Name = "chkDisableCut2";
            this.chkDisableCut2.Size = new System.Drawing.Size(98, 17);
            this.chkDisableCut2.TabIndex = 31;
            this.chkDisableCut2.Text = "Disable Cut (2.)";
            this.chkDisableCut2.UseVisualStyleBackColor = true;
            // 
            // chkDisableCut1
            // 
            this.chkDisableCut1.AutoSize = true;
            this.chkDisableCut1.Location = new System.Drawing.Point(205, 21);
            this.chkDisableCut1.Name = "chkDisableCut1";
            this.chkDisableCut1.Size = new System.Drawing.Size(98, 17);
            this.chkDisableCut1.TabIndex = 30;
            this.chkDisableCut1.Text = "Disable Cut (1.)";
            this.chkDisableCut1.UseVisualStyleBackColor = true;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(163, 63);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(28, 13);
            this.label15.TabIndex = 29;
            this.label15.Text = "(1-7)";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(163, 22);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(28, 13);
            this.label14.TabIndex = 28;
            this.label14.Text = "(1-7)";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(5, 62);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(96, 13);
            this.label13.TabIndex = 27;
            this.label13.Text = "Copy to printer (2.):";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(5, 22);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(96, 13);
            this.label12.TabIndex = 26;
            this.label12.Text = "Copy to printer (1.):";
            // 
            // numCopy2
            // 
            this.numCopy2.Location = new System.Drawing.Point(106, 60);
            this.numCopy2.Maximum = new decimal(new int[] { 7, 0, 0, 0 });
            this.numCopy2.Name = "numCopy2";
            this.numCopy2.Size = new System.Drawing.Size(51, 20);
            this.numCopy2.TabIndex = 25;
            // 
            // numCopy1
            // 
            this.numCopy1.Location = new System.Drawing.Point(106, 20);
            this.numCopy1.Maximum = new decimal(new int[] { 7, 0, 0, 0 });
            this.numCopy1.Name = "numCopy1";
            this.numCopy1.Size = new System.Drawing.Size(51, 20);
            this.numCopy1.TabIndex = 24;
            // 
            // btn_test
            // 
            this.btn_test.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btn_test.ForeColor = System.Drawing.Color.Blue;
            this.btn_test.Location = new System.Drawing.Point(5, 200);
            this.btn_test.Name = "btn_test";
            this.btn_test.Size = new System.Drawing.Size(99, 23);
            this.btn_test.TabIndex = 20;
            this.btn_test.Text = "Test";
            this.btn_test.UseVisualStyleBackColor = true;
            this.btn_test.Click += new System.EventHandler(this.btn_test_Click);
            // 
            // chkAktivan
            // 
            this.chkAktivan.AutoSize = true;
            this.chkAktivan.Location = new System.Drawing.Point(424, 17);
            this.chkAktivan.Name = "chkAktivan";
            this.chkAktivan.Size = new System.Drawing.Size(62, 17);
            this.chkAktivan.TabIndex = 22;
            this.chkAktivan.Text = "Aktivan";
            this.chkAktivan.UseVisualStyleBackColor = true;
            // 
            // btnPrnInfo
            // 
            this.btnPrnInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.btnPrnInfo.Location = new System.Drawing.Point(5, 11);
            this.btnPrnInfo.Name = "btnPrnInfo";
            this.btnPrnInfo.Size = new System.Drawing.Size(33, 26);
            this.btnPrnInfo.TabIndex = 21;
            this.btnPrnInfo.Text = "?";
            this.btnPrnInfo.UseVisualStyleBackColor = true;
            this.btnPrnInfo.Click += new System.EventHandler(this.btnPrnInfo_Click);
            // 
            // lblPrinter
            // 
            this.lblPrinter.AutoSize = true;
            this.lblPrinter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblPrinter.Location = new System.Drawing.Point(186, 18);
            this.lblPrinter.Name = "lblPrinter";
            this.lblPrinter.Size = new System.Drawing.Size(20, 16);
            this.lblPrinter.TabIndex = 20;
            this.lblPrinter.Text = "...";
            // 
            // cb_raw
            // 
            this.cb_raw.AutoSize = true;
            this.cb_raw.Checked = true;
            this.cb_raw.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_raw.Enabled = false;
            this.cb_raw.Location = new System.Drawing.Point(237, 164);
            this.cb_raw.Name = "cb_raw";
            this.cb_raw.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.cb_raw.Size = new System.Drawing.Size(48, 17);
            this.cb_raw.TabIndex = 19;
            this.cb_raw.Text = "Raw";
            this.cb_raw.UseVisualStyleBackColor = true;
            // 
            // cb_upper
            // 
            this.cb_upper.AutoSize = true;
            this.cb_upper.Location = new System.Drawing.Point(523, 209);
            this.cb_upper.Name = "cb_upper";
            this.cb_upper.Size = new System.Drawing.Size(90, 17);
            this.cb_upper.TabIndex = 18;
            this.cb_upper.Text = "UpperHeader";
            this.cb_upper.UseVisualStyleBackColor = true;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(235, 207);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(31, 13);
            this.label11.TabIndex = 17;
            this.label11.Text = "Skip:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(545, 18);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(32, 13);
            this.label10.TabIndex = 16;
            this.label10.Text = "Wait:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(124, 206);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(26, 13);
            this.label9.TabIndex = 15;
            this.label9.Text = "Cut:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(393, 209);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(28, 13);
            this.label8.TabIndex = 14;
            this.label8.Text = "Left:";
            // 
            // num_skip
            // 
            this.num_skip.Location = new System.Drawing.Point(267, 204);
            this.num_skip.Maximum = new decimal(new int[] { 20, 0, 0, 0 });
            this.num_skip.Name = "num_skip";
            this.num_skip.Size = new System.Drawing.Size(51, 20);
            this.num_skip.TabIndex = 13;
            // 
            // num_wait
            // 
            this.num_wait.Enabled = false;
            this.num_wait.Location = new System.Drawing.Point(578, 15);
            this.num_wait.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
            this.num_wait.Name = "num_wait";
            this.num_wait.ReadOnly = true;
            this.num_wait.Size = new System.Drawing.Size(35, 20);
            this.num_wait.TabIndex = 12;
            this.num_wait.Value = new decimal(new int[] { 4, 0, 0, 0 });
            // 
            // num_cut
            // 
            this.num_cut.Location = new System.Drawing.Point(151, 204);
            this.num_cut.Maximum = new decimal(new int[] { 25, 0, 0, 0 });
            this.num_cut.Minimum = new decimal(new int[] { 1, 0, 0, -2147483648 });
            this.num_cut.Name = "num_cut";
            this.num_cut.Size = new System.Drawing.Size(51, 20);
            this.num_cut.TabIndex = 11;
            // 
            // num_left
            // 
            this.num_left.Location = new System.Drawing.Point(424, 204);
            this.num_left.Minimum = new decimal(new int[] { 10, 0, 0, -2147483648 });
            this.num_left.Name = "num_left";
            this.num_left.Size = new System.Drawing.Size(51, 20);
            this.num_left.TabIndex = 10;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(69, 166);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(29, 13);
            this.label7.TabIndex = 9;
            this.label7.Text = "Port:";
            // 
            // tb_printer_port
            // 
            this.tb_printer_port.Location = new System.Drawing.Point(110, 163);
            this.tb_printer_port.Name = "tb_printer_port";
            this.tb_printer_port.ReadOnly = true;
            this.tb_printer_port.Size = new System.Drawing.Size(121, 20);
            this.tb_printer_port.TabIndex = 8;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(38, 96);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(71, 13);
            this.label6.TabIndex = 7;
            this.label6.Text = "Printer model:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(42, 132);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(62, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Code page:";
            // 
            // cb_driver
            // 
            this.cb_driver.FormattingEnabled = true;
            this.cb_driver.Items.AddRange(new object[] {
            "Epson TM-T88",
            "STAR KITCHEN"});
            this.cb_driver.Location = new System.Drawing.Point(110, 93);
            this.cb_driver.Name = "cb_driver";
            this.cb_driver.Size = new System.Drawing.Size(181, 21);
            this.cb_driver.TabIndex = 5;
            // 
            // cb_code
            // 
            this.cb_code.FormattingEnabled = true;
            this.cb_code.Items.AddRange(new object[] {
            "1250->852",
            "1250->437",
            "1250->csdz",
            "1250->1250"});
            this.cb_code.Location = new System.Drawing.Point(110, 129);
            this.cb_code.Name = "cb_code";
            this.cb_code.Size = new System.Drawing.Size(121, 21);
            this.cb_code.TabIndex = 4;
            // 
            // tb_naziv
            // 
            this.tb_naziv.ForeColor = System.Drawing.SystemColors.WindowText;
            this.tb_naziv.Location = new System.Drawing.Point(110, 51);
            this.tb_naziv.Name = "tb_naziv";
            this.tb_naziv.Size = new System.Drawing.Size(365, 20);
            this.tb_naziv.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label3.Location = new System.Drawing.Point(43, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(66, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Printer nb:";
            // 
            // cb_printer
            // 
            this.cb_printer.FormattingEnabled = true;
            this.cb_printer.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7"});
            this.cb_printer.Location = new System.Drawing.Point(110, 15);
            this.cb_printer.Name = "cb_printer";
            this.cb_printer.Size = new System.Drawing.Size(67, 21);
            this.cb_printer.TabIndex = 0;
            this.cb_printer.SelectedIndexChanged += new System.EventHandler(this.cb_printer_SelectedIndexChanged);
            // 
            // btnGlobalParams
            // 
            this.btnGlobalParams.Location = new System.Drawing.Point(14, 257);
            this.btnGlobalParams.Name = "btnGlobalParams";
            this.btnGlobalParams.Size = new System.Drawing.Size(154, 23);
            this.btnGlobalParams.TabIndex = 101;
            this.btnGlobalParams.Text = "Global Params";
            this.btnGlobalParams.UseVisualStyleBackColor = true;
            this.btnGlobalParams.Click += new System.EventHandler(this.btnGlobalParams_Click);
            // 
            // PRN_CONFIG
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(652, 289);
            this.Controls.Add(this.btnGlobalParams);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btn_odustani);
            this.Controls.Add(this.btn_spremi);
            this.Name = "PRN_CONFIG";
            this.Text = "XChange POS i A4 printers";
            this.Load += new System.EventHandler(this.PRN_CONFIG_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numCopy2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numCopy1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_skip)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_wait)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_cut)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.num_left)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private Button btn_spremi;
        private Button btn_odustani;
        private Panel panel1;
        private Label label6;
        private Label label5;
        private ComboBox cb_driver;
        private ComboBox cb_code;
        private TextBox tb_naziv;
        private Label label3;
        private ComboBox cb_printer;
        private NumericUpDown num_wait;
        private NumericUpDown num_cut;
        private NumericUpDown num_left;
        private Label label7;
        private TextBox tb_printer_port;
        private Button btn_test;
        private CheckBox cb_raw;
        private CheckBox cb_upper;
        private Label label11;
        private Label label10;
        private Label label9;
        private Label label8;
        private NumericUpDown num_skip;
        private Label lblPrinter;
        private Button btnPrnInfo;
        private CheckBox chkAktivan;
        private GroupBox groupBox1;
        private Label label15;
        private Label label14;
        private Label label13;
        private Label label12;
        private NumericUpDown numCopy2;
        private NumericUpDown numCopy1;
        private Button btnGlobalParams;
        private CheckBox chkDisableCut2;
        private CheckBox chkDisableCut1;
        private Button btnPrintTo;
        private ComboBox cmb_printers;
        private Label lblPreview;
    }
}
