/*
 * Appends timestamped messages to a log file, echoes each one to the console and, when the level
 * is above zero, also shows it in a message box. Each Message call opens, appends to and closes
 * the file through writeLogFil, so no file handle is held between calls. Vider empties the file,
 * and the static helpers write to a fixed file in the temp folder.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace FiDownloader
{
    class FiLog
    {
        private string sPathLogFIle;

        public FiLog(string sPathLogFile)
        {
            sPathLogFIle = sPathLogFile;
        }

        /// <summary>
        /// The flag is never read; the file always goes in the user's temp folder under the given
        /// name.
        /// </summary>
        public FiLog(bool repTemp, string sNameFile)
        {
            sPathLogFIle = Path.Combine(Path.GetTempPath(), sNameFile);
        }

        public void Message(string message, int level = 0)
        {
            // A fresh number from 1 to 999 on each call, used only to tell nearby entries apart;
            // equal numbers do not link two messages.
            string sIdTransactionTemp = new Random().Next(1, 1000).ToString();
            string strDateTemp = DateTime.Now.ToString();
            string strMessageTemp = string.Format("[{0}]{1}:Message={2}", sIdTransactionTemp, strDateTemp, message);
            Console.WriteLine(strMessageTemp);
            writeLogFil(strMessageTemp);
            // Any level above zero also blocks on a message box that shows the bare message,
            // without the prefix.
            if (level > 0)
                MessageBox.Show(message);
        }

        public void Message(Exception ex, int level = 0)
        {
            string sIdTransactionTemp = new Random().Next(1, 1000).ToString();
            string strDateTemp = DateTime.Now.ToString();
            string strMessageTemp = string.Format("[{0}]{1}:Message={2}", sIdTransactionTemp, strDateTemp, ex.ToString());
            Console.WriteLine(ex.ToString());
            writeLogFil(strMessageTemp);
            if (level > 0)
                MessageBox.Show(ex.Message);
        }
        public void Vider()
        {
            // Opening without append cuts the file to zero bytes, and closing it at once leaves it
            // empty.
            new StreamWriter(sPathLogFIle, false, Encoding.UTF8).Close();
        }
        private void writeLogFil(string sMessage)
        {
            // Append mode keeps earlier entries; each entry gets a separator line and then the
            // message.
            StreamWriter stFlux4Write = new StreamWriter(sPathLogFIle, true, Encoding.UTF8);
            try
            {
                stFlux4Write.WriteLine("-------------------------------------------------------------------------");
                stFlux4Write.WriteLine(sMessage);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            finally
            {
                stFlux4Write.Close();
            }
        }

        //STATIC 
        public static void StaticMessage(string message, int level = 0)
        {
            FiLog fiLogTemp = new FiLog(Path.Combine(System.IO.Path.GetTempPath(), "Fisalog.log"));
            fiLogTemp.Message(message, level);
        }
        public static void StaticMessage(Exception ex , int level = 0)
        {
            FiLog fiLogTemp = new FiLog(Path.Combine(System.IO.Path.GetTempPath(), "Fisalog.log"));
            fiLogTemp.Message(ex, level);
        }
    }
}
