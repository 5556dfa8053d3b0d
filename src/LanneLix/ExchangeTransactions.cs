/*
 * Reads and updates rows of the blagajnicke_transakcije table, identified by a serial number and
 * the calendar day of the transaction, and writes a one-line XCHANGE file into AppState.sInDir.
 * Every query method trims the serial and cuts the date-time text to its first ten characters with
 * Left. It compares that text against the column rendered by CONVERT style 104 (dd.mm.yyyy), so
 * callers must pass date-time text that starts with a dd.mm.yyyy day. Values go in as SqlParameter
 * objects built by Par, and the updates report errors only through sOut.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;

namespace LanneLix
{
    public static class ExchangeTransactions
    {

        /// <summary>
        /// FileMode.Create replaces any earlier file with the same sName, so each call leaves one
        /// line: sDesc followed by sLogString.
        /// </summary>
        public static void TrcLogIn(string sDesc, string sName, string sLogString)      //      korisniku
        {
            FileStream ostrm;
            StreamWriter writer;
            ostrm = new FileStream(string.Format(AppState.sInDir + @"/XCHANGE{0}.in", sName), FileMode.Create, FileAccess.Write);
            writer = new StreamWriter(ostrm);
            writer.WriteLine(sDesc + sLogString);
            writer.Close();
            ostrm.Close();
        }

        /// <summary>
        /// A negative maxLength is treated as its absolute value, and null or empty strings come
        /// back unchanged. With maxLength 10, "dd.mm.yyyy hh:mm" yields "dd.mm.yyyy".
        /// </summary>
        public static string Left(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return value;
            maxLength = Math.Abs(maxLength);

            return (value.Length <= maxLength
                   ? value
                   : value.Substring(0, maxLength)
                   );
        }

        private static SqlParameter Par(string sName, string sValue)
        {
            // A null value is sent as an empty string, so no parameter built here carries a null.
            return new SqlParameter(sName, sValue ?? string.Empty);
        }

        public static DataTable GetDataXchaRacun(string sTrans, string sDatVri, out string sOut)
        {
            sOut = "";
            DBHelper DBH = new DBHelper();

            // Only the day part is compared, so the time of day in sDatVri does not narrow the
            // match.
            string sdat = sDatVri.Left(10);
            StringBuilder sb = new StringBuilder("SELECT TOP 1 serijski_broj, firac, datum_i_vrijeme_transakcije, iznos_provizije, iznos_u_kunama, fstatus, fmd, fjed, fuid, serijski_broj_tiskanog_obrasca, fisrac, fsstat, fiblag, fsmd, fsjed, fsuid, fppr, foib_cert, foib_oper, fnote, tec_tl_datum_tecajne_liste, status_storna FROM blagajnicke_transakcije ");
            sb.Append("WHERE serijski_broj = @trans AND  CONVERT(char,datum_i_vrijeme_transakcije,104) = @dat ");
            // With TOP 1 and descending order, the latest transaction of that serial on that day
            // is returned when several match.
            sb.Append("ORDER BY datum_i_vrijeme_transakcije DESC");
            return DBH.ExecuteDataTable(sb.ToString(), new SqlParameter[] { Par("@trans", sTrans.Trim()), Par("@dat", sdat) }, out sOut);
        }

        public static string UpdDatVriStor(string sTrans, string sDatVriTran, string sDatVriStorna, out string sOut)
        {
            sOut = "";
            string sdat = sDatVriTran.Left(10);
            DBHelper DBH = new DBHelper();

            StringBuilder sb = new StringBuilder("UPDATE blagajnicke_transakcije ");
            sb.Append("SET fnote = @note ");
            // Unlike the read, the updates have no TOP, so every row with this serial on this day
            // is changed.
            sb.Append("WHERE serijski_broj = @trans AND  CONVERT(char,datum_i_vrijeme_transakcije,104) = @dat ");

            return DBH.ExecuteToString(sb.ToString(), new SqlParameter[] { Par("@note", sDatVriStorna), Par("@trans", sTrans.Trim()), Par("@dat", sdat) }, out sOut);
        }

        public static string UpdStatus(string sTrans, string sDatVriTran, string sStorno, out string sOut)
        {
            sOut = "";
            string sdat = sDatVriTran.Left(10);
            DBHelper DBH = new DBHelper();

            StringBuilder sb = new StringBuilder("UPDATE blagajnicke_transakcije ");
            // "S" selects the storno columns (fs-prefixed); any other value, including null,
            // updates the columns of the original transaction.
            if (sStorno == "S")
            {
                sb.Append("SET fsstat = 4 ");
            }
            else
            {
                sb.Append("SET fstatus = 4 ");
            }
            sb.Append("WHERE serijski_broj = @trans AND  CONVERT(char,datum_i_vrijeme_transakcije,104) = @dat ");

            return DBH.ExecuteToString(sb.ToString(), new SqlParameter[] { Par("@trans", sTrans.Trim()), Par("@dat", sdat) }, out sOut);
        }

        public static string UpdDataZki(string sTrans, string sZastKod, string sDatVriTran, string sStorno, string sOznakaPp, out string sOut)
        {
            sOut = "";
            string sdat = sDatVriTran.Left(10);
            DBHelper DBH = new DBHelper();

            StringBuilder sb = new StringBuilder("UPDATE blagajnicke_transakcije ");
            if (sStorno == "S")
            {
                // The jed column gets a fixed text here; UpdDataJirUid later writes @jir into the
                // same column.
                sb.Append("SET fsmd = @zki,  fppr = @ppr, fsjed = 'RAČUN JE IZDAN BEZ JIR-a' ");
            }
            else
            {
                sb.Append("SET fmd = @zki,  fppr = @ppr, fjed = 'RAČUN JE IZDAN BEZ JIR-a' ");
            }
            sb.Append("WHERE serijski_broj = @trans AND  CONVERT(char,datum_i_vrijeme_transakcije,104) = @dat ");

            return DBH.ExecuteToString(sb.ToString(), new SqlParameter[] { Par("@zki", sZastKod), Par("@ppr", sOznakaPp), Par("@trans", sTrans.Trim()), Par("@dat", sdat) }, out sOut);
        }

        public static string UpdDataJirUid(string sTrans, string sJir, string sUid, string sDatVriTran, string sStorno, bool bNakDost, out string sOut)
        {
            sOut = "";
            string sStatus = bNakDost ? "4" : "5";      // naknadna dostava pa bude 4 ili naknadna greska pa bude 5 za prikaz ispravnog statusa u pos-u           
            string sdat = sDatVriTran.Left(10);
            DBHelper DBH = new DBHelper();

            StringBuilder sb = new StringBuilder("UPDATE blagajnicke_transakcije ");

            if (sStorno == "S")
            {
                // sStatus can only be "4" or "5" from the line above, so it is concatenated while
                // the other values stay parameters.
                sb.Append("SET fsstat = " + sStatus + ",  fsjed = @jir, fsuid = @uid ");
            }
            else
            {
                sb.Append("SET fstatus = " + sStatus + ",  fjed = @jir, fuid = @uid ");
            }
            sb.Append("WHERE serijski_broj = @trans AND  CONVERT(char,datum_i_vrijeme_transakcije,104) = @dat ");
            return DBH.ExecuteToString(sb.ToString(), new SqlParameter[] { Par("@jir", sJir), Par("@uid", sUid), Par("@trans", sTrans.Trim()), Par("@dat", sdat) }, out sOut);
        }

    }
}
