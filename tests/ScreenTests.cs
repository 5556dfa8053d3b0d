/*
 * Drives the exchange-office transaction screen and the money-laundering view by calling their
 * private handlers and reading their controls, against the database the SQL fixture serves. Rows
 * inserted with the ExchangeTests helpers are listed by status and period, fiscalised into .in
 * files, and printed through the CUPS queue "PDF", whose output pdftotext turns back into text.
 * Two tests switch the connection string to a port where nothing listens, to reach the error
 * paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace LanneLix.Tests
{
    // the exchange office's screen and its anti-money-laundering view, driven as their buttons do
    [Collection("CIS")]
    public class ScreenTests
    {
        /// <summary>
        /// Runs before every test: first the CIS registry parameters, then the database login and
        /// the premises code "MJ1".
        /// </summary>
        public ScreenTests(CisFixture cis, SqlFixture sql)
        {
            cis.Configure();
            sql.Configure("MJ1");
        }

        // prints on the CUPS queue "PDF" (cups-pdf) and gives the text of the PDF it makes
        private static string PrintToPdfQueue(PrintDocument doc)
        {
            Process home = Process.Start(new ProcessStartInfo("sh", "-c \"getent passwd $(id -u) | cut -d: -f6\"") { UseShellExecute = false, RedirectStandardOutput = true });
            string dir = home.StandardOutput.ReadToEnd().Trim() + "/PDF";   // cups-pdf writes into the account's home from passwd, whatever $HOME is
            Directory.CreateDirectory(dir);
            // Counts the files already there so the wait below can tell when the new PDF appears.
            int before = Directory.GetFiles(dir).Length;
            doc.PrinterSettings.PrinterName = "PDF";
            doc.Print();
            // Polls every 100 ms for at most 300 tries (30 seconds). If nothing appears, it goes
            // on and takes the newest file that is there.
            for (int i = 0; i < 300 && Directory.GetFiles(dir).Length == before; i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            string pdf = new DirectoryInfo(dir).GetFiles().OrderBy(f => f.LastWriteTime).Last().FullName;
            // The extra half second gives cups-pdf time to finish writing before pdftotext reads
            // the file.
            System.Threading.Thread.Sleep(500);
            // -layout keeps each printed line on one text line, so the header can be matched as a
            // single string.
            Process p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            return p.StandardOutput.ReadToEnd();
        }

        private static string[] Serials(DataGridView grid)
        {
            // Reads serijski_broj from the DataTable bound to the grid; the cast throws if the
            // grid is bound to anything else.
            return ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => (string)r["serijski_broj"]).ToArray();
        }

        [Fact]
        public void Screen_ListsTransactions_Echoes_AndFiscalisesAll()
        {
            string buy = ExchangeTests.Serial("O0"), sale = ExchangeTests.Serial("P0"), done = ExchangeTests.Serial("P0");
            SqlFixture.Sql("INSERT INTO tecajna_lista VALUES (90, '2031-01-15', 'A')");
            SqlFixture.Sql("INSERT INTO db_config VALUES (0, 'pkorisnik', '', 'tvrtka', 'TEST D.O.O.')");
            ExchangeTests.Insert(buy, 500m, 5m, 0, 21, 0, tl: "2031-01-15");
            ExchangeTests.Insert(sale, 200m, 0m, 1, 22, 23, tl: "2031-01-15");
            ExchangeTests.Insert(done, 100m, 0m, 0, 24, 0, tl: "2031-01-16");
            // Status 5 marks done, which the "NE" list then leaves out and the "TR" list returns.
            SqlFixture.Sql("UPDATE blagajnicke_transakcije SET fstatus = 5 WHERE serijski_broj = '" + done + "'");

            XCHANGE_RACUNI frm = new XCHANGE_RACUNI();
            frm.Show();
            DataGridView grid = Helpers.Field<DataGridView>(frm, "DATA_GRID_RACUNI");
            Helpers.Call(frm, "LoadTrans", "NE");
            Assert.Equal(new[] { buy, sale }, Serials(grid).OrderBy(s => s).ToArray());
            // The company name comes from the db_config row inserted above, which the screen loads
            // when it opens.
            Assert.Equal("TEST", PageLayoutSettings.CompanyName.Substring(0, 4));

            Helpers.Field<DateTimePicker>(frm, "dtOd").Value = new DateTime(2031, 1, 15);
            Helpers.Field<DateTimePicker>(frm, "dtDo").Value = new DateTime(2031, 1, 16);
            Helpers.Call(frm, "LoadTrans", "PR");
            // "PR" over the two-day period lists all three rows, whatever their status.
            Assert.Equal(3, Serials(grid).Length);
            Helpers.Field<DateTimePicker>(frm, "dtDatumObrade").Value = new DateTime(2031, 1, 16);
            // "TR" with the processing date set to the second day returns only done.
            Helpers.Call(frm, "LoadTrans", "TR");
            Assert.Equal(new[] { done }, Serials(grid));
            Helpers.Call(frm, "LoadTrans", "PR");
            Assert.Contains("OD: 15.01.2031 DO 16.01.2031 - TEST D.O.O.", PrintToPdfQueue(Helpers.Field<PrintDocument>(frm, "printDocument1")));
            Assert.Equal(DataGridViewContentAlignment.MiddleRight, grid.Columns["iznos_u_kunama"].InheritedStyle.Alignment);   // printing keeps the columns' own style

            Helpers.Call(frm, "Echo_Server_Click", null, EventArgs.Empty);
            Assert.StartsWith("Echo servera porezne uprave je ok-> Odziv:", Helpers.Field<Label>(frm, "lblMessage").Text);
            Assert.Matches(@"Odziv: \d+\.\d{3} \[ss\.msec\]", Helpers.Field<Label>(frm, "lblMessage").Text);   // 4 ms is 0.004

            Helpers.Call(frm, "LoadTrans", "NE");
            Helpers.Call(frm, "btnFiskaliziraj_Click", null, EventArgs.Empty);
            // Fiscalising writes one .in file for each listed transaction into the input folder,
            // and the sale gets an extra file ending in S.
            Assert.Equal(new[] { "XCHANGE" + buy + "2031.in", "XCHANGE" + sale + "2031.in", "XCHANGE" + sale + "2031S.in" },
                Directory.GetFiles(AppState.sInDir).Select(Path.GetFileName).OrderBy(s => s).ToArray());
            Assert.Equal("DXCH" + sale + "15.01.2031T09:30:00S", File.ReadAllText(AppState.sInDir + "/XCHANGE" + sale + "2031S.in").TrimEnd());
        }

        /// <summary>
        /// Port 1 on the loopback address with a one-second timeout, so every connection attempt
        /// fails quickly.
        /// </summary>
        private const string DeadDatabase = "Data Source=127.0.0.1,1;Initial Catalog=mjenjacnica;User ID=blagajna;Password=lozinka;Connect Timeout=1;";

        [Fact]
        public void Screen_ShowsAFailedQuery_AndHidesThePeriodForAnUnknownChoice()
        {
            XCHANGE_RACUNI frm = new XCHANGE_RACUNI();
            frm.Show();
            // The connection string is changed after the form has loaded, so only the LoadTrans
            // query fails and its message starts with "ERROR - ".
            ExchangeSettings.ConnectionString = DeadDatabase;
            Helpers.Call(frm, "LoadTrans", "NE");
            Assert.StartsWith("ERROR - ", Helpers.Field<Label>(frm, "lblMessage").Text);

            // An unknown choice hides both period pickers.
            Helpers.Call(frm, "ShowFormFisk", "XY");
            Assert.False(Helpers.Field<DateTimePicker>(frm, "dtOd").Visible || Helpers.Field<DateTimePicker>(frm, "dtDo").Visible);
            frm.Close();
        }

        [Fact]
        public void Screen_WithoutItsDatabase_SaysSo_AndClosesWithoutQuerying()
        {
            // Set before the form is created, so its load reaches the unreachable database and
            // CompanyName can be seen to stay empty.
            ExchangeSettings.ConnectionString = DeadDatabase;
            PageLayoutSettings.CompanyName = "";
            XCHANGE_RACUNI frm = new XCHANGE_RACUNI();

            // Showing the form must raise exactly one message box, and the form must then close
            // and dispose itself.
            List<Form> boxes = Helpers.ClosingDialogs(frm.Show);

            Assert.Single(boxes);
            Assert.True(frm.IsDisposed);
            Assert.Equal("", PageLayoutSettings.CompanyName);
        }

        [Fact]
        public void PrintedGrid_HeaderRow_IsAsTallAsItsLongestHeader()
        {
            // Prints the same two-column grid twice, once with the long header first and once with
            // it last, and requires the same header height both times, so the height follows the
            // tallest header wherever it stands.
            int[] heights = new[] { true, false }.Select(longFirst =>
            {
                string[] headers = { "broj tiskanog obrasca transakcije otkupa ili prodaje strane valute u mjenjačnici", "x" };
                if (!longFirst)
                {
                    Array.Reverse(headers);
                }
                PrintGView view = new PrintGView();
                foreach (string header in headers)
                {
                    view.dtp.Columns.Add(header);
                }
                view.dtp.Rows.Add(headers.Select(h => h == "x" ? new string('2', 80) : "1").ToArray());
                view.Show();
                // Lets the form finish its pending load and layout messages before printing.
                Application.DoEvents();
                PrintDocument doc = Helpers.Field<PrintDocument>(view, "printDocument1");
                // PreviewPrintController renders the pages in memory, so no printer is needed.
                doc.PrintController = new PreviewPrintController();
                doc.Print();
                view.Close();
                return Helpers.Field<int>(view, "iHeaderHeight");
            }).ToArray();

            Assert.Equal(heights[1], heights[0]);
        }

        [Fact]
        public void MoneyLaunderingView_ShowsThePeriodsTransactionsFromTheAmountUp()
        {
            string small = ExchangeTests.Serial("O0"), large = ExchangeTests.Serial("P0");
            // One amount just under 10000 and one exactly at it. Only large may come back from the
            // threshold "10000,00", so the threshold counts as included.
            ExchangeTests.Insert(small, 9999.99m, 0m, 0, 31, 0, tl: "2032-03-01");
            ExchangeTests.Insert(large, 10000m, 0m, 0, 32, 0, tl: "2032-03-01");

            PageLayoutSettings.CompanyName = "TEST D.O.O.";    // as the screen that opens the view sets it
            ZakonPranjeNovca frm = new ZakonPranjeNovca();
            frm.Show();
            Helpers.Field<DateTimePicker>(frm, "dtOd").Value = new DateTime(2032, 3, 1);
            Helpers.Field<DateTimePicker>(frm, "dtDo").Value = new DateTime(2032, 3, 1);
            Helpers.Field<TextBox>(frm, "tbIznos").Text = "10000,00";
            Helpers.Call(frm, "btnPrikazi_Click", null, EventArgs.Empty);

            // btnPrikazi_Click opens a PrintGView, and the most recently opened one is taken.
            PrintGView view = Application.OpenForms.OfType<PrintGView>().Last();
            Application.DoEvents();
            Assert.Equal(new[] { large }, view.dtp.Rows.Cast<DataRow>().Select(r => (string)r["serijski_broj"]).ToArray());
            // The view must print in landscape and carry the company name it was given.
            Assert.True(view.bLandScape);
            Assert.Equal(PageLayoutSettings.CompanyName, view.sFirma);
            string printed = PrintToPdfQueue(Helpers.Field<PrintDocument>(view, "printDocument1"));
            Assert.Contains("TEST D.O.O.", printed);   // under Mono, libgdiplus prints no text drawn into a rectangle: the grid's cells
            view.Close();
            frm.Close();
        }
    }
}
