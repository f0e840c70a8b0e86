// Stand-in for SABrowser.exe, the outside study browser that the Select Air palette starts beside
// Dranenix.dll with the study site's URL. It is not that browser: a small Windows Forms window
// that shows the URL it was given and lets the user pick a study file, which it copies to
// SABrowserOut.xml in the temp folder, where the palette loads it once this program has exited.
// Closed without a choice, it leaves none. It exits 0 either way.
using System;
using System.IO;
using System.Windows.Forms;

namespace SABrowser
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // The palette looks in %TEMP%.
            string sPathOut = Path.Combine(Environment.GetEnvironmentVariable("TEMP") ?? Path.GetTempPath(), "SABrowserOut.xml");

            Form form = new Form { Text = "SABrowser", Width = 600, Height = 160 };
            Label lblUrl = new Label { Text = args.Length > 0 ? args[0] : "", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
            Button btChoisir = new Button { Text = "Choisir une étude...", Dock = DockStyle.Bottom, Height = 40 };
            btChoisir.Click += (sender, e) =>
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Etude (*.xml)|*.xml|Tous les fichiers (*.*)|*.*" })
                {
                    if (dialog.ShowDialog(form) == DialogResult.OK)
                    {
                        File.Copy(dialog.FileName, sPathOut, true);
                        form.Close();
                    }
                }
            };
            form.Controls.Add(lblUrl);
            form.Controls.Add(btChoisir);

            Application.Run(form);
            return 0;
        }
    }
}
