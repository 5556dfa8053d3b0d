/*
 * Holds one printer's settings and builds the text and escape sequences sent to it. Each text
 * helper prefixes the left margin as spaces. Control codes come from a CEscape held behind
 * SequenceInterface, and the shared choices (double height, cutting, drawer pin) come from the
 * static PrintOptions. PrintFinish hands the cut and drawer sequences to a print action supplied
 * by the caller, while PrintQr writes directly to an LPrinter.
 */
using System;
using Printeri.Printer;

namespace Printeri.Models
{
    public class PrinterModel
    {
        /// <summary>
        /// Neither constructor sets this field, so every model gets its own CEscape.
        /// </summary>
        private SequenceInterface seq = new CEscape();

        public int iPosition { get; set; }
        public string szNaziv { get; set; }
        public string szDriver { get; set; }
        public string szKodnaStrana { get; set; }
        public string szPort { get; set; }
        public bool bUpperHeader { get; set; }
        public bool bRaw { get; set; }
        public int iLeftMargin { get; set; }
        public int iSjekac { get; set; }
        public int iWait { get; set; }
        public int iSkip { get; set; }
        public int iCopy1 { get; set; }
        public int iCopy2 { get; set; }
        public bool bDisableCut1 { get; set; }
        public bool bDisableCut2 { get; set; }

        public PrinterModel()
        {
        }

        public PrinterModel(int iPosition, string szNaziv, string szDriver, string szKodnaStrana, string szPort,
            bool bUpperHeader, bool bRaw, int iLeftMargin, int iSjekac, int iWait, int iSkip, int iCopy1, int iCopy2,
            bool bDisableCut1, bool bDisableCut2, bool bTest = false)
        {
            this.iPosition = iPosition;
            this.szNaziv = szNaziv;
            this.szDriver = szDriver;
            this.szKodnaStrana = szKodnaStrana;
            this.szPort = szPort;
            this.bUpperHeader = bUpperHeader;
            this.bRaw = bRaw;
            this.iLeftMargin = iLeftMargin;
            this.iSjekac = iSjekac;
            this.iWait = iWait;
            this.iSkip = iSkip;
            this.iCopy1 = iCopy1;
            this.iCopy2 = iCopy2;
            this.bDisableCut1 = bDisableCut1;
            this.bDisableCut2 = bDisableCut2;
        }

        public string GetNaziv()
        {
            return szNaziv;
        }

        public int GetSkip()
        {
            return iSkip;
        }

        private string Margin()
        {
            // A negative margin is clamped to none: iLeftMargin -3 gives "", and 4 gives four
            // spaces.
            return new string(' ', Math.Max(iLeftMargin, 0));
        }

        public string PrintText(string s)
        {
            return Margin() + s;
        }

        public string PrintTitle(string s)
        {
            // Double height is added only when PrintOptions.bDoubleHight is set. SetNormalFont is
            // always appended, so the next line starts in the normal font either way.
            return Margin() + (PrintOptions.bDoubleHight ? seq.SetDoubleHeightFontA() : "") + seq.BoldON() + s + seq.BoldOFF() + seq.SetNormalFont();
        }

        public string PrintTextDH(string s)
        {
            // Unlike PrintTitle, this method uses double height whatever PrintOptions says.
            return Margin() + seq.SetDoubleHeightFontA() + s + seq.SetNormalFont();
        }

        public bool PrintQr(LPrinter lp, string sData)
        {
            return seq.PrintQr(lp, sData);
        }

        public string FeedPaper(int iLines)
        {
            return seq.FeedPaper(iLines);
        }

        public void PrintFinish(Action<string> print)
        {
            // The paper is cut only when this printer's bDisableCut1 is false and
            // PrintOptions.CutPaper is true.
            if (!bDisableCut1 && PrintOptions.CutPaper)
            {
                print(seq.CutPaper());
            }
            // The drawer sequence is always sent after any cut, using the 2-pin variant when
            // bDrawerPIN2 is set and the 5-pin variant otherwise.
            print(PrintOptions.bDrawerPIN2 ? seq.OpenCashDrawer2Pin() : seq.OpenCashDrawer5Pin());
        }
    }
}
