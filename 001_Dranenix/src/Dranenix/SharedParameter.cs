using Autodesk.Revit.DB;

namespace Dranenix
{
    /// <summary>
    /// Un paramètre partagé à renseigner : sa ligne de la liste des informations complémentaires
    /// (SAID, GUID, Name, DefaultValue, DefaulUnit, BuiltInPannelGroup, isInstance) et la valeur
    /// lue dans l'XML de l'étude (Value, Unit).
    /// </summary>
    class SharedParameter
    {
        public string SAID { get; set; }
        public string GUID { get; set; }
        public string Name { get; set; }
        public string DefaultValue { get; set; }
        public string DefaulUnit { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; }
        public BuiltInParameterGroup BuiltInPannelGroup { get; set; }
        public bool isInstance { get; set; }
    }
}
