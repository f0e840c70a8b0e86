/*
 * Ribbon command that opens the About window modally and reports success when it closes. Its
 * read-only transaction mode means the command makes no model changes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Dranenix.GarmeRen
{
    [Transaction(TransactionMode.ReadOnly)]
    class About : IExternalCommand
    {
        public Result Execute(
          ExternalCommandData commandData,
          ref string message,
          ElementSet elements)
        {
            var formAbout = new Dranenix.About();
            formAbout.ShowDialog();
            return Result.Succeeded;
        }
    }
}
