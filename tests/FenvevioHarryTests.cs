using System;
using System.IO;
using System.Linq;
using System.Text;
using CSVPhone;
using Xunit;

namespace Dranenix.Tests
{
    /// <summary>
    /// Une table comme "Atlantic Parameters Additionnal Informations.txt", séparée par des
    /// tabulations.
    /// </summary>
    public class FenvevioHarryTests
    {
        private static string Ecrire(params string[] lignes)
        {
            string sPath = Path.GetTempFileName();
            // ReadTSF lit avec l'encodage par défaut du système.
            File.WriteAllLines(sPath, lignes, Encoding.Default);
            return sPath;
        }

        [Fact]
        public void ReadTSF_LitLesValeursParColonneEtLigne()
        {
            string sPath = Ecrire(
                "ID\tGUID\tName\tDefaultValue\tDefault Unit\tPannelGroup\tIsInstance",
                "SA001\t2f1c6b1e-3a4d-4e5f-9a0b-1c2d3e4f5a6b\tDebit air neuf\t0\tm3/h\tDonnees\tInstance",
                "SA002\t7a8b9c0d-1e2f-4a3b-8c4d-5e6f7a8b9c0d",
                "SA003\t0f1e2d3c-4b5a-4968-8776-655443322110\tPuissance\t1\tkW\tElectricite\tType\tde trop");
            fenvevioHarry table = new fenvevioHarry();

            Assert.True(table.ReadTSF(sPath));

            Assert.Equal(7, table.GetnbCol());
            Assert.Equal(3, table.GetnbRow());
            Assert.Equal("m3/h", table.GetValue("Default Unit", 1));
            Assert.Equal("Type", table.GetValue("isinstance", 3));
            // La ligne 0 donne le nom de la colonne.
            Assert.Equal("Name", table.GetValue("Name", 0));
            // Une ligne courte garde la valeur par défaut, un champ de trop est ignoré.
            Assert.Equal("*UNDEF*", table.GetValue("Name", 2));
            Assert.Equal("*NULL*", table.GetValue("de trop", 3));
            Assert.Equal("*NULL*", table.GetValue("Name", 4));
            File.Delete(sPath);
        }

        /// <summary>
        /// Un nom de colonne répété dans l'en-tête : chaque champ va sous le nom de son en-tête.
        /// </summary>
        [Fact]
        public void ReadTSF_EnTeteRepete_ChampsSousLeurNom()
        {
            string sPath = Ecrire("ID\tName\tID\tGUID\tDefault Unit", "SA001\tDebit\tSA001\tg-1\tm3/h");
            fenvevioHarry table = new fenvevioHarry();

            Assert.True(table.ReadTSF(sPath));

            Assert.Equal(4, table.GetnbCol());
            Assert.Equal("g-1", table.GetValue("GUID", 1));
            Assert.Equal("m3/h", table.GetValue("Default Unit", 1));
            File.Delete(sPath);
        }

        /// <summary>
        /// Une colonne ajoutée après des lignes donne sa valeur par défaut aux lignes existantes.
        /// </summary>
        [Fact]
        public void AddCol_ApresDesLignes_LignesExistantesALaValeurParDefaut()
        {
            fenvevioHarry table = new fenvevioHarry();
            table.AddCol("ID");
            table.AddRow(2);

            table.AddCol("Unit", "m");

            Assert.Equal("m", table.GetValue("Unit", 2));
            Assert.True(table.SetValue("Unit", 1, "kW"));
            Assert.Equal("kW", table.GetValue("Unit", 1));
            Assert.Equal(3, table.AddRow(1));
            Assert.Equal("m", table.GetValue("Unit", 3));
        }

        [Fact]
        public void ReadTSF_FichierAbsent_Faux()
        {
            fenvevioHarry table = new fenvevioHarry();

            Assert.False(table.ReadTSF(Path.Combine(Path.GetTempPath(), "absent-" + Guid.NewGuid() + ".txt")));
            Assert.Equal(0, table.GetnbRow());
        }

        [Fact]
        public void ReadTSF_EnTeteDeMilleChamps_GardeLes999Premiers()
        {
            string[] entete = Enumerable.Range(1, 1000).Select(i => "C" + i).ToArray();
            string sPath = Ecrire(string.Join("\t", entete), string.Join("\t", entete.Select(c => "v" + c)));
            fenvevioHarry table = new fenvevioHarry();

            Assert.True(table.ReadTSF(sPath));

            Assert.Equal(999, table.GetnbCol());
            Assert.Equal("vC999", table.GetValue("C999", 1));
            Assert.Equal("*NULL*", table.GetValue("C1000", 1));
            File.Delete(sPath);
        }
    }
}
