/*
 * Writes timestamped log messages to the console, the debug output and an append-only UTF-8 file,
 * and optionally shows them in a message box. An instance is bound to one file path, given
 * directly or built under the temp folder. The static helpers create a fresh instance on a fixed
 * temp file for every call. Every message passes through writeLogFil, which opens, appends to and
 * closes the file each time, so no file handle is held between calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;

namespace Dranenix
{
    public class FiLog
    {
        /// <summary>
        /// This is set once by a constructor and never changed; all writes and Vider go to this
        /// path.
        /// </summary>
        private string sPathLogFIle;

        public FiLog(string sPathLogFile)
        {
            this.sPathLogFIle = sPathLogFile;

        }
        /// <summary>
        /// The file is placed in the user's temp folder, so the name "app.log" becomes
        /// &lt;temp&gt;\app.log.
        /// </summary>
        public FiLog(bool repTemp, string sNameFile)
        {
            this.sPathLogFIle = System.IO.Path.Combine(System.IO.Path.GetTempPath(), sNameFile);
        }
        /// <summary>
        /// Envoie du message dans l'output de la console et écriture dans le fichier log
        /// </summary>
        /// <param name="message"></param>
        /// <param name="level">si !=0 on affiche une fenetre popup avec le message</param>
        public void Message(string message, int level = 0)
        {
            // The id runs from 1 to 999 (the upper bound of Next is exclusive) and is not unique.
            // A line looks like "[412]<date>:Message=Saved".
            Random r = new Random();
            string randomId = r.Next(1, 1000).ToString();
            // The timestamp uses the current culture's default date and time format.
            string date = DateTime.Now.ToString();
            string myMessage = string.Format("[{0}]{1}:Message={2}", randomId, date, message);
            Console.WriteLine(myMessage);
            Debug.WriteLine(myMessage);
            this.writeLogFil(myMessage);
            // Only a positive level shows a popup, and the popup shows the bare message without
            // the id or date prefix.
            if(level > 0)
                System.Windows.Forms.MessageBox.Show(message);
        }
        /// <summary>
        /// The enum value is cast to int and follows the same level rule as the overload above.
        /// </summary>
        public void Message(string message, AVpCommon.Logger.ShowType showType)
        {
            Message(message, (int)showType);
        }
        /// <summary>
        /// The console and debug output get ex.ToString() without the prefix. The file gets the
        /// prefixed text, and the popup shows only ex.Message.
        /// </summary>
        public void Message(Exception ex, int level = 0)
        {
            Random r = new Random();
            string randomId = r.Next(1, 1000).ToString();
            string date = DateTime.Now.ToString();
            string myMessage = string.Format("[{0}]{1}:Message={2}", randomId , date, ex.ToString());
            Console.WriteLine(ex.ToString());
            Debug.WriteLine(ex.ToString());
            this.writeLogFil(myMessage);
            if(level>0)
                System.Windows.Forms.MessageBox.Show(ex.Message);
        }
        public void Vider()
        {
            // Opening with append set to false truncates the file to empty, and creates it if it
            // is missing.
            StreamWriter writer = new StreamWriter(this.sPathLogFIle, false, Encoding.UTF8);
            writer.Close();

        }
        private void writeLogFil(string sMessage)
        {
            // The writer is created outside the try, so a failure to open the file goes to the
            // caller. Only failures while writing are caught below.
            StreamWriter writer = new StreamWriter(this.sPathLogFIle, true, Encoding.UTF8);
            try
            {
                writer.WriteLine("-------------------------------------------------------------------------");
                writer.WriteLine(sMessage);
            }
            catch (Exception e)
            {
                // Write errors are shown in a message box and not rethrown. The finally block
                // still closes the writer.
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }
            finally
            {
                writer.Close();
            }
        }
        /// <summary>
        /// Envoie du message dans l'output de la console et écriture dans le fichier log
        /// </summary>
        /// <param name="message"></param>
        /// <param name="level">si !=0 on affiche une fenetre popup avec le message</param>
        public static void StaticMessage(string message, int level = 0)
        {
            // Every static call appends to the same Fisalog.log in the temp folder, which is also
            // one of the paths DeleteTempFiles removes.
            FiLog log = new FiLog(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Fisalog.log"));
            log.Message(message, level);
        }
        public static void StaticMessage(Exception ex, int level = 0)
        {
            FiLog log = new FiLog(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Fisalog.log"));
            log.Message(ex, level);
        }
    }
}
