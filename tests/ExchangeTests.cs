/*
 * Tests the exchange-office path end to end. Each test inserts a row into blagajnicke_transakcije,
 * drops a DXCH file into the input folder, runs MiscHelpers.ReadInFiles, and checks that row's
 * fiscal columns. The constructor resets the shared settings and configures SQL for premises MJ1,
 * so every test starts alike. Expected ZKIs are recomputed with the fixture's key, and refusals
 * are checked through today's error log and the emptied input folder.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using LanneLix.Fiscal;
using Xunit;

namespace LanneLix.Tests
{
    [Collection("CIS")]
    public class ExchangeTests
    {
        private readonly CisFixture cis;

        public ExchangeTests(CisFixture cis, SqlFixture sql)
        {
            this.cis = cis;
            cis.Configure();
            sql.Configure("MJ1");
        }

        internal static string Serial(string prefix)
        {
            // Next's upper bound is exclusive, so the number always has eight digits, as in
            // "O012345678", and each test writes its own row.
            return prefix + new Random().Next(10000000, 99999999).ToString();
        }

        internal static void Insert(string serial, decimal iznos, decimal provizija, int storno, int firac, int fisrac, string oibCert = CisFixture.Oib, string oibOper = "01234567890", string fmd = "", string fjed = "", string tl = "2026-12-10")
        {
            // The invariant culture keeps a decimal point, so 7.5m is written as 7.5 whatever the
            // machine's culture. fsstat starts at 0 for a storno and at -1 otherwise. tl serves as
            // both the transaction day and the rate-list day.
            SqlFixture.Sql(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "INSERT INTO blagajnicke_transakcije (serijski_broj, datum_i_vrijeme_transakcije, tec_tl_datum_tecajne_liste, iznos_u_kunama, iznos_provizije, serijski_broj_tiskanog_obrasca, status_storna, fiblag, firac, fisrac, fstatus, fsstat, foib_cert, foib_oper, fmd, fjed) " +
                "VALUES ('{0}', '{11} 09:30:00', '{11}', {1}, {2}, 'A-1', {3}, 1, {4}, {5}, 0, {6}, '{7}', '{8}', '{9}', '{10}')",
                serial, iznos, provizija, storno, firac, fisrac, storno == 1 ? 0 : -1, oibCert, oibOper, fmd, fjed, tl));
        }

        internal static void Dxch(string serial, string storno = "")
        {
            // The file name and the record carry the serial, the same timestamp Insert used, and
            // the storno suffix "S" when one is given.
            File.WriteAllText(AppState.sInDir + "/XCHANGE" + serial + "2026" + storno + ".in", "DXCH" + serial + "10.12.2026T09:30:00" + storno + "\r\n");
            MiscHelpers.ReadInFiles();
        }

        private string Zki(string datVrijeme, string broj, string iznos)
        {
            // The signed text is the certificate OIB, the time, the fiscal number, "MJ1", "1" and
            // the amount, in that order.
            return cis.Zki(CisFixture.Oib + datVrijeme + broj + "MJ1" + "1" + iznos);
        }

        [Fact]
        public void Purchase_GetsZkiThenJir_Status5()
        {
            string serial = Serial("O0");
            Insert(serial, 750m, 7.5m, 0, 11, 0);

            Dxch(serial);

            DataRow row = SqlFixture.Row(serial);
            // -742.50 is the 750 amount less the 7.5 commission, negated.
            Assert.Equal(Zki("10.12.2026 09:30:00", "11", "-742.50"), row["fmd"]);
            Assert.Equal("MJ1", row["fppr"]);
            Assert.True(Guid.TryParse((string)row["fjed"], out _));
            Assert.Equal(AppState.sIdMessage, row["fuid"]);
            Assert.Equal(5, row["fstatus"]);
            // An empty input folder shows the processed file was deleted.
            Assert.Empty(Directory.GetFiles(AppState.sInDir));
        }

        [Fact]
        public void Storno_IsNegated_At27SecondsLater_IntoTheStornoColumns()
        {
            string serial = Serial("P0");
            Insert(serial, 300m, 0m, 1, 12, 13);

            Dxch(serial, "S");

            DataRow row = SqlFixture.Row(serial);
            // The storno is timed 27 seconds after the transaction. Its ZKI uses fisrac 13 rather
            // than firac 12, and -300.00 because the commission is 0.
            Assert.Equal("10.12.2026T09:30:27", row["fnote"]);
            Assert.Equal(Zki("10.12.2026 09:30:27", "13", "-300.00"), row["fsmd"]);
            Assert.True(Guid.TryParse((string)row["fsjed"], out _));
            Assert.Equal(5, row["fsstat"]);
            // The storno fills only the storno columns, so the purchase's JIR stays empty.
            Assert.Equal("", row["fjed"]);
        }

        [Fact]
        public void LaterDelivery_OfAKnownZki_Status4()
        {
            string serial = Serial("P0");
            // The row already holds a 32-character ZKI and a text in place of a JIR.
            Insert(serial, 100m, 0m, 0, 14, 0, fmd: new string('b', 32), fjed: "RAČUN JE IZDAN BEZ JIR-a");

            Dxch(serial);

            DataRow row = SqlFixture.Row(serial);
            Assert.Equal(new string('b', 32), row["fmd"]);
            Assert.Equal(4, row["fstatus"]);
            // The ZKI is kept as it was, and the text is replaced by a 36-character JIR.
            Assert.Equal(36, ((string)row["fjed"]).Length);
        }

        [Theory]
        [InlineData("X0", CisFixture.Oib, "01234567890", 15, "", "samo transakcije otkupa i prodaje")]
        [InlineData("O0", CisFixture.Oib2, "01234567890", 15, "", "OIB cert.")]
        [InlineData("O0", CisFixture.Oib, "0123", 15, "", "OIB djelatnika")]
        [InlineData("O0", CisFixture.Oib, "01234567890", 0, "", "jednak nuli")]
        [InlineData("O0", CisFixture.Oib, "01234567890", 15, "c", "JIR je već unesen")]
        public void Refusals_AreLogged_AndTheFileDeleted(string prefix, string oibCert, string oibOper, int firac, string done, string logged)
        {
            string serial = Serial(prefix);
            // PadRight with done "c" gives 32 'c's for fmd and 36 for fjed, the lengths of a ZKI
            // and a JIR. With done "" the pad length is 0, so both columns stay "".
            Insert(serial, 10m, 0m, 0, firac, 0, oibCert, oibOper, done.PadRight(done.Length * 32, 'c'), done.PadRight(done.Length * 36, 'c'));

            Dxch(serial);

            Assert.Empty(Directory.GetFiles(AppState.sInDir));
            Assert.Contains(logged, File.ReadAllText(AppState.sLogDir + "/" + DateTime.Now.ToString("yyyyMMdd") + "-Error.log"));
            // Only the row that already had a JIR reads 4; every other refused row keeps its
            // status of 0.
            Assert.Equal(done.Length == 0 ? 0 : 4, SqlFixture.Row(serial)["fstatus"]);
        }
    }
}
