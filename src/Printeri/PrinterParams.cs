using Printeri.Models;
using System.Drawing.Printing;
using System.Printing;

namespace Printeri
{
    public static class PrinterParams
    {
        /// <summary>
        /// Must be filled before printing. Index 0 is the receipt printer and index 4 the PDF
        /// printer, so at least five entries are needed.
        /// </summary>
        public static PrinterModel[] Printers;

        public static string sDestFolder = @"C:/ZENTEMEX/XCHANGE-PDF";
        public static string sQrFolder = @"C:/ZENTEMEX/PU-APP/QR";
        public static string sXchFile = @"C:/ZENTEMEX/Xprint.prn";
        // dali se radi o PU bez pisača ili s pisačom i dobivvene su konktene linije Printer Data za ispis COD128...
        public static int iImageFile = 0;
        public static string sDirApp = "";
        public static string sPrnCfgFile = "";
        public static int TcpTimeout = 1; // sek if not used in config
    }

    public static class PrintOptions
    {
        public static bool bKuhProred = false;
        public static bool bDoubleHight = false;
        /// <summary>
        /// Prints "ZA UPLATU" and "ZA ISPLATU" lines at double height.
        /// </summary>
        public static bool bIznosDblH = false;
        public static bool bDrawerPIN2 = false;
        /// <summary>
        /// Adds a " ." line before each QR row.
        /// </summary>
        public static bool bAddEmptyRow = false;
        public static bool CutPaper = true;
        public static bool bDirektA4 = true;    // za pcL printere, skalavanjem na ograničenje papira
        public static bool bRightSideQR = false;    // Qr ispuis sa desne strane kod A4L rasporeda
        /// <summary>
        /// True prints QRs as QRCoder bitmaps; false sends the ESC/POS QR command bytes.
        /// </summary>
        public static bool bGraficQR = true;
        public static double dPrinterMult = 200;
        public static int iLineSpace = 0;
        /// <summary>
        /// Cast to QRCoder's ECCLevel; 1 is M.
        /// </summary>
        public static int iLevel = 1;

    }
}
