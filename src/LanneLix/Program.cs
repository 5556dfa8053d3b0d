/*
 * Startup resolves every path from the executable's folder, creates the working folders and
 * empties the QR folder of .bmp files. It then resets RegistryConfig, reads the current user's
 * registry key and decodes the stored passwords, certificate name and tax id. Unless enableNewTask
 * says otherwise, it exits if another copy is running, makes sure a certificate file exists,
 * initialises the printers and runs a formless message loop around the tray icon. The order
 * matters: the registry values must be loaded before ProcessIcon.Display, because its timer
 * interval comes from RegistryConfig.iAutoUpit.
 */
using System;
using System.Windows.Forms;
using LanneLix.Fiscal;
using System.IO;
using System.Globalization;
using Printeri;
using Printeri.Services;
using Microsoft.Win32;
using System.Reflection;

namespace LanneLix
{
    static class Program
    {
        [STAThread]
        static void Main() 
        { 
            // This resolves to the folder holding the running assembly, which is not necessarily
            // the working directory.
            string sApplPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            PrinterParams.sPrnCfgFile = sApplPath + "/settings.json";
            
            RegistryConfig.AssemblyProduct = AppUtilities.GetAssembProduct();
            RegistryConfig.AssemblyVersion = AppUtilities.GetAssembVer();

            // If the app runs from ...\x\bin, the input, output and log folders become
            // ...\x/PU-IN, ...\x/PU-OUT and ...\x/PU-LOG. Windows accepts the mixed separators.
            AppState.grandParent = Path.GetDirectoryName(sApplPath);
            AppState.sInDir = AppState.grandParent + "/PU-IN";
            AppState.sOutDir = AppState.grandParent + "/PU-OUT";
            AppState.sLogDir = AppState.grandParent + "/PU-LOG";
            PrinterParams.sDirApp = sApplPath;

            AppUtilities.DelRenamedFiles(sApplPath);

            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(AppState.sInDir))
            {
                Directory.CreateDirectory(AppState.sInDir);
            }
            if (!Directory.Exists(AppState.sOutDir))
            {
                Directory.CreateDirectory(AppState.sOutDir);
            }
            if (!Directory.Exists(AppState.sLogDir))
            {
                Directory.CreateDirectory(AppState.sLogDir);
            }
            if (!Directory.Exists(PrinterParams.sDestFolder))
            {
                Directory.CreateDirectory(PrinterParams.sDestFolder);
            }
            if (!Directory.Exists(PrinterParams.sQrFolder))
            {
                Directory.CreateDirectory(PrinterParams.sQrFolder);
            }

            string[] imgL;
            // Every .bmp file in the QR folder is deleted at startup. File.Delete throws if one of
            // them is locked.
            imgL = Directory.GetFiles(PrinterParams.sQrFolder, "*.bmp");
            foreach (string fileIn in imgL)
            {
                File.Delete(fileIn);
            }

            // These fields are reset to known values before the registry is read, so anything the
            // key lacks keeps these values.
            RegistryConfig.bOffLine = false;
            RegistryConfig.PwdDefault = "demo";
            RegistryConfig.sStartOnLine = "";

            RegistryConfig.EncodedPwdConfig = "";
            RegistryConfig.EncodedPwdPoslovni = "";
            RegistryConfig.EncodedPwdRacun = "";

            RegistryConfig.PwdConfig = "";
            RegistryConfig.PwdPoslovni = "";
            RegistryConfig.PwdRacun = "";

            RegistryConfig.EncodedPrivateCertName = "";
            RegistryConfig.Encodedoib = "";
            RegistryConfig.PrivateCertName = "";
            RegistryConfig.oib = "";

            // TLSv12 is only the starting value; a present key replaces it with its sTlsSsl entry,
            // even if that entry is empty.
            RegistryConfig.sTlsSsl = "TLSv12";
            AppState.bStatusActiv = false;

