/*
 * Presents the exchange office's buy and sell transactions in a grid and lets the user queue
 * unfiscalized ones for fiscalization, browse them by day or period, print a period listing, and
 * send an echo request to the fiscalization server. On load, the form checks the database
 * settings, stores a cutoff date in ExchangeSettings.szTlCheck and starts a one-shot timer; the
 * first query runs on that tick, and only then are combo-box events handled. The two-letter prefix
 * of the combo text, kept in sDo, drives both ShowFormFisk, which shows or hides controls, and
 * LoadTrans, which picks the query. Printing goes through BeginPrint, which resets the paging
 * fields, and then repeated PrintPage calls that share those fields across pages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace LanneLix
{
  public class XCHANGE_RACUNI : Form
  {
    private System.Drawing.StringFormat strFormat; //Used to format the grid rows.
    private ArrayList arrColumnLefts = new ArrayList();//Used to save left coordinates of columns
    private ArrayList arrColumnWidths = new ArrayList();//Used to save column widths
    private int iCellHeight = 0; //Used to get/set the datagridview cell height
    /// <summary>
    /// Sum of the grid column widths, computed in BeginPrint and used in PrintPage to scale each
    /// column to the printable width.
    /// </summary>
    private int iTotalWidth;
    private int iRow = 0;//Used as counter
    private bool bFirstPage = false; //Used to check whether we are printing first page
    private bool bNewPage = false;// Used to check whether we are printing a new page
    private int iHeaderHeight = 0; //Used for the header height
    /// <summary>
    /// Running page counter for the printed header; BeginPrint sets it back to zero so each print
    /// job starts at page 1.
    /// </summary>
    private int iPage = 0;

    /// <summary>
    /// Report title built in BeginPrint from the period pickers and company name, then drawn at the
    /// top of every printed page.
    /// </summary>
    private string sNaslov = "";

    /// <summary>
    /// Table most recently loaded by LoadTrans and bound to the grid; btnFiskaliziraj_Click reads
    /// its rows back through DataSource.
    /// </summary>
    private System.Data.DataTable dta;
    private DBHelper _dbHelper;
    private IContainer components;
    private DataGridView DATA_GRID_RACUNI;
    private SplitContainer splitContainer1;
    private Label lblMessage;
    private DateTimePicker dtDatumObrade;
    private ComboBox cmbIzbornik;
    private Button btnFiskaliziraj;
    private Label lblDatum;
    private Label lblDo;
    private DateTimePicker dtDo;
    private DateTimePicker dtOd;
    private Label lblOd;
    private Button btnIspis;
    private Button btnPrikazi;
    private System.Windows.Forms.Timer timer1;
    private PrintDocument printDocument1;
    private DataGridViewTextBoxColumn serijski_broj;
    private DataGridViewTextBoxColumn tec_tl_datum_tecajne_liste;
    private DataGridViewTextBoxColumn datum_i_vrijeme_transakcije;
    private DataGridViewTextBoxColumn iznos_u_kunama;
    private DataGridViewTextBoxColumn fiblag;
    private DataGridViewTextBoxColumn fstatus;
    private DataGridViewTextBoxColumn firac;
    private DataGridViewTextBoxColumn fmd;
    private DataGridViewTextBoxColumn fjed;
    private DataGridViewTextBoxColumn fsstat;
    private DataGridViewTextBoxColumn fisrac;
    private DataGridViewTextBoxColumn fsmd;
    private DataGridViewTextBoxColumn fsjed;
    private Button Echo_Server;
    /// <summary>
    /// While true, cmbIzbornik_SelectedIndexChanged returns at once, so setting the combo text in
    /// Load does not start a second query before the timer's first load.
    /// </summary>
    private bool bDisableEvent = true;

    /// <summary>
    /// Two-letter mode taken from the combo text: "NE", "TR", "PR" or "ZA". ShowFormFisk and
    /// LoadTrans match on it with StartsWith.
    /// </summary>
    private string sDo = "NE";

    public XCHANGE_RACUNI()
    {
      this.InitializeComponent();
      // Sizes the top control panel from the container height; with the designer's 510-pixel
      // container this gives 52. FixedPanel then keeps that panel's height when the form is
      // resized, so only the grid grows.
      splitContainer1.SplitterDistance = splitContainer1.Height - 458;
      splitContainer1.FixedPanel = FixedPanel.Panel1;
    }

    private void XCHANGE_RACUNI_Load(object sender, EventArgs e)
    {
      // Each missing setting closes the form before any database call is made, so later code can
      // rely on all three being non-empty.
      if (ExchangeSettings.szDataBase.Length == 0)
      {
        MessageBox.Show("Error database params not exist");
        this.Close();
        return;
      }
      if (ExchangeSettings.szUid.Length == 0)
      {
        MessageBox.Show("Error user id params not exist");
        this.Close();
        return;
      }
      if (ExchangeSettings.Password.Length == 0)
      {
        MessageBox.Show("Error database pwd params not exist");
        this.Close();
        return;
      }
      string sMsgError = "";
      if (!DBHelper.CheckConnection(out sMsgError))
      {
        MessageBox.Show("Error Connectio to database: " + ExchangeSettings.szDataBase);
        this.Close();
        return;
      }
      // A mismatch between the certificate's OIB and the configured one only warns here; the form
      // stays open, and the per-row check in btnFiskaliziraj_Click blocks the affected rows.
      if (RegistryConfig.oib != ExchangeSettings.FiscalOib)
      { MessageBox.Show("Error OIB comparison: Certifikat=" + RegistryConfig.oib + ", Mjenjačnica=" + ExchangeSettings.FiscalOib); }
      // Must run before the first LoadTrans, because the "NE" query filters on the szTlCheck date
      // set here.
      GetDate20TlBack();
      PageLayoutSettings.CompanyName = GetDbTvrtka();

      dtDo.Value = dtOd.Value = dtDatumObrade.Value = DateTime.Now.Date;
      cmbIzbornik.Text = "NEFISKALIZIRANI SVI";
      lblMessage.Text = "Molim vas pričekajte";
      // Combined with the timer, this postpones the data load until the form is shown; timer1_Tick
      // performs the load and then re-enables combo events.
      bDisableEvent = true;
      sDo = "NE";
      ShowFormFisk(sDo);
      timer1.Enabled = true;
    }

    /// <summary>
    /// Sets ExchangeSettings.szTlCheck to the date of the oldest of the 20 most recent rate lists
    /// with status 'A' or 'V'. Rows arrive newest first and the loop keeps overwriting, so the last
    /// row wins; with fewer than 20 lists it is the oldest one found, and with none it is today.
    /// </summary>
    private void GetDate20TlBack()
    {
      DBHelper _dbHelper = new DBHelper();
      DateTime dtTecajna_Lista = new DateTime();
      string sMsgError = string.Empty;
      string s = "SELECT TOP 20 datum_tecajne_liste FROM tecajna_lista WHERE status = 'A' OR status = 'V' ORDER BY datum_tecajne_liste DESC, broj_tecajne_liste DESC";
      System.Data.DataTable dt = _dbHelper.ExecuteDataTable(s, out sMsgError);
      if (dt.Rows.Count > 0)
      {

        foreach (DataRow row in dt.Rows)
        {
          dtTecajna_Lista = (DateTime)row["datum_tecajne_liste"];
        }
      }
      else
      {
        dtTecajna_Lista = DateTime.Now;
      }
      // Stored as yyyy-MM-dd because LoadTrans concatenates it straight into the SQL date
      // comparison.
      ExchangeSettings.szTlCheck = String.Format("{0:yyyy-MM-dd}", dtTecajna_Lista);
    }

    /// <summary>
    /// Reads the company name from the single db_config entry for cash register 0, group
    /// "pkorisnik" and variable "tvrtka", trimmed of padding. If no row matches, a fixed "not
    /// found" text is returned, which then appears in printed titles.
    /// </summary>
    private string GetDbTvrtka()
    {
      string sTvrtka = string.Empty;
      DBHelper _dbHelper = new DBHelper();
      string sMsgError = string.Empty;
      string s = "SELECT TOP 1 conf_opis FROM dbo.db_config WHERE conf_broj_blagajne = 0 AND RTRIM(conf_grupa) = 'pkorisnik' AND RTRIM(conf_podgrupa) = '' AND RTRIM(conf_varijabla) = 'tvrtka'";
      System.Data.DataTable dta = _dbHelper.ExecuteDataTable(s, out sMsgError);
      if (dta.Rows.Count > 0)
      {
        sTvrtka = dta.Rows[0]["conf_opis"].ToString().Trim();
      }
      else
      {
        sTvrtka = "Tvrka nije nađena";
      }
      return sTvrtka;
    }

    /// <summary>
    /// Runs once: the timer turns itself off before loading, and only after the load are combo
    /// selections acted on.
    /// </summary>
    private void timer1_Tick(object sender, EventArgs e)
    {
      timer1.Enabled = false;
      LoadTrans(sDo);
      bDisableEvent = false;
    }

    /// <summary>
    /// Shows the controls each mode needs: "NE" only the fiscalize button, "TR" one date and
    /// PRIKAŽI, "PR" a date range with PRIKAŽI and ISPIŠI. "ZA" opens a separate form and leaves
    /// the visible controls as they were. Any other prefix hides everything, reports the unknown
    /// choice and clears the combo text.
    /// </summary>
    private void ShowFormFisk(string sWhat)
    {
      if (sWhat.StartsWith("NE"))
      {
        lblMessage.Text = "Prikaz svih nefiskaliziranih transakcija otkupa i prodaje (20 arhiviranih TL u natrag)";
        lblDatum.Hide();
        lblOd.Hide(); lblDo.Hide();
        dtDatumObrade.Hide(); dtOd.Hide(); dtDo.Hide();
        btnFiskaliziraj.Show(); btnIspis.Hide(); btnPrikazi.Hide();
        return;
      }
      if (sWhat.StartsWith("TR"))
      {
        lblMessage.Text = "Prikaz svih transakcija otkupa i prodaje po danima";
        lblDatum.Show();
        lblOd.Hide(); lblDo.Hide();
        dtDatumObrade.Show(); dtOd.Hide(); dtDo.Hide();
        btnFiskaliziraj.Hide(); btnIspis.Hide(); btnPrikazi.Show();
        return;
      }
      if (sWhat.StartsWith("PR"))
      {
        lblMessage.Text = "Pregled svih transakcija za odabrani period";
        lblDatum.Hide();
        lblOd.Show(); lblDo.Show();
        dtDatumObrade.Hide(); dtOd.Show(); dtDo.Show();
        btnFiskaliziraj.Hide(); btnIspis.Show(); btnPrikazi.Show();
        return;
      }
      if (sWhat.StartsWith("ZA"))
      {
        lblMessage.Text = "Ispis transakcija prema zakonu o pranju novca";
        ZakonPranjeNovca ZakonForm = new ZakonPranjeNovca();
        ZakonForm.Show();
        return;
      }
      lblDatum.Hide();
      lblOd.Hide(); lblDo.Hide();
      dtDatumObrade.Hide(); dtOd.Hide(); dtDo.Hide();
      btnFiskaliziraj.Hide(); btnIspis.Hide(); btnPrikazi.Hide();
      lblMessage.Text = "IZBOR KOJI POČINJE SA:  [ " + sWhat + " ]  NE POSTOJI";
      cmbIzbornik.Text = "";
    }

    /// <summary>
    /// Fills the grid for the given mode. All three queries select the same columns from
    /// blagajnicke_transakcije; they differ only in the WHERE filter and sort order.
    /// </summary>
    private void LoadTrans(string sWhat)
    {
      Cursor.Current = Cursors.WaitCursor;
      _dbHelper = new DBHelper();
      dta = new System.Data.DataTable();
      string sMsgError = "";

      if (sWhat.StartsWith("NE"))
      {
        //                                nefiskaliziranih transakcija otkupa i prodaje po tecajnoj listi, zadnja 20-tak tecajni
        StringBuilder queryString2 = new StringBuilder("SELECT serijski_broj, firac, datum_i_vrijeme_transakcije, ");
        queryString2.Append("iznos_provizije, iznos_u_kunama, fstatus, fmd, fjed, fuid, serijski_broj_tiskanog_obrasca, ");
        queryString2.Append("fisrac, fsstat, fiblag, fsmd, fsjed, fsuid, fppr, foib_cert, foib_oper, fnote, ");
        queryString2.Append("tec_tl_datum_tecajne_liste, status_storna FROM blagajnicke_transakcije ");
        // Selects rows whose main fiscal status is 0 to 3, or whose storno status is 0 to 3 while
        // the main status is not negative. The rate-list date must be on or after the szTlCheck
        // cutoff. Newest rows come first, which btnFiskaliziraj_Click relies on when it walks the
        // table backwards.
        queryString2.Append("WHERE ((fstatus > -1 AND fstatus < 4) OR (fstatus > -1 AND fsstat > -1 AND fsstat < 4)) AND tec_tl_datum_tecajne_liste >= '" + ExchangeSettings.szTlCheck + "'  ");
        queryString2.Append("ORDER BY datum_i_vrijeme_transakcije DESC");

        dta = _dbHelper.ExecuteDataTable(queryString2.ToString(), out sMsgError);
      }
      else if (sWhat.StartsWith("TR"))
      {
        //                                    svih tranksacija otkupa i prodaje
        string sVrDatum = dtDatumObrade.Value.ToString("yyyy-MM-dd");

        StringBuilder queryString3 = new StringBuilder("SELECT serijski_broj, firac, datum_i_vrijeme_transakcije, ");
        queryString3.Append("iznos_provizije, iznos_u_kunama, fstatus, fmd, fjed, fuid, serijski_broj_tiskanog_obrasca, ");
        queryString3.Append("fisrac, fsstat, fiblag, fsmd, fsjed, fsuid, fppr, foib_cert, foib_oper, fnote, ");
        queryString3.Append("tec_tl_datum_tecajne_liste, status_storna FROM blagajnicke_transakcije ");
        // Exact match on a single rate-list date, oldest transaction first; rows with fstatus -1
        // are excluded.
        queryString3.Append("WHERE fstatus > -1 AND tec_tl_datum_tecajne_liste = '" + sVrDatum + "' ");
        queryString3.Append("ORDER BY datum_i_vrijeme_transakcije");

        dta = _dbHelper.ExecuteDataTable(queryString3.ToString(), out sMsgError);
      }
      else if (sWhat.StartsWith("PR"))
      {
        //                                                                    odabrani period
        if (dtOd.Value > dtDo.Value)
        {
          MessageBox.Show("Error datum DO mora biti veći ili jednak datumu OD");
        }
        else
        {
          string sVrDatum = dtOd.Value.ToString("yyyy-MM-dd");
          string sVrDatum2 = dtDo.Value.ToString("yyyy-MM-dd");

          StringBuilder queryString3 = new StringBuilder("SELECT serijski_broj, firac, datum_i_vrijeme_transakcije, ");
          queryString3.Append("iznos_provizije, iznos_u_kunama, fstatus, fmd, fjed, fuid, serijski_broj_tiskanog_obrasca, ");
          queryString3.Append("fisrac, fsstat, fiblag, fsmd, fsjed, fsuid, fppr, foib_cert, foib_oper, fnote, ");
          queryString3.Append("tec_tl_datum_tecajne_liste, status_storna FROM blagajnicke_transakcije ");
          // Both bounds are inclusive and compare whole days, because the pickers are formatted as
          // yyyy-MM-dd.
          queryString3.Append("WHERE fstatus > -1 AND tec_tl_datum_tecajne_liste >= '" + sVrDatum + "' AND tec_tl_datum_tecajne_liste <= '" + sVrDatum2 + "' ");
          queryString3.Append("ORDER BY datum_i_vrijeme_transakcije ");

          dta = _dbHelper.ExecuteDataTable(queryString3.ToString(), out sMsgError);
        }
      }
      else
      {
        // Unknown mode: reuse the fallback branch of ShowFormFisk and skip binding, so the
        // previous rows stay in the grid.
        ShowFormFisk("??");
        return;
      }
      // A query error is only reported in the label; the grid is still bound to whatever table was
      // returned.
      if (sMsgError.Length > 0)
      {
        lblMessage.Text = "ERROR - " + sMsgError;
      }

      // Only the designer columns are shown; each takes its value from the table column named in
      // its DataPropertyName, and the extra selected columns stay hidden.
      DATA_GRID_RACUNI.AutoGenerateColumns = false;
      DATA_GRID_RACUNI.DataSource = dta;
      DATA_GRID_RACUNI.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
      Cursor.Current = Cursors.Default;
    }

    private void cmbIzbornik_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (bDisableEvent)
        return;
      // Texts shorter than two characters are used whole, so an empty or one-letter text falls
      // through to ShowFormFisk's unknown-choice branch.
      sDo = cmbIzbornik.Text.Length >= 2 ? cmbIzbornik.Text.Substring(0, 2) : cmbIzbornik.Text;
      ShowFormFisk(sDo);
      // Only the unfiscalized view loads at once; "TR" and "PR" wait for PRIKAŽI so the user can
      // pick dates first.
      if (sDo == "NE")
      {
        LoadTrans(sDo);
      }
    }

    /// <summary>
    /// Re-applies the layout for the current mode after the date drop-down closes, without
    /// querying; PRIKAŽI performs the load.
    /// </summary>
    private void dtDatumObrade_CloseUp(object sender, EventArgs e)
    {
      sDo = cmbIzbornik.Text.Length >= 2 ? cmbIzbornik.Text.Substring(0, 2) : cmbIzbornik.Text;
      ShowFormFisk(sDo);
    }

    private void btnPrikazi_Click(object sender, EventArgs e)
    {
      sDo = cmbIzbornik.Text.Length >= 2 ? cmbIzbornik.Text.Substring(0, 2) : cmbIzbornik.Text;
      LoadTrans(sDo);
    }

    /// <summary>
    /// Numbers the row headers 1, 2, 3… after every rebind, because numbers from a previous table
    /// would no longer match.
    /// </summary>
    private void DATA_GRID_RACUNI_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
    {
      foreach (DataGridViewRow row in DATA_GRID_RACUNI.Rows)
      {
        row.HeaderCell.Value = (row.Index + 1).ToString();
      }
    }

    /// <summary>
    /// Queues a fiscalization request for each valid row of the grid's current table, then closes
    /// the form. AppState.bActiv stays true for the whole batch and is cleared once the form is
    /// closed.
    /// </summary>
    private void btnFiskaliziraj_Click(object sender, EventArgs e)
    {
      AppState.bActiv = true;
      //Just CLEAN old files in IN dir no msg
      string sMsgError = "";
      // Every file already in the input directory is deleted first; failures are only written to
      // sMsgError and do not stop the batch.
      foreach (string sFiles in System.IO.Directory.GetFiles(AppState.sInDir))
      {
        AppUtilities.TryToDelete(sFiles, out sMsgError);
      }

      lblDatum.Visible = false; dtDatumObrade.Visible = false;
      btnFiskaliziraj.Visible = false; cmbIzbornik.Text = "";
      cmbIzbornik.Refresh();
      DataTable dt = (DataTable)DATA_GRID_RACUNI.DataSource;

      // Walks the rows backwards; with the "NE" query's newest-first order, this submits the
      // oldest transaction first.
      for (int i = dt.Rows.Count - 1; i >= 0; i--)
      {
        int iFStatus = 0, iFsStatus = 0, iFirac = 0, iFsRac = 0;
        string sType = "", sPrefix = "", serijski_broj = "", datum_i_vrijeme_transakcije = "", sY = "", foib_cert = "", foib_oper = "";
        bool bErr = false;
        DataRow row = dt.Rows[i];
        serijski_broj = row["serijski_broj"].ToString().Trim();
        // The format puts the four-digit year at character index 6, so Substring(6, 4) yields the
        // year that is appended to the request key.
        datum_i_vrijeme_transakcije = string.Format("{0:dd.MM.yyyyTHH:mm:ss}", row["datum_i_vrijeme_transakcije"]);
        sY = datum_i_vrijeme_transakcije.Substring(6, 4);
        // A bool column converts to the text "True", so only storno rows get type "S" and are
        // checked for a storno receipt number.
        if (row["status_storna"].ToString() == "True") { sType = "S"; } else { sType = ""; };
        foib_cert = row["foib_cert"].ToString().Trim();
        foib_oper = row["foib_oper"].ToString().Trim();
        iFStatus = int.Parse(row["fstatus"].ToString());
        iFsStatus = int.Parse(row["fsstat"].ToString());
        iFirac = int.Parse(row["firac"].ToString());
        iFsRac = int.Parse(row["fisrac"].ToString());

        sPrefix = ExchangeTransactions.Left(serijski_broj, 2);
        // Only serial numbers starting with "O0" or "P0" are accepted. Each failed check shows its
        // message for five seconds on the UI thread and marks the row. Later checks still run, so
        // one row can show several messages in turn.
        if (sPrefix != "O0" && sPrefix != "P0")
        {
          lblMessage.Text = "ERROR - samo transakcije otkupa i prodaje: " + serijski_broj;
          lblMessage.Refresh();
          Thread.Sleep(5000);
          bErr = true;
        }
        if (RegistryConfig.oib != foib_cert)
        {
          lblMessage.Text = "ERROR - " + serijski_broj + " OIB cert. = " + RegistryConfig.oib + ", a OIB firme = " + foib_cert;
          lblMessage.Refresh();
          Thread.Sleep(5000);
          bErr = true;
        }
        // The operator OIB is checked only for a length of exactly 11 characters.
        if (foib_oper.Length != 11)
        {
          lblMessage.Text = "ERROR - OIB djelatnika = " + foib_oper;
          lblMessage.Refresh();
          Thread.Sleep(5000);
          bErr = true;
        }
        if (iFirac == 0)
        {
          lblMessage.Text = "ERROR - fiskalni račun ne može biti jednak nuli";
          lblMessage.Refresh();
          Thread.Sleep(5000);
          bErr = true;
        }
        if (iFsRac == 0 && sType == "S")
        {
          lblMessage.Text = "ERROR - fiskalni račun storna ne može biti jednak nuli";
          lblMessage.Refresh();
          Thread.Sleep(5000);
          bErr = true;
        }
        if (!bErr)
        {
          // The main request is queued when the receipt number is positive and the main status is
          // 0 to 3. A storno row can produce both this request and the one below.
          if (iFirac > 0 && (iFStatus > -1 && iFStatus < 4))
          {
            // The key is the serial number plus the year, and the detail is the serial number plus
            // the timestamp; the status text names the matching XCHANGE….in file.
            ExchangeTransactions.TrcLogIn("DXCH", serijski_broj + sY, serijski_broj + datum_i_vrijeme_transakcije);
            lblMessage.Text = "OK - create zahtjev za fiskalizaciju: XCHANGE" + serijski_broj + sY + ".in";
            lblMessage.Refresh();
            Thread.Sleep(100);
          }
          // The storno request uses the same key and detail with an "S" appended, so it does not
          // collide with the main request for the same transaction.
          if (iFsRac > 0 && sType == "S" && iFsStatus < 4)
          {
            ExchangeTransactions.TrcLogIn("DXCH", serijski_broj + sY + "S", serijski_broj + datum_i_vrijeme_transakcije + "S");
            lblMessage.Text = "OK - create zahtjev storna za fiskalizaciju: XCHANGE" + serijski_broj + sY + "S.in";
            lblMessage.Refresh();
            Thread.Sleep(100);
          }
        }
      }
      Close();
      AppState.bActiv = false;
      // The relative path is resolved against the current working directory, and the status
      // program is started only if it exists there.
      if (File.Exists("RStatus.exe"))
      {
        Process.Start("RStatus.exe");
      }
    }

    /// <summary>
    /// Print() raises BeginPrint once and then PrintPage until a page reports no more pages; the
    /// grid's current rows and column widths are what get printed.
    /// </summary>
    private void btnIspis_Click(object sender, EventArgs e)
    {
      var dialog = new PrintDialog();
      dialog.Document = printDocument1;
      dialog.UseEXDialog = true;
      if (DialogResult.OK == dialog.ShowDialog())
      {
        printDocument1.DocumentName = "Ispis fiskalnih transakcija za period";
        printDocument1.Print();
      }
    }
    #region Print grid
    /// <summary>
    /// Prepares one print job: builds the title, sets landscape and margins (in hundredths of an
    /// inch), and resets all paging state so a repeated print starts from row 0.
    /// </summary>
    private void printDocument1_BeginPrint(System.Object sender,
      System.Drawing.Printing.PrintEventArgs e)
    {
      StringBuilder sb1 = new StringBuilder("TRANSAKCIJE MJENJAČNICE OD: ");
      // The pickers use the dd.MM.yyyy format, which is exactly 10 characters, so Substring(0, 10)
      // takes the whole date.
      sb1.Append(dtOd.Text.Substring(0, 10) + " DO ");
      sb1.Append(dtDo.Text.Substring(0, 10));
      sb1.Append(" - " + PageLayoutSettings.CompanyName);
      sNaslov = sb1.ToString();

      iPage = 0;
      try
      {
        printDocument1.DefaultPageSettings.Landscape = true;
        printDocument1.DefaultPageSettings.Margins.Left = 30;
        printDocument1.DefaultPageSettings.Margins.Right = 20;
        printDocument1.DefaultPageSettings.Margins.Top = 50;
        printDocument1.DefaultPageSettings.Margins.Bottom = 40;

        strFormat = new StringFormat();
        strFormat.Alignment = StringAlignment.Near;
        strFormat.LineAlignment = StringAlignment.Center;
        strFormat.Trimming = StringTrimming.EllipsisCharacter;

        arrColumnLefts.Clear();
        arrColumnWidths.Clear();
        iCellHeight = 0;
        iHeaderHeight = 0;
        iRow = 0;
        bFirstPage = true;
        bNewPage = true;

        // Calculating Total Widths
        iTotalWidth = 0;
        foreach (DataGridViewColumn dgvGridCol in DATA_GRID_RACUNI.Columns)
        {
          if (dgvGridCol.InheritedStyle.Font == null) { dgvGridCol.DefaultCellStyle.Font = DATA_GRID_RACUNI.DefaultCellStyle.Font; }   // Mono leaves the column's inherited font empty
          iTotalWidth += dgvGridCol.Width;
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }
    /// <summary>
    /// Draws one page and returns; the row index, page number and column layout in the fields carry
    /// over to the next call for the same job.
    /// </summary>
    private void printDocument1_PrintPage(System.Object sender,
      System.Drawing.Printing.PrintPageEventArgs e)
    {
      try
      {
        //Set the left margin
        int iLeftMargin = e.MarginBounds.Left;
        //Set the top margin
        int iTopMargin = e.MarginBounds.Top;
        //Whether more pages have to print or not
        bool bMorePagesToPrint = false;
        int iTmpWidth = 0;

        //For the first page to print set the cell widths
        if (bFirstPage == true)
        {
          foreach (DataGridViewColumn GridCol in DATA_GRID_RACUNI.Columns)
          {
            // Simplifies to the column width times the printable width divided by the total width,
            // rounded down. Example: a 200-pixel column in a 1290-pixel grid on a 1000-unit-wide
            // page becomes floor(155.04) = 155.
            iTmpWidth = (int)Math.Floor((double)GridCol.Width /
                           iTotalWidth * iTotalWidth * ((double)e.MarginBounds.Width /
                           iTotalWidth));

            // The header row is as tall as the tallest wrapped header text, plus 11 units of
            // padding.
            iHeaderHeight = Math.Max(iHeaderHeight, (int)(e.Graphics.MeasureString(GridCol.HeaderText,
                        GridCol.InheritedStyle.Font, iTmpWidth).Height) + 11);

            // Save width and height of headers
            arrColumnLefts.Add(iLeftMargin);
            arrColumnWidths.Add(iTmpWidth);
            iLeftMargin += iTmpWidth;
          }
        }
        //Loop till all the grid rows not get printed
        while (iRow <= DATA_GRID_RACUNI.Rows.Count - 1)
        {
          DataGridViewRow GridRow = DATA_GRID_RACUNI.Rows[iRow];
          //Set the cell height
          iCellHeight = GridRow.Height + 5;
          int iCount = 0;
          //Check whether the current page settings allows more rows to print
          if (iTopMargin + iCellHeight >= e.MarginBounds.Height + e.MarginBounds.Top)
          {
            // The row that does not fit is not counted, so it becomes the first row of the next
            // page. Column positions from the first page are kept, because bFirstPage is now
            // false.
            bNewPage = true;
            bFirstPage = false;
            bMorePagesToPrint = true;
            break;
          }
          else
          {
            if (bNewPage)
            {
              // Draw Header
              Font fBold = new Font(DATA_GRID_RACUNI.Font, FontStyle.Bold);
              // The title and page line sit just above the top margin, 13 units higher than their
              // measured height, so the table can start at the margin itself.
              e.Graphics.DrawString(sNaslov, fBold, Brushes.Black, e.MarginBounds.Left, e.MarginBounds.Top -
                        e.Graphics.MeasureString(sNaslov, fBold,
                        e.MarginBounds.Width).Height - 13);

              // Draw Page number
              iPage += 1;

              // The page line also carries the time of printing, so it differs between jobs.
              string sPageNumber = "Stranica: " + iPage.ToString() + " / " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToShortTimeString();

              e.Graphics.DrawString(sPageNumber, fBold, Brushes.Black, e.MarginBounds.Left + (e.MarginBounds.Width
                        - e.Graphics.MeasureString(sPageNumber, fBold, e.MarginBounds.Width).Width), e.MarginBounds.Top -
                        e.Graphics.MeasureString(sNaslov, fBold, e.MarginBounds.Width).Height - 13);
              fBold.Dispose();

              //Draw Columns
              iTopMargin = e.MarginBounds.Top;
              foreach (DataGridViewColumn GridCol in DATA_GRID_RACUNI.Columns)
              {
                e.Graphics.FillRectangle(Brushes.LightGray,
                    new Rectangle((int)arrColumnLefts[iCount], iTopMargin,
                    (int)arrColumnWidths[iCount], iHeaderHeight));

                e.Graphics.DrawRectangle(Pens.Black,
                    new Rectangle((int)arrColumnLefts[iCount], iTopMargin,
                    (int)arrColumnWidths[iCount], iHeaderHeight));

                using (SolidBrush brush = new SolidBrush(GridCol.InheritedStyle.ForeColor))
                e.Graphics.DrawString(GridCol.HeaderText,
                    GridCol.InheritedStyle.Font, brush,
                    new RectangleF((int)arrColumnLefts[iCount], iTopMargin,
                    (int)arrColumnWidths[iCount], iHeaderHeight), strFormat);
                iCount++;
              }
              bNewPage = false;
              iTopMargin += iHeaderHeight;
            }
            iCount = 0;
            //Draw Columns Contents
            foreach (DataGridViewCell Cel in GridRow.Cells)
            {
              if (Cel.Value != null)
              {
                // Decimal cells, such as the amount column, are right-aligned. strFormat is
                // shared, so the alignment is set for every cell, not only for decimals.
                if (Cel.ValueType.ToString() == "System.Decimal")
                {
                  strFormat.Alignment = StringAlignment.Far;
                }
                else
                {
                  strFormat.Alignment = StringAlignment.Near;
                }
                using (SolidBrush brush = new SolidBrush(Cel.InheritedStyle.ForeColor))
                e.Graphics.DrawString(Cel.FormattedValue.ToString(),
                        Cel.InheritedStyle.Font, brush,
                        new RectangleF((int)arrColumnLefts[iCount], iTopMargin,
                        (int)arrColumnWidths[iCount], iCellHeight), strFormat);
              }
              //Drawing Cells Borders
              e.Graphics.DrawRectangle(Pens.Black, new Rectangle((int)arrColumnLefts[iCount],
                      iTopMargin, (int)arrColumnWidths[iCount], iCellHeight));
              iCount++;
            }
          }
          iRow++;
          iTopMargin += iCellHeight;
        }

        //If more lines exist, print another page.
        if (bMorePagesToPrint)
          e.HasMorePages = true;
        else
          e.HasMorePages = false;
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    #endregion
    /// <summary>
    /// Sends an echo request through TlsSoap, reporting the round-trip time and either the server's
    /// error code and message or the echoed text. The button stays disabled until the call returns.
    /// </summary>
    private void Echo_Server_Click(object sender, EventArgs e)
    {
      Echo_Server.Enabled = false;
      TlsSoap TS = new TlsSoap();
      AppState.bSnimanje = true;
      AppState.bParseID = false;
      AppState.sIdMessage = "";
      Cursor.Current = Cursors.WaitCursor;


      Stopwatch stopwatch = new Stopwatch();
      stopwatch.Start();
      XmlDocument docXMLCis = TS.PosaljiEcho("Echo servera porezne uprave je ok");
      stopwatch.Stop();
      // Elapsed.Seconds is the seconds component only, so 1.234 s shows as "1.234", while a call
      // over a minute would show only the leftover seconds.
      string sT = string.Format("Odziv: {0}.{1:000} [ss.msec] ", stopwatch.Elapsed.Seconds, stopwatch.Elapsed.Milliseconds);
      if (docXMLCis != null)
      {
        string sErrMessage = "";
        // After PXml reports a match, the text between the tags is read from XmlCursor.sMid; the
        // error message is looked up only when an error code exists.
        if (AppUtilities.PXml(docXMLCis.InnerXml, "<tns:SifraGreske>", "</tns:SifraGreske>", "", "", 0))
        {
          string sSifraGr = XmlCursor.sMid;
          if (AppUtilities.PXml(docXMLCis.InnerXml, "<tns:PorukaGreske>", "</tns:PorukaGreske>", "", "", 0))
          {
            sErrMessage = XmlCursor.sMid;
          }
          LanneLix.Fiscal.MiscHelpers.TrcLog(sSifraGr, sErrMessage);
          lblMessage.Text = sT;
          MessageBox.Show(sSifraGr + sErrMessage);
        }
        else
        {
          // A reply without an error code is logged in full under "D800", and its text content is
          // shown with the timing.
          LanneLix.Fiscal.MiscHelpers.TrcLog("D800", docXMLCis.InnerXml);
          lblMessage.Text = docXMLCis.InnerText + "-> " + sT;
        }

      }
      else
      {
        // A null reply is logged as "D999" with a generic "unknown error" text.
        string sErrMessage = "Greška nije poznata..";
        LanneLix.Fiscal.MiscHelpers.TrcLog("D999", sErrMessage);
        lblMessage.Text = sT;
        MessageBox.Show(sErrMessage);
      }
      Cursor.Current = Cursors.Default;
      Echo_Server.Enabled = true;
    }

    /// <summary>
    /// Disposes designer-created components such as the timer along with the form.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XCHANGE_RACUNI));
      this.DATA_GRID_RACUNI = new System.Windows.Forms.DataGridView();
      this.serijski_broj = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.tec_tl_datum_tecajne_liste = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.datum_i_vrijeme_transakcije = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.iznos_u_kunama = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.fiblag = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.fstatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.firac = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.fmd = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.fjed = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.fsstat = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.fisrac = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.fsmd = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.fsjed = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.Echo_Server = new System.Windows.Forms.Button();
      this.btnPrikazi = new System.Windows.Forms.Button();
      this.btnIspis = new System.Windows.Forms.Button();
      this.lblDo = new System.Windows.Forms.Label();
      this.dtDo = new System.Windows.Forms.DateTimePicker();
      this.dtOd = new System.Windows.Forms.DateTimePicker();
      this.lblOd = new System.Windows.Forms.Label();
      this.btnFiskaliziraj = new System.Windows.Forms.Button();
      this.lblDatum = new System.Windows.Forms.Label();
      this.lblMessage = new System.Windows.Forms.Label();
      this.dtDatumObrade = new System.Windows.Forms.DateTimePicker();
      this.cmbIzbornik = new System.Windows.Forms.ComboBox();
      this.timer1 = new System.Windows.Forms.Timer(this.components);
      this.printDocument1 = new System.Drawing.Printing.PrintDocument();
      ((System.ComponentModel.ISupportInitialize)(this.DATA_GRID_RACUNI)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.SuspendLayout();
      // 
      // DATA_GRID_RACUNI
      // 
      this.DATA_GRID_RACUNI.AllowUserToAddRows = false;
      this.DATA_GRID_RACUNI.AllowUserToDeleteRows = false;
      this.DATA_GRID_RACUNI.AllowUserToOrderColumns = true;
      this.DATA_GRID_RACUNI.BackgroundColor = System.Drawing.Color.Ivory;
      this.DATA_GRID_RACUNI.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.DATA_GRID_RACUNI.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.serijski_broj,
            this.tec_tl_datum_tecajne_liste,
            this.datum_i_vrijeme_transakcije,
            this.iznos_u_kunama,
            this.fiblag,
            this.fstatus,
            this.firac,
            this.fmd,
            this.fjed,
            this.fsstat,
            this.fisrac,
            this.fsmd,
            this.fsjed});
      this.DATA_GRID_RACUNI.Dock = System.Windows.Forms.DockStyle.Fill;
      this.DATA_GRID_RACUNI.Location = new System.Drawing.Point(0, 0);
      this.DATA_GRID_RACUNI.Name = "DATA_GRID_RACUNI";
      this.DATA_GRID_RACUNI.ReadOnly = true;
      this.DATA_GRID_RACUNI.Size = new System.Drawing.Size(965, 452);
      this.DATA_GRID_RACUNI.TabIndex = 0;
      this.DATA_GRID_RACUNI.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.DATA_GRID_RACUNI_DataBindingComplete);
      // 
      // serijski_broj
      // 
      this.serijski_broj.DataPropertyName = "serijski_broj";
      this.serijski_broj.HeaderText = "Transakcija";
      this.serijski_broj.Name = "serijski_broj";
      this.serijski_broj.ReadOnly = true;
      this.serijski_broj.Width = 95;
      // 
      // tec_tl_datum_tecajne_liste
      // 
      this.tec_tl_datum_tecajne_liste.DataPropertyName = "tec_tl_datum_tecajne_liste";
      dataGridViewCellStyle1.Format = "dd.MM.yyyy";
      this.tec_tl_datum_tecajne_liste.DefaultCellStyle = dataGridViewCellStyle1;
      this.tec_tl_datum_tecajne_liste.HeaderText = "Datum";
      this.tec_tl_datum_tecajne_liste.Name = "tec_tl_datum_tecajne_liste";
      this.tec_tl_datum_tecajne_liste.ReadOnly = true;
      this.tec_tl_datum_tecajne_liste.Width = 80;
      // 
      // datum_i_vrijeme_transakcije
      // 
      this.datum_i_vrijeme_transakcije.DataPropertyName = "datum_i_vrijeme_transakcije";
      dataGridViewCellStyle2.Format = "HH:mm";
      this.datum_i_vrijeme_transakcije.DefaultCellStyle = dataGridViewCellStyle2;
      this.datum_i_vrijeme_transakcije.HeaderText = "Vrijeme";
      this.datum_i_vrijeme_transakcije.Name = "datum_i_vrijeme_transakcije";
      this.datum_i_vrijeme_transakcije.ReadOnly = true;
      this.datum_i_vrijeme_transakcije.Width = 40;
      // 
      // iznos_u_kunama
      // 
      this.iznos_u_kunama.DataPropertyName = "iznos_u_kunama";
      dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
      dataGridViewCellStyle3.Format = "0.00";
      this.iznos_u_kunama.DefaultCellStyle = dataGridViewCellStyle3;
      this.iznos_u_kunama.HeaderText = "U kunama";
      this.iznos_u_kunama.Name = "iznos_u_kunama";
      this.iznos_u_kunama.ReadOnly = true;
      this.iznos_u_kunama.Width = 70;
      // 
      // fiblag
      // 
      this.fiblag.DataPropertyName = "fiblag";
      this.fiblag.HeaderText = "BL";
      this.fiblag.Name = "fiblag";
      this.fiblag.ReadOnly = true;
      this.fiblag.Width = 25;
      // 
      // fstatus
      // 
      this.fstatus.DataPropertyName = "fstatus";
      this.fstatus.HeaderText = "S";
      this.fstatus.Name = "fstatus";
      this.fstatus.ReadOnly = true;
      this.fstatus.Width = 20;
      // 
      // firac
      // 
      this.firac.DataPropertyName = "firac";
      this.firac.HeaderText = "Račun";
      this.firac.Name = "firac";
      this.firac.ReadOnly = true;
      this.firac.Width = 50;
      // 
      // fmd
      // 
      this.fmd.DataPropertyName = "fmd";
      this.fmd.HeaderText = "ZKI";
      this.fmd.Name = "fmd";
      this.fmd.ReadOnly = true;
      this.fmd.Width = 200;
      // 
      // fjed
      // 
      this.fjed.DataPropertyName = "fjed";
      this.fjed.HeaderText = "JIR";
      this.fjed.Name = "fjed";
      this.fjed.ReadOnly = true;
      this.fjed.Width = 220;
      // 
      // fsstat
      // 
      this.fsstat.DataPropertyName = "fsstat";
      this.fsstat.HeaderText = "SS";
      this.fsstat.Name = "fsstat";
      this.fsstat.ReadOnly = true;
      this.fsstat.Width = 20;
      // 
      // fisrac
      // 
      this.fisrac.DataPropertyName = "fisrac";
      this.fisrac.HeaderText = "Račun storna";
      this.fisrac.Name = "fisrac";
      this.fisrac.ReadOnly = true;
      this.fisrac.Width = 50;
      // 
      // fsmd
      // 
      this.fsmd.DataPropertyName = "fsmd";
      this.fsmd.HeaderText = "ZKI storna";
      this.fsmd.Name = "fsmd";
      this.fsmd.ReadOnly = true;
      this.fsmd.Width = 200;
      // 
      // fsjed
      // 
      this.fsjed.DataPropertyName = "fsjed";
      this.fsjed.HeaderText = "JIR storna";
      this.fsjed.Name = "fsjed";
      this.fsjed.ReadOnly = true;
      this.fsjed.Width = 220;
      // 
      // splitContainer1
      // 
      this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer1.Location = new System.Drawing.Point(0, 0);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.BackColor = System.Drawing.Color.LightYellow;
      this.splitContainer1.Panel1.Controls.Add(this.Echo_Server);
      this.splitContainer1.Panel1.Controls.Add(this.btnPrikazi);
      this.splitContainer1.Panel1.Controls.Add(this.btnIspis);
      this.splitContainer1.Panel1.Controls.Add(this.lblDo);
      this.splitContainer1.Panel1.Controls.Add(this.dtDo);
      this.splitContainer1.Panel1.Controls.Add(this.dtOd);
      this.splitContainer1.Panel1.Controls.Add(this.lblOd);
      this.splitContainer1.Panel1.Controls.Add(this.btnFiskaliziraj);
      this.splitContainer1.Panel1.Controls.Add(this.lblDatum);
      this.splitContainer1.Panel1.Controls.Add(this.lblMessage);
      this.splitContainer1.Panel1.Controls.Add(this.dtDatumObrade);
      this.splitContainer1.Panel1.Controls.Add(this.cmbIzbornik);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.DATA_GRID_RACUNI);
      this.splitContainer1.Size = new System.Drawing.Size(965, 510);
      this.splitContainer1.SplitterDistance = 54;
      this.splitContainer1.TabIndex = 0;
      // 
      // Echo_Server
      // 
      this.Echo_Server.Location = new System.Drawing.Point(692, 27);
      this.Echo_Server.Name = "Echo_Server";
      this.Echo_Server.Size = new System.Drawing.Size(136, 24);
      this.Echo_Server.TabIndex = 266;
      this.Echo_Server.Text = "Echo odziv Servera PU";
      this.Echo_Server.UseVisualStyleBackColor = true;
      this.Echo_Server.Click += new System.EventHandler(this.Echo_Server_Click);
      // 
      // btnPrikazi
      // 
      this.btnPrikazi.Location = new System.Drawing.Point(234, 29);
      this.btnPrikazi.Name = "btnPrikazi";
      this.btnPrikazi.Size = new System.Drawing.Size(69, 22);
      this.btnPrikazi.TabIndex = 265;
      this.btnPrikazi.Text = "PRIKAŽI";
      this.btnPrikazi.UseVisualStyleBackColor = true;
      this.btnPrikazi.Click += new System.EventHandler(this.btnPrikazi_Click);
      // 
      // btnIspis
      // 
      this.btnIspis.Location = new System.Drawing.Point(606, 28);
      this.btnIspis.Name = "btnIspis";
      this.btnIspis.Size = new System.Drawing.Size(69, 22);
      this.btnIspis.TabIndex = 264;
      this.btnIspis.Text = "ISPIŠI";
      this.btnIspis.UseVisualStyleBackColor = true;
      this.btnIspis.Click += new System.EventHandler(this.btnIspis_Click);
      // 
      // lblDo
      // 
      this.lblDo.AutoSize = true;
      this.lblDo.Location = new System.Drawing.Point(466, 33);
      this.lblDo.Name = "lblDo";
      this.lblDo.Size = new System.Drawing.Size(19, 13);
      this.lblDo.TabIndex = 263;
      this.lblDo.Text = "do";
      // 
      // dtDo
      // 
      this.dtDo.CustomFormat = "dd.MM.yyyy";
      this.dtDo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.dtDo.Location = new System.Drawing.Point(488, 29);
      this.dtDo.MaxDate = new System.DateTime(2100, 12, 31, 0, 0, 0, 0);
      this.dtDo.MinDate = new System.DateTime(2015, 1, 1, 0, 0, 0, 0);
      this.dtDo.Name = "dtDo";
      this.dtDo.Size = new System.Drawing.Size(101, 20);
      this.dtDo.TabIndex = 262;
      // 
      // dtOd
      // 
      this.dtOd.CustomFormat = "dd.MM.yyyy";
      this.dtOd.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.dtOd.Location = new System.Drawing.Point(365, 29);
      this.dtOd.MaxDate = new System.DateTime(2100, 12, 31, 0, 0, 0, 0);
      this.dtOd.MinDate = new System.DateTime(2015, 1, 1, 0, 0, 0, 0);
      this.dtOd.Name = "dtOd";
      this.dtOd.Size = new System.Drawing.Size(99, 20);
      this.dtOd.TabIndex = 261;
      // 
      // lblOd
      // 
      this.lblOd.AutoSize = true;
      this.lblOd.Location = new System.Drawing.Point(310, 33);
      this.lblOd.Name = "lblOd";
      this.lblOd.Size = new System.Drawing.Size(56, 13);
      this.lblOd.TabIndex = 260;
      this.lblOd.Text = "Datum od:";
      // 
      // btnFiskaliziraj
      // 
      this.btnFiskaliziraj.BackColor = System.Drawing.Color.Transparent;
      this.btnFiskaliziraj.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.btnFiskaliziraj.ForeColor = System.Drawing.Color.Tomato;
      this.btnFiskaliziraj.Location = new System.Drawing.Point(841, 27);
      this.btnFiskaliziraj.Name = "btnFiskaliziraj";
      this.btnFiskaliziraj.Size = new System.Drawing.Size(117, 24);
      this.btnFiskaliziraj.TabIndex = 259;
      this.btnFiskaliziraj.Text = "Fiskaliziraj sve";
      this.btnFiskaliziraj.UseVisualStyleBackColor = false;
      this.btnFiskaliziraj.Click += new System.EventHandler(this.btnFiskaliziraj_Click);
      // 
      // lblDatum
      // 
      this.lblDatum.AutoSize = true;
      this.lblDatum.Location = new System.Drawing.Point(132, 35);
      this.lblDatum.Name = "lblDatum";
      this.lblDatum.Size = new System.Drawing.Size(52, 13);
      this.lblDatum.TabIndex = 258;
      this.lblDatum.Text = "Za datum";
      // 
      // lblMessage
      // 
      this.lblMessage.BackColor = System.Drawing.SystemColors.Info;
      this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
      this.lblMessage.ForeColor = System.Drawing.Color.Blue;
      this.lblMessage.Location = new System.Drawing.Point(309, 4);
      this.lblMessage.Name = "lblMessage";
      this.lblMessage.Size = new System.Drawing.Size(649, 21);
      this.lblMessage.TabIndex = 257;
      this.lblMessage.Text = "Msg";
      this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // dtDatumObrade
      // 
      this.dtDatumObrade.CustomFormat = "dd.MM.yyyy";
      this.dtDatumObrade.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.dtDatumObrade.Location = new System.Drawing.Point(7, 31);
      this.dtDatumObrade.MaxDate = new System.DateTime(2100, 12, 31, 0, 0, 0, 0);
      this.dtDatumObrade.MinDate = new System.DateTime(2015, 1, 1, 0, 0, 0, 0);
      this.dtDatumObrade.Name = "dtDatumObrade";
      this.dtDatumObrade.Size = new System.Drawing.Size(121, 20);
      this.dtDatumObrade.TabIndex = 250;
      this.dtDatumObrade.CloseUp += new System.EventHandler(this.dtDatumObrade_CloseUp);
      // 
      // cmbIzbornik
      // 
      this.cmbIzbornik.FormattingEnabled = true;
      this.cmbIzbornik.Items.AddRange(new object[] {
            "NEFISKALIZIRANI SVI",
            "TRANSAKCIJE PO DANIMA",
            "PREGLED SVIH TRANSAKCIJA ZA PERIOD",
            "ZAKONU O PRANJU NOVCA PREGLED TRANSAKCIJA"});
      this.cmbIzbornik.Location = new System.Drawing.Point(7, 4);
      this.cmbIzbornik.Name = "cmbIzbornik";
      this.cmbIzbornik.Size = new System.Drawing.Size(296, 21);
      this.cmbIzbornik.TabIndex = 249;
      this.cmbIzbornik.SelectedIndexChanged += new System.EventHandler(this.cmbIzbornik_SelectedIndexChanged);
      // 
      // timer1
      // 
      this.timer1.Interval = 200;
      this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
      // 
      // printDocument1
      // 
      this.printDocument1.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument1_BeginPrint);
      this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
      // 
      // XCHANGE_RACUNI
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(965, 510);
      this.Controls.Add(this.splitContainer1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "XCHANGE_RACUNI";
      this.Text = "Fiskalizacija transakcija otkupa i prodaje mjenjačnice";
      this.Load += new System.EventHandler(this.XCHANGE_RACUNI_Load);
      ((System.ComponentModel.ISupportInitialize)(this.DATA_GRID_RACUNI)).EndInit();
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel1.PerformLayout();
      this.splitContainer1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #endregion

  }
}
