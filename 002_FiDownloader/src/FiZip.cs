/*
 * Downloads a zip from a URL into the temp folder, unpacks it and lists the family files it holds
 * in the main window. The constructor works out the zip path and the extraction folder from the
 * URL and registers both for later deletion. DownloadFile starts an asynchronous download, and its
 * progress and completion events drive the rest. On completion the file is checked, ExtractAll
 * unpacks the outer zip and then the zips inside it, UpdateTreeview fills the window's list, and
 * MainWindow.DownloadCompleted receives the folder. A failure at any of these steps ends the
 * process through PublicValues.ExitAppli.
 */
using DralaliaFamily;
using Ionic.Zip;
using Ionic.Zlib;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;

namespace FiDownloader
{
    class FiZip
    {
        private Uri m_Url;
        private string m_sPathZipFile;
        private string m_sPathExtractFolder;
        private int m_progresseDownload;
        private MainWindow m_WindowsDownloder;
        /// <summary>
        /// Shared by DownloadFile and CancelDownload, so a download that has started can be
        /// cancelled.
        /// </summary>
        private WebClient wcClient = new WebClient();

        public FiZip(Uri url, MainWindow windowDownloader)
        {
            m_Url = url;
            m_WindowsDownloder = windowDownloader;

            string filename = GetFileNameFromURL(m_Url);
            string folderName = GetFileNameFromURLWithoutExtnsion(m_Url);

            m_sPathZipFile = Path.Combine(Path.GetTempPath(), filename + ".FiZip");
            m_sPathExtractFolder = Path.Combine(Path.GetTempPath(), folderName);

            // Both paths are registered before anything is written, so they are on the deletion
            // list even if the download fails.
            PublicValues.WritePathToDelete(m_sPathZipFile);
            PublicValues.WritePathToDelete(m_sPathExtractFolder);

            // Creates the shared logger only when App startup has not already done so, because
            // SetRapport and the event handlers use it.
            if (PublicValues.myFiLoger == null)
            {
                PublicValues.myFiLoger = new FiLog(PublicValues.sPathFiLog);
                PublicValues.myFiLoger.Message("******************************** Begin COMMAND FROM FIZIP *************");
            }
        }


        public void DownloadFile()
        {
            SetRapport("Debut telechargement");
            using (wcClient)
            {
                // Sends the cookie text read from the cookie file at startup along with the
                // request.
                wcClient.Headers.Add(HttpRequestHeader.Cookie, PublicValues.Uri_Cookie);
                wcClient.DownloadProgressChanged += wc_DownloadProgressChanged;
                wcClient.DownloadFileCompleted += wc_DownloadFileCompleted;
                // Returns as soon as the download starts; all later work happens in the two event
                // handlers.
                wcClient.DownloadFileAsync(m_Url, m_sPathZipFile);
            }
            // This line is logged right after the download starts, before it has finished.
            SetRapport("Fin telechargement 2");
        }

        private void SetRapport(string s)
        {
            Console.WriteLine("\n" + s);
            PublicValues.myFiLoger.Message(s);
            // Also appends the line to the window's report box, so a report can only be written
            // once the window exists.
            m_WindowsDownloder.txtRapport.AppendText("\n" + s);
        }

        public void CancelDownload()
        {
            wcClient.CancelAsync();
        }

        /// <summary>
        /// Runs once when the download ends. Errors are checked before cancellation, and either one
        /// ends the process with ERREUR_AUTRE.
        /// </summary>
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                PublicValues.myFiLoger.Message("Une erreur est survenue ! Détail : " + e.Error.Message, 1);
                PublicValues.myFiLoger.Message(e.Error);
                PublicValues.ExitAppli(FiExitCode.ERREUR_AUTRE);
                return;
            }

            if (e.Cancelled)
            {
                // l'opération est annulée
                PublicValues.myFiLoger.Message("Opération annulée !", 1);
                PublicValues.ExitAppli(FiExitCode.ERREUR_AUTRE);
                return;
            }

            SetRapport("Fin telechargement 1");

            PublicValues.myFiLoger.Message("telechargement terminée ok");
            m_WindowsDownloder.txtInfosPrincipal.Text = "Téléchargement terminé";

            // ExitAppli ends the process, so the later checks and the extraction never run when
            // the file is missing.
            if (!File.Exists(m_sPathZipFile))
            {
                SetRapport("Fichier non valide");
                PublicValues.myFiLoger.Message("Fichier non valide", 1);
                PublicValues.ExitAppli(FiExitCode.ERREUR_AUTRE);
            }

