/*
 * Prints test pages, and fiscal receipts read from an exchange text file. PrintXchFile reads that
 * file line by line into RacunModel rows, tags heading, invoice-number and amount lines with
 * display commands, and collects the date, ZKI, JIR and amount needed for a QR row. GenerateRacun
 * then sends the rows to the receipt printer in slot 0 or, if that slot has no name, to a PDF
 * through slot 4. The test paths build a fixed row list from one printer's settings with
 * PopulateData and send it through PrintRacunService, or to a PDF for position 4. A flag in
 * LanneLix.AppState is set while PrintXchFile runs, and calls that find it set return at once.
 */
using Printeri.Printer;
using Printeri.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Printeri.Services
{
    class PrintServices
    {
        private string szBlag;

        public PrintServices(string szBlag)
        {
            this.szBlag = szBlag;
        }

        /// <summary>
        /// Builds a test row list for every non-null slot. Each list is printed by
        /// PrintRacunService, which always uses Printers[0], so every test page comes out on the
        /// first slot's printer, each one describing a different slot.
        /// </summary>
        public static void PrintTestAll(string device)
        {
            LPrinter lp = new LPrinter();

            foreach (PrinterModel pr in PrinterParams.Printers)
            {
                if (pr != null)
                {
                    List<RacunModel> lRows = PopulateData(pr);
                    PrintRacunService rs = new PrintRacunService();
                    rs.PrintRacun("Šifra blagajne", "Fiskalni račun", "TEST", lRows);
                }
            }
        }

        public static bool PrintTest(PrinterModel pr)
        {
            if (pr == null) { return false; }
            List<RacunModel> lRows = PopulateData(pr);

            // Position 4 marks the PDF output. Its iLeftMargin is read in tenths, so 15 becomes an
            // indent of 1.5, and the test goes to test.pdf. The method returns true even when
            // CreatePdf reports an error, after showing that error.
            if (pr.iPosition == 4) // PDF printer
            {
                string error = string.Empty;
                PdfCr pdfCr = new PdfCr();
                double dMHeaderIndent = (double)((decimal)(pr.iLeftMargin) / 10);

                pdfCr.CreatePdf(dMHeaderIndent, "test.pdf", pr.szNaziv, lRows, out error);
                if (error.Length > 0) { MessageBox.Show(error); }
                return true;
            }

            PrintRacunService rs = new PrintRacunService();
            rs.PrintRacun("Šifra blagajne", "Fiskalni račun", "TEST", lRows);
            return true;
        }

        /// <summary>
        /// Returns immediately when the flag is already set or there is no exchange file. Otherwise
        /// it waits one second, reads and classifies every line, adds a QR row when the fiscal
        /// values are complete, prints, deletes the file and clears the flag.
        /// </summary>
        public static void PrintXchFile()
        {
            if (LanneLix.AppState.bActiv) { return; }
            if (!File.Exists(PrinterParams.sXchFile)) { return; }
            LanneLix.AppState.bActiv = true;

            System.Threading.Thread.Sleep(1000);

            List<RacunModel> lRows = new List<RacunModel>();
            RacunModel oRacRow = null;
            string szZKI = string.Empty;
            string szRac = string.Empty;
            string szDatR = string.Empty;
            string szIznos = string.Empty;
            string szJir = string.Empty;
            decimal dIznos = 0;
            
            /////////////// PU READ TO EOF lRows ///////////////////////////////////
            try
            {
                using (FileStream fs = File.OpenRead(PrinterParams.sXchFile))
                using (StreamReader sr = new StreamReader(fs, Encoding.Default, true))
                {
                    string sRedak = string.Empty;
                    string sRedakT = "";

                    while ((sRedak = sr.ReadLine()) != null)
                    {
                        sRedakT = sRedak.Trim();

                        // Document-type headings print as titles (DBL). This branch and every
                        // branch below keep the raw, untrimmed line as Opis.
                        if (sRedakT == "ISPLATNICA" || 
                            sRedakT == "UPLATNICA" || 
                            sRedakT == "POTVRDA O PRODAJI" || 
                            sRedakT == "POTVRDA O OTKUPU")
                        {
                            oRacRow = new RacunModel();
                            oRacRow.Cmd = "DBL";
                            oRacRow.Opis = sRedak;
                            lRows.Add(oRacRow);
                        }
                        else
                        if (sRedakT.StartsWith("No."))
                        {
                            // The invoice number is everything after "No." in the trimmed line;
                            // GenerateRacun later uses it as the PDF file name.
                            szRac = sRedakT.Substring(3);
                            oRacRow = new RacunModel();
                            oRacRow.Cmd = "DBL";
                            oRacRow.Opis = sRedak;
                            lRows.Add(oRacRow);
                        }
                        else
                        if ((sRedakT.StartsWith("ZA UPLATU") ||
                            sRedakT.StartsWith("ZA ISPLATU")) && PrintOptions.bIznosDblH)
                        {
                            // With bIznosDblH off, these lines skip this branch and fall through
                            // to the later tests, usually ending as plain rows.
                            oRacRow = new RacunModel();
                            oRacRow.Cmd = "DBLH";
                            oRacRow.Opis = sRedak;
                            lRows.Add(oRacRow);
                        }
                        else
                        if (sRedakT.StartsWith("ZKI:"))
                        {
                            // A ZKI line is kept only when the raw line is longer than 35
                            // characters; then the 32 characters from index 4 become szZKI.
                            // Shorter ZKI lines are left out of the output entirely.
                            if (sRedak.Length > 35)
                            {
                                szZKI = sRedak.Substring(4, 32).Trim();
                                oRacRow = new RacunModel();
                                oRacRow.Cmd = "";
                                oRacRow.Opis = sRedak;
                                lRows.Add(oRacRow);
                            }
                        }
                        else
                        if (sRedakT.StartsWith("JIR:"))
                        {
                            // Everything after "JIR:" is taken. An empty JIR, or one that is not
                            // 36 characters, later makes PrintQr use the ZKI link.
                            szJir = sRedak.Substring(4).Trim();
                            oRacRow = new RacunModel();
                            oRacRow.Cmd = "";
                            oRacRow.Opis = sRedak;
                            lRows.Add(oRacRow);
                        }
                        else
                        if (sRedakT.Contains("Datum:") && sRedakT.Contains("Vrijeme:"))
                        {
                            int ix = sRedakT.IndexOf("Datum:");
                            // The date is read from fixed index 6 of the trimmed line, so the line
                            // has to begin with "Datum:". The time is whatever follows "Vrijeme:".
                            string sDat = sRedakT.Substring(6, 11).Trim();

                            int ii = sRedakT.IndexOf("Vrijeme:");
                            string sVre = sRedakT.Substring(ii + 8).Trim();

                            // Reorders DD.MM.YYYY and HH:MM into YYYYMMDD_HHMM, which is 13
                            // characters, the length the QR condition below requires.
                            szDatR = sDat.Substring(6);
                            szDatR += sDat.Substring(3, 2);
                            szDatR += sDat.Substring(0, 2);
                            szDatR += "_";
                            szDatR += sVre.Substring(0, 2);
                            szDatR += sVre.Substring(3, 2);
                            oRacRow = new RacunModel();
                            oRacRow.Cmd = "";
                            oRacRow.Opis = sRedak;
                            lRows.Add(oRacRow);
                        }
                        else
                        if (sRedakT.StartsWith("PROTUVRIJEDNOST"))
                        {
                            // The value starts at index 24. It is cut two characters after the
                            // first dot, parsed with the invariant culture and scaled to whole
                            // cents; for example, "12.50 ..." gives "12.50", then 1250, then
                            // "1250".
                            string sVal = sRedakT.Substring(24);
                            int ix = sVal.IndexOf(".");
                            szIznos = sVal.Substring(0, ix + 3);
                            dIznos = decimal.Parse(szIznos, System.Globalization.CultureInfo.InvariantCulture);
                            dIznos = dIznos * 100;
                            szIznos = string.Format("{0:0}", dIznos);
                            oRacRow = new RacunModel();
                            oRacRow.Cmd = "";
                            oRacRow.Opis = sRedak;
                            lRows.Add(oRacRow);
                        }
                        else
                        {
                            oRacRow = new RacunModel();
                            oRacRow.Cmd = "";
                            oRacRow.Opis = sRedak;
                            lRows.Add(oRacRow);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading passes its message to the application restart
                // helper.
                LanneLix.AppUtilities.RestartAppItself("Exception-" + ex.Message);
            }
            //////////////////////// END  /////////////////////////////////
            if (szDatR.Length == 13 && szZKI.Length == 32 && szIznos.Length > 0)
            {
                string szQrRow = string.Format("{0};{1};{2};{3}", szDatR, szZKI, szJir, szIznos);
                oRacRow = new RacunModel();
                oRacRow.Cmd = "QR";
                oRacRow.Opis = szQrRow;
                lRows.Add(oRacRow);
            }

            System.Threading.Thread.Sleep(25);
            GenerateRacun("Šifra blagajne", szRac, "Operater", lRows);
            String szOut = string.Empty;
            if (File.Exists(PrinterParams.sXchFile))
            {
                System.Threading.Thread.Sleep(100);
                // The exchange file is removed after printing, so a later call finds no file and
                // returns without printing it again; bActiv is cleared after this.
                LanneLix.AppUtilities.TryToDelete(PrinterParams.sXchFile, out szOut);
            }
            LanneLix.AppState.bActiv = false;

        }

        /// <summary>
        /// Slot 0 is used whenever its name is non-blank, and slot 4 only otherwise. Slot 0 must be
        /// non-null, and so must slot 4 whenever slot 0's name is blank. The PDF is named after the
        /// invoice number; for example, "123" becomes 123.PDF.
        /// </summary>
        private static void GenerateRacun(string sifra_blagajne, string sRacun, string operater, List<RacunModel> lRows)
        {
            PrinterModel prPOS = PrinterParams.Printers[0];
            PrinterModel prPDF = PrinterParams.Printers[4];

            if (prPOS.szNaziv.Trim().Length > 0)
            {
                PrintRacunService rs = new PrintRacunService();
                rs.PrintRacun(sifra_blagajne, sRacun, prPOS.szNaziv, lRows);
                return;
            }

            if (prPDF.szNaziv.Trim().Length > 0)
            {
                string error = string.Empty;
                PdfCr pdfCr = new PdfCr();
                double dMHeaderIndent = (double)((decimal)(prPDF.iLeftMargin) / 10);

                pdfCr.CreatePdf(dMHeaderIndent, sRacun + ".PDF", prPDF.szNaziv, lRows, out error);
                if (error.Length > 0) { MessageBox.Show(error); }
            }
        }

        /// <summary>
        /// Builds the test rows: a summary of the slot with the printer name in double height and
        /// backslashes turned into slashes, a line of Croatian letters with diacritics, and a
        /// sample QR row.
        /// </summary>
        private static List<RacunModel> PopulateData(PrinterModel pr)
        {
            List<RacunModel> lRows = new List<RacunModel>();
            RacunModel oRow = null;

            oRow = new RacunModel();
            oRow.Cmd = "";
            oRow.Opis = "========================================";
            lRows.Add(oRow);

            oRow = new RacunModel();
            oRow.Cmd = "DBLH";
            oRow.Opis = "Printer  : " + pr.szNaziv.Replace("\\", "/");
            lRows.Add(oRow);

            oRow = new RacunModel();
            oRow.Cmd = "";
            oRow.Opis = "MODEL    : " + pr.szDriver;
            lRows.Add(oRow);

            oRow = new RacunModel();
            oRow.Cmd = "";
            oRow.Opis = "CODE PAGE: " + pr.szKodnaStrana;
            lRows.Add(oRow);

            oRow = new RacunModel();
            oRow.Cmd = "";
            oRow.Opis = "PORT     : " + pr.szPort;
            lRows.Add(oRow);

            oRow = new RacunModel();
            oRow.Cmd = "";
            oRow.Opis = "========================================";
            lRows.Add(oRow);

            oRow = new RacunModel();
            oRow.Cmd = "";
            oRow.Opis = "čćžšđČĆŽŠĐčćžšđČĆŽŠĐčćžšđČĆŽŠĐčćžšđČĆŽŠĐ";
            lRows.Add(oRow);

            oRow = new RacunModel();
            oRow.Cmd = "QR";
            // The sample JIR has 36 characters, so PrintQr builds the JIR link, and the amount
            // "-1000000,00" goes into that link as "-100000000".
            oRow.Opis = string.Format("{0};{1};{2};{3}", "20190905_1230", "12345678123412341234123456789012", "12345678-1234-1234-1234-123456789012", "-1000000,00");
            lRows.Add(oRow);

            return lRows;
        }
    }
}
