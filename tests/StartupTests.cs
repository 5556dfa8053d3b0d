/*
 * Two tests run against fresh directories from Helpers.NewAppDirs and set static paths and URLs
 * before calling the code under test. The first checks that InitAllPrn writes the printer config
 * file and loads seven printers back. The second serves a zip holding fiskalcis.cer through
 * Helpers.ServeFile and compares the extracted bytes. It then requests a different certificate
 * file and checks the error log.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using Printeri;
using Xunit;

namespace LanneLix.Tests
{
    public class StartupTests
    {
        [Fact]
        public void InitAllPrn_WritesSevenPrintersAndReadsThemBack()
        {
            string root = Helpers.NewAppDirs();
            // Set before InitAllPrn, so the file it writes lands in the fresh directory the
            // assertions check.
            PrinterParams.sPrnCfgFile = root + "/app/settings.json";

            new InitServices().InitAllPrn();

            Assert.True(File.Exists(PrinterParams.sPrnCfgFile));
            Assert.Equal(7, PrinterParams.Printers.Length);
            Assert.Equal(1, PrinterParams.Printers[0].iPosition);
            Assert.Equal(7, PrinterParams.Printers[6].iPosition);
            Assert.Equal("852", PrinterParams.Printers[0].szKodnaStrana);
            Assert.Equal("EPSON TM-88", PrinterParams.Printers[4].szDriver);
        }

        [Fact]
        public void DohvatiCertZipFile_DownloadsAndUnzipsTheServiceCertificate()
        {
            string root = Helpers.NewAppDirs();
            byte[] cer = Encoding.ASCII.GetBytes("-----BEGIN CERTIFICATE-----\nTEST\n-----END CERTIFICATE-----\n");
            MemoryStream zip = new MemoryStream();
            // leaveOpen true keeps the MemoryStream usable for ToArray after the archive is
            // disposed, which completes the zip.
            using (ZipArchive za = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (Stream s = za.CreateEntry("fiskalcis.cer").Open())
            {
                s.Write(cer, 0, cer.Length);
            }
            string url;
            using (Helpers.ServeFile("fiskalcis.zip", zip.ToArray(), out url))
            {
                RegistryConfig.URLTxt = url;
                AppUtilities.DohvatiCertZipFile(root + "/app", root + "/app/fiskalcis.cer");
            }

            Assert.Equal(cer, File.ReadAllBytes(root + "/app/fiskalcis.cer"));

            using (Helpers.ServeFile("other.zip", zip.ToArray(), out url))
            {
                RegistryConfig.URLTxt = url;
                // The served zip still holds only fiskalcis.cer, so fiskalcistest.cer cannot be
                // extracted.
                AppUtilities.DohvatiCertZipFile(root + "/app", root + "/app/fiskalcistest.cer");
            }
            Assert.Contains("D960", File.ReadAllText(Directory.GetFiles(AppState.sLogDir, "*-Error.log")[0]));   // no certificate: said in the error log
        }
    }
}
