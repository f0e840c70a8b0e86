using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Navigation;
using System.Reflection;

namespace Dranenix
{
    /// <summary>
    /// Logique d'interaction pour About.xaml
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            this.lblProduit.Content = AssemblyTitle;
            this.lblVersion.Content = String.Format("Version {0}", AssemblyVersion);
            this.lblVersionDownloader.Content = String.Format("Version downloader {0}", AssemblyName.GetAssemblyName(FiPublicValues.sPathFiDonwloader).Version);
        }

        public string AssemblyTitle
        {
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(
                    typeof(AssemblyTitleAttribute),
                    false);
                // If there is at least one Title attribute
                if (attributes.Length > 0)
                {
                    // Select the first one
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    // If it is not an empty string, return it
                    if (titleAttribute.Title != "")
                        return titleAttribute.Title;
                }
                // If there was no Title attribute, or if the Title attribute was the empty string, return the .exe name
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }



        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // e.Uri is not read; the address is fixed here and must match the XAML NavigateUri.
            FiPublicValues.GoToSiteWeb("http://www.editeur.example/");
        }

        private void Hyperlink_RequestNavigate2(object sender, RequestNavigateEventArgs e)
        {
            // Same rule as Hyperlink_RequestNavigate, for the other hyperlink.
            FiPublicValues.GoToSiteWeb("http://www.client.example/");
        }
    }
}