            RegistryConfig.Targetlink = "";
            // This first read takes only the link and protocol. GetValue returns "" for an absent
            // value, but a value stored with a non-string type would make the cast throw
            // InvalidCastException.
            RegistryKey rkPromet = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\VER.01");
            if (rkPromet != null)
            {
                RegistryConfig.Targetlink = (string)rkPromet.GetValue("TargetLink", "");
                RegistryConfig.sTlsSsl = (string)rkPromet.GetValue("sTlsSsl", "");

                rkPromet.Close();
            }

            // If either value is still empty, the result of SaveTargetLink is used, with "link"
            // and "prot" choosing which value it returns.
            if (RegistryConfig.Targetlink.Length == 0)
            {
                RegistryConfig.Targetlink = AppUtilities.SaveTargetLink("link");
            }
            if (RegistryConfig.sTlsSsl.Length == 0)
            {
                RegistryConfig.sTlsSsl = AppUtilities.SaveTargetLink("prot");
            }

            RegistryKey rkPromet1 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\RIPOSHR\PUSOAP\VER.01");
            if (rkPromet1 != null)
            {
                // The fallback text matches the RegistryConfig initializer. A stored value in any
                // other layout makes ParseExact throw FormatException, and nothing here catches
                // it.
                RegistryConfig.sStartOnLine = (string)rkPromet1.GetValue("sStartOnLine", "01.01.2013T07:00:00");
                RegistryConfig.dStartOnLine = DateTime.ParseExact(RegistryConfig.sStartOnLine, "dd.MM.yyyyTHH:mm:ss", CultureInfo.InvariantCulture);

                RegistryConfig.EncodedPwdConfig = (string)rkPromet1.GetValue("PwdConfig", "");
                RegistryConfig.EncodedPwdPoslovni = (string)rkPromet1.GetValue("PwdPoslovni", "");
                RegistryConfig.EncodedPwdRacun = (string)rkPromet1.GetValue("PwdRacun", "");

                // Only non-empty stored values are decoded. A password that is absent, or that
                // decodes to empty, falls back to PwdDefault in the checks below.
                if (RegistryConfig.EncodedPwdConfig.Length > 0)
                {
                    RegistryConfig.PwdConfig = AppUtilities.HexToStr(AppUtilities.DecodeFom(RegistryConfig.EncodedPwdConfig));
                }
                if (RegistryConfig.EncodedPwdPoslovni.Length > 0)
                {
                    RegistryConfig.PwdPoslovni = AppUtilities.HexToStr(AppUtilities.DecodeFom(RegistryConfig.EncodedPwdPoslovni));
                }
                if (RegistryConfig.EncodedPwdRacun.Length > 0)
                {
                    RegistryConfig.PwdRacun = AppUtilities.HexToStr(AppUtilities.DecodeFom(RegistryConfig.EncodedPwdRacun));
                }

                if (RegistryConfig.PwdConfig.Length == 0)
                {
                    RegistryConfig.PwdConfig = RegistryConfig.PwdDefault;
                }
                if (RegistryConfig.PwdPoslovni.Length == 0)
                {
                    RegistryConfig.PwdPoslovni = RegistryConfig.PwdDefault;
                }
                if (RegistryConfig.PwdRacun.Length == 0)
                {
                    RegistryConfig.PwdRacun = RegistryConfig.PwdDefault;
                }

                RegistryConfig.EncodedPrivateCertName = (string)rkPromet1.GetValue("PrivateCerName", "");
                if (RegistryConfig.EncodedPrivateCertName.Length > 0)
                {
                    RegistryConfig.PrivateCertName = AppUtilities.HexToStr(AppUtilities.DecodeFom(RegistryConfig.EncodedPrivateCertName));
                }

                // Links containing "ServiceTest" read "Oib" through DecodeFom; all others read
                // "cOib" through DecodecFom. Because the test is > 0, a match at position 0 of the
                // link does not count.
                if (RegistryConfig.Targetlink.IndexOf("ServiceTest") > 0)
                {
                    RegistryConfig.Encodedoib = (string)rkPromet1.GetValue("Oib", "");
                    if (RegistryConfig.Encodedoib.Length > 0)
                    {
                        RegistryConfig.oib = AppUtilities.HexToStr(AppUtilities.DecodeFom(RegistryConfig.Encodedoib));
                    }
                }
                else
                {
                    RegistryConfig.Encodedoib = (string)rkPromet1.GetValue("cOib", "");
                    if (RegistryConfig.Encodedoib.Length > 0)
                    {
                        RegistryConfig.oib = AppUtilities.HexToStr(AppUtilities.DecodecFom(RegistryConfig.Encodedoib));
                    }
                }

                RegistryConfig.disableTimeOut = (string)rkPromet1.GetValue("disableTimeout", "0");
                RegistryConfig.enableNewTask = (string)rkPromet1.GetValue("enableNewTask", "0");
                RegistryConfig.enableMoreCert = (string)rkPromet1.GetValue("enableMoreCert", "0");
                RegistryConfig.sCisRespon = (string)rkPromet1.GetValue("CisVerifyResp", "1");
                // RoundDec rounds to two places, and the result is scaled to milliseconds and cast
                // to int. A result of 4.00 from the fallback "4,00" gives 4000.
                RegistryConfig.iTimeOut = (int)(AppUtilities.RoundDec((string)rkPromet1.GetValue("VrijemeTimeout", "4,00"), 2) * 1000);
                // Seconds are converted to milliseconds, so "60" gives 60000. Convert.ToInt32
                // throws FormatException on non-numeric text.
                RegistryConfig.iAutoUpit = Convert.ToInt32((string)rkPromet1.GetValue("AutomatskiUpit", "60")) * 1000;


                rkPromet1.Close();
            }
            else
            {
                // When the key is absent, the three passwords stay empty here instead of taking
                // PwdDefault.
                RegistryConfig.EncodedPrivateCertName = "";
                RegistryConfig.Encodedoib = "";
                RegistryConfig.sTlsSsl = "TLSv12";
                RegistryConfig.enableNewTask = "0";
                RegistryConfig.enableMoreCert = "0";
            }

