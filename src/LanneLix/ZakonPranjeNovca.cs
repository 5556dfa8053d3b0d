/*
 * Form that takes a date range and a minimum amount, loads the matching rows of
 * blagajnicke_transakcije and opens them in a PrintGView window. The entered amount is kept in
 * PageLayoutSettings.szMaxIznos, so the form reopens with the last value that parsed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Windows.Forms;

namespace LanneLix
{
    // transakcije za period od zadanog iznosa na više (zakon o pranju novca), prikaz i ispis kroz PrintGView
    public class ZakonPranjeNovca : Form
    {
        #region Declarations
        private System.ComponentModel.IContainer components = null;
        private Label lblOd;
        private Label lblDo;
        private Label lblIznos;
        private DateTimePicker dtOd;
        private DateTimePicker dtDo;
        private TextBox tbIznos;
        private Button btnPrikazi;
        #endregion

        public ZakonPranjeNovca()
        {
            InitializeComponent();
            // Both pickers start on today's date, so the default range is a single day.
            dtOd.Value = dtDo.Value = DateTime.Now.Date;
            tbIznos.Text = PageLayoutSettings.szMaxIznos;
        }

        private void btnPrikazi_Click(object sender, EventArgs e)
        {
            decimal dIznos;
            // A comma becomes a dot before an invariant parse, so "1500,50" and "1500.50" both
            // give 1500.50. Empty or non-numeric text shows a message and runs no query.
            if (!decimal.TryParse(tbIznos.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out dIznos))
            {
                MessageBox.Show("Unesite iznos transakcije");
                return;
            }
            // Saved only after a successful parse and before the query, so the value is kept even
            // when the query then fails.
            PageLayoutSettings.szMaxIznos = tbIznos.Text.Trim();
            string sErr;
            // Both bounds are inclusive on tec_tl_datum_tecajne_liste, with the dates sent as
            // yyyy-MM-dd text. An amount equal to the entered one also matches, and rows with
            // fstatus of -1 or lower are left out.
            DataTable dt = new DBHelper().ExecuteDataTable(
                "SELECT serijski_broj, datum_i_vrijeme_transakcije, iznos_u_kunama, iznos_provizije, serijski_broj_tiskanog_obrasca, foib_oper, status_storna FROM blagajnicke_transakcije " +
                "WHERE fstatus > -1 AND tec_tl_datum_tecajne_liste >= @od AND tec_tl_datum_tecajne_liste <= @do AND iznos_u_kunama >= @iznos ORDER BY datum_i_vrijeme_transakcije",
                new SqlParameter[] { new SqlParameter("@od", dtOd.Value.ToString("yyyy-MM-dd")), new SqlParameter("@do", dtDo.Value.ToString("yyyy-MM-dd")), new SqlParameter("@iznos", dIznos) },
                out sErr);
            if (sErr.Length > 0)
            {
                MessageBox.Show(sErr);
                return;
            }
            PrintGView pv = new PrintGView();
            pv.dtp = dt;
            pv.sNaslov = "TRANSAKCIJE OD " + dtOd.Text + " DO " + dtDo.Text + " IZNOSA OD " + tbIznos.Text.Trim() + " NA VIŠE";
            pv.sFirma = PageLayoutSettings.CompanyName;
            pv.bLandScape = true;
            pv.Show();
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblOd = new Label();
            this.lblDo = new Label();
            this.lblIznos = new Label();
            this.dtOd = new DateTimePicker();
            this.dtDo = new DateTimePicker();
            this.tbIznos = new TextBox();
            this.btnPrikazi = new Button();
            this.SuspendLayout();
            // 
            // lblOd
            // 
            this.lblOd.Location = new System.Drawing.Point(10, 14);
            this.lblOd.Name = "lblOd";
            this.lblOd.Size = new System.Drawing.Size(65, 20);
            this.lblOd.TabIndex = 0;
            this.lblOd.Text = "Od:";
            // 
            // lblDo
            // 
            this.lblDo.Location = new System.Drawing.Point(10, 44);
            this.lblDo.Name = "lblDo";
            this.lblDo.Size = new System.Drawing.Size(65, 20);
            this.lblDo.TabIndex = 2;
            this.lblDo.Text = "Do:";
            // 
            // lblIznos
            // 
            this.lblIznos.Location = new System.Drawing.Point(10, 74);
            this.lblIznos.Name = "lblIznos";
            this.lblIznos.Size = new System.Drawing.Size(65, 20);
            this.lblIznos.TabIndex = 4;
            this.lblIznos.Text = "Iznos od:";
            // 
            // dtOd
            // 
            this.dtOd.Format = DateTimePickerFormat.Short;
            this.dtOd.Location = new System.Drawing.Point(80, 10);
            this.dtOd.Name = "dtOd";
            this.dtOd.Size = new System.Drawing.Size(130, 20);
            this.dtOd.TabIndex = 1;
            // 
            // dtDo
            // 
            this.dtDo.Format = DateTimePickerFormat.Short;
            this.dtDo.Location = new System.Drawing.Point(80, 40);
            this.dtDo.Name = "dtDo";
            this.dtDo.Size = new System.Drawing.Size(130, 20);
            this.dtDo.TabIndex = 3;
            // 
            // tbIznos
            // 
            this.tbIznos.Location = new System.Drawing.Point(80, 70);
            this.tbIznos.Name = "tbIznos";
            this.tbIznos.Size = new System.Drawing.Size(130, 20);
            this.tbIznos.TabIndex = 5;
            // 
            // btnPrikazi
            // 
            this.btnPrikazi.Location = new System.Drawing.Point(250, 68);
            this.btnPrikazi.Name = "btnPrikazi";
            this.btnPrikazi.Size = new System.Drawing.Size(150, 24);
            this.btnPrikazi.TabIndex = 6;
            this.btnPrikazi.Text = "Prikaži";
            this.btnPrikazi.Click += new System.EventHandler(this.btnPrikazi_Click);
            // 
            // ZakonPranjeNovca
            // 
            this.ClientSize = new System.Drawing.Size(420, 110);
            this.Controls.Add(this.lblOd);
            this.Controls.Add(this.dtOd);
            this.Controls.Add(this.lblDo);
            this.Controls.Add(this.dtDo);
            this.Controls.Add(this.lblIznos);
            this.Controls.Add(this.tbIznos);
            this.Controls.Add(this.btnPrikazi);
            this.Name = "ZakonPranjeNovca";
            this.Text = "Zakon o pranju novca - pregled transakcija";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
