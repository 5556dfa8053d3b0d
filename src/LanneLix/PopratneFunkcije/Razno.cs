/*
 * Reads fixed-width text files whose lines start with a D tag and turns each file into a signed
 * invoice, a business-premises request or an echo check, sent through
 * CentralniInformacijskiSustav, with one result line written to a matching .out file. ReadInFiles
 * lists *.in files oldest first and passes each to SendOneInFile. SendOneInFile resets the shared
 * static holders (rrac, xrca, xrac, xspec, xpdv, xpp, xopor, xnak, rpro, rpar, xpar), feeds every
 * line to a GetDxxx reader and then follows the invoice path, CallEcho or CallPprostor. Parsing
 * and sending meet only in those holders, so a file must be fully parsed before its send, and one
 * file must be finished before the next starts. After a send the input is deleted, moved to .err,
 * or moved to .inw for a retry; RenameInwFiles and RenameOneInwFilesByName turn .inw files back
 * into .in so a later ReadInFiles picks them up.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using LanneLix.Schema;

using LanneLix.PopratneFunkcije;

namespace LanneLix.PopratneFunkcije
{
    /// <summary>
    /// Methods here read and write shared static holders and fixed folders under xpar.grandParent,
    /// so calls are not independent of each other and two files must never be processed at the same
    /// time.
    /// </summary>
    public static class Razno
    {
        /***********************************************************************************/
        //Formatira datum i vrijeme
        public static String FormatirajDatumVrijeme(DateTime dtv)
        {
            // Each part is zero-padded by D2 or D4 before the width-2 or width-4 alignment is
            // applied, so the alignment never adds spaces. A time of 9 hours 7 minutes 3 seconds
            // renders as T09:07:03, and the whole string is always 19 characters, the length
            // SendOneInFile requires of an invoice date.
            return (string.Format("{0,2}.{1,2}.{2,4}T{3,2}:{4,2}:{5,2}", dtv.Day.ToString("D2"), dtv.Month.ToString("D2"),
                dtv.Year.ToString("D4"), dtv.Hour.ToString("D2"), dtv.Minute.ToString("D2"), dtv.Second.ToString("D2")));
        }    // FormatirajDatumVrijeme

        /***********************************************************************************/
        //Formatira datum
        public static String FormatirajDatum(DateTime dtv)
        {
            // Same zero-padding as above without the time part: day, month and year joined by
            // dots, 10 characters in all.
            return (string.Format("{0,2}.{1,2}.{2,4}", dtv.Day.ToString("D2"), dtv.Month.ToString("D2"),
                dtv.Year.ToString("D4")));
        }       //FormatirajDatum

        /***********************************************************************************/
        //Formatira current datum i vrijeme
        public static String DohvatiFormatiranoTrenutnoDatumVrijeme()
        {
            // Uses local time from DateTime.Now, so the stamp follows the machine's clock and time
            // zone.
            return (FormatirajDatumVrijeme(DateTime.Now));
        }   //DohvatiFormatiranoTrenutnoDatumVrijeme

        /***********************************************************************************/
        //Vraća formatiranu poruku
        public static void FormatirajEchoPoruku(ref string poruka)
        {
            // Fills in a default text only when the caller passed null or an empty string; any
            // other text is returned unchanged through the ref parameter.
            if (string.IsNullOrEmpty(poruka))
                poruka = "Odziv servera PU je ok.";      
        }   //FormatirajEchoPoruku

        /***********************************************************************************/
        //Dohvaća OIB iz certifikata
        public static string DohvatiOibIzCertifikata(string certificateSubject)
        {            
            // An empty subject returns an empty result before any certificate lookup; a null
            // subject has no guard here, so Length throws.
            if (certificateSubject.Length == 0)
                return "";

            string subject = "";

            string res = "";
            // When the lookup returns null the method returns an empty string without touching the
            // subject.
            X509Certificate2 clientCertificate = Potpisivanje.DohvatiCertifikat(certificateSubject);
            if (clientCertificate != null)
            {
                subject = clientCertificate.Subject.Trim();
                // The subject is cut to the text before its last C=HR, minus its first character,
                // and the last HR in that remainder is taken as the start of the 11-character OIB.
                // Example: CN=A, O=B HR12345678901, C=HR becomes N=A, O=B HR12345678901, and the
                // 11 characters after HR give 12345678901. Without C=HR, pos1 is -1, Math.Max
                // makes the length 0 and the result is empty.
                int pos1 = subject.LastIndexOf("C=HR");              //CroaTrust
                subject = subject.Substring(1, Math.Max(pos1 - 1, 0));        //CroaTrust
                pos1 = subject.LastIndexOf("HR");                //CroaTrust
                // Math.Min stops Substring from running past the end when fewer than 11 characters
                // follow HR; the length check below then rejects such a short result.
                res = pos1 < 0 ? "" : subject.Substring(pos1 + 2, Math.Min(11, subject.Length - pos1 - 2));           //CroaTrust
                // Anything other than exactly 11 characters is discarded, so callers only ever get
                // an 11-character value or an empty string.
                if (res.Length != 11)
                    res = "";
            }
            return res;
        }   //DohvatiOibIzCertifikata

        /***********************************************************************************/
        //Izračun zaštitnog koda
        public static string ZastitniKodIzracun(string certificateSubject, string sZaPotpis)
        {
            string res = "";
            byte[] arrSign = null;
            X509Certificate2 clientCertificate = Potpisivanje.DohvatiCertifikat(rpar.PrivateCertName);
            // Without a certificate or its private key the result is an empty string, which
            // SendOneInFile treats as a failed code because it is not 32 characters long.
            if (clientCertificate != null && clientCertificate.HasPrivateKey)
            {
                try
                {
                    // The cast expects an RSACryptoServiceProvider key; any other key type throws
                    // InvalidCastException, which the general catch below turns into an empty
                    // result.
                    RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)clientCertificate.PrivateKey;
                    // ASCII encoding turns every non-ASCII character into '?', so the signed bytes
                    // match the text only for ASCII input.
                    byte[] dataToSign = Encoding.ASCII.GetBytes(sZaPotpis);
                    // The RSA signature over a SHA-1 digest is hashed again with MD5, so a
                    // successful result is always 32 lowercase hex characters whatever the key
                    // size.
                    arrSign = rsa.SignData(dataToSign, new SHA1CryptoServiceProvider());
                    MD5 md5Hash = MD5.Create();
                    res = GetMd5Hash(md5Hash, arrSign);
                }
                catch (CryptographicException ex)
                {
                    // Every exception ends in an empty string; callers detect failure by the
                    // length of the result, not by an exception.
                    string myex = ex.Message;
                    return "";
                }
                catch (Exception ex)
                {
                    string myex = ex.Message;
                    return "";
                }
            }
            else
            {
                return "";
            }
            return res;
        }   //ZastitniKodIzracun
 
        /***********************************************************************************/
        //Kriptira string i vraća MD5 kriptiranog stringa
        public static string EncryptString(string certificateSubject, string sZaPotpis)
        {
            // Encrypts with the key of the rpar.PrivateCertName certificate and returns the MD5
            // hex of the Base64 ciphertext, or an empty string when no certificate with a private
            // key is found or encryption fails.
            string res = "";
            string encrStr = "";
            X509Certificate2 clientCertificate = Potpisivanje.DohvatiCertifikat(rpar.PrivateCertName);
            if (clientCertificate != null && clientCertificate.HasPrivateKey)
            {
                try
                {
                    RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)clientCertificate.PrivateKey;
                    // The true argument selects OAEP padding, which DecryptString must match to
                    // read the bytes back. With OAEP and SHA-1 the input may be at most the key
                    // size minus 42 bytes, so longer text throws and ends in the error box.
                    byte[] encrypted = rsa.Encrypt(System.Text.Encoding.UTF8.GetBytes(sZaPotpis), true);
                    encrStr = System.Convert.ToBase64String(encrypted);
                }
                catch (CryptographicException ex)
                {
                    // Errors are shown in a modal message box, so this path needs an interactive
                    // desktop session and blocks until the box is closed.
                    MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            // encrStr stays empty after any failure above, giving an empty result. OAEP encryption
            // is randomized, so the Base64 text, and with it the returned hash, differs on every
            // call for the same input.
            if (encrStr.Length == 0)
                return "";
            //Return hash as hex string
            res = GetMD5Hash(encrStr);
            string dd = DecryptString(clientCertificate, encrStr);
            return res;
        }       //EncryptString

        /***********************************************************************************/
        //Provjeri string
        private static string DecryptString(X509Certificate2 cert, string encrypted)
        {
            // Reverses EncryptString: Base64 decode, OAEP decrypt with the private key, UTF-8
            // decode. Invalid Base64, a missing private key or a padding mismatch all end in the
            // error box and an empty return value.
            string encrStr = "";
            try
            {
                RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)cert.PrivateKey;
                byte[] decrypted = rsa.Decrypt(System.Convert.FromBase64String(encrypted), true);
                encrStr = System.Text.Encoding.UTF8.GetString(decrypted);
            }
            catch (CryptographicException ex)
            {
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            return encrStr;
        }   //DecryptString

        /***********************************************************************************/
        //Get MD5    //START
        public static string GetMD5Hash(string input)
        {
            // Hashes the ASCII bytes of the text, so characters outside ASCII become '?' first and
            // two strings that differ only there get the same hash; the Base64 text EncryptString
            // passes is pure ASCII.
            MD5 md5Hash = MD5.Create();
            // Convert the input string to a byte array and compute the hash.
            byte[] data = Encoding.ASCII.GetBytes(input);
            byte[] hash = md5Hash.ComputeHash(data);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hash.Length; i++)
            {
                // x2 gives two lowercase hex digits per byte, for example 10 becomes 0a, so the 16
                // MD5 bytes always make 32 characters.
                sBuilder.Append(hash[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }      //GetMd5Hash
        //Get MD5    //END

        /***********************************************************************************/
        // Hash an input byte array and return the hash as
        // a 32 character hexadecimal string.
        static string GetMd5Hash(MD5 md5Hash, byte[] input)
        {
            
            // Compute the hash.
            byte[] hash = md5Hash.ComputeHash(input);

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hash.Length; i++)
            {
                // Same lowercase two-digit formatting as GetMD5Hash, but over raw bytes, so the
                // caller chooses the encoding; ZastitniKodIzracun passes the signature bytes.
                sBuilder.Append(hash[i].ToString("x2"));
            }           
            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /***********************************************************************************/
        //Write TRACE
        public static void TrcLog(String sDesc, String sLogString)
        {            
            string path1;
            // One log file per local day, named from the year, month and day digits with no
            // separators under PU-LOG.
            string formatiranoDatumSad = string.Format("{0:yyyyMMdd}", DateTime.Now);

            // Cleared on every call; the send methods set it to true just before a request.
            xpar.bSnimanje = false;
            // Only the first call after a sender sets xpar.bParseID does this: it clears the flag
            // and, when utt.PXml finds an IdPoruke element in the logged text, stores Xmxml.sMid
            // in xpar.sIdMessage. SendOneInFile and CallPprostor later require the reply's
            // IdPoruke to equal this value.
            if (xpar.bParseID)
            {
                xpar.sIdMessage = "";
                xpar.bParseID = false;
                if (utt.PXml(sLogString, "<tns:IdPoruke>", "</tns:IdPoruke>", "", "", 0))
                    xpar.sIdMessage = Xmxml.sMid;
            }

            path1 = string.Format(xpar.grandParent + "\\PU-LOG\\{0}.log", formatiranoDatumSad);
            // File.AppendText creates the log file when it is missing but not the PU-LOG folder; a
            // missing folder throws DirectoryNotFoundException to the caller.
            using (StreamWriter sw = File.AppendText(path1))
            {
                // Each entry is the description, a space and the text, followed by a line holding
                // only --, so entries stay apart even when the text spans several lines.
                sw.WriteLine("{0} {1}\r\n--", sDesc, sLogString);
                sw.Flush();
                sw.Close();
            }
        }   //TrcLog

        /***********************************************************************************/
        //Write TRACE
        public static void TrcAddToFile(String sDesc, String sPathFull, String sLogString)
        {
            // Append to file.
            using (TextWriter twp = new StreamWriter(sPathFull, true, Encoding.GetEncoding(1250)))
            {
                // Appends in Windows code page 1250 with no separator between description and
                // text; SendOneInFile uses this to add a D104 record to an input file before
                // moving it to .inw.
                twp.WriteLine("{0}{1}", sDesc, sLogString);
                twp.Flush();
                twp.Close();
            }
        }   //TrcAddToFile

        /***********************************************************************************/
        //Write OUT
        public static void TrcOutLog(String sDesc, String sPathFull, String sLogString)
        {
            // Create new file.
            using (TextWriter twp = new StreamWriter(sPathFull, false, Encoding.GetEncoding(1250)))
            {
                // Overwrites the file, so a result file holds only the latest record. Callers
                // delete or move the input only when the result file exists afterwards.
                twp.WriteLine("{0}{1}", sDesc, sLogString);
                twp.Flush();
                twp.Close();
            }
        
        }   //TrcOutLog

        /***********************************************************************************/
        //SavePrijavaPpToFile()
        public static void SavePrijavaPpToFile()
        {
            string path;
            string tmpStr;

            // The first line carries the current time stamp; the later lines start with a blank
            // prefix instead, so the labels line up under the first one.
            tmpStr = DohvatiFormatiranoTrenutnoDatumVrijeme();
            path = xpar.grandParent + "\\PU-LOG\\PrijavePoslovnogProstora.txt";
            using (StreamWriter sw = File.AppendText(path))
            {
                sw.WriteLine("{0}  {1}", tmpStr, "ID Prijave posl. prostora = " + rpro.IdPrijavePP);
                tmpStr = "                   ";
                sw.WriteLine("{0}  {1}", tmpStr, "Oznaka poslovnog prostora = " + rpro.OznakaPoslProstora);
                sw.WriteLine("{0}  {1}", tmpStr, "Ulica                     = " + rpro.Ulica);
                sw.WriteLine("{0}  {1}", tmpStr, "Kučni broj                = " + rpro.KucniBroj);
                sw.WriteLine("{0}  {1}", tmpStr, "Dodatak kučnom broju      = " + rpro.DodatakNaKB);
                sw.WriteLine("{0}  {1}", tmpStr, "Broj pošte                = " + rpro.BrojPoste);
                sw.WriteLine("{0}  {1}", tmpStr, "Naselje                   = " + rpro.Naselje);
                sw.WriteLine("{0}  {1}", tmpStr, "Opčina                    = " + rpro.Opcina);
                sw.WriteLine("{0}  {1}", tmpStr, "Ostali tipovi adrese      = " + rpro.OstaliTipoviAdrese);
                sw.WriteLine("{0}  {1}", tmpStr, "Radni vrijeme             = " + rpro.RadnoVrijeme);
                sw.WriteLine("{0}  {1}", tmpStr, "Datum početka primjene    = " + rpro.DatumPocetkaPrimjene);
                sw.WriteLine("{0}  {1}", tmpStr, "Oznaka zatvaranja         = " + rpro.OznakaZatvaranja);
                sw.WriteLine("{0}  {1}", tmpStr, "Specifična namjena        = " + rpro.SpecificnaNamjena);
                sw.Flush();
                sw.Close();
            }
        }   //SavePrijavaPpToFile()

        /***********************************************************************************/
        // Pronađi mapu - ako ne postoji kreairaj ju - rucno
        public static DirectoryInfo GenerirajProvjeriMapu(string mapa)
        {
            DirectoryInfo result = null;
            try
            {
                // DirectoryInfo.Create also makes missing parent folders and does nothing when the
                // folder already exists.
                result = new DirectoryInfo(mapa);
                if (!result.Exists)
                {
                    result.Create();
                }
            }
            catch (Exception err)
            {
                // Errors are logged under D960 and rethrown, so the caller still sees the failure.
                utt.TrcLogError("D960", "Greška kod kreiranja mape:{0} " + err.Message);
                throw;
            }
            return result;
        }   // GenerirajProvjeriMapu(string mapa)

        /***********************************************************************************/
        //D100 - Informacije o računu
        public static void GetD100(string line)
        {
            // Layout: characters 0-3 hold the D100 tag, 4-23 the invoice number, 24-43 the
            // premises mark and 44-63 the device mark, each 20 wide and trimmed. A shorter line is
            // skipped and does not set bDescRacun.
            if (line.Length < 64)
                return;
                rrac.BrOznRac = line.Substring(4, 20).Trim();
                rrac.OznPosPr = line.Substring(24, 20).Trim();
                rrac.OznNapUr = line.Substring(44, 20).Trim();
                // This flag makes SendOneInFile choose the invoice path ahead of echo and premises
                // handling.
                xpar.bDescRacun = true;
        }   //GetD100

        /***********************************************************************************/
        //D101Informacije o izdavatelju računa
        public static void GetD101(string line)
        {

            // Layout: OIB at 4-14, VAT flag at 15, sequence mark at 16, date and time at 17-35,
            // the 19-character shape FormatirajDatumVrijeme produces.
            if (line.Length < 36)
                return;


                xrca.Oib = line.Substring(4, 11).Trim();
                // Only the character 1 sets USustPdv; any other value, including a space, means
                // false.
                if (line.Substring(15, 1) == "1")
                {
                    xrca.USustPdv = true;
                }
                else
                {
                    xrca.USustPdv = false;
                }

                // SendOneInFile first requires this field to be exactly one character after
                // trimming, then sends P for the value P and N for anything else.
                xrca.OznSlijed = line.Substring(16, 1).Trim();
                xrca.DatVrijeme = line.Substring(17, 19).Trim();
        } //GetD101

        /***********************************************************************************/
        //D102 - Informacije o osnovnom iznosu, načinu plačanja i operateru
        public static void GetD102(string line)
        {
            // Layout: operator OIB at 4-14, payment method at 15, total amount at 16-30.
            if (line.Length < 31)
                return;
            
            
                xrac.OibOper = line.Substring(4, 11).Trim();
                xrac.NacinPlac = line.Substring(15, 1).Trim();
                // Dots become commas before utt.RoundDec rounds to 2 places, so 123.45 in the file
                // is passed on as 123,45. xpar.tmp1 and xpar.tmp2 are shared scratch fields that
                // every amount reader overwrites.
                xpar.tmp1 = line.Substring(16, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xrac.IznosUkupno = utt.RoundDec(xpar.tmp2, 2);
        }   //GetD102

        /***********************************************************************************/
        //D104 - Informacije o zaštitnom kodu i naknadnoj dostavi
        public static void GetD104(string line)
        {
            // Character 4 is the later-delivery flag and 5-36 the 32-character code. SendOneInFile
            // itself appends such a line (D104, then 1, the code and 1) before moving an input to
            // .inw, so on a resend the stored code is reused rather than recomputed and NakDost is
            // true.
            if (line.Length < 5)
                return;

                if (line.Length < 37)
                    xrac.ZastKod = "";
                else
                    xrac.ZastKod = line.Substring(5, 32).Trim();
                // A code that is not exactly 32 characters after trimming is dropped, and
                // SendOneInFile then computes a new one.
                if (xrac.ZastKod.Length != 32)
                    xrac.ZastKod = "";

                if (line.Substring(4, 1) == "1")
                {
                    xrac.NakDost = true;
                }
                else
                {
                    xrac.NakDost = false;
                }
        }   //GetD104

        /***********************************************************************************/
        //D105 - Informacije o paragon broju
        public static void GetD105(string line)
        {
            if (line.Length < 5)
                return;


                // Everything after the 4-character tag is taken and trimmed; a tag followed only
                // by spaces gives an empty string, which SendOneInFile leaves out of the request.
                xrac.ParagonBrRac = line.Substring(4, line.Length - 4).Trim();
        }   //GetD105

        /***********************************************************************************/
        //D106 - Informacije o specifičnoj namjeni
        public static void GetD106(string line)
        {
            if (line.Length < 5)
                return;


                // Same rest-of-line rule as D105; an empty result leaves SpecNamj unset in the
                // request.
                xrac.SpecNamj = line.Substring(4, line.Length - 4).Trim();
        }   //GetD106

        /***********************************************************************************/
        //D107 - Informacije o iznosu oslobođenja PDV-a
        public static void GetD107(string line)
        {
            if (line.Length < 19)
                return;


                // Amount at 4-18. The Specified flag is only ever set to true here and only for a
                // non-zero value, so a zero amount is left out of the request unless an earlier
                // line in the same file already set the flag.
                xpar.tmp1 = line.Substring(4, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xspec.IznosOslobPdv = utt.RoundDec(xpar.tmp2, 2);
                if (xspec.IznosOslobPdv != 0)
                    xspec.IznosOslobPdvSpecified = true;
        }   //GetD107

        /***********************************************************************************/
        //D108 - Informacije o iznosu izračunatog PDV-a po posebnim postupcima 
        public static void GetD108(string line)
        {
            if (line.Length < 19)
                return;
           
            
                // Same 15-character amount layout and zero rule as D107, feeding IznosMarza.
                xpar.tmp1 = line.Substring(4, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xspec.IznosMarza = utt.RoundDec(xpar.tmp2, 2);
                if (xspec.IznosMarza != 0)
                    xspec.IznosMarzaSpecified = true;
        }   //GetD108

        /***********************************************************************************/
        //D109 - Informacije o neoporezivom iznosu
        public static void GetD109(string line)
        {
            if (line.Length < 19)
                return;
            
            
                // Same 15-character amount layout and zero rule as D107, feeding IznosNePodlOpor.
                xpar.tmp1 = line.Substring(4, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xspec.IznosNePodlOpor = utt.RoundDec(xpar.tmp2, 2);
                if (xspec.IznosNePodlOpor != 0)
                    xspec.IznosNePodlOporSpecified = true;
        }   //GetD109

        /***********************************************************************************/
        //D110 - Informacije o stopi PDV-a, iznosu poreza sa PDV-a i osnovici PDV-a
        public static void GetD110(string line)
        {
            // Layout: rate at 4-9, base at 10-24, tax at 25-39, so 40 characters are required.
            if (line.Length < 40)
                return;
            // xpar.iPDV is both the next free slot and the number of stored lines; once it passes
            // 19, further D110 lines are ignored, so at most 20 rates reach the request.
            if (xpar.iPDV > 19)
                return;

           
                xpar.tmp1 = line.Substring(4, 6).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xpdv.Stopa[xpar.iPDV] = utt.RoundDec(xpar.tmp2, 2);

                xpar.tmp1 = line.Substring(10, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xpdv.Osnovica[xpar.iPDV] = utt.RoundDec(xpar.tmp2, 2);

                xpar.tmp1 = line.Substring(25, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xpdv.Iznos[xpar.iPDV] = utt.RoundDec(xpar.tmp2, 2);

                // The counter advances only after all three values are stored, which keeps the
                // three arrays aligned by index.
                xpar.iPDV++;
        }   //GetD110

        /***********************************************************************************/
        //D111 - Informacije o stopi poreza na potrošnju, iznosu poreza na potrošnju i osnovici poreza na potrošnju
        public static void GetD111(string line)
        {
            if (line.Length < 40)
                return;
            // Same layout and 20-entry limit as D110, counted by xpar.iPP.
            if (xpar.iPP > 19)
                return;


                xpar.tmp1 = line.Substring(4, 6).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xpp.Stopa[xpar.iPP] = utt.RoundDec(xpar.tmp2, 2);

                xpar.tmp1 = line.Substring(10, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xpp.Osnovica[xpar.iPP] = utt.RoundDec(xpar.tmp2, 2);

                xpar.tmp1 = line.Substring(25, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xpp.Iznos[xpar.iPP] = utt.RoundDec(xpar.tmp2, 2);

                xpar.iPP++;
        }   //GetD111

        /***********************************************************************************/
        //D112 - Informacije o ostalom porezu
        public static void GetD112(string line)
        {
            if (line.Length < 41)
                return;
            // At most ten entries (indexes 0-9). Besides the D110 layout, the tax name runs from
            // 40 to the end of the line, so at least one character must follow the amount.
            if (xpar.iOP > 9)
                return;


                xpar.tmp1 = line.Substring(4, 6).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xopor.Stopa[xpar.iOP] = utt.RoundDec(xpar.tmp2, 2);

                xpar.tmp1 = line.Substring(10, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xopor.Osnovica[xpar.iOP] = utt.RoundDec(xpar.tmp2, 2);

                xpar.tmp1 = line.Substring(25, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xopor.Iznos[xpar.iOP] = utt.RoundDec(xpar.tmp2, 2);

                xopor.Naziv[xpar.iOP] = line.Substring(40, line.Length-40).Trim();

                xpar.iOP++;

        }   //GetD112

        /***********************************************************************************/
        //D114 - Informacije o naknadama
        public static void GetD114(string line)
        {
            if (line.Length < 20)
                return;
            // Up to 20 fees: amount at 4-18 and name from 19 to the end of the line.
            if (xpar.iNAK > 19)
                return;


                xpar.tmp1 = line.Substring(4, 15).Trim();
                xpar.tmp2 = xpar.tmp1.Replace(".", ",");
                xnak.Iznos[xpar.iNAK] = utt.RoundDec(xpar.tmp2, 2);
                xnak.Naziv[xpar.iNAK] = line.Substring(19, line.Length - 19).Trim();
                xpar.iNAK++;

        }   //GetD114

        /***********************************************************************************/
        //D150 - ECHO
        public static void GetD150(string line)
        {
            if (line.Length < 5)
                return;
 

                // The echo text is everything after the tag; bDescEcho sends the file to CallEcho
                // when no D100 line was seen.
                xpar.sEchoMessage = line.Substring(4, line.Length - 4).Trim();
                xpar.bDescEcho = true;
        }   //GetD150

        /***********************************************************************************/
        //D160 - Informacije o OIB-u i oznaci poslovnog prostora
        public static void GetD160(string line)
        {
            if (line.Length < 35)
                return;


                // Layout: OIB at 4-14 and premises mark at 15-34.
                rpro.Oib = line.Substring(4, 11).Trim();
                rpro.OznakaPoslProstora = line.Substring(15, 20).Trim();
                // Sends the file to CallPprostor only when it has no invoice or echo record,
                // because SendOneInFile checks those first.
                xpar.bDescPProstora = true;
        }   //GetD160

        /***********************************************************************************/
        //D161 Informacije o adresi poslovnog prostora
        public static void GetD161(string line)
        {
            if (line.Length < 95)
                return;


                // Fixed widths: Opcina 35 at 4, Naselje 35 at 39, BrojPoste 12 at 74, DodatakNaKB
                // 4 at 86, KucniBroj 4 at 90 and Ulica from 94 to the end; the 95-character
                // minimum ensures at least one character for Ulica.
                rpro.Opcina = line.Substring(4, 35).Trim();
                rpro.Naselje = line.Substring(39, 35).Trim();
                rpro.BrojPoste = line.Substring(74, 12).Trim();
                rpro.DodatakNaKB = line.Substring(86, 4).Trim();
                rpro.KucniBroj = line.Substring(90, 4).Trim();
                rpro.Ulica = line.Substring(94, line.Length -94).Trim();
        }   //GetD161

        /***********************************************************************************/
        //D162 - Informacije o ostalim tipovima adrese
        public static void GetD162(string line)
        {
            if (line.Length < 5)
                return;
          

                // A non-empty value here makes CallPprostor blank the street fields and send this
                // text as the address instead.
                rpro.OstaliTipoviAdrese = line.Substring(4, line.Length-4).Trim();
        }   //GetD162

        /***********************************************************************************/
        //D163 - Informacije o radnom vremenu
        public static void GetD163(string line)
        {
            if (line.Length < 5)
                return;


                // Rest of the line after the tag; CallPprostor rejects an empty RadnoVrijeme.
                rpro.RadnoVrijeme = line.Substring(4, line.Length-4).Trim();
        }   //GetD163

        /***********************************************************************************/
        //D164 - Informacije o datumu početka primjene i oznaci zatvaranja
        public static void GetD164(string line)
        {

            if (line.Length < 14)
                return;


                // The date field is 10 characters at 4; character 14, when present, must be Z to
                // mark a closing, and any other or missing character clears the mark.
                rpro.DatumPocetkaPrimjene = line.Substring(4, 10).Trim();
                if (line.Length > 14 && line.Substring(14, 1) == "Z")
                {
                    rpro.OznakaZatvaranja = "Z";
                }
                else
                {
                    rpro.OznakaZatvaranja = "";
                }
        }   //GetD164

        /***********************************************************************************/
        //D165 - Informacije o specifičnoj namjeni
        public static void GetD165(string line)
        {
            if (line.Length < 5)
                return;


                // CallPprostor requires at least 11 characters here and reports an error
                // otherwise.
                rpro.SpecificnaNamjena = line.Substring(4, line.Length - 4).Trim();
        }   //GetD165

        /***********************************************************************************/
        //D180 - Pitanje, da odgovori da li je PU aplikacija uključena u certificirani informacioni sustav
        public static void GetD180(string line)
        {
            if (line.Length < 5)
                return;

            // When rpar.bAutoUpit is set the line content is not read: the flag is consumed and
            // the mode goes online. Otherwise character 4 decides: 0 means offline and any other
            // character online, and b180 makes SendOneInFile delete the input without sending when
            // the file holds no invoice, echo or premises record.
            if( rpar.bAutoUpit)     //Kad je automatski start - stalno ih prima s PU-servera  
            { 
                rpar.bAutoUpit = false;
                rpar.bOffLine = false;            
            }
            else //Kako prima parametar 
            {
                xpar.tmp1 = line.Substring(4, 1).Trim();
                if (xpar.tmp1 == "0")
                {
                    rpar.bOffLine = true;
                }
                else
                {
                    rpar.bOffLine = false;
                }
                xpar.b180 = true;

            }
        }   //GetD180

        /***********************************************************************************/
        //D185 - Pitajuće informacije o serverskim certifikatima
        public static void GetD185(string line)
        {
            if (line.Length < 4)
                return;

            // utt.ConvertInwFilesToIn runs and b185 is set only while rpar.bAlreadyHave is false;
            // RenameOneInwFilesByName sets that flag when it finds more than one .inw file.
            if( !rpar.bAlreadyHave)
            {
                utt.ConvertInwFilesToIn();
                xpar.b185 = true;       
            }
        
        }   //GetD185

 
        /***********************************************************************************/
        //D190 - Informacije o OIB-u i certifikatu
        public static void GetD190(string line)
        {
            if (line.Length < 20)
                return;

            // The current OIB and certificate name are saved before being replaced by the OIB at
            // 4-14 and the certificate name from 15 onward. SendOneInFile restores the saved pair
            // when it starts the next file, so the override lasts only for the rest of this file.
            rpar.PrivateTmpCertName = rpar.PrivateCertName;
            rpar.oibTmp = rpar.oib;

            rpar.oib = "";
            rpar.PrivateCertName = "";

            rpar.oib = line.Substring(4, 11).Trim();
            rpar.PrivateCertName = line.Substring(15, line.Length - 15).Trim();

        }   //GetD190

        /***********************************************************************************/
        //Load One IN file
        public static void SendOneInFile(string sPath)
        {
            // The outcome is reported through the .out file and by deleting the input or moving it
            // to .err or .inw, not through a return value.
            string tmpStr;

            //***** Brisi privremene vrijednosti
            xpar.b180 = false;
            // Reset before parsing so that values, flags and counters from the previous file
            // cannot leak into this one.
            utt.ClearRacunParams();
            utt.Clear_rpro();

            // A D190 override from the previous file is undone here; a non-empty rpar.oibTmp marks
            // that one is pending.
            if(rpar.oibTmp.Length > 0)
            {
                rpar.PrivateCertName = rpar.PrivateTmpCertName;
                rpar.oib = rpar.oibTmp;
                rpar.PrivateTmpCertName = "";
                rpar.oibTmp = "";
            }
            //**** Ugradi path i imena filese
            rrac.sFilePath = sPath;

            // Names come from the upper-cased file name: for an input named r001.in the body is
            // R001 and the extension .IN, the result goes to PU-OUT\R001.out, and the error and
            // waiting copies are PU-IN\R001.err and PU-IN\R001.inw.
            rrac.sFileBody = Path.GetFileName(sPath).ToUpper();
            int index = rrac.sFileBody.LastIndexOf(".");
            // Without a dot the whole name is the body and sFileExt is not assigned here.
            if (index >= 0)
            {
                rrac.sFileExt = rrac.sFileBody.Substring(index, rrac.sFileBody.Length - index).ToUpper();
                rrac.sFileBody = rrac.sFileBody.Substring(0, index);
            }
            rrac.sFileOut = xpar.grandParent + "\\PU-OUT\\" + rrac.sFileBody + ".out";
            rrac.sFileNameErr = xpar.grandParent + "\\PU-IN\\" + rrac.sFileBody + ".err";
            rrac.sFileWait = xpar.grandParent + "\\PU-IN\\" + rrac.sFileBody + ".inw";

            // A file removed since it was listed is skipped silently.
            if (!File.Exists(rrac.sFilePath))
                return;

            // The FileStream opens with FileMode.Open and the default FileShare.Read; the reader
            // uses Encoding.Default, the system ANSI code page.
            using (FileStream fs = new FileStream(rrac.sFilePath, FileMode.Open))
            using (StreamReader sr = new StreamReader(fs, Encoding.Default))
            {
                do
                {
                    string line;
                    string sValue;

                    line = sr.ReadLine();
                    // Reading stops at end of file (null), at the first empty line, or at the
                    // first line not starting with D, so records after a blank line are ignored.
                    if (string.IsNullOrEmpty(line) || line[0] != 'D')
                        break;

                    // The first four characters select the reader; unknown tags fall through and
                    // are ignored. A D line shorter than four characters makes Substring throw,
                    // and ReadInFiles catches that exception.
                    sValue = line.Substring(0, 4);
                    if (sValue == "D100")
                        GetD100(line);
                    else if (sValue == "D101")
                        GetD101(line);
                    else if (sValue == "D102")
                        GetD102(line);
                    else if (sValue == "D104")
                        GetD104(line);
                    else if (sValue == "D105")
                        GetD105(line);
                    else if (sValue == "D106")
                        GetD106(line);
                    else if (sValue == "D107")
                        GetD107(line);
                    else if (sValue == "D108")
                        GetD108(line);
                    else if (sValue == "D109")
                        GetD109(line);
                    else if (sValue == "D110")
                        GetD110(line);
                    else if (sValue == "D111")
                        GetD111(line);
                    else if (sValue == "D112")
                        GetD112(line);
                    else if (sValue == "D114")
                        GetD114(line);
                    else if (sValue == "D150")
                        GetD150(line);
                    else if (sValue == "D160")
                        GetD160(line);
                    else if (sValue == "D161")
                        GetD161(line);
                    else if (sValue == "D162")
                        GetD162(line);
                    else if (sValue == "D163")
                        GetD163(line);
                    else if (sValue == "D164")
                        GetD164(line);
                    else if (sValue == "D165")
                        GetD165(line);
                    else if (sValue == "D180")
                        GetD180(line);
                    else if (sValue == "D185")
                        GetD185(line);
                    else if (sValue == "D190")      
                        GetD190(line);
                } while (true);

                sr.Close();
                fs.Close();
                
            }
            


            // Order of choice: an invoice (D100) wins over echo (D150), which wins over premises
            // (D160); a file with only D180 or D185 is deleted; anything else is a format error.
            if (!xpar.bDescRacun)       //We have echo
            {
                if (xpar.bDescEcho)
                {
                    CallEcho(xpar.sEchoMessage);
                    return;
                }
                else if (xpar.bDescPProstora)        //We have Poslovni prostor
                {
                    CallPprostor();
                    return;
                }
                else if (xpar.b180 || xpar.b185)     // - zatrazeno offlinestanje        
                {
                    if (File.Exists(rrac.sFilePath))
                        File.Delete(rrac.sFilePath);

                    return;
                }
                else    //Format is incorrect
                {
                    //Ukloni GRESKA file na prethodni snimak
                    if (File.Exists(rrac.sFileNameErr))
                        File.Delete(rrac.sFileNameErr);

                    // A format error gives the result 2Format error - Error under D299, and the
                    // input becomes .err only when that result file was written.
                    tmpStr = string.Format("{0}{1}", "2", "Format error - Error");
                    TrcOutLog("D299", rrac.sFileOut, tmpStr);

                    if (File.Exists(rrac.sFileOut))
                        File.Move(rrac.sFilePath, rrac.sFileNameErr);
                }

            }
            else
            {

                // Each failing check overwrites xpar.tmp1, so only the last failure in this order
                // is reported; with a missing invoice number and a 10-character operator OIB the
                // message is about the operator OIB.
                xpar.tmp1 = "";
                if (rrac.BrOznRac.Length == 0)
                    xpar.tmp1 = "Ne postoji broj racuna.";
                if (rrac.OznPosPr.Length == 0)
                    xpar.tmp1 = "Ne postoji oznaka poslovnog prostora.";
                if (rrac.OznNapUr.Length == 0)
                    xpar.tmp1 = "Ne postoji oznaka naplatnog uređaja.";

                // The issuer OIB must equal rpar.oib, which a D190 line can replace for this file.
                if (xrca.Oib.Length != 11 || xrca.Oib != rpar.oib)
                    xpar.tmp1 = "OIB nije ispravan.";

                if (xrca.OznSlijed.Length != 1)
                    xpar.tmp1 = "Ne postoji oznaka slijednosti P ili N.";

                if (xrca.DatVrijeme.Length != 19)
                    xpar.tmp1 = "Datum i vrijeme računa nisu ispravni.";

                if (xrac.OibOper.Length != 11)
                    xpar.tmp1 = "OIB operatera nije ispravan.";

                if (xrac.NacinPlac.Length != 1)
                    xpar.tmp1 = "Ne postoji oznaka načina plačanja.";

                if (xpar.tmp1.Length > 0)
                {
                    if (File.Exists(rrac.sFileNameErr))
                        File.Delete(rrac.sFileNameErr);

                    // Result layout: status 2, the code right-aligned in 32 characters, the label
                    // right-aligned in 36, the 4-character code D970 and then the message.
                    tmpStr = string.Format("2{0,32}{1,36}{2,4}{3}", xrac.ZastKod, "JIR - Errro", "D970", xpar.tmp1);
                    TrcOutLog("D200", rrac.sFileOut, tmpStr);
                    if (File.Exists(rrac.sFileOut))
                        File.Move(rrac.sFilePath, rrac.sFileNameErr);
                    return;
                }

                //*************
                //********zastitni kod izracun
                //*************
                string iznosUkupno = xrac.IznosUkupno.ToString("0.00").Trim();
                // ToString follows the current culture and may give a comma; replacing it with a
                // dot keeps the signed text the same on any culture, so 100 becomes 100.00.
                string iznosUkupnoZastitni = iznosUkupno.Replace(",", ".");


                // Parts are joined without separators: OIB, date with T replaced by a space,
                // invoice number, premises mark, device mark and amount; any change in one of them
                // changes the code.
                string stringZaPotpis = xrca.Oib + xrca.DatVrijeme.Replace("T", " ") + rrac.BrOznRac + rrac.OznPosPr + rrac.OznNapUr + iznosUkupnoZastitni;

                // A valid code carried in a D104 line is reused, so a resent invoice keeps its
                // first code.
                if (xrac.ZastKod.Length != 32)
                    xrac.ZastKod = ZastitniKodIzracun(rpar.PrivateCertName, stringZaPotpis);

                // Status 2 with D960 when no 32-character code could be made, for example when
                // ZastitniKodIzracun found no certificate with a private key.
                if (xrac.ZastKod.Length != 32)
                {
                    if (File.Exists(rrac.sFileNameErr))
                        File.Delete(rrac.sFileNameErr);

                    tmpStr = string.Format("2{0,32}{1,36}{2,4}{3}", "", "JIR - Errro", "D960", "Zaštitni kod nije izračunat.");
                    TrcOutLog("D200", rrac.sFileOut, tmpStr);
                    if (File.Exists(rrac.sFileOut))
                        File.Move(rrac.sFilePath, rrac.sFileNameErr);
                    return;
                }

                // Before rpar.dStartOnLine nothing is sent: the result is status 1 with the code,
                // a D750 note is logged and the input is deleted.
                if (DateTime.Now < rpar.dStartOnLine)
                {
                    TrcOutLog("D200", rrac.sFileOut, "1" + xrac.ZastKod);
                    utt.TrcLogError("D750", xrac.ZastKod + "-> ZKI / JIR DISABLED BY CONFIGURATIO START TIME");
                    if (File.Exists(rrac.sFilePath))
                        File.Delete(rrac.sFilePath);
                    return;
                }
                else if (rpar.bOffLine)
                {
                    // Offline mode writes the same status-1 result but keeps the input as .inw for
                    // a later send; an older .inw of the same name is deleted first because
                    // File.Move will not overwrite an existing file.
                    TrcOutLog("D200", rrac.sFileOut, "1" + xrac.ZastKod);
                    if (File.Exists(rrac.sFileWait))
                        File.Delete(rrac.sFileWait);
                    File.Move(rrac.sFilePath, rrac.sFileWait);
                    return;
                }

                RacunType racun = new RacunType();
                racun.Oib = xrca.Oib;
                racun.USustPdv = xrca.USustPdv;
                racun.DatVrijeme = xrca.DatVrijeme;
                // Only P maps to P; any other one-character mark is sent as N.
                if (xrca.OznSlijed == "P")
                    racun.OznSlijed = OznakaSlijednostiType.P;
                else
                    racun.OznSlijed = OznakaSlijednostiType.N;


                BrojRacunaType brRac = new BrojRacunaType();
                brRac.BrOznRac = rrac.BrOznRac;
                brRac.OznPosPr = rrac.OznPosPr;
                brRac.OznNapUr = rrac.OznNapUr;
                racun.BrRac = brRac;




                // Each stored rate becomes one PorezType added to racun.Pdv in file order; the
                // PDV, consumption and other tax lists, as well as the fees, are filled the same
                // way up to their counters.
                if (xpar.iPDV > 0)
                {
                    PdvType pdv = new PdvType();
                    for (int i = 0; i < xpar.iPDV; i++)
                    {
                        PorezType porez = new PorezType();
                        porez.Stopa = xpdv.Stopa[i];
                        porez.Osnovica = xpdv.Osnovica[i];
                        porez.Iznos = xpdv.Iznos[i];
                        pdv.Porez.Add(porez);
                        racun.Pdv.Add(porez);

                    }
                }

                if (xpar.iPP > 0)
                {
                    PorezNaPotrosnjuType porPot = new PorezNaPotrosnjuType();
                    for (int i = 0; i < xpar.iPP; i++)
                    {
                        PorezType porez = new PorezType();
                        porez.Stopa = xpp.Stopa[i];
                        porez.Osnovica = xpp.Osnovica[i];
                        porez.Iznos = xpp.Iznos[i];
                        porPot.Porez.Add(porez);
                        racun.Pnp.Add(porez);
                    }
                }


                if (xpar.iOP > 0)
                {
                    OstaliPoreziType porOst = new OstaliPoreziType();

                    for (int i = 0; i < xpar.iOP; i++)
                    {
                        PorezOstaloType porez = new PorezOstaloType();
                        porez.Naziv = xopor.Naziv[i];
                        porez.Stopa = xopor.Stopa[i];
                        porez.Osnovica = xopor.Osnovica[i];
                        porez.Iznos = xopor.Iznos[i];
                        porOst.Porez.Add(porez);
                        racun.OstaliPor.Add(porez);

                    }
                }

                // The optional amounts are sent only when their Specified flags are set, and
                // GetD107 to GetD109 set them only for non-zero values.
                if (xspec.IznosOslobPdvSpecified)
                {
                    racun.IznosOslobPdvSpecified = true;
                    racun.IznosOslobPdv = xspec.IznosOslobPdv;


                }

                if (xspec.IznosMarzaSpecified)
                {
                    racun.IznosMarzaSpecified = true;
                    racun.IznosMarza = xspec.IznosMarza;
                }

                if (xspec.IznosNePodlOporSpecified)
                {
                    racun.IznosNePodlOporSpecified = true;
                    racun.IznosNePodlOpor = xspec.IznosNePodlOpor;
                }


                if (xpar.iNAK > 0)
                {
                    NaknadeType naknade = new NaknadeType();

                    for (int i = 0; i < xpar.iNAK; i++)
                    {
                        NaknadaType nakn = new NaknadaType();
                        nakn.NazivN = xnak.Naziv[i];
                        nakn.IznosN = xnak.Iznos[i];
                        naknade.Naknada.Add(nakn);
                        racun.Naknade.Add(nakn);
                    }
                }

                racun.IznosUkupno = xrac.IznosUkupno;


                // G, K, C and T map to their enum values; every other payment character becomes O.
                if (xrac.NacinPlac == "G")
                    racun.NacinPlac = NacinPlacanjaType.G;
                else if (xrac.NacinPlac == "K")
                    racun.NacinPlac = NacinPlacanjaType.K;
                else if (xrac.NacinPlac == "C")
                    racun.NacinPlac = NacinPlacanjaType.C;
                else if (xrac.NacinPlac == "T")
                    racun.NacinPlac = NacinPlacanjaType.T;
                else
                    racun.NacinPlac = NacinPlacanjaType.O;


                racun.OibOper = xrac.OibOper;
                racun.ZastKod = xrac.ZastKod;
                racun.NakDost = xrac.NakDost;

                // Empty optional texts stay unset so they are left out of the request.
                if (xrac.ParagonBrRac.Length > 0)
                    racun.ParagonBrRac = xrac.ParagonBrRac;
                if (xrac.SpecNamj.Length > 0)
                    racun.SpecNamj = xrac.SpecNamj;


                CentralniInformacijskiSustav CIS = new CentralniInformacijskiSustav();
                // These three are set just before sending: the first TrcLog call after this, with
                // bParseID set, stores the IdPoruke it finds in xpar.sIdMessage, which the reply
                // check below compares against.
                xpar.bSnimanje = true;
                xpar.bParseID = true;
                xpar.sIdMessage = "";
                XmlDocument resultDoc = CIS.PosaljiRacun(racun, rpar.PrivateCertName);

                String resultAsStr = "";
                if (resultDoc != null)
                {
                    // A SifraGreske element in the reply marks a refusal; utt.PXml leaves the
                    // element text in Xmxml.sMid, so it is copied before the next PXml call.
                    if (utt.PXml(resultDoc.InnerXml, "<tns:SifraGreske>", "</tns:SifraGreske>", "", "", 0))//vrati je
                    {
                        String stringSifraGreske = "";
                        String stringPorukaGreske = "";

                        //ovaj podatak stavljamo u vrati
                        stringSifraGreske = Xmxml.sMid;

                        if (utt.PXml(resultDoc.InnerXml, "<tns:PorukaGreske>", "</tns:PorukaGreske>", "", "", 0))//vrati je
                        {
                            //ovaj podatak stavljamo u vrati
                            stringPorukaGreske = Xmxml.sMid;
                        }

                        TrcLog(stringSifraGreske, stringPorukaGreske);


                        // D980 is treated as retryable: for .IN inputs the result is status 1,
                        // then a D104 line is appended to the input and it becomes .inw, so a
                        // retry reuses the code and is sent with NakDost set.
                        if (stringSifraGreske == "D980")           //D980 - Greška kod kreiranja JIR-a
                        {
                            if (rrac.sFileExt == ".IN")
                            {

                                resultAsStr = string.Format("1{0,32}{1,36}{2,4}{3}", xrac.ZastKod, "(JIR?)Error", stringSifraGreske, stringPorukaGreske);
                                TrcOutLog("D200", rrac.sFileOut, resultAsStr);
                                if (File.Exists(rrac.sFileOut))
                                {
                                    // PREBACI u  offline
                                    if (File.Exists(rrac.sFileWait))
                                        File.Delete(rrac.sFileWait);
                                    // The appended record reads D104, 1, the 32-character code and
                                    // 1, matching what GetD104 reads: character 4 is 1 and 5-36
                                    // hold the code.
                                    resultAsStr = string.Format("1{0,32}1", xrac.ZastKod);
                                    TrcAddToFile("D104", rrac.sFilePath, resultAsStr);
                                    File.Move(rrac.sFilePath, rrac.sFileWait);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Any other error code is final for a .IN input: status 3 and the
                            // input moves to .err.
                            if (rrac.sFileExt == ".IN")
                            {
                                if (File.Exists(rrac.sFileNameErr))
                                    File.Delete(rrac.sFileNameErr);

                                resultAsStr = string.Format("3{0,32}{1,36}{2,4}{3}", xrac.ZastKod, "(JIR?)Error", stringSifraGreske, stringPorukaGreske);
                                TrcOutLog("D200", rrac.sFileOut, resultAsStr);
                                if (File.Exists(rrac.sFileOut))
                                    File.Move(rrac.sFilePath, rrac.sFileNameErr);

                                return;
                            }
                        }

                    }
                    //ako je sve OK - ovdje imamo JIR
                    else
                    {
                        String jir = "";
                        // A JIR must be 36 characters long to count as present.
                        jir = XmlDokumenti.DohvatiJir(resultDoc);
                        if (jir.Length == 36)
                        {
                            // Clearing Xmxml.sMid first stops a value from an earlier PXml call
                            // from passing the id check when the reply has no IdPoruke.
                            Xmxml.sMid = "";
                            utt.PXml(resultDoc.InnerXml, "<tns:IdPoruke>", "</tns:IdPoruke>", "", "", 0);
                            // The reply counts as accepted only when its IdPoruke is 36 characters
                            // and equals the one captured for this request.
                            if (Xmxml.sMid.Length == 36 && Xmxml.sMid == xpar.sIdMessage)
                            {
                                TrcLog("D802", resultDoc.InnerXml);
                                // Status 0 for a first delivery of a .IN input; status 4 when
                                // NakDost is set, as it is for a resent input that carries a D104
                                // line.
                                if (rrac.sFileExt == ".IN" && !xrac.NakDost)
                                {
                                    // Success line: status, code in 32, JIR in 36 and message id
                                    // in 36 characters, 105 in all.
                                    resultAsStr = string.Format("0{0,32}{1,36}{2,36}", xrac.ZastKod, jir, xpar.sIdMessage);
                                }
                                else
                                {
                                    resultAsStr = string.Format("4{0,32}{1,36}{2,36}", xrac.ZastKod, jir, xpar.sIdMessage);
                                }
                                TrcOutLog("D200", rrac.sFileOut, resultAsStr);
                                if (File.Exists(rrac.sFileOut))
                                    File.Delete(rrac.sFilePath);
                                return;
                            }
                            else         //ERROR ODGOVOR SERVERA NEMA ISTI ID poruke sto je greska (D990)
                            {
                                // A mismatched message id is handled like D980: status 1 and the
                                // input goes back to .inw with a D104 line.
                                if (rrac.sFileExt == ".IN")
                                {
                                    xpar.tmp1 = "Error Odgovor nema isti ID poruke";
                                    TrcLog("D990", xpar.tmp1);

                                    resultAsStr = string.Format("1{0,32}{1,36}{2,4}{3}", xrac.ZastKod, "(JIR?)Error ID poruke", "D990", xpar.tmp1);
                                    TrcOutLog("D200", rrac.sFileOut, resultAsStr);
                                    if (File.Exists(rrac.sFileOut))
                                    {
                                        // PREBACI u  offline
                                        if (File.Exists(rrac.sFileWait))
                                            File.Delete(rrac.sFileWait);
                                        resultAsStr = string.Format("1{0,32}1", xrac.ZastKod);
                                        TrcAddToFile("D104", rrac.sFilePath, resultAsStr);
                                        File.Move(rrac.sFilePath, rrac.sFileWait);
                                        return;
                                    }

                                    return;

                                }

                            }
                        }
                        else            //Tu moze biti postanak jira!
                        {
                            // A reply with neither an error code nor a 36-character JIR is also
                            // returned to .inw for a retry with its code kept.
                            xpar.tmp1 = "Error Odgovor je stigao bez Jir-a: ";
                            if (rrac.sFileExt == ".IN")
                            {
                                TrcLog("D990", xpar.tmp1 + resultDoc.InnerXml);

                                resultAsStr = string.Format("1{0,32}{1,36}{2,4}{3}", xrac.ZastKod, "(JIR?)Error", "D990", xpar.tmp1);
                                TrcOutLog("D200", rrac.sFileOut, resultAsStr);
                                if (File.Exists(rrac.sFileOut))
                                {
                                    // PREBACI u  offline
                                    if (File.Exists(rrac.sFileWait))
                                        File.Delete(rrac.sFileWait);
                                    resultAsStr = string.Format("1{0,32}1", xrac.ZastKod);
                                    TrcAddToFile("D104", rrac.sFilePath, resultAsStr);
                                    File.Move(rrac.sFilePath, rrac.sFileWait);
                                    return;
                                }
                                return;                                              
                            }
                        }

                    }
                }
                else      //NULL greska 
                {
                    // A null reply is logged under D999 and, for .IN inputs, also under D990, and
                    // the input is queued as .inw like the other retryable cases.
                    xpar.tmp1 = "Greška nije poznata..";
                    TrcLog("D999", xpar.tmp1);
                    if (rrac.sFileExt == ".IN")
                    {
                        TrcLog("D990", xpar.tmp1);

                        resultAsStr = string.Format("1{0,32}{1,36}{2,4}{3}", xrac.ZastKod, "(JIR?)Error", "D999", xpar.tmp1);
                        TrcOutLog("D200", rrac.sFileOut, resultAsStr);
                        if (File.Exists(rrac.sFileOut))
                        {
                            // PREBACI u  offline
                            if (File.Exists(rrac.sFileWait))
                                File.Delete(rrac.sFileWait);
                            resultAsStr = string.Format("1{0,32}1", xrac.ZastKod);
                            TrcAddToFile("D104", rrac.sFilePath, resultAsStr);
                            File.Move(rrac.sFilePath, rrac.sFileWait);                            
                        }


                    }     
                }

            }//else-ako je sve OK
        }         //SendOneInFile(string sPath)

        /***********************************************************************************/
        //SEND PP   
        public static void CallPprostor()
        {
            string tmpStr = ""; ;

            //*************
            //**   Provjere
            //*************

            xpar.tmp1 = "";
            // Checks run in order and each failure overwrites xpar.tmp1, so only the last failing
            // check is reported.
            if (rpro.Oib.Length != 11 || rpro.Oib != rpar.oib)
                xpar.tmp1 = "OIB nije ispravan.";
            if (rpro.OznakaPoslProstora.Length == 0)
                xpar.tmp1 = "Ne postoji oznaka poslovnog prostora.";

            // When OstaliTipoviAdrese is given the street fields are blanked, since only one
            // address form is sent; otherwise all street fields except DodatakNaKB must be filled.
            if (rpro.OstaliTipoviAdrese.Length > 0)
            {
                rpro.Ulica = "";
                rpro.KucniBroj = "";
                rpro.DodatakNaKB = "";
                rpro.BrojPoste = "";
                rpro.Naselje = "";
                rpro.Opcina = "";
            }
            else if (rpro.Ulica.Length == 0 || rpro.KucniBroj.Length == 0 ||
                rpro.BrojPoste.Length == 0 || rpro.Naselje.Length == 0 || rpro.Opcina.Length == 0)
            {
                xpar.tmp1 = "Podaci o adresi nisu podpuni.";
            }

            if (rpro.SpecificnaNamjena.Length < 11)
                xpar.tmp1 = "U polje specifične namjene potrebno je unijeti OIB servisera aplikacije.";

            if (rpro.OznakaPoslProstora.Length == 0)
                xpar.tmp1 = "Niste unijeli oznaku poslovnog prostora";

            if (rpro.RadnoVrijeme.Length == 0)
                xpar.tmp1 = "Niste unijeli podatke o radnom vremenu";

            if (rpro.DatumPocetkaPrimjene.Length == 0)
                xpar.tmp1 = "Niste odabran datum početka primjene";


            // On a validation failure the result is status 1 followed by the message under D202,
            // and the input is deleted rather than moved to .err.
            if (xpar.tmp1.Length > 0)
            {
                tmpStr = string.Format("1{0}", xpar.tmp1);
                TrcOutLog("D202", rrac.sFileOut, tmpStr);
                if (File.Exists(rrac.sFileOut))
                    File.Delete(rrac.sFilePath);
                return;
            }


            PoslovniProstorType property = new PoslovniProstorType();
            property.Oib = rpro.Oib;
            property.OznPoslProstora = rpro.OznakaPoslProstora;

            // AdresniPodatak.Item holds either the plain address text or an AdresaType; empty
            // parts of AdresaType are left unset.
            if (rpro.OstaliTipoviAdrese.Length > 0)
            {
                AdresniPodatakType aPodatak = new AdresniPodatakType();
                aPodatak.Item = rpro.OstaliTipoviAdrese;
                property.AdresniPodatak = aPodatak;
            }
            else
            {
                AdresaType adresa = new AdresaType();
                if (rpro.Ulica.Length > 0)
                    adresa.Ulica = rpro.Ulica;
                if (rpro.KucniBroj.Length > 0)
                    adresa.KucniBroj = rpro.KucniBroj;
                if (rpro.DodatakNaKB.Length > 0)
                    adresa.KucniBrojDodatak = rpro.DodatakNaKB;
                if (rpro.BrojPoste.Length > 0)
                    adresa.BrojPoste = rpro.BrojPoste;
                if (rpro.Naselje.Length > 0)
                    adresa.Naselje = rpro.Naselje;
                if (rpro.Opcina.Length > 0)
                    adresa.Opcina = rpro.Opcina;


                AdresniPodatakType aPodatak = new AdresniPodatakType();
                aPodatak.Item = adresa;
                property.AdresniPodatak = aPodatak;
            }

            property.RadnoVrijeme = rpro.RadnoVrijeme;
            property.DatumPocetkaPrimjene = rpro.DatumPocetkaPrimjene;
            // OznakaZatvaranja is set only for Z; otherwise it keeps its default.
            if (rpro.OznakaZatvaranja == "Z")
            {
                property.OznakaZatvaranja = OznakaZatvaranjaType.Z;
            }

            if (rpro.SpecificnaNamjena.Length > 0)
                property.SpecNamj = rpro.SpecificnaNamjena;




            //************
            //PRIJAVA POSL PROSTORA
            //************

            xpar.bSnimanje = true;
            // Same send set-up as for invoices, so the reply's IdPoruke can be matched with the
            // captured xpar.sIdMessage.
            xpar.bParseID = true;
            xpar.sIdMessage = "";
            CentralniInformacijskiSustav CIS = new CentralniInformacijskiSustav();
            XmlDocument resultDoc = CIS.PosaljiPoslovniProstor(property, rpar.PrivateCertName);

            if (resultDoc != null)
            {
                rpro.IdPrijavePP = "";
                if (utt.PXml(resultDoc.InnerXml, "<tns:SifraGreske>", "</tns:SifraGreske>", "", "", 0))//vrati je
                {
                    string stringSifraGreske = "";
                    string stringPorukaGreske = "";

                    //ovaj podatak stavljamo u vrati
                    stringSifraGreske = Xmxml.sMid;

                    if (utt.PXml(resultDoc.InnerXml, "<tns:PorukaGreske>", "</tns:PorukaGreske>", "", "", 0))//vrati je
                    {
                        //ovaj podatak stavljamo u vrati
                        stringPorukaGreske = Xmxml.sMid;
                    }

                    TrcLog(stringSifraGreske, stringPorukaGreske);

                    // Refusal result: status 1, the error code, a space and the message.
                    tmpStr = string.Format("1{0} {1}", stringSifraGreske, stringPorukaGreske);
                    TrcOutLog("D202", rrac.sFileOut, tmpStr);

                    if (File.Exists(rrac.sFileOut))
                        File.Delete(rrac.sFilePath);
                    return;
                }
                else
                {
                    Xmxml.sMid = "";
                    utt.PXml(resultDoc.InnerXml, "<tns:IdPoruke>", "</tns:IdPoruke>", "", "", 0);
                    // On a matching id that id is kept as IdPrijavePP, written to
                    // PrijavePoslovnogProstora.txt and saved through utt.Save_rpro before the
                    // status-0 result is written.
                    if (Xmxml.sMid.Length == 36 && Xmxml.sMid == xpar.sIdMessage)
                    {
                        rpro.IdPrijavePP = Xmxml.sMid;
                        rpro.PrijavaProslaOk = "Je prošla ok";
                        SavePrijavaPpToFile();
                        utt.Save_rpro();

                        TrcLog("D801", resultDoc.InnerXml);
                        String prijTxt = "";
                        // The success text depends on the closing mark: Z reports a closing,
                        // anything else a registration.
                        if (rpro.OznakaZatvaranja == "Z")
                        {
                            prijTxt = "Odjava poslovnog prostora je prošla ok";
                        }
                        else
                        {
                            prijTxt = "Prijava poslovnog prostora je prošla ok";
                        }

                        tmpStr = string.Format("0{0} {1}", rpro.IdPrijavePP, prijTxt);
                        TrcOutLog("D202", rrac.sFileOut, tmpStr);
                        if (File.Exists(rrac.sFileOut))
                            File.Delete(rrac.sFilePath);
                        return;

                    }
                    else         //ERROR ODGOVOR SERVERA NEMA ISTI ID poruke sto je greska (D990)
                    {
                        // A mismatched id is reported as status 1 with D990, and the input is
                        // still deleted once the result exists.
                        TrcLog("D990", "Error Odgovor nema isti ID poruke");

                        tmpStr = string.Format("1{0} {1}", "D990", "Error Odgovor nema isti ID poruke");
                        TrcOutLog("D202", rrac.sFileOut, tmpStr);

                        if (File.Exists(rrac.sFileOut))
                            File.Delete(rrac.sFilePath);
                        return;

                    }
                }

            }
            else      //NULL greska 
            {
                string strGreska;
                strGreska = "Greška nije poznata..";
                TrcLog("D999", strGreska);


                // A null reply gives status 1 with D999; the input is deleted, not queued for a
                // retry.
                tmpStr = string.Format("1{0} {1}", "D999", strGreska);
                TrcOutLog("D202", rrac.sFileOut, tmpStr);

                if (File.Exists(rrac.sFileOut))
                    File.Delete(rrac.sFilePath);
            }

        }       //CallPprostor

        /***********************************************************************************/
        //SEND ECHO   
        public static void CallEcho(string sEchoMsg)
        {
            CentralniInformacijskiSustav CIS = new CentralniInformacijskiSustav();
            xpar.bSnimanje = true;
            // bParseID stays false because an echo reply is not matched against a message id.
            xpar.bParseID = false;
            xpar.sIdMessage = "";
            XmlDocument resultDoc = CIS.PosaljiEcho(sEchoMsg);
            String resultAsStr = "";
            if (resultDoc != null)
            {
                if (utt.PXml(resultDoc.InnerXml, "<tns:SifraGreske>", "</tns:SifraGreske>", "", "", 0))//vrati je
                {
                    String stringSifraGreske = "";
                    String stringPorukaGreske = "";

                    //ovaj podatak stavljamo u vrati
                    stringSifraGreske = Xmxml.sMid;

                    if (utt.PXml(resultDoc.InnerXml, "<tns:PorukaGreske>", "</tns:PorukaGreske>", "", "", 0))//vrati je
                    {
                        //ovaj podatak stavljamo u vrati
                        stringPorukaGreske = Xmxml.sMid;
                    }

                    TrcLog(stringSifraGreske, stringPorukaGreske);

                    // Refusal result: status 1, the error code, a space and the message, under
                    // D201.
                    resultAsStr = string.Format("1{0} {1}", stringSifraGreske, stringPorukaGreske);
                    TrcOutLog("D201", rrac.sFileOut, resultAsStr);
                    if (File.Exists(rrac.sFileOut))
                        File.Delete(rrac.sFilePath);
                    return;
                }
                else
                {
                    TrcLog("D800", resultDoc.InnerXml);
                    // Success result is 0 followed by all text content of the reply document.
                    resultAsStr = string.Format("0{0}", resultDoc.InnerText);
                    TrcOutLog("D201", rrac.sFileOut, resultAsStr);
                    if (File.Exists(rrac.sFileOut))
                        File.Delete(rrac.sFilePath);
                    return;
                }
            }
            else      //NULL greska 
            {
                string strGreska;
                strGreska = "Greška nije poznata..";
                TrcLog("D999", strGreska);
                resultAsStr = string.Format("1{0} {1}", "D999", strGreska);
                TrcOutLog("D201", rrac.sFileOut, resultAsStr);
                if (File.Exists(rrac.sFileOut))
                    File.Delete(rrac.sFilePath);
            }

        }       //CallEcho

        /***********************************************************************************/
        //<1.2.1.>
        //Load One IN file
        public static void ReadInFiles()
        {
            // A short pause before listing; the loop below also pauses before and after each file.
            Thread.Sleep(20);       //Wait for access to File

            //sort by date then send in!
            #region MAKE SORT list of by time and date
            try
            {
                // Only *.in files in xpar.sInDir are read; .inw and .err files stay where they are
                // until renamed.
                string[] allfiles = Directory.GetFiles(xpar.sInDir + "\\", "*.in");
                int allfiles_len = allfiles.Length;

                if (allfiles_len > 0)
                {
                    DateTime[] DTLIST = new DateTime[allfiles_len];
                    // GETs ALL DATATIMES
                    for (int i = 0; i < allfiles_len; i++)
                    {
                        // Creation time is the sort key; Array.Sort reorders both arrays by it, so
                        // files are sent oldest first, while files with equal times have no fixed
                        // order.
                        DTLIST[i] = new System.IO.FileInfo(allfiles[i]).CreationTime;
                    }
                    // SORTS OBJECTS 
                    Array.Sort(DTLIST, allfiles);
                    //From oldest to newest
                    for (int i = 0; i < allfiles_len; i++)
                    {
                        Thread.Sleep(20);
                        // xpar.sFileExcept names the file in progress, so the catch below knows
                        // which input failed.
                        xpar.sFileExcept = allfiles[i];
                        SendOneInFile(xpar.sFileExcept);
                        
                        Thread.Sleep(20);
                    }

                }

            }
            catch (Exception ex)
            {
                // Any exception, from listing or from SendOneInFile, ends the loop for this call;
                // the failing file goes to RenameExceptFiles and the remaining files wait for the
                // next call.
                string exc = " Directory.GetFiles Exception: " + xpar.sFileExcept + " " + ex.Message;
                RenameExceptFiles(exc);
            }
            #endregion
        }       //ReadInFiles

        /***********************************************************************************/
        //Rename IN.W file na kraj i spremi slanje kada vrati jir
        public static void RenameInwFiles()
        {
            string destFilename = "";

            // Turns every .inw file back into .in so the next ReadInFiles sends them again; errors
            // here are not caught and reach the caller.
            string[] allfiles = Directory.GetFiles(xpar.sInDir + "\\", "*.inw");
            int allfiles_len = allfiles.Length;
            if (allfiles_len > 0)
            {
                for (int i = 0; i < allfiles_len; i++)
                {
                    if (File.Exists(allfiles[i]))
                    {
                        // Dropping the last character maps R001.inw to R001.in; an existing file
                        // of that name is deleted first because File.Move will not overwrite.
                        destFilename = allfiles[i].Substring(0, allfiles[i].Length - 1);     //SKINI zadnje w
                        if (File.Exists(destFilename))
                            File.Delete(destFilename);
                        File.Move(allfiles[i], destFilename);
                        Thread.Sleep(10);       //Wait for access to File
                    }
                }
            }
            Thread.Sleep(50);       //Wait for access to File
        }       //RenameInwFiles

        /***********************************************************************************/
        //Rename IN.W file na kraj i spremi slanje kada vrati jir
        public static void RenameOneInwFilesByName()
        {
            string destFilename = "";
            string oneInwFileFileName = "";
            bool bFirst = true;

            try
            {

                string[] files = Directory.GetFiles(xpar.sInDir + "\\", "*.inw");
                int files_len = files.Length;

                // True when more than one .inw file exists, so others remain after this rename;
                // GetD185 skips utt.ConvertInwFilesToIn while it is true.
                if (files_len > 1)
                    rpar.bAlreadyHave = true;
                else
                    rpar.bAlreadyHave = false;

                if (files_len > 0)
                {
                    for (int i = 0; i < files_len; i++)
                    {
                        if (File.Exists(files[i]))
                        {
                            if (bFirst)
                            {
                                oneInwFileFileName = files[i];
                                bFirst = false;
                            }
                            else
                            {
                                int rezStr;
                                // String.Compare is culture-sensitive; the smallest name in that
                                // order is kept, so R001.inw is chosen before R002.inw.
                                rezStr = String.Compare(oneInwFileFileName, files[i]);
                                if (rezStr > 0)
                                    oneInwFileFileName = files[i];          //U novi string spremi manji
                            }
                        }
                    }

                    // Only this one file is renamed to .in; the other .inw files wait for later
                    // calls.
                    destFilename = oneInwFileFileName.Substring(0, oneInwFileFileName.Length - 1);     //SKINI zadnje w
                    if (File.Exists(destFilename))
                        File.Delete(destFilename);
                    File.Move(oneInwFileFileName, destFilename);
                }
            }
            catch (Exception ex)
            {
                string exc = " RenameOneInwFilesByName() Directory.GetFiles Exception: " + ex.Message;
                // Errors are logged under D881 and not rethrown.
                utt.TrcLogError("D881", exc);
            }

            Thread.Sleep(20);       //Wait for access to File
        }       //RenameOneInwFilesByName

        /***********************************************************************************/
        //RenameExceptFiles
        public static void RenameExceptFiles(string sExcept)
        {
            string sFilePath;
            string sFileNameIn;
            string sFileNameOut;
            string sFileNameErr;
            string sFileNameInw;

            //**** Ugradi path i imena filese            
            sFilePath = xpar.sFileExcept;

            // The .out, .err and .inw names are rebuilt from xpar.sFileExcept the same way
            // SendOneInFile builds them.
            sFileNameIn = Path.GetFileName(xpar.sFileExcept).ToUpper();
            int t_index = sFileNameIn.LastIndexOf(".");
            if (t_index >= 0)
            {
                string tmp_sFeLeExt = sFileNameIn.Substring(t_index, sFileNameIn.Length - t_index).ToUpper();
                sFileNameIn = sFileNameIn.Substring(0, t_index);
            }
            sFileNameOut = xpar.grandParent + "\\PU-OUT\\" + sFileNameIn + ".out";
            sFileNameErr = xpar.grandParent + "\\PU-IN\\" + sFileNameIn + ".err";
            sFileNameInw = xpar.grandParent + "\\PU-IN\\" + sFileNameIn + ".inw";

            // An old .err of the same name is removed first so File.Move below does not fail on an
            // existing target.
            if (File.Exists(sFileNameErr))
                File.Delete(sFileNameErr);
            // If the input is already gone nothing is written.
            if (!File.Exists(sFilePath))
                return;


            // The exception text goes into the result file as a D299 record, and the input becomes
            // .err only when the .out file for this name exists.
            TrcOutLog("D299", rrac.sFileOut, sExcept);
            if (File.Exists(sFileNameOut))
                File.Move(sFilePath, sFileNameErr);


        }       //RenameExceptFiles
    }       //cls

}       //Namespace
