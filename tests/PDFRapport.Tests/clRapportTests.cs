/*
 * Tests the clRapport report class with xUnit. Each test gets a fresh temporary folder as the
 * process's working folder: the constructor creates it and Dispose restores the previous folder
 * and deletes it. The tests cover TestPDFReport, the order of headers, subtotals and grand total
 * on the first PDF page, failure paths that show a modal form, and how printPDF handles copies and
 * a missing printer.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using Xunit;

namespace PDFRapport.Tests
{
    // One class, so the tests run one after another: each changes the process's working folder.
    public class clRapportTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own uniquely named folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured before the constructor changes it, so Dispose can put it back.
        /// </summary>
        readonly string previous = Environment.CurrentDirectory;

        public clRapportTests()
        {
            Directory.CreateDirectory(folder);
            Environment.CurrentDirectory = folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = previous;
            // The recursive delete also removes subfolders the tests create, such as "printed".
            Directory.Delete(folder, true);
        }

        // Closes every open form (a MessageBox or a dialog) from inside its modal loop.
        static Timer CloseOpenForms()
        {
            // A Windows Forms Timer ticks through the message loop, so it still fires while a
            // MessageBox or dialog runs its modal loop.
            Timer timer = new Timer { Interval = 500 };
            // ToArray takes a snapshot, because closing a form changes OpenForms while it is being
            // enumerated.
            timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Close(); };
            timer.Start();
            return timer;
        }

        [Fact]
        public void TestPDFReport_WritesItsPdfAndReportsIt()
        {
            clRapport rapport = new clRapport();

            Assert.True(rapport.TestPDFReport());
            Assert.True(File.Exists(rapport.pubFileLocation));
            Assert.Equal(new[] { "Bestand: c:\\myfiles\\testpdfreport.pdf weggeschreven" }, rapport.pubListMededelingen);
        }

        [Fact]
        public void CreatePDFReport_WritesHeadersSetTotalsAndGrandTotalInOrder()
        {
            clRapport rapport = new clRapport();
            rapport.addKolom(new clRapport.pubKolom { VeldNaam = "omschrijving", KopNaam = "Omschrijving", Breedte = 40, TotaalTekst = "Subtotaal" });
            // Only this column is totalled; the first column's TotaalTekst labels each subtotal
            // row.
            rapport.addKolom(new clRapport.pubKolom { VeldNaam = "bedrag", KopNaam = "Bedrag", Breedte = 10, Totaliseren = true, Alignment = "R" });
            // Each array becomes one DataTable, with expected subtotals 1000.25 + 234.25 = 1234.5
            // and 7.5 + 2.0 = 9.5.
            foreach (double[] bedragen in new[] { new[] { 1000.25, 234.25 }, new[] { 7.5, 2.0 } })
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("omschrijving", typeof(string));
                dt.Columns.Add("bedrag", typeof(double));
                foreach (double bedrag in bedragen) dt.Rows.Add("Post", bedrag);
                // A DBNull amount must leave the subtotal unchanged.
                dt.Rows.Add("Leeg", DBNull.Value);
                rapport.pubdtGegevens.Add(dt);
            }
            rapport.pubdtTotaal.Columns.Add("totaal", typeof(string));
            // The grand total is passed as text and is expected verbatim after "Totaal kosten".
            rapport.pubdtTotaal.Rows.Add("1244.00");
            rapport.pubReportHeader = "Rapportkop";
            rapport.pubHeaderPage = "Paginakop";
            rapport.pubHeader1 = "Kop een";
            rapport.pubHeader3 = "Kop drie";
            rapport.pubHeader4 = "Kop vier";
            rapport.pubFileLocation = Path.Combine(folder, "rapport.pdf");

            Assert.True(rapport.CreatePDFReport());

            // Decoding the content stream as Windows-1252 lets the test search for literal
            // "(text)Tj" show-text operators.
            string page = Encoding.GetEncoding(1252).GetString(new PdfReader(rapport.pubFileLocation).GetPageContent(1));
            int at = 0;
            foreach (string tekst in new[] { "Rapportkop", "Paginakop", "Kop een", "Kop drie", "Kop vier",
                "Bedrag", "Subtotaal", (1234.5).ToString("n2"), "Subtotaal", (9.5).ToString("n2"), "Totaal kosten", "1244.00" })
            {
                // Each search starts at the previous match, so order is enforced and the second
                // "Subtotaal" must follow the first subtotal amount.
                at = page.IndexOf("(" + tekst + ")Tj", at, StringComparison.Ordinal);
                Assert.True(at >= 0, tekst + " missing or out of order");
            }
        }

        [Fact]
        public void CreatePDFReport_WithoutUsableFileLocation_StopsAfterMessage()
        {
            clRapport rapport = new clRapport();
            using (Timer timer = CloseOpenForms())
            {
                // Fails first with no file location set.
                Assert.False(rapport.CreatePDFReport());
                // A folder can't be opened as the PDF file.
                rapport.pubFileLocation = folder;
                Assert.False(rapport.CreatePDFReport());
            }
            // An empty folder shows that neither failed call left a file behind.
            Assert.Empty(Directory.GetFileSystemEntries(folder));
            Assert.Empty(rapport.pubListMededelingen);
        }

        [Fact]
        public void PrintPDF_RunsReaderOncePerCopy()
        {
            File.WriteAllText("rapport.pdf", "%PDF");

            Assert.Equal("Kantoor", new clRapport().printPDF("rapport.pdf", "Kantoor", 2));
            // Sorting makes the check independent of the order in which GetFiles returns names.
            Assert.Equal(new[] { "1.pdf", "2.pdf" }, Directory.GetFiles(Path.Combine("printed", "Kantoor")).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void PrintPDF_WithoutPrinter_ClosedDialogCancels()
        {
            using (Timer timer = CloseOpenForms())
            {
                // With an empty printer name, the timer closes the dialog, which must yield "" and
                // print nothing.
                Assert.Equal("", new clRapport().printPDF("rapport.pdf", "", 1));
            }
            Assert.False(Directory.Exists("printed"));
        }
    }
}
