/*
 * Tests EventHandlerDranenix.Execute against a Revit Document, started through a UIApplication
 * built on a UIDocument, after Inserer writes the insertion descriptor. Each test gets its own
 * temporary folder, with an empty Caisson.rfa, a log and a result-file path, all set on
 * FiPublicValues static fields; the xUnit collection attribute keeps these tests from running in
 * parallel with others that share those statics. The private SetParameterValue, rVal and
 * ConvertToRevitUnit methods are reached by reflection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

namespace Dranenix.Tests
{
    /// <summary>
    /// Le gestionnaire d'insertion sur le Revit de remplacement, lancé comme l'évènement externe le
    /// lance après un clic sur un composant : le descripteur de trois lignes est dans
    /// FiPublicValues.sPathResultFile.
    /// </summary>
    [Collection("FiPublicValues")]
    public class EventHandlerDranenixTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh folder named by a
        /// new GUID.
        /// </summary>
        private readonly string sPathDossier = Path.Combine(Path.GetTempPath(), "DranenixTests-" + Guid.NewGuid());
        private readonly string sPathRfa;

        public EventHandlerDranenixTests()
        {
            Directory.CreateDirectory(sPathDossier);
            // The family file can be empty, and the family still takes its name from the file
            // name, as the first test checks.
            sPathRfa = Path.Combine(sPathDossier, "Caisson.rfa");
            File.WriteAllText(sPathRfa, "");
            // These static fields are overwritten on every construction, so each test reads its
            // own descriptor and log.
            FiPublicValues.myFiLoger = new FiLog(Path.Combine(sPathDossier, "Dranenix.log"));
            FiPublicValues.sPathResultFile = Path.Combine(sPathDossier, "firesultdranenix");
        }

        public void Dispose()
        {
            // The recursive delete also removes the descriptor, the log and any shared parameter
            // file a test wrote there.
            Directory.Delete(sPathDossier, true);
        }

        private void Inserer(Document doc, string sType)
        {
            // Sans liste de paramètres : la troisième ligne est vide.
            File.WriteAllLines(FiPublicValues.sPathResultFile, new[] { sPathRfa, sType, "" });
            new EventHandlerDranenix().Execute(new UIApplication(new UIDocument(doc)));
        }

        [Fact]
        public void Execute_ChargeLaFamilleEtPlaceUneInstanceDeSonType()
        {
            Document doc = new Document();

            Inserer(doc, "");

            // Exactly one Family must exist, named after the .rfa file without its extension.
            Family family = Assert.IsType<Family>(Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(Family))));
            Assert.Equal("Caisson", family.Name);
            // The collector is limited to the active view, so the instance must have been placed
            // in that view.
            FamilyInstance instance = Assert.IsType<FamilyInstance>(Assert.Single(new FilteredElementCollector(doc, doc.ActiveView.Id).OfClass(typeof(FamilyInstance))));
            // With an empty type name, the instance uses the family's only symbol.
            Assert.Equal(family.GetFamilySymbolIds().Single(), instance.Symbol.Id);
        }

        [Fact]
        public void Execute_TypeDejaPresentDansUneAutreCasse_EstReutiliseSansChargerLaFamille()
        {
            Document doc = new Document();
            Family family;
            // The family is loaded beforehand and its symbol renamed to "Type A", so the
            // descriptor's "TYPE a" can only match if type names are compared ignoring case.
            Assert.True(doc.LoadFamily(sPathRfa, out family));
            FamilySymbol symbol = (FamilySymbol)doc.GetElement(family.GetFamilySymbolIds().Single());
            symbol.Name = "Type A";

            Inserer(doc, "TYPE a");

            // A single Family means Execute did not load the .rfa again.
            Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(Family)));
            FamilyInstance instance = Assert.IsType<FamilyInstance>(Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))));
            Assert.Same(symbol, instance.Symbol);
        }

        /// <summary>
        /// Un paramètre d'occurrence de type Nombre garde sa valeur, même avec une unité de
        /// longueur, comme dans la famille.
        /// </summary>
        [Fact]
        public void SetParameterValue_OccurrenceDeTypeNombre_NonConvertie()
        {
            Document doc = new Document();
            Inserer(doc, "");
            FamilyInstance instance = (FamilyInstance)new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Single();
            // A shared parameter file with one group and one NUMBER parameter named Coefficient is
            // written, then added to the family as an instance parameter and reloaded into the
            // project.
            doc.Application.SharedParametersFilename = Path.Combine(sPathDossier, "partages.txt");
            File.WriteAllLines(doc.Application.SharedParametersFilename, new[] {
                "GROUP\t1\tDonnees",
                "PARAM\t2f1c6b1e-3a4d-4e5f-9a0b-1c2d3e4f5a6b\tCoefficient\tNUMBER\t\t1\t1\t" });
            ExternalDefinition definition = (ExternalDefinition)doc.Application.OpenSharedParameterFile().Groups.Single().Definitions.Single();
            Document familyDocument = doc.EditFamily(instance.Symbol.Family);
            familyDocument.FamilyManager.AddParameter(definition, BuiltInParameterGroup.PG_DATA, true);
            familyDocument.LoadFamily(doc, new FamilyOption());
            // The overload is chosen by its exact signature (Document, Element, string, string,
            // string, bool).
            MethodInfo setValue = typeof(EventHandlerDranenix).GetMethod("SetParameterValue", BindingFlags.NonPublic | BindingFlags.Instance,
                null, new[] { typeof(Document), typeof(Element), typeof(string), typeof(string), typeof(string), typeof(bool) }, null);

            Assert.True((bool)setValue.Invoke(new EventHandlerDranenix(), new object[] { doc, instance, "Coefficient", "3", "m", false }));

            // The expected text is 3.0 formatted in the current culture: the value stays 3 instead
            // of becoming about 9.84 feet.
            Assert.Equal(3.0.ToString(), instance.Parameters.Single().AsValueString());
        }

        /// <summary>
        /// rVal et ConvertToRevitUnit, sur lesquels repose l'écriture des paramètres, atteints par
        /// réflexion puisque SetDataFamily nomme des types WPF.
        /// </summary>
        [Fact]
        public void ConversionDesUnites_EnFrancais()
        {
            // The thread culture is saved here and restored in the finally block, so later tests
            // on this thread keep their culture.
            CultureInfo cultureAvant = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                EventHandlerDranenix handler = new EventHandlerDranenix();
                // Looked up by name only, which assumes a single private instance method named
                // rVal.
                MethodInfo rVal = typeof(EventHandlerDranenix).GetMethod("rVal", BindingFlags.NonPublic | BindingFlags.Instance);
                MethodInfo convert = typeof(EventHandlerDranenix).GetMethod("ConvertToRevitUnit", BindingFlags.NonPublic | BindingFlags.Instance,
                    null, new[] { typeof(double), typeof(string), typeof(ForgeTypeId) }, null);
                Func<string, double> val = s => (double)rVal.Invoke(handler, new object[] { s });
                Func<double, string, ForgeTypeId, double> cnv = (v, u, t) => (double)convert.Invoke(handler, new object[] { v, u, t });

                // Les deux séparateurs décimaux sont acceptés ; %, espaces retirés ; illisible = 0.
                // Aussi là où le point est le séparateur décimal.
                foreach (string culture in new[] { "fr-FR", "en-US" })
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
                    Assert.Equal(12.5, val("12.5 %"));
                    Assert.Equal(1200.25, val("1 200,25"));
                    Assert.Equal(0.0, val("n/a"));
                }
                Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");

                // 3 m becomes 3 / 0.3048 ≈ 9.8425 feet, compared to 9 decimal places.
                Assert.Equal(3 / 0.3048, cnv(3, "m", null), 9);
                // 360 m3/h / 101.940647731 ≈ 3.5315, and the "M3/h" spelling checks that the unit
                // is matched regardless of case.
                Assert.Equal(360 / 101.940647731, cnv(360, "M3/h", null), 9);
                // 20 °C becomes 20 + 273.15 = 293.15.
                Assert.Equal(293.15, cnv(20, "°C", null), 9);
                Assert.Equal(2 * 10.7639104167 * 1000, cnv(2, "kW", null), 9);
                // An unknown unit such as "pouces" returns the value unchanged.
                Assert.Equal(7.0, cnv(7, "pouces", null));
                // With the Integer spec, even a length unit leaves the value unchanged.
                Assert.Equal(3.0, cnv(3, "m", SpecTypeId.Int.Integer));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = cultureAvant;
            }
        }
    }
}
