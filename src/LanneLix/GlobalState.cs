/*
 * Process-wide mutable state lives here as static fields, grouped by concern: page layout, runtime
 * flags and folders, settings read from the registry, exchange and database settings, premises
 * data, per-invoice fields, tax and fee tables, and an XML read cursor. There are no methods.
 * Program.Main fills RegistryConfig and the AppState folders before ProcessIcon starts its timers,
 * and those timers then read AppState.bActiv and AppState.PollCounter. Strings start empty,
 * numbers start at set defaults and flags start false, so callers can test Length == 0 for "not
 * set". Because every member is static, values stay in place across invoices until code overwrites
 * them.
 */
using System;

namespace LanneLix
{
    public static class PageLayoutSettings
    {
        public static string sStartupPath = "";
        
        public static string bcamPath = "";
        public static string CompanyName = "";
        public static string MkdCode = "";
        public static string szMaxIznos = "";

        /// <summary>
        /// Page margins all default to 50 and the image column count to 3. Nothing in these files
        /// changes them.
        /// </summary>
        public static int iImageCol = 3;
        public static int iPageLeft = 50;
        public static int iPageTop = 50;
        public static int iPageRight = 50;
        public static int iPageBottom = 50;
        public static int iTipLabel = 0;
    }

    public static class AppState
    {
        public static string oibIzCert = "";

        public static bool bSnimanje = false;
        public static bool bParseID = false;

        /// <summary>
        /// Program.Main resets this to false at startup.
        /// </summary>
        public static bool bStatusActiv = false;
        /// <summary>
        /// This is the busy flag the tray timers read. While it is true, the watch tick shows the
        /// active icon and skips file reading and printing, and the periodic tick skips its rename
        /// step.
        /// </summary>
        public static bool bActiv = false;
        /// <summary>
        /// The two icon flags below form a latch. Each Put*Icon method returns early while its own
        /// flag is set, then sets its own flag and clears the other one. The icon is therefore
        /// reassigned only when the state changes, not on every 100 ms tick. Both start false, so
        /// the first PutIcon call always runs.
        /// </summary>
        public static bool bActivIcoFirst = false;
        public static bool bNoActivIcoFirst = false;

        public static bool bDescRacun = false;
        public static bool bDescEcho = false;
        public static bool bDescPProstora = false;
        public static bool bFormatError = false;

        public static string sEchoMessage = "";
        public static string sIdMessage = "";

        public static int iPwdCall = 0;
        public static string pwdString = "demo";

        public static string tmpMsg = "";
        public static string TempValue1 = "";
        public static string TempValue2 = "";

        public static int VatCount = 0;
        public static int PpCount = 0;
        public static int OtherTaxCount = 0;
        public static int FeeCount = 0;

        /// <summary>
        /// ProcessIcon.Display and every idle watch tick set this to 0, and every busy tick
        /// increments it. On the 21st busy tick in a row it passes 20, the tick sleeps 5 ms, and
        /// the counter drops back to 0.
        /// </summary>
        public static int PollCounter = 0;
        public static string sPerMsg = "";
        /// <summary>
        /// Main sets this to the parent of the application folder and builds the PU-IN, PU-OUT and
        /// PU-LOG paths from it. For an app in ...\x\bin, the grandparent is ...\x and the input
        /// folder is ...\x/PU-IN.
        /// </summary>
        public static string grandParent = "";
        public static string sInDir = "";
        public static string sOutDir = "";
        public static string sLogDir = "";
        public static string sFileExcept = "";

    }

    /// <summary>
    /// Program.Main fills this class from the current user's registry key. The Encoded* fields keep
    /// the stored text as read, and the matching plain fields hold the result of passing that text
    /// through DecodeFom and HexToStr.
    /// </summary>
    public static class RegistryConfig
    {
        public static string EncodedPrivateCertName = "";
        public static string Encodedoib = "";
        public static string PrivateCertName = "";
        public static string oib = "";
        public static string sTlsSsl = "";

        public static string PrivateTmpCertName = "";
        public static string oibTmp = "";

        public static string PwdDefault = "";
        public static string sStartOnLine = "";

        public static string EncodedPwdConfig = "";
        public static string EncodedPwdPoslovni = "";
        public static string EncodedPwdRacun = "";

        public static string PwdConfig = "";
        public static string PwdPoslovni = "";
        public static string PwdRacun = "";

        public static string Targetlink = "";

        /// <summary>
        /// This uses the same day.month.yearThour:minute:second layout and fallback text that Main
        /// uses for the registry value. ParseExact throws FormatException on any other layout, and
        /// inside a static initializer that would surface as a TypeInitializationException.
        /// </summary>
        public static DateTime dStartOnLine = DateTime.ParseExact("01.01.2013T07:00:00",
                                                            "dd.MM.yyyyTHH:mm:ss",
                                                            System.Globalization.CultureInfo.InvariantCulture);

        public static string disableTimeOut = "";
        public static string enableNewTask = "";
        public static string enableMoreCert = "";

        /// <summary>
        /// This value is in milliseconds. Main replaces it with the registry "VrijemeTimeout" value
        /// times 1000, so the initial 4000 matches the registry fallback of "4,00".
        /// </summary>
        public static int iTimeOut = 4000;
        /// <summary>
        /// This is the interval of ProcessIcon's periodic timer, in milliseconds. Main sets it to
        /// the registry "AutomatskiUpit" seconds times 1000, so the fallback "60" gives this
        /// initial 60000.
        /// </summary>
        public static int iAutoUpit = 60000;

