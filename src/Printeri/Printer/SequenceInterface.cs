/*
 * Printer control strings that PrinterModel appends to its text; only PrintQr writes to an
 * LPrinter itself and reports success.
 */
namespace Printeri.Printer
{
    // ESC/POS naredbe koje PrinterModel koristi (CEscape)
    public interface SequenceInterface
    {
        string SetDoubleHeightFontA();
        string SetNormalFont();
        string BoldON();
        string BoldOFF();
        string FeedPaper(int pNumLines);
        string CutPaper();
        string OpenCashDrawer2Pin();
        string OpenCashDrawer5Pin();
        bool PrintQr(LPrinter lp, string sData);
    }
}
