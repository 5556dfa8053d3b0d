/*
 * Drives whole input files through MiscHelpers.ReadInFiles against the local fiscal service and
 * checks the answer line in the output folder. An invoice answer is D200 followed by a status
 * digit: 0 with ZKI and JIR, 1 with only the ZKI, 2 or 3 on a refusal or service error, and 4 on a
 * later delivery. Echo answers with D201, premises with D202, and a malformed record with D2998.
 * Failures also leave a .err file beside the input, and invoices without an answer leave a .inw
 * file that the timer handler resends.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using LanneLix.Fiscal;
using Microsoft.Win32;
using Xunit;

namespace LanneLix.Tests
{
    [Collection("CIS")]
    public class InvoiceTests
    {
        private readonly CisFixture cis;

        public InvoiceTests(CisFixture cis)
        {
            this.cis = cis;
            cis.Configure();
        }

        internal static string Racun(string oib, string amount)
        {
            // The fields have fixed widths: "15" and "POS1" are each padded to 20 characters.
            // ExpectedZki shows the padding is trimmed from the signed text and the 'T' between
            // date and time becomes a space.
            return "D100" + "15".PadRight(20) + "POS1".PadRight(20) + "2\r\n"
                + "D101" + oib + "1N" + "10.12.2026T10:15:30\r\n"
                + "D102" + "01234567890" + "G" + amount + "\r\n"
                + "D110" + "25.00".PadRight(6) + "80.00".PadRight(15) + "20.00\r\n";
        }

        private static string Drop(string name, string content)
        {
            // The input is written as ASCII. The .out file is looked up under the upper-cased
            // name, read as code page 1250 and trimmed; the method returns null when no .out
            // exists.
            File.WriteAllText(AppState.sInDir + "/" + name + ".in", content, Encoding.ASCII);
            MiscHelpers.ReadInFiles();
            return File.Exists(AppState.sOutDir + "/" + name.ToUpper() + ".out") ? File.ReadAllText(AppState.sOutDir + "/" + name.ToUpper() + ".out", Encoding.GetEncoding(1250)).TrimEnd() : null;
        }

        private string ExpectedZki(string oib, string amount)
        {
            return cis.Zki(oib + "10.12.2026 10:15:30" + "15" + "POS1" + "2" + amount);
        }

        [Fact]
        public void Invoice_IsSignedAndSent_OutHoldsZkiJirAndIdPoruke()
        {
            // The amount "100,00" is expected to be signed as "100.00", so the comma becomes a
            // point.
            string outLine = Drop("r1", Racun(CisFixture.Oib, "100,00"));

            // 109 = 4 for "D200" + 1 status digit + 32 ZKI + 36 JIR + 36 message id.
            Assert.Equal(4 + 1 + 32 + 36 + 36, outLine.Length);
            Assert.Equal("D2000" + ExpectedZki(CisFixture.Oib, "100.00"), outLine.Substring(0, 37));
            Assert.True(Guid.TryParse(outLine.Substring(37, 36), out _));
            Assert.Equal(AppState.sIdMessage, outLine.Substring(73));
            Assert.False(File.Exists(AppState.sInDir + "/r1.in"));
        }

        [Fact]
        public void Echo_AnswersTheText()
        {
            Assert.Equal("D2010Provjera veze", Drop("e1", "D150Provjera veze\r\n"));
        }

        [Fact]
        public void BusinessPremises_AreRegisteredLoggedAndSaved()
        {
            // The D161 fields are padded to widths of 35, 35, 12, 4 and 4, with the street last.
            // The premises label PP7 also names the registry key checked below.
            string content = "D160" + CisFixture.Oib + "PP7\r\n"
                + "D161" + "ZAGREB".PadRight(35) + "ZAGREB".PadRight(35) + "10000".PadRight(12) + "A".PadRight(4) + "12".PadRight(4) + "ILICA\r\n"
                + "D163Pon-Pet 08-16\r\n"
                + "D16410.12.2026\r\n"
                + "D16512345678903\r\n";

            string outLine = Drop("pp1", content);

            Assert.Equal("D2020" + AppState.sIdMessage + " Prijava poslovnog prostora je prošla ok", outLine);
            Assert.Contains("Oznaka poslovnog prostora = PP7", File.ReadAllText(AppState.sLogDir + "/PrijavePoslovnogProstora.txt"));
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\PP7"))
            {
                Assert.Equal("ILICA", rk.GetValue("Ulica"));
            }
        }

        [Fact]
        public void OtherCertificate_ForOneFile_ThenTheConfiguredOneAgain()
        {
            // D190 switches the OIB and the certificate name for this one file. The echo file that
            // follows shows the configured values are back.
            string outLine = Drop("c2", "D190" + CisFixture.Oib2 + "FISKAL 2\r\n" + Racun(CisFixture.Oib2, "50.00"));
            Assert.StartsWith("D2000", outLine);
            Assert.True(Guid.TryParse(outLine.Substring(37, 36), out _));

            Drop("e2", "D150x\r\n");
            Assert.Equal(CisFixture.Oib, RegistryConfig.oib);
            Assert.Equal("FISKAL 1", RegistryConfig.PrivateCertName);

            // with more certificates on, the invoice's D101 comes before D190: the configured ones still come back
            RegistryConfig.enableMoreCert = "1";
            Assert.StartsWith("D2000", Drop("c3", Racun(CisFixture.Oib2, "50.00") + "D190" + CisFixture.Oib2 + "FISKAL 2\r\n"));
            Drop("e3", "D150x\r\n");
            Assert.Equal(CisFixture.Oib, RegistryConfig.oib);
            Assert.Equal("FISKAL 1", RegistryConfig.PrivateCertName);
        }

        [Fact]
        public void KeyThatCannotSign_NothingIsSent_Answers2WithD960_AndErr()
        {
            // "FISKAL 3" is in the store without a private key, so nothing can be signed with it.
            RegistryConfig.PrivateCertName = "FISKAL 3";
            string outLine = Drop("k1", Racun(CisFixture.Oib, "10.00"));

            // Thirty-two spaces stand where the ZKI would be, since none could be computed.
            Assert.StartsWith("D2002" + new string(' ', 32), outLine);
            Assert.Contains("D960", outLine);
            Assert.True(File.Exists(AppState.sInDir + "/K1.err"));

            Schema.RacunType ra = new Schema.RacunType { Oib = CisFixture.Oib, DatVrijeme = "10.12.2026T10:15:30", IznosUkupno = "1.00", OibOper = "01234567890", ZastKod = new string('a', 32) };
            ra.BrRac = new Schema.BrojRacunaType { BrOznRac = "1", OznPosPr = "P", OznNapUr = "1" };
            // Called directly, PosaljiRacun returns null before sending, because the certificate
            // lookup or the signing step in PosaljiPotpisano gives null.
            Assert.Null(new TlsSoap().PosaljiRacun(ra, "FISKAL 3"));
        }

        [Fact]
        public void BadFields_Answer2WithD970_AndErr()
        {
            string outLine = Drop("b1", Racun("11111111111", "10.00"));

            Assert.StartsWith("D2002", outLine);
            Assert.Contains("D970OIB nije ispravan.", outLine);
            Assert.True(File.Exists(AppState.sInDir + "/B1.err"));
        }

        [Fact]
        public void ShortRecord_Answers8_AndErr()
        {
            Assert.Equal("D2998Format error - ??", Drop("s1", "D100KRATKO\r\n"));
            Assert.True(File.Exists(AppState.sInDir + "/S1.err"));
        }

        [Fact]
        public void CisError_Answers3WithItsCode_AndErr()
        {
            // A blank amount of four spaces reaches the service, which answers with error s001;
            // that gives status 3.
            string outLine = Drop("x1", Racun(CisFixture.Oib, "    "));

            Assert.StartsWith("D2003", outLine);
            Assert.Contains("s001", outLine);
            Assert.True(File.Exists(AppState.sInDir + "/X1.err"));
        }

        [Fact]
        public void NoAnswer_KeepsInw_WithD104_AndTheResendAnswers4()
        {
            // Nothing is expected to answer on port 9, so TlsSoap's catch returns its D980
            // document and the invoice gets only its ZKI.
            RegistryConfig.Targetlink = "http://127.0.0.1:9/FiskalizacijaServiceTest";
            string outLine = Drop("n1", Racun(CisFixture.Oib, "100.00"));

            Assert.StartsWith("D2001" + ExpectedZki(CisFixture.Oib, "100.00"), outLine);
            Assert.Contains("D980", outLine);
            Assert.Contains("D1041", File.ReadAllText(AppState.sInDir + "/N1.inw"));

            RegistryConfig.Targetlink = cis.Url;
            // The timer handler is called directly, as its timer would call it. The ReadInFiles
            // that follows resends the invoice, and the answer, status 4, carries the same ZKI.
            ProcessIcon.DisplayTimeEvent(null, null);
            RegistryConfig.bAutoUpit = false;
            MiscHelpers.ReadInFiles();

            outLine = File.ReadAllText(AppState.sOutDir + "/N1.out").TrimEnd();
            Assert.StartsWith("D2004" + ExpectedZki(CisFixture.Oib, "100.00"), outLine);
            Assert.False(File.Exists(AppState.sInDir + "/N1.in"));
        }

        [Fact]
        public void Offline_GivesZkiAndInw_TheTimerResendsIt()
        {
            // A leading D1800 record asks for only the ZKI and leaves the invoice as .inw for a
            // later send.
            string outLine = Drop("o1", "D1800\r\n" + Racun(CisFixture.Oib, "100.00"));

            Assert.Equal("D2001" + ExpectedZki(CisFixture.Oib, "100.00"), outLine);
            Assert.True(File.Exists(AppState.sInDir + "/O1.inw"));

            ProcessIcon.DisplayTimeEvent(null, null);
            MiscHelpers.ReadInFiles();

            outLine = File.ReadAllText(AppState.sOutDir + "/O1.out").TrimEnd();
            Assert.StartsWith("D2000", outLine);
            // After the resend the answer is the full 109-character line with a JIR.
            Assert.Equal(4 + 1 + 32 + 36 + 36, outLine.Length);
            Assert.False(File.Exists(AppState.sInDir + "/O1.inw"));
        }

        [Fact]
        public void BeforeStartOnline_OnlyTheZki()
        {
            // With the start-online moment set to tomorrow, the invoice gets only its ZKI and its
            // input file is still removed.
            RegistryConfig.dStartOnLine = DateTime.Now.AddDays(1);
            Assert.Equal("D2001" + ExpectedZki(CisFixture.Oib, "100.00"), Drop("f1", Racun(CisFixture.Oib, "100.00")));
            Assert.False(File.Exists(AppState.sInDir + "/f1.in"));
        }

        [Fact]
        public void TlsSoap_RefusesAnAnswerTheServiceCertificateDoesNotVerify()
        {
            // Answers are signed with the service key, so checking them against the client
            // certificate fails and PosaljiRacun returns null. Pointing back at service.cer yields
            // a 36-character JIR.
            RegistryConfig.sAplCerPath = cis.Dir + "/client.cer";
            Schema.RacunType ra = new Schema.RacunType { Oib = CisFixture.Oib, DatVrijeme = "10.12.2026T10:15:30", IznosUkupno = "1.00", OibOper = "01234567890", ZastKod = new string('a', 32) };
            ra.BrRac = new Schema.BrojRacunaType { BrOznRac = "1", OznPosPr = "P", OznNapUr = "1" };

            Assert.Null(new TlsSoap().PosaljiRacun(ra, "FISKAL 1"));

            RegistryConfig.sAplCerPath = cis.Dir + "/service.cer";
            Assert.Equal(36, XmlDokumenti.DohvatiJir(new TlsSoap().PosaljiRacun(ra, "FISKAL 1")).Length);
        }
    }
}
