using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;

namespace FiDownloader
{
    /// <summary>
    /// Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App : Application
    {

        /// <summary>
        /// This runs before StartupUri creates MainWindow, so the flags are set before the window
        /// constructor reads them.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            PublicValues.myFiLoger = new FiLog(PublicValues.sPathFiLog);
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                              | SecurityProtocolType.Tls11
                              | SecurityProtocolType.Tls12;

            // The first argument is the download URL and is required.
            if (e.Args == null || e.Args.Count() == 0)
            {
                PublicValues.ExitAppli(FiExitCode.ERREUR_NBR_ARGUMENT);
                return;
            }

            // uri principal de téléchargement
            try
            {
                PublicValues.Uri_Principal = new Uri(e.Args[0]);
                PublicValues.myFiLoger.Message(PublicValues.Uri_Principal.ToString());
                
                // The cookie file must exist; if it is missing or the URL is malformed, the
                // process exits with ERREUR_ARGUMENT.
                StreamReader sRead = new StreamReader(PublicValues.sPathCookieFile);
                PublicValues.Uri_Cookie = sRead.ReadToEnd();
                sRead.Close();
                PublicValues.myFiLoger.Message("Cookie lu (" + PublicValues.Uri_Cookie.Length + " caractères)");

            }
            catch (Exception ex)
            {
                PublicValues.myFiLoger.Message(ex, 1);
                PublicValues.ExitAppli(FiExitCode.ERREUR_ARGUMENT);
            }

            // Flags are reset before the optional arguments are parsed.
            PublicValues.bOnly_Download = false;
            PublicValues.bTest_Txt_File = false;

            // arguement exterieurs
            for (int i = 1; i < e.Args.Count(); i++)
            {
                // Any later argument containing the keyword, in any case, sets the flag;
                // "x_download_only" matches too.
                if (e.Args[i].ToUpper().Contains("DOWNLOAD_ONLY"))
                {
                    // on veut uniqument download le zip et pas faire l'extraction, et creer le fichier resultat qui contient le chariun de connexion
                    PublicValues.bOnly_Download = true;
                }
                if (e.Args[i].ToUpper().Contains("TEST_TXT_FILE"))
                {
                    // on veut uniquement tester avec des fichiers txt à la place des familles
                    PublicValues.bTest_Txt_File = true;
                }

            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {

        }

    }
}
