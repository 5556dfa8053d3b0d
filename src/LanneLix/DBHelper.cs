/*
 * Opens SQL Server connections from ExchangeSettings.ConnectionString and runs queries, reporting
 * failures through an out string instead of throwing. The static pair only tests whether a
 * connection can be opened. The instance methods each open and dispose their own connection per
 * call. They return either a filled DataTable or the first result cell as trimmed text, and the
 * message stays empty on success.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace LanneLix
{
    public class DBHelper
    {
        /// <summary>
        /// Returns false when the open failed or threw. GetConnection hands its connection back
        /// even after a failed open, so whenever one was created it is closed and disposed here.
        /// </summary>
        public static bool CheckConnection(out string sErrMsg)
        {
            sErrMsg = "";
            bool bStatus = true;
            IDbConnection oCnn = null;
            try
            {
                oCnn = GetConnection(out sErrMsg);
                if (!string.IsNullOrEmpty(sErrMsg)) bStatus = false;
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Message;
                bStatus = false;
            }
            finally
            {
                if (oCnn != null)
                {
                    oCnn.Close();
                    oCnn.Dispose();
                }
                else bStatus = false;
            }
            return bStatus;
        }

        /// <summary>
        /// The caller owns the returned connection and must dispose it. A non-empty sErrMsg means
        /// Open failed, and the object comes back unopened.
        /// </summary>
        public static IDbConnection GetConnection(out string sErrMsg)
        {
            sErrMsg = "";
            IDbConnection cnn = new SqlConnection(ExchangeSettings.ConnectionString);
            try
            {
                cnn.Open();
            }
            catch (Exception ex)
            {
                sErrMsg = ex.Message;
            }
            return cnn;
        }

        public DataTable ExecuteDataTable(string query, out string errMsg)
        {
            return ExecuteDataTable(query, null, out errMsg);
        }

        /// <summary>
        /// On any failure the message goes to errMsg and an empty table with no columns is
        /// returned, so callers must check errMsg to tell an error from an empty result.
        /// </summary>
        public DataTable ExecuteDataTable(string query, SqlParameter[] parameters, out string errMsg)
        {
            errMsg = "";
            DataTable d = new DataTable();
            try
            {
                using (SqlConnection connection = new SqlConnection(ExchangeSettings.ConnectionString))
                using (SqlCommand command = new SqlCommand(query, connection))
                {
                    if (parameters != null) command.Parameters.AddRange(parameters);
                    connection.Open();

                    DataTable dt = new DataTable();
                    // Load reads all rows while the connection is still open inside the using
                    // blocks.
                    dt.Load(command.ExecuteReader());
                    return dt;
                }
            }
            catch (Exception ex)
            {
                errMsg = ex.Message;
            }
            return d;
        }

        public string ExecuteToString(string query, out string errMsg)
        {
            return ExecuteToString(query, null, out errMsg);
        }

        public string ExecuteToString(string query, SqlParameter[] parameters, out string errMsg)
        {
            errMsg = "";
            string sResult = "";

            using (SqlConnection connection = new SqlConnection(ExchangeSettings.ConnectionString))
            {
                SqlCommand command = new SqlCommand(query, connection);
                if (parameters != null) command.Parameters.AddRange(parameters);
                try
                {
                    connection.Open();
                    // For an UPDATE with no result set, ExecuteScalar returns null, so the result
                    // stays empty and only errMsg carries meaning.
                    object oResult = command.ExecuteScalar();
                    if (oResult != null)
                    {
                        sResult = oResult.ToString().Trim();
                    }
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                }
            }
            return sResult;
        }


    }
}
