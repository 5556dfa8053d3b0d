/*
 * Collects static helpers: assembly and OS info, file cleanup and renaming, DataTable building
 * from compact specs and from semicolon-separated downloaded lists, digit and OIB checks for text
 * input, reversible character shifting, registry persistence, a cursor-based substring scanner and
 * file logging. Most methods return little and instead read or fill static fields held in
 * AppState, InvoiceFiles, BusinessPremises, ExchangeSettings, XmlCursor and Printeri.PrintOptions.
 * The registry pairs store a mark under the fixed VER.01 key and the detail values under a sibling
 * subkey named by that mark. The Get and Save methods must therefore resolve the same mark before
 * they touch the detail values.
 */
using System;
using System.Text;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Data;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics;
using System.Linq;


namespace LanneLix
{
    /// <summary>
    /// Holds no instance state; every member is static, and Right is an extension method on string.
    /// </summary>
    public static class AppUtilities
    {
        // info o assembliju
        //---------------------------------------------------------------------
        public static string GetAssembVer()
        {
            // Reads the version of the assembly that contains this code, so it reports this
            // library's version, not that of whatever called it.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        /// <summary>
        /// Returns the first AssemblyProductAttribute's text, or an empty string when the assembly
        /// declares none.
        /// </summary>
        public static string GetAssembProduct()
        {
            // Passing false skips inherited attributes, which makes no difference for an assembly
            // but keeps the lookup to the attributes declared directly on it.
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (attributes.Length == 0)
            {
                return "";
            }
            return ((AssemblyProductAttribute)attributes[0]).Product;
        }
        /// <summary>
        /// Prefers a non-empty AssemblyTitle; otherwise it falls back to the executable's bare file
        /// name, taken from the last segment of the CodeBase URI.
        /// </summary>
        public static string GetAssembTitle()
        {
            // Get all Title attributes on this assembly
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            // If there is at least one Title attribute
            if (attributes.Length > 0)
            {
                // Select the first one
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                // If it is not an empty string, return it
                if (titleAttribute.Title != "")
                    return titleAttribute.Title;
            }
            // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
            return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
        }
        /// <summary>
        /// Same first-attribute-or-empty pattern as GetAssembProduct, applied to the description.
        /// </summary>
        public static string GetAssembDescription()
        {
            // Get all Description attributes on this assembly
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
            // If there aren't any Description attributes, return an empty string
            if (attributes.Length == 0)
                return "";
            // If there is a Description attribute, return its value
            return ((AssemblyDescriptionAttribute)attributes[0]).Description;
        }
        public static string GetAssembCopyright()
        {
            // Get all Copyright attributes on this assembly
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
            // If there aren't any Copyright attributes, return an empty string
            if (attributes.Length == 0)
                return "";
            // If there is a Copyright attribute, return its value
            return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
        }
        /// <summary>
        /// Same first-attribute-or-empty pattern, applied to the company text.
        /// </summary>
        public static string GetAssembCompany()
        {
            // Get all Company attributes on this assembly
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
            // If there aren't any Company attributes, return an empty string
            if (attributes.Length == 0)
                return "";
            // If there is a Company attribute, return its value
            return ((AssemblyCompanyAttribute)attributes[0]).Company;
        }


        // info o opersacnom sistemu
        //---------------------------------------------------------------------
        public static string GetOSVersion()
        {
            // Maps the platform, major and minor version reported by the runtime to a short label;
            // any pair not listed falls through the breaks to "Unknown".
            PlatformID pidd = Environment.OSVersion.Platform;
            switch (pidd)
            {
                case PlatformID.Win32S:
                    return "Win 3.1";
                case PlatformID.Win32Windows:
                    {
                        // In the Win32Windows family the minor number tells the releases apart: 0,
                        // 10 and 90 give the three labels; any other minor gives "Unknown".
                        int mii = Environment.OSVersion.Version.Minor;
                        switch (mii)
                        {
                            case 0:
                                return "Win95";
                            case 10:
                                return "Win98";
                            case 90:
                                return "WinME";
                            default:
                                break;
                        }
                        break;
                    }
                case PlatformID.Win32NT:
                    {
                        // In the NT family the major version picks the group, and for 5 and 6 the
                        // minor version picks the label; for example 6.1 gives "Win7/Win2008Server
                        // R2".
                        int maj = Environment.OSVersion.Version.Major;
                        switch (maj)
                        {
                            case 3:
                                return "NT 3.51";
                            case 4:
                                return "NT 4.0";
                            case 5:
                                {
                                    int mii = Environment.OSVersion.Version.Minor;
                                    switch (mii)
                                    {
                                        case 0:
                                            return "Win2000";
                                        case 1:
                                            return "WinXP";
                                        case 2:
                                            return "Win2003";
                                        default:
                                            break;
                                    }
                                    break;
                                }
                            case 6:
                                {
                                    int mii = Environment.OSVersion.Version.Minor;
                                    switch (mii)
                                    {
                                        case 0:
                                            return "Vista/Win2008Server";
                                        case 1:
                                            return "Win7/Win2008Server R2";
                                        case 2:
                                            return "Win8/Win2012Server";
                                        case 3:
                                            return "Win8.1/Win2012Server R2";
                                        default:
                                            break;
                                    }
                                    break;
                                }
                            // Majors above 6, such as 10, are not listed, so they end in "Unknown"
                            // unless the runtime reports them as 6.x.
                            default:
                                break;
                        }
                        break;
                    }
                case PlatformID.WinCE:
                    return "Win CE";
                default:
                    break;
            }
            return "Unknown";
        }



        // file tools (brisanje, rename, atributi)
        //---------------------------------------------------------------------
        public static bool GrantAccess(string fullPath)
        {
            // A missing path counts as success, so callers such as DelRenamedFiles can call this
            // without checking first.
            if (!File.Exists(fullPath))
            {
                return true;
            }
            // Goes through DirectoryInfo for a path that passed File.Exists; GetAccessControl runs
            // outside the try, so an exception there reaches the caller instead of giving false.
            DirectoryInfo di = new DirectoryInfo(fullPath);
            DirectorySecurity dSecurity = di.GetAccessControl();

            // Adds an Allow rule giving the Everyone group (WorldSid) FullControl, marked to be
            // inherited by child objects and containers but only one level down.
            dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                             FileSystemRights.FullControl,
                                                             InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                                                             PropagationFlags.NoPropagateInherit,
                                                             AccessControlType.Allow));
            // Short pause before the ACL is written back.
            System.Threading.Thread.Sleep(50);
            try
            {
                // Only the write of the changed ACL is guarded; any failure here turns into a
                // false result.
                di.SetAccessControl(dSecurity);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Wraps File.Delete so failures come back as false plus the exception text in strMsg; a
        /// file that does not exist is not an error for File.Delete, so that case gives true.
        /// </summary>
        public static bool TryToDelete(string sFilePath, out string strMsg)
        {
            strMsg = "";
            try
            {
                File.Delete(sFilePath);
                return true;
            }
            catch (Exception e)
            {
                strMsg = e.Message;
                return false;
            }
        }
        /// <summary>
        /// Replaces all of the file's attributes with one value: "R" gives ReadOnly, "H" gives
        /// Hidden, and any other code, such as the "N" DelRenamedFiles passes, gives Normal and
        /// clears both.
        /// </summary>
        public static void SetFileAtribut(string fullPath, string sAtr)
        {
            // Does nothing for a missing file, so the call cannot throw FileNotFoundException from
            // SetAttributes.
            if (!File.Exists(fullPath))
            {
                return;
            }
            if (sAtr == "R")
            {
                File.SetAttributes(fullPath, FileAttributes.ReadOnly);
            }
            else if (sAtr == "H")
            {
                File.SetAttributes(fullPath, FileAttributes.Hidden);
            }
            else
            {
                File.SetAttributes(fullPath, FileAttributes.Normal);
            }
            // Fixed pause after the attribute change before the caller continues.
            System.Threading.Thread.Sleep(50);
        }
        /// <summary>
        /// Builds the underscore-prefixed name for a path by inserting "_" after the last forward
        /// slash; for example "app/bin/x.dll" becomes "app/bin/_x.dll".
        /// </summary>
        public static string sRenameFor(string strIn)
        {
            string strOut = "";
            string strFilePath;
            int iLength = strIn.Length;
            // Empty input returns an empty string rather than a lone "_".
            if (iLength == 0) { return strOut; }
            int iName = strIn.LastIndexOf("/");
            // Only "/" is treated as a separator: with no slash the whole string is prefixed, so
            // "dir\x.dll" becomes "_dir\x.dll".
            if (iName < 0)
            {
                strOut = "_" + strIn;
            }
            else
            {
                // iPath is the index just past the slash; the prefix keeps the slash and the tail
                // is the bare file name.
                int iPath = iName + 1;
                strFilePath = "";
                string strPath = strIn.Substring(0, iPath);
                strFilePath = strIn.Substring(iPath, iLength - iPath);
                strOut = strPath + "_" + strFilePath;
            }
            return strOut;
        }




        // DataTable tools
        //---------------------------------------------------------------------
        // string je u formatu (npr.) "x=B:0,s=S:-1,d=D:,a1=S:" 
        // B:ctive P:req S:trSing I:Int32 D:ateTime L:ong d:ecimal b:bool
        public static DataTable strToDataTableN(string strToTable)
        {
            // Builds an empty table whose columns, types and defaults come from the
            // comma-separated spec; each entry is name=T:default, with T a one-letter type code.
            DataTable dt = new DataTable();
            string[] aValues = strToTable.Split(new char[] { ',' });
            for (int i = 0, l = aValues.Length; i < l; i++)
            {
                // An entry without "=" leaves anameVal with one element, so reading anameVal[1]
                // below throws IndexOutOfRangeException.
                string[] anameVal = aValues[i].Split(new char[] { '=' });

                DataColumn dc = new DataColumn();
                dc.ColumnName = anameVal[0].Trim();
                // Columns reject DBNull by default; only the DateTime branch relaxes this.
                dc.AllowDBNull = false;

                // The default value is whatever follows the first two characters, so "S:-1" gives
                // "-1" and "D:" gives an empty default.
                string tmps = anameVal[1].Trim();
                string dval = "";
                if (tmps.Length > 2)
                    dval = tmps.Substring(2, tmps.Length - 2).Trim();

                if (tmps.Length > 0)
                {
                    // 'B' makes a byte[] column; a non-empty default is stored as its UTF-8 bytes,
                    // so "B:0" gives the single byte for the character '0'.
                    if (tmps[0] == 'B')
                    {
                        dc.DataType = System.Type.GetType("System.Byte[]");
                        if (dval.Length == 0)
                        {
                            dc.DefaultValue = new byte[0];
                        }
                        else
                        {
                            dc.DefaultValue = System.Text.Encoding.UTF8.GetBytes(dval);
                        }
                    }
                    else if (tmps[0] == 'd')
                    {
                        dc.DataType = System.Type.GetType("System.Decimal");
                        if (dval.Length == 0)
                        {
                            dc.DefaultValue = 0;
                        }
                        else
                        {
                            // Convert.ToDecimal parses with the current culture, so the decimal
                            // separator in the spec must match it or the call throws
                            // FormatException.
                            dc.DefaultValue = Convert.ToDecimal(dval);
                        }
                    }
                    else if (tmps[0] == 'S')
                    {
                        dc.DataType = System.Type.GetType("System.String");
                        dc.DefaultValue = dval;
                    }
                    else if (tmps[0] == 'I')
                    {
                        dc.DataType = System.Type.GetType("System.Int32");
                        if (dval.Length == 0)
                        {
                            dc.DefaultValue = 0;
                        }
                        else
                        {
                            dc.DefaultValue = Convert.ToInt32(dval);
                        }
                    }
                    else if (tmps[0] == 'b')
                    {
                        // Any non-empty default makes the boolean default true, so "b:0" and "b:1"
                        // both give true; only "b:" gives false.
                        dc.DataType = System.Type.GetType("System.Boolean");
                        if (dval.Length == 0)
                        {
                            dc.DefaultValue = false;
                        }
                        else
                        {
                            dc.DefaultValue = true;
                        }
                    }
                    else if (tmps[0] == 'D')
                    {
                        dc.DataType = System.Type.GetType("System.DateTime");
                        // DateTime is the only type that allows DBNull, which lets an empty
                        // default be stored as DBNull.Value.
                        dc.AllowDBNull = true;
                        if (dval.Length == 0)
                        {
                            dc.DefaultValue = DBNull.Value;
                        }
                        else
                        {
                            dc.DefaultValue = Convert.ToDateTime(dval);
                        }
                    }
                    else if (tmps[0] == 'T')
                    {
                        // 'T' ignores any default text and always starts at a zero TimeSpan.
                        dc.DataType = System.Type.GetType("System.TimeSpan");
                        dc.DefaultValue = new TimeSpan(0, 0, 0, 0, 0);
                    }

                    else // default string 
                    {
                        dc.DataType = System.Type.GetType("System.String");
                        dc.DefaultValue = dval;
                    }
                }
                else // default string 
                {
                    dc.DataType = System.Type.GetType("System.String");
                    dc.DefaultValue = "";
                }
                dt.Columns.Add(dc);
            }
            return dt;
        }

        //---------------------------------------------------------------------
        // data table za lc.txt
        public static DataTable CreateTableLc()
        {
            // Six string columns in the order PopulateLc fills them from the fields of one
            // semicolon-separated line.
            DataTable dt = new DataTable()
            {
                Columns = { { "Oib", typeof(string) }, { "Firma", typeof(string) }, { "TimeBeg", typeof(string) }, { "TimeEnd", typeof(string) }, { "Period", typeof(string) }, { "Note", typeof(string) } }
            };
            return dt;
        }

        /// <summary>
        /// Scans a text list for the first valid line starting with sOib, adds it as one row, then
        /// stops.
        /// </summary>
        public static int PopulateLc(string sLcInfo, DataTable dtLcInfo, string sOib)
        {
            // Lines that are empty, start with '#', are shorter than 10 characters or have fewer
            // than six fields are skipped silently.
            using (StringReader reader = new StringReader(sLcInfo))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0 || line[0] == '#') continue;
                    if (line.Length < 10) continue;
                    if (!line.StartsWith(sOib)) continue;
                    string[] splitord = line.Split(new char[] { ';' });
                    if (splitord.Count() < 6) continue;

                    DataRow dr = dtLcInfo.NewRow();
                    dr["Oib"] = splitord[0];
                    dr["Firma"] = splitord[1];
                    dr["TimeBeg"] = splitord[2];
                    dr["TimeEnd"] = splitord[3];
                    dr["Period"] = splitord[4];
                    dr["Note"] = splitord[5];
                    dtLcInfo.Rows.Add(dr);
                    // Stops at the first match, so at most one row is added per call.
                    break;
                }
            }
            // Returns the table's total row count, so rows already present before the call also
            // count toward a positive result.
            return dtLcInfo.Rows.Count;
        }

        /// <summary>
        /// Downloads lc.txt from the update location and reports whether a line for this OIB could
        /// be loaded into dtLc, with a message on failure.
        /// </summary>
        public static bool CheckOibVerify(string sOib, DataTable dtLc, out string sMsg)
        {
            sMsg = "";
            bool bIsOk = false;
            // An OIB shorter than 8 characters fails at once with an empty message and no
            // download.
            if (sOib.Length < 8)
            {
                return bIsOk;
            }
            string sLcInfo = "";
            bIsOk = teboweb.webdata.ReadWebFileToString(RegistryConfig.UpdateBinaryUrl, "lc.txt", out sMsg, out sLcInfo);
            // Text of 26 characters or fewer is treated as a failed download, even when the read
            // itself reported success.
            if (bIsOk && sLcInfo.Length > 26)
            {
                // A successful download without a matching line keeps false from the download
                // result unless PopulateLc adds a row; bIsOk is already true here, so it is not
                // reset in the else branch.
                if (PopulateLc(sLcInfo, dtLc, sOib) > 0)
                {
                    bIsOk = true;
                }
                else
                {
                    sMsg = "Error - No data DataTable Lc Info..";
                }
            }
            else
            {
                sMsg = "Error - Download data..";
            }
            return bIsOk;
        }


        //---------------------------------------------------------------------
        // data table za SPP
        public static DataTable CreateTableApp()
        {
            // Five string columns matching the five fields PopulateApp reads from each line.
            DataTable dt = new DataTable()
            {
                Columns = { { "Tip", typeof(string) }, { "AppName", typeof(string) }, { "Path", typeof(string) }, { "Version", typeof(string) }, { "DateVersion", typeof(string) } }
            };
            return dt;
        }

        /// <summary>
        /// Deletes every file under AppDir, including subfolders, whose name starts with an
        /// underscore, the form sRenameFor produces.
        /// </summary>
        public static bool DelRenamedFiles(string AppDir)
        {
            bool bIsOk = true;
            int iCount = 0;
            string sFileName, strMsg = "";
            // GetAllFiles returns null with a count of 0 for a missing folder, so the count test
            // also keeps the null array from being indexed.
            string[] files = GetAllFiles(AppDir, "_*.*", out iCount);
            if (iCount > 0)
            {
                for (int fi = 0; fi < iCount; fi++)
                {
                    sFileName = files[fi];
                    // Clears ReadOnly and Hidden first, then widens the ACL, so a delete that
                    // would be refused for those reasons can go ahead.
                    SetFileAtribut(sFileName, "N");
                    System.Threading.Thread.Sleep(50);
                    GrantAccess(sFileName);
                    // A failure on one file does not stop the loop; the rest are still tried, and
                    // the result is false if any one failed.
                    if (!TryToDelete(sFileName, out strMsg)) bIsOk = false;
                }
            }
            return bIsOk;
        }

        /// <summary>
        /// Searches recursively and gives the match count through iCount; a missing folder yields
        /// null rather than an empty array.
        /// </summary>
        public static string[] GetAllFiles(string sDirectory, string sPattern, out int iCount)
        {
            iCount = 0;
            if (!Directory.Exists(sDirectory))
            {
                return null;
            }
            string[] files = Directory.GetFiles(sDirectory, sPattern, SearchOption.AllDirectories);
            iCount = files.Count();
            return files;
        }

        /// <summary>
        /// Unlike PopulateLc, adds a row for every valid line whose first characters equal sTip,
        /// not only the first one.
        /// </summary>
        public static int PopulateApp(string sDataInfo, DataTable dtAppInfo, string sTip)
        {
            using (StringReader reader = new StringReader(sDataInfo))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // The same skip rules as PopulateLc apply, except that five fields are enough
                    // here.
                    if (line.Length == 0 || line[0] == '#') continue;
                    if (line.Length < 10) continue;
                    if (!line.StartsWith(sTip)) continue;
                    string[] splitord = line.Split(new char[] { ';' });
                    if (splitord.Count() < 5) continue;

                    DataRow dr = dtAppInfo.NewRow();
                    dr["Tip"] = splitord[0];
                    dr["AppName"] = splitord[1];
                    dr["Path"] = splitord[2];
                    dr["Version"] = splitord[3];
                    dr["DateVersion"] = splitord[4];
                    dtAppInfo.Rows.Add(dr);
                }
            }
            // Returns the total row count, including rows the table held before the call.
            return dtAppInfo.Rows.Count;
        }





        //FiskalcisDirApp\fiskalcis.zip downloan i unzip
        public static void DohvatiCertZipFile(string sDirApp, string sAplCerPath)
        {
            // Downloads the zip into sDirApp and extracts it to sAplCerPath; success is judged
            // only by whether sAplCerPath exists afterwards.
            string sMsg = "";
            string sDirTemp = "";
            string sZipFileName = @"fiskalcis.zip";
            sDirTemp = sDirApp + @"/";
            string sFullPath = sDirTemp + sZipFileName;
            // A leftover zip from an earlier run is deleted first so the existence check below
            // reflects only the new download.
            if (File.Exists(sFullPath))
            {
                TryToDelete(sFullPath, out sMsg);
            }
            sMsg = "";
            // Extraction runs only when the download reports success and the file is really on
            // disk.
            if (teboweb.webdata.downloadFromWeb(RegistryConfig.URLTxt, sZipFileName, sDirTemp) && File.Exists(sFullPath))
            {
                ZipClass.UnzipFile(sFullPath, sAplCerPath, out sMsg);
                // Short pause after extraction before the result is checked.
                System.Threading.Thread.Sleep(100);
            }
            // Logs under code D960 with the source URL and any unzip message; nothing is thrown or
            // returned to the caller.
            if (!File.Exists(sAplCerPath))
            {
                TrcLogError("D960", "Greška kod dohvata certifikata: " + RegistryConfig.URLTxt + " " + sMsg);
            }
        }








        //---------------------------------------------------------------------
        public static DataTable TrimAllStringField(DataTable dtt)
        {
            // Finds the string columns once, then trims every non-null string cell in place; the
            // same table object is returned for chaining.
            DataColumn[] dcs = dtt.Columns.Cast<DataColumn>().Where(c => c.DataType == typeof(string)).ToArray();
            foreach (DataRow row in dtt.Rows)
            {
                foreach (DataColumn dc in dcs)
                {
                    // DBNull cells are skipped because Field<string> on them would give null and
                    // Trim would throw.
                    if (row[dc] == System.DBNull.Value) continue;
                    row.SetField<String>(dc, row.Field<String>(dc).Trim());
                }
            }
            return dtt;
        }







        //---------------------------------------------------------------------
        public static string StrDec(string sInString, int iDec)
        {
            // Normalises a number string to exactly two decimals with "." as separator by cutting,
            // not rounding; iDec is not read.
            if (string.IsNullOrEmpty(sInString.Trim()) || sInString.Trim().Length == 0)
            {
                return "";
            }
            // Commas become dots first, so "12,5" and "12.5" are treated alike.
            string sOut = sInString.Trim().Replace(",", ".");
            string[] parts = sOut.Split(new Char[] { '.' });
            // No separator means a whole number: "12" becomes "12.00".
            if (parts.Length == 1)
            {// int
                sOut = parts[0] + ".00";
            }
            else if (parts.Length == 2)
            {// dec
                // Short fractions are padded and long ones cut: "12.5" becomes "12.50" and
                // "12.567" becomes "12.56".
                if (parts[1].Length < 2)
                {
                    parts[1] = parts[1].PadRight(2, '0');
                }
                sOut = parts[0] + "." + parts[1].Substring(0, 2);
            }
            else
            {
                // With more than one separator, such as "1.234,56", the original untrimmed input
                // comes back unchanged.
                sOut = sInString;
            } 
            return sOut;
        }

        //---------------------------------------------------------------------
        public static decimal RoundDec(string sInString, int iDec)
        {
            // Parses a number string with the current culture, rounds it to iDec places and
            // returns it as a decimal.
            string xsInString;
            if (string.IsNullOrEmpty(sInString.Trim()) || sInString.Trim().Length == 0)
            {
                // Blank input and a lone comma become "0,00", which parses to zero only under a
                // culture whose decimal separator is a comma.
                xsInString = "0,00";
            }
            else
            {
                xsInString = sInString.Trim();
            }
            if (xsInString.Length == 1 && xsInString == ",")
            {
                xsInString = "0,00";
            }
            // Math.Round without a mode rounds midpoints to even, so 2.345 with iDec 2 gives 2.34
            // and 2.355 gives 2.36.
            decimal dTT = Math.Round(Convert.ToDecimal(xsInString), iDec);
            // Formatting with a fixed "0.00…" pattern and parsing again gives a decimal with
            // exactly iDec digits of scale, for example 3.1 becomes 3.10.
            return Convert.ToDecimal(string.Format("{0:0." + new string('0', iDec) + "}", dTT));
        }


        //---------------------------------------------------------------------
        public static bool ChecNumber(char keyChar, string sText)
        {
            // A second comma gives true, as does any character outside digits, backspace (8),
            // enter (13), comma and minus; all other keys give false.
            if (keyChar == ',' && sText.Contains(","))
            {
                return true;
            }
            if (!char.IsDigit(keyChar) && keyChar != 8 && keyChar != 13 && keyChar != ',' && keyChar != '-')
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks one typed character against the OIB text typed so far; only ASCII digits can give
        /// true.
        /// </summary>
        public static bool ChecOib(char keyChar, string sText)
        {
            if (keyChar > (char)0x2f && keyChar < (char)0x3a)
            {
                // While fewer than 10 digits are in the box, any digit is accepted with no
                // message.
                if (sText.Length < 10)
                {
                    return true;
                }
                // The tenth digit already present means this key completes the 11-digit OIB, so
                // the whole number is checked and AppState.tmpMsg gets the outcome.
                if (sText.Length == 10)
                {
                    char ssc = keyChar;
                    if (VerifyOIB(sText + ssc) == true)
                    {
                        AppState.tmpMsg = "Verifikacija broja je OK";
                        return true;
                    }
                    AppState.tmpMsg = "OIB nije ispravno unesen";
                    return false;
                }
                // With 11 or more characters already present no digit is accepted, and the message
                // reports the maximum length.
                AppState.tmpMsg = "OIB ima maksimalno 11 brojeva";
                return false;
            }
            return false;
        }
        /// <summary>
        /// Checks an 11-digit OIB with the ISO 7064 MOD 11,10 check digit scheme, and rejects any
        /// length other than 11 and any non-digit character.
        /// </summary>
        public static bool VerifyOIB(string sOib)
        {
            if (sOib.Length != 11)
            {
                return false;
            }
            for (int i = 0; i < 11; i++)
            {
                if ((sOib[i] < 0x30) || (sOib[i] > 0x39))
                {
                    return false;
                }
            }
            // The running value starts at 10; each of the first ten digits is added mod 10 (with 0
            // mapped to 10), then doubled mod 11.
            int sum = 10;
            for (int i = 0; i < 10; i++)
            {
                sum += sOib[i] - 0x30;
                sum %= 10;
                if (sum == 0) sum = 10;
                sum *= 2;
                sum %= 11;
            }
            // The check digit is 11 minus the final value, with 10 mapped to 0; for "12345678903"
            // the loop ends at 8, so 3 is expected and the number passes.
            int n = 11 - sum;
            if (n == 10) n = 0;
            if (n != (sOib[10] - 0x30))
            {
                return false;
            }
            return true;
        }


        //---------------------------------------------------------------------
        public static bool IsNumber(string sText)
        {
            // True only when every character is an ASCII digit; an empty string gives true because
            // the loop never runs.
            int iLength = sText.Length;
            for (int i = 0; i < iLength; i++)
            {
                if (sText[i] < (char)0x30 || sText[i] > (char)0x39)
                {
                    return false;
                }
            }
            return true;
        }







        /// <summary>
        /// Returns the last iMaxLength characters, for example "ABCDEF".Right(3) gives "DEF"; null
        /// becomes an empty string and shorter strings come back whole.
        /// </summary>
        public static string Right(this string sValue, int iMaxLength)
        {
            if (string.IsNullOrEmpty(sValue))
            {
                sValue = string.Empty;
            }
            else if (sValue.Length > iMaxLength)
            {
                sValue = sValue.Substring(sValue.Length - iMaxLength, iMaxLength);
            }
            return sValue;
        }



        /// <summary>
        /// Writes each character's code as lowercase hex with at least two digits, for example "Az"
        /// gives "417a".
        /// </summary>
        public static string StrToHex(string asciiString)
        {
            string hex = "";
            string s = asciiString;
            for (int i = 0; i < s.Length; i++)
            {
                int cc = s[i];
                // Codes above 0xFF produce more than two digits, so HexToStr, which reads fixed
                // pairs, rebuilds only text whose codes stay within 0x00–0xFF.
                hex += String.Format("{0:x2}", Convert.ToUInt32(cc.ToString()));
            }
            return hex;
        }




        //---------------------------------------------------------------------
        public static string HexToStr(string HexValue)
        {
            // Consumes two hex digits per character from the front until the input is used up; an
            // odd length makes the last Substring throw.
            string StrValue = ""; while (HexValue.Length > 0)
            {
                StrValue +=
                  Convert.ToChar(Convert.ToUInt32(HexValue.Substring(0, 2), 16)
                  ).ToString();
                HexValue = HexValue.Substring(2, HexValue.Length - 2);
            }
            return StrValue;
        }


        //---------------------------------------------------------------------
        public static string EncodeTo(string HexValue)
        {
            // Shifts each character up by an offset that starts at 6 and grows by 2, wrapping to 6
            // once it passes 24, so offsets cycle 6, 8, … 24.
            int ix, iOff, iLen;
            string soutString = "";
            iLen = HexValue.Length;
            iOff = 6;
            for (ix = 0; ix < iLen; ix++)
            {
                if (iOff > 24)
                {
                    iOff = 6;
                }
                // For example "AB" becomes 'G' (65+6) and 'J' (66+8); DecodeFom undoes this only
                // if it walks the same offset sequence from the same start.
                soutString += ((char)(HexValue[ix] + iOff)).ToString();
                iOff = iOff + 2;
            }
            return soutString;
        }
        public static string DecodeFom(string sEncoded)
        {
            // Mirrors EncodeTo exactly, subtracting the same 6, 8, … 24 offset cycle position by
            // position.
            int ix, iOff, iLen;
            string soutString = "";
            iLen = sEncoded.Length;
            iOff = 6;
            for (ix = 0; ix < iLen; ix++)
            {
                if (iOff > 24)
                {
                    iOff = 6;
                }
                soutString += ((char)(sEncoded[ix] - iOff)).ToString();
                iOff = iOff + 2;
            }
            return soutString;
        }







        //---------------------------------------------------------------------
        public static string EncodecTo(string HexValue)
        {
            // Same scheme as EncodeTo but starting at 7: offsets run 7, 9, … 23, then 25 exceeds
            // 24 and resets to 6, so later characters follow the even 6–24 cycle.
            int ix, iOff, iLen;
            string soutString = "";
            iLen = HexValue.Length;
            iOff = 7;
            for (ix = 0; ix < iLen; ix++)
            {
                if (iOff > 24)
                {
                    iOff = 6;
                }
                soutString += ((char)(HexValue[ix] + iOff)).ToString();
                iOff = iOff + 2;
            }
            return soutString;
        }
        public static string DecodecFom(string sEncoded)
        {
            // Must start at 7 and reset exactly as EncodecTo does; pairing it with DecodeFom would
            // shift every character by the wrong amount.
            int ix, iOff, iLen;
            string soutString = "";
            iLen = sEncoded.Length;
            iOff = 7;
            for (ix = 0; ix < iLen; ix++)
            {
                if (iOff > 24)
                {
                    iOff = 6;
                }
                soutString += ((char)(sEncoded[ix] - iOff)).ToString();
                iOff = iOff + 2;
            }
            return soutString;
        }







        // VerifyRegParams
        //---------------------------------------------------------------------
        public static bool VerifyRegParams()
        {
            // Passes only when a certificate name is set, the stored OIB has 11 characters, and
            // the OIB read from that certificate equals it.
            if (RegistryConfig.PrivateCertName.Length == 0)
                return false;
            if (RegistryConfig.oib.Length != 11)
                return false;
            // Stores the certificate's OIB in AppState.oibIzCert as a side effect, whether or not
            // the checks that follow pass.
            AppState.oibIzCert = LanneLix.Fiscal.MiscHelpers.DohvatiOibIzCertifikata(RegistryConfig.PrivateCertName);
            if (AppState.oibIzCert.Length != 11)
                return false;
            if (AppState.oibIzCert != RegistryConfig.oib)
                return false;
            return true;
        }



        //---------------------------------------------------------------------
        public static void ClearBusinessPremises()
        {
            // Blanks the eleven address and label fields; DatumZadnjePrijave and PrijavaProslaOk
            // are left untouched.
            BusinessPremises.Oib = "";
            BusinessPremises.OznakaPoslProstora = "";
            BusinessPremises.OstaliTipoviAdrese = "";
            BusinessPremises.Ulica = "";
            BusinessPremises.KucniBroj = "";
            BusinessPremises.DodatakNaKB = "";
            BusinessPremises.BrojPoste = "";
            BusinessPremises.Naselje = "";
            BusinessPremises.Opcina = "";
            BusinessPremises.RadnoVrijeme = "";
            BusinessPremises.DatumPocetkaPrimjene = "";
            BusinessPremises.OznakaZatvaranja = "";
            BusinessPremises.SpecificnaNamjena = "";
        }



        //---------------------------------------------------------------------
        public static void SaveBusinessPremises()
        {
            // CreateSubKey opens the key or creates it, and opens it for writing, which SetValue
            // needs.
            RegistryKey rgg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\VER.01");
            if (rgg != null)
            {
                // The premises mark is written first because it names the subkey that holds the
                // remaining values.
                rgg.SetValue("OznakaPoslProstora", BusinessPremises.OznakaPoslProstora);
                rgg.Close();
            }
            else
            {
                MessageBox.Show("Error - problem sa Registry parametrima ??");
            }
            // The detail subkey is named after the mark, so each mark keeps its own set of values
            // side by side.
            RegistryKey rg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\" + BusinessPremises.OznakaPoslProstora);
            if (rg != null)
            {
                rg.SetValue("OstaliTipoviAdrese", BusinessPremises.OstaliTipoviAdrese);
                rg.SetValue("Ulica", BusinessPremises.Ulica);
                rg.SetValue("KucniBroj", BusinessPremises.KucniBroj);
                rg.SetValue("DodatakNaKB", BusinessPremises.DodatakNaKB);
                rg.SetValue("BrojPoste", BusinessPremises.BrojPoste);
                rg.SetValue("Naselje", BusinessPremises.Naselje);
                rg.SetValue("Opcina", BusinessPremises.Opcina);
                rg.SetValue("RadnoVrijeme", BusinessPremises.RadnoVrijeme);
                rg.SetValue("DatumPocetkaPrimjene", BusinessPremises.DatumPocetkaPrimjene);
                rg.SetValue("OznakaZatvaranja", BusinessPremises.OznakaZatvaranja);
                rg.SetValue("SpecificnaNamjena", BusinessPremises.SpecificnaNamjena);
                // Unlike ClearBusinessPremises, the save also writes DatumZadnjePrijave and
                // PrijavaProslaOk.
                rg.SetValue("DatumZadnjePrijave", BusinessPremises.DatumZadnjePrijave);
                rg.SetValue("PrijavaProslaOk", BusinessPremises.PrijavaProslaOk);
                rg.Close();
            }
            else
            {
                MessageBox.Show("Error - problem sa Registry parametrima ??");
            }
        }






        //---------------------------------------------------------------------
        public static void GetBusinessPremises()
        {
            // Clears the fields first so values missing from the registry come back as empty
            // strings rather than leftovers from an earlier load.
            ClearBusinessPremises();

            // OpenSubKey gives null when the key does not exist; then the mark stays empty and
            // only a message box reports it.
            RegistryKey rgg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\VER.01");
            if (rgg != null)
            {
                BusinessPremises.OznakaPoslProstora = (string)rgg.GetValue("OznakaPoslProstora", "");
                rgg.Close();
            }
            else
            {
                MessageBox.Show("Error - problem sa Registry parametrima ??");
            }
            // CreateSubKey is used even for reading, so loading a mark that has no subkey yet
            // creates an empty one.
            RegistryKey rg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\" + BusinessPremises.OznakaPoslProstora);
            if (rg != null)
            {
                // Each value is cast to string, so a value stored in the registry with another
                // type throws InvalidCastException.
                BusinessPremises.OstaliTipoviAdrese = (string)rg.GetValue("OstaliTipoviAdrese", "");
                BusinessPremises.Ulica = (string)rg.GetValue("Ulica", "");
                BusinessPremises.KucniBroj = (string)rg.GetValue("KucniBroj", "");
                BusinessPremises.DodatakNaKB = (string)rg.GetValue("DodatakNaKB", "");
                BusinessPremises.BrojPoste = (string)rg.GetValue("BrojPoste", "");
                BusinessPremises.Naselje = (string)rg.GetValue("Naselje", "");
                BusinessPremises.Opcina = (string)rg.GetValue("Opcina", "");
                BusinessPremises.RadnoVrijeme = (string)rg.GetValue("RadnoVrijeme", "");
                BusinessPremises.DatumPocetkaPrimjene = (string)rg.GetValue("DatumPocetkaPrimjene", "");
                BusinessPremises.OznakaZatvaranja = (string)rg.GetValue("OznakaZatvaranja", "");
                BusinessPremises.SpecificnaNamjena = (string)rg.GetValue("SpecificnaNamjena", "");
                // These two fields are not blanked by ClearBusinessPremises, so they change only
                // when this key is read.
                BusinessPremises.DatumZadnjePrijave = (string)rg.GetValue("DatumZadnjePrijave", "");
                BusinessPremises.PrijavaProslaOk = (string)rg.GetValue("PrijavaProslaOk", "");
                rg.Close();

            }
            else
            {
                MessageBox.Show("Error - problem sa Registry parametrima ??");
            }
        }




        //---------------------------------------------------------------------
        public static void ClearInvoiceMarks()
        {
            // ProknjBrojRac starts at "0" rather than empty; GetInvoiceMarks does not read it
            // back, so it keeps this value after a load.
            InvoiceFiles.ReceiptMarkNumber = "";
            InvoiceFiles.OznPosPr = "";
            InvoiceFiles.DeviceMark = "";
            InvoiceFiles.ProknjBrojRac = "0";     // inicijalni parametar
        }






        //---------------------------------------------------------------------
        public static void GetInvoiceMarks()
        {
            // Follows the same two-step lookup as GetBusinessPremises, but takes the mark from the
            // OznPosPr value.
            ClearInvoiceMarks();

            // The mark under VER.01 decides which subkey supplies the device mark and the receipt
            // mark number.
            RegistryKey rgg = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\VER.01");
            if (rgg != null)
            {
                InvoiceFiles.OznPosPr = (string)rgg.GetValue("OznPosPr", "");
                rgg.Close();
            }
            else
            {
                MessageBox.Show("Error - problem sa Registry parametrima ??");
            }
            RegistryKey rg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\" + InvoiceFiles.OznPosPr);
            if (rg != null)
            {
                // Registry value names differ from the field names: OznNapUr fills DeviceMark and
                // BrOznRac fills ReceiptMarkNumber.
                InvoiceFiles.DeviceMark = (string)rg.GetValue("OznNapUr", "");
                InvoiceFiles.ReceiptMarkNumber = (string)rg.GetValue("BrOznRac", "");
                rg.Close();
            }
            else
            {
                MessageBox.Show("Error - problem sa Registry parametrima ??");
            }
        }



        //---------------------------------------------------------------------
        public static void SaveInvoiceMarks()
        {
            // Writes OznPosPr first so the subkey name used next matches what GetInvoiceMarks will
            // look up.
            RegistryKey rgg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\VER.01");
            if (rgg != null)
            {
                rgg.SetValue("OznPosPr", InvoiceFiles.OznPosPr);
                rgg.Close();
            }
            else
            {
                MessageBox.Show("Error - problem sa Registry parametrima ??");
            }
            // The subkey name comes from the mark just saved, so saving with an empty OznPosPr
            // writes under the parent path.
            RegistryKey rg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\" + InvoiceFiles.OznPosPr);
            if (rg != null)
            {
                rg.SetValue("OznNapUr", InvoiceFiles.DeviceMark);
                rg.SetValue("BrOznRac", InvoiceFiles.ReceiptMarkNumber);
                rg.Close();
            }
            else
            {
                MessageBox.Show("Error - problem sa Registry parametrima ??");
            }
        }




        //---------------------------------------------------------------------
        public static Boolean PXml(string sXml, string sValueBeg, string sValueEnd, string sGroupBeg, string sGroupEnd, int iMod)
        {
            // Scans sXml for text between sValueBeg and sValueEnd, keeping position in XmlCursor
            // so repeated calls walk forward. A mode of 0 or -1 restarts at the beginning; any
            // other value continues from the last match.
            if (iMod == -1 || iMod == 0)
            {
                XmlCursor.bInit = false;
                XmlCursor.StartIndex = 0;
                XmlCursor.iEnd = 0;
                XmlCursor.iCursor = 0;
                XmlCursor.sMid = "";
                XmlCursor.sMsg = "";
                if (iMod == 0)
                {
                    // Mode 0 sets iEnd to 999999, but the value search below overwrites iEnd, so
                    // that number stays only if the search fails early.
                    XmlCursor.iEnd = 999999;
                }
            }

            // Mode -1 first finds the group start and end and moves the cursor just past the group
            // start; the value search then begins there.
            if (iMod == -1)
            {
                // sGroupBeg, sGroupEnd je ne prazan string
                XmlCursor.bInit = true;
                // Whitespace-only markers count as empty and are rejected with a message in
                // XmlCursor.sMsg.
                if (string.IsNullOrEmpty(sGroupBeg.Trim()) || string.IsNullOrEmpty(sGroupEnd.Trim()))
                {
                    XmlCursor.sMsg = "Error group params ?";
                    return false;
                }
                XmlCursor.StartIndex = sXml.IndexOf(sGroupBeg, 0);
                if (XmlCursor.StartIndex < 0)
                {
                    XmlCursor.sMsg = "Error begin group value not found ?";
                    return false;
                }
                XmlCursor.iCursor = XmlCursor.StartIndex + sGroupBeg.Length;
                // The group end is found and checked, but iEnd is replaced by the value search, so
                // the group end does not limit where the value may be found.
                XmlCursor.iEnd = sXml.IndexOf(sGroupEnd, XmlCursor.iCursor);
                if (XmlCursor.iEnd < 0)
                {
                    XmlCursor.sMsg = "Error end group value not found ?";
                    return false;
                }
            }
            // sValueBeg,sValueEnd su ne prazan string
            if (string.IsNullOrEmpty(sValueBeg.Trim()) || string.IsNullOrEmpty(sValueEnd.Trim()))
            {
                XmlCursor.sMsg = "Error search params ?";
                return false;
            }
            // The value search starts at the cursor; for "<a><b>1</b><b>2</b></a>" with "<b>" and
            // "</b>" in mode 0 the start is found at 3 and the cursor moves to 6.
            XmlCursor.StartIndex = sXml.IndexOf(sValueBeg, XmlCursor.iCursor);
            if (XmlCursor.StartIndex < 0)
            {
                XmlCursor.sMsg = "Error begin search params not found ?";
                return false;
            }
            XmlCursor.iCursor = XmlCursor.StartIndex + sValueBeg.Length;
            // An end marker that is missing leaves sMid as it was and returns false, while iCursor
            // has already moved past the start marker.
            XmlCursor.iEnd = sXml.IndexOf(sValueEnd, XmlCursor.iCursor);
            if (XmlCursor.iEnd < 0)
            {
                XmlCursor.sMsg = "Error search end params not found ?";
                return false;
            }
            // Continuing the example, iEnd is 7, sMid becomes "1" and the cursor moves to 11, so a
            // next call with mode 1 yields "2".
            XmlCursor.sMid = sXml.Substring(XmlCursor.iCursor, XmlCursor.iEnd - XmlCursor.iCursor);
            XmlCursor.iCursor = XmlCursor.iEnd + sValueEnd.Length;
            return true;
        }



        //---------------------------------------------------------------------
        public static void ClearRacunParams()
        {
            // Resets every counter, flag and field of the receipt being built, across AppState,
            // InvoiceFiles, InvoiceHeader, OptionalAmounts and ReceiptFields.
            AppState.VatCount = 0;
            AppState.PpCount = 0;
            AppState.OtherTaxCount = 0;
            AppState.FeeCount = 0;

            AppState.bDescRacun = false;
            AppState.bDescEcho = false;
            AppState.bDescPProstora = false;

            AppState.sEchoMessage = "";

            InvoiceFiles.sFilePath = "";
            InvoiceFiles.sFileBody = "";
            InvoiceFiles.sFileExt = "";
            InvoiceFiles.sFileOut = "";
            InvoiceFiles.sFileNameErr = "";
            InvoiceFiles.sFileWait = "";

            // Here ReceiptMarkNumber resets to "0", whereas ClearInvoiceMarks sets it to an empty
            // string.
            InvoiceFiles.ReceiptMarkNumber = "0";
            InvoiceFiles.OznPosPr = "";
            InvoiceFiles.DeviceMark = "";
            InvoiceFiles.ProknjBrojRac = "0";

            InvoiceHeader.Oib = "";
            InvoiceHeader.USustPdv = false;
            InvoiceHeader.DatVrijeme = "";
            InvoiceHeader.OznSlijed = "";

            OptionalAmounts.IznosOslobPdvSpecified = false;
            OptionalAmounts.VatExemptAmount = "";

            OptionalAmounts.IznosMarzaSpecified = false;
            OptionalAmounts.IznosMarza = "";

            OptionalAmounts.IznosNePodlOporSpecified = false;
            OptionalAmounts.IznosNePodlOpor = "";

            ReceiptFields.IznosUkupno = "";
            ReceiptFields.NacinPlac = "";
            ReceiptFields.OibOper = "";
            ReceiptFields.ZastKod = "";

            ReceiptFields.NakDost = false;
            ReceiptFields.ParagonBrRac = "";
            ReceiptFields.SpecNamj = "";
        }







        //---------------------------------------------------------------------        
        public static void StartOSK()
        {
            // Looks for the on-screen keyboard in Sysnative, then System32, then lets
            // Process.Start find the bare file name on the search path.
            var winDir = Environment.GetEnvironmentVariable("WINDIR");
            string sk = null;
            if (sk == null)
            {
                // Sysnative lets a 32-bit process on 64-bit Windows reach the real System32
                // instead of the redirected SysWOW64; sk is always null here, so this check always
                // runs.
                sk = Path.Combine(Path.Combine(winDir, "sysnative"), "osk.exe");
                if (!File.Exists(sk)) sk = null;
            }
            if (sk == null)
            {
                sk = Path.Combine(Path.Combine(winDir, "system32"), "osk.exe");
                if (!File.Exists(sk)) sk = null;
            }
            if (sk == null)
            {
                sk = "osk.exe";
            }
            // Process.Start throws if none of the three candidates can be started.
            Process.Start(sk);
        }





        //---------------------------------------------------------------------
        public static int GetCurrentIntTime()
        {
            // Seconds since local midnight, from 0 to 86399; for example 13:05:09 gives 9 + 5·60 +
            // 13·3600 = 47109.
            DateTime dt = DateTime.Now;
            return dt.Second + dt.Minute * 60 + dt.Hour * 3600;
        }



        //---------------------------------------------------------------------
        public static void TrcWaitPoint(string sPathFull, string sLogString, int iWait)
        {
            // The timestamp is taken before the sleep, so the logged time is when the call began,
            // not when the line was written.
            string time = DateTime.Now.ToString("MM/dd/yyyy h:mm tt");
            System.Threading.Thread.Sleep(iWait);
            // AppendText creates the file if needed, but the folder must already exist or a
            // DirectoryNotFoundException is thrown.
            using (StreamWriter w = File.AppendText(sPathFull))
            {
                w.WriteLine("{0} -> {1}", time, sLogString);
                w.Flush(); w.Close();
            }
        }



        //---------------------------------------------------------------------
        public static void TrcLogError(string sDesc, string sLogString)
        {
            // listing and time
            string stime = string.Format("{0:s}", DateTime.Now);
            // One error file per day, named like "20240131-Error.log" from the current date,
            // inside PU-LOG under AppState.grandParent.
            string sFileName = string.Format("{0:yyyyMMdd}-Error", DateTime.Now);
            // Every logged error also clears AppState.bSnimanje as a side effect.
            AppState.bSnimanje = false;
            using (StreamWriter w = File.AppendText(string.Format(AppState.grandParent + @"/PU-LOG/{0}.log", sFileName)))
            {
                // Line layout is code, sortable timestamp, then the message, for example "D960
                // 2024-01-31T09:15:02 …".
                w.WriteLine("{0} {1} {2}", sDesc, stime, sLogString);
                w.Flush(); w.Close();
            }
        }



        //---------------------------------------------------------------------
        public static void RestartAppItself(string sWay)
        {
            // Logs the restart reason through TrcLogError, so the PU-LOG folder must exist or the
            // restart is not reached.
            TrcLogError("App Restarted..", sWay);
            // The hidden cmd runs three pings to the loopback address, roughly a two-second delay,
            // before relaunching the executable, so the new instance starts after this one has
            // exited.
            Process.Start(new ProcessStartInfo()
            {
                Arguments = "/C ping 127.0.0.1 -n 3 && \"" + Application.ExecutablePath + "\"",
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                FileName = "cmd.exe"
            });
            // Exit closes the forms and ends the message loop; the relaunch is left to the
            // detached cmd process.
            Application.Exit();
        }


        //---------------------------------------------------------------------
        public static string SaveTargetLink(string sWhat)
        {
            // An XP system gets the plain HTTP choices below, any other system gets the TLS ones;
            // the label test relies on GetOSVersion returning "WinXP".
            bool bIsXpOs = false;
            if (GetOSVersion().StartsWith("WinXP"))
            {
                bIsXpOs = true;
            }
            else
            {
                bIsXpOs = false;
            }
            string sTargetLink = "";
            // Writes to the same VER.01 key used for the marks; the return value is the chosen
            // link or protocol, or an empty string for any other sWhat.
            RegistryKey rg = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\VER.01");
            if (rg != null)
            {
                #region Link service
                if (sWhat == "link")
                {
                    // The archive value lists the four known service endpoints separated by "; ",
                    // while only one of them becomes the active TargetLink.
                    string sArhTargetLink = @"https://cis.porezna-uprava.hr:8449/FiskalizacijaService; " +       //=klasika
                    @"https://cistest.apis-it.hr:8449/FiskalizacijaServiceTest; " +                         //=testna
                    @"http://localhost:3600/FiskalizacijaServiceTest; " +                                   //=testna lokalna
                    @"http://localhost:3600/FiskalizacijaService;";

                    rg.SetValue("TargetLinkArh", sArhTargetLink);
                    if (bIsXpOs)
                    {
                        // XP uses the local HTTP endpoint; every other system uses the remote
                        // HTTPS one.
                        sTargetLink = "http://localhost:3600/FiskalizacijaService";
                    }
                    else
                    {
                        sTargetLink = "https://cis.porezna-uprava.hr:8449/FiskalizacijaService";
                    }
                    rg.SetValue("TargetLink", sTargetLink);
                }
                #endregion
                #region protokol
                if (sWhat == "prot")
                {
                    // Stores the list of protocol choices, then the active one in sTlsSsl: HTTP on
                    // XP, TLSv12 elsewhere.
                    string sTlsSslArh = @"HTTP; TLSv11; TLSv12;";
                    rg.SetValue("sTlsSslArh", sTlsSslArh);
                    if (bIsXpOs)
                    {
                        sTargetLink = "HTTP";
                    }
                    else
                    {
                        sTargetLink = "TLSv12";
                    }
                    rg.SetValue("sTlsSsl", sTargetLink);
                }
                #endregion
                rg.Close();
            }
            return sTargetLink;
        }


        //---------------------------------------------------------------------
        public static void GetExtReg()
        {
            // Loads the external exchange database and printer settings from a separate registry
            // key; if that key is missing, every field keeps its earlier value.
            RegistryKey rgg = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\SELDARA\Xchange\Params");
            if (rgg != null)
            {
                ExchangeSettings.szHost = (string)rgg.GetValue("host", "");
                ExchangeSettings.szUid = (string)rgg.GetValue("user", "");
                ExchangeSettings.Password = (string)rgg.GetValue("password", "");
                ExchangeSettings.szDataBase = (string)rgg.GetValue("edatabase", "");
                ExchangeSettings.FiscalOib = (string)rgg.GetValue("FiskOib", "");
                ExchangeSettings.szFiskOznPros = (string)rgg.GetValue("FiskOznPros", "");
                ExchangeSettings.szTlCheck = (string)rgg.GetValue("szTlCheck", "");
                // bSustavPdv and Blagajna are cast to int, so they must be stored as DWORD values;
                // the flags below must be strings.
                ExchangeSettings.bSustavPdv = (int)rgg.GetValue("bSustavPdv", 1);

                int iBlagjina = (int)rgg.GetValue("Blagajna", 1);
                PageLayoutSettings.MkdCode = iBlagjina.ToString();

                // Each flag is false only for the exact string "0"; any other stored text counts
                // as true, and bRightSideQR defaults to true when absent.
                Printeri.PrintOptions.bKuhProred = ((string)rgg.GetValue("bProred", "0")) == "0" ? false : true;
                Printeri.PrintOptions.bDoubleHight = ((string)rgg.GetValue("bDoubleHight", "0")) == "0" ? false : true;
                Printeri.PrintOptions.bDrawerPIN2 = ((string)rgg.GetValue("bDrawerPIN2", "0")) == "0" ? false : true;
                Printeri.PrintOptions.bDirektA4 = ((string)rgg.GetValue("bDirektA4", "0")) == "0" ? false : true;
                Printeri.PrintOptions.bRightSideQR = ((string)rgg.GetValue("bRightSideQR", "1")) == "0" ? false : true;
                Printeri.PrintOptions.bGraficQR = ((string)rgg.GetValue("bGraficQR", "0")) == "0" ? false : true;


                string sL = (string)rgg.GetValue("sLevel", "M");
                // Maps the QR error-correction letter to an index: L to 0, M to 1, Q to 2, and
                // anything else, including H, to 3.
                Printeri.PrintOptions.iLevel = (sL == "L") ? 0 : (sL == "M") ? 1 : (sL == "Q") ? 2 : 3;

                string sPMult = (string)rgg.GetValue("dPrinterMult", "200");
                // A missing value defaults to "200", but text that fails to parse falls back to
                // 260.
                if (!double.TryParse(sPMult, out Printeri.PrintOptions.dPrinterMult))
                    Printeri.PrintOptions.dPrinterMult = 260;

                // A failed parse leaves iLineSpace at 0, because TryParse writes 0 to its out
                // argument on failure.
                int.TryParse(((string)rgg.GetValue("iLineSpace", "0")), out Printeri.PrintOptions.iLineSpace);

                rgg.Close();
            }
            // A non-empty premises mark is what turns on the exchange; without it the flag is
            // cleared and no connection string is built.
            if (ExchangeSettings.szFiskOznPros.Length > 0)
            {
                ExchangeSettings.bFisklXch = true;
                if (ExchangeSettings.szHost.Length == 0)
                {
                    ExchangeSettings.szHost = "localhost";
                }
                // Every password except one fixed value gets a fixed suffix before it goes into
                // the connection string.
                if (ExchangeSettings.Password != "ssRoot")
                {   // dodaj identifikator  
                    ExchangeSettings.Password += "<PASSWORD_SUFFIX>"; 
                }
                // Builds a SQL Server style connection string from the host, database, user and
                // adjusted password read above.
                ExchangeSettings.ConnectionString = string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3};",
                    ExchangeSettings.szHost, ExchangeSettings.szDataBase, ExchangeSettings.szUid, ExchangeSettings.Password);
            }
            else
            {
                ExchangeSettings.bFisklXch = false;
            }
        }

    }
}
