/*
 * Shows a DataTable in a read-only grid for review and prints it as a paged table. On load, the
 * table's columns can be renamed and given display formats from comma-separated name=value
 * strings, and string cells are trimmed before the grid binds to the table. Printing runs through
 * PrintDocument events: BeginPrint resets the paging state and sums the grid's column widths. Each
 * PrintPage call then scales those widths to the page once, draws the page header and column
 * headings on each new page, and prints rows from iRow until the next one would not fit. Callers
 * set the public fields before showing the form.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Linq;
using System.Data;

namespace LanneLix
{
    public class PrintGView : System.Windows.Forms.Form
    {
        #region Declarations
        private Button btnPrint;
        private Button btnOdustani;
        private System.ComponentModel.IContainer components;
        private StringFormat strFormat; //holds text format information
        /// <summary>
        /// Filled on the first PrintPage call and reused for all later pages; both lists hold one
        /// int per grid column in Columns order.
        /// </summary>
        private ArrayList arrColumnLefts = new ArrayList();//holds column boundaries
        private ArrayList arrColumnWidths = new ArrayList();//holds column widths
        private int iCellHeight = 0; //holds height of datagrid cells
        private int iTotalWidth;//total width of all columns in DATA_GRID_PRN
        /// <summary>
        /// Kept between PrintPage calls, so each new page resumes at the first row that did not fit
        /// on the previous one.
        /// </summary>
        private int iRow = 0;//current row on DATA_GRID_PRN
        private bool bFirstPage = true;//used to check whether we are printing 
        //first page or not as we have to print headers
        private bool bNewPage = true;//used to check whether we need a new page or not
        private int iHeaderHeight = 0;
        private string sDatum = string.Empty;
        private string sStrana = string.Empty;
        private int iPage = 0;
        /// <summary>
        /// Right and bottom edges of the printable area, swapped for landscape; they place the
        /// date, separator line, title band and page number.
        /// </summary>
        private int iPrinterRight, iPrinterBottom;
        public bool bLandScape = false;
        public DataTable dtp = new DataTable();
        /// <summary>
        /// Holds "old=new" pairs separated by commas, e.g. "a=Name,b=Price". Names are matched as
        /// written, without trimming, and each old name must exist in dtp.
        /// </summary>
        public string sRenameColumn = string.Empty;
        /// <summary>
        /// Uses the same name=format layout and is applied to grid columns after renaming, so it
        /// must use the new names. For example, "Iznos=N2" shows that column with two decimals.
        /// </summary>
        public string sSetDecimal = string.Empty;
        public string sNaslov = string.Empty;
        public string sFirma = string.Empty;
        /// <summary>
        /// When false, the gray line under the firm name and date is left out.
        /// </summary>
        public bool bLine = true;
        public int iMarginsLeft = 20;
        public int iMarginsRight = 20;
        public int iMarginsTop = 50;
        public int iMarginsBottom = 40;
        /// <summary>
        /// Font size in points of the centered title.
        /// </summary>
        public int iNaslovH = 12;
        private DataGridView DATA_GRID_PRN;
        private PrintDocument printDocument1;
        private SplitContainer splitContainer1;
        #endregion
        public PrintGView()
        {
            InitializeComponent();
        }

        private void PrintGView_Load(object sender, EventArgs e)
        {
            RenameColumns();
            var stringColumns = dtp.Columns.Cast<DataColumn>()
                            .Where(c => c.DataType == typeof(string)).ToArray();

            foreach (DataRow eachRow in dtp.Rows)
            {
                foreach (DataColumn eachCol in stringColumns)
                {
                    // DBNull cells are left as they are; every other value in a string column is
                    // trimmed in place.
                    if (eachRow[eachCol] != DBNull.Value)
                    {
                        eachRow.SetField(eachCol,
                              eachRow.Field<string>(eachCol).Trim());
                    }
                }
            }
            DATA_GRID_PRN.AutoGenerateColumns = true;
            DATA_GRID_PRN.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader;
            DATA_GRID_PRN.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.None;

            DATA_GRID_PRN.AllowUserToOrderColumns = true;
            DATA_GRID_PRN.AllowUserToResizeColumns = true;

            DATA_GRID_PRN.DataSource = dtp;
            DATA_GRID_PRN.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;

            if (sSetDecimal.Length > 0)
            {
                string[] sFormat = sSetDecimal.Split(',');   // columnname=format, columnname1=format1, ...
                int iCount = sFormat.Count();
                for (int i = 0; i < iCount; i++)
                {
                    string[] sForm = sFormat[i].Split('=');
                    if (sForm.Count() >= 2)
                    {
                        // Entries without '=' are skipped, and anything after a second '=' is
                        // ignored. The format also drives Cel.FormattedValue when printing.
                        DATA_GRID_PRN.Columns[sForm[0]].DefaultCellStyle.Format = sForm[1];
                    }
                }
            }
        }

        private void RenameColumns()
        {
            if (sRenameColumn.Length == 0)
            {
                return;
            }
            string[] sRnCol = sRenameColumn.Split(',');
            int iCount = sRnCol.Count();

            for (int i = 0; i < iCount; i++)
            {
                string[] sCol = sRnCol[i].Split('=');
                if (sCol.Count() >= 2)
                {
                    dtp.Columns[sCol[0]].ColumnName = sCol[1];
                }
            }
        }

        private void btnOdustani_Click(object sender, EventArgs e)
        {
            Close();
            Dispose();
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // Captured once per print job, so every page shows the same timestamp.
            sDatum = "  Datum: " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToShortTimeString();

            PrintDialog Pdialog = new PrintDialog();

            Pdialog.Document = printDocument1;
            Pdialog.UseEXDialog = true;

            if (System.Windows.Forms.DialogResult.OK == Pdialog.ShowDialog())
            {
                printDocument1.DocumentName = sNaslov;
                // Print raises BeginPrint once and then PrintPage until HasMorePages is false.
                printDocument1.Print();
            }
        }

        /// <summary>
        /// Resets all paging state, so printing the same form again starts from the first row and
        /// recomputes the column layout.
        /// </summary>
        private void printDocument1_BeginPrint(object sender, PrintEventArgs e)
        {
            iPage = 0;
            try
            {
                printDocument1.DefaultPageSettings.Margins.Left = iMarginsLeft;
                printDocument1.DefaultPageSettings.Margins.Right = iMarginsRight;
                printDocument1.DefaultPageSettings.Margins.Top = iMarginsTop;
                printDocument1.DefaultPageSettings.Margins.Bottom = iMarginsBottom;
                // Margins and orientation are set on DefaultPageSettings before the first page, so
                // e.MarginBounds in PrintPage reflects them.
                printDocument1.DefaultPageSettings.Landscape = bLandScape;

                strFormat = new StringFormat();
                strFormat.Alignment = StringAlignment.Near;
                strFormat.LineAlignment = StringAlignment.Center;
                strFormat.Trimming = StringTrimming.EllipsisCharacter;

                arrColumnLefts.Clear(); arrColumnWidths.Clear();
                iCellHeight = 0; iHeaderHeight = 0; iRow = 0;
                bFirstPage = true; bNewPage = true;

                // Calculating Total Widths
                iTotalWidth = 0;
                foreach (DataGridViewColumn dgGridCol in DATA_GRID_PRN.Columns)
                {
                    if (dgGridCol.InheritedStyle.Font == null) { dgGridCol.DefaultCellStyle.Font = DATA_GRID_PRN.DefaultCellStyle.Font; }   // Mono leaves the column's inherited font empty
                    // Widths are read at print time, so columns the user resized in the grid print
                    // with those proportions.
                    iTotalWidth += dgGridCol.Width;
                }
            }
            catch (Exception ex)
            {
                // The error is only shown; the print job is not cancelled here.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void printDocument1_PrintPage(object sender, PrintPageEventArgs e)
        {
            try
            {
                // In landscape, the right and bottom of PrintableArea are swapped so iPrinterRight
                // and iPrinterBottom follow the turned page.
                RectangleF PrintRect = e.PageSettings.PrintableArea;
                if (bLandScape)
                {
                    iPrinterRight = (int)PrintRect.Bottom;
                    iPrinterBottom = (int)PrintRect.Right;
                }
                else
                {
                    iPrinterRight = (int)PrintRect.Right;
                    iPrinterBottom = (int)PrintRect.Bottom;
                }

                // Declare some varaibles.
                int iLeftMargin = e.MarginBounds.Left;
                int iTopMargin = e.MarginBounds.Top;
                bool bMorePagesToPrint = false;
                int iTmpWidth = 0;

                //BOF set column widths
                if (bFirstPage)
                {
                    // This runs only on the first page. Each column gets a share of the margin
                    // width in proportion to its grid width, floored to whole units. With grid
                    // widths 100 and 300 (total 400) and a margin width of 800, the columns get
                    // 200 and 600.
                    foreach (DataGridViewColumn GridCol in DATA_GRID_PRN.Columns)
                    {
                        // Dividing and multiplying by iTotalWidth leaves the column width
                        // unchanged apart from rounding.
                        double fDouble = (double)GridCol.Width / iTotalWidth * iTotalWidth;
                        iTmpWidth = (int)Math.Floor(fDouble * ((double)e.MarginBounds.Width / iTotalWidth));
                        // The heading row is as tall as the tallest wrapped heading text at its
                        // printed width, plus 6.
                        iHeaderHeight = Math.Max(iHeaderHeight, (int)(e.Graphics.MeasureString(GridCol.HeaderText,
                                GridCol.InheritedStyle.Font, iTmpWidth).Height) + 6);
                        arrColumnLefts.Add(iLeftMargin);
                        arrColumnWidths.Add(iTmpWidth);
                        iLeftMargin += iTmpWidth;
                    }
                }

                //EOF set column widths

                //BOF print data rows
                while (iRow <= DATA_GRID_PRN.Rows.Count - 1)
                {
                    DataGridViewRow GridRow = DATA_GRID_PRN.Rows[iRow];
                    // Row height plus 4 of padding.
                    iCellHeight = GridRow.Height + 4;

                    int iCount = 0;
                    // A row that would reach the bottom margin ends this page. bFirstPage turns
                    // false so the column widths are not computed again, and the same iRow is
                    // printed first on the next page.
                    if (iTopMargin + iCellHeight >= e.MarginBounds.Height + e.MarginBounds.Top)
                    {
                        bNewPage = true;
                        bFirstPage = false;
                        bMorePagesToPrint = true;
                        break;
                    }
                    else
                    {
                        // The page header is drawn only when the first row that fits is reached,
                        // so an empty table prints no header, title or column headings at all.
                        if (bNewPage)
                        {
                            // Declare Document print
                            strFormat = new StringFormat();
                            strFormat.Alignment = StringAlignment.Near;
                            Font fArial = new Font("Arial", 7, FontStyle.Regular);
                            // Firm name at the top left; the date is right-aligned against
                            // iPrinterRight with a 20-unit inset.
                            e.Graphics.DrawString(sFirma, fArial,
                                    Brushes.Black, 20, 10);
                            strFormat = new StringFormat();
                            strFormat.Alignment = StringAlignment.Far;
                            e.Graphics.DrawString(sDatum, fArial,
                                    Brushes.Black, iPrinterRight - 20, 10, strFormat);
                            fArial.Dispose();
                            if (bLine) e.Graphics.DrawLine(Pens.Gray, new Point(20, 22), new Point(iPrinterRight - 20, 22));
                            // iPage counts the pages drawn in this job; BeginPrint resets it to
                            // zero.
                            iPage++;
                            sStrana = "Stranica: " + iPage.ToString();
                            // The page number reuses the right-aligned format, placed 20 units
                            // above iPrinterBottom.
                            using (Font fItalic = new Font("Arial", 7, FontStyle.Italic))
                            e.Graphics.DrawString(sStrana, fItalic,
                                    Brushes.Black, iPrinterRight - 20, iPrinterBottom - 20, strFormat);
                            strFormat = new StringFormat();
                            strFormat.Alignment = StringAlignment.Center;
                            // The title is centered across the full printable width in a band 20
                            // high starting at 25, independent of the margins.
                            using (Font fNaslov = new Font("Arial", iNaslovH, FontStyle.Regular))
                            e.Graphics.DrawString(sNaslov, fNaslov,
                                    Brushes.Black, new RectangleF(0, 25, iPrinterRight, 20), strFormat);

                            // Column headings sit at the top margin; the default of 50 keeps them
                            // below the title band.
                            iTopMargin = e.MarginBounds.Top;

                            foreach (DataGridViewColumn GridCol in DATA_GRID_PRN.Columns)
                            {
                                // Each heading cell is filled gray and outlined, and its text is
                                // drawn with the column's own font and color in the widths fixed
                                // on the first page.
                                e.Graphics.FillRectangle(Brushes.LightGray,
                                    new Rectangle((int)arrColumnLefts[iCount], iTopMargin,
                                    (int)arrColumnWidths[iCount], iHeaderHeight));

                                e.Graphics.DrawRectangle(Pens.Black, new Rectangle((int)arrColumnLefts[iCount],
                                        iTopMargin, (int)arrColumnWidths[iCount], iHeaderHeight));

                                using (SolidBrush brush = new SolidBrush(GridCol.InheritedStyle.ForeColor))
                                e.Graphics.DrawString(GridCol.HeaderText, GridCol.InheritedStyle.Font,
                                        brush,
                                        new RectangleF((int)arrColumnLefts[iCount], iTopMargin + 2,
                                        (int)arrColumnWidths[iCount], iHeaderHeight), strFormat);
                                iCount++;
                            }
                            bNewPage = false;
                            iTopMargin += iHeaderHeight;
                            // Row cells start from a left-aligned format; the alignment for each
                            // cell is set below.
                            strFormat = new StringFormat();
                            strFormat.Alignment = StringAlignment.Near;
                        }
                        // Cells are matched to arrColumnLefts and arrColumnWidths by position,
                        // since both follow the grid's column order.
                        iCount = 0;
                        //Print Data
                        foreach (DataGridViewCell Cel in GridRow.Cells)
                        {
                            // An empty cell still gets its border, so the grid lines stay
                            // continuous.
                            if (Cel.Value != null)
                            {
                                // Decimal columns are right-aligned; all other types are
                                // left-aligned.
                                if (Cel.ValueType.ToString() == "System.Decimal")
                                {
                                    strFormat.Alignment = StringAlignment.Far;
                                }
                                else strFormat.Alignment = StringAlignment.Near;

                                // FormattedValue applies any format set from sSetDecimal.
                                using (SolidBrush brush = new SolidBrush(Cel.InheritedStyle.ForeColor))
                                e.Graphics.DrawString(Cel.FormattedValue.ToString(), Cel.InheritedStyle.Font,
                                    brush, new RectangleF((int)arrColumnLefts[iCount],
                                    iTopMargin + 1f, (int)(arrColumnWidths[iCount]), iCellHeight),
                                    strFormat);

                            }
                            e.Graphics.DrawRectangle(Pens.Black, new Rectangle((int)arrColumnLefts[iCount],
                                    iTopMargin, (int)arrColumnWidths[iCount], iCellHeight));
                            iCount++;
                        } iRow++; iTopMargin += iCellHeight;
                    } //else
                } //while

                //EOF print data rows

                if (bMorePagesToPrint) e.HasMorePages = true; else e.HasMorePages = false;
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box. HasMorePages keeps its default of false, so
                // printing stops after this page.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposes the designer's component container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintGView));
            this.btnPrint = new Button();
            this.btnOdustani = new Button();
            this.printDocument1 = new System.Drawing.Printing.PrintDocument();
            this.DATA_GRID_PRN = new DataGridView();
            this.splitContainer1 = new SplitContainer();
            ((System.ComponentModel.ISupportInitialize)(this.DATA_GRID_PRN)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnPrint
            // 
            this.btnPrint.Location = new System.Drawing.Point(3, 3);
            this.btnPrint.Name = "btnPrint";
            this.btnPrint.Size = new System.Drawing.Size(75, 23);
            this.btnPrint.TabIndex = 11;
            this.btnPrint.Text = "Printaj";
            this.btnPrint.UseVisualStyleBackColor = true;
            this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
            // 
            // btnOdustani
            // 
            this.btnOdustani.Location = new System.Drawing.Point(798, 3);
            this.btnOdustani.Name = "btnOdustani";
            this.btnOdustani.Size = new System.Drawing.Size(115, 23);
            this.btnOdustani.TabIndex = 12;
            this.btnOdustani.Text = "Odustani od ispisa";
            this.btnOdustani.UseVisualStyleBackColor = true;
            this.btnOdustani.Click += new System.EventHandler(this.btnOdustani_Click);
            // 
            // printDocument1
            // 
            this.printDocument1.BeginPrint += new System.Drawing.Printing.PrintEventHandler(this.printDocument1_BeginPrint);
            this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
            // 
            // DATA_GRID_PRN
            // 
            this.DATA_GRID_PRN.AllowUserToAddRows = false;
            this.DATA_GRID_PRN.AllowUserToDeleteRows = false;
            this.DATA_GRID_PRN.BackgroundColor = System.Drawing.SystemColors.Info;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.TopCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.DATA_GRID_PRN.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.DATA_GRID_PRN.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.DATA_GRID_PRN.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DATA_GRID_PRN.Location = new System.Drawing.Point(0, 0);
            this.DATA_GRID_PRN.Name = "DATA_GRID_PRN";
            this.DATA_GRID_PRN.ReadOnly = true;
            this.DATA_GRID_PRN.RowHeadersVisible = false;
            this.DATA_GRID_PRN.Size = new System.Drawing.Size(913, 437);
            this.DATA_GRID_PRN.TabIndex = 0;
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
            this.splitContainer1.Panel1.Controls.Add(this.DATA_GRID_PRN);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.btnOdustani);
            this.splitContainer1.Panel2.Controls.Add(this.btnPrint);
            this.splitContainer1.Size = new System.Drawing.Size(913, 474);
            this.splitContainer1.SplitterDistance = 437;
            this.splitContainer1.TabIndex = 13;
            // 
            // PrintGView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(913, 474);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrintGView";
            this.Text = "Datagrid print preview";
            this.Load += new System.EventHandler(this.PrintGView_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DATA_GRID_PRN)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
