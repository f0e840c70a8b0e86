using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using Dranenix;
using System.Diagnostics;

namespace Test_Pannel
{
    /// <summary>
    /// Logique d'interaction pour Composant.xaml
    /// </summary>
    public partial class Composant : UserControl
    {
        /// <summary>
        /// Set by SetItemFromXML; that call must come before any click handler, which all read the
        /// RfaSource and ParameterList children from it.
        /// </summary>
        private xmlFenvevioClass xmlItem;
        /// <summary>
        /// Kept as a field so ImageDownloadComplete can assign the same bitmap once a remote
        /// download finishes.
        /// </summary>
        private BitmapImage bBitmap;
        
        //Constructeur
        public Composant()
        {
            InitializeComponent();
        }

        //Event
        public event System.EventHandler GoInsertCommand;

        //Download de l'image PictureURL" se fait en asynchrone
        public void ImageDownloadComplete(object sender, EventArgs e)
        {
            this.pctCaisson.Source = bBitmap;
        }
        
        //Publique - Remplie le composant
        public void SetItemFromXML(xmlFenvevioClass inItem)
        {
            // On garde l'xmlFenvevioClass passé en paramétre
            this.xmlItem = inItem;
            
            // Only the first "General" child is read.
            xmlFenvevioClass xmlGE = inItem.GetChild("General",0);

            //Mise à jour du Libellé du composant
            this.lblCaisson.Text=xmlGE.GetValue("Title","**UNDEF**");

            //Mise à jour de la TIP et visibilité du bouton i
            ToolTip tip = new ToolTip();
            string myDescrption = xmlGE.GetValue("Description","**UNDEF**");
            // Only an empty Description hides the info icon; a missing one yields "**UNDEF**" and
            // still shows it.
            if (myDescrption == "")
            {
                this.pctInfo.Visibility = Visibility.Hidden;
            }
            else
            {
                this.pctInfo.Visibility = System.Windows.Visibility.Visible;
                tip.Content = myDescrption;
                this.pctInfo.ToolTip=tip;
            }


            //Chargement de l'Image
            try
            {
                // The handler is attached before EndInit so it is in place when a download starts.
                // A missing or relative PictureURL ("**UNDEF**") makes the Uri constructor throw,
                // and the catch leaves the tile without a picture.
                bBitmap = new BitmapImage();
                bBitmap.DownloadCompleted += ImageDownloadComplete;
                bBitmap.BeginInit();
                bBitmap.UriSource=new Uri(xmlGE.GetValue("PictureURL","**UNDEF**"));
                bBitmap.EndInit();
               
                //Téléchargment déjà effectué - la fonction "ImageDownloadComplete" n'a pas été appellée
                if (!bBitmap.IsDownloading)
                {
                    // Local or cached sources finish inside EndInit without raising
                    // DownloadCompleted, so the source is set here.
                    this.pctCaisson.Source = bBitmap;
                }
                
            }
            catch { }

        }

