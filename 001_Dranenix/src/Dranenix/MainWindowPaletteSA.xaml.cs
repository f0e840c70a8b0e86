/*
 * Runs a dockable Revit palette that starts hidden and is fed by an external browser process. The
 * browser is started with a page URL and polled every 200 ms. When it exits with code 100, a cache
 * folder is deleted and the same URL is relaunched. Any other exit code moves its output XML to a
 * fixed "last" file, and ReadFile loads that file into one component per Item. The components and
 * successful downloads from the embedded web browser raise the ExternalEvent. ExternalWB,
 * LastTargetURL, DevModeLink and iIdealScrollGrid are shared across these steps.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.Runtime.InteropServices;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using AVpCommon;

#endregion

namespace Dranenix
{
    public partial class MainWindowPaletteSA : System.Windows.Controls.Page, IDockablePaneProvider
    {
        private DockablePane  This_pane = null;
        /// <summary>
        /// Raised to have Revit run the command handler, since Revit API work must happen inside
        /// Revit's own event context and not straight from a WPF handler.
        /// </summary>
        private Autodesk.Revit.UI.ExternalEvent m_ExEvent = null;
        private EventHandlerDranenix m_Handler = null;

        // Interop : Accès aux cookies (https://msdn.microsoft.com/en-us/library/windows/desktop/aa384052(v=vs.85).aspx).
        const Int32 INTERNET_COOKIE_HTTPONLY = 0x00002000;
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool InternetGetCookieEx(
            string pchURL, string pchCookieName, StringBuilder pchCookieData, ref uint pcchCookieData, int dwFlags, IntPtr lpReserved);

        /// <summary>
        /// Cookie text from the last intercepted download link. It is written to the cookie file
        /// that the downloader reads, and is empty when no cookie was found.
        /// </summary>
        string cc = "";
        /// <summary>
        /// Buffer capacity, in characters, offered to InternetGetCookieEx for one URL's cookies.
        /// </summary>
        uint datasize = 1024;

        // Timer pour le masque initial.
        private System.Windows.Threading.DispatcherTimer timer_InitialHide;
        /// <summary>
        /// Polls ExternalWB every 200 ms. RelanceExternalWB starts it, and the tick handler stops
        /// it once the process is gone or has exited.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer timer_SABrowser;

        // Récupération d'URL
        string LastTargetURL = "";
        /// <summary>
        /// Chooses the dev or production host in NavigateSA. Ctrl+click on a navigation link
        /// toggles it, and SetLinkLabel shows it as a "(DEV)" suffix.
        /// </summary>
        bool DevModeLink = false;

        // Mémorisatio ndes informations pour la taille du scroll viewer.
        private double iIdealScrollGrid = 300;

        // Référence du process du WebBrowser externe.
        System.Diagnostics.Process ExternalWB = null;

        /// <summary>
        /// Parameterless constructor: it does not call InitializeComponent or create the timers, so
        /// the palette needs the two-argument constructor.
        /// </summary>
        public MainWindowPaletteSA()
        {
        }

        /// <summary>
        /// ExternalWB is cleared once an exited browser has been handled or its launch failed, and
        /// a browser that has exited meanwhile is not killed.
        /// </summary>
        ~MainWindowPaletteSA()
        {
            // Runs on the finalizer thread when the page is collected, so a browser still open is
            // closed together with the palette.
            if (ExternalWB != null && !ExternalWB.HasExited)
            {
                ExternalWB.Kill();
            }
        }

        private void GoInsertCommand(object sender, EventArgs e)
        {
            // Each component's insert request only queues the external event. Revit calls the
            // handler later, when it is idle.
            m_ExEvent.Raise();
        }
        public bool LoadFile()
        {
            // Only shows the dockable pane, does not read any file, and always returns true.
            Show();
            return true;
        }

        /// <summary>
        /// Ensures the shared parameter text file is in the temp folder. Nothing is done when it is
        /// already there. Otherwise the bundled Content files and then the downloaded files are
        /// copied flat into the temp root. Always returns true.
        /// </summary>
        private bool DownLoadTXT()
        {
            bool bRetValue = true;

            // Test du présence (provisoire du fichier de paramètre partagé).
            string inFileName = "Atlantic Revit shared parameters.txt";
            string sPath = Path.Combine(Path.GetTempPath(), inFileName);
            if (!File.Exists(sPath))
            {
                // Copie des fichiers vers la racine du répertoire Temp.
                string fiPath = Path.Combine(FiPublicValues.sPathRepertoireDll, "Content");
                DirectoryInfo di = new DirectoryInfo(fiPath);
                // Only the top level of Content is copied. Each copy overwrites a temp file of the
                // same name.
                FileInfo[] files = di.GetFiles("*.*", SearchOption.TopDirectoryOnly);

                // Copie des fichhier du content.
                foreach (FileInfo fi in files)
                {
                    string fiName = fi.FullName;
                    string targetFiName = Path.Combine(Path.GetTempPath(), Path.GetFileName(fiName));
                    // The target is recorded before copying, so it is listed for deletion even
                    // if the copy fails. A file that cannot be copied is skipped, and the others
                    // are still copied.
                    FiPublicValues.PathToDelete.Add(targetFiName);
                    try
                    {
                        File.Copy(fiName, targetFiName, true);
                    }
                    catch
                    {
                    }
                }

                string sPathResult;

                // The permalink is passed to the downloader together with the DOWNLOAD_ONLY and
                // TEST_TXT_FILE arguments.
                string url = "https://documents.example/permalink/shared-parameters";

                // Création du fichier COOKIE.
                StreamWriter writer = new StreamWriter(FiPublicValues.sPathCookieFile);
                // The cookie file is emptied first so that the downloader does not reuse a cookie
                // left by an earlier web download.
                writer.Write("");
                writer.Close();

                // Téléchargement.
                var pr1 = System.Diagnostics.Process.Start(FiPublicValues.sPathFiDonwloader, url + " " + "DOWNLOAD_ONLY" + " TEST_TXT_FILE");
                // Blocks the calling thread, here the UI thread, until the downloader ends, so the
                // palette does not respond during the download.
                pr1.WaitForExit();

                // Récupération du résultat.
                int exitCode = pr1.ExitCode;
                // Exit code 100 is the only result treated as success. Any other code only shows a
                // warning, and the Content copies made above stay in place.
                if (exitCode == 100)
                {
                    // Lecture du fichier de résultat.
                    StreamReader reader = new StreamReader(FiPublicValues.sPathResultFile);
                    // The first line of the result file is taken as the folder the downloader
                    // filled.
                    sPathResult = reader.ReadLine();
                    reader.Close();

                    di = new DirectoryInfo(sPathResult);
                    // All subfolders are searched, but each file lands in the temp root by name
                    // only. If two files share a name, the one copied last wins.
                    files = di.GetFiles("*.*", SearchOption.AllDirectories);

                    foreach (FileInfo fi in files)
                    {
                        string fiName = fi.FullName;
                        string targetFiName = Path.Combine(Path.GetTempPath(), Path.GetFileName(fiName));
                        FiPublicValues.PathToDelete.Add(targetFiName);
                        try
                        {
                            File.Copy(fiName, targetFiName, true);
                        }
                        catch
                        {
                        }
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("Impossible de télécharger la mise à jour du fihcer de paramètre partagé.",
                        "Téléchargement",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }




            }
            return bRetValue;
        }

        /// <summary>
        /// Checks for the text file in a temp subfolder named after the last URL segment. If it is
        /// missing, it runs the same downloader and shows the first line of the result file in a
        /// message box. Always returns true.
        /// </summary>
        private bool DownLoadTXTa()
        {
            bool bRetValue = true;

            string sURLOfTXT = "https://documents.example/permalink/shared-parameters";

            string fileName = "Atlantic Revit shared parameters.txt";
            // GetFileNameWithoutExtension on the URL gives its last path segment, here
            // "shared-parameters", so the folder is Temp\shared-parameters.
            string tempDirName = Path.Combine(System.IO.Path.GetTempPath(), Path.GetFileNameWithoutExtension(sURLOfTXT));
            string txtFilePath = Path.Combine(tempDirName, fileName);
            if (!File.Exists(txtFilePath))
            {
                txtFilePath = Path.Combine(txtFilePath, fileName);
            }

            // Si le fichier n'existe pas, on le télécharge.
            int exitCode;

            if (!File.Exists(txtFilePath))
            {
                string response;

                // Création du fichier COOKIE.
                StreamWriter writer = new StreamWriter(FiPublicValues.sPathCookieFile);
                writer.Write("");
                writer.Close();

                // Téléchargement.
                var pr1 = System.Diagnostics.Process.Start(FiPublicValues.sPathFiDonwloader, sURLOfTXT + " " + "DOWNLOAD_ONLY" + " TEST_TXT_FILE");
                pr1.WaitForExit();

                // Récupération du résultat.
                exitCode = pr1.ExitCode;
                if (exitCode == 100)
                {
                    // Lecture du fichier de résultat.
                    StreamReader reader = new StreamReader(FiPublicValues.sPathResultFile);
                    response = reader.ReadLine();
                    reader.Close();

                    System.Windows.MessageBox.Show(response);
                }
            }
            else
            {
                // An existing file counts as a successful result, so the later check sees the same
                // code as after a download.
                exitCode = 100;
            }

            if (exitCode == 100)
            {
            }
            else
            {
            }

            return bRetValue;
        }

        /// <summary>
        /// Fills the palette with one Composant per Item of the study file and switches the view to
        /// the list. Returns false when Load fails or an item cannot be read, and then the prompt
        /// grid is shown again.
        /// </summary>
        private bool ReadFile(string inXmlFile)
        {
            int i;
            bool bRetValue = true;

            // Assurer le téléchargement du fichier tXT partagé.
            DownLoadTXT();

            // The study XML is loaded with "SA2Revit" as the second Load argument. Any exception
            // in the whole read, including one from SetItemFromXML, ends in the catch branch
            // below.
            Test_Pannel.xmlFenvevioClass myXML = new Test_Pannel.xmlFenvevioClass();
            try
            {
                if (myXML.Load(inXmlFile, "SA2Revit"))
                {
                    // Titre du projet à afficher en haut de la paltette.
                    string TitreProjet = myXML.GetChild("General", 0).GetValue("Description", "", 0);
                    // An empty General/Description falls back to a fixed untitled label.
                    if (TitreProjet == "")
                    {
                        TitreProjet = "Projet sans nom";
                    }
                    // Any component left from an earlier study is removed before the new ones are
                    // stacked.
                    txtTitle.Text = TitreProjet;

                    // Récupération du nombre d'items à insérer.
                    int countBase = myXML.ChildCount("Item");

                    // Nétoyage des items.
                    ScrollGrid.Children.Clear();

                    // Initialisation de la taille du ScrollGrid.
                    ScrollGrid.Height = 10;

                    // On ajoute un nouveau computant par item d'insertion.
                    Test_Pannel.Composant aComponant;
                    Thickness thickItem;

                    // Mémorisation des composants créeés.
                    List<Test_Pannel.Composant> ComponantList = new List<Test_Pannel.Composant>();

                    // Components are stacked by hand: each top margin is the running grid height,
                    // and the height then grows by the component height plus 10. For example,
                    // three components 80 high get tops of 10, 100 and 190, and the grid ends at
                    // 280.
                    for (i = 0; i < countBase; i++)
                    {
                        aComponant = new Test_Pannel.Composant();
                        thickItem = new Thickness();
                        aComponant.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                        aComponant.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        thickItem.Top = ScrollGrid.Height;
                        aComponant.Margin = thickItem;

                        // Every component forwards its insert request to the same handler, which
                        // raises the shared ExternalEvent.
                        aComponant.GoInsertCommand += new EventHandler(GoInsertCommand);

                        ScrollGrid.Children.Add(aComponant);

                        ComponantList.Add(aComponant);

                        // Hauteur de la grille totale.
                        ScrollGrid.Height = ScrollGrid.Height + aComponant.Height + 10;
                    }

                    // Si la hauteur du SCROLLGRID est inférieur à l'espace d'affichage, on agrandi jusqu'à utilisation de l'espace d'affichage. 
                    iIdealScrollGrid = ScrollGrid.Height;
                    // The natural height is kept in iIdealScrollGrid before stretching. With 280
                    // of content and a 400-high viewer the grid becomes 400, while a 200-high
                    // viewer keeps 280 and scrolls.
                    if (ScrollGrid.Height < Scroll.ActualHeight)
                    {
                        ScrollGrid.Height = Scroll.ActualHeight;
                    }

                    // On en profite pour trier main/access/option.
                    List<string> TYPEOrder = new List<string>();
                    TYPEOrder.Add("MAIN");
                    TYPEOrder.Add("ACCESSORY");
                    TYPEOrder.Add("OPTION");

                    // Only the order in which items are filled follows MAIN, ACCESSORY, OPTION.
                    // Each item is written into the component at its own XML index, so the
                    // on-screen order stays the XML order.
                    foreach (string TYPE in TYPEOrder)
                    {
                        for (i = 0; i < countBase; i++)
                        {
                            // The type is upper-cased, so "main" matches. An item with any other
                            // type, or with no Type (read as "**UNDEF**"), is never filled and
                            // stays as an empty component.
                            if (myXML.GetChild("Item", i).GetChild("General", 0).GetValue("Type", "**UNDEF**", 0).ToUpper() == TYPE)
                            {
                                ComponantList[i].SetItemFromXML(myXML.GetChild("Item", i));
                            }
                        }
                    }
                }
                else
                {
                    FiPublicValues.myFiLoger.Message("Erreur lecture XML. XML Invalide.", Logger.ShowType.Show);
                    bRetValue = false;
                }
            }
            catch
            {
                FiPublicValues.myFiLoger.Message("Erreur lecture XML. Paramètre Invalide.", Logger.ShowType.Show);
                bRetValue = false;
            }

            // On success the list replaces the prompt grid. On failure the prompt is shown again,
            // whatever components were already added.
            if (bRetValue)
            {
                // Message d'invite.
                grdVide.Visibility = Visibility.Hidden;
                Scroll.Visibility = Visibility.Visible;
            }
            else
            {
                // Sinon Scroll Viewer.
                grdVide.Visibility = Visibility.Visible;
                Scroll.Visibility = Visibility.Hidden;
            }
            return bRetValue;
        }

        /// <summary>
        /// Poll of the external browser. While it runs, nothing happens and polling goes on. Once
        /// it exits, the exit code chooses between a relaunch and loading its output.
        /// </summary>
        private void timer_SABrowser_Tick(object sender, EventArgs e)
        {
            if (ExternalWB == null)
            {
                timer_SABrowser.Stop();
                return;
            }

            if (ExternalWB.HasExited)
            {
                timer_SABrowser.Stop();
                // ExitCode is read before Dispose, because the disposed process object can no
                // longer give it.
                if (ExternalWB.ExitCode == 100)
                {
                    ExternalWB.Dispose();
                    ExternalWB = null;

                    // Tempo que le fichier temp soit bien fermé.
                    System.Threading.Thread.Sleep(500);

                    string googleChromeCache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"CefSharp\Cache");
                    try
                    {
                        // Deleting the cache folder clears the browser's stored session and data
                        // before the relaunch. A failed or missing folder is ignored.
                        Directory.Delete(googleChromeCache, true);
                    }
                    catch
                    {
                    }

                    // No URL is passed, so the relaunch reuses LastTargetURL and reopens the page
                    // last asked for.
                    RelanceExternalWB();
                }
                else
                {
                    // Any other exit code means a study was produced. TEMP\SABrowserOut.xml is
                    // moved to the fixed "last study" path that the other handlers read.
                    string filePath = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("TEMP"), "SABrowserOut.xml");
                    string filePath2 = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("LOCALAPPDATA"), "temp\\SABrowserOut.last.xml");

                    ExternalWB.Dispose();
                    ExternalWB = null;
                    if (System.IO.File.Exists(filePath))
                    {
                        try
                        {
                            // On supprimle pour éviter un bug d'écrasement.
                            System.IO.File.Delete(filePath2);
                            // File.Move fails when the target exists, so the old last study is
                            // deleted first. File.Delete does nothing for a missing file.
                            System.IO.File.Move(filePath, filePath2);
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Impossible de recopier le fichier\n" + filePath + "\n vers \n" + filePath2);
                        }

                        // Even after a failed move this reads whatever last study file exists,
                        // which may be the previous one.
                        if (System.IO.File.Exists(filePath2))
                        {
                            ReadFile(filePath2);
                        }
                    }
                }
            }
            else
            {
               
            }
        }

        /// <summary>
        /// Starts SABrowser.exe from the DLL folder with the URL as its only argument, and begins
        /// polling. An empty argument reuses the URL from the last explicit launch, and a non-empty
        /// one replaces it.
        /// </summary>
        private void RelanceExternalWB(string TargetURL = "")
        {
            if (TargetURL == "")
            {
                TargetURL = LastTargetURL;
            }
            else
            {
                LastTargetURL = TargetURL;
            }

            // Libération si encore dans la mémoire.
            if (ExternalWB != null)
            {
                // The old process object is only disposed here. A browser that is still running is
                // not closed, and only the new process is tracked after this.
                ExternalWB.Dispose();
                ExternalWB = null;
            }


            // Le process et son chemin.
            ExternalWB = new System.Diagnostics.Process();
            ExternalWB.StartInfo.FileName = System.IO.Path.Combine(FiPublicValues.sPathRepertoireDll, "SABrowser.exe");

            // The URL is passed unquoted as the whole argument string.
            ExternalWB.StartInfo.Arguments = TargetURL;

            try
            {
                ExternalWB.Start();

                // Polling starts only after a successful start, so a failed launch leaves the
                // timer stopped.
                timer_SABrowser.Start();

            }
            catch
            {
                // ExternalWB is released after a failed start, so a later NavigateSA launches
                // again.
                System.Windows.MessageBox.Show("Impossible de lancer le programme suivant :\n" + ExternalWB.StartInfo.FileName + "\n\nVeuillez réinstaller l'application.");
                ExternalWB.Dispose();
                ExternalWB = null;
            }
        }

        /// <summary>
        /// In dev mode "(DEV)" is appended to both link texts. Otherwise Replace removes every
        /// "(DEV)" from them.
        /// </summary>
        public void SetLinkLabel()
        {
            if (DevModeLink)
            {
                lnkNouvelleEtude.Text = lnkNouvelleEtude.Text + "(DEV)";
                lnkMesEtudes.Text = lnkMesEtudes.Text + "(DEV)";
            }
            else
            {
                lnkNouvelleEtude.Text = lnkNouvelleEtude.Text.Replace("(DEV)", "");
                lnkMesEtudes.Text = lnkMesEtudes.Text.Replace("(DEV)", "");
            }
        }

        /// <summary>
        /// Two ShowWindow overloads import the same user32 function. NavigateSA calls the IntPtr
        /// one with a process window handle.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool ShowWindow(int hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern Int32 GetWindowText(IntPtr hWnd, StringBuilder lpString, Int32 nMaxCount);



        /// <summary>
        /// Opens the chosen site page in the external browser, or brings a running browser to the
        /// front. Holding Ctrl only toggles dev mode and relabels the links. Always returns true.
        /// </summary>
        public bool NavigateSA(string inTagetPage)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                DevModeLink = !DevModeLink;
                SetLinkLabel();
                return true;
            }
            else
            {
            }

            string TargetURL;
            // Page keys are compared exactly, so "home" or any unknown key falls to the default,
            // which gives the same URL as HOME. Dev mode uses the plain-http dev host, and
            // PROJECTS adds the #/projets fragment.
            switch (inTagetPage)
            {
                case "HOME":
                    if (DevModeLink)
                    {
                        TargetURL = "http://dev.selection.example/?revit=true";
                    }
                    else
                    {
                        TargetURL = "https://selection.example/?revit=true";
                    }
                    break;
                case "PROJECTS":
                    if (DevModeLink)
                    {
                        TargetURL = "http://dev.selection.example/?revit=true#/projets";
                    }
                    else
                    {
                        TargetURL = "https://selection.example/?revit=true#/projets";
                    }
                    break;
                default:
                    if (DevModeLink)
                    {
                        TargetURL = "http://dev.selection.example/?revit=true";
                    }
                    else
                    {
                        TargetURL = "https://selection.example/?revit=true";
                    }
                    break;
            }

            // Supprimer les fichiers temp si besoin.
            string fiPath2 = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("LOCALAPPDATA"), "temp\\SABrowserOut.last.xml");

            // Sous process + navigation.
            // The URL is used only when no browser is tracked. A running browser is just brought
            // to the front, and TargetURL is not sent to it.
            if (ExternalWB == null)
            {
                RelanceExternalWB(TargetURL);
                return true;
            }

            // Sinon activer la fenêtre.
            ShowWindow(ExternalWB.MainWindowHandle, 9);
            // ShowWindow above uses 9 (SW_RESTORE) to un-minimize the window first.
            // MainWindowHandle is zero while the browser has no main window, and then neither call
            // finds a window.
            SetForegroundWindow(ExternalWB.MainWindowHandle);

            if (System.IO.File.Exists(fiPath2))
            {
            }
            return true;
        }

        /// <summary>
        /// Hides the pane whose id is cached by the external application. Nothing happens if Revit
        /// returns no pane for that id.
        /// </summary>
        public void Hide()
        {
            // Cache la palette.
            DockablePane dp = FiPublicValues.m_Application.GetDockablePane(Dranenix.GarmeRen.ExtAppSAPannel._cachedPaneId);

            if (dp != null)
            {
                dp.Hide();
            }
        }

        /// <summary>
        /// Same lookup as Hide. A missing pane is ignored, so LoadFile still returns true.
        /// </summary>
        public void Show()
        {
            // Affiche la palette.
            DockablePane dp = FiPublicValues.m_Application.GetDockablePane(Dranenix.GarmeRen.ExtAppSAPannel._cachedPaneId);

            if (dp != null)
            {
                dp.Show();
            }
        }

        #region Class implementation

        /// <summary>
        ///     The constructor.
        /// </summary> 
        public MainWindowPaletteSA(ExternalEvent exEvent, EventHandlerDranenix handler)
        {
            // Initial state: the prompt grid is visible and the component list is hidden, until
            // ReadFile succeeds.
            InitializeComponent();

            // Msg above.
            grdVide.Visibility = Visibility.Visible;
            Scroll.Visibility = Visibility.Hidden;

            // Dev mode starts from the global setting, and the link labels are updated at once to
            // match it.
            DevModeLink = FiPublicValues.DevModeLink;
            SetLinkLabel();

            this.m_ExEvent = exEvent;
            this.m_Handler = handler;

            // Timer du master
            timer_InitialHide = new System.Windows.Threading.DispatcherTimer();
            // A 1 ms dispatcher timer hides the pane right after construction, once the dispatcher
            // processes the tick, and then stops.
            timer_InitialHide.Interval = TimeSpan.FromMilliseconds(1);
            timer_InitialHide.Tick += new EventHandler(timer_InitialHide_Tick);
            timer_InitialHide.Start();

            // Timer du SABrowser
            timer_SABrowser = new System.Windows.Threading.DispatcherTimer();
            // The browser poll timer is only created here. RelanceExternalWB starts it.
            timer_SABrowser.Interval = TimeSpan.FromMilliseconds(200);
            timer_SABrowser.Tick += new EventHandler(timer_SABrowser_Tick);
        }

        // Sur le masque de départ.
        private void timer_InitialHide_Tick(object sender, EventArgs e)
        {
            // The timer is stopped before hiding, so the hide runs only once.
            timer_InitialHide.Stop();
            Hide();
        }

        private void GoToHomePag()
        {
        }

        /// <summary>
        ///     Method required by IDockablePaneProvider.
        /// </summary>
        /// <param name="data">Pane properties</param>
        /// <remarks>
        ///     The parameter captures requested pane properties and contains 
        ///     information provided by the user interface. The startup code 
        ///     should specify all desired properties. On return the properties 
        ///     are sent to dock pane.
        /// </remarks>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            // The page itself is the pane content. It opens as a tab behind Revit's Properties
            // palette.
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Tabbed;
            data.InitialState.TabBehind = Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.PropertiesPalette;
        }

        /// <summary>
        ///     Click event handler.
        /// </summary> 
        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        private void webBrowserPrincipale_DocumentTitleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the wait cursor while a page loads and the arrow cursor when it has loaded or its
        /// load was cancelled.
        /// </summary>
        private void SetLoading(bool value)
        {
            if (value)
            {
                this.Cursor = System.Windows.Input.Cursors.Wait;
            }
            else
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Lets normal pages load but intercepts any URL whose upper-cased text contains "DL-BIMS".
        /// Such a link is cancelled and handed to the downloader together with the browser's
        /// cookies, and the Revit command is raised on success.
        /// </summary>
        private void webBrowserPrincipale_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e)
        {
            SetLoading(true);

            Uri uri = e.Url;
            string url = uri.ToString();

            // Dans le cas de d'un DownLoad, on redirige vers FiDl.
            if (url.ToUpper().Contains("DL-BIMS"))
            {
                // On annule le chargement de la page web.
                SetLoading(false);
                e.Cancel = true;

                // Ecriture du fichier cookie
                // The call writes the cookie length back into size, so datasize itself is left
                // as the buffer size for the next link.
                uint size = datasize;
                StringBuilder sbGetData = new StringBuilder((int)size);
                // The INTERNET_COOKIE_HTTPONLY flag includes HttpOnly cookies, which page script
                // cannot see. A failed call or empty result, for example a cookie longer than the
                // buffer, writes an empty cookie file.
                if (InternetGetCookieEx(url, null, sbGetData, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) && sbGetData.Length > 0)
                {
                    cc = sbGetData.ToString();
                }
                else
                {
                    cc = "";
                }

                // Création du fichier COOKIE.
                StreamWriter writer = new StreamWriter(FiPublicValues.sPathCookieFile);
                writer.Write(cc);
                writer.Close();

                // Téléchargement.
                var pr1 = System.Diagnostics.Process.Start(FiPublicValues.sPathFiDonwloader, "\"" + url.Replace("\"", "%22") + "\"");
                // Blocks the UI thread until the download ends.
                pr1.WaitForExit();

                // Récupération du résultat.
                int exitCode = pr1.ExitCode;
                pr1.Close();
                // Only exit code 100 raises the external event. Other codes are ignored without
                // any message.
                if (exitCode == 100)
                {
                    m_ExEvent.Raise();
                    // ... Execution de la commande dans Revit.
                }
            }
        }

        private void webBrowserPrincipale_Navigated(object sender, System.Windows.Forms.WebBrowserNavigatedEventArgs e)
        {
            SetLoading(false);
        }

        /// <summary>
        /// Returns to the same view as at startup, with the prompt visible, the list hidden and the
        /// placeholder title, but it leaves the loaded components in the grid.
        /// </summary>
        private void btGoHOmePage_Click(object sender, RoutedEventArgs e)
        {
            // Pareil que l'initialisation.
            grdVide.Visibility = Visibility.Visible;
            Scroll.Visibility = Visibility.Hidden;
            txtTitle.Text = "Sélectionnez une étude...";
        }

        private void btPrecedent_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btSuivant_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Static, so one value is shared by every palette instance.
        /// </summary>
        private static bool DejaPasse_Page_IsVisibleChanged = false;

        private void Page_Loaded(object sender, RoutedEventArgs e)
        { 
        }

        private void Page_Initialized(object sender, EventArgs e)
        {
        }

        private void Page_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        private void Page_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Page_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Page_IsHitTestVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Page_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Hides the pane and then tells the user how to reopen it from the ribbon.
        /// </summary>
        private void LnkFermer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Hide();

            System.Windows.MessageBox.Show("Pour afficher à nouveau la palette Select Air - VENTALIS, vous devrez cliquer sur l'onglet Ventalis, puis sur le bouton Select Air.");
        }

        private void LnkNouvelleEtude_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NavigateSA("HOME");
        }

        private void LnkMesEtudes_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NavigateSA("PROJECTS");
        }

        private void PctSelectAir_MouseUp(object sender, MouseButtonEventArgs e)
        {
            NavigateSA("HOME");
        }

        /// <summary>
        /// A plain click reloads the last study saved by the browser. Ctrl+click hands over to
        /// TxtTitle_MouseUp, which opens the file itself.
        /// </summary>
        private void lnkDerniereEtude_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // En mode MAJ, on ouvre.
                TxtTitle_MouseUp(sender, e);
            }
            else
            {
                string fiPath2 = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("LOCALAPPDATA"), "temp\\SABrowserOut.last.xml");
                if (System.IO.File.Exists(fiPath2))
                {
                    ReadFile(fiPath2);
                }
                else
                {
                    System.Windows.MessageBox.Show("Dernière étude non trouvée.\n\nVeuillez cliquer sur Nouvelle étude...");
                }
            }

        }

        /// <summary>
        /// Keeps the grid at least as tall as the viewer, and otherwise at the natural height
        /// stored by ReadFile (300 before any study is read).
        /// </summary>
        private void Scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (iIdealScrollGrid < Scroll.ActualHeight)
            {
                ScrollGrid.Height = Scroll.ActualHeight;
            }
            else
            {
                ScrollGrid.Height = iIdealScrollGrid;
            }
        }

        private void TxtTitle_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            return;
        }

        private void TxtTitle_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // With Ctrl held, opens the last study XML through the shell, so its default
            // application shows it. A plain click does nothing.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                string fiPath2 = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("LOCALAPPDATA"), "temp\\SABrowserOut.last.xml");

                if (System.IO.File.Exists(fiPath2))
                {
                    System.Diagnostics.Process.Start(fiPath2);
                }
                else
                {
                    System.Windows.MessageBox.Show("Dernière étude non trouvée.\n\nVeuillez cliquer sur Nouvelle étude...");
                }
            }
        }
    }
}
