/*
 * Turns fixed-width request files from the PU-IN folder into fiscal calls and writes a one-line
 * answer for each to PU-OUT. ReadInFiles takes the *.in files in order of creation time and hands
 * each to SendOneInFile, which passes each recognised "Dxxx" line to its GetDxxx parser. The
 * parsers fill shared static holders such as InvoiceHeader, InvoiceFiles, ReceiptFields, the tax
 * breakdowns, BusinessPremises and AppState, and set flags that choose the invoice,
 * business-premises or echo path. The invoice path computes the protective code with
 * ZastitniKodIzracun, builds a RacunType, sends it through TlsSoap and then deletes the input file
 * or renames it to .inw or .err, depending on the response. Because all of this state is static,
 * one file must be finished before the next one starts, and SendOneInFile resets the state first.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Data;


namespace LanneLix.Fiscal
{
    /// <summary>
    /// Has no instance state. Its methods share the static holders named in the code, so they
    /// depend on each other: values left by the GetDxxx parsers are read later by SendOneInFile,
    /// CallPprostor and CallEcho, and flags set before a send are read by TrcLog.
    /// </summary>
    public static class MiscHelpers
    {
        /// <summary>
        /// Pads every part with D2 or D4, so day 5 becomes "05" and the {0,2} widths never add
        /// spaces. For four-digit years the result is dd.MM.yyyyTHH:mm:ss, 19 characters, the same
        /// length SendOneInFile requires for InvoiceHeader.DatVrijeme.
        /// </summary>
        public static string FormatirajDatumVrijeme(DateTime dtv)
        {
            return string.Format("{0,2}.{1,2}.{2,4}T{3,2}:{4,2}:{5,2}",
                dtv.Day.ToString("D2"),
                dtv.Month.ToString("D2"),
                dtv.Year.ToString("D4"),
                dtv.Hour.ToString("D2"),
                dtv.Minute.ToString("D2"),
                dtv.Second.ToString("D2"));
        }
        /// <summary>
        /// Same padding as FormatirajDatumVrijeme without the time part, giving dd.MM.yyyy, 10
        /// characters for four-digit years.
        /// </summary>
        public static string FormatirajDatum(DateTime dtv)
        {
            return string.Format("{0,2}.{1,2}.{2,4}",
                dtv.Day.ToString("D2"),
                dtv.Month.ToString("D2"),
                dtv.Year.ToString("D4"));
        }
        /// <summary>
        /// Uses DateTime.Now, the local clock. SavePrijavaPpToFile uses the result as the timestamp
        /// on the first line of each logged registration.
        /// </summary>
        public static string DohvatiFormatiranoTrenutnoDatumVrijeme()
        {
            return FormatirajDatumVrijeme(DateTime.Now);
        }
        /// <summary>
        /// Changes the caller's variable only when it is null or empty, filling in a fixed reply
        /// text. Any non-empty message is left as it is.
        /// </summary>
        public static void FormatirajEchoPoruku(ref string poruka)
        {
            if (string.IsNullOrEmpty(poruka))
            {
                poruka = "Odziv servera PU je ok.";
            }
        }
        /// <summary>
        /// Returns the 11 characters after the last "HR" that comes before the last "C=HR" in the
        /// certificate subject. It returns "" when the argument is empty, when no certificate is
        /// found, or when those characters are not exactly 11 long.
        /// </summary>
        public static string DohvatiOibIzCertifikata(string certificateSubject)
        {
            if (certificateSubject.Length == 0)
            {
                return "";
            }

            string sOIB = "";
            // The certificate is looked up by the subject that was passed in. A null result skips
            // the parsing, so sOIB stays "".
            X509Certificate2 cert = potpis.DohvatiCertifikat(certificateSubject);
            if (cert != null)
            {
                string sFirma = cert.Subject.Trim();
                // Example: for the subject "O=Shop HR12345678901, C=HR", pos is 22. Substring(1,
                // 21) keeps "=Shop HR12345678901, ". The last "HR" in that is at index 6, so the
                // 11 characters from index 8 are "12345678901". Without "C=HR", pos is -1 and the
                // length becomes Math.Max(-2, 0) = 0, which yields "".
                int pos = sFirma.LastIndexOf("C=HR");
                string sPoslije = sFirma.Substring(1, Math.Max(pos - 1, 0));
                pos = sPoslije.LastIndexOf("HR");
                // Math.Min keeps Substring within range when fewer than 11 characters follow "HR".
                // The length check below then rejects such short results.
                sOIB = pos < 0 ? "" : sPoslije.Substring(pos + 2, Math.Min(11, sPoslije.Length - pos - 2));
                if (sOIB.Length != 11) sOIB = "";
            }
            return sOIB;
        }
        /// <summary>
        /// Produces a 32-character lowercase hex code: an RSA signature over the ASCII bytes of
        /// sZaPotpis with SHA-1, then the MD5 of that signature. Any failure, including a missing
        /// certificate or private key, returns "". Both GetDXCH and SendOneInFile treat any result
        /// whose length is not 32 as a failure.
        /// </summary>
        public static string ZastitniKodIzracun(string certificateSubject, string sZaPotpis)
        {
            string hash = "";
            byte[] signature = null;
            // The key is taken from the certificate named by RegistryConfig.PrivateCertName.
            // GetD101 and GetD190 change the configuration this name belongs to, and SendOneInFile
            // restores it when the next file starts.
            X509Certificate2 cert = potpis.DohvatiCertifikat(RegistryConfig.PrivateCertName);

            if (cert != null && cert.HasPrivateKey)
            {
                try
                {

                    // If the private key is not an RSACryptoServiceProvider, the cast throws
                    // InvalidCastException. The general catch below turns that into "".
                    RSACryptoServiceProvider rsacsp = (RSACryptoServiceProvider)cert.PrivateKey;
                    // Encoding.ASCII replaces any character outside 7-bit ASCII with '?'. Such
                    // text changes the bytes that get signed.
                    byte[] arrayZaPotpis = System.Text.Encoding.ASCII.GetBytes(sZaPotpis);
                    signature = rsacsp.SignData(arrayZaPotpis, new SHA1CryptoServiceProvider());
                    // MD5 always yields 16 bytes, so the hex string is always 32 characters. That
                    // is the length callers test for.
                    hash = GetMd5Hash(MD5.Create(), signature);
                }
                catch (CryptographicException ce)
                {
                    string sErr = ce.Message;
                    // The exception text is read into sErr and then dropped. Only the empty return
                    // value tells the caller that the step failed.
                    return "";
                }
                catch (Exception ex)
                {
                    string sErr = ex.Message;
                    return "";
                }

            }
            else
            {
                return "";
            }
            return hash;
        }
        /// <summary>
        /// Encrypts the UTF-8 bytes of sZaPotpis with the RSA key of the
        /// RegistryConfig.PrivateCertName certificate, encodes the result as Base64 and returns the
        /// MD5 hex of that Base64 text. Errors show a modal message box and lead to a "" return.
        /// </summary>
        public static string EncryptString(string certificateSubject, string sZaPotpis)
        {
            string encrypted = "";
            X509Certificate2 cert = potpis.DohvatiCertifikat(RegistryConfig.PrivateCertName);
            if (cert != null)
            {
                if (cert.HasPrivateKey)
                {
                    try
                    {
                        RSACryptoServiceProvider rsacsp = (RSACryptoServiceProvider)cert.PrivateKey;
                        byte[] data = Encoding.UTF8.GetBytes(sZaPotpis);
                        // Passing true selects OAEP padding. The Decrypt call in DecryptString
                        // uses the same setting.
                        byte[] encbuff = rsacsp.Encrypt(data, true);
                        encrypted = Convert.ToBase64String(encbuff);
                    }
                    catch (CryptographicException ce)
                    {
                        MessageBox.Show(ce.Message, ce.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // A missing certificate, a missing private key or a caught exception all leave
            // encrypted empty, and each of these ends here with "".
            if (encrypted.Length == 0)
            {
                return "";
            }
            // The hash is taken over the Base64 text through GetMD5Hash(string), not over the raw
            // ciphertext bytes.
            string md5hash = GetMD5Hash(encrypted);

            // dekriptiranje
            DecryptString(cert, encrypted);

            return md5hash;
        }
        /// <summary>
        /// Reverses the Base64 and OAEP encryption of EncryptString with the same certificate's
        /// private key and decodes the bytes as UTF-8. On an error it shows a message box and
        /// returns "".
        /// </summary>
        private static string DecryptString(X509Certificate2 cert, string encrypted)
        {
            string decrypted = "";
            try
            {
                RSACryptoServiceProvider rsacsp = (RSACryptoServiceProvider)cert.PrivateKey;
                // DATA je byte array koji je šifriran
                byte[] data = Convert.FromBase64String(encrypted);
                byte[] userDataBuff = rsacsp.Decrypt(data, true);
                decrypted = Encoding.UTF8.GetString(userDataBuff);

            }
            catch (CryptographicException ce)
            {
                MessageBox.Show(ce.Message, ce.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return decrypted;
        }
        /// <summary>
        /// Hashes the ASCII bytes of input and returns 32 lowercase hex characters. EncryptString
        /// uses it.
        /// </summary>
        public static string GetMD5Hash(string input)
        {
            // Create a new instance of the MD5 object.
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5Hasher.ComputeHash(data);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" gives two lowercase hex digits per byte, so the 16 MD5 bytes always become
                // 32 characters.
                sBuilder.Append(hash[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// <summary>
        /// Hex-formats an MD5 hash over raw bytes with the MD5 instance passed in.
        /// ZastitniKodIzracun uses it on the signature bytes.
        /// </summary>
        private static string GetMd5Hash(MD5 md5Hash, byte[] input)
        {
            // Compute the hash of the input bytes.
            byte[] data = md5Hash.ComputeHash(input);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// <summary>
        /// Appends an entry to the day's log in grandParent/PU-LOG and, once per send, captures the
        /// IdPoruke of the logged XML.
        /// </summary>
        public static void TrcLog(string sDesc, string sLogString)
        {
            // The name depends only on the current local date, e.g. yyyyMMdd, so every entry of
            // one day goes into the same .log file.
            string txtFilePath = string.Format("{0:yyyyMMdd}", DateTime.Now);
            // Every log call clears bSnimanje. SendOneInFile, CallPprostor and CallEcho set it to
            // true just before each send.
            AppState.bSnimanje = false;
            
            // bParseID is set by SendOneInFile and CallPprostor before a send and is cleared here
            // on the first log call, so only the first entry after that point fills sIdMessage.
            // Those methods later require the response's IdPoruke to equal sIdMessage.
            if (AppState.bParseID)
            {
                AppState.sIdMessage = "";
                AppState.bParseID = false;
                // PXml leaves the text between the two tags in XmlCursor.sMid. When the tag is
                // missing, sIdMessage stays "", so a later comparison with a 36-character response
                // id fails.
                if (AppUtilities.PXml(sLogString, "<tns:IdPoruke>", "</tns:IdPoruke>", "", "", 0))
                {
                    AppState.sIdMessage = XmlCursor.sMid;
                }

            }
                using (StreamWriter sw = File.AppendText(string.Format(AppState.grandParent + @"/PU-LOG/{0}.log", txtFilePath)))
                {
                    // Each entry is "sDesc sLogString" followed by a line holding "--", which
                    // separates entries in the day file.
                    sw.WriteLine("{0} {1}\r\n--", sDesc, sLogString);
                    sw.Flush();
                    sw.Close();
                }
        }
        /// <summary>
        /// Appends one line "sDescsLogString", with no space between them, in code page 1250.
        /// SendOneInFile uses it to add a "D1041" record to an input file before moving it to .inw.
        /// </summary>
        public static void TrcAddToFile(string sDesc, string sPathFull, string sLogString)
        {
            using (TextWriter tw = new StreamWriter(sPathFull, true, Encoding.GetEncoding(1250)))
            {
                tw.WriteLine("{0}{1}", sDesc, sLogString);
                tw.Flush();
                tw.Close();
            }
        }
        /// <summary>
        /// Overwrites the file with a single line "sDescsLogString" in code page 1250. For answer
        /// files, each .out line therefore starts with the four-character code, e.g. "D200", and is
        /// followed directly by the status digit.
        /// </summary>
        public static void TrcOutLog(string sDesc, string sPathFull, string sLogString)
        {
            using (TextWriter tw = new StreamWriter(sPathFull, false, Encoding.GetEncoding(1250)))
            {
                tw.WriteLine("{0}{1}", sDesc, sLogString);
                tw.Flush();
                tw.Close();
            }
        }

        /// <summary>
        /// Appends the business premises data just registered to PrijavePoslovnogProstora.txt, one
        /// field per line. CallPprostor calls it only after a successful response.
        /// </summary>
        public static void SavePrijavaPpToFile()
        {
            string dt = MiscHelpers.DohvatiFormatiranoTrenutnoDatumVrijeme();

            using (StreamWriter sw = File.AppendText(AppState.grandParent + @"/PU-LOG/PrijavePoslovnogProstora.txt"))
            {
                sw.WriteLine("{0}  {1}", dt, "ID Prijave posl. prostora = " + BusinessPremises.IdPrijavePP);
                // Nineteen spaces, the length of a dd.MM.yyyyTHH:mm:ss timestamp, so the later
                // lines line up under the first.
                dt = "                   ";
                sw.WriteLine("{0}  {1}", dt, "Oznaka poslovnog prostora = " + BusinessPremises.OznakaPoslProstora);
                sw.WriteLine("{0}  {1}", dt, "Ulica                     = " + BusinessPremises.Ulica);
                sw.WriteLine("{0}  {1}", dt, "Kučni broj                = " + BusinessPremises.KucniBroj);
                sw.WriteLine("{0}  {1}", dt, "Dodatak kučnom broju      = " + BusinessPremises.DodatakNaKB);
                sw.WriteLine("{0}  {1}", dt, "Broj pošte                = " + BusinessPremises.BrojPoste);
                sw.WriteLine("{0}  {1}", dt, "Naselje                   = " + BusinessPremises.Naselje);
                sw.WriteLine("{0}  {1}", dt, "Opčina                    = " + BusinessPremises.Opcina);
                sw.WriteLine("{0}  {1}", dt, "Ostali tipovi adrese      = " + BusinessPremises.OstaliTipoviAdrese);
                sw.WriteLine("{0}  {1}", dt, "Radni vrijeme             = " + BusinessPremises.RadnoVrijeme);
                sw.WriteLine("{0}  {1}", dt, "Datum početka primjene    = " + BusinessPremises.DatumPocetkaPrimjene);
                sw.WriteLine("{0}  {1}", dt, "Oznaka zatvaranja         = " + BusinessPremises.OznakaZatvaranja);
                sw.WriteLine("{0}  {1}", dt, "Specifična namjena        = " + BusinessPremises.SpecificnaNamjena);
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Creates the folder if it does not exist and returns its DirectoryInfo. If the
        /// DirectoryInfo constructor throws, the error is logged under D960 and null is returned.
        /// </summary>
        public static DirectoryInfo GenerirajProvjeriMapu(string mapa)
        {
            DirectoryInfo providermapa = null;

            try
            {
                providermapa = new DirectoryInfo(mapa);
                if (providermapa.Exists == false)
                {
                    providermapa.Create();
                }
            }
            catch (Exception e)
            {
                AppUtilities.TrcLogError("D960", "Greška kod kreiranja mape:{0} " + e.Message);
            }
            return providermapa;
        }

        /// <summary>
        /// Each GetDxxx reads a fixed-width record whose first four characters are the record code,
        /// so fields start at index 4. When a line is too short for its fields, most of them set
        /// AppState.bFormatError and store nothing. This one takes everything after the code as the
        /// echo text.
        /// </summary>
        public static void GetD150(string line)  //tekstualna poruka
        {

            if (line.Length < 5)
            {
                AppState.bFormatError = true;
                return;
            }
            // Setting bDescEcho makes SendOneInFile call CallEcho, unless an invoice record also
            // set bDescRacun.
            AppState.sEchoMessage = line.Substring(4, line.Length - 4).Trim();
            AppState.bDescEcho = true;
        }
        /// <summary>
        /// Layout: OIB in characters 4-14, then the premises mark from 15 to the end. The minimum
        /// of 16 ensures at least one character of the mark.
        /// </summary>
        public static void GetD160(string line)  //OIB  Oznaka PP
        {
            if (line.Length < 16)
            {
                AppState.bFormatError = true;
                return;
            }
            BusinessPremises.Oib = line.Substring(4, 11).Trim();
            BusinessPremises.OznakaPoslProstora = line.Substring(15, line.Length - 15).Trim();
            // Selects the CallPprostor path in SendOneInFile when no invoice record is present.
            AppState.bDescPProstora = true;

        }
        /// <summary>
        /// Layout: Opcina 35 characters from 4, Naselje 35 from 39, BrojPoste 12 from 74,
        /// DodatakNaKB 4 from 86, KucniBroj 4 from 90 and Ulica from 94 to the end. A length of 95
        /// guarantees at least one street character. Each field is trimmed, so a field made only of
        /// spaces becomes "".
        /// </summary>
        public static void GetD161(string line)  //Općina  Naselje, Broj pošte, dodatak KB, KB, Ulica
        {
            if (line.Length < 95)
            {
                AppState.bFormatError = true;
                return;
            }
            BusinessPremises.Opcina = line.Substring(4, 35).Trim();
            BusinessPremises.Naselje = line.Substring(39, 35).Trim();
            BusinessPremises.BrojPoste = line.Substring(74, 12).Trim();
            BusinessPremises.DodatakNaKB = line.Substring(86, 4).Trim();
            BusinessPremises.KucniBroj = line.Substring(90, 4).Trim();
            BusinessPremises.Ulica = line.Substring(94, line.Length - 94).Trim();
        }
        /// <summary>
        /// Any text after the code becomes the other address type. CallPprostor then clears the
        /// street fields parsed from D161.
        /// </summary>
        public static void GetD162(string line)  // Ostali tipovi adrese 
        {
            if (line.Length < 5)
            {
                AppState.bFormatError = true;
                return;
            }
            BusinessPremises.OstaliTipoviAdrese = line.Substring(4, line.Length - 4).Trim();
        }
        /// <summary>
        /// Everything after the code, trimmed, is stored as the working hours.
        /// </summary>
        public static void GetD163(string line)  // radno vrijeme
        {
            if (line.Length < 5)
            {
                AppState.bFormatError = true;
                return;
            }
            BusinessPremises.RadnoVrijeme = line.Substring(4, line.Length - 4).Trim();
        }
        /// <summary>
        /// Layout: a 10-character date in characters 4-13, then an optional "Z" at 14. Any other
        /// character, or no character, clears OznakaZatvaranja.
        /// </summary>
        public static void GetD164(string line)  // Datum početka primjene 
        {
            if (line.Length < 14)
            {
                AppState.bFormatError = true;
                return;
            }
            BusinessPremises.DatumPocetkaPrimjene = line.Substring(4, 10).Trim();
            // The Length check keeps Substring in range, since a line of exactly 14 characters is
            // allowed.
            if (line.Length > 14 && line.Substring(14, 1) == "Z")
            {
                BusinessPremises.OznakaZatvaranja = "Z";
            }
            else
            {
                BusinessPremises.OznakaZatvaranja = "";
            }
        }
        /// <summary>
        /// CallPprostor later rejects values shorter than 11 characters after trimming.
        /// </summary>
        public static void GetD165(string line) //specifična namjena
        {
            if (line.Length < 5)
            {
                AppState.bFormatError = true;
                return;
            }
            BusinessPremises.SpecificnaNamjena = line.Substring(4, line.Length - 4).Trim();
        }

        /// <summary>
        /// Layout: receipt number 20 characters from 4, premises mark 20 from 24 and device mark
        /// from 44 to the end. Setting bDescRacun selects the invoice path in SendOneInFile, which
        /// takes priority over echo and premises records.
        /// </summary>
        public static void GetD100(string line)  // baza za registraciju računa
        {

            if (line.Length < 45)
            {
                AppState.bFormatError = true;
                return;
            }
            InvoiceFiles.ReceiptMarkNumber = line.Substring(4, 20).Trim();
            InvoiceFiles.OznPosPr = line.Substring(24, 20).Trim();
            InvoiceFiles.DeviceMark = line.Substring(44, line.Length - 44).Trim();
            AppState.bDescRacun = true;
        }
        /// <summary>
        /// Layout: OIB 11 from 4, a VAT flag at 15, OznSlijed at 16 and DatVrijeme as 19 characters
        /// from 17. A minimum of 36 covers them exactly.
        /// </summary>
        public static void GetD101(string line) //Oib, uSustPdv, slijednost, Datum i vrijeme izdavanja računa ///D101
        {

            if (line.Length < 36)
            {
                AppState.bFormatError = true;
                return;
            }
            InvoiceHeader.Oib = line.Substring(4, 11).Trim();
            // Only "1" means true; any other character, including a space, stores false.
            if (line.Substring(15, 1) == "1")
            {
                InvoiceHeader.USustPdv = true;
            }
            else
            {
                InvoiceHeader.USustPdv = false;
            }
            InvoiceHeader.OznSlijed = line.Substring(16, 1).Trim();
            InvoiceHeader.DatVrijeme = line.Substring(17, 19).Trim();
            // When enableMoreCert is "1", the invoice's own OIB replaces RegistryConfig.oib, so
            // the OIB check in SendOneInFile compares the value against itself. The original OIB
            // and certificate name are saved only once, while oibTmp is empty, so a second D101
            // cannot overwrite the saved originals. SendOneInFile restores them when the next file
            // starts.
            if (RegistryConfig.enableMoreCert == "1")
            { 
                if (RegistryConfig.oibTmp.Length == 0)
                {
                    RegistryConfig.PrivateTmpCertName = RegistryConfig.PrivateCertName;
                    RegistryConfig.oibTmp = RegistryConfig.oib;
                }
                RegistryConfig.oib = InvoiceHeader.Oib;
            }
        }
        /// <summary>
        /// Layout: operator OIB 11 characters from 4, payment code 1 at 15, total from 16 to the
        /// end.
        /// </summary>
        public static void GetD102(string line)  //podaci o racunu  TipNac iznosUkupno ///D102
        {
            if (line.Length < 20)
            {
                AppState.bFormatError = true;
                return;
            }
            ReceiptFields.OibOper = line.Substring(4, 11).Trim();
            ReceiptFields.NacinPlac = line.Substring(15, 1).Trim();
            AppState.TempValue1 = line.Substring(16, line.Length - 16).Trim();
            // The total is stored as the string returned by AppUtilities.StrDec with 2 as its
            // second argument. TempValue1 is only scratch space here and is overwritten by later
            // records.
            ReceiptFields.IznosUkupno = AppUtilities.StrDec(AppState.TempValue1, 2);

        }
        /// <summary>
        /// Character 4 sets NakDost: only "1" means true. A 32-character ZastKod in characters 5-36
        /// is optional. A line of 5 to 36 characters sets only the flag, so "D1041" appended by
        /// SendOneInFile turns NakDost on. Because later lines overwrite earlier ones, it also
        /// overrides a "D1040" earlier in the file.
        /// </summary>
        public static void GetD104(string line)  // naknadna dostava, zaštitni kod
        {
            if (line.Length < 5)
            {
                AppState.bFormatError = true;
                return;
            }
            if (line.Substring(4, 1) == "1")
            {
                ReceiptFields.NakDost = true;
            }
            else
            {
                ReceiptFields.NakDost = false;
            }
            // Returning here is not a format error. ZastKod keeps whatever an earlier line or the
            // clearing step left in it.
            if (line.Length < 37)
            {
                return;
            }
            ReceiptFields.ZastKod = line.Substring(5, 32).Trim();
            // Trimming can shorten the value. Anything other than exactly 32 characters is
            // dropped, so SendOneInFile will compute the code itself.
            if (ReceiptFields.ZastKod.Length != 32)
            {
                ReceiptFields.ZastKod = "";
            }
        }
        /// <summary>
        /// Everything after the code, trimmed, is the paragon number. SendOneInFile sends it only
        /// when it is non-empty.
        /// </summary>
        public static void GetD105(string line) // Paragon br ///D105
        {
            if (line.Length < 5)
            {
                AppState.bFormatError = true;
                return;
            }
            ReceiptFields.ParagonBrRac = line.Substring(4, line.Length - 4).Trim();
        }
        /// <summary>
        /// The special purpose text is sent in RacunType only when it is non-empty after trimming.
        /// </summary>
        public static void GetD106(string line)  // spec namjena ///D106
        {
            if (line.Length < 5)
            {
                AppState.bFormatError = true;
                return;
            }
            ReceiptFields.SpecNamj = line.Substring(4, line.Length - 4).Trim();
        }
        /// <summary>
        /// The minimum of 8 means at least four characters after the code. The amount is converted
        /// with StrDec, and the Specified flag is raised only when the result is non-empty, so an
        /// amount that converts to "" is left out of RacunType.
        /// </summary>
        public static void GetD107(string line)  //iznos oslob pdv  /*D107
        {

            if (line.Length < 8)
            {
                AppState.bFormatError = true;
                return;
            }
            AppState.TempValue1 = line.Substring(4, line.Length - 4).Trim();
            OptionalAmounts.VatExemptAmount = AppUtilities.StrDec(AppState.TempValue1, 2);

            if (OptionalAmounts.VatExemptAmount.Length > 0)
            {
                OptionalAmounts.IznosOslobPdvSpecified = true;
            }

        }
        /// <summary>
        /// Same layout and Specified rule as GetD107, for the margin amount.
        /// </summary>
        public static void GetD108(string line) //iznos marza ///D108
        {
            if (line.Length < 8)
            {
                AppState.bFormatError = true;
                return;
            }
            AppState.TempValue1 = line.Substring(4, line.Length - 4).Trim();
            OptionalAmounts.IznosMarza = AppUtilities.StrDec(AppState.TempValue1, 2);
            if (OptionalAmounts.IznosMarza.Length > 0)
            {
                OptionalAmounts.IznosMarzaSpecified = true;
            }
        }
        /// <summary>
        /// Same layout and Specified rule as GetD107, for the amount that is not subject to tax.
        /// </summary>
        public static void GetD109(string line) //iznos nije podlon opor /* D109
        {

            if (line.Length < 8)
            {
                AppState.bFormatError = true;
                return;
            }
            AppState.TempValue1 = line.Substring(4, line.Length - 4).Trim();
            OptionalAmounts.IznosNePodlOpor = AppUtilities.StrDec(AppState.TempValue1, 2);
            if (OptionalAmounts.IznosNePodlOpor.Length > 0)
            {
                OptionalAmounts.IznosNePodlOporSpecified = true;
            }
        }
        /// <summary>
        /// Adds one VAT row per line: rate 6 characters from 4, base 15 from 10, amount from 25 to
        /// the end. The minimum of 29 leaves at least four amount characters.
        /// </summary>
        public static void GetD110(string line) //lista B
        {
            if (line.Length < 29)
            {
                AppState.bFormatError = true;
                return;
            }
            // VatCount is the next free index. The guard lets at most twenty rows through, indices
            // 0 to 19; a twenty-first line sets a format error instead of writing.
            if (AppState.VatCount > 19)
            {
                AppState.bFormatError = true;
                return;
            }
            AppState.TempValue1 = line.Substring(4, 6).Trim();
            VatBreakdown.Stopa[AppState.VatCount] = AppUtilities.StrDec(AppState.TempValue1, 2);
            AppState.TempValue1 = line.Substring(10, 15).Trim();  
            VatBreakdown.Osnovica[AppState.VatCount] = AppUtilities.StrDec(AppState.TempValue1, 2);
            AppState.TempValue1 = line.Substring(25, line.Length - 25).Trim();
            VatBreakdown.Iznos[AppState.VatCount] = AppUtilities.StrDec(AppState.TempValue1, 2);
            // The count is how SendOneInFile knows how many rows to copy into the Pdv list.
            AppState.VatCount++;
        }
        /// <summary>
        /// Same layout and limit of twenty rows as GetD110, collected under PpCount for the Pnp
        /// list.
        /// </summary>
        public static void GetD111(string line) //lista C
        {
            if (line.Length < 29)
            {
                AppState.bFormatError = true;
                return;
            }
            if (AppState.PpCount > 19)
            {
                AppState.bFormatError = true;
                return;
            }
            AppState.TempValue1 = line.Substring(4, 6).Trim();
            PpTaxBreakdown.Stopa[AppState.PpCount] = AppUtilities.StrDec(AppState.TempValue1, 2);
            AppState.TempValue1 = line.Substring(10, 15).Trim();
            PpTaxBreakdown.Osnovica[AppState.PpCount] = AppUtilities.StrDec(AppState.TempValue1, 2);
            AppState.TempValue1 = line.Substring(25, line.Length - 25).Trim();
            PpTaxBreakdown.Iznos[AppState.PpCount] = AppUtilities.StrDec(AppState.TempValue1, 2);
            AppState.PpCount++;
        }
        /// <summary>
        /// Adds a row of other taxes: rate 6 characters from 4, base 15 from 10, amount 15 from 25,
        /// name from 40 to the end. The minimum of 41 ensures at least one name character.
        /// </summary>
        public static void GetD112(string line) //lista D
        {
            if (line.Length < 41)
            {
                AppState.bFormatError = true;
                return;
            }
            // Allows at most ten rows, indices 0 to 9.
            if (AppState.OtherTaxCount > 9)
            {
                AppState.bFormatError = true;
                return;
            }
            AppState.TempValue1 = line.Substring(4, 6).Trim();
            OtherTaxBreakdown.Stopa[AppState.OtherTaxCount] = AppUtilities.StrDec(AppState.TempValue1, 2);
            AppState.TempValue1 = line.Substring(10, 15).Trim();
            OtherTaxBreakdown.Osnovica[AppState.OtherTaxCount] = AppUtilities.StrDec(AppState.TempValue1, 2);
            AppState.TempValue1 = line.Substring(25, 15).Trim();
            OtherTaxBreakdown.Iznos[AppState.OtherTaxCount] = AppUtilities.StrDec(AppState.TempValue1, 2);
            OtherTaxBreakdown.Names[AppState.OtherTaxCount] = line.Substring(40, line.Length - 40).Trim();
            AppState.OtherTaxCount++;
        }
        /// <summary>
        /// Adds a fee row: amount 15 characters from 4, name from 19 to the end. Like GetD112, it
        /// allows at most ten rows.
        /// </summary>
        public static void GetD114(string line) // D114 lista F - naknada prodavatelju
        {
            if (line.Length < 20)
            {
                AppState.bFormatError = true;
                return;
            }
            if (AppState.FeeCount > 9)
            {
                AppState.bFormatError = true;
                return;
            }
            AppState.TempValue1 = line.Substring(4, 15).Trim();
            Fees.Iznos[AppState.FeeCount] = AppUtilities.StrDec(AppState.TempValue1, 2);
            Fees.Names[AppState.FeeCount] = line.Substring(19, line.Length - 19).Trim();
            AppState.FeeCount++;
        }
        /// <summary>
        /// Reads one mode character at index 4. A line that is too short is ignored without raising
        /// a format error.
        /// </summary>
        public static void GetD180(string line) 
        {
            if (line.Length < 5)
            {
                return;
            }
            AppState.TempValue1 = line.Substring(4, 1).Trim();
            // A pending bAutoUpit consumes this record: the flag is cleared and the value is not
            // looked at. Otherwise only "0" switches to offline, and SendOneInFile then answers
            // with the protective code and parks the file as .inw without sending. SendOneInFile
            // clears bOffLine at the start of each file, so the switch lasts for one file.
            if (RegistryConfig.bAutoUpit)
            {
                RegistryConfig.bAutoUpit = false;
            }
            else if (AppState.TempValue1 == "0")
            {
                RegistryConfig.bOffLine = true;
                AppUtilities.TrcLogError("D180", " 0 -> Promjena moda u OFF-LINE");
            }
        }
        /// <summary>
        /// Replaces the configured OIB, characters 4-14, and the certificate name, from 15 to the
        /// end, for the current file. A line under 20 characters is ignored without raising a
        /// format error.
        /// </summary>
        public static void GetD190(string line)  // dopunska konfiguracija: OIB i certifikat
        {
            if (line.Length < 20)
            {
                return;
            }
            // The originals are saved only the first time, so repeated D190 or D101 records cannot
            // lose them. SendOneInFile restores them for the next file.
            if (RegistryConfig.oibTmp.Length == 0)
            {
                RegistryConfig.PrivateTmpCertName = RegistryConfig.PrivateCertName;
                RegistryConfig.oibTmp = RegistryConfig.oib;
            }
            RegistryConfig.oib = "";
            RegistryConfig.PrivateCertName = "";
            RegistryConfig.oib = line.Substring(4, 11).Trim();
            RegistryConfig.PrivateCertName = line.Substring(15, line.Length - 15).Trim();
        }

        /// <summary>
        /// Builds the invoice fields from a stored transaction instead of from D1xx records. It
        /// returns 0 when the invoice may be sent and -1 on any rejection, and SendOneInFile then
        /// deletes the input. Values from int.Parse that are not numeric throw, and that exception
        /// reaches the catch in ReadInFiles.
        /// </summary>
        public static int GetDXCH(string line) 
        {
            string sErr = "";
            string szJir1 = "";
            // The three request fields are cleared first, so a short line cannot leave values from
            // the previous request behind.
            ExchangeSettings.szStorno = szJir1;
            ExchangeSettings.szTrans = szJir1;
            ExchangeSettings.szDatVriTrans = szJir1;

            if (line.Length < 33)
            {
                AppUtilities.TrcLogError("DXCH", "Error - data len < 33 : " + line);
                return -1;
            }

            // Layout: transaction key 10 characters from 4, date and time 19 from 14, and an
            // optional "S" at 33 that marks a reversal. Any other character at 33 is treated as no
            // reversal.
            ExchangeSettings.szTrans = line.Substring(4, 10).Trim();
            ExchangeSettings.szDatVriTrans = line.Substring(14, 19).Trim();
            if (line.Length > 33)
            {
                ExchangeSettings.szStorno = line.Substring(33, 1).Trim();
                if (ExchangeSettings.szStorno != "S")
                {
                    ExchangeSettings.szStorno = "";
                }
            }

            // The lookup uses the key and time taken from the line, and only the first row
            // returned is used.
            DataTable dtData = ExchangeTransactions.GetDataXchaRacun(ExchangeSettings.szTrans, ExchangeSettings.szDatVriTrans, out sErr);
            if (dtData.Rows.Count == 0)
            {
                AppUtilities.TrcLogError("DXCH", "Error - no transakcion found: " + line);
                return -1;
            }
            DataRow row = dtData.Rows[0];
            string szSerBroj = "";
            string szDatVritrans = "";
            string szStorno = "";
            string szOibCert = "";
            string szOibOper = "";
            int iStatus;
            int iFsStat;
            int iFiRac = 0;
            int iFiSRac = 0;

            szOibCert = szOibOper = szStorno = szDatVritrans = szSerBroj = szJir1;
            szSerBroj = row["serijski_broj"].ToString().Trim();
            // The database timestamp is reformatted to dd.MM.yyyyTHH:mm:ss, the 19-character shape
            // used for InvoiceHeader.DatVrijeme.
            szDatVritrans = string.Format("{0:dd.MM.yyyyTHH:mm:ss}", row["datum_i_vrijeme_transakcije"]);
            // The reversal status is compared as the text "True", so only a value whose ToString
            // gives exactly that counts as a reversal.
            if (row["status_storna"].ToString() == "True")
            {
                szStorno = "S";
            }
            else
            {
                szStorno = "";
            }
            szOibCert = row["foib_cert"].ToString().Trim();
            szOibOper = row["foib_oper"].ToString().Trim();
            iStatus = int.Parse(row["fstatus"].ToString());
            iFsStat = int.Parse(row["fsstat"].ToString());
            iFiRac = int.Parse(row["firac"].ToString());
            iFiSRac = int.Parse(row["fisrac"].ToString());
            // The first two characters of the serial number select the transaction kind. Only "O0"
            // and "P0" are accepted.
            szJir1 = ExchangeTransactions.Left(szSerBroj, 2);

            if (szJir1 != "O0" && szJir1 != "P0")
            {
                AppUtilities.TrcLogError("DXCH", "ERROR - samo transakcije otkupa i prodaje: " + line);
                return -1;
            }
            // The company OIB stored with the transaction must equal the OIB currently configured,
            // which D190 or D101 earlier in the same file may have changed.
            if (RegistryConfig.oib != szOibCert)
            {
                AppUtilities.TrcLogError("DXCH", "ERROR - " + szSerBroj + " OIB cert. = " + RegistryConfig.oib + ", a OIB firme = " + szOibCert);
                return -1;
            }
            if (szOibOper.Length != 11)
            {
                AppUtilities.TrcLogError("DXCH", "ERROR - OIB djelatnika = " + szOibOper + " za zahtjev " + line);
                return -1;
            }
            if (iFiRac == 0)
            {
                AppUtilities.TrcLogError("DXCH", "ERROR - fiskalni broj računa ne može biti jednak nuli za zahtjev " + line);
                return -1;
            }
            // A reversal request must match a reversal stored in the database and needs a non-zero
            // reversal invoice number. A plain request is not checked against the stored reversal
            // status.
            if (ExchangeSettings.szStorno == "S")
            {
                if (szStorno != ExchangeSettings.szStorno)
                {
                    AppUtilities.TrcLogError("DXCH", "ERROR - status storna u bazi je različit od zahtjeva " + line);
                    return -1;
                }
                if (iFiSRac == 0)
                {
                    AppUtilities.TrcLogError("DXCH", "ERROR - fiskalni broj računa storna ne može biti jednak nuli za zahtjev " + line);
                    return -1;
                }
            }

            string szBrojRac;
            // Database nulls count as 0, so a missing commission leaves the amount unchanged.
            decimal iznos = row["iznos_u_kunama"] == DBNull.Value ? 0 : Convert.ToDecimal(row["iznos_u_kunama"]);
            decimal iznos_provizije = row["iznos_provizije"] == DBNull.Value ? 0 : Convert.ToDecimal(row["iznos_provizije"]);

            decimal Ukupno;
            // Example: an amount of 100 with a commission of 2 gives -98 for "O0" and 100 for
            // "P0". A reversal below negates the total, so "O0" becomes 98.
            if (szJir1 == "O0")
            {
                Ukupno = -iznos + iznos_provizije;
            }
            else
            {
                Ukupno = iznos;
            }
            szBrojRac = "";
            // For a reversal, the fsjed and fsmd columns are the ones checked for an existing
            // result. A 36-character value together with a 32-character value means the reversal
            // already went through: the status is updated and the request is rejected.
            if (ExchangeSettings.szStorno == "S")
            {
                Ukupno = -Ukupno;
                szJir1 = row["fsjed"].ToString().Trim();
                szBrojRac = row["fsmd"].ToString().Trim();
                if (szJir1.Length == 36 && szBrojRac.Length == 32)
                {
                    ExchangeTransactions.UpdStatus(ExchangeSettings.szTrans, ExchangeSettings.szDatVriTrans, ExchangeSettings.szStorno, out sErr);
                    AppUtilities.TrcLogError("DXCH", "ERROR - JIR je već unesen u bazu za storno zahtjev " + line);
                    return -1;
                }
                // A reversal is reported under its own invoice number, taken from fisrac.
                InvoiceFiles.ReceiptMarkNumber = iFiSRac.ToString();
                string szFsvri = row["fnote"].ToString().Trim();
                // A stored 19-character time in fnote is reused. Otherwise the time is the
                // transaction time plus 27 seconds, e.g. ...T10:00:00 becomes ...T10:00:27, and it
                // is written back through UpdDatVriStor so a later retry finds the same value. If
                // the transaction time does not parse, it is used unchanged.
                if (szFsvri.Length != 19)
                {
                    DateTime parsedDatVreme;
                    if (DateTime.TryParseExact(szDatVritrans, "dd.MM.yyyyTHH:mm:ss", 
                        System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsedDatVreme))
                    {
                        TimeSpan addTime = new TimeSpan(0, 0, 0, 27, 0);
                        DateTime fsvri = parsedDatVreme.Add(addTime);
                        szFsvri = string.Format("{0:dd.MM.yyyyTHH:mm:ss}", fsvri);
                        InvoiceHeader.DatVrijeme = szFsvri;
                    }
                    else
                    {
                        InvoiceHeader.DatVrijeme = szDatVritrans;
                    }
                    ExchangeTransactions.UpdDatVriStor(ExchangeSettings.szTrans, ExchangeSettings.szDatVriTrans, InvoiceHeader.DatVrijeme, out sErr);
                }
                else
                {
                    InvoiceHeader.DatVrijeme = szFsvri;
                }
            }
            else
            {
                // For a plain request, fjed and fmd are checked in the same way. A 36-character
                // value with a 32-character value means the invoice was already fiscalised.
                szJir1 = row["fjed"].ToString().Trim();
                szBrojRac = row["fmd"].ToString().Trim();
                if (szJir1.Length == 36 && szBrojRac.Length == 32)
                {
                    ExchangeTransactions.UpdStatus(ExchangeSettings.szTrans, ExchangeSettings.szDatVriTrans, ExchangeSettings.szStorno, out sErr);
                    AppUtilities.TrcLogError("DXCH", "ERROR - JIR je već unesen u bazu za zahtjev " + line);
                    return -1;
                }
                InvoiceFiles.ReceiptMarkNumber = iFiRac.ToString();
                InvoiceHeader.DatVrijeme = szDatVritrans;
            }

            AppState.bDescRacun = true;
            // The invoice OIB is set from the configuration, so it passes the later OIB check in
            // SendOneInFile.
            InvoiceHeader.Oib = RegistryConfig.oib;
            InvoiceFiles.OznPosPr = ExchangeSettings.szFiskOznPros;
            InvoiceFiles.DeviceMark = row["fiblag"].ToString();
            // Values are fixed for this path: sequence "N", payment code "G", and the device mark
            // from the fiblag column.
            InvoiceHeader.OznSlijed = "N";
            ReceiptFields.NacinPlac = "G";
            ReceiptFields.OibOper = szOibOper;
            ReceiptFields.ParagonBrRac = row["serijski_broj_tiskanog_obrasca"].ToString().Trim();
            // The total is first formatted with two decimals using the current culture's
            // separator, and then passed through StrDec.
            ReceiptFields.IznosUkupno = AppUtilities.StrDec(string.Format("{0:0.00}", Ukupno), 2);
            // When bSustavPdv is 1, the whole total is also reported as the VAT-exempt amount.
            if (ExchangeSettings.bSustavPdv == 1)
            {
                InvoiceHeader.USustPdv = true;
                OptionalAmounts.VatExemptAmount = ReceiptFields.IznosUkupno;
                if (OptionalAmounts.VatExemptAmount.Length > 0)
                {
                    OptionalAmounts.IznosOslobPdvSpecified = true;
                }
            }
            else
            {
                InvoiceHeader.USustPdv = false;
            }

            // A 32-character stored code means an earlier attempt produced a protective code. It
            // is reused, and the invoice is marked as a later delivery.
            if (szBrojRac.Length == 32)
            {
                ReceiptFields.NakDost = true;
                ReceiptFields.ZastKod = szBrojRac;
            }
            else
            {
                ReceiptFields.NakDost = false;
                // The signed text is the OIB, the date with "T" replaced by a space, the receipt
                // number, the premises mark, the device mark and the total, all joined with no
                // separators. SendOneInFile builds the same string.
                string sZaPotpis = InvoiceHeader.Oib + InvoiceHeader.DatVrijeme.Replace("T", " ") + InvoiceFiles.ReceiptMarkNumber + InvoiceFiles.OznPosPr + InvoiceFiles.DeviceMark + ReceiptFields.IznosUkupno;
                ReceiptFields.ZastKod = ZastitniKodIzracun(RegistryConfig.PrivateCertName, sZaPotpis);
                // Only a 32-character code is stored back. A failed computation leaves ZastKod
                // empty, and SendOneInFile then tries the computation again.
                if (ReceiptFields.ZastKod.Length == 32)
                {
                    ExchangeTransactions.UpdDataZki(ExchangeSettings.szTrans, ReceiptFields.ZastKod, ExchangeSettings.szDatVriTrans, ExchangeSettings.szStorno, InvoiceFiles.OznPosPr, out sErr);
                }
            }
            return 0;
        }

        /// <summary>
        /// Processes one request file from start to finish: it resets the shared state, parses the
        /// records, chooses the echo, premises or invoice path, validates, signs, sends, and writes
        /// the .out answer. It then deletes the input or renames it to .inw or .err. Errors thrown
        /// while reading propagate, and ReadInFiles handles them.
        /// </summary>
        public static void SendOneInFile(string sPath) //Function that read only one file in PU-IN folder
        {
            // Each file starts online and without flags. Together with the two Clear calls, this
            // stops values from the previous file from leaking into this one.
            RegistryConfig.bOffLine = false;
            AppState.bFormatError = false;
            AppState.bDescRacun = false;
            AppState.bDescEcho = false;
            AppState.bDescPProstora = false;
            AppUtilities.ClearRacunParams();
            AppUtilities.ClearBusinessPremises();
            // Restores the OIB and certificate name that GetD101 or GetD190 saved while handling
            // the previous file.
            if (RegistryConfig.oibTmp.Length > 0)
            {
                RegistryConfig.PrivateCertName = RegistryConfig.PrivateTmpCertName;
                RegistryConfig.oib = RegistryConfig.oibTmp;
                RegistryConfig.PrivateTmpCertName = "";
                RegistryConfig.oibTmp = "";
            }
            InvoiceFiles.sFilePath = sPath;
            // The name is uppercased before it is split. Example: "abc.in" gives the body "ABC"
            // and the extension ".IN", and the paths PU-OUT/ABC.out, PU-IN/ABC.err and
            // PU-IN/ABC.inw.
            InvoiceFiles.sFileBody = Path.GetFileName(sPath).ToUpper();
            int sep = InvoiceFiles.sFileBody.LastIndexOf(".");
            if (sep >= 0)
            {
                InvoiceFiles.sFileExt = InvoiceFiles.sFileBody.Substring(sep, InvoiceFiles.sFileBody.Length - sep).ToUpper();
                InvoiceFiles.sFileBody = InvoiceFiles.sFileBody.Substring(0, sep);
            }
            InvoiceFiles.sFileOut = AppState.grandParent + @"/PU-OUT/" + InvoiceFiles.sFileBody + ".out";
            InvoiceFiles.sFileNameErr = AppState.grandParent + @"/PU-IN/" + InvoiceFiles.sFileBody + ".err";
            InvoiceFiles.sFileWait = AppState.grandParent + @"/PU-IN/" + InvoiceFiles.sFileBody + ".inw";

            // The file may already be gone, e.g. deleted or renamed between the directory listing
            // and this call. In that case nothing is written.
            if (!File.Exists(InvoiceFiles.sFilePath))
            {
                return;
            }
            int iRetCode = 0;
            FileStream fs = null;
            StreamReader file = null;
            try
            {
                fs = new FileStream(InvoiceFiles.sFilePath, FileMode.Open);
                file = new StreamReader(fs, Encoding.Default);

                string line;
                // Reading stops at the first empty line or at end of file. The check below also
                // stops at a line that does not start with 'D'.
                while (!string.IsNullOrEmpty(line = file.ReadLine()))
                {
                    if (line[0] != 'D')
                    {
                        break;
                    }
                    // A line that starts with 'D' but is shorter than four characters makes
                    // Substring throw. ReadInFiles catches that and answers through
                    // RenameExceptFiles. Codes not listed below are skipped.
                    string sRbr = line.Substring(0, 4);
                    if (sRbr == "D100")
                    {
                        GetD100(line);
                    }
                    else if (sRbr == "D101")
                    {
                        GetD101(line);
                    }
                    else if (sRbr == "D102")
                    {
                        GetD102(line);
                    }
                    else if (sRbr == "D104")
                    {
                        GetD104(line);
                    }
                    else if (sRbr == "D105")
                    {
                        GetD105(line);
                    }
                    else if (sRbr == "D106")
                    {
                        GetD106(line);
                    }
                    else if (sRbr == "D107")
                    {
                        GetD107(line);
                    }
                    else if (sRbr == "D108")
                    {
                        GetD108(line);
                    }
                    else if (sRbr == "D109")
                    {
                        GetD109(line);
                    }
                    else if (sRbr == "D110")
                    {
                        GetD110(line);
                    }
                    else if (sRbr == "D111")
                    {
                        GetD111(line);
                    }
                    else if (sRbr == "D112")
                    {
                        GetD112(line);
                    }
                    else if (sRbr == "D114")
                    {
                        GetD114(line);
                    }
                    else if (sRbr == "D150")
                    {
                        GetD150(line);
                    }
                    else if (sRbr == "D160")
                    {
                        GetD160(line);
                    }
                    else if (sRbr == "D161")
                    {
                        GetD161(line);
                    }
                    else if (sRbr == "D162")
                    {
                        GetD162(line);
                    }
                    else if (sRbr == "D163")
                    {
                        GetD163(line);
                    }
                    else if (sRbr == "D164")
                    {
                        GetD164(line);
                    }
                    else if (sRbr == "D165")
                    {
                        GetD165(line);
                    }
                    else if (sRbr == "D180")  //OFFLINE
                    {
                        GetD180(line);
                    }
                    else if (sRbr == "D190")  //dopunska konfiguracija
                    {
                        GetD190(line);
                    }
                    else if (sRbr == "DXCH")
                    {
                        // Only DXCH returns a code. If several DXCH lines appear, the last one
                        // decides.
                        iRetCode = GetDXCH(line);
                    }
                }
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
                if (fs != null)
                {
                    fs.Close();
                }
            }
            // A rejected DXCH request is deleted after a short pause. The pause follows the
            // closing of the streams in the finally block.
            if (iRetCode == -1)
            {
                string szErrMsg = "";
                System.Threading.Thread.Sleep(100);
                AppUtilities.TryToDelete(InvoiceFiles.sFilePath, out szErrMsg);
            }
            // Precedence is invoice, then echo, then premises. When no path was selected and there
            // is no format error, the method returns without writing anything or touching the
            // file.
            if (!AppState.bDescRacun)
            {
                if (AppState.bDescEcho)
                {
                    CallEcho(AppState.sEchoMessage);
                    return;
                }
                else
                {
                    if (AppState.bDescPProstora)
                    {
                        CallPprostor();
                        return;
                    }
                    else
                    {
                        if (!AppState.bFormatError)
                        {
                            return;
                        }
                    }
                }
            }
            // A format error produces status 8 under D299. The input is moved to .err only once
            // the .out file exists, replacing any older .err.
            if (AppState.bFormatError)
            {
                if (File.Exists(InvoiceFiles.sFileNameErr))
                {
                    File.Delete(InvoiceFiles.sFileNameErr);
                }
                string sOut = String.Format("8{0}", "Format error - ??");
                TrcOutLog("D299", InvoiceFiles.sFileOut, sOut);
                if (File.Exists(InvoiceFiles.sFileOut))
                {
                    File.Move(InvoiceFiles.sFilePath, InvoiceFiles.sFileNameErr);
                }
                return;
            }


            //***    Provjera ispravnosti parametara za ispis    ***
            AppState.TempValue1 = "";

            // Each failing check overwrites TempValue1, so only the last failure is reported.
            // Example: a missing receipt number together with a wrong OIB reports "OIB nije
            // ispravan.".
            if (InvoiceFiles.ReceiptMarkNumber.Length == 0)
            {
                AppState.TempValue1 = "Ne postoji broj racuna.";
            }
            if (InvoiceFiles.OznPosPr.Length == 0)
            {
                AppState.TempValue1 = "Ne postoji oznaka poslovnog prostora.";
            }
            if (InvoiceFiles.DeviceMark.Length == 0)
            {
                AppState.TempValue1 = "Ne postoji oznaka naplatnog uređaja.";
            }
            // The OIB must be 11 characters long and must equal the configured OIB.
            if (InvoiceHeader.Oib.Length != 11 || InvoiceHeader.Oib != RegistryConfig.oib)
            {
                AppState.TempValue1 = "OIB nije ispravan.";
            }
            if (InvoiceHeader.OznSlijed.Length != 1)
            {
                AppState.TempValue1 = "Ne postoji oznaka slijednosti P ili N.";
            }

            if (InvoiceHeader.DatVrijeme.Length != 19)
            {
                AppState.TempValue1 = "Datum i vrijeme računa nisu ispravni.";
            }
            if (ReceiptFields.OibOper.Length != 11)
            {
                AppState.TempValue1 = "OIB operatera nije ispravan.";
            }
            if (ReceiptFields.NacinPlac.Length != 1)
            {
                AppState.TempValue1 = "Ne postoji oznaka načina plačanja.";
            }

            if (AppState.TempValue1.Length > 0)
            {
                if (File.Exists(InvoiceFiles.sFileNameErr))
                {
                    File.Delete(InvoiceFiles.sFileNameErr);
                }
                // Status 2 answer: ZastKod right-aligned in 32 characters, an error label in 36,
                // the code D970 and the message. The input then goes to .err.
                string sOut = string.Format("2{0,32}{1,36}{2,4}{3}", ReceiptFields.ZastKod,"JIR - Errro", "D970", AppState.TempValue1);

                TrcOutLog("D200", InvoiceFiles.sFileOut, sOut);
                if (File.Exists(InvoiceFiles.sFileOut))
                {
                    File.Move(InvoiceFiles.sFilePath, InvoiceFiles.sFileNameErr);
                }
                return;
            }

            string sIznosUkupno;
            string sZaPotpis;
            // The total is run through StrDec again before it becomes part of the signed text. The
            // text is built as in GetDXCH.
            sIznosUkupno = AppUtilities.StrDec(ReceiptFields.IznosUkupno, 2);
            sZaPotpis = InvoiceHeader.Oib + InvoiceHeader.DatVrijeme.Replace("T", " ") + InvoiceFiles.ReceiptMarkNumber + InvoiceFiles.OznPosPr + InvoiceFiles.DeviceMark + sIznosUkupno;
            // A 32-character code from D104 or from GetDXCH is kept. Only otherwise is it computed
            // here, and failing that, a status 2 answer with D960 is written.
            if (ReceiptFields.ZastKod.Length != 32)
            {
                ReceiptFields.ZastKod = ZastitniKodIzracun(RegistryConfig.PrivateCertName, sZaPotpis);
                if (ReceiptFields.ZastKod.Length != 32)
                {
                    if (File.Exists(InvoiceFiles.sFileNameErr))
                    {
                        File.Delete(InvoiceFiles.sFileNameErr);
                    }
                    TrcOutLog("D200", InvoiceFiles.sFileOut, string.Format("2{0,32}{1,36}{2,4}{3}", "", "JIR - Errro", "D960", "Zaštitni kod nije izračunat."));
                    if (File.Exists(InvoiceFiles.sFileOut))
                    {
                        File.Move(InvoiceFiles.sFilePath, InvoiceFiles.sFileNameErr);
                    }
                    return;
                }
            }
            // Before the configured start time the invoice is not sent. The answer is status 1
            // with the protective code, and the input is deleted.
            if (DateTime.Now < RegistryConfig.dStartOnLine)
            {
                TrcOutLog("D200", InvoiceFiles.sFileOut, "1" + ReceiptFields.ZastKod);
                AppUtilities.TrcLogError("D750", ReceiptFields.ZastKod + "-> ZKI / JIR DISABLED BY CONFIGURATIO START TIME");
                if(File.Exists(InvoiceFiles.sFilePath))
                    File.Delete(InvoiceFiles.sFilePath);
                return;
            }
            // Offline mode, set by D180, gives the same status 1 answer but keeps the input as
            // .inw, replacing any older one. RenameInwFiles or RenameOneInwFilesByName later turn
            // it back into .in.
            if (RegistryConfig.bOffLine)
            {
                TrcOutLog("D200", InvoiceFiles.sFileOut, "1" + ReceiptFields.ZastKod);
                if (File.Exists(InvoiceFiles.sFileWait))
                {
                    File.Delete(InvoiceFiles.sFileWait);
                }
                File.Move(InvoiceFiles.sFilePath, InvoiceFiles.sFileWait);
                return;
            }


            //*****   Popunjavanje objekta RacunType *****
            //****   Definicija osnovnih elemenata  *****

            LanneLix.Schema.RacunType ra = new LanneLix.Schema.RacunType();
            // From here on, the validated shared fields are copied into the schema object sent by
            // TlsSoap. Any OznSlijed other than "P" is sent as N.
            ra.Oib = InvoiceHeader.Oib;
            ra.USustPdv = InvoiceHeader.USustPdv;
            ra.DatVrijeme = InvoiceHeader.DatVrijeme;
            if (InvoiceHeader.OznSlijed == "P")
            {
                ra.OznSlijed = LanneLix.Schema.OznakaSlijednostiType.P;
            }
            else
            {
                ra.OznSlijed = LanneLix.Schema.OznakaSlijednostiType.N;
            }
            LanneLix.Schema.BrojRacunaType brracun = new LanneLix.Schema.BrojRacunaType();
            brracun.BrOznRac = InvoiceFiles.ReceiptMarkNumber;
            brracun.OznPosPr = InvoiceFiles.OznPosPr;
            brracun.OznNapUr = InvoiceFiles.DeviceMark;
            ra.BrRac = brracun;

            //***   Stopa PDV-a - Lista B  ***
            if (AppState.VatCount > 0)
            {
                LanneLix.Schema.PdvType pdv = new LanneLix.Schema.PdvType();
                // Rows 0 to VatCount-1 come from GetD110, in file order. The same pattern follows
                // for lists C, D and the fees.
                for (int i = 0; i < AppState.VatCount; i++)
                {
                    LanneLix.Schema.PorezType porez = new LanneLix.Schema.PorezType();
                    porez.Stopa = VatBreakdown.Stopa[i];
                    porez.Osnovica = VatBreakdown.Osnovica[i];
                    porez.Iznos = VatBreakdown.Iznos[i];
                    pdv.Porez.Add(porez);
                    ra.Pdv = pdv;
                }
            }
            //***   Poseban porez na PNP - Lista C  ***
            if (AppState.PpCount > 0)
            {
                LanneLix.Schema.PorezNaPotrosnjuType pot = new LanneLix.Schema.PorezNaPotrosnjuType();
                for (int i = 0; i < AppState.PpCount; i++)
                {
                    LanneLix.Schema.PorezType porez = new LanneLix.Schema.PorezType();
                    porez.Stopa = PpTaxBreakdown.Stopa[i];
                    porez.Osnovica = PpTaxBreakdown.Osnovica[i];
                    porez.Iznos = PpTaxBreakdown.Iznos[i];
                    pot.Porez.Add(porez);
                    ra.Pnp = pot;
                }
            }
            //***  Ostale stope porez (stopa, osn. i iznos poreza) -Lista D  ***
            if (AppState.OtherTaxCount > 0)
            {
                LanneLix.Schema.OstaliPoreziType ost = new LanneLix.Schema.OstaliPoreziType();
                for (int i = 0; i < AppState.OtherTaxCount; i++)
                {
                    LanneLix.Schema.PorezOstaloType porez = new LanneLix.Schema.PorezOstaloType();
                    porez.Naziv = OtherTaxBreakdown.Names[i];
                    porez.Stopa = OtherTaxBreakdown.Stopa[i];
                    porez.Osnovica = OtherTaxBreakdown.Osnovica[i];
                    porez.Iznos = OtherTaxBreakdown.Iznos[i];
                    ost.Porez.Add(porez);
                    ra.OstaliPor = ost;
                }
            }

            //***   IPOR     ***
            if (OptionalAmounts.IznosOslobPdvSpecified)
            {
                ra.IznosOslobPdvSpecified = true;
                ra.IznosOslobPdv = OptionalAmounts.VatExemptAmount;
            }

            if (OptionalAmounts.IznosMarzaSpecified)
            {
                ra.IznosMarzaSpecified = true;
                ra.IznosMarza = OptionalAmounts.IznosMarza;
            }

            if (OptionalAmounts.IznosNePodlOporSpecified)
            {
                ra.IznosNePodlOporSpecified = true;
                ra.IznosNePodlOpor = OptionalAmounts.IznosNePodlOpor;
            }

            if (AppState.FeeCount > 0)
            {
                LanneLix.Schema.NaknadeType nak = new LanneLix.Schema.NaknadeType();
                for (int i = 0; i < AppState.FeeCount; i++)
                {
                    LanneLix.Schema.NaknadaType naknada = new LanneLix.Schema.NaknadaType();
                    naknada.NazivN = Fees.Names[i];
                    naknada.IznosN = Fees.Iznos[i];
                    nak.Naknada.Add(naknada);
                    ra.Naknade = nak;
                }
            }
            ra.IznosUkupno = ReceiptFields.IznosUkupno;
            // Payment codes G, K, C and T map directly. Any other value, e.g. "X", is sent as O.
            if (ReceiptFields.NacinPlac == "G")
            {
                ra.NacinPlac = LanneLix.Schema.NacinPlacanjaType.G;
            }
            else if (ReceiptFields.NacinPlac == "K")
            {
                ra.NacinPlac = LanneLix.Schema.NacinPlacanjaType.K;
            }
            else if (ReceiptFields.NacinPlac == "C")
            {
                ra.NacinPlac = LanneLix.Schema.NacinPlacanjaType.C;
            }
            else if (ReceiptFields.NacinPlac == "T")
            {
                ra.NacinPlac = LanneLix.Schema.NacinPlacanjaType.T;
            }
            else
            {
                ra.NacinPlac = LanneLix.Schema.NacinPlacanjaType.O;
            }
            ra.OibOper = ReceiptFields.OibOper;
            ra.ZastKod = ReceiptFields.ZastKod;
            ra.NakDost = ReceiptFields.NakDost;
            // Optional text elements are set only when non-empty, so empty values stay out of the
            // request.
            if (ReceiptFields.ParagonBrRac.Length > 0)
            {
                ra.ParagonBrRac = ReceiptFields.ParagonBrRac;
            }
            if (ReceiptFields.SpecNamj.Length > 0)
            {
                ra.SpecNamj = ReceiptFields.SpecNamj;
            }
            TlsSoap sr = new TlsSoap();
            // bParseID makes the first TrcLog call after this point store the IdPoruke in
            // sIdMessage. The response checks below depend on that value.
            AppState.bSnimanje = true;
            AppState.bParseID = true;
            AppState.sIdMessage = "";

            // A null result is handled at the end as an unknown error. Otherwise the response is
            // examined as text with PXml.
            XmlDocument xmlrac = sr.PosaljiRacun(ra, RegistryConfig.PrivateCertName);
            string sOut1 = "";
            if (xmlrac != null)
            {
                string sMid = "";
                string sMidPor = "";
                // A SifraGreske element means the service rejected the request. Its code and
                // message are logged and copied into the answer.
                if (AppUtilities.PXml(xmlrac.InnerXml, "<tns:SifraGreske>", "</tns:SifraGreske>", "", "", 0))
                {
                    sMid = XmlCursor.sMid;
                    if (AppUtilities.PXml(xmlrac.InnerXml, "<tns:PorukaGreske>", "</tns:PorukaGreske>", "", "", 0))
                    {
                        sMidPor = XmlCursor.sMid;
                    }
                    TrcLog(sMid, sMidPor);
                    // For code D980 on an .IN file the answer is status 1 and the input is kept
                    // for a retry as .inw. Before the move, "D1041" is appended unless NakDost is
                    // already set, so the retry parses NakDost as true.
                    if (sMid == "D980")
                    {
                        if (InvoiceFiles.sFileExt == ".IN")
                        {
                            sOut1 = string.Format("1{0,32}{1,36}{2,4}{3}", ReceiptFields.ZastKod, "(JIR?)Error", sMid, sMidPor);
                            TrcOutLog("D200", InvoiceFiles.sFileOut, sOut1);
                            if (File.Exists(InvoiceFiles.sFileOut))
                            {
                                if (File.Exists(InvoiceFiles.sFileWait))
                                {
                                    File.Delete(InvoiceFiles.sFileWait);
                                }
                                if (!ReceiptFields.NakDost)
                                {
                                    TrcAddToFile("D104", InvoiceFiles.sFilePath, "1");
                                }
                                File.Move(InvoiceFiles.sFilePath, InvoiceFiles.sFileWait);
                            }
                        }
                    }
                    else
                    {
                        // Any other error code on an .IN file gives status 3, and the input moves
                        // to .err, with the same "D1041" append. Files with other extensions get
                        // no answer and stay where they are.
                        if (InvoiceFiles.sFileExt == ".IN")
                        {
                            if (File.Exists(InvoiceFiles.sFileNameErr))
                            {
                                File.Delete(InvoiceFiles.sFileNameErr);
                            }
                            sOut1 = string.Format("3{0,32}{1,36}{2,4}{3}", ReceiptFields.ZastKod, "(JIR?)Error", sMid, sMidPor);
                            TrcOutLog("D200", InvoiceFiles.sFileOut, sOut1);
                            if (File.Exists(InvoiceFiles.sFileOut))
                            {
                                if (!ReceiptFields.NakDost)
                                {
                                    TrcAddToFile("D104", InvoiceFiles.sFilePath, "1");
                                }
                                File.Move(InvoiceFiles.sFilePath, InvoiceFiles.sFileNameErr);
                            }
                        }
                    }
                }
                else
                {
                    // Success needs a 36-character JIR and a 36-character IdPoruke equal to the
                    // one captured when the request was logged.
                    string sJIR = XmlDokumenti.DohvatiJir(xmlrac);
                    if (sJIR.Length == 36)
                    {
                        XmlCursor.sMid = "";
                        AppUtilities.PXml(xmlrac.InnerXml, "<tns:IdPoruke>", "</tns:IdPoruke>", "", "", 0);
                        if (XmlCursor.sMid.Length == 36 && XmlCursor.sMid == AppState.sIdMessage) 
                        {
                            TrcLog("D802", xmlrac.InnerXml);
                            // For paths that contain "XCHANGE" after their first character, the
                            // result is stored in the database instead of being written to .out.
                            // The input is deleted if the store succeeds, or moved to .inw if it
                            // fails.
                            if (InvoiceFiles.sFilePath.IndexOf("XCHANGE") > 0) 
                            {
                                string sErrMsg = "";
                                ExchangeTransactions.UpdDataJirUid(ExchangeSettings.szTrans, sJIR, AppState.sIdMessage, ExchangeSettings.szDatVriTrans, ExchangeSettings.szStorno, ReceiptFields.NakDost, out sErrMsg);
                                if (sErrMsg.Length == 0)
                                {
                                    AppUtilities.TryToDelete(InvoiceFiles.sFilePath, out sErrMsg);
                                }
                                else
                                {
                                    if (File.Exists(InvoiceFiles.sFileWait))
                                    {
                                        AppUtilities.TryToDelete(InvoiceFiles.sFileWait, out sErrMsg);
                                    }
                                    File.Move(InvoiceFiles.sFilePath, InvoiceFiles.sFileWait);
                                }
                                return;
                            }
                            // Status 0 is for an .IN file sent for the first time. Status 4 covers
                            // a later delivery or another extension. Both answers carry ZastKod,
                            // the JIR and the message id, each right-aligned, and the input is
                            // deleted.
                            if (InvoiceFiles.sFileExt == ".IN" && !ReceiptFields.NakDost)
                            {
                                sOut1 = string.Format("0{0,32}{1,36}{2,36}", ReceiptFields.ZastKod, sJIR, AppState.sIdMessage);
                            }
                            else
                            {
                                sOut1 = string.Format("4{0,32}{1,36}{2,36}", ReceiptFields.ZastKod, sJIR, AppState.sIdMessage);
                            }
                            TrcOutLog("D200", InvoiceFiles.sFileOut, sOut1);
                            if (File.Exists(InvoiceFiles.sFileOut))
                            {
                                File.Delete(InvoiceFiles.sFilePath);
                            }
                        }
                        else
                        {
                            // A response whose id does not match is treated as a retry: status 1
                            // with D990, "D1041" appended, and the input moved to .inw.
                            if (InvoiceFiles.sFileExt == ".IN")
                            {
                                AppState.TempValue1 = "Error Odgovor nema isti ID poruke";
                                TrcLog("D990", AppState.TempValue1);
                                sOut1 = string.Format("1{0,32}{1,36}{2,4}{3}", ReceiptFields.ZastKod, "(JIR?)Error ID poruke", "D990", AppState.TempValue1);
                                TrcOutLog("D200", InvoiceFiles.sFileOut, sOut1);
                                if (File.Exists(InvoiceFiles.sFileOut))
                                {
                                    if (File.Exists(InvoiceFiles.sFileWait))
                                    {
                                        File.Delete(InvoiceFiles.sFileWait);
                                    }
                                    if (!ReceiptFields.NakDost)
                                    {
                                        TrcAddToFile("D104", InvoiceFiles.sFilePath, "1");
                                    }
                                    File.Move(InvoiceFiles.sFilePath, InvoiceFiles.sFileWait);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A response without a valid JIR follows the same retry route, logging the
                        // whole response XML.
                        AppState.TempValue1 = "Error Odgovor je stigao bez Jir-a: ";
                        if (InvoiceFiles.sFileExt == ".IN")
                        {
                            TrcLog("D990", AppState.TempValue1 + xmlrac.InnerXml);
                            sOut1 = string.Format("1{0,32}{1,36}{2,4}{3}", ReceiptFields.ZastKod, "(JIR?)Error", "D990", AppState.TempValue1);
                            TrcOutLog("D200", InvoiceFiles.sFileOut, sOut1);
                            if (File.Exists(InvoiceFiles.sFileOut))
                            {
                                if (File.Exists(InvoiceFiles.sFileWait))
                                {
                                    File.Delete(InvoiceFiles.sFileWait);
                                }
                                if (!ReceiptFields.NakDost)
                                {
                                    TrcAddToFile("D104", InvoiceFiles.sFilePath, "1");
                                }
                                File.Move(InvoiceFiles.sFilePath, InvoiceFiles.sFileWait);
                            }
                        }
                    }
                }
            }
            else
            {
                // A null response is logged under D999. For an .IN file it is also logged under
                // D990 and gets the status 1 retry route.
                AppState.TempValue1 = "Greška nije poznata..";
                TrcLog("D999", AppState.TempValue1);
                if (InvoiceFiles.sFileExt == ".IN")
                {
                    TrcLog("D990", AppState.TempValue1);
                    sOut1 = string.Format("1{0,32}{1,36}{2,4}{3}", ReceiptFields.ZastKod, "(JIR?)Error", "D999", AppState.TempValue1);
                    TrcOutLog("D200", InvoiceFiles.sFileOut, sOut1);
                    if (File.Exists(InvoiceFiles.sFileOut))
                    {
                        if (File.Exists(InvoiceFiles.sFileWait))
                        {
                            File.Delete(InvoiceFiles.sFileWait);
                        }
                        if (!ReceiptFields.NakDost)
                        {
                            TrcAddToFile("D104", InvoiceFiles.sFilePath, "1");
                        }
                        File.Move(InvoiceFiles.sFilePath, InvoiceFiles.sFileWait);
                    }
                }
            }
        }

        /// <summary>
        /// Validates and sends a business premises registration gathered by GetD160 to GetD165.
        /// Every outcome writes a single D202 answer line, status 0 or 1, and deletes the input
        /// once the .out exists, without ever using .err or .inw.
        /// </summary>
        public static void CallPprostor()
        {
            string sOut;
            AppState.TempValue1 = "";
            // As in SendOneInFile, each failing check overwrites TempValue1, so only the last
            // failing check's message is sent.
            if (BusinessPremises.Oib.Length != 11 || BusinessPremises.Oib != RegistryConfig.oib)
            {
                AppState.TempValue1 = "OIB nije ispravan.";
            }
            if (BusinessPremises.OznakaPoslProstora.Length == 0)
            {
                AppState.TempValue1 = "Ne postoji oznaka poslovnog prostora.";
            }
            // Another address type and a street address are exclusive. When the other type is
            // present, the street fields are cleared and not validated, so the request carries
            // only that text.
            if (BusinessPremises.OstaliTipoviAdrese.Length > 0)
            {
                BusinessPremises.Ulica = "";
                BusinessPremises.KucniBroj = "";
                BusinessPremises.DodatakNaKB = "";
                BusinessPremises.BrojPoste = "";
                BusinessPremises.Naselje = "";
                BusinessPremises.Opcina = "";
            }
            else
            {
                if (BusinessPremises.Ulica.Length == 0 || BusinessPremises.KucniBroj.Length == 0 || BusinessPremises.BrojPoste.Length == 0 || BusinessPremises.Naselje.Length == 0 || BusinessPremises.Opcina.Length == 0)
                {
                    AppState.TempValue1 = "Podaci o adresi nisu podpuni.";
                }
            }
            // After trimming, the special purpose field must hold at least 11 characters.
            if (BusinessPremises.SpecificnaNamjena.Length < 11)
            {
                AppState.TempValue1 = "U polje specifične namjene potrebno je unijeti OIB servisera aplikacije.";
            }
            if (BusinessPremises.OznakaPoslProstora.Length==0)
            {
                AppState.TempValue1 = "Niste unijeli oznaku poslovnog prostora";
            }
            if (BusinessPremises.RadnoVrijeme.Length == 0)
            {
                AppState.TempValue1 = "Niste unijeli podatke o radnom vremenu";
            }
            if (BusinessPremises.DatumPocetkaPrimjene.Length == 0)
            {
                AppState.TempValue1 = "Niste odabran datum početka primjene";
            }
            // Validation errors answer "1" followed by the message and delete the input, so the
            // request is not retried.
            if (AppState.TempValue1.Length > 0)
            {
                sOut = String.Format("1{0}", AppState.TempValue1);
                TrcOutLog("D202", InvoiceFiles.sFileOut, sOut);
                if (File.Exists(InvoiceFiles.sFileOut))
                {
                    File.Delete(InvoiceFiles.sFilePath);
                }
                return;
            }
            LanneLix.Schema.PoslovniProstorType posListaZaPosaljiPP = new LanneLix.Schema.PoslovniProstorType();
            posListaZaPosaljiPP.Oib = BusinessPremises.Oib;
            posListaZaPosaljiPP.OznPoslProstora = BusinessPremises.OznakaPoslProstora;

            // AdresniPodatak.Item holds either the other-address string or an AdresaType built
            // from the non-empty street fields.
            if (BusinessPremises.OstaliTipoviAdrese.Length > 0)
            {
                LanneLix.Schema.AdresniPodatakType otherAddr = new LanneLix.Schema.AdresniPodatakType();
                otherAddr.Item = BusinessPremises.OstaliTipoviAdrese;
                posListaZaPosaljiPP.AdresniPodatak = otherAddr;
            }
            else
            {
                LanneLix.Schema.AdresaType adresaType1 = new LanneLix.Schema.AdresaType();
                    if (BusinessPremises.Ulica.Length > 0)
                    {
                        adresaType1.Ulica = BusinessPremises.Ulica;
                    }
                    if (BusinessPremises.KucniBroj.Length > 0)
                    {
                        adresaType1.KucniBroj = BusinessPremises.KucniBroj;
                    }
                    if (BusinessPremises.DodatakNaKB.Length > 0)
                    {
                        adresaType1.KucniBrojDodatak = BusinessPremises.DodatakNaKB;
                    }
                    if (BusinessPremises.BrojPoste.Length > 0)
                    {
                        adresaType1.BrojPoste = BusinessPremises.BrojPoste;
                    }
                    if (BusinessPremises.Naselje.Length > 0)
                    {
                        adresaType1.Naselje = BusinessPremises.Naselje;
                    }
                    if (BusinessPremises.Opcina.Length > 0)
                    {
                        adresaType1.Opcina = BusinessPremises.Opcina;
                    }
                LanneLix.Schema.AdresniPodatakType adresniPodatakType = new LanneLix.Schema.AdresniPodatakType();
                adresniPodatakType.Item = adresaType1;
                posListaZaPosaljiPP.AdresniPodatak = adresniPodatakType;
                
            }
            posListaZaPosaljiPP.RadnoVrijeme = BusinessPremises.RadnoVrijeme;
            posListaZaPosaljiPP.DatumPocetkaPrimjene = BusinessPremises.DatumPocetkaPrimjene;
            // Only "Z" sets the closing mark. Otherwise the element is left unset, which makes
            // this a registration rather than a closing.
            if (BusinessPremises.OznakaZatvaranja == "Z")
            {
                posListaZaPosaljiPP.OznakaZatvaranja = LanneLix.Schema.OznakaZatvaranjaType.Z;
            }
            if (BusinessPremises.SpecificnaNamjena.Length > 0)
            {
                posListaZaPosaljiPP.SpecNamj = BusinessPremises.SpecificnaNamjena;
            }
            // Same capture of IdPoruke as in SendOneInFile. A success below needs the response id
            // to equal sIdMessage.
            AppState.bSnimanje = true;
            AppState.bParseID = true;
            AppState.sIdMessage = "";

            TlsSoap srEcho = new TlsSoap();
            XmlDocument xmlrac = srEcho.PosaljiPoslovniProstor(posListaZaPosaljiPP, RegistryConfig.PrivateCertName);
            if (xmlrac != null)
            {
                BusinessPremises.IdPrijavePP = "";
                string sMid = "";
                string sMidPor = "";
                if (AppUtilities.PXml(xmlrac.InnerXml, "<tns:SifraGreske>", "</tns:SifraGreske>", "", "", 0))
                {
                    sMid = XmlCursor.sMid;
                    if (AppUtilities.PXml(xmlrac.InnerXml, "<tns:PorukaGreske>", "</tns:PorukaGreske>", "", "", 0))
                    {
                        sMidPor = XmlCursor.sMid;
                    }
                    TrcLog(sMid, sMidPor);
                    sOut = String.Format("1{0} {1}", sMid, sMidPor);
                    TrcOutLog("D202", InvoiceFiles.sFileOut, sOut);
                    if (File.Exists(InvoiceFiles.sFileOut))
                    {
                        File.Delete(InvoiceFiles.sFilePath);
                    }
                }
                else
                {
                    XmlCursor.sMid = "";
                    AppUtilities.PXml(xmlrac.InnerXml, "<tns:IdPoruke>", "</tns:IdPoruke>", "", "", 0);
                    // On a matching 36-character id, that id is kept as IdPrijavePP, saved to the
                    // text log and through SaveBusinessPremises, and returned in a status 0 answer
                    // whose wording depends on OznakaZatvaranja.
                    if (XmlCursor.sMid.Length == 36 && XmlCursor.sMid == AppState.sIdMessage)
                    {
                        BusinessPremises.IdPrijavePP = XmlCursor.sMid;
                        BusinessPremises.PrijavaProslaOk = "Je prošla ok";
                        SavePrijavaPpToFile();
                        AppUtilities.SaveBusinessPremises();
                        TrcLog("D801", xmlrac.InnerXml);
                        string sPor = "";
                        if (BusinessPremises.OznakaZatvaranja == "Z") 
                        {
                            sPor = "Odjava poslovnog prostora je prošla ok";
                        }
                        else 
                        {
                            sPor = "Prijava poslovnog prostora je prošla ok";
                        }

                        sOut = String.Format("0{0} {1}", BusinessPremises.IdPrijavePP, sPor);
                        TrcOutLog("D202", InvoiceFiles.sFileOut, sOut);
                        if (File.Exists(InvoiceFiles.sFileOut))
                        {
                            File.Delete(InvoiceFiles.sFilePath);
                        }
                    }
                    else
                    {
                        TrcLog("D990", "Error Odgovor nema isti ID poruke");
                        sOut = String.Format("1{0} {1}", "D990", "Error Odgovor nema isti ID poruke");
                        TrcOutLog("D202", InvoiceFiles.sFileOut, sOut);
                        if (File.Exists(InvoiceFiles.sFileOut))
                        {
                            File.Delete(InvoiceFiles.sFilePath);
                        }
                    }
                }
            }
            else
            {
                string sMsg = "Greška nije poznata..";
                TrcLog("D999", sMsg);
                sOut = String.Format("1{0} {1}", "D999", sMsg);
                TrcOutLog("D202", InvoiceFiles.sFileOut, sOut);
                if (File.Exists(InvoiceFiles.sFileOut))
                {
                    File.Delete(InvoiceFiles.sFilePath);
                }
            }
        }
        /// <summary>
        /// Sends the echo text and writes a D201 answer: status 0 with the response's InnerText, or
        /// status 1 with an error code and message. The input is deleted in every case once the
        /// .out exists.
        /// </summary>
        public static void CallEcho(string sEchoMsg)
        {
            TlsSoap srEcho = new TlsSoap();
            AppState.bSnimanje = true;
            // An echo has no message id to check, so bParseID stays false and TrcLog captures
            // nothing.
            AppState.bParseID = false;
            AppState.sIdMessage = "";

            XmlDocument xmlrac = srEcho.PosaljiEcho(sEchoMsg);
            string sOut;
            if (xmlrac != null)
            {
                string sMid = "";
                string sMidPor = "";
                if (AppUtilities.PXml(xmlrac.InnerXml, "<tns:SifraGreske>", "</tns:SifraGreske>", "", "", 0))
                {
                    sMid = XmlCursor.sMid;
                    if (AppUtilities.PXml(xmlrac.InnerXml, "<tns:PorukaGreske>", "</tns:PorukaGreske>", "", "", 0))
                    {
                        sMidPor = XmlCursor.sMid;
                    }
                    TrcLog(sMid, sMidPor);
                    sOut = String.Format("1{0} {1}", sMid, sMidPor);
                    TrcOutLog("D201", InvoiceFiles.sFileOut, sOut);
                    if (File.Exists(InvoiceFiles.sFileOut))
                    {
                        File.Delete(InvoiceFiles.sFilePath);
                    }
                    return;
                }
                TrcLog("D800", xmlrac.InnerXml);
                // InnerText joins the text of all nodes of the response, so the answer carries the
                // echoed text without markup.
                sOut = String.Format("0{0}", xmlrac.InnerText);
                TrcOutLog("D201", InvoiceFiles.sFileOut, sOut);
                if (File.Exists(InvoiceFiles.sFileOut))
                {
                    File.Delete(InvoiceFiles.sFilePath);
                }
            }
            else
            {
                string sMsg = "Greška nije poznata..";
                TrcLog("D999", sMsg);
                sOut = string.Format("1{0} {1}", "D999", sMsg);
                TrcOutLog("D201", InvoiceFiles.sFileOut, sOut);
                if (File.Exists(InvoiceFiles.sFileOut))
                {
                    File.Delete(InvoiceFiles.sFilePath);
                }
            }
        }
        /// <summary>
        /// Processes every *.in file in the input folder, oldest creation time first. A call made
        /// while bActiv is true returns at once. The pauses space out the file operations.
        /// </summary>
        public static void ReadInFiles()
        {
            if (AppState.bActiv)
            {
                return;
            }
            AppState.bActiv = true;
            System.Threading.Thread.Sleep(20);
            try
            {
                // Only files with the .in extension are picked up. Files renamed to .inw or .err
                // are left alone until RenameInwFiles or RenameOneInwFilesByName turns .inw back
                // into .in.
                string[] filePaths = Directory.GetFiles(AppState.sInDir + "/", "*.in");
                int n = filePaths.Length;
                if (n > 0)
                {
                    DateTime[] dt = new DateTime[n];
                    for (int i = 0; i < n; i++)
                    {
                        dt[i] = new FileInfo(filePaths[i]).CreationTime;
                    }
                    // Array.Sort with two arrays orders filePaths by the matching creation times
                    // in dt.
                    Array.Sort(dt, filePaths);

                    for (int i = 0; i < n; i++)
                    {
                        System.Threading.Thread.Sleep(20);
                        // The current path is stored before processing, so the catch below knows
                        // which file to answer for.
                        AppState.sFileExcept = filePaths[i];
                        SendOneInFile(AppState.sFileExcept);
                        System.Threading.Thread.Sleep(20);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends this pass; the remaining files wait for the next call. The
                // failing file gets a D299 answer with the message and moves to .err.
                RenameExceptFiles(" Directory.GetFiles Exception: " + AppState.sFileExcept + " " + e.Message);
            }
            // The flag is cleared after the catch as well, so one failing file does not block
            // later calls.
            AppState.bActiv = false;
        }
        /// <summary>
        /// Renames every .inw file back to .in so that the next ReadInFiles sends it again,
        /// replacing any .in file with the same name.
        /// </summary>
        public static void RenameInwFiles()
        {
            string fileName = "";
            string filePath;

            string[] filePaths = Directory.GetFiles(AppState.sInDir + "/", "*.inw");
            int n = filePaths.Length;
            if (n > 0)
            {
                for (int i = 0; i < n; i++)
                {
                    if (System.IO.File.Exists(filePaths[i]))
                    {
                        filePath = filePaths[i];
                        // Dropping the last character turns "ABC.inw" into "ABC.in".
                        fileName = filePath.Substring(0, filePath.Length - 1);
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                        }
                        File.Move(filePath, fileName);
                        System.Threading.Thread.Sleep(10);
                    }
                }
            }
            System.Threading.Thread.Sleep(50);
        }
        /// <summary>
        /// Renames only one .inw file back to .in: the path that sorts first under String.Compare.
        /// It also records in bAlreadyHave whether more are waiting.
        /// </summary>
        public static void RenameOneInwFilesByName()
        {
            string fileName = "";
            string resultPath = "";
            bool bFirst = true;

            try
            {
                string[] filePaths = Directory.GetFiles(AppState.sInDir + "/", "*.inw");
                int iBr1 = filePaths.Length;
                // bAlreadyHave is true only when two or more .inw files exist, i.e. when more
                // remain after this rename.
                if (iBr1 > 1)
                {
                    RegistryConfig.bAlreadyHave = true;
                }
                else
                {
                    RegistryConfig.bAlreadyHave = false;
                }
                if (iBr1 > 0)
                {
                    for (int i = 0; i < iBr1; i++)
                    {
                        if (File.Exists(filePaths[i]))
                        {
                            if (bFirst)
                            {
                                resultPath = filePaths[i];
                                bFirst = false;
                            }
                            else
                            {
                                // String.Compare is culture-sensitive. The path that sorts lowest
                                // wins, e.g. ".../A.inw" before ".../B.inw".
                                if (String.Compare(resultPath, filePaths[i]) > 0)
                                {
                                    resultPath = filePaths[i];
                                }

                            }
                        }
                    }
                    // As in RenameInwFiles, dropping the last character gives the .in name, and
                    // any existing file with that name is replaced.
                    fileName = resultPath.Substring(0, resultPath.Length - 1);
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    File.Move(resultPath, fileName);
                }

            }
            catch (Exception e)
            {
                AppUtilities.TrcLogError("D881", " RenameOneInwFilesByName() Directory.GetFiles Exception: " + e.Message);

            }
            System.Threading.Thread.Sleep(20);
        }
        /// <summary>
        /// Answers for the file that was being processed when ReadInFiles caught an exception. It
        /// writes sExcept under D299 to the .out file and moves the input to .err, deriving the
        /// names the same way SendOneInFile does.
        /// </summary>
        static public void RenameExceptFiles(string sExcept)
        {
            string sOutFile, sErrFile, sPath;

            string sBody;
            sPath = AppState.sFileExcept;
            sBody = Path.GetFileName(AppState.sFileExcept).ToUpper();
            int sep = sBody.LastIndexOf(".");
            if (sep >= 0)
            {
                sBody = sBody.Substring(0, sep);
            }
            sOutFile = AppState.grandParent + @"/PU-OUT/" + sBody + ".out";
            sErrFile = AppState.grandParent + @"/PU-IN/" + sBody + ".err";

            if (File.Exists(sErrFile))
            {
                File.Delete(sErrFile);
            }
            // A stale .err is removed first. If the input no longer exists, no answer is written
            // at all.
            if (!File.Exists(sPath))
            {
                return;
            }
            // The move to .err happens only once the .out file exists, so the input stays in place
            // if the answer could not be written.
            TrcOutLog("D299", sOutFile, sExcept);
            if (File.Exists(sOutFile))
            {
                File.Move(sPath, sErrFile);
            }
        }
    }
}
