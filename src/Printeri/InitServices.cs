/*
 * Loads printer configuration at startup. Display flags come from string values under a
 * current-user registry key, and the seven printer slots come from a JSON settings file that is
 * created with defaults when missing. InitAllPrn runs the steps in order: registry flags, then the
 * default file if it is absent, then parsing. This fills PrinterParams.Printers before any
 * printing code reads it. The JSON side uses JavaScriptSerializer over BaseSettingsModel in both
 * directions, and SaveSettings writes the current slots back to the same file. The only instance
 * state is the registry handle, which is opened and closed around each read.
 */
using Microsoft.Win32;
using Printeri.Models;
using System;
using System.IO;
using System.Web.Script.Serialization;

namespace Printeri
{
    public class InitServices
    {
        /// <summary>
        /// Handle shared by OpenRegistry, LoadAndrRegBool and CloseRegistry; it is null until the
        /// first OpenRegistry call.
        /// </summary>
        RegistryKey registry;
        string AndrRegBoolPath = @"SOFTWARE\SELDARA\Xchange\Params";

        public InitServices()
        {
            registry = null;
        }

        /// <summary>
        /// Startup entry point. The existence check before LoadManualParams means a first run
        /// writes seven default slots and then reads them back, so the array is filled the same way
        /// in both cases.
        /// </summary>
        public void InitAllPrn()
        {
            LoadAndrRegBool();
            if (!File.Exists(PrinterParams.sPrnCfgFile))
            {
                CreateManualParams();
            }
            // LoadManualParams returns false only when the file is still absent after the default
            // write; the user then sees the path in a message box, and Printers keeps its previous
            // value.
            if (!LoadManualParams())
            {
                System.Windows.Forms.MessageBox.Show("Error LoadManualParams " + PrinterParams.sPrnCfgFile);
            }
        }

