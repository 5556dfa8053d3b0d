/*
 * Builds printer control sequences as short strings, one sequence per call, and drives QR printing
 * for fiscal receipts. Most methods assemble an ASCII ESC or GS prefix, a command letter and an
 * optional parameter character in a new StringBuilder, so callers can join the results with text
 * before sending. PrintQr turns a semicolon-separated row into a verification link. It then either
 * streams the printer's native QR commands through the given LPrinter, or hands the link to
 * PrintQrGraf. PrintQrGraf renders a bitmap with QRCoder, saves it to a numbered file under
 * PrinterParams.sQrFolder, reloads it and sends its converted bytes. TrcLogErrorPrn appends error
 * lines to a daily log file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Printeri.Printer
{
    /// <summary>
    /// Holds no fields, so calls on one instance never affect each other.
    /// </summary>
    public class CEscape : SequenceInterface
    {
        public CEscape()
        {
        }

        /// <summary>
        /// The two cash-drawer methods send the same five characters except the third, which is 0
        /// here and 1 in OpenCashDrawer5Pin.
        /// </summary>
        public string OpenCashDrawer2Pin()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('p');
            sb.Append((char)0);
            sb.Append((char)30);
            sb.Append((char)30);
            return sb.ToString();
        }

        public string OpenCashDrawer5Pin()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('p');
            sb.Append((char)1);
            sb.Append((char)30);
            sb.Append((char)30);
            return sb.ToString();
        }

        public string InitializePrinter()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('@');

            return sb.ToString();
        }

        public string PrintCenterText()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('a');
            sb.Append((char)1);
            return sb.ToString();
        }

        /// <summary>
        /// BoldON and BoldOFF differ only in the last character, 1 versus 0.
        /// </summary>
        public string BoldON()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('E');
            sb.Append((char)1);
            return sb.ToString();
        }

        public string BoldOFF()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('E');
            sb.Append((char)0);
            return sb.ToString();
        }

        /// <summary>
        /// The three alignment methods share the 0x1B 'a' prefix and differ in the last character:
        /// 0 for left, 1 for center and 2 for right.
        /// </summary>
        public string PrintLeftText()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('a');
            sb.Append((char)0);
            return sb.ToString();
        }
        public string PrintRightText()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('a');
            sb.Append((char)2);
            return sb.ToString();
        }

        /// <summary>
        /// SelectCP437 and SelectCP852 use the same 0x1B 't' command and differ only in the
        /// parameter character, 0 here and 18 there.
        /// </summary>
        public string SelectCP437()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('t');
            sb.Append((char)0);
            return sb.ToString();
        }

        public string SelectTextMode()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('S');
            return sb.ToString();
        }

        public string SelectCP852()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('t');
            sb.Append((char)18);
            return sb.ToString();
        }

        public string CutPaper()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1D);
            sb.Append('V');
            sb.Append((char)0x01);
            return sb.ToString();
        }

        /// <summary>
        /// The line count is appended as one character whose code equals pNumLines; for example, 5
        /// gives character code 5.
        /// </summary>
        public string FeedPaper(int pNumLines)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('d');
            sb.Append((char)pNumLines);
            return sb.ToString();
        }

        /// <summary>
        /// Emits exactly the same sequence as FeedPaper.
        /// </summary>
        public string PrintAndFeedPaper(int pNumLines)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('d');
            sb.Append((char)pNumLines);
            return sb.ToString();
        }

        public string SelectFontB()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('M');
            sb.Append((char)1);
            return sb.ToString();
        }

        public string SelectFontA()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('M');
            sb.Append((char)0);
            return sb.ToString();
        }

        /// <summary>
        /// The mode character 0x10 here and 0x11 in the FontB variant differ only in the lowest
        /// bit. The same bit is the only difference between Set2H2WFontA (56) and Set2H2WFontB
        /// (57).
        /// </summary>
        public string SetDoubleHeightFontA()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('!');
            sb.Append((char)0x10); // FontA both height
            return sb.ToString();
        }

        public string SetDoubleHeightFontB()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('!');
            sb.Append((char)0x11); // FontB both height
            return sb.ToString();
        }

        public string SetDoubleWidthFontA()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('!');
            sb.Append((char)32);
            return sb.ToString();
        }

        public string Set2H2WFontA()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('!');
            sb.Append((char)56);
            return sb.ToString();
        }

        public string Set2H2WFontB()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('!');
            sb.Append((char)57);
            return sb.ToString();
        }

        /// <summary>
        /// Starts with 0x1D rather than 0x1B, so it is a separate command from the 0x1B '!' mode
        /// setters above, with a single zero parameter character.
        /// </summary>
        public string SetNormalFont()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1D);
            sb.Append('!');
            sb.Append((char)0);
            return sb.ToString();
        }

        /// <summary>
        /// Returns the same four characters as SetLeftMarginInTextMode: the 0x1D 'L' prefix
        /// followed by two zero characters.
        /// </summary>
        public string SetLeftMarginTo0()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1D);
            sb.Append('L');
            sb.Append((char)0);
            sb.Append((char)0);
            return sb.ToString();
        }

        public string SetEXYuFont()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('R');
            sb.Append((char)15);
            return sb.ToString();
        }

        public string TurnOnReversePrinting()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1D);
            sb.Append('B');
            sb.Append((char)1);
            return sb.ToString();
        }

        public string TurnOffReversePrinting()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1D);
            sb.Append('B');
            sb.Append((char)0);
            return sb.ToString();
        }

        public string UnderlineOFF()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('-');
            sb.Append((char)0);
            return sb.ToString();
        }

        public string Underline1Dot()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('-');
            sb.Append((char)1);
            return sb.ToString();
        }

        public string Underline2Dot()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1B);
            sb.Append('-');
            sb.Append((char)2);
            return sb.ToString();
        }

        public string SetLeftMarginInTextMode()
        {
            // Set Left Margin in text mode
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append((char)0x1D);
            sb.Append('L');
            sb.Append((char)0);
            sb.Append((char)0);
            return sb.ToString();
        }

        public string CR()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append('\r');
            return sb.ToString();
        }

        public string FF()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append('\f');
            return sb.ToString();
        }

        public string LF()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append('\n');
            return sb.ToString();
        }

        /// <summary>
        /// In this pair the line feed comes before the carriage return.
        /// </summary>
        public string LFCR()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append('\n');
            sb.Append('\r');
            return sb.ToString();
        }

        /// <summary>
        /// Expects sData as date;ZKI;JIR;amount, the layout that PrintXchFile and PopulateData
        /// produce. With fewer than four fields it returns false and sends nothing. When bGraficQR
        /// is set it returns the graphic path's result; otherwise it returns true after writing the
        /// native commands.
        /// </summary>
        public bool PrintQr(LPrinter lp, string sData)
        {
            string[] split = sData.Split(new Char[] { ';' });
            if (split.Length < 4) { return false; }

            string szDatum = split[0];
            string szZKI = split[1];
            string szJir = split[2];
            // Commas are removed after trimming. For example, "-1000000,00" becomes "-100000000",
            // and an amount already in whole cents, such as "1250", passes unchanged.
            string szIznos = split[3].Trim().Replace(",", string.Empty);
            string szQRCode = "";

            // A 36-character JIR, such as the hyphenated 8-4-4-4-12 test value, selects the JIR
            // form of the link. Any other length, including an empty JIR, falls back to the ZKI
            // form. The date and amount parameters are the same in both forms.
            if(szJir.Length == 36)
            {
                szQRCode = string.Format("https://porezna.gov.hr/rn?jir={0}&datv={1}&izn={2}",
                szJir, szDatum, szIznos);
            }
            else { 
                szQRCode = string.Format("https://porezna.gov.hr/rn?zki={0}&datv={1}&izn={2}", 
                szZKI, szDatum, szIznos);
            }

            if (PrintOptions.bGraficQR)
            {
                // Start grafiski QR
                return PrintQrGraf(lp, szQRCode);
            }

            //FOR EPSON ONLY
            int par = szQRCode.Length + 3;
            // The length field counts the link plus the three bytes that follow parL and parH in
            // qrdata, and is split into low and high bytes. A 90-character link gives par 93, parL
            // 93 and parH 0; a 300-character link gives par 303, parL 47 and parH 1.
            byte parL = (byte)(par % 256);
            byte parH = (byte)(par / 256);

            //1D 28
            byte[] qrModelInit = { 0x1D, 0x28, 0x6B, 0x04, 0x00, 0x31, 0x41, 0x32, 0x00 };
            //mozete birati velicinu od 1 do 16: ovdje je 4/przvoljna velicina za JirQR ali tu moze razlicito
            byte[] qrSizeSelect = { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x43, 0x04 };
            //LQ 
            byte[] qrLevelSelect = { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x45, 0x31 };
            //podaci u qr kodu
            byte[] qrdata = { 0x1D, 0x28, 0x6B, parL, parH, 0x31, 0x50, 0x30 };
            //izbor masine
            byte[] qrPrint = { 0x1D, 0x28, 0x6B, 0x03, 0x00, 0x31, 0x51, 0x30 };
            //postavi padding o 0
            byte[] txtToPrintNormal = { 0x1B, 0x40, 0x1B, 0x61, 0x30 };
            //postavi padding na 1 (centriranje u centru)
            byte[] txtToPrintCenter = { 0x1B, 0x61, 0x31 };

            //postavi padding za centriranje teksta
            lp.PrintByte(txtToPrintCenter);
            //printaj iducu grupu kodova
            lp.PrintByte(qrModelInit);
            //printaj iducu grupu kodova
            lp.PrintByte(qrSizeSelect);
            //printaj iducu grupu kodova
            lp.PrintByte(qrLevelSelect);
            //printaj iducu grupu kodova
            lp.PrintByte(qrdata);
            //printaj JIR qr koda
            lp.PrintByte(System.Text.Encoding.ASCII.GetBytes(szQRCode));
            //printaj iducu grupu kodova
            lp.PrintByte(qrPrint);
            //postaim padding na normalu
            lp.PrintByte(txtToPrintNormal);


            // By this point the centering, QR setup, length-prefixed data, print command and final
            // reset sequence have all been written to lp in that order.
            return true;
        }

        /// <summary>
        /// Renders sLinkData as a bitmap, writes it to a new numbered .bmp file, reads it back and
        /// sends the converted bytes centered. If the file is not found after the write, it logs
        /// twice, shows a message box and returns false.
        /// </summary>
        public bool PrintQrGraf(LPrinter lp, string sLinkData)
        {
            // The shared counter is incremented before the name is built, so each call writes a
            // new file name; for example, counter 6 becomes 7 and the file is 7.bmp in sQrFolder.
            PrinterParams.iImageFile++;
            string sImageFile = string.Format(@"{0}/{1}.bmp", PrinterParams.sQrFolder, PrinterParams.iImageFile);

            using (QRCoder.QRCodeGenerator qrGenerator = new QRCoder.QRCodeGenerator())
            {
                // PrintOptions.iLevel is cast straight to QRCoder's ECCLevel enum, so it has to
                // hold one of that enum's integer values.
                QRCoder.QRCodeGenerator.ECCLevel eccLevel = (QRCoder.QRCodeGenerator.ECCLevel)PrintOptions.iLevel;

                using (QRCoder.QRCodeData qrCodeData = qrGenerator.CreateQrCode(sLinkData, eccLevel))
                {
                    using (QRCoder.QRCode qrCode = new QRCoder.QRCode(qrCodeData))
                    {
                        PictureBox pb;
                        pb = new PictureBox();
                        // Two pixels per module, black on white, no icon (icon size 0, icon border
                        // 6), with the quiet zone drawn.
                        pb.BackgroundImage = qrCode.GetGraphic(2, Color.Black,
                        Color.White, (Bitmap)null, 0, 6, true);
                        pb.Size = new Size(pb.Width, pb.Height);
                        pb.SizeMode = PictureBoxSizeMode.Normal;

                        //////////// PRINT TO BMP ////////////////////////////////////
                        System.Drawing.Imaging.ImageFormat format;
                        format = System.Drawing.Imaging.ImageFormat.Bmp;
                        SaveFileDialog sfd = new SaveFileDialog();
                        sfd.FileName = sImageFile;
                        Thread.Sleep(100);
                        // SaveFileDialog.OpenFile creates or overwrites the file named in FileName
                        // without showing the dialog, and the image is saved into that stream as
                        // BMP.
                        using (FileStream stream = (FileStream)sfd.OpenFile())
                        {
                            pb.BackgroundImage.Save(stream, format);
                            stream.Flush();
                            stream.Close();
                        }

                        sfd.Reset();
                        sfd.Dispose();
                        pb.BackgroundImage.Dispose();
                        pb.Dispose();
                    }
                }
            }

            Thread.Sleep(100);
            // This existence check, made after the second pause, decides between failing with log
            // entries and a message, or reading the bitmap back.
            if (!File.Exists(sImageFile))
            {
                TrcLogErrorPrn("sImageFile", sImageFile);
                TrcLogErrorPrn("ERROR", "Errror image file x.bmp not exis");
                MessageBox.Show("Errror image file x.bmp not exis");
                return false;
            }

            byte[] filec;
            using (Bitmap bmp = new Bitmap(sImageFile))
            {
                // The bitmap is disposed right after conversion, so only the byte array outlives
                // this block.
                filec = Image.ImageToEscPos(bmp);
            }
            byte[] cAlignCenter = { 27, 97, 49 };

            byte[] prestr = { 27, 64 };

            lp.PrintByte(cAlignCenter);
            lp.PrintByte(filec);
            // After the image bytes comes the pair 27, 64, the same two characters that
            // InitializePrinter builds.
            lp.PrintByte(prestr);

            return true;
        }
       
        /// <summary>
        /// Appends one line per call to a file named after the current day (yyyyMMdd-Error), so
        /// entries from one day share a file. Each line holds the description, a sortable "s"
        /// timestamp and the message.
        /// </summary>
        public void TrcLogErrorPrn(string sDesc, string sLogString)
        {
            string stime = string.Format("{0:s}", DateTime.Now);
            string sLogFileName = string.Format("{0:yyyyMMdd}-Error", DateTime.Now);
            using (StreamWriter errorFile = File.AppendText(string.Format(@"C:/ZENTEMEX/PU-LOG/PRN{0}.log", sLogFileName)))
            {
                errorFile.WriteLine("{0} {1} {2}", sDesc, stime, sLogString);
                errorFile.Flush();
                errorFile.Close();
            }
        }

    }
}
