using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace Dranenix.GarmeRen
{
    /// <summary>
    /// Bouton Dranenix : affiche le panneau du navigateur Dranenix.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    class PanneauDranenix : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            DockablePane dp = FiPublicValues.m_Application.GetDockablePane(new DockablePaneId(FiPublicValues.DranenixGuid));
            if (dp != null)
            {
                dp.Show();
            }
            return Result.Succeeded;
        }
    }
}
