/*
 * Sets up, once for the CIS test collection, a local fiscal service on a random port and the
 * certificates the tests sign and verify with. The constructor clears matching certificates from
 * the current user's My store and generates new ones with openssl in a fresh temp folder. It
 * imports the signing ones, private key included, with certmgr, then starts Cis.CisServer with the
 * service certificate. Configure resets the program's static settings to point at that server, and
 * Zki recomputes an expected protective code without going through the program.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using LanneLix;
using Xunit;

namespace LanneLix.Tests
{
    // the CIS stand-in on 127.0.0.1 with its own certificate, and the program's certificates
    // ("FISKAL 1" for OIB 12345678903, "FISKAL 2" for OIB 69435151530) in Mono's store, made with openssl;
    // "FISKAL 3" for OIB 12345678903 is there without its private key
    public class CisFixture : IDisposable
    {
        public const string Oib = "12345678903";
        public const string Oib2 = "69435151530";
        /// <summary>
        /// The GUID in "N" form is 32 hex digits with no dashes, so each fixture gets its own
        /// folder.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "lannelix-certs-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        public readonly Cis.CisServer Server;

        public CisFixture()
        {
            Directory.CreateDirectory(Dir);
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // Any certificate whose subject holds "HR" plus either test OIB is removed, so a
            // lookup by name afterwards finds only the certificates this run creates.
            foreach (X509Certificate2 old in new X509Certificate2Collection(store.Certificates))
            {
                if (old.Subject.Contains("HR" + Oib) || old.Subject.Contains("HR" + Oib2))
                {
                    store.Remove(old);
                }
            }
            store.Close();
            MakeCert("client", "/C=HR/L=ZAGREB/O=TEST D.O.O. HR" + Oib + "/CN=FISKAL 1", true);
            MakeCert("client2", "/C=HR/L=SPLIT/O=DRUGA D.O.O. HR" + Oib2 + "/CN=FISKAL 2", true);
            MakeCert("service", "/C=HR/O=FINA/CN=fiskalcistest", false);
            // The no-key certificate is not imported through MakeCert; only its .cer is added, so
            // the store holds "FISKAL 3" without a private key.
            MakeCert("nokey", "/C=HR/L=ZAGREB/O=TEST D.O.O. HR" + Oib + "/CN=FISKAL 3", false);
            Run("certmgr", "-add -c My " + Dir + "/nokey.cer");

            // The port falls between 40000 and 59999, and the program's URL is a path under the
            // server's root prefix.
            int port = 40000 + new Random().Next(20000);
            Url = "http://127.0.0.1:" + port + "/FiskalizacijaServiceTest";
            // The service key opens with the same "test" password. Configure points sAplCerPath at
            // service.cer, the matching certificate that answers are verified against.
            Server = new Cis.CisServer("http://127.0.0.1:" + port + "/", new X509Certificate2(Dir + "/service.pfx", "test", X509KeyStorageFlags.Exportable));
        }

        private void MakeCert(string name, string subject, bool toStore)
        {
            string p = Dir + "/" + name;
            // Each call makes a self-signed RSA 2048 certificate valid for 30 days, with an
            // unencrypted key file.
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 30 -keyout " + p + ".key -out " + p + ".cer -subj \"" + subject + "\"");
            // The PKCS#12 file uses the password "test", which certmgr, Zki and the server all
            // open it with.
            Run("openssl", "pkcs12 -export -out " + p + ".pfx -inkey " + p + ".key -in " + p + ".cer -passout pass:test -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            if (toStore)
            {
                Run("certmgr", "-add -c My " + p + ".cer");
                Run("certmgr", "-importKey -c -p test My " + p + ".pfx");
                // Mono's store gives some generated keys back to no certificate (one in a hundred or so): make another
                X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                // Indexing with [0] throws when certmgr added nothing with that thumbprint.
                X509Certificate2 cert = store.Certificates.Find(X509FindType.FindByThumbprint, new X509Certificate2(p + ".cer").Thumbprint, false)[0];
                bool hasKey = cert.HasPrivateKey;
                if (!hasKey)
                {
                    store.Remove(cert);
                }
                store.Close();
                if (!hasKey)
                {
                    // The retry generates a new key pair and overwrites the same files under the
                    // same name.
                    MakeCert(name, subject, toStore);
                }
            }
        }

        private static void Run(string exe, string args)
        {
            // Output is read and discarded. A nonzero exit code fails the fixture through Assert.
            ProcessStartInfo psi = new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(psi))
            {
                p.StandardOutput.ReadToEnd();
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        // the program's configuration as Program.Main reads it, pointed at the stand-in
        public void Configure()
        {
            // Each test class constructor calls this method, so every test starts with new folders
            // and the same settings.
            Helpers.NewAppDirs();
            RegistryConfig.Targetlink = Url;
            RegistryConfig.sTlsSsl = "HTTP";
            RegistryConfig.PrivateCertName = "FISKAL 1";
            RegistryConfig.oib = Oib;
            RegistryConfig.PrivateTmpCertName = "";
            RegistryConfig.oibTmp = "";
            // Together with an existing service.cer, sCisRespon "1" turns on TlsSoap's check of
            // each answer's signature.
            RegistryConfig.sCisRespon = "1";
            RegistryConfig.sAplCerPath = Dir + "/service.cer";
            RegistryConfig.iTimeOut = 20000;
            RegistryConfig.disableTimeOut = "0";
            RegistryConfig.enableMoreCert = "0";
            RegistryConfig.bAutoUpit = false;
            // The start-online moment lies before the tests' invoice times, so invoices go online
            // unless a test moves it.
            RegistryConfig.dStartOnLine = new DateTime(2013, 1, 1, 7, 0, 0);
            AppState.bActiv = false;
        }

        // the ZKI of the signed text, computed apart from the program: MD5 of the RSA-SHA1 signature of "FISKAL 1"
        public string Zki(string zaPotpis)
        {
            // The result is 32 lowercase hex digits: BitConverter gives "AB-CD-…", which becomes
            // "abcd…".
            RSA key = (RSA)new X509Certificate2(Dir + "/client.pfx", "test").PrivateKey;
            byte[] sig = key.SignData(System.Text.Encoding.ASCII.GetBytes(zaPotpis), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            return BitConverter.ToString(MD5.Create().ComputeHash(sig)).Replace("-", "").ToLower();
        }

        public void Dispose()
        {
            // Only the server is stopped here.
            Server.Dispose();
        }
    }

    /// <summary>
    /// Classes marked [Collection("CIS")] share one CisFixture and one SqlFixture, created once and
    /// disposed after the last test. xUnit runs the tests of one collection one at a time, which
    /// matters because they all change the same static settings.
    /// </summary>
    [CollectionDefinition("CIS")]
    public class CisCollection : ICollectionFixture<CisFixture>, ICollectionFixture<SqlFixture>
    {
    }
}
