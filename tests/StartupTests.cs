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
            prpar.sPrnCfgFile = root + "/app/settings.json";

            new InitServices().InitAllPrn();

            Assert.True(File.Exists(prpar.sPrnCfgFile));
            Assert.Equal(7, prpar.Printers.Length);
            Assert.Equal(1, prpar.Printers[0].iPosition);
            Assert.Equal(7, prpar.Printers[6].iPosition);
            Assert.Equal("852", prpar.Printers[0].szKodnaStrana);
            Assert.Equal("EPSON TM-88", prpar.Printers[4].szDriver);
        }

        [Fact]
        public void DohvatiCertZipFile_DownloadsAndUnzipsTheServiceCertificate()
        {
            string root = Helpers.NewAppDirs();
            byte[] cer = Encoding.ASCII.GetBytes("-----BEGIN CERTIFICATE-----\nTEST\n-----END CERTIFICATE-----\n");
            MemoryStream zip = new MemoryStream();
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
        }
    }
}
