/*
 * Places a Revit family instance and fills its parameters from an XML list, running as an external
 * event handler so that Revit calls Execute inside a valid API context. Execute reads a result
 * file of up to three lines (family path, type name, XML path). It then either reuses or loads the
 * family, prompts for placement and passes the newly placed instances on, or, when the family path
 * is empty, applies the XML to the current selection. Each XML entry is joined by ID with a row of
 * a description table read by ReadTSF. Missing shared parameters are added to the family by
 * editing and reloading it, and values are then written by GUID or by name with unit conversion.
 * Execute stores the active documents in fields that every later step reads, so the other methods
 * rely on it having run first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.ApplicationServices;
using Application = Autodesk.Revit.ApplicationServices.Application;


namespace Dranenix
{
    /// <summary>
    /// Revit calls Execute when the owning external event is raised and uses GetName to identify
    /// the handler; all the work of one request happens inside that single Execute call.
    /// </summary>
    public class EventHandlerDranenix : IExternalEventHandler
    {
        /// <summary>
        /// Active UI document of the last Execute call; SetDataFamily reads the selection through
        /// it, so it must be set before any other method runs.
        /// </summary>
        private UIDocument m_UiDocument = null;
        /// <summary>
        /// Project document of the last Execute call, taken from the same UI document;
        /// transactions, family loading and the shared parameter file switch all act on it.
        /// </summary>
        private Document m_Document = null;
        /// <summary>
        /// Parameter description table, kept for the handler's lifetime but refilled by ReadTSF for
        /// every element processed; rows are read by column name and by row numbers from 1 to
        /// GetnbRow.
        /// </summary>
        private CSVPhone.fenvevioHarry aAtlanticParameters = new CSVPhone.fenvevioHarry();

        public void Execute(UIApplication uiapp)
        {

            // access Revit API objects
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;
            // Both fields are refreshed on every call, so a request always works on the document
            // that is active when Revit runs the handler.
            this.m_UiDocument = uidoc;
            this.m_Document = doc;

            // read family path from file
            StreamReader sr = new StreamReader(FiPublicValues.sPathResultFile);
            string sPathFile = "";
            string sType = "";
            string xmlDataFile = "";

            sPathFile = sr.ReadLine();
            if (!sr.EndOfStream) { sType = sr.ReadLine(); }
            if (!sr.EndOfStream) { xmlDataFile = sr.ReadLine(); }
            // A non-empty family path wins; only when it is empty does a non-empty XML path apply
            // data to the current selection, and with both empty nothing happens.
            sr.Close();

            // ============================================
            // load family and prompt to place insteance
            if (sPathFile != "")
                LoadAndSetFamily(sPathFile, sType, xmlDataFile);
            else if (xmlDataFile != "")
                SetDataFamily(sPathFile, sType, xmlDataFile);
        }


        /// <summary>
        /// Finds a type to place, first among the family types already in the project and then by
        /// loading the file. It lets the user place instances of that type, and hands the instances
        /// that appeared in the active view to SetDataFamily when an XML path is given. The family
        /// is matched by the file name without extension, e.g. a path ending in "Unit.rfa" matches
        /// a loaded family named "Unit".
        /// </summary>
        private void LoadAndSetFamily(string sPath, string sType = "", string xmlDataFile = "")
        {
            // One transaction is prepared here but only started if the family has to be loaded
            // from disk.
            Transaction tran = new Transaction(m_Document, "Charger Famille");
            FamilySymbol activeType = null;
            Family loadedFamily = null;

            // test si la famille et le type datent déjà chargés
            try
            {
                string familyName = System.IO.Path.GetFileNameWithoutExtension(sPath);
                FilteredElementCollector fecSymbols = new FilteredElementCollector(m_Document);
                fecSymbols.OfClass(typeof(FamilySymbol));
                bool famNameFound = false;
                bool typeNameFound = false;
                foreach (FamilySymbol fs in fecSymbols)
                {
                    // An empty type name accepts the first type of the matching family that the
                    // collector returns; otherwise type names compare case-insensitively, so "type
                    // a" matches "Type A".
                    if (fs.Family.Name == familyName)
                    {
                        famNameFound = true;
                        if ((sType == "")
                            | (fs.Name.ToUpper() == sType.ToUpper())
                            )
                        {
                            typeNameFound = true;
                            activeType = fs;
                            break;
                        }
                    }
                }

                // A family present without the requested type only triggers a warning; activeType
                // stays null, so the code below still loads the file from disk.
                if (famNameFound & !typeNameFound)
                {
                    FiPublicValues.myFiLoger.Message("Le type " + sType + " n'a pas été trouvé dans la description de la famille " + familyName
                        + "\nMettez à jour la famille déjà, présente dans le projet.", 1);
                }
            }
            catch { }


            // Loading happens only when no existing type fits; a failure inside the transaction is
            // logged and rolled back, leaving loadedFamily null.
            if (activeType == null)
            {
                // charger fichier de famille
                try
                {
                    tran.Start();
                    m_Document.LoadFamily(sPath, out loadedFamily);
                    tran.Commit();
                }
                catch (Exception exp)
                {
                    FiPublicValues.myFiLoger.Message(exp, 1);
                    tran.RollBack();
                }

                // loadedFamily stays null both when loading threw and when LoadFamily gave no
                // family back, and both cases end with the same message.
                if (loadedFamily == null)
                {
                    FiPublicValues.myFiLoger.Message("Impossible de charger le fichier de famille." +
                        "\nLe fichier est probablement incompatible ou corompu." +
                        "\n" + sPath, 1);
                }
                else
                {
                    // Obtenir les types de famille
                    bool isTypeFound = false;
                    // Same type rule as the search above, applied to the freshly loaded family's
                    // types.
                    foreach (ElementId eid in loadedFamily.GetFamilySymbolIds())
                    {
                        FamilySymbol fs = m_Document.GetElement(eid) as FamilySymbol;
                        if ((sType == "")
                            | (fs.Name.ToUpper() == sType.ToUpper())
                            )
                        {
                            isTypeFound = true;
                            activeType = fs;
                            break;
                        }
                    }

                    if (!isTypeFound)
                    {
                        FiPublicValues.myFiLoger.Message("Le type " + sType + " n'a pas été trouvé dans la description de la famille " + loadedFamily.Name, 1);
                    }
                }
            }

            // From here the flow is the same whether the type came from the project or from the
            // file.
            if (activeType != null)
            {
                if (xmlDataFile != "")
                {
                    // test si le fichier XML a été importé
                    // Si pas de composants, alors pas d'import XML
                }

                // Element ids visible in the active view are captured before and after placement,
                // and the difference is taken as the new instances. Elements created elsewhere or
                // not visible in that view are not passed on.
                Document doc = m_UiDocument.Document;
                FilteredElementCollector col = new FilteredElementCollector(doc, doc.ActiveView.Id);
                IList<Element> existingElements = col.ToElements();

                // On fait une liste des élèments actuel, on ajoute l'élelement, et on fait une liste
                // Comparaison des deux listes, pour n'afficher que les objets ajoutés
                try
                {
                    // Placement is interactive and may place several instances. An exception from
                    // it is logged at level 0 and does not stop the comparison, so instances
                    // placed before it are still found.
                    m_UiDocument.PromptForFamilyInstancePlacement(activeType);
                }
                catch (Exception exp)
                {
                    FiPublicValues.myFiLoger.Message(exp, 0);
                }

                FilteredElementCollector col2 = new FilteredElementCollector(doc, doc.ActiveView.Id);
                IList<Element> existingElementsNewList = col2.ToElements();
                ICollection<ElementId> newItemsIds = new List<ElementId>();

                // The nested scan compares every id after placement with every id before it: with
                // 500 elements before and 502 after, the two unmatched ids become newItemsIds.
                foreach (Element eNewList in existingElementsNewList)
                {
                    bool isFind = false;

                    foreach (Element eExisting in existingElements)
                    {
                        if (eNewList.Id == eExisting.Id)
                        {
                            isFind = true;
                            break;
                        }
                    }

                    if (isFind == false)
                    {
                        newItemsIds.Add(eNewList.Id);
                    }
                }

                // Data is applied only to the new instances, not to the current selection, and
                // only when an XML path was given and at least one instance was placed.
                if (newItemsIds.Count > 0 && xmlDataFile != "")
                {
                    SetDataFamily(sPath, sType, xmlDataFile, newItemsIds);
                }

            }
            else
            {
                FiPublicValues.myFiLoger.Message("Impossible de préparer la famille pour son insertion." +
                    "\n" + sPath, 1);
            }
        }

        /// <summary>
        /// Identifier Revit uses for this handler.
        /// </summary>
        public string GetName()
        {
            return "EventHandlerDranenix";
        }


        /// <summary>
        /// Writes the XML parameter values onto each FamilyInstance among the given ids, or among
        /// the current selection when no ids are passed. For each element it reloads the
        /// description table and the XML and joins them by ID into SharedParameter entries. It then
        /// makes sure the family has those parameters and sets the values in one transaction per
        /// element.
        /// </summary>
        private void SetDataFamily(string sRfaPath = "", string sType = "", string xmlDataFile = "", ICollection<ElementId> inSelectedIds = null)
        {
            UIDocument uiDoc = m_UiDocument;

            try
            {
                // The ?? gives an explicit id list, even an empty one, priority over the
                // selection; an empty list then shows the selection message.
                ICollection<ElementId> updSelElements = inSelectedIds ?? uiDoc.Selection.GetElementIds();
                if (updSelElements.Count == 0)
                {
                    System.Windows.MessageBox.Show("Veuillez séléctionner les composants avant de lancer cette commande...");
                }
                else
                {
                    // The count only decides between the message and the processing loop; the loop
                    // below repeats the same type test to skip other elements.
                    int nSelCount = 0;

                    foreach (ElementId q in updSelElements)
                    {
                        // The exact type test skips every element that is not exactly a
                        // FamilyInstance, types derived from it included; the message appears only
                        // when none qualifies.
                        if (uiDoc.Document.GetElement(q).GetType() == typeof(FamilyInstance))
                        {
                            nSelCount += 1;
                        }
                    }

                    if (nSelCount == 0)
                    {
                        System.Windows.MessageBox.Show("Veuillez séléctionner les composants avant de lancer cette commande...");
                    }
                    else
                    {
                        foreach (ElementId elementId in updSelElements)
                        {
                            if (uiDoc.Document.GetElement(elementId).GetType() == typeof(FamilyInstance))
                            {

                                // Both the description table and the shared parameter file are
                                // expected in the user's temp folder under fixed names.
                                string tempPath = Path.GetTempPath();

                                List<SharedParameter> SharedParameterList = new List<SharedParameter>();
                                SharedParameter sp;

                                string filename = Path.Combine(tempPath, "Atlantic Parameters Additionnal Informations.txt");

                                // A failed read of either file returns at once, leaving the
                                // remaining elements untouched; elements already processed keep
                                // their values.
                                if (!aAtlanticParameters.ReadTSF(filename))
                                {
                                    FiPublicValues.myFiLoger.Message("Impossible de lire le fichier" +
                                        "\n" + filename, 1);
                                    return;
                                }

                                Test_Pannel.xmlFenvevioClass myxml = new Test_Pannel.xmlFenvevioClass();
                                if (!myxml.Load(xmlDataFile, "ParameterList"))
                                {
                                    FiPublicValues.myFiLoger.Message("Impossible de lire le fichier" +
                                        "\n" + xmlDataFile, 1);
                                    return;
                                }

                                // Each XML Parameter entry is matched by trimmed, upper-cased ID
                                // against the table's ID column; a missing XML field reads as
                                // "**UNDEF**", which then fails to match unless the table holds
                                // that text.
                                for (int ip = 0; ip < myxml.ChildCount("Parameter"); ip++)
                                {
                                    string ID = myxml.GetChild("Parameter", ip).GetValue("ID", "**UNDEF**");

                                    string gSAID = ID.Trim().ToUpper();
                                    bool IDtrouve = false;
                                    bool GUIDerreur = false;

                                    // Rows run from 1 to GetnbRow inclusive; the first row with
                                    // the ID wins and the scan stops there.
                                    for (int i = 1; i <= aAtlanticParameters.GetnbRow(); i++)
                                    {
                                        if (aAtlanticParameters.GetValue("ID", i).Trim().ToUpper() == gSAID)
                                        {
                                            sp = new SharedParameter();
                                            // Name, GUID, defaults, group and placement come from
                                            // the table row; only Value and Unit come from the XML
                                            // entry.
                                            sp.SAID = aAtlanticParameters.GetValue("ID", i);
                                            sp.GUID = aAtlanticParameters.GetValue("GUID", i);
                                            sp.Name = aAtlanticParameters.GetValue("Name", i);
                                            sp.DefaultValue = aAtlanticParameters.GetValue("DefaultValue", i);
                                            sp.DefaulUnit = aAtlanticParameters.GetValue("Default Unit", i);
                                            // A Value or Unit missing from the XML becomes
                                            // "**UNDEF**" and then reaches SetParameterValue like
                                            // any other text.
                                            sp.Value = myxml.GetChild("Parameter", ip).GetValue("Value", "**UNDEF**");
                                            sp.Unit = myxml.GetChild("Parameter", ip).GetValue("Unit", "**UNDEF**");

                                            // Maps the table's group label to a Revit property
                                            // group; "Autre" and any unknown label, including a
                                            // misspelt one, both give INVALID.
                                            switch (aAtlanticParameters.GetValue("PannelGroup", i).Trim())
                                            {
                                                case "Données":
                                                    sp.BuiltInPannelGroup = BuiltInParameterGroup.PG_DATA;
                                                    break;
                                                case "Autre":
                                                    sp.BuiltInPannelGroup = BuiltInParameterGroup.INVALID;
                                                    break;
                                                case "Ecoulement - Génie climatique":
                                                    sp.BuiltInPannelGroup = BuiltInParameterGroup.PG_MECHANICAL_AIRFLOW;
                                                    break;
                                                case "Général":
                                                    sp.BuiltInPannelGroup = BuiltInParameterGroup.PG_GENERAL;
                                                    break;
                                                case "Génie climatique":
                                                    sp.BuiltInPannelGroup = BuiltInParameterGroup.PG_MECHANICAL;
                                                    break;
                                                case "Electricité":
                                                    sp.BuiltInPannelGroup = BuiltInParameterGroup.PG_ELECTRICAL;
                                                    break;
                                                case "Visibilité":
                                                    sp.BuiltInPannelGroup = BuiltInParameterGroup.PG_VISIBILITY;
                                                    break;
                                                case "Cotes":
                                                    sp.BuiltInPannelGroup = BuiltInParameterGroup.PG_GEOMETRY;
                                                    break;
                                                default:
                                                    sp.BuiltInPannelGroup = BuiltInParameterGroup.INVALID;
                                                    break;
                                            }

                                            // The test is case-insensitive. Both "Instance" and
                                            // "Occurrence" mean instance, and "Type" means type.
                                            // Anything else, including an empty cell, falls back
                                            // to instance.
                                            switch (aAtlanticParameters.GetValue("IsInstance", i).Trim().ToUpper())
                                            {
                                                case "INSTANCE":
                                                case "OCCURRENCE":
                                                    sp.isInstance = true;
                                                    break;
                                                case "TYPE":
                                                    sp.isInstance = false;
                                                    break;
                                                default:
                                                    sp.isInstance = true;
                                                    break;
                                            }

                                            // test si GUID n'apparait pas plusieurs fois
                                            foreach (SharedParameter spTest in SharedParameterList)
                                            {
                                                // GUIDs are compared case-insensitively; a later
                                                // entry with a GUID already listed is logged and
                                                // dropped, so the first XML value for that GUID is
                                                // the one written.
                                                if (spTest.GUID.ToUpper() == sp.GUID.ToUpper())
                                                {
                                                    GUIDerreur = true;
                                                    FiPublicValues.myFiLoger.Message("ID en double dans l'XML." +
                                                        "\nID = " + sp.SAID +
                                                        "\nName = " + sp.Name +
                                                        "\nGUID = " + sp.GUID, 1);
                                                    break;
                                                }
                                            }
                                            if (!GUIDerreur) { SharedParameterList.Add(sp); }
                                            // fin test si GUID n'apparait pas plusieurs fois

                                            IDtrouve = true;
                                            break;
                                        }
                                    }

                                    // IDs absent from the table are reported with the XML name and
                                    // skipped; the other entries still go on.
                                    if (!IDtrouve)
                                    {
                                        FiPublicValues.myFiLoger.Message("ID invalide dans l'XML, cet ID est introuvable dans la liste des informations complémentaires des paramètres (XLS)." +
                                            "\nID = " + ID +
                                            "\nName = " + myxml.GetChild("Parameter", ip).GetValue("Name", "**UNDEF**"), 1);
                                    }

                                }

                                // Holding either Ctrl key while the command runs shows diagnostic
                                // messages; the check reads the keyboard state at this moment.
                                if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) | System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
                                {
                                    System.Windows.MessageBox.Show("SharedParameterList.Count = " + SharedParameterList.Count.ToString());
                                }

                                // set parameter
                                if (AddSharedParameters(m_Document, uiDoc.Document.GetElement(elementId), Path.Combine(tempPath, "Atlantic Revit shared parameters.txt"), SharedParameterList))
                                {
                                    if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) | System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
                                    {
                                        System.Windows.MessageBox.Show("AddSharedParameters Ok");
                                    }

                                }
                                else
                                {
                                    if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) | System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
                                    {
                                        System.Windows.MessageBox.Show("AddSharedParameters Pas Ok");
                                    }
                                }

                                // AddSharedParameters has already run before this transaction
                                // starts, because editing and reloading a family cannot happen
                                // while a project transaction is open. Its result is only reported
                                // and does not stop value setting.
                                Transaction tran = new Transaction(m_Document, "Set Parametres");
                                string sErrors = "";
                                try
                                {
                                    tran.Start();
                                    // Each value is tried by GUID first, then by name, so a
                                    // parameter that exists under the same name but with another
                                    // GUID, or as a non-shared parameter, still gets the value.
                                    foreach (SharedParameter p in SharedParameterList)
                                    {
                                        // The element is fetched again for every call, so it
                                        // reflects the parameters added when the family was
                                        // reloaded.
                                        if (!SetParameterValue(m_Document, uiDoc.Document.GetElement(elementId), p.GUID, p.Value, p.Unit))
                                        {
                                            if (!SetParameterValue(m_Document, uiDoc.Document.GetElement(elementId), p.Name, p.Value, p.Unit))
                                            {
                                                // Failures are gathered into one text, so a single
                                                // log message lists every parameter of this element
                                                // that could not be set.
                                                sErrors += "Impossible de renseigner la valeur du paramètre suivant :" +
                                                    "\nName = " + p.Name +
                                                    "\nGUID = " + p.GUID +
                                                    "\nValue = " + p.Value +
                                                    "\nUnit = " + p.Unit + "\n\n";
                                            }
                                        }
                                    }

                                    tran.Commit();
                                }
                                catch
                                {
                                    // Any exception while setting rolls back every value of this
                                    // element; the errors collected so far are still logged below.
                                    tran.RollBack();
                                }

                                if (sErrors != "")
                                {
                                    FiPublicValues.myFiLoger.Message(sErrors, 1);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions not handled further in, such as a failed element lookup, end the
                // whole run with a dialog showing only the message.
                TaskDialog.Show("Revit", ex.Message);
            }
        }


        /// <summary>
        /// Ensures each listed parameter exists on the element, adding the missing ones to its
        /// family and reloading that family into the project. Returns true when nothing had to be
        /// added or every missing parameter was added with its default. Returns false when the
        /// shared parameter file cannot be opened, the family cannot be edited, a definition or
        /// default value fails, or the family transaction throws.
        /// </summary>
        bool AddSharedParameters(Document document, Element element, string inSharedParameterFilePath, List<SharedParameter> inSharedParameterList)
        {
            bool isDone = true;
            bool isParameterNotPresent = false;
            int nNbParamAjoutes = 0;

            // This first pass only decides whether a family edit is needed; one missing parameter
            // is enough, and a parameter counts as present when its GUID or its name is found on
            // the instance or its type.
            foreach (SharedParameter sp in inSharedParameterList)
            {
                if (!IsParameterExists(document, element, sp.GUID)
                    && !IsParameterExists(document, element, sp.Name)
                    )
                {
                    isParameterNotPresent = true;
                    break;
                }
            }

            if (isParameterNotPresent)
            {
                // Add LoadDefinitionFile GUID/Definition
                FamilyInstance familyInstanceElement = element as FamilyInstance;
                // The cast relies on a FamilyInstance, which SetDataFamily checks before calling.
                Family family = familyInstanceElement.Symbol.Family;

                // The application-wide shared parameter file is switched to the given file because
                // OpenSharedParameterFile reads whichever file the application currently names.
                string originalParameterFilePath = document.Application.SharedParametersFilename;

                document.Application.SharedParametersFilename = inSharedParameterFilePath;
                DefinitionFile definitionFile = document.Application.OpenSharedParameterFile();
                // When the file cannot be opened, the setting is restored here, since the try
                // block with its finally has not been entered yet.
                if (definitionFile == null)
                {
                    document.Application.SharedParametersFilename = originalParameterFilePath;

                    FiPublicValues.myFiLoger.Message("Impossible d'ouvrir le fichier de paramètre partagé." +
                        "\n" + inSharedParameterFilePath, 1);

                    return false;
                }

                // The user's setting is put back in finally, also when EditFamily or LoadFamily
                // throws.
                try
                {
                    // The FamilyParameter must be a document parameter of a Family Document
                    Document familyDocument = document.EditFamily(family);
                    string strGUID = "";
                    ExternalDefinition externalDefinition = null;
                    FamilyParameter fPara = null;

                    // Parameters can only be added through the FamilyManager of a family document,
                    // inside a transaction of that document.
                    if (familyDocument != null && familyDocument.IsFamilyDocument)
                    {
                        FamilyManager mgr = familyDocument.FamilyManager;
                        using (Transaction tx = new Transaction(familyDocument, "Create params"))
                        {
                            string sErrors = "";
                            try
                            {
                                tx.Start();


                                // Lancer AddParameter pour chaque élément de la liste
                                foreach (SharedParameter sp in inSharedParameterList)
                                {
                                    // Existence is checked on the project element, which does not
                                    // change until the family is reloaded below, so this selects
                                    // the same missing parameters as the first pass.
                                    if (!IsParameterExists(document, element, sp.GUID)
                                        && !IsParameterExists(document, element, sp.Name)
                                        )
                                    {
                                        strGUID = sp.GUID.Trim().ToUpper();
                                        externalDefinition = null;

                                        // The definition is looked up by GUID across all groups of
                                        // the opened file; break only leaves the inner loop, so
                                        // the search goes on through the remaining groups.
                                        foreach (DefinitionGroup dg in definitionFile.Groups)
                                        {
                                            foreach (ExternalDefinition ed in dg.Definitions)
                                            {
                                                if (ed.GUID.ToString().Trim().ToUpper() == strGUID)
                                                {
                                                    externalDefinition = ed;
                                                    break;
                                                }
                                            }
                                        }

                                        // A found definition is added with the group and instance
                                        // flag from the table, and its default is set through the
                                        // family manager, using the table's Default Unit or the
                                        // XML unit when that is empty.
                                        if (externalDefinition != null)
                                        {
                                            nNbParamAjoutes += 1;
                                            fPara = mgr.AddParameter(externalDefinition, sp.BuiltInPannelGroup, sp.isInstance);

                                            string unit = sp.DefaulUnit;
                                            if (unit == "") { unit = sp.Unit; }
                                            if (!SetParameterValue(mgr, fPara, sp.DefaultValue, unit))
                                            {
                                                isDone = false;
                                                sErrors += "Impossible de renseigner la valeur par défaut du paramètre suivant :" +
                                                    "\nName = " + sp.Name +
                                                    "\nGUID = " + sp.GUID +
                                                    "\nDefaultValue = " + sp.DefaultValue +
                                                    "\nUnit = " + unit + "\n\n";
                                            }

                                        }
                                        else
                                        {
                                            // A GUID missing from the shared parameter file marks
                                            // the result as failed, but the other parameters are
                                            // still added.
                                            isDone = false;
                                            sErrors += "Impossible de trouver paramètre dans le fichier de paramètre partagés :" +
                                                "\nFilename = " + definitionFile.Filename +
                                                "\nName = " + sp.Name +
                                                "\nGUID = " + sp.GUID + "\n\n";
                                        }
                                    }

                                }

                                // isDone stays false when a definition or a default value failed.
                                tx.Commit();
                            }
                            catch (Exception exp)
                            {
                                // An exception undoes every parameter added in this edit, not only
                                // the failing one.
                                tx.RollBack();
                                isDone = false;

                                FiPublicValues.myFiLoger.Message(exp, 1);
                            }

                            if (sErrors != "")
                            {
                                FiPublicValues.myFiLoger.Message(sErrors, 1);
                            }
                        }


                        // The edited family is loaded back into the project with the FamilyOption
                        // load options, and the family document is closed without saving; this
                        // also happens when the transaction rolled back.
                        familyDocument.LoadFamily(document, new FamilyOption());
                        familyDocument.Close(false);

                    }
                    else
                    {
                        isDone = false;

                        FiPublicValues.myFiLoger.Message("Impossible d'étiter la famille pour ajouter les paramètres", 1);
                    }
                }
                finally
                {
                    document.Application.SharedParametersFilename = originalParameterFilePath;
                }
            }

            // Number of definitions found and added, shown only while Ctrl is held.
            if (System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) | System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                System.Windows.MessageBox.Show("nNbParamAjoutes = " + nNbParamAjoutes.ToString());
            }

            return isDone;
        }


        /// <summary>
        /// Adds one shared parameter, chosen by a fixed GUID from a fixed definition file, to the
        /// element's family as an instance parameter in the General group, sets text values and
        /// reloads the family. It returns true only when the family transaction commits.
        /// </summary>
        bool AddParameter(Document document, Element element, string inSharedParameterFilePath, string inParameterName_or_UID, BuiltInParameterGroup inPropPanelGroup, bool inTypeParameter)
        {
            bool isDone = false;

            FamilyInstance familyInstanceElement = element as FamilyInstance;
            Family family = familyInstanceElement.Symbol.Family;

            string originalParameterFilePath = document.Application.SharedParametersFilename;

            // The application's shared parameter file setting is replaced here and put back at the
            // end of the method.
            document.Application.SharedParametersFilename = "D:\\Dvpts\\C#\\Atlantic\\2020-03-26 définition du format XML\\Attr-Atlantic-Bco - Test Dev.txt";
            DefinitionFile definitionFile = document.Application.OpenSharedParameterFile();

            // Definitions are compared by trimmed, upper-cased GUID text; a match is shown in a
            // message box with its name and description.
            string c = "49a61908-5616-4122-ae00-4f3c72c3112f"; c = c.Trim().ToUpper();
            ExternalDefinition myed = null;
            foreach (DefinitionGroup dg in definitionFile.Groups)
            {
                foreach (ExternalDefinition ed in dg.Definitions)
                {
                    if (ed.GUID.ToString().Trim().ToUpper() == c)
                    {
                        System.Windows.MessageBox.Show("Trouvé" + "\n" + ed.Name + "\n" + ed.Description);
                        myed = ed;
                        break;
                    }

                }
            }


            // The FamilyParameter must be a document parameter of a Family Document
            Document familyDocument = document.EditFamily(family);
            // Follows the same edit, commit, reload and close sequence as AddSharedParameters.
            if (familyDocument != null && familyDocument.IsFamilyDocument)
            {
                FamilyManager mgr = familyDocument.FamilyManager;
                using (Transaction tx = new Transaction(familyDocument, "param"))
                {
                    try
                    {
                        tx.Start();

                        FamilyParameter fPara = mgr.AddParameter(myed, BuiltInParameterGroup.PG_GENERAL, true);
                        mgr.Set(fPara, "AB");
                        FamilyParameter gPara = mgr.AddParameter(myed, BuiltInParameterGroup.PG_GENERAL, true);
                        mgr.Set(gPara, "Shared Parameter Set by soft...");

                        tx.Commit();
                        isDone = true;
                    }
                    catch (Exception exp)
                    {
                        tx.RollBack();
                        isDone = false;

                        FiPublicValues.myFiLoger.Message(exp, 1);
                    }
                }
                familyDocument.LoadFamily(document, new FamilyOption());
                familyDocument.Close(false);

                using (Transaction tx = new Transaction(document, "param"))
                {
                    tx.Start();
                    tx.Commit();
                }

            }



            document.Application.SharedParametersFilename = originalParameterFilePath;




            return isDone;
        }


        /// <summary>
        /// Parses number text in the current culture and accepts either decimal separator. The
        /// probe on "0,5" decides which separator the culture accepts (the comma only where it reads
        /// as 0.5, not as a group separator), and the other one is rewritten to it. Percent signs
        /// and spaces are removed, not interpreted. Under a comma-decimal culture, "12.5 %" becomes
        /// "12,5" and yields 12.5, and "1 200" yields 1200.
        /// Text that still fails to parse yields 0.0, so an invalid value cannot be told apart from
        /// zero.
        /// </summary>
        private double rVal(string inValue)
        {
            double val = 0.0;
            string valF = inValue;


            // test virgule ou point pour le séparateur des décimales
            double by = 0.0;
            // The probe runs on every call, so it follows the culture of the thread at that
            // moment.
            try
            {
                by = Convert.ToDouble("0,5");
            }
            catch
            {
                by = 0.0;
            }

            // Example: where "0,5" parses to 0.5, "3.75" becomes "3,75"; elsewhere "3,75" becomes
            // "3.75"; either way the result is 3.75.
            if (by == 0.5)
            {
                // replace "." by ","
                valF = valF.Replace(".", ",");
            }
            else
            {
                // replace "," by "."
                valF = valF.Replace(",", ".");
            }


            // supprimer le % si il y en a un...
            valF = valF.Replace("%", "");
            // supprimer les espaces
            valF = valF.Replace(" ", "");

            // convertir
            try
            {
                val = Convert.ToDouble(valF);
            }
            catch
            {
                val = 0.0;
            }

            return val;
        }

        /// <summary>
        /// Text overload: parses the value with rVal, converts it and formats the result with
        /// ToString in the current culture. A null spec becomes SpecTypeId.Area, which is not among
        /// the unitless specs, so the unit conversion is not skipped.
        /// </summary>
        private string ConvertToRevitUnit(string inValue, string inUnit, ForgeTypeId inParameterType = null)
        {
            // no unit
            if (inParameterType == null) inParameterType = SpecTypeId.Area;
            return ConvertToRevitUnit(rVal(inValue), inUnit, inParameterType).ToString();
        }

        /// <summary>
        /// Converts a value given in the named unit to the number stored in the model. Integer,
        /// Number and Text specs return the value untouched. For every other spec the unit text
        /// alone picks the factor, without being checked against the spec. Units match after
        /// upper-casing, and an unknown or empty unit returns the value unchanged.
        /// </summary>
        private double ConvertToRevitUnit(double inValue, string inUnit, ForgeTypeId inParameterType = null)
        {
            // no unit
            if (inParameterType == null) inParameterType = SpecTypeId.Area;
            double CnvtValue = inValue;

            if ((inParameterType == SpecTypeId.Int.Integer)
                || (inParameterType == SpecTypeId.Number)
                || (inParameterType == SpecTypeId.String.Text))
            {
                return CnvtValue;
            }

            switch (inUnit.ToUpper())
            {
                // https://thebuildingcoder.typepad.com/blog/2017/03/interesting-forge-type-ids-for-help-on-unit-conversion-in-dynamo.html#11
                // ========== longueur ==========
                case "M":
                    // Length units divide by 0.3048 once and then scale from metres: 3048 mm gives
                    // 3048 / 0.3048 / 1000 = 10.
                    CnvtValue = inValue / 0.3048;
                    break;
                case "DM":
                    CnvtValue = inValue / 0.3048 / 10;
                    break;
                case "CM":
                    CnvtValue = inValue / 0.3048 / 100;
                    break;
                case "MM":
                    CnvtValue = inValue / 0.3048 / 1000;
                    break;
                // ========== surface ==========
                case "M2":
                    // Area divides by 0.3048 twice: 1 m2 gives about 10.764.
                    CnvtValue = inValue / 0.3048 / 0.3048;
                    break;
                // ========== volume ==========
                case "M3":
                    // Volume divides three times; 1000 L gives the same result as 1 m3, about
                    // 35.315.
                    CnvtValue = inValue / 0.3048 / 0.3048 / 0.3048;
                    break;
                case "L":
                    CnvtValue = inValue / 0.3048 / 0.3048 / 0.3048 / 1000;
                    break;
                // ========== vitesse ==========
                case "M/S":
                    // Speed reuses the length factor: 3.6 km/h gives 3.6 / 0.3048 * 1000 / 3600 ≈
                    // 3.281, the same as 1 m/s.
                    CnvtValue = inValue / 0.3048;
                    break;
                case "KM/H":
                    CnvtValue = inValue / 0.3048 * 1000 / 3600;
                    break;
                // ========== débit ==========
                case "M3/H":
                    // Flow rates are scaled against the per-hour factor: 101.940647731 m3/h gives
                    // 1, and 1 m3/s gives 3600 / 101.940647731 ≈ 35.315.
                    CnvtValue = inValue / 101.940647731;
                    break;
                case "M3/S":
                    CnvtValue = inValue / 101.940647731 * 3600;
                    break;
                case "L/H":
                    CnvtValue = inValue / 101.940647731 / 1000;
                    break;
                case "L/S":
                    CnvtValue = inValue / 101.940647731 / 1000 * 3600;
                    break;
                // ========== Puissance ==========
                case "W":
                    // W and KW share one factor, KW scaled by 1000: 2 kW gives 2000 *
                    // 10.7639104167 ≈ 21527.8.
                    CnvtValue = inValue * 10.7639104167;
                    break;
                case "KW":
                    CnvtValue = inValue * 10.7639104167 * 1000;
                    break;
                // ========== Tension ==========
                case "V":
                    CnvtValue = inValue * 10.7639104167;
                    break;
                // ========== Poids ==========
                case "KG":
                    // Mass keeps kilograms as the base: 500 g gives 0.5 and 2 t gives 2000.
                    CnvtValue = inValue;
                    break;
                case "G":
                    CnvtValue = inValue / 1000;
                    break;
                case "T":
                    CnvtValue = inValue * 1000;
                    break;
                // ========== Température ==========
                case "°C":
                    // Celsius is shifted to Kelvin, 20 °C giving 293.15, while K passes through;
                    // the "°C" text must match exactly after upper-casing.
                    CnvtValue = inValue + 273.15;
                    break;
                case "K":
                    CnvtValue = inValue;
                    break;
                // ========== Pression ==========
                case "PA":
                    // Pressure divides by 3.2808399: 100 Pa gives about 30.48.
                    CnvtValue = inValue / 3.2808399;
                    break;
                default:
                    // no match, not converted
                    break;
            }



            return CnvtValue;
        }

        /// <summary>
        /// Reports whether the element, or its type when the instance has no match, has a parameter
        /// whose name or shared GUID equals the given text after trimming and upper-casing. inLoop
        /// marks the recursive call on the type, so the lookup goes at most one level up.
        /// </summary>
        private bool IsParameterExists(Document document, Element element, string inParameterName_or_UID, bool inLoop = false)
        {
            bool isExist = false;
            bool isParameterExist = false;

            string ParameterName_or_Uid = inParameterName_or_UID.ToUpper().Trim();

            foreach (Parameter parameter in element.Parameters)
            {
                string pParaName = parameter.Definition.Name.ToUpper().Trim();
                string pParaUID;
                // Non-shared parameters get a placeholder that no GUID text equals, so they match
                // by name only; shared GUIDs are compared in their upper-cased 36-character
                // hyphenated form, so callers must pass that form.
                if (parameter.IsShared)
                {
                    pParaUID = parameter.GUID.ToString().ToUpper();
                }
                else
                {
                    pParaUID = "** not Shared parameter **";
                }

                // The non-short-circuit | evaluates both tests and either match counts; "
                // Puissance " and "puissance" match because both sides are trimmed and
                // upper-cased.
                if (pParaName == ParameterName_or_Uid
                    | pParaUID == ParameterName_or_Uid
                    )
                {
                    // is instance parameter
                    isParameterExist = true;
                    break;
                }

            }

            // Only the instance call goes on to the type; the type call returns its own result.
            if (!isParameterExist & !inLoop)
            {
                // Add test for Type parameters
                isExist = IsParameterExists(document, document.GetElement(element.GetTypeId()), inParameterName_or_UID, true);
            }
            else
            {
                isExist = isParameterExist;
            }

            return isExist;
        }



        /// <summary>
        /// Writes a default value through the family manager, choosing the conversion by storage
        /// type, and returns false when the family manager rejects it. Unlike the document overload
        /// it does no lookup; the caller passes the parameter just added.
        /// </summary>
        private bool SetParameterValue(FamilyManager familyManager, FamilyParameter para, string inValue, string inUnit = "")
        {
            bool isDone = false;

            switch (para.StorageType)
            {
                // Doubles are parsed by rVal, so unparsable text becomes 0; the unit is converted
                // only when one is given, and the parameter's spec decides whether conversion
                // applies.
                case StorageType.Double:
                    double dVal = rVal(inValue);
                    if (inUnit != "")
                    {
                        dVal = ConvertToRevitUnit(dVal, inUnit, para.Definition.GetDataType());
                    }

                    try
                    {
                        familyManager.Set(para, dVal);
                        isDone = true;
                    }
                    catch
                    {
                        isDone = false;
                    }
                    break;
                case StorageType.Integer:
                    int iVal = 0;
                    // For Yes/No values, any number above zero, or VRAI, TRUE, YES or 1 after
                    // upper-casing, gives 1, and everything else gives 0. So "2" gives 1 through
                    // the numeric test and "TRUE" through the list, while "-1" and "NON" give 0.
                    if (para.Definition.GetDataType() == SpecTypeId.Boolean.YesNo)
                    {
                        string valBool = inValue.ToUpper();
                        double rValTest = rVal(valBool);
                        if (rValTest > 0.0) { valBool = "VRAI"; }
                        switch (valBool)
                        {
                            case "VRAI":
                            case "TRUE":
                            case "YES":
                            case "1":
                                iVal = 1;
                                break;
                            default:
                                break;
                        }

                        try
                        {
                            familyManager.Set(para, iVal);
                            isDone = true;
                        }
                        catch
                        {
                            isDone = false;
                        }
                    }
                    else
                    {
                        // Other integers use Convert.ToInt32, which accepts only whole-number
                        // text: "12" gives 12, while "1.5" or words fail and become 0.
                        try
                        {
                            iVal = Convert.ToInt32(inValue);
                        }
                        catch
                        {
                            iVal = 0;
                        }

                        try
                        {
                            familyManager.Set(para, iVal);
                            isDone = true;
                        }
                        catch
                        {
                            isDone = false;
                        }
                    }
                    break;
                // Strings, and any storage type not handled above such as ElementId, get the text
                // with the unit appended after a space: "230" and "V" give "230 V".
                case StorageType.String:
                default:
                    try
                    {
                        if (inUnit != "")
                        {
                            familyManager.Set(para, inValue + " " + inUnit);
                        }
                        else
                        {
                            familyManager.Set(para, inValue);
                        }
                        isDone = true;
                    }
                    catch
                    {
                        isDone = false;
                    }
                    break;
            }



            return isDone;
        }



        /// <summary>
        /// Finds the first parameter on the element, then on its type, whose name or shared GUID
        /// equals the given text after trimming and upper-casing, and writes the value with the
        /// same conversions as the family manager overload. It needs an open transaction on the
        /// document, which SetDataFamily provides, and returns false when nothing matches or the
        /// write throws.
        /// </summary>
        private bool SetParameterValue(Document document, Element element, string inParameterName_or_UID, string inValue, string inUnit = "", bool inLoop = false)
        {
            bool isDone = false;
            bool isParameterExist = false;
            string ParameterName_or_Uid = inParameterName_or_UID.ToUpper().Trim();

            foreach (Parameter parameter in element.Parameters)
            {
                string pParaName = parameter.Definition.Name.ToUpper().Trim();
                string pParaUID;
                if (parameter.IsShared)
                {
                    pParaUID = parameter.GUID.ToString().ToUpper();
                }
                else
                {
                    pParaUID = "** not Shared parameter **";
                }

                // Only the first match is written; the break after the switch ends the scan, so a
                // second parameter with the same name is left alone.
                if (pParaName == ParameterName_or_Uid
                    | pParaUID == ParameterName_or_Uid
                    )
                {
                    isParameterExist = true;

                    switch (parameter.StorageType)
                    {
                        case StorageType.Double:
                            double dVal = rVal(inValue);
                            if (inUnit != "")
                            {
                                dVal = ConvertToRevitUnit(dVal, inUnit, parameter.Definition.GetDataType());
                            }


                            try
                            {
                                parameter.Set(dVal);
                                isDone = true;
                            }
                            catch
                            {
                                isDone = false;
                            }
                            break;
                        case StorageType.Integer:

                            int iVal = 0;
                            if (parameter.Definition.GetDataType() == SpecTypeId.Boolean.YesNo)
                            {
                                string valBool = inValue.ToUpper();
                                double rValTest = rVal(valBool);
                                if (rValTest > 0.0) { valBool = "VRAI"; }
                                switch (valBool)
                                {
                                    case "VRAI":
                                    case "TRUE":
                                    case "YES":
                                    case "1":
                                        iVal = 1;
                                        break;
                                    default:
                                        break;
                                }

                                try
                                {
                                    parameter.Set(iVal);
                                    isDone = true;
                                }
                                catch
                                {
                                    isDone = false;
                                }
                            }
                            else
                            {
                                try
                                {
                                    iVal = Convert.ToInt32(inValue);
                                }
                                catch
                                {
                                    iVal = 0;
                                }

                                try
                                {
                                    parameter.Set(iVal);
                                    isDone = true;
                                }
                                catch
                                {
                                    isDone = false;
                                }
                            }

                            break;
                        case StorageType.String:
                        default:
                            try
                            {
                                if (inUnit != "")
                                {
                                    parameter.Set(inValue + " " + inUnit);
                                }
                                else
                                {
                                    parameter.Set(inValue);
                                }

                                isDone = true;
                            }
                            catch
                            {
                                isDone = false;
                            }
                            break;
                    }
                    break;
                }
            }

            // The type is tried only when the instance has no matching parameter, so a match on
            // the instance whose write fails returns false without trying the type. A value
            // written on the type changes every instance of that type.
            if (!isParameterExist & !inLoop)
            {
                // Add test for Type parameters
                isDone = SetParameterValue(document, document.GetElement(element.GetTypeId()), inParameterName_or_UID, inValue, inUnit, true);
            }


            return isDone;
        }


        #region Fonction annexes non utilisées
        /// <summary>
        /// Lists every parameter of the element with its value in one task dialog, one line per
        /// parameter, formatted by GetParameterInformation.
        /// </summary>
        private void GetElementParameterInformation(Document document, Element element)
        {
            string str = $"Show parameters in selected Element:";
            StringBuilder sbStr = new StringBuilder();

            foreach (Parameter pa in element.Parameters)
            {
                sbStr.AppendLine(GetParameterInformation(pa, document));
            }

            TaskDialog.Show("GetElementParameterInformation", str + sbStr.ToString());
        }

        /// <summary>
        /// Formats one parameter as its name, its GUID when shared, and its value chosen by storage
        /// type.
        /// </summary>
        private string GetParameterInformation(Parameter para, Document document)
        {
            string resultStr = $"{para.Definition.Name} ";

            if (para.IsShared)
            {
                resultStr += $"{para.GUID} ";
            }

            switch (para.StorageType)
            {
                case StorageType.Double:
                    // AsValueString gives the value in the document's display units rather than
                    // the stored number.
                    resultStr += " : " + para.AsValueString();
                    break;
                case StorageType.ElementId:
                    ElementId id = para.AsElementId();
                    // Negative ids, such as the invalid id -1, have no element to name, so the
                    // number itself is shown.
                    if (id.IntegerValue >= 0)
                    {
                        resultStr += " : " + document.GetElement(id).Name;
                    }
                    else
                    {
                        resultStr += " : " + id.IntegerValue.ToString();
                    }

                    break;
                case StorageType.Integer:
                    // Yes/No integers print as False for 0 and True for any other value.
                    if (para.Definition.GetDataType() == SpecTypeId.Boolean.YesNo)
                    {
                        if (para.AsInteger() == 0)
                        {
                            resultStr += " : False";

                        }
                        else
                        {
                            resultStr += " : True";
                        }
                    }
                    else
                    {
                        resultStr += " : " + para.AsInteger().ToString();
                    }
                    break;
                case StorageType.String:
                    resultStr += " : " + para.AsString();
                    break;
                default:
                    // The default case replaces the whole text, name included, instead of
                    // appending to it.
                    resultStr = "Unexposed parameter.";
                    break;
            }

            return resultStr;
        }
        #endregion

    }
}
