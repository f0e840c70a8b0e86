// Stand-in for Revit's RevitAPI.dll (see DB.cs): the add-in names these namespaces only in using
// directives, so each holds one empty type that lets those directives compile.
namespace Autodesk.Revit.DB.Analysis
{
    public class AnalysisPlaceholder
    {
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class ArchitecturePlaceholder
    {
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class ElectricalPlaceholder
    {
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class EventsPlaceholder
    {
    }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public class ExtensibleStoragePlaceholder
    {
    }
}
