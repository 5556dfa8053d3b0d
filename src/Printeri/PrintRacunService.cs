/*
 * Turns a list of receipt rows into output on the first printer slot. Each row's Cmd picks a
 * formatting call on the slot's PrinterModel, and the resulting text goes through an LPrinter
 * opened on that printer's name. The rows are framed by fixed byte prefixes and suffixes, then
 * followed by a final paper feed and the model's finishing step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;
using Printeri.Printer;
using System.Windows.Forms;
using Printeri.Models;

namespace Printeri
{
    class PrintRacunService
    {
        LPrinter lp;
        PrinterModel pr;

        public PrintRacunService()
        {
            lp = new LPrinter();
        }

        /// <summary>
        /// Returns silently when slot 0 is empty, the row list is null or empty, or the printer
        /// cannot be opened. Every row's Opis must be non-null, because it is trimmed for each row
        /// whatever its Cmd.
        /// </summary>
        public void PrintRacun(string sifra_blagajne, string sFiskalRac,
            string operater, List<RacunModel> lRows)
        {
            if (PrinterParams.Printers[0] == null) { return; }
            if (lRows == null || lRows.Count() == 0) { return; }

            pr = PrinterParams.Printers[0];
            lp.PrinterName = pr.GetNaziv();
            lp.CP = pr.szKodnaStrana;
            int iSkip = 0;

            if (lp.Open(pr.GetNaziv()))
            {
                byte[] preStr = new byte[] { 0x1B, 0x40, 0x1B, 0x61, 0x30, 0x1B, 0x33, 0x1E };
                lp.PrintByte(preStr);
                foreach (RacunModel oRow in lRows)
                {
                    if (oRow.Cmd == "DBLH")
                    {
                        lp.PrintLine(pr.PrintTextDH(oRow.Opis));
                    }
                    else
                    if (oRow.Cmd == "DBL")
                    {
                        lp.PrintLine(pr.PrintTitle(oRow.Opis));
                    }
                    else
                    if (oRow.Cmd == "QR")
                    {
                        // With bAddEmptyRow set, a short text row goes out just before the QR so
                        // the code does not sit directly under the previous line.
                        if (PrintOptions.bAddEmptyRow)
                        {
                            lp.PrintLine(pr.PrintText(" ."));
                        }
                        pr.PrintQr(lp, oRow.Opis);
                    }
                    else
                    {
                        lp.PrintLine(pr.PrintText(oRow.Opis));
                    }
                    // A UPLATNICA or ISPLATNICA row anywhere in the list adds three lines to the
                    // final feed; for example, with GetSkip() returning 2, the feed is 5 lines.
                    if (oRow.Opis.Trim() == "UPLATNICA" || oRow.Opis.Trim() == "ISPLATNICA")
                    {
                        iSkip = 3;
                    }
                }
                byte[] postStr = new byte[] { 0x1B, 0x40, 0x1B, 0x33, 0x1E };
                lp.PrintByte(postStr);
                lp.Print(pr.FeedPaper(pr.GetSkip() + iSkip));
                pr.PrintFinish(lp.Print);
                lp.Close();
            }
        }
    }
}
