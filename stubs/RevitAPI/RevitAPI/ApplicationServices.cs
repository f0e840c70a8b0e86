// Stand-in for Revit's RevitAPI.dll, namespace Autodesk.Revit.ApplicationServices: see DB.cs.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public string SharedParametersFilename { get; set; } = "";

        /// <summary>
        /// Reads the shared parameter file named by SharedParametersFilename: its tab-separated
        /// GROUP rows (ID, NAME) and PARAM rows (GUID, NAME, DATATYPE, DATACATEGORY, GROUP,
        /// VISIBLE, DESCRIPTION). Gives null when the file is missing or a row cannot be read.
        /// </summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            if (!File.Exists(SharedParametersFilename))
                return null;
            DefinitionFile file = new DefinitionFile { Filename = SharedParametersFilename };
            Dictionary<string, DefinitionGroup> groups = new Dictionary<string, DefinitionGroup>();
            try
            {
                foreach (string line in File.ReadAllLines(SharedParametersFilename))
                {
                    string[] fields = line.Split('\t');
                    if (fields[0] == "GROUP")
                    {
                        groups[fields[1]] = new DefinitionGroup { Name = fields[2] };
                        file.m_Groups.Add(groups[fields[1]]);
                    }
                    else if (fields[0] == "PARAM")
                    {
                        groups[fields[5]].m_Definitions.Add(new ExternalDefinition
                        {
                            GUID = new Guid(fields[1]),
                            Name = fields[2],
                            DataType = ForgeTypeId.FromDataType(fields[3]),
                            Description = fields.Length > 7 ? fields[7] : ""
                        });
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
            return file;
        }
    }

    public class ControlledApplication
    {
        public string VersionNumber { get; set; }
    }
}
