/*
 * Tests xmlFenvevioClass on a sample study written to a temporary file for each test. The tests
 * cover case-insensitive matching of the root, children and values, counting children, defaults
 * for missing children, failure on a wrong root or a missing file, the exception for an index past
 * the end, growing children through SetValue, and saving one subtree as its own document that can
 * be loaded again.
 */
using System;
using System.IO;
using Test_Pannel;
using Xunit;

namespace Dranenix.Tests
{
    /// <summary>
    /// Une étude comme celle que la palette lit : racine SA2Revit, General/Description, puis un
    /// Item par composant.
    /// </summary>
    public class XmlFenvevioClassTests : IDisposable
    {
        /// <summary>
        /// The second item and its GENERAL and TYPE tags are written in other cases on purpose, to
        /// test case-insensitive lookup.
        /// </summary>
        private const string Etude = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<SA2Revit>
  <General><Description>Logements Bât. A</Description></General>
  <Item>
    <General><Type>Main</Type><Title>Caisson</Title><Description>Caisson double flux</Description><PictureURL>https://images.example/caisson.png</PictureURL></General>
    <RfaSource><ZipURL>https://familles.example/Caisson.zip</ZipURL><RfaFileName>Caisson.rfa</RfaFileName><RevitTypeName>Type A</RevitTypeName></RfaSource>
    <ParameterList>
      <Parameter><ID>SA001</ID><Value>1,5</Value><Unit>m</Unit></Parameter>
      <Parameter><ID>SA002</ID><Value>360</Value><Unit>m3/h</Unit></Parameter>
    </ParameterList>
  </Item>
  <item>
    <GENERAL><TYPE>Accessory</TYPE><Title>Bouche</Title></GENERAL>
  </item>
</SA2Revit>";

        /// <summary>
        /// The temporary file is created when the field is initialized, and the constructor then
        /// fills it with the study.
        /// </summary>
        private readonly string sPathEtude = Path.GetTempFileName();

        public XmlFenvevioClassTests()
        {
            File.WriteAllText(sPathEtude, Etude);
        }

        public void Dispose()
        {
            File.Delete(sPathEtude);
        }

        [Fact]
        public void Load_LitLesValeursSansTenirCompteDeLaCasse()
        {
            xmlFenvevioClass myXML = new xmlFenvevioClass();

            // The lowercase root name "sa2revit" matches the SA2Revit element.
            Assert.True(myXML.Load(sPathEtude, "sa2revit"));
            Assert.Equal(sPathEtude, myXML.FileName);
            Assert.Equal("Logements Bât. A", myXML.GetChild("General", 0).GetValue("Description", "", 0));
            // "Item" and "item" are counted together, giving 2.
            Assert.Equal(2, myXML.ChildCount("Item"));
            // Index 1 is the lowercase item, whose GENERAL/TYPE is still found under "General" and
            // "Type".
            Assert.Equal("Accessory", myXML.GetChild("Item", 1).GetChild("General", 0).GetValue("Type", "**UNDEF**", 0));
            xmlFenvevioClass xmlPL = myXML.GetChild("Item", 0).GetChild("ParameterList", 0);
            Assert.Equal("m3/h", xmlPL.GetChild("Parameter", 1).GetValue("Unit"));
            // Un enfant absent donne la valeur par défaut.
            Assert.Equal("**UNDEF**", myXML.GetChild("Item", 1).GetChild("General").GetValue("PictureURL"));
            // The second item has no RfaSource, so the given default "" is returned.
            Assert.Equal("", myXML.GetChild("Item", 1).GetValue("RfaSource", ""));
        }

        [Fact]
        public void Load_MauvaiseRacine_LaisseVideEtFaux()
        {
            xmlFenvevioClass myXML = new xmlFenvevioClass();

            // A root name that does not match fails, leaving xmlRootNode null and FileName empty.
            Assert.False(myXML.Load(sPathEtude, "ParameterList"));
            Assert.Null(myXML.xmlRootNode);
            Assert.Equal("", myXML.FileName);
            Assert.False(myXML.Load(Path.Combine(Path.GetTempPath(), "absent-" + Guid.NewGuid() + ".xml"), "SA2Revit"));
        }

        [Fact]
        public void GetChild_AuDelaDuNombre_LeveUneException()
        {
            xmlFenvevioClass myXML = new xmlFenvevioClass();
            myXML.Load(sPathEtude, "SA2Revit");

            // Assert.Throws needs the exact Exception type, and the message reports that the limit
            // is 2.
            Exception ex = Assert.Throws<Exception>(() => myXML.GetChild("Item", 2));
            Assert.Contains("Max=2", ex.Message);
        }

        [Fact]
        public void SetValue_AjouteLesEnfantsManquants()
        {
            xmlFenvevioClass myXML = new xmlFenvevioClass();
            // An empty path with a root name succeeds and gives an empty ParameterList root.
            Assert.True(myXML.Load("", "ParameterList"));

            // Writing at index 2 first creates the missing Unit elements at indexes 0 and 1, with
            // empty text.
            myXML.SetValue("Unit", "kW", 2);

            Assert.Equal(3, myXML.ChildCount("Unit"));
            Assert.Equal("", myXML.GetValue("Unit", "**UNDEF**", 0));
            Assert.Equal("kW", myXML.GetValue("Unit", "**UNDEF**", 2));
            // DumpXML returns false for this document, which was loaded from an empty path.
            Assert.False(myXML.DumpXML());
        }

        [Fact]
        public void SaveXMLNode_EcritLeNoeudSeulAvecSaDeclaration()
        {
            xmlFenvevioClass myXML = new xmlFenvevioClass();
            myXML.Load(sPathEtude, "SA2Revit");
            string sPathParam = Path.GetTempFileName();

            // The nested ParameterList is saved alone, with an XML declaration and none of its
            // ancestors.
            Assert.True(myXML.GetChild("Item", 0).GetChild("ParameterList", 0).SaveXMLNode(sPathParam));

            string sContenu = File.ReadAllText(sPathParam);
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", sContenu);
            Assert.DoesNotContain("SA2Revit", sContenu);
            // Relu comme le gestionnaire d'insertion le relit.
            xmlFenvevioClass xmlPL = new xmlFenvevioClass();
            Assert.True(xmlPL.Load(sPathParam, "ParameterList"));
            // "1,5" is kept as the raw text, without being parsed as a number.
            Assert.Equal("1,5", xmlPL.GetChild("Parameter", 0).GetValue("Value"));
            File.Delete(sPathParam);
        }
    }
}