        /// <summary>
        /// Parses the settings file and rebuilds PrinterParams.Printers as a new seven-element
        /// array, copying each slot field by field through the PrinterModel constructor. The file's
        /// Printers array must hold at least seven entries, because indices 0 to 6 are read
        /// directly. Once the file exists the result is always true.
        /// </summary>
        public bool LoadManualParams()
        {
            if (!File.Exists(PrinterParams.sPrnCfgFile)) return false;
            StreamReader myFileR2 = new StreamReader(PrinterParams.sPrnCfgFile);
            string szjson = myFileR2.ReadToEnd();
            myFileR2.Close();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            BaseSettingsModel tempParam = serializer.Deserialize<BaseSettingsModel>(szjson);

            PrinterParams.Printers = new PrinterModel[7];
            for (int i = 0; i <= 6; i++)
            {
                // A null slot in the file stays null here; PrintRacun and PrintTestAll skip null
                // slots.
                if (tempParam.Printers[i] == null)
                {
                    PrinterParams.Printers[i] = null;
                }
                else
                {
                    PrinterParams.Printers[i] = new PrinterModel(tempParam.Printers[i].iPosition,
                        tempParam.Printers[i].szNaziv, tempParam.Printers[i].szDriver,
                        tempParam.Printers[i].szKodnaStrana, tempParam.Printers[i].szPort,
                        tempParam.Printers[i].bUpperHeader,
                        tempParam.Printers[i].bRaw, tempParam.Printers[i].iLeftMargin,
                        tempParam.Printers[i].iSjekac, tempParam.Printers[i].iWait,
                        tempParam.Printers[i].iSkip, tempParam.Printers[i].iCopy1,
                        tempParam.Printers[i].iCopy2, tempParam.Printers[i].bDisableCut1, tempParam.Printers[i].bDisableCut2);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes a settings file holding seven identical default slots, where slot index i-1 gets
        /// position i, plus fixed Ip, Port and Timeout values. The result only reports whether the
        /// file exists after the write; InitAllPrn and LoadManualPrinterParams ignore it.
        /// </summary>
        private bool CreateManualParams()
        {
            PrinterModel[] tempPrinters = new PrinterModel[7];
            for (int i = 1; i <= 7; i++)
            {
                tempPrinters[i - 1] = new PrinterModel(i, "", "EPSON TM-88", "852", "FILE",
                    true, true, 1, 4, 0, 1, 0, 0, 
                    false, false);
            }

            BaseSettingsModel rootData = new BaseSettingsModel()
            {
                Ip = 0,
                Port = 7026,
                Timeout = 1,
                Printers = tempPrinters
            };

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string szjson = serializer.Serialize(rootData);
            File.WriteAllText(PrinterParams.sPrnCfgFile, szjson);
            if (File.Exists(PrinterParams.sPrnCfgFile))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does the same parsing and copying as LoadManualParams, but creates the default file
        /// itself when it is missing instead of returning false, and always returns true.
        /// </summary>
        public bool LoadManualPrinterParams()
        {
            if (!File.Exists(PrinterParams.sPrnCfgFile))
            {
                CreateManualParams();
            }
            StreamReader myFileR2 = new StreamReader(PrinterParams.sPrnCfgFile);
            string szjson = myFileR2.ReadToEnd();
            myFileR2.Close();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            BaseSettingsModel tempParam = serializer.Deserialize<BaseSettingsModel>(szjson);

            PrinterParams.Printers = new PrinterModel[7];
            for (int i = 0; i <= 6; i++)
            {
                if (tempParam.Printers[i] == null)
                {
                    PrinterParams.Printers[i] = null;
                }
                else
                {
                    PrinterParams.Printers[i] = new PrinterModel(tempParam.Printers[i].iPosition,
                        tempParam.Printers[i].szNaziv, tempParam.Printers[i].szDriver,
                        tempParam.Printers[i].szKodnaStrana, tempParam.Printers[i].szPort,
                        tempParam.Printers[i].bUpperHeader,
                        tempParam.Printers[i].bRaw, tempParam.Printers[i].iLeftMargin,
                        tempParam.Printers[i].iSjekac, tempParam.Printers[i].iWait,
                        tempParam.Printers[i].iSkip, tempParam.Printers[i].iCopy1,
                        tempParam.Printers[i].iCopy2, tempParam.Printers[i].bDisableCut1, tempParam.Printers[i].bDisableCut2);
                }
            }
            return true;
        }

        /// <summary>
        /// Each flag is true for any stored string other than "0". A missing value takes the
        /// default given, so bDoubleHight is on unless set to "0", and the other four flags are off
        /// unless set.
        /// </summary>
        private void LoadAndrRegBool()
        {
            OpenRegistry(AndrRegBoolPath);
            PrintOptions.bKuhProred = (string)registry.GetValue("bProred", "0") == "0" ? false : true;
            PrintOptions.bDoubleHight = (string)registry.GetValue("bDoubleHight", "1") == "0" ? false : true;
            PrintOptions.bDrawerPIN2 = (string)registry.GetValue("bDrawerPIN2", "0") == "0" ? false : true;
            PrintOptions.bAddEmptyRow = (string)registry.GetValue("bAddEmptyRow", "0") == "0" ? false : true;
            PrintOptions.bIznosDblH = (string)registry.GetValue("bIznosDblH", "0") == "0" ? false : true;
            CloseRegistry();
        }

        private void OpenRegistry(string regPath)
        {
            // Closing an earlier handle first means the field holds at most one open key.
            if (registry != null)
                registry.Close();

            // CreateSubKey opens the key under HKEY_CURRENT_USER or creates it if absent, so
            // reading the defaults also works where the key has never been written.
            registry = Registry.CurrentUser.CreateSubKey(regPath);
        }

        private void CloseRegistry()
        {
            if (registry != null)
                registry.Close();
        }

        /// <summary>
        /// Static, so it runs without an instance. Only ManualSettings and Printers are set here,
        /// so the other BaseSettingsModel members are written with whatever that type initialises
        /// them to, and they replace the values in the existing file.
        /// </summary>
        public static void SaveSettings()
        {
            BaseSettingsModel rootData = new BaseSettingsModel();
            rootData.ManualSettings = true;
            rootData.Printers = PrinterParams.Printers;

            JavaScriptSerializer serializer = new JavaScriptSerializer();
            String szjson = serializer.Serialize(rootData);
            File.WriteAllText(PrinterParams.sPrnCfgFile, szjson);
        }

    }
}
