/*
 * Tests FiPublicValues.DeleteTempFiles by building a throwaway LOCALAPPDATA containing
 * temp\DralaliaPathToDelete.txt. The test puts paths in that list and in the static PathToDelete
 * collection, then checks that each listed path, the FiCookie file in the real temp folder and the
 * list file itself are all gone.
 */
using System;
using System.IO;
using Xunit;

namespace Dranenix.Tests
{
    [Collection("FiPublicValues")]
    public class FiPublicValuesTests
    {
        /// <summary>
        /// Ce qu'OnShutdown lance : les fichiers de la session, ceux que DownLoadTXT a notés et
        /// ceux que FiDownloader a ajoutés à DralaliaPathToDelete.txt sont supprimés.
        /// </summary>
        [Fact]
        public void DeleteTempFiles_SupprimeLesFichiersDeLaSession()
        {
            string sPathDossier = Path.Combine(Path.GetTempPath(), "DranenixTests-" + Guid.NewGuid());
            // LOCALAPPDATA is redirected to the test folder and restored in the finally block, so
            // the list that DeleteTempFiles reads is the one written here.
            string sLocalAppDataAvant = Environment.GetEnvironmentVariable("LOCALAPPDATA");
            Directory.CreateDirectory(Path.Combine(sPathDossier, "temp"));
            Environment.SetEnvironmentVariable("LOCALAPPDATA", sPathDossier);
            try
            {
                string sPathListe = Path.Combine(sPathDossier, @"temp\DralaliaPathToDelete.txt");
                string sPathZip = Path.Combine(sPathDossier, "Caisson.zip.FiZip");
                string sPathExtraction = Path.Combine(sPathDossier, "Caisson");
                string sPathCopie = Path.Combine(sPathDossier, "copie.txt");
                // This file sits in the system temp folder, not in the test folder.
                string sPathCookie = Path.Combine(Path.GetTempPath(), "FiCookie");
                File.WriteAllText(sPathZip, "zip");
                Directory.CreateDirectory(Path.Combine(sPathExtraction, "sous-dossier"));
                File.WriteAllText(Path.Combine(sPathExtraction, "sous-dossier", "Caisson.rfa"), "rfa");
                File.WriteAllText(sPathCopie, "copie");
                File.WriteAllText(sPathCookie, "");
                File.WriteAllLines(sPathListe, new[] { sPathZip, sPathExtraction });
                // PathToDelete is a static collection, so this entry goes into the list shared by
                // the whole process.
                FiPublicValues.PathToDelete.Add(sPathCopie);

                FiPublicValues.DeleteTempFiles();

                Assert.False(File.Exists(sPathZip));
                Assert.False(Directory.Exists(sPathExtraction));
                Assert.False(File.Exists(sPathCopie));
                Assert.False(File.Exists(sPathCookie));
                Assert.False(File.Exists(sPathListe));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LOCALAPPDATA", sLocalAppDataAvant);
                Directory.Delete(sPathDossier, true);
            }
        }
    }
}
