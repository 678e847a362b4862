/*
 * Builds the sample report through clRapport.TestPDFReport and, when that returns true, shows the
 * collected messages in one message box. No form is run, so the program then ends.
 */
using System;
using System.Windows.Forms;

namespace PDFRapport
{
    static class Program
    {
        /// <summary>
        /// Het startpunt van de toepassing.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            clRapport Rapport = new clRapport();
            if (Rapport.TestPDFReport())
            {
                MessageBox.Show(string.Join(Environment.NewLine, Rapport.pubListMededelingen));
            }
        }
    }
}