        /// <summary>
        /// ProcessIcon.DisplayTimeEvent sets this to true on each idle periodic tick; nothing in
        /// these files sets it back to false.
        /// </summary>
        public static bool bAutoUpit = false;
        public static bool bOffLine = false;
        public static bool bAlreadyHave = false;

        /// <summary>
        /// This is true only while the exchange dialog opened from the tray icon is showing. A left
        /// click while it is set goes to the else branch of ni_MouseClick instead of opening a
        /// second dialog.
        /// </summary>
        public static bool isXchangeLoaded = false;

        public static string URLTxt = "http://updates.example/Updater/";
        public static string UpdateBinaryUrl = "http://updates.example/BinLog/";

        public static string sCisRespon = "";
        public static string sAplCerPath = "";

        public static string AssemblyProduct = "";
        public static string AssemblyVersion = "";

        public static string verifyFirma = "";
        public static string verifyCommand = "";

    }

    public static class ExchangeSettings
    {
        public static bool bFisklXch = false;
        public static int iBlgFiskal = 2;
        public static int bSustavPdv = 1;
        public static string FiscalOib = "";
        /// <summary>
        /// This is a separate field from RegistryConfig.disableTimeOut; Main fills only the
        /// RegistryConfig one.
        /// </summary>
        public static string disableTimeOut = "";
        public static string szFiskOznPros = "";
        public static string szTlCheck = "";
        public static string szDatVriTrans = "";
        public static string szTrans = "";
        public static string szStorno = "";

        public static string szHost = "";
        public static string szUid = "";
        public static string Password = "";
        public static string szDataBase = "";
        public static string ConnectionString = "";
    }

    public static class BusinessPremises
    {
        public static string Oib = "";
        public static string OznakaPoslProstora = "";
        public static string OstaliTipoviAdrese = "";
        public static string Ulica = "";
        public static string KucniBroj = "";
        public static string DodatakNaKB = "";
        public static string BrojPoste = "";
        public static string Naselje = "";
        public static string Opcina = "";
        public static string RadnoVrijeme = "";
        public static string DatumPocetkaPrimjene = "";
        public static string OznakaZatvaranja = "";
        public static string SpecificnaNamjena = "";
        public static string DatumZadnjePrijave = "";
        public static string PrijavaProslaOk = "";
        public static string IdPrijavePP = "";
    }

    public static class InvoiceFiles
    {
        public static string sFilePath = "";
        public static string sFileBody = "";
        public static string sFileExt = "";
        public static string sFileOut = "";
        public static string sFileNameErr = "";
        public static string sFileWait = "";
        /// <summary>
        /// Unlike the other strings in this class, the two receipt numbers start as "0" rather than
        /// empty.
        /// </summary>
        public static string ReceiptMarkNumber = "0";
        public static string OznPosPr = "";
        public static string DeviceMark = "";
        public static string ProknjBrojRac = "0";
    }

    public static class InvoiceHeader
    {
        public static string Oib = "";
        public static bool USustPdv = false;
        public static string DatVrijeme = "";
        public static string OznSlijed = "";

    }
    /// <summary>
    /// Its instance constructor exists, but all of its arrays are static, so every instance shares
    /// the same 20-slot arrays, indexed 0 to 19. Values are stored as strings.
    /// </summary>
    public class VatBreakdown
    {
        public VatBreakdown()
        { }
        public static string[] Stopa = new string[20];
        public static string[] Osnovica = new string[20];
        public static string[] Iznos = new string[20];
    }

    public class PpTaxBreakdown
    {        
        public PpTaxBreakdown()
        { }
        public static string[] Stopa = new string[20];
        public static string[] Osnovica = new string[20];
        public static string[] Iznos = new string[20];
    }

    /// <summary>
    /// This table has 10 slots per array, fewer than the VAT and fee tables. Like those, it is
    /// static and shared by all instances.
    /// </summary>
    public class OtherTaxBreakdown
    {
        public OtherTaxBreakdown()
        { }
        public static string[] Names = new string[10];
        public static string[] Stopa = new string[10];
        public static string[] Osnovica = new string[10];
        public static string[] Iznos = new string[10];
    }

    /// <summary>
    /// Both arrays have 20 string slots and are static, so every Fees instance sees the same data.
    /// </summary>
    public class Fees
    {
        public Fees()
        { }
        public static string[] Names = new string[20];
        public static string[] Iznos = new string[20];
    }

    /// <summary>
    /// Each optional amount has its own bool flag, which starts false and is separate from the
    /// amount string beside it.
    /// </summary>
    public static class OptionalAmounts
    {
        public static bool IznosOslobPdvSpecified = false;
        public static string VatExemptAmount = "";

        public static bool IznosMarzaSpecified = false;
        public static string IznosMarza = "";

        public static bool IznosNePodlOporSpecified = false;
        public static string IznosNePodlOpor = "";

    }

    public static class ReceiptFields
    {
        public static string IznosUkupno = "";
        public static string NacinPlac = "";
        public static string OibOper = "";
        public static string ZastKod = "";
        public static bool NakDost = false;
        public static string ParagonBrRac = "";
        public static string SpecNamj = "";
    }

    public static class XmlCursor
    {
        /// <summary>
        /// The read positions start at 0, and bInit starts false.
        /// </summary>
        public static bool bInit = false;
        public static int StartIndex = 0;
        public static int iEnd = 0;
        public static int iCursor = 0;
        public static string sMid = "";
        public static string sMsg = "";
    }

}
