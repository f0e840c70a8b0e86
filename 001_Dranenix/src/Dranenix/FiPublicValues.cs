/*
 * Holds the add-in's shared static state: the logger and Revit application set at startup, the
 * document of the last activated view, temp-file paths, pane GUIDs and the list of supported
 * versions. It also opens URLs, builds ribbon push buttons from either a GDI+ image or an icon
 * file stored next to the assembly, and removes session temp files at shutdown. The static fields
 * are null until ExtAppSAPannel.OnStartup and its ViewActivated handler assign them, so any code
 * that reads them must run after startup.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;

namespace Dranenix
{
    class FiPublicValues
    {
        /// <summary>
        /// This is null until OnStartup assigns it. OnShutdown and the ViewActivated handler call
        /// it without a null check.
        /// </summary>
        internal static FiLog myFiLoger ;
        internal static Autodesk.Revit.UI.UIControlledApplication m_Application;
        /// <summary>
        /// This is replaced on every view activation, so it holds the document of the most recently
        /// activated view.
        /// </summary>
        internal static Document TestDoc { get; set; }

        /// <summary>
        /// The path is the temp folder plus the assembly name with no extension. For example,
        /// ...\Dranenix.dll gives &lt;temp&gt;\Dranenix. OnStartup uses it as the session log file.
        /// </summary>
        internal static string sPathFiLog = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().Location));
        internal static string sPathCookieFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FiCookie");
        internal static string sPathResultFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "firesultdranenix");
        /// <summary>
        /// This is the folder of this DLL. The Icones subfolder and FiDownloader.exe are resolved
        /// relative to it.
        /// </summary>
        internal static string sPathRepertoireDll = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        internal static string sPathFiDonwloader = System.IO.Path.Combine(sPathRepertoireDll, "FiDownloader.exe");

        /// <summary>
        /// These GUIDs identify the two dockable panes registered in OnStartup, and the two values
        /// must stay different.
        /// </summary>
        internal static readonly Guid DranenixGuid = new Guid("461e5180-7097-4f6c-a100-5a74648139eb");
        internal static readonly Guid SAPannelGuid = new Guid("461e5180-7097-4f6c-a100-5a74648144eb");

        /// <summary>
        /// Méthode pour ouvrir une url dans un navigateur Web
        /// </summary>
        /// <param name="sUrl">Url</param>
        public static void GoToSiteWeb(string sUrl)
        {
            try
            {
                // Errors from launching the URL are shown in a message box instead of being thrown
                // to the caller.
                Process.Start(sUrl);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }
        public static string UrLHomePage = "https://www.dranenix.example?source=Revit";
        public static bool DevModeLink = false;

        /// <summary>
        /// Méthode retournant la version de Revit (tel que '2018')
        /// </summary>
        /// <param name="application">UIControlledApplication</param>
        /// <returns>string</returns>
        public static string GetRevitVersion(UIControlledApplication application)
        {
            // Returns the host's version string, for example "2018", which can be compared against
            // listSupportedVersion.
            return application.ControlledApplication.VersionNumber;
        }

        /// <summary>
        /// Liste des versions Revit prises en charge
        /// </summary>
        internal static List<string> listSupportedVersion = new List<string>() { "2017", "2018", "2019", "2020", "2021", "2022", "2023", "2024" };

        /// <summary>
        /// liste des fichiers a supprimer a la fin de la session
        /// </summary>
        internal static List<string> PathToDelete = new List<string>();

        /// <summary>
        /// Méthode pour supprimer les fichiers temporaire generé pendant la session
        /// </summary>
        public static void DeleteTempFiles()
        {
            //inscrit les dossiers qu'utilise actuellement l'application dans un fichier texte 
            string pathFileToDelete = System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("LOCALAPPDATA"), @"temp\DralaliaPathToDelete.txt");

            // The paths are added on every call to a static list. A second call therefore adds
            // duplicates, and deleting an already-missing path simply fails silently below.
            PathToDelete.Add(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Dranenix"));
            PathToDelete.Add(sPathCookieFile);
            PathToDelete.Add(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "FiDownloader"));
            PathToDelete.Add(sPathResultFile);
            PathToDelete.Add(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ParameterList.xml"));
            PathToDelete.Add(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Fisalog.log"));

            // Append mode keeps any lines left by an earlier run that ended before the list file
            // was removed, so those paths are retried now.
            StreamWriter writer = new StreamWriter(pathFileToDelete,true);
            foreach (string path in PathToDelete) 
            {
                writer.WriteLine(path);
            }
            writer.Close();


            //utilise le fichier texte pour supprimer les dossiers temporaire
            StreamReader reader = new StreamReader(pathFileToDelete);
            // Each line is tried both as a file and as a directory (recursively), because the list
            // mixes both kinds. Whichever call does not apply throws, and that error is ignored.
            while (!reader.EndOfStream)
            {
                string path = reader.ReadLine();
                try
                {
                    File.Delete(path);

                }
                catch
                {

                }
                try
                {
                    Directory.Delete(path, true);
                }
                catch
                {


                }

            }
            // The reader must be closed before the list file is deleted, because an open handle
            // would make File.Delete fail.
            reader.Close(); 

            //supprime un fichier texte avec les dossiers temporaire si ils sont present
            try
            {
                // A failure here is ignored. The leftover file is then reused in append mode by
                // the next call.
                File.Delete(pathFileToDelete);
            }
            catch 
            { 
            
            }

        }



        /// <summary>
        /// The existence of the DLL is checked before the ribbon is touched. The tooltip and
        /// contextual help are set only when their strings are non-empty.
        /// </summary>
        public  static PushButton AddPushButton(Autodesk.Revit.UI.RibbonPanel ribbonPanel, string sId, string sName, string sPathDLL, string sSpaceName, System.Drawing.Image imageIcon, string sToolTip = "", string sUrlHelp = "")
        {
            if (!File.Exists(sPathDLL))
                throw new System.Exception("erreur 21qs5 " + sPathDLL);
            // sSpaceName is the full name of the command class that Revit loads from sPathDLL when
            // the button is clicked.
            PushButton runButton = ribbonPanel.AddItem(CreateButton(sId, sName, sPathDLL, sSpaceName)) as PushButton;
            runButton.LargeImage = ConvertImageToImageSource(imageIcon);
            if (!string.IsNullOrEmpty(sToolTip))
            {
                runButton.ToolTip = sToolTip;
            }
            if (!string.IsNullOrEmpty(sUrlHelp))
            {
                var contextualHelp = new ContextualHelp(ContextualHelpType.Url, sUrlHelp);
                runButton.SetContextualHelp(contextualHelp);
            }
            return runButton;
        }


        /// <summary>
        /// The icon is taken from the Icones folder next to this DLL. The icon file is checked
        /// before the DLL, and both failures throw with the same code followed by the missing path.
        /// This overload adds no contextual help.
        /// </summary>
        public static PushButton AddPushButton(Autodesk.Revit.UI.RibbonPanel ribbonPanel, string sId, string sName, string sPathDLL, string sSpaceName, string sNameIcon, string sToolTip = "")
        {
            string pathIcon = System.IO.Path.Combine(sPathRepertoireDll, @"Icones\" + sNameIcon);
            if (!File.Exists(pathIcon))
                throw new System.Exception("erreur 21qs5 " + pathIcon);
            if (!File.Exists(sPathDLL))
                throw new System.Exception("erreur 21qs5 " + sPathDLL);
            PushButton runButton = ribbonPanel.AddItem(new PushButtonData(sId, sName, sPathDLL, sSpaceName)) as PushButton;
            // The BitmapImage is loaded from an absolute file URI built from the checked icon
            // path.
            runButton.LargeImage = new BitmapImage(new Uri(pathIcon));
            if (!string.IsNullOrEmpty(sToolTip))
            {
                runButton.ToolTip = sToolTip;
            }
            return runButton;
        }

        public static PushButtonData CreateButton(string sId, string sName, string sPathDLL, string sSpaceName)
        {
            return new PushButtonData(sId, sName, sPathDLL, sSpaceName);
        }

        /// <summary>
        /// DeleteObject frees the GDI handle created by GetHbitmap, which the garbage collector
        /// does not release on its own.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Copies the GDI+ image into a Bitmap, then builds a WPF BitmapSource from its GDI handle
        /// for the ribbon. The handle and the Bitmap are released once the BitmapSource is built.
        /// </summary>
        public static ImageSource ConvertImageToImageSource(System.Drawing.Image imageIcon)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(imageIcon);
            IntPtr hBitmap = bitmap.GetHbitmap();
            ImageSource imageIconSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);
            bitmap.Dispose();
            return imageIconSource;
        }
    }
}
