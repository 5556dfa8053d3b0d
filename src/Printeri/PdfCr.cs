/*
 * Renders a list of receipt rows into a one-page A4 PDF, then either opens it or sends it to a
 * named printer. CreatePdf sets the column position, creates the document, registers the Consolas
 * font, lets FaktureHeadTable lay out the logo and the rows from the top down, and then writes the
 * file. PrintQrA4 is called from that row loop for QR rows. The layout state (margins, centre and
 * current height dHy) lives in instance fields that the drawing methods share.
 */
using Printeri.Models;
using PdfFileWriter;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace Printeri
{
    class PdfCr
    {
        /// <summary>
        /// Positions are in inches from the bottom-left of the page, so text moves down the page by
        /// lowering dHy.
        /// </summary>
        private double Left = 0.35;     // Left margin
        private double Right = 8.05;    // Right margin
        private double Top = 10.65;     // top of normal text 
        private double dHy = 10.65;       // Current height 
        private string sLogoFile = string.Empty;

        private PdfDocument Document;
        private PdfPage Page;
        private PdfContents Contents;
        private PdfFont ConsolasNormal;
        private bool Debug = false;
        bool bLogoExist = false;
        double dCentar;
        string cS = string.Empty;
        bool bFileOnly = false; // samo pdf file za provjeru testni ispisa

        public void CreatePdf(double dLeft, string sRacun, string sPrinterName, List<RacunModel> lRows, out string sRet)
        {
            sRet = string.Empty;
            // The text column is 4 inches wide starting at Left, and all text is centred on
            // dCentar; for example, dLeft 0 gives Left 0.35, Right 4.35 and centre 2.35. Left is
            // added to rather than set, so each further call on the same instance moves the column
            // right again.
            Left += dLeft;
            Right = Left + 4.0;
            dCentar = (Left + Right) / 2.0;
            // The logo is optional and is drawn only if this file exists in the output folder.
            sLogoFile = string.Format(@"{0}/logo/{1}", PrinterParams.sDestFolder, "logo_net.jpg");
            if (File.Exists(sLogoFile))
            {
                bLogoExist = true;
            }

            // sRacun is used as the file name inside PrinterParams.sDestFolder.
            string sPdfFile = string.Format(@"{0}/{1}", PrinterParams.sDestFolder, sRacun);

            Document = new PdfDocument(PaperType.A4, false, UnitOfMeasure.Inch, sPdfFile);
            // Fonts must be defined before FaktureHeadTable, which measures and draws with
            // ConsolasNormal. CreateFile must come after all content has been added.
            DefineFontResources();
            Document.Debug = Debug;

            FaktureHeadTable(lRows);
          
            Document.CreateFile();

            if (!bFileOnly)
            {
                // Without direct printing the file is handed to explorer, which opens it in its
                // default viewer. Otherwise the shell PrintTo verb sends it to sPrinterName, which
                // is quoted so that names with spaces stay whole, and any failure to start is
                // shown in a message box.
                if (!PrintOptions.bDirektA4) // windows default
                {
                    Process p = new Process();
                    p.StartInfo.FileName = "explorer";
                    p.StartInfo.Arguments = sPdfFile;
                    p.Start();
                }
                else
                { 
                    try
                    {
                        Process.Start(new ProcessStartInfo(sPdfFile)
                        {
                            UseShellExecute = true,
                            Arguments = "\"" + sPrinterName + "\"",
                            CreateNoWindow = true,
                            WindowStyle = ProcessWindowStyle.Hidden,
                            Verb = "PrintTo"
                        });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
        }

        void DefineFontResources()
        {
            ConsolasNormal = PdfFont.CreatePdfFont(Document, "Consolas", FontStyle.Regular, true);
        }

        public void FaktureHeadTable(List<RacunModel> lRows)
        {
            Page = new PdfPage(Document);
            Contents = new PdfContents(Page);

            if(bLogoExist) {
                double resMem = 300;
                PdfImageControl ic = new PdfImageControl();
                ic.Resolution = resMem;
                ic.ImageQuality = 50;	// constructor has default of 50

                PdfImage LogoImage = new PdfImage(Document, sLogoFile, ic);

                // Set physical size of image so that it fits the black rectangle
                double physwidth = LogoImage.WidthPix / resMem;
                double physheight = LogoImage.HeightPix / resMem;

                Contents.SaveGraphicsState();

                // Anchors the image's top-right corner at the fixed page point 8.05, 10.65,
                // regardless of the shifted Left and Right column.
                Contents.Translate(8.05 - physwidth, 10.65 - physheight);
                PdfRectangle pos = LogoImage.ImageSizePosition(physwidth, physheight, ContentAlignment.TopRight);
                Contents.DrawImage(LogoImage, pos.Left, pos.Bottom, pos.Width, pos.Height);	// Also fits image inside rectangle

                Contents.RestoreGraphicsState();
            }

            Contents.SaveGraphicsState();

            // CappedHeight of typical digits is about 65% of Font size
            dHy = Top;
            // Each row first lowers dHy by its line height and then draws at the new baseline.
            // DBLH and DBL rows step by the size-14 cap height plus 0.05 and use 12-point text;
            // other rows step by the size-10 cap height plus 0.05 and use 9-point text. Cmd is
            // compared case-sensitively.
            foreach (var row in lRows)
            {
                if (row.Cmd == "DBLH")
                {
                    dHy -= ConsolasNormal.CapHeight(14) + 0.05;
                    Contents.DrawText(ConsolasNormal, 12, dCentar, dHy, TextJustify.Center, DrawStyle.Fill, Color.Black, row.Opis);
                }
                else if (row.Cmd == "DBL")
                {
                    dHy -= ConsolasNormal.CapHeight(14) + 0.05;
                    Contents.DrawText(ConsolasNormal, 12, dCentar, dHy, TextJustify.Center, DrawStyle.Fill, Color.Black, row.Opis);
                }
                else if (row.Cmd == "QR")
                {
                    // A QR row reserves one unit of height before PrintQrA4 draws at the lowered
                    // dHy.
                    dHy--;
                    PrintQrA4(row.Opis);
                }
                else
                {
                    dHy -= ConsolasNormal.CapHeight(10) + 0.05;
                    Contents.DrawText(ConsolasNormal, 9, dCentar, dHy, TextJustify.Center, DrawStyle.Fill, Color.Black, row.Opis);
                }
            }
            Contents.RestoreGraphicsState();
        }

        private void PrintQrA4(string data)
        {
            // Expects at least four ;-separated fields: date, sZki, sJir and amount. With fewer
            // fields nothing is drawn, but dHy stays lowered.
            string[] sPar = data.Split(new char[] { ';' });
            if (sPar.Length < 4)
            {
                return;
            }
            string sDatv = sPar[0];
            string sZki = sPar[1];
            string sJir = sPar[2];
            // Commas are stripped from the amount, so 1,234.50 becomes 1234.50.
            string sIznos = sPar[3].Replace(",", string.Empty);
            string qrLink = "";
            // A 36-character sJir is preferred for the link; otherwise sZki is used.
            if (sJir.Length == 36)
            {
                qrLink = string.Format("https://porezna.gov.hr/rn?jir={0}&datv={1}&izn={2}", sJir, sDatv, sIznos);
            }
            else
            {
                qrLink = string.Format("https://porezna.gov.hr/rn?zki={0}&datv={1}&izn={2}", sZki, sDatv, sIznos);
            }

            Contents.SaveGraphicsState();
            // The code is drawn only when sZki has 32 characters, whichever value the link
            // carries.
            if (sZki.Length == 32)
            {
                PdfQRCode QRCode = new PdfQRCode(Document, qrLink, ErrorCorrection.M, 4);
                if(PrintOptions.bRightSideQR)
                {
                    // On the right the code sits at Right - 0.3 and is raised by 1 to undo the
                    // caller's drop. Otherwise a width of 1 starting at dCentar - 0.5 centres it
                    // under the text.
                    Contents.DrawQRCode(QRCode, Right - 0.3, dHy + 1, 1);
                }
                else
                {
                    Contents.DrawQRCode(QRCode, dCentar - 0.5, dHy - 0.01, 1);
                }
            }
            Contents.RestoreGraphicsState();
        }
    }
}
