using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Architecture;

using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

using Autodesk.Revit.UI.Groups;
using System.Diagnostics.Eventing.Reader;






namespace Dranenix
{
    public partial class MainWindowDranenix : Page, IDockablePaneProvider
    {
        private const int INTERNET_COOKIE_HTTPONLY = 0x2000;
        ExternalEvent m_ExEvent;
        EventHandlerDranenix m_Handler;

        #region Variables
        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool InternetGetCookieEx(string pchURL, string pchCookieName, StringBuilder pchCookieData, ref uint pcchCookieData, int dwFlags, IntPtr lpReserved);
        string cc = "";
        /// <summary>
        /// Buffer capacity in characters for the cookie call. A cookie that does not fit makes the
        /// call fail, which takes the empty-cookie path.
        /// </summary>
        uint datasize = 1024;
        #endregion

        #region Constructeur

        public MainWindowDranenix()
        {
            FiBrowser.SetBrowserFeatureControl();
            InitializeComponent();
            GoToHomePag();
        }


        public MainWindowDranenix(ExternalEvent exEvent, EventHandlerDranenix handler)
        {
            FiBrowser.SetBrowserFeatureControl();
            InitializeComponent();
            m_ExEvent = exEvent;
            m_Handler = handler;
            GoToHomePag();
        }

        /// <summary>
        /// Navigation vers la page principale
        /// </summary>
        private void GoToHomePag()
        {

            webBrowserPrincipale.Navigate(FiPublicValues.UrLHomePage);
        }
        #endregion




        /// <summary>
        /// Perform custom setup for this DockablePane. The element returned in FrameworkElement property will be displayed as the main content of this user interface.
        /// Default will be right.
        /// </summary>
        /// <param name="data">Provider data. The properties of DockablePaneProviderData can be set to specify the UI customization and initial state of this DockablePane when Revit starts and renders the default.</param>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState
            {
                DockPosition = DockPosition.Right,
                TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette
            };
        }

        /// <summary>
        /// Retour à la page principale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            webBrowserPrincipale.Navigate(FiPublicValues.UrLHomePage);
            m_ExEvent.Raise();
        }

        private void webBrowserPrincipale_DocumentTitleChanged(object sender, EventArgs e)
        {
            txtTitle.Text = webBrowserPrincipale.DocumentTitle;
        }

        private void SetLoading(bool value)
        {
            if (value)
            {
                txtLoading.Visibility = Visibility.Visible;
                Cursor = System.Windows.Input.Cursors.Wait;
            }
            else
            {
                txtLoading.Visibility = Visibility.Hidden;
                Cursor = System.Windows.Input.Cursors.Arrow;
            }

        }

        /// <summary>
        /// Contrôle de validité Url et création Cookies
        /// </summary>
        private void webBrowserPrincipale_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            SetLoading(true);

            var uri = e.Url;
            string url = uri.ToString();

            // Upper-casing makes the "DL-BIMS" match case-insensitive.
            var filterUrl = url.ToUpper();

            if (filterUrl.Contains("DL-BIMS"))
            {
                // The loading state is reset here because this navigation is cancelled.
                SetLoading(false);

                // Cancelling keeps the embedded browser from opening the link itself; the external
                // downloader handles it instead.
                e.Cancel = true;

                // The call writes the cookie length back into size, so datasize itself is left
                // as the buffer size for the next link.
                uint size = datasize;
                StringBuilder cookieData = new StringBuilder((int)size);

                // The HttpOnly flag includes cookies that page script cannot read. On failure or
                // an empty result cc is cleared, so a cookie from an earlier link is never written
                // for this one.
                if (InternetGetCookieEx(url, null, cookieData, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) && cookieData.Length > 0)
                {
                    cc = cookieData.ToString();
                }
                else
                {
                    cc = "";
                }

                // The file is overwritten on every download link and is written before the
                // downloader starts, so the downloader sees the cookie for this URL or an empty
                // file.
                StreamWriter writer = new StreamWriter(FiPublicValues.sPathCookieFile);
                writer.Write(cc);
                writer.Close();

                // Embedded double quotes become %22 so the URL stays one quoted argument; for
                // example a"b is passed as "a%22b".
                Process process = Process.Start(FiPublicValues.sPathFiDonwloader, "\"" + url.Replace("\"", "%22") + "\"");
                // This blocks the UI thread until the downloader exits.
                process.WaitForExit();
                int resultat = process.ExitCode;
                process.Close();

                // Only exit code 100 raises the external event; any other code is ignored.
                if (resultat == 100)
                {
                    m_ExEvent.Raise();
                }
            }
        }


        private void webBrowserPrincipale_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            SetLoading(false);
        }

        private void btGoHOmePage_Click(object sender, RoutedEventArgs e)
        {
            GoToHomePag();
        }

        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
            webBrowserPrincipale.GoBack();
        }

        private void btSuivant_Click(object sender, RoutedEventArgs e)
        {
            webBrowserPrincipale.GoForward();
        }
    }
}
