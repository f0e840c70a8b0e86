using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace Dranenix.GarmeRen
{
    /// <summary>
    /// Bouton Select Air : affiche la palette Select Air, cachée au démarrage ou par Fermer.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    class SelectAir : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            ExtAppSAPannel._cachedDefaultMainPage.LoadFile();
            return Result.Succeeded;
        }
    }
}
