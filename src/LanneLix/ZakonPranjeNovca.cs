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
        private DateTimePicker dtOd = new DateTimePicker();
        private DateTimePicker dtDo = new DateTimePicker();
        private TextBox tbIznos = new TextBox();
        private Button btnPrikazi = new Button();

        public ZakonPranjeNovca()
        {
            Text = "Zakon o pranju novca - pregled transakcija";
            ClientSize = new System.Drawing.Size(420, 110);
            AddLabel("Od:", 10, 12);
            AddLabel("Do:", 10, 42);
            AddLabel("Iznos od:", 10, 72);
            dtOd.SetBounds(80, 10, 130, 20);
            dtDo.SetBounds(80, 40, 130, 20);
            tbIznos.SetBounds(80, 70, 130, 20);
            dtOd.Format = dtDo.Format = DateTimePickerFormat.Short;
            dtOd.Value = dtDo.Value = DateTime.Now.Date;
            tbIznos.Text = PageLayoutSettings.szMaxIznos;
            btnPrikazi.SetBounds(250, 68, 150, 24);
            btnPrikazi.Text = "Prikaži";
            btnPrikazi.Click += new EventHandler(btnPrikazi_Click);
            Controls.AddRange(new Control[] { dtOd, dtDo, tbIznos, btnPrikazi });
        }

        private void AddLabel(string sText, int x, int y)
        {
            Label lbl = new Label();
            lbl.Text = sText;
            lbl.SetBounds(x, y + 2, 65, 20);
            Controls.Add(lbl);
        }

        private void btnPrikazi_Click(object sender, EventArgs e)
        {
            decimal dIznos;
            if (!decimal.TryParse(tbIznos.Text.Trim().Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out dIznos))
            {
                MessageBox.Show("Unesite iznos transakcije");
                return;
            }
            PageLayoutSettings.szMaxIznos = tbIznos.Text.Trim();
            string sErr;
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
    }
}
