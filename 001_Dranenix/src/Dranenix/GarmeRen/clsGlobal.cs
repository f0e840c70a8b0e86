/*
 * Static holder for one shared DispatcherTimer, which starts as null. Nothing in this class
 * creates or starts it.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Threading;
using Autodesk.Revit.DB.Analysis;
using System.Windows;

namespace Dranenix.GarmeRen
{
    static class clsGlobal
    {
        public static DispatcherTimer ptimer = null;

        
    }
}
