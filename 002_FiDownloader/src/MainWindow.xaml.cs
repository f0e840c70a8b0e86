/*
 * Shows download progress and the list of extracted families, and turns the user's choice into a
 * result file and an exit code. The download starts once the window has been drawn. FiZip then
 * writes to this window's controls and calls DownloadCompleted when it is done.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using DralaliaFamily;
using Ionic.Zip;
using Ionic.Zlib;
using Encoder = System.Drawing.Imaging.Encoder;

namespace FiDownloader
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // In download-only mode the list is never filled, so the window is shrunk to a height
            // of 135 to show only the title and progress.
            if (PublicValues.bOnly_Download)
            {
                lblTitle.Text = "Téléchargement en cours...";
                Height = 135;
            }
        }
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            txtRapport.Text += "Debut Telechargement 12";
            // Starts after the window is first drawn, so the report box and progress bar show
            // progress from the beginning.
            FiZip fiZip = new FiZip(new System.Uri(PublicValues.Uri_Principal.ToString()), this);
            fiZip.DownloadFile();
        }

        private void btAnnuler_Click(object sender, RoutedEventArgs e)
        {
            // Cancel ends the process with code 0 and writes no result file.
            PublicValues.ExitAppli(FiExitCode.NORMAL_CLOSE);
        }

        private void InserertSelectedElement()
        {
            if (listView.SelectedItems.Count > 0)
            {
                // Acts on the focused item, not on the first selected one; nothing happens if that
                // item is not a FamilyItem.
                FamilyItem item = listView.FocusedItem as FamilyItem;
                if (item != null)
                {
                    // Overwrites the result file with the chosen file's full path, then exits with
                    // code 100.
                    StreamWriter sResult = new StreamWriter(PublicValues.sPathResultFile);
                    sResult.Write(item.fileInfo.FullName);
                    sResult.Close();
                    PublicValues.ExitAppli(FiExitCode.NORMAL_OK);
                }
            }

        }
        private void btInserer_Click(object sender, RoutedEventArgs e)
        {
            InserertSelectedElement();
        }

        private void listView_DoubleClick(object sender, EventArgs e)
        {
            InserertSelectedElement();
        }

        /// <summary>
        /// Gère la fin du téléchargement lorsque seul le téléchargement est demandé
        /// </summary>
        /// <param name="TargetPath">Dossier d'extraction</param>
        public void DownloadCompleted(string TargetPath)
        {
            // In a normal run this does nothing, and the user's later choice writes the result
            // instead. In download-only mode the extraction folder is written and the process
            // exits with code 100.
            if (PublicValues.bOnly_Download)
            {
                StreamWriter sResult = new StreamWriter(PublicValues.sPathResultFile);
                sResult.Write(TargetPath);
                sResult.Close();
                PublicValues.ExitAppli(FiExitCode.NORMAL_OK);
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }
    }
}
