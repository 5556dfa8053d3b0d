/*
 * Tests receipt printing end to end: each test writes an exchange receipt into the file that
 * PrintServices.PrintXchFile reads, points printer slot 1 (or slot 5) at a plain file or at PDF
 * output, prints, and checks the bytes or PDF text that come out. xUnit builds a new instance for
 * every test, so the constructor runs again each time: it resets the static PrinterParams and
 * PrintOptions and reloads the printer slots from settings.json. Tests that change a flag or a
 * slot rely on that reset. Other tests check that the configuration dialogs save their values
 * where start-up reads them back, and that LPrinter, PrinterModel and CEscape produce the expected
 * code-page bytes and escape strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Printeri;
using Printeri.Models;
using Printeri.Printer;
using Printeri.Services;
using Xunit;

namespace LanneLix.Tests
{
    /// <summary>
    /// Putting the class in the "CIS" collection keeps it from running in parallel with other
    /// classes of that collection. This matters because every test here rewrites static printer
    /// settings, files under root or registry keys.
    /// </summary>
    [Collection("CIS")]
    public class PrintTests
    {
        private readonly string root;
        /// <summary>
        /// The fixed ZKI and JIR written into each receipt; the QR theory looks for them inside the
        /// printed link.
        /// </summary>
        private static readonly string Zki = "0123456789abcdef0123456789abcdef";
        private static readonly string Jir = "11111111-2222-3333-4444-555555555555";

        public PrintTests(CisFixture cis)
        {
            cis.Configure();
            root = AppState.grandParent;
            // Every printer file is moved under root, so a test reads its output where printing
            // left it: settings.json holds the printer slots, Xprint.prn is the receipt
            // PrintXchFile consumes, and pdf is where PDF receipts go.
            PrinterParams.sPrnCfgFile = root + "/app/settings.json";
            PrinterParams.sXchFile = root + "/Xprint.prn";
            PrinterParams.sDestFolder = root + "/pdf";
            // Both folders must exist before printing; CreateDirectory does nothing if they are
            // already there.
            Directory.CreateDirectory(PrinterParams.sDestFolder);
            Directory.CreateDirectory(PrinterParams.sQrFolder);
            // Rebuilds PrinterParams.Printers from settings.json, undoing any slot a previous test
            // replaced.
            new InitServices().InitAllPrn();
            // The defaults every test starts from: QR drawn as a bitmap, drawer on its default
            // pin, no direct A4, paper cut on.
            PrintOptions.bGraficQR = true;
            PrintOptions.bDrawerPIN2 = false;
            PrintOptions.bDirektA4 = false;
            PrintOptions.CutPaper = true;
        }

        /// <summary>
        /// Writes a nine-line receipt in UTF-8 with a trailing newline. The number line names the
        /// PDF 15.PDF, and the date, time and payout lines feed the QR link (742.50 becomes 74250).
        /// The last line carries the five accented lowercase letters that the code-page checks look
        /// for. An empty jir makes the QR fall back to the ZKI.
        /// </summary>
        private void WriteReceipt(string jir)
        {
            File.WriteAllText(PrinterParams.sXchFile, string.Join("\n",
                "TEST D.O.O. MJENJAČNICA", "POTVRDA O OTKUPU", "No.15", "Datum: 10.12.2026 Vrijeme: 09:30",
                "PROTUVRIJEDNOST (EUR) : 742.50", "ZA ISPLATU: 742.50 EUR", "ZKI:" + Zki, "JIR:" + jir, "Hvala, čćžšđ") + "\n", Encoding.UTF8);
        }

        /// <summary>
        /// Replaces slot 1 with a "FILE" printer whose device is pos.prn in the given code page,
        /// and returns that path so the test can read back exactly what was sent.
        /// </summary>
        private string PosPrinter(string cp)
        {
            string dev = root + "/pos.prn";
            PrinterParams.Printers[0] = new PrinterModel(1, dev, "Epson TM-T88", cp, "FILE", true, true, 0, 4, 0, 1, 0, 0, false, false);
            return dev;
        }

        /// <summary>
        /// A plain search that returns the first offset at which part occurs in data, or -1. A
        /// match at offset 0 returns 0, so callers that test "&gt; 0" also require the sequence to
        /// come after the opening reset bytes.
        /// </summary>
        private static int IndexOf(byte[] data, byte[] part)
        {
            for (int i = 0; i + part.Length <= data.Length; i++)
            {
                if (data.Skip(i).Take(part.Length).SequenceEqual(part))
                {
                    return i;
                }
            }
            return -1;
        }

        [Fact]
        public void Receipt_IsPrintedAsEscPos_InTheCodePage_WithItsQrBitmap_ThenDeleted()
        {
            // "1250->852" makes the printer convert text into code page 852 before writing it.
            string dev = PosPrinter("1250->852");
            WriteReceipt(Jir);

            PrintServices.PrintXchFile();

            byte[] output = File.ReadAllBytes(dev);
            // ESC @, the ESC/POS initialize command, must be the first two bytes.
            Assert.Equal(new byte[] { 0x1B, 0x40 }, output.Take(2).ToArray());
            // The thank-you line must arrive as its ASCII prefix followed by the listed 852 bytes,
            // which shows the UTF-8 receipt was re-encoded rather than copied.
            Assert.True(IndexOf(output, Encoding.ASCII.GetBytes("Hvala, ").Concat(new byte[] { 0x9F, 0x86, 0xA7, 0xE7, 0xD0 }).ToArray()) > 0);
            // ESC * with mode 33 is the 24-dot double-density bit-image command, chosen because
            // bGraficQR is on.
            Assert.True(IndexOf(output, new byte[] { 0x1B, 0x2A, 33 }) > 0);          // QR as a bit image
            Assert.True(IndexOf(output, new byte[] { 0x1D, 0x56, 0x01 }) > 0);        // cut
            Assert.True(IndexOf(output, new byte[] { 0x1B, 0x70, 0x01, 30, 30 }) > 0); // drawer, pin 5
            // Printing consumes the receipt: the exchange file no longer exists afterwards.
            Assert.False(File.Exists(PrinterParams.sXchFile));
        }

        [Fact]
        public void Receipt_ForAPrinterThatCannotBeOpened_IsLetGo_AndInvoicesGoOn()
        {
            // A device name that is a directory cannot be opened as a printer file, so printing to
            // slot 1 fails.
            PrinterParams.Printers[0].szNaziv = root;   // a folder
            WriteReceipt(Jir);
            using (ProcessIcon icon = new ProcessIcon())
            {
                // Calling the tray icon's timer handler directly, with null sender and args, runs
                // one pass that picks up the waiting receipt.
                icon.TwatchEvent(null, null);
                // Even after the failed print, the receipt is removed and AppState.bActiv is false
                // again, so the next pass is not blocked.
                Assert.False(File.Exists(PrinterParams.sXchFile));
                Assert.False(AppState.bActiv);

                // A second pass must still handle an invoice dropped into the input folder. The
                // using block disposes the icon before the assert, so R9.out has to be written
                // during that pass.
                File.WriteAllText(AppState.sInDir + "/r9.in", InvoiceTests.Racun(CisFixture.Oib, "100.00"), Encoding.ASCII);
                icon.TwatchEvent(null, null);
            }
            Assert.StartsWith("D2000", File.ReadAllText(AppState.sOutDir + "/R9.out"));
        }

        [Theory]
        [InlineData("11111111-2222-3333-4444-555555555555", "https://porezna.gov.hr/rn?jir=11111111-2222-3333-4444-555555555555&datv=20261210_0930&izn=74250")]
        [InlineData("", "https://porezna.gov.hr/rn?zki=0123456789abcdef0123456789abcdef&datv=20261210_0930&izn=74250")]
        public void Receipt_EpsonQr_CarriesTheJirOrZki_DateAndAmount(string jir, string link)
        {
            // With bGraficQR off, the printer's own QR command carries the link as text instead of
            // a bitmap.
            string dev = PosPrinter("1250->852");
            PrintOptions.bGraficQR = false;
            WriteReceipt(jir);

            PrintServices.PrintXchFile();

            byte[] output = File.ReadAllBytes(dev);
            // The link must appear in the output as plain ASCII.
            int at = IndexOf(output, Encoding.ASCII.GetBytes(link));
            Assert.True(at > 0);
            // The eight bytes before the link are the ESC/POS GS ( k store-data header: pL and pH
            // give the data length plus 3 (for cn, fn and m), then 0x31 0x50 0x30. Both links are
            // 95 characters long, so pL is 98 and pH is 0.
            Assert.Equal(new byte[] { 0x1D, 0x28, 0x6B, (byte)((link.Length + 3) % 256), (byte)((link.Length + 3) / 256), 0x31, 0x50, 0x30 }, output.Skip(at - 8).Take(8).ToArray());
        }

        [Fact]
        public void Receipt_AsPdf_ForPrinter5_WithItsTextAndQr()
        {
            // Clearing slot 1 and naming slot 5 "PDF" sends the receipt to a PDF file instead of a
            // device.
            PrinterParams.Printers[0].szNaziv = "";
            PrinterParams.Printers[4].szNaziv = "PDF";
            PrintOptions.bIznosDblH = true;
            WriteReceipt(Jir);
            // stubs/path goes first on PATH, so any program looked up on PATH during printing is
            // found there. The ':' separator assumes a Unix PATH.
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/../../../../stubs/path") + ":" + path);

            PrintServices.PrintXchFile();

            // PATH is restored before pdftotext is started, so the real pdftotext reads the file.
            Environment.SetEnvironmentVariable("PATH", path);
            string pdf = PrinterParams.sDestFolder + "/15.PDF";
            // The "-" argument makes pdftotext write the text to standard output, which is read
            // here.
            Process p = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
            string text = p.StandardOutput.ReadToEnd();
            Assert.Contains("POTVRDA O OTKUPU", text);
            Assert.Contains("Hvala, čćžšđ", text);
            var doc = PdfSharp.Pdf.IO.PdfReader.Open(pdf, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
            // Takes the first content stream of page 1 in its unfiltered, decompressed form as
            // ASCII text.
            string content = Encoding.ASCII.GetString(doc.Pages[0].Contents.Elements.GetDictionary(0).Stream.UnfilteredValue);
            // " re" is the PDF rectangle operator, so more than 200 pieces means the QR was drawn
            // as many small squares rather than embedded as one image.
            Assert.True(content.Split(new[] { " re" }, StringSplitOptions.None).Length > 200);   // the QR modules
        }

        [Fact]
        public void PrinterSlot_SavedByPrnConfig_IsReadBackAtStart()
        {
            // Saves through PRN_CONFIG's own click handler, then reloads the slots, which proves
            // the dialog writes to the same settings that InitAllPrn reads.
            PRN_CONFIG frm = new PRN_CONFIG();
            frm.Show();
            Helpers.Field<TextBox>(frm, "tb_naziv").Text = "/dev/usb/lp0";
            // Index 2 of the code-page list is expected to be stored as "1250->csdz".
            Helpers.Field<ComboBox>(frm, "cb_code").SelectedIndex = 2;
            Helpers.Field<ComboBox>(frm, "cb_driver").Text = "Epson TM-T20";   // typed, not in the list
            Helpers.Call(frm, "btn_spremi_Click", null, EventArgs.Empty);
            frm.Close();
            // Nulling the slots makes sure the asserted values come from the file, not from
            // memory.
            PrinterParams.Printers = null;

            new InitServices().InitAllPrn();

            Assert.Equal("/dev/usb/lp0", PrinterParams.Printers[0].szNaziv);
            Assert.Equal("1250->csdz", PrinterParams.Printers[0].szKodnaStrana);
            Assert.Equal("Epson TM-T20", PrinterParams.Printers[0].szDriver);
        }

        [Fact]
        public void PrinterSettings_OpenedFromTheTrayMenu_AreReleasedWhenClosed()
        {
            ContextMenuStrip menu = new ContextMenus().Create();

            // The first tray-menu item must open exactly one dialog, a PRN_CONFIG, and closing it
            // must also dispose it.
            List<Form> dialogs = Helpers.ClosingDialogs(() => menu.Items[0].PerformClick());

            Assert.IsType<PRN_CONFIG>(dialogs.Single());
            Assert.True(dialogs.Single().IsDisposed);
        }

        [Fact]
        public void PrnConfig_PrinterList_OnAMachineWithoutPrinters_IsEmpty()
        {
            string cups = Environment.GetEnvironmentVariable("CUPS_SERVER");
            // Points CUPS at a socket path under root where no server listens, so the printer
            // query finds no printers.
            Environment.SetEnvironmentVariable("CUPS_SERVER", root + "/no-cups.sock");
            // Stays -1 if the thread never reaches the count, which fails the final assert.
            int listed = -1;
            Exception error = null;
            Thread screen = new Thread(() =>   // a thread of its own: libcups reads CUPS_SERVER once in each thread
            {
                try
                {
                    PRN_CONFIG frm = new PRN_CONFIG();
                    frm.Show();
                    Helpers.Call(frm, "btnPrintTo_Click", null, EventArgs.Empty);
                    listed = Helpers.Field<ComboBox>(frm, "cmb_printers").Items.Count;
                    frm.Close();
                }
                catch (Exception ex)
                {
                    // Exceptions are caught on the worker thread and checked after Join, so a
                    // failure there fails this test instead of escaping as an unhandled thread
                    // exception.
                    error = ex;
                }
            });
            screen.Start();
            screen.Join();
            // The original CUPS_SERVER is put back before asserting, so later tests see it
            // whatever the outcome.
            Environment.SetEnvironmentVariable("CUPS_SERVER", cups);

            Assert.Null(error);
            Assert.Equal(0, listed);
        }

        [Fact]
        public void GlobalParams_AreSavedToTheRegistry_AndReadBackAtStart()
        {
            // Makes sure the Params key exists before the dialog saves into it.
            Registry.CurrentUser.CreateSubKey(@"SOFTWARE\SELDARA\Xchange\Params").Close();
            GLOBAL_PARAMS frm = new GLOBAL_PARAMS();
            frm.Show();
            foreach (string chk in new[] { "chkDrawerPin2", "chkIznosDBLH", "chkAddRow", "chkGraficQR" })
            {
                // Checks three boxes and clears chkGraficQR, so each flag ends up opposite to the
                // values reset further down.
                Helpers.Field<CheckBox>(frm, chk).Checked = chk != "chkGraficQR";
            }
            // Level "Q" is expected to read back as iLevel 2.
            Helpers.Field<ComboBox>(frm, "cmbLevel").Text = "Q";
            Helpers.Call(frm, "btn_spremi_Click", null, EventArgs.Empty);
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\SELDARA\Xchange\Params"))
            {
                // Overwrites the saved dPrinterMult with an empty string so the read-back has to
                // fall back.
                rk.SetValue("dPrinterMult", "");
            }
            // Sets every option to the opposite of what was saved, so the asserts can pass only if
            // GetExtReg and InitAllPrn read the values back from the registry.
            PrintOptions.bDrawerPIN2 = PrintOptions.bIznosDblH = PrintOptions.bAddEmptyRow = false;
            PrintOptions.bGraficQR = true;
            PrintOptions.iLevel = 0;

            AppUtilities.GetExtReg();
            new InitServices().InitAllPrn();

            Assert.True(PrintOptions.bDrawerPIN2 && PrintOptions.bIznosDblH && PrintOptions.bAddEmptyRow);
            Assert.False(PrintOptions.bGraficQR);
            Assert.Equal(2, PrintOptions.iLevel);
            Assert.Equal(260, PrintOptions.dPrinterMult);   // the fallback for a value that is not a number
        }

        /// <summary>
        /// Each row gives the bytes one target produces for the same ten letters, five lowercase
        /// then five uppercase: 437 drops the accents to plain ASCII letters, and csdz uses ASCII
        /// punctuation codes.
        /// </summary>
        [Theory]
        [InlineData("1250->852", new byte[] { 0x9F, 0x86, 0xA7, 0xE7, 0xD0, 0xAC, 0x8F, 0xA6, 0xE6, 0xD1 })]
        [InlineData("1250->437", new byte[] { (byte)'c', (byte)'c', (byte)'z', (byte)'s', (byte)'d', (byte)'C', (byte)'C', (byte)'Z', (byte)'S', (byte)'D' })]
        [InlineData("1250->1250", new byte[] { 0xE8, 0xE6, 0x9E, 0x9A, 0xF0, 0xC8, 0xC6, 0x8E, 0x8A, 0xD0 })]
        [InlineData("1250->csdz", new byte[] { (byte)'~', (byte)'}', (byte)'`', (byte)'{', (byte)'|', (byte)'^', (byte)']', (byte)'@', (byte)'[', (byte)'\\' })]
        public void LPrinter_EncodesForItsCodePage_AndKeepsControlBytes(string cp, byte[] expected)
        {
            string dev = root + "/cp.prn";
            LPrinter lp = new LPrinter { CP = cp };
            Assert.True(lp.Open(dev));
            // The string opens with ESC ! 0x10, which must pass through unchanged while the
            // letters after it are converted.
            lp.Print("\x1B\x21\x10čćžšđČĆŽŠĐ");
            lp.Close();

            // The file must hold exactly those three control bytes and the ten converted ones, so
            // Open and Close add no bytes of their own.
            Assert.Equal(new byte[] { 0x1B, 0x21, 0x10 }.Concat(expected).ToArray(), File.ReadAllBytes(dev));
        }

        [Fact]
        public void PrinterModel_TitleAndDoubleHeightLines_CutAndDrawer()
        {
            PrinterModel pr = new PrinterModel(1, "x", "Epson TM-T88", "1250->852", "FILE", true, true, 2, 4, 0, 1, 0, 0, true, false);
            PrintOptions.bDoubleHight = false;
            // Without double height, the title is two spaces, bold on (ESC E 1), the text, bold
            // off (ESC E 0), and GS ! 0 to reset the character size.
            Assert.Equal("  \u001BE\u0001No.15\u001BE\0\u001D!\0", pr.PrintTitle("No.15"));
            PrintOptions.bDoubleHight = true;
            // With bDoubleHight on, ESC ! 0x10 (double height) is inserted before bold is turned
            // on.
            Assert.Equal("  \u001B!\u0010\u001BE\u0001No.15\u001BE\0\u001D!\0", pr.PrintTitle("No.15"));
            Assert.Equal("  \u001B!\u0010ZA ISPLATU\u001D!\0", pr.PrintTextDH("ZA ISPLATU"));

            StringBuilder sb = new StringBuilder();
            // With bDrawerPIN2 on, the drawer pulse is ESC p with m = 0, where the print test
            // expects m = 1 for pin 5.
            PrintOptions.bDrawerPIN2 = true;
            // PrintFinish hands its commands to the callback, which collects them into sb.
            pr.PrintFinish(s => sb.Append(s));
            Assert.Equal("\u001Bp\0\u001E\u001E", sb.ToString());          // cut disabled, drawer pin 2
            pr.bDisableCut1 = false;
            sb.Clear();
            pr.PrintFinish(s => sb.Append(s));
            // With cutting enabled, GS V 1 comes before the drawer pulse.
            Assert.Equal("\u001DV\u0001\u001Bp\0\u001E\u001E", sb.ToString());

            CEscape esc = new CEscape();
            // 0x39 is 0x01 + 0x08 + 0x10 + 0x20, the ESC ! bits for font B, emphasized, double
            // height and double width.
            Assert.Equal("\u001B!\u0039", esc.Set2H2WFontB());      // double height and width, emphasized, font B
            Assert.Equal("\u001DL\0\0", esc.SetLeftMarginTo0());    // GS L nL nH
        }
    }
}
