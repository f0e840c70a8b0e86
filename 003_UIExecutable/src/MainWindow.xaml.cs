/*
 * Shows web pages in a WinForms WebBrowser inside a WPF window and hands some downloads to the
 * external FiDownloader. When a navigation URL contains DL-BIMS in any letter case, the navigation
 * is cancelled and the cookies for that URL, HttpOnly ones included, are read through wininet and
 * written to the shared cookie file. FiDownloader is then started with the quoted URL, and the
 * window waits for it and shows its exit code. The cookie file must be written before the process
 * starts, since the downloader reads it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using MaterialDesignThemes.Wpf;
using WebBrowser = System.Windows.Forms.WebBrowser;

namespace UIExecutable
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Cookie string for the last intercepted link; it is set to empty when wininet returns
        /// nothing, so earlier cookies are not reused.
        /// </summary>
        string cc = "";
        /// <summary>
        /// Buffer capacity in characters; a longer cookie string makes the wininet call fail, and
        /// the link is then downloaded with an empty cookie file.
        /// </summary>
        uint datasize=1024;

        System.Net.WebClient wcClient = new System.Net.WebClient();

        public MainWindow()
        {
            InitializeComponent();

            webBrowserPrincipale.Navigate("http://www.dranenix.com/category/dranenix-v2-collectif-tertiaire/dranenix-v2-collectif-tertiaire-pac-emetteurs-et-accessoires/");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Both checks run on the UI thread, so the window freezes through a ping and ten timed
            // downloads.
            System.Windows.Forms.MessageBox.Show(string.Format("IsINternetAvailable={0}\n", PublicValues.IsInternetAvailable())+string.Format("Internet Spedd en kb/s={0}",PublicValues.GetSpeedInternet()));
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Sans fichier cookie FiDownloader sort avec le code 20 : on l'écrit vide, comme
            // Composant.DownloadAndInsert avant son téléchargement.
            System.IO.StreamWriter writeCookie = new System.IO.StreamWriter(PublicValues.sPathCookieFile);
            writeCookie.Write(""); writeCookie.Close();

            Process downloadProc = System.Diagnostics.Process.Start(PublicValues.sPathFiDonwloader, "http://notices-produits.fr/permalink/documents_6d17f080-8c46-4976-869e-d57baadf767b/0q9wayin8ujwo4yk1s6kjzd5ih");

            // Blocks the UI thread until the downloader exits.
            downloadProc.WaitForExit();
            System.Windows.Forms.MessageBox.Show(downloadProc.ExitCode.ToString());
        }

        [DllImport("wininet.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
        static extern bool InternetGetCookieEx(
        string pchURL, string pchCookieName,
        System.Text.StringBuilder pchCookieData,
        ref uint pcchCookieData, int dwFlags,
        IntPtr lpReserved);

        const int INTERNET_COOKIE_HTTPONLY = 0x00002000;

        /// <summary>
        /// Returns the cookies visible to page scripts, calling itself through Invoke when not on
        /// the browser's thread.
        /// </summary>
        private string GetCookies()
        {
            if (webBrowserPrincipale.InvokeRequired)
            {
                return (string)webBrowserPrincipale.Invoke(new Func<string>(() => GetCookies()));
            }
            else
            {
                return webBrowserPrincipale.Document.Cookie;
            }
        }

        private void webBrowserPrincipale_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            txtLoad.Text = "en cours...";
            string url = e.Url.ToString(); 
            
           if(url.ToUpper().Contains("DL-BIMS"))
            {
                // Cancelling keeps the browser from fetching the file itself, so only FiDownloader
                // downloads it.
                e.Cancel = true;
                //Get cookie information 

                string cookies = GetCookies();


                uint size = datasize;
                StringBuilder lpszCookieData = new StringBuilder((int)size);

                // INTERNET_COOKIE_HTTPONLY includes the HttpOnly cookies, which Document.Cookie
                // does not expose. The length written back goes to size, so datasize stays the
                // buffer size for the next link.
                if ((InternetGetCookieEx(url, null, lpszCookieData, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero)) & (lpszCookieData.Length > 0))
                {
                    cc = lpszCookieData.ToString();
                }
                else
                {
                    cc = "";
                }
                System.Windows.Forms.MessageBox.Show(cc);
                System.IO.StreamWriter writeCookie = new System.IO.StreamWriter(PublicValues.sPathCookieFile);
                writeCookie.Write(cc); writeCookie.Close();

                // QuoteArgument makes the URL reach the downloader as one argument even with
                // spaces or quotes.
                Process extProc = System.Diagnostics.Process.Start(PublicValues.sPathFiDonwloader, QuoteArgument(url));

                // The UI stays blocked until the download finishes.
                extProc.WaitForExit();
                System.Windows.Forms.MessageBox.Show(extProc.ExitCode.ToString());

            }
        }

        /// <summary>
        /// Quotes a value as one Windows command-line argument. Backslashes are counted and written
        /// only once the next character shows their role: doubled plus one before a quote, doubled
        /// at the end, unchanged elsewhere. For a\"b the result is "a\\\"b".
        /// </summary>
        private static string QuoteArgument(string arg)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                sb.Append(c);
                backslashes = 0;
            }
            // Doubling trailing backslashes keeps them from escaping the closing quote: C:\dir\
            // becomes "C:\dir\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        private void webBrowserPrincipale_FileDownload(object sender, EventArgs e)
        {
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            webBrowserPrincipale.Navigate("http://www.whatbrowser.org/");

        }

        private void webBrowserPrincipale_DocumentTitleChanged(object sender, EventArgs e)
        {
            this.Title = webBrowserPrincipale.DocumentTitle;
        }

        private void webBrowserPrincipale_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            
        }

        private void webBrowserPrincipale_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Replaces the in-progress status set by Navigating once a page has loaded.
            txtLoad.Text = "terùminé";
        }
    }
}
