/*
 * Builds a PDF table report with iTextSharp. Callers describe the columns through addKolom, add
 * one DataTable per data set to pubdtGegevens, set the header texts and pubFileLocation, then call
 * CreatePDFReport. That method creates the folders in the path and writes the header paragraphs.
 * It then writes one table per data set, each with a header row, data rows and a totals row, and a
 * grand-total table when pubdtTotaal has columns. Failures are shown in message boxes, in English
 * or Dutch by pubLanguageCode, while success is recorded in pubListMededelingen. printPDF sends a
 * finished file to a printer through Acrobat Reader.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;

namespace PDFRapport
{
    public class clRapport
    {
        /// <summary>
        /// Each DataTable is one data set, printed as its own table; its cells are looked up by the
        /// VeldNaam of each column definition, so every VeldNaam must exist as a column here.
        /// </summary>
        public List<DataTable> pubdtGegevens = new List<DataTable>();
        /// <summary>
        /// Read only when it has at least one column; then its first row's first cell is printed as
        /// the grand total, so it must hold a row at that point.
        /// </summary>
        public DataTable pubdtTotaal = new DataTable();
        /// <summary>
        /// One row per report column, filled by addKolom; columns appear in the order the rows were
        /// added.
        /// </summary>
        public DataTable pubdtKolommen = new DataTable();

        public List<string> pubListParameters = new List<string>();
        /// <summary>
        /// Success messages; CreatePDFReport adds the written file path here and Program shows the
        /// list joined by newlines.
        /// </summary>
        public List<string> pubListMededelingen = new List<string>();
        /// <summary>
        /// Large font, used only for pubHeaderPage.
        /// </summary>
        public Font pubfontHeadinGroot = FontFactory.GetFont("Helvetica-Bold", 14, Font.BOLD);
        /// <summary>
        /// Used for the report header, the numbered headers, the column headers and the grand-total
        /// table.
        /// </summary>
        public Font pubfontHeading = FontFactory.GetFont("Helvetica-Bold", 10, Font.BOLD);

        // The following structure defines the fields in the report

        public struct pubKolom
        {
            public int Positie;
            public string VeldNaam;
            public string KopNaam;
            /// <summary>
            /// Relative width, passed to SetWidths and scaled to pubTabelTotalWidth: widths 10 and
            /// 50 on 550 points give about 91.7 and 458.3 points.
            /// </summary>
            public int Breedte;
            /// <summary>
            /// Text printed in the totals row for this column when Totaliseren is false.
            /// </summary>
            public string TotaalTekst;
            /// <summary>
            /// When true, the column's values are summed per data set and the sum replaces
            /// TotaalTekst in the totals row.
            /// </summary>
            public Boolean Totaliseren;
            /// <summary>
            /// "R" right-aligns header, data and total cells; any other value, including an unset
            /// one, leaves them left-aligned.
            /// </summary>
            public string Alignment;

        }
        /// <summary>
        /// The schema is built only while the table has no rows, and because each call adds a row
        /// this happens on the first call. Strings left unset in the struct read back as empty text
        /// through ToString. Always returns true.
        /// </summary>
        public Boolean addKolom(pubKolom KolomDefinitie)
        {
            // Add the fields of the structure as columns to the table
            // and fill the table with the attributes from the structure

            if (pubdtKolommen.Rows.Count == 0)
            {
                pubdtKolommen.Columns.Add(new DataColumn("Positie", typeof(int)));
                pubdtKolommen.Columns.Add(new DataColumn("VeldNaam", typeof(string)));
                pubdtKolommen.Columns.Add(new DataColumn("KopNaam", typeof(string)));
                pubdtKolommen.Columns.Add(new DataColumn("Breedte", typeof(int)));
                pubdtKolommen.Columns.Add(new DataColumn("TotaalTekst", typeof(string)));
                pubdtKolommen.Columns.Add(new DataColumn("Totaliseren", typeof(Boolean)));
                pubdtKolommen.Columns.Add(new DataColumn("Alignment", typeof(string)));
            }

            pubdtKolommen.Rows.Add(KolomDefinitie.Positie,
                                  KolomDefinitie.VeldNaam,
                                  KolomDefinitie.KopNaam,
                                  KolomDefinitie.Breedte,
                                  KolomDefinitie.TotaalTekst,
                                  KolomDefinitie.Totaliseren,
                                  KolomDefinitie.Alignment);
            
            return true;

        }

        public string pubCompanyName = "";
        public string pubReportFooter = "";
        /// <summary>
        /// "NL" switches the message-box texts to Dutch; any other value gives English.
        /// </summary>
        public string pubLanguageCode = "EN";
        /// <summary>
        /// In points; A4 is about 595 points wide and the document uses 20-point side margins, so
        /// 550 fits inside the remaining 555.
        /// </summary>
        public float pubTabelTotalWidth = 550;
        /// <summary>
        /// Added once, at the top of the first page, in pubfontHeadinGroot.
        /// </summary>
        public string pubHeaderPage=""; // Page header text
        /// <summary>
        /// Each of the four header lines becomes its own left-aligned paragraph, with 20-point
        /// leading, when not empty.
        /// </summary>
        public string pubHeader1 = "";
        public string pubHeader2 = "";
        public string pubHeader3 = "";
        public string pubHeader4 = "";
        /// <summary>
        /// Printed centered, before pubHeaderPage.
        /// </summary>
        public string pubReportHeader = "";
        /// <summary>
        /// Full path of the PDF; folders in it are created by CreatePDFReport and an existing file
        /// is overwritten.
        /// </summary>
        public string pubFileLocation = "";
        public Font pubFontBody = FontFactory.GetFont("Helvetica", 10);

        /// <summary>
        /// Shared by the opening, writing and closing steps of CreatePDFReport.
        /// </summary>
        iTextSharp.text.Document docPDF;
        iTextSharp.text.pdf.PdfWriter writer;
        FileStream strFileStream;
        /// <summary>
        /// Fills the fields with two columns and one two-row data set, then runs CreatePDFReport
        /// and returns its result.
        /// </summary>
        public Boolean TestPDFReport()
        {
            pubFileLocation = "c:\\myfiles\\testpdfreport.pdf";
            pubHeader1 = "Testreport";

            // Totaliseren stays false for both columns, so the totals row shows only the empty
            // TotaalTekst cells.
            pubKolom KolomEen = new pubKolom();
            KolomEen.Positie = 0;
            KolomEen.VeldNaam = "test1";
            KolomEen.KopNaam = "Test";
            KolomEen.Breedte = 10;
            addKolom(KolomEen);

            pubKolom KolomTwee = new pubKolom();
            KolomTwee.Positie = 1;
            KolomTwee.VeldNaam = "test2";
            KolomTwee.KopNaam = "Twee";
            KolomTwee.Breedte = 50;
            addKolom(KolomTwee);

            // Column names match the VeldNaam values above, as CreatePDFReport looks cells up by
            // those names.
            DataTable dtTest = new DataTable();
            dtTest.Columns.Add(new DataColumn("test1", typeof(int)));
            dtTest.Columns.Add(new DataColumn("test2", typeof(string)));
            dtTest.Rows.Add(1, "Regel 1");
            dtTest.Rows.Add(2, "Tweede regel");
            pubdtGegevens.Add(dtTest);

            return CreatePDFReport();
        }
        /// <summary>
        /// Returns false, after a message box, when the path is empty or the file cannot be opened;
        /// otherwise writes the whole report, closes it and returns true.
        /// </summary>
        public Boolean CreatePDFReport()
        {
            // First create the folders

            if(pubFileLocation=="")
            {
                string MededelingTekst = "The location of the created PDF is not set, procedure interupted";
                if (pubLanguageCode == "NL")
                {
                    MededelingTekst = "De locatie waar de PDF naar toe geschreven moet worden is niet gedefinieerd, procedure afgebroken";
                }
                    MessageBox.Show(MededelingTekst);
                return false;
            }
            // Walks the path from backslash to backslash and creates each folder prefix. For
            // "c:\myfiles\testpdfreport.pdf" the search starts at index 5, finds the backslash at
            // 10, creates "c:\myfiles", then finds none and stops; the file name itself is never
            // created as a folder.
            int i = 4;

            while(i < pubFileLocation.Length)
            {
                int p = pubFileLocation.IndexOf("\\", i + 1);

                if(p > 0)
                {
                    Directory.CreateDirectory(pubFileLocation.Substring(0, p));
                    i = p;
                }
                else
                {
                    // Moves i past the end to leave the loop when no backslash remains.
                    i = pubFileLocation.Length + 1;
                }
            }



            // Side margins of 20 points and no top or bottom margin.
            docPDF = new iTextSharp.text.Document(PageSize.A4, 20, 20, 0, 0);

            try
            {
                strFileStream = new FileStream(pubFileLocation, FileMode.Create);
                // The writer must be bound to the document before Open, or nothing is written to
                // the stream.
                writer = PdfWriter.GetInstance(docPDF, strFileStream);
                docPDF.Open();
            }
            catch (Exception ex)
            {
                if (docPDF.IsOpen())
                {
                    docPDF.Close();
                }
                string MededelingTekst = "The PDF could not be created, procedure interrupted: " + ex.Message;
                if (pubLanguageCode == "NL")
                {
                    MededelingTekst = "De PDF kon niet worden aangemaakt, procedure afgebroken: " + ex.Message;
                }
                MessageBox.Show(MededelingTekst);
                return false;
            }

            // Lets FontFactory find fonts in the system font folders; the class's fonts were
            // already created from the built-in Helvetica names.
            iTextSharp.text.FontFactory.RegisterDirectories();

            if (pubReportHeader.Length > 0)
            {

                // Create the report header

                Paragraph paragraph = new Paragraph(pubReportHeader, pubfontHeading);
                paragraph.Alignment = Element.ALIGN_CENTER;
                docPDF.Add(paragraph);

            }
            if (pubHeaderPage.Length > 0)
            {

                // Create the page header

                Paragraph paragraph = new Paragraph(pubHeaderPage, pubfontHeadinGroot);
                docPDF.Add(paragraph);

            }

            if (pubHeader1.Length > 0)
            {

                // The first argument is the leading, 20 points between lines.
                Paragraph paragraph = new Paragraph(20f, pubHeader1, pubfontHeading);
                paragraph.IndentationLeft = 0;
                docPDF.Add(paragraph);
            }
            if (pubHeader2.Length > 0)
            {
                Paragraph paragraph = new Paragraph(20f, pubHeader2, pubfontHeading);
                paragraph.IndentationLeft = 0;
                docPDF.Add(paragraph);
            }
            if (pubHeader3.Length > 0)
            {
                Paragraph paragraph = new Paragraph(20f, pubHeader3, pubfontHeading);
                paragraph.IndentationLeft = 0;
                docPDF.Add(paragraph);
            }
            if (this.pubHeader4.Length > 0)
            {
                Paragraph paragraph = new Paragraph(20f, pubHeader4, pubfontHeading);
                paragraph.IndentationLeft = 0;
                docPDF.Add(paragraph);
            }

            // Tables are skipped entirely when no columns are defined; every data set uses the
            // same column definitions.
            for (int SetNummer = 0; SetNummer < pubdtGegevens.Count; SetNummer++)
            {
                if (pubdtKolommen.Rows.Count > 0)
                {

                    // Cells are added row by row and the table starts a new row after this many
                    // cells.
                    PdfPTable tblData = new PdfPTable(pubdtKolommen.Rows.Count);
                    tblData.TotalWidth = pubTabelTotalWidth;
                    tblData.LockedWidth = true;
                    tblData.SpacingBefore = 20f;
                    tblData.SpacingAfter = 20f;

                    float[] tblWidths = new float[pubdtKolommen.Rows.Count];

                    // Create the headers

                    for (int k = 0; k < pubdtKolommen.Rows.Count; k++)
                    {
                        tblWidths[k] = Convert.ToInt32(pubdtKolommen.Rows[k]["Breedte"]);
                        PdfPCell cell = new PdfPCell(new Phrase(pubdtKolommen.Rows[k]["KopNaam"].ToString(), pubfontHeading));

                        if (pubdtKolommen.Rows[k]["Alignment"].ToString() == "R")
                        {
                            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                        }
                        tblData.AddCell(cell);
                    }
                    // set the widths
                    tblData.SetWidths(tblWidths);

                    // Create the rows

                    double[] TotalenVeld = new double[pubdtKolommen.Rows.Count];

                    for (int r = 0; r < pubdtGegevens[SetNummer].Rows.Count; r++)
                    {
                        for (int j = 0; j < pubdtKolommen.Rows.Count; j++)
                        {
                            // The printed text comes from ToString. Totals parse this same text,
                            // so columns with Totaliseren need numbers readable in the current
                            // culture. A null value gives empty text and adds nothing.
                            string Waardestring = pubdtGegevens[SetNummer].Rows[r][pubdtKolommen.Rows[j]["VeldNaam"].ToString()].ToString();
                            // Als zo gedefinieerd, vul het totaalveld
                            if (Convert.ToBoolean(pubdtKolommen.Rows[j]["Totaliseren"]) && Waardestring.Length > 0)
                            {
                                // With a totalized column holding 1 and 2, the sum becomes 3.
                                TotalenVeld[j] += Convert.ToDouble(Waardestring);
                            }

                            PdfPCell cell = new PdfPCell(new Phrase(Waardestring, pubFontBody));
                            if (pubdtKolommen.Rows[j]["Alignment"].ToString() == "R")
                            {
                                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                            }

                            tblData.AddCell(cell);
                        }

                    }
                    // Create the totals

                    for (int k = 0; k < pubdtKolommen.Rows.Count; k++)
                    {

                        // Every column gets one cell here, so the totals row is always complete;
                        // TotaalTekst is the default text.
                        PdfPCell cell = new PdfPCell(new Phrase(pubdtKolommen.Rows[k]["TotaalTekst"].ToString(), pubFontBody));
                        cell.HorizontalAlignment = Element.ALIGN_LEFT;
                        if (pubdtKolommen.Rows[k]["Alignment"].ToString() == "R")
                        {
                            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                        }
                       
                        if (Convert.ToBoolean(pubdtKolommen.Rows[k]["Totaliseren"]))
                        {
                            // Two decimals with the current culture's separators: 1234.5 prints as
                            // "1,234.50" under en-US and as "1.234,50" under nl-NL.
                            cell.Phrase = new Phrase(TotalenVeld[k].ToString("n2"), pubFontBody);
                        }
                       
                        tblData.AddCell(cell);

                    }
                    // Add the table to the page
                    docPDF.Add(tblData);

                }
            }

            // add the grandtotals

            if (pubdtTotaal.Columns.Count > 0)
            {

                // Uses the same column count and widths as the data tables so the grand total
                // lines up with them.
                PdfPTable tblData = new PdfPTable(pubdtKolommen.Rows.Count);
                tblData.TotalWidth = pubTabelTotalWidth;
                tblData.LockedWidth = true;
                tblData.SpacingBefore = 20f;
                tblData.SpacingAfter = 20f;

                // Create the headers

                float[] tblWidths = new float[pubdtKolommen.Rows.Count];

                for (int k = 0; k < pubdtKolommen.Rows.Count; k++)
                {
                    tblWidths[k] = Convert.ToInt32(pubdtKolommen.Rows[k]["Breedte"]);
                }
                // The fixed Dutch label spans all columns but the last, and the value takes the
                // last, so the two cells fill exactly one row: with two columns each takes one.
                PdfPCell celltotaal = new PdfPCell(new Phrase("Totaal kosten", pubfontHeading));
                celltotaal.Colspan = pubdtKolommen.Rows.Count - 1;
                tblData.SetWidths(tblWidths);
                tblData.AddCell(celltotaal);
                PdfPCell cell = new PdfPCell(new Phrase(pubdtTotaal.Rows[0][0].ToString(), pubfontHeading));
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                tblData.AddCell(cell);


                docPDF.Add(tblData);
            }

            // Closing finishes the PDF; nothing can be added to docPDF afterwards.
            docPDF.Close();

            this.pubListMededelingen.Add("Bestand: " + pubFileLocation + " weggeschreven");

            return true;



        }
        /// <summary>
        /// Prints through Acrobat Reader's /t option, one Reader run per copy. With an empty
        /// printerName, the dialog sets both the printer and the copy count. Returns the printer
        /// used, or "" when the dialog is cancelled or Reader can't be run.
        /// </summary>
        public string printPDF(string fullFileName, string printerName, int AantalAfdrukken)
        {

            // An empty printer name lets the user pick the printer and copy count in a dialog.
            if (printerName == "")
            {
                PrintDialog pd = new PrintDialog();
                if (pd.ShowDialog() != DialogResult.OK)
                {
                    string MededelingTekst = "Printing is canceled";
                    if (pubLanguageCode == "NL")
                    {
                        MededelingTekst = "Printen is afgebroken";
                    }
                    MessageBox.Show(MededelingTekst);
                    return "";
                }
                printerName = pd.PrinterSettings.PrinterName;
                // The dialog's copy count replaces the AantalAfdrukken argument.
                AantalAfdrukken = pd.PrinterSettings.Copies;

            }
            // With zero or fewer copies nothing is printed and the printer name is still returned.
            for (int i = 0; i < AantalAfdrukken; i++)
            {

                try
                {
                    System.Diagnostics.ProcessStartInfo printProcessInfo = new System.Diagnostics.ProcessStartInfo();
                    // Quotes keep a file path or printer name with spaces as one argument.
                    printProcessInfo.Arguments = " /t \"" + fullFileName + "\" \"" + printerName + "\"";
                    
                    // The unnamed value of the App Paths key holds the Reader executable path; if
                    // any key is missing, OpenSubKey returns null and the resulting exception
                    // lands in the catch below.
                    printProcessInfo.FileName =
                        Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software").OpenSubKey("Microsoft").OpenSubKey("Windows").OpenSubKey("CurrentVersion").OpenSubKey("App Paths").OpenSubKey("AcroRd32.exe").GetValue("").ToString();
                    printProcessInfo.CreateNoWindow = false;
                    printProcessInfo.UseShellExecute = true;
                    printProcessInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                    System.Diagnostics.Process printProcess = System.Diagnostics.Process.Start(printProcessInfo);
                    // Each run gets at most 5000 ms before it is killed, so copies are printed one
                    // after another.
                    printProcess.WaitForExit(5000);
                    if (!printProcess.HasExited) { printProcess.Kill(); }
                    printProcess.Dispose();
                }
                catch (Exception ex)
                {
                    string MededelingTekst = "Printing failed: " + ex.Message;
                    if (pubLanguageCode == "NL")
                    {
                        MededelingTekst = "Printen is mislukt: " + ex.Message;
                    }
                    MessageBox.Show(MededelingTekst);
                    // Stops at the first failure; copies already started are not undone.
                    return "";
                }

            }
            // Returns the printer actually used, which may come from the dialog.
            return printerName;
        }



    }
}