        /// <summary>
        /// Requires a GoInsertCommand subscriber, since the event is raised directly. Returns false
        /// when the URL is empty, the downloader exit code is not 100, or no RFA is found.
        /// </summary>
        public bool DownloadAndInsert(object sender, MouseButtonEventArgs e)
        {
            bool RetVal=true;  //Tout est OK par défaut

            string myPathDir;  //Répertoire où le ZIP est décompressé ou ou est le RFA
            string myPathFileRFA; //Chemin complet du fichier RFA pour l'insertion
            
            StreamWriter objWriter;

            //String fichier descripteur pour transmettre les infos via les arguments
            string myTmpFile = FiPublicValues.sPathResultFile;

            //Les info requise d'apres le XML
            xmlFenvevioClass xmlRS = xmlItem.GetChild("RfaSource",0);
            string sMyURL = xmlRS.GetValue("ZipURL");
            string sZipfileNameInZip = xmlRS.GetValue("SubZipFileName","");
            string sMyRFAFileName = xmlRS.GetValue("RfaFileName");
            string myRevitType= xmlRS.GetValue("RevitTypeName");

          
            //Cas specifique le champs SubZipFileName
            if (sZipfileNameInZip.Length<=4) sZipfileNameInZip = ""; //Champ inexistant

            if (sZipfileNameInZip != "")
            {
                // Appending "&" turns "Contains" into a case-insensitive ends-with test: "Kit01"
                // becomes "Kit01.zip", while "Kit01.ZIP" is kept as is.
                if (! (sZipfileNameInZip.ToUpper() + "&").Contains(".ZIP&")) sZipfileNameInZip += ".zip";
            }

            if (sMyURL == "")
            {
                MessageBox.Show("URL de téléchargement non définie.");
                RetVal = false;
            }
            else
            {
                // The local folder is named after the archive, so ".../Caisson.zip" gives
                // %TEMP%\Caisson.
                myPathDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(sMyURL));

               if (sZipfileNameInZip !="") myPathDir = System.IO.Path.Combine(myPathDir, sZipfileNameInZip);

                myPathFileRFA = System.IO.Path.Combine(myPathDir, sMyRFAFileName);

                if (!File.Exists(myPathFileRFA))
                {
                    // Second candidate: a folder named like the RFA, holding the RFA, as in
                    // Caisson\A.rfa\A.rfa.
                    myPathFileRFA = System.IO.Path.Combine(myPathFileRFA, sMyRFAFileName);
                }

                int iResult;
                
                // S'il n'existe pas en local, on download depuis le serveur
                if (!File.Exists(myPathFileRFA))
                {

                    // Truncates the cookie file to zero length before every download.
                    objWriter = new StreamWriter(FiPublicValues.sPathCookieFile);
                    objWriter.Write("");
                    objWriter.Close();


                    // Quotes in the URL become %22 so it stays one quoted argument. WaitForExit
                    // blocks the UI thread until the downloader ends.
                    Process myPro = System.Diagnostics.Process.Start(FiPublicValues.sPathFiDonwloader, "\"" + sMyURL.Replace("\"", "%22") + "\" DOWNLOAD_ONLY");
  
                    myPro.WaitForExit();
                    iResult = myPro.ExitCode;
                  

                    //Si tout est ok pour le download du ZIP
                    if (iResult == 100)
                    {
                        //Oui, le Zip a été téléchargé et décompressé. 
                        //Le chemin du RFA est disponible dans le fichier Descripteur myTmpFile
                        System.IO.StreamReader objReader = new StreamReader(myTmpFile);
                        // The downloader writes the extract folder on the first line of the same
                        // file that is later overwritten with the insert descriptor.
                        myPathDir = objReader.ReadLine();
                        objReader.Close();

                        if (sZipfileNameInZip != "") myPathDir = System.IO.Path.Combine(myPathDir, sZipfileNameInZip);

                        // Holding Ctrl opens the extract folder in Explorer.
                        if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || (System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl)))
                        {
                            System.Diagnostics.Process.Start("explorer.exe", "\"" + myPathDir + "\"");
                        }

                        myPathFileRFA = System.IO.Path.Combine(myPathDir, sMyRFAFileName);
                        if (!File.Exists(myPathFileRFA))
                        {
                            myPathFileRFA = System.IO.Path.Combine(myPathFileRFA, sMyRFAFileName);
                        }
                    }
                }
                else
                {
                    // The RFA is already on disk, so the download is skipped and treated as a
                    // success.
                    iResult = 100;
                
                }

               
                if (iResult == 100)
                {
                    if (!File.Exists(myPathFileRFA))
                    {

                        MessageBox.Show("Le ficher RFA est introuvable dans le zip téléchargé.\n" + myPathFileRFA);
                        RetVal = false;
                    }
                    else
                    {
                        // ON analyse la valeur que doit prendre un parametre à l'insertion
                        // Ces valeurs sont contenue dans les noeuds "Parameter"
                        // On les sérialise en ecrivant le noeund du ParamExcp dans un fichier XML
                        // Le chemin de ce fichier est trasnmis au Macro C#

                        xmlFenvevioClass xmlPL = xmlItem.GetChild("ParameterList", 0);

                        string myPathFilePARAMEXCP = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ParameterList.xml");
                        xmlPL.SaveXMLNode(myPathFilePARAMEXCP);
                        // Holding Ctrl opens the parameter XML with its associated program.
                        if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || (System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl)))
                        {
                            System.Diagnostics.Process.Start(myPathFilePARAMEXCP);
                        }


                        // Holding Shift still writes the XML but passes an empty path, so the host
                        // receives no parameter list.
                        if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftShift) || (System.Windows.Input.Keyboard.IsKeyDown(Key.RightShift)))
                        {
                            myPathFilePARAMEXCP = "";
                        }



                        // Descriptor format is three lines: RFA path, Revit type name, parameter
                        // XML path.
                        objWriter = new StreamWriter(myTmpFile);
                        objWriter.WriteLine(myPathFileRFA);
                        objWriter.WriteLine(xmlRS.GetValue("RevitTypeName",""));
                        objWriter.WriteLine(myPathFilePARAMEXCP);
                        objWriter.Close();

                        //Evenement vers la page Home pour le begin transaction
                        GoInsertCommand(sender, e);
                    }
                    
                }
                else
                {
                   
                    // Non-100 exit codes fail with no message here.
                    RetVal = false;
                }
            }


            return RetVal;
        }

        private void lblCaisson_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DownloadAndInsert(sender, e);
        }

        private void pctCaisson_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DownloadAndInsert(sender, e);
        }

        private void pctPaint_MouseUp(object sender, MouseButtonEventArgs e)
        {
            StreamWriter objWriter;

            string myTmpFile = FiPublicValues.sPathResultFile;

            xmlFenvevioClass xmlPL = xmlItem.GetChild("ParameterList", 0);

            string myPathFilePARAMEXCP = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ParameterList.xml");
            xmlPL.SaveXMLNode(myPathFilePARAMEXCP);


            if (System.Windows.Input.Keyboard.IsKeyDown(Key.LeftCtrl) || (System.Windows.Input.Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                System.Diagnostics.Process.Start(myPathFilePARAMEXCP);
            }


            objWriter = new StreamWriter(myTmpFile);
            // Same three-line descriptor, with the RFA path and type name left empty; only the
            // parameter file path is filled.
            objWriter.WriteLine("");
            objWriter.WriteLine("");
            objWriter.WriteLine(myPathFilePARAMEXCP);

            objWriter.Close();

            //Evenement vers la page Home pour le begin transaction
            GoInsertCommand(sender, e);

        }
    }
}