            FileInfo fileInfo = new FileInfo(m_sPathZipFile);
            // An empty file ends the process here; a non-empty file is extracted before the window
            // is told.
            if (fileInfo.Length == 0)
            {
                SetRapport("Fichier non valide 0ko");
                PublicValues.myFiLoger.Message("Fichier non valide 0ko", 1);
                PublicValues.ExitAppli(FiExitCode.ERREUR_AUTRE);
            }

            else
            {
                ExtractAll();
            }

            // on informe l'application du succés
            m_WindowsDownloder.DownloadCompleted(m_sPathExtractFolder);
        }
        private void ExtractAll()
        {
            try
            {
                // Checked first so that a downloaded file that is not a zip stops with a message
                // instead of reaching ZipFile.Read.
                if (!ZipFile.IsZipFile(m_sPathZipFile))
                {
                    SetRapport("Fichier non valide Erreur 212 :" + m_sPathZipFile);
                    PublicValues.myFiLoger.Message("Erreur 212 : Le fichier téléchargé  n'est pas valide.", 1);
                    PublicValues.ExitAppli(FiExitCode.ERREUR_AUTRE);
                    return;
                }
            }
            catch (Exception ex)
            {
                PublicValues.myFiLoger.Message(ex, 1);
                PublicValues.ExitAppli(FiExitCode.ERREUR_AUTRE);
                return;
            }

            SetRapport("Extraction en cours............." + m_sPathExtractFolder);
            using (ZipFile zipFiLe = ZipFile.Read(m_sPathZipFile))
            {
                foreach (ZipEntry eTemp in zipFiLe.Entries)
                {
                    string sfullName = Path.Combine(m_sPathExtractFolder, eTemp.FileName);
                    // Entries whose path leads out of the extraction folder, such as ..\x.rfa, are
                    // skipped. The second test also checks the entry name under its own folder,
                    // which is where Extract writes it.
                    if (!IsInsideFolder(m_sPathExtractFolder, sfullName)
                        || !IsInsideFolder(m_sPathExtractFolder, Path.Combine(sfullName, eTemp.FileName)))
                    {
                        SetRapport("Entrée ignorée : " + eTemp.FileName);
                        continue;
                    }
                    string sPathfolder = Path.GetDirectoryName(sfullName);
                    if (!Directory.Exists(sPathfolder))
                    {
                        Directory.CreateDirectory(sPathfolder);
                    }
                    // An entry with an empty name would resolve to the folder itself, so only its
                    // directory is created. Extract takes sfullName as its base folder, so each
                    // entry lands in a folder of its own name (Caisson\A.rfa\A.rfa). Composant
                    // looks for the RFA and the nested zip's folder (Caisson\Sub.zip\) there.
                    if (eTemp.FileName != string.Empty)
                    {
                        eTemp.Extract(sfullName, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                // extraction des zips sous repertoire
                foreach (string zTempFiLe in Directory.GetFiles(m_sPathExtractFolder, "*.zip", SearchOption.AllDirectories))
                {
                    // Each inner zip is unpacked into the folder that holds it, overwriting
                    // existing files. The file list is taken before this loop starts, so zips that
                    // come out of inner zips are not unpacked in turn.
                    string zTempFolder = Path.GetDirectoryName(zTempFiLe);
                    if (!Directory.Exists(zTempFolder))
                    {
                        Directory.CreateDirectory(zTempFolder);
                    }
                    using (ZipFile unz = ZipFile.Read(zTempFiLe))
                    {
                        foreach (ZipEntry eSub in unz.Entries)
                        {
                            // The same containment test as for the outer entries, measured against
                            // the inner zip's folder.
                            if (!IsInsideFolder(zTempFolder, Path.Combine(zTempFolder, eSub.FileName)))
                            {
                                SetRapport("Entrée ignorée : " + eSub.FileName);
                                continue;
                            }
                            eSub.Extract(zTempFolder, ExtractExistingFileAction.OverwriteSilently);
                        }
                    }
                }

                SetRapport("Extraction términé............." + m_sPathExtractFolder);
                try
                {
                    // A listing failure, such as finding no family file, ends the process with
                    // ERREUR_AUTRE.
                    UpdateTreeview(m_sPathExtractFolder);
                }
                catch (Exception ex)
                {
                    PublicValues.myFiLoger.Message(ex, 1);
                    PublicValues.ExitAppli(FiExitCode.ERREUR_AUTRE);
                }
            }
        }

        private void UpdateTreeview(string sFodlerPath)
        {

            // Checks the field rather than the argument; the one shown caller passes that same
            // folder.
            if (!Directory.Exists(m_sPathExtractFolder))
                throw new Exception("Directory.Exists=false");

            DirectoryInfo folderInfo = new DirectoryInfo(sFodlerPath);
            System.IO.FileInfo[] fileInfosTemp = null;
            // TEST_TXT_FILE swaps the *.rfa search for *.txt, and both searches cover every
            // subfolder.
            if (PublicValues.bTest_Txt_File)
            {
                fileInfosTemp = folderInfo.GetFiles("*.txt", SearchOption.AllDirectories);
            }
            else
            {
                fileInfosTemp = folderInfo.GetFiles("*.rfa", SearchOption.AllDirectories);
            }
            if (fileInfosTemp == null || fileInfosTemp.Count() == 0)
            {
                throw new Exception("Le fichier n'est pas valide, erreur 678dfg");
            }

            // The list is filled only in a normal run; in test or download-only mode the window's
            // list stays as it was.
            if (!PublicValues.bTest_Txt_File && !PublicValues.bOnly_Download)
            {
                // Old images and items are cleared first, and each new image is stored under its
                // item's display name.
                m_WindowsDownloder.imageListLargeFamille.Images.Clear();

                m_WindowsDownloder.listView.BeginUpdate();
                m_WindowsDownloder.listView.Items.Clear();

                foreach (System.IO.FileInfo famille in fileInfosTemp)
                {
                    FamilyItem item = new FamilyItem(famille);
                    m_WindowsDownloder.imageListLargeFamille.Images.Add(item.DisplayName, item.Image);
                    m_WindowsDownloder.listView.Items.Add(item);
                }
                m_WindowsDownloder.listView.EndUpdate();

                // Selecting the first item gives the insert button and a double-click something to
                // act on right away.
                if (m_WindowsDownloder.listView.Items.Count > 0)
                {
                    m_WindowsDownloder.listView.Focus();
                    m_WindowsDownloder.listView.Items[0].Selected = true;
                }
                m_WindowsDownloder.txtInfosPrincipal.Text = "Sélectionner la famille à insérer :";
                m_WindowsDownloder.btInserer.IsEnabled = true;
            }
        }

        /// <summary>
        /// Extracts only entries whose file name ends in .rfa, in any letter case, into the
        /// extraction folder with each entry's path kept. Entries that would land outside that
        /// folder are skipped.
        /// </summary>
        private void ExtractOnlyRFA()
        {
            using (ZipFile zipFiLe = ZipFile.Read(m_sPathZipFile))
            {
                SetRapport("Extraction en cours............." + m_sPathExtractFolder);
                ZipEntry[] zTemps = zipFiLe.Entries.Where(e => Path.GetFileName(e.FileName).ToUpper().EndsWith(".RFA")).ToArray();
                foreach (ZipEntry eTemp in zTemps)
                {
                    if (!IsInsideFolder(m_sPathExtractFolder, Path.Combine(m_sPathExtractFolder, eTemp.FileName)))
                    {
                        SetRapport("Entrée ignorée : " + eTemp.FileName);
                        continue;
                    }
                    eTemp.Extract(m_sPathExtractFolder);
                }
            }
        }

        /// <summary>
        /// Resolves both paths, gives the folder exactly one trailing separator and compares
        /// without regard to case. With the folder C:\T\pack, C:\T\pack\a.rfa is inside and
        /// C:\T\x.rfa (from pack\..\x.rfa) is not. C:\T\pack itself counts as inside through the
        /// second test.
        /// </summary>
        private static bool IsInsideFolder(string sFolder, string sPath)
        {
            string sBase = Path.GetFullPath(sFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                           + Path.DirectorySeparatorChar;
            string sFull = Path.GetFullPath(sPath);
            return sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase)
                   || string.Equals(sFull + Path.DirectorySeparatorChar, sBase, StringComparison.OrdinalIgnoreCase);
        }
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100 and sets the progress bar directly; each event
            // writes two report lines.
            m_progresseDownload = e.ProgressPercentage;
            SetRapport(m_progresseDownload.ToString());

            SetRapport($"{e.ProgressPercentage}% | {e.BytesReceived} bytes out of {e.TotalBytesToReceive} bytes downloaded.");
            m_WindowsDownloder.progressbarDownload.Value = m_progresseDownload;
        }

        private string GetFileNameFromURL(Uri uri)
        {
            string filename = Path.GetFileName(uri.LocalPath);
            if (string.IsNullOrEmpty(filename))
            {
                Random random = new Random();
                filename = "random" + random.Next(1, 9999);
            }
            return filename;
        }

        /// <summary>
        /// Draws its own random number, so for such a URL the folder name and the zip name can
        /// differ.
        /// </summary>
        private string GetFileNameFromURLWithoutExtnsion(Uri uri)
        {
            string filename = Path.GetFileNameWithoutExtension(uri.LocalPath);
            if (string.IsNullOrEmpty(filename))
            {
                Random random = new Random();
                filename = "random" + random.Next(1, 9999);
            }
            return filename;
        }
    }
}