            AppUtilities.GetExtReg();
            // GetProcessesByName includes the current process, so a count above 1 means another
            // copy with the same name is running on this machine. In that case this copy exits
            // with code 0.
            if (RegistryConfig.enableNewTask.Equals("0"))
            {
                var curProc = System.Diagnostics.Process.GetCurrentProcess();
                if (System.Diagnostics.Process.GetProcessesByName(curProc.ProcessName, curProc.MachineName).Length > 1)
                {
                    Environment.Exit(0);
                }
            }

            // This test is broader than the "ServiceTest" check above: any link with "Test" after
            // its first character selects the test certificate file.
            if (RegistryConfig.Targetlink.IndexOf("Test") > 0)
            {
                RegistryConfig.sAplCerPath = sApplPath + "/fiskalcistest.cer";
            }
            else
            {
                RegistryConfig.sAplCerPath = sApplPath + "/fiskalcis.cer";
            }
            // When the chosen certificate file is absent, DohvatiCertZipFile is called with the
            // application folder and the expected file path.
            if (!File.Exists(RegistryConfig.sAplCerPath))
            {
                AppUtilities.DohvatiCertZipFile(sApplPath, RegistryConfig.sAplCerPath);
            }


            InitServices aInit = new InitServices();
            aInit.InitAllPrn();

            // Visual styles and text rendering must be set before any window or control is
            // created; SetCompatibleTextRenderingDefault throws InvalidOperationException after
            // that point.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Application.Run without a form runs until Application.Exit is called. When it
            // returns, the using block disposes the tray icon.
            using (ProcessIcon pi = new ProcessIcon())
            {
                pi.Display();
                Application.Run();
            }
        }
    }
}
