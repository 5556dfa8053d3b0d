/*
 * Starts a Python server script on a random loopback port, over a new SQLite file built from
 * schema.sql, and kills the process when the fixture is disposed. Configure writes that host, port
 * and login into the Params registry key and loads them with GetExtReg, so the DBHelper calls made
 * by Sql and Row reach this database. Sql and Row fail the calling test as soon as a query reports
 * an error.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using Xunit;

namespace LanneLix.Tests
{
    // the SQL Server stand-in (stubs/sqlserver) on 127.0.0.1 with an empty database of the schema
    public class SqlFixture : IDisposable
    {
        private readonly Process server;
        /// <summary>
        /// Next(20000) gives 0 to 19999, so the port falls between 20000 and 39999.
        /// </summary>
        public readonly int Port = 20000 + new Random().Next(20000);

        public SqlFixture()
        {
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/sqlserver"));
            // A fresh temp file name for each fixture keeps separate runs from sharing data.
            string db = Path.Combine(Path.GetTempPath(), "lannelix-" + Guid.NewGuid().ToString("N") + ".sqlite");
            server = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}/tds_server.py\" --port {1} --db \"{2}\" --init \"{0}/schema.sql\"", stubs, Port, db))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the server prints its first line, taken as the sign that it is ready,
            // before any test connects.
            server.StandardOutput.ReadLine();
        }

        // the exchange office's parameters as the configuration program writes them, read back by start-up
        public void Configure(string oznPros)
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\SELDARA\Xchange\Params"))
            {
                // The host and the port are joined by a comma, as SQL Server connection strings
                // write them.
                rk.SetValue("host", "127.0.0.1," + Port);
                rk.SetValue("user", "blagajna");
                rk.SetValue("password", "lozinka");
                rk.SetValue("edatabase", "mjenjacnica");
                rk.SetValue("FiskOib", CisFixture.Oib);
                rk.SetValue("FiskOznPros", oznPros);
                rk.SetValue("bSustavPdv", 1, RegistryValueKind.DWord);
                rk.SetValue("Blagajna", 1, RegistryValueKind.DWord);
            }
            AppUtilities.GetExtReg();
        }

        public static void Sql(string statement)
        {
            string err;
            new DBHelper().ExecuteToString(statement, out err);
            Assert.Equal("", err);
        }

        public static DataRow Row(string serial)
        {
            string err;
            DataTable dt = new DBHelper().ExecuteDataTable("SELECT * FROM blagajnicke_transakcije WHERE serijski_broj = '" + serial + "'", out err);
            Assert.Equal("", err);
            // Throws if no row has that serial.
            return dt.Rows[0];
        }

        public void Dispose()
        {
            server.Kill();
        }
    }
}
