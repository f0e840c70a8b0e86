/*
 * Wraps an XmlDocument together with one current node, xmlRootNode, and reads and writes named
 * child elements of that node. Load either reads a file or builds a new document, then sets the
 * top-level element as the current node. GetChild returns a new wrapper that shares the same
 * document and file name but points at a child element, so an edit made through any wrapper
 * changes the shared document. Child elements are matched by name without regard to case and
 * addressed by their position among children of the same name. SauveXML and DumpXML save the whole
 * document, while SaveXMLNode saves only the current node.
 */
using System;
using System.Xml;

namespace Test_Pannel
{
    public class xmlFenvevioClass
    {
        System.Xml.XmlDocument xmlIN;
        public XmlNode xmlRootNode;

        // Node Members
        public String FileName = "";

        #region Read / Write

        /// <summary>
        /// Lecture d'un fichier XML
        /// le fichier XML doit avoir une en-tête
        /// </summary>
        /// <param name="inXMLFileName">Fichier XML</param>
        /// <returns>true si le fichier existe et peut-être lu</returns>
        public bool Load(String inXMLFileName, String inRootItem)
        {
            bool C = false;
            String FileName = inXMLFileName;

            try
            {
                xmlIN = new XmlDocument();

                // An empty name builds a new document holding just the root element and a UTF-8
                // declaration.
                if (FileName == "")
                {
                    xmlIN.LoadXml("<" + inRootItem + ">\n</" + inRootItem + ">");

                    XmlDeclaration xmldecl = xmlIN.CreateXmlDeclaration("1.0", null, null);
                    xmldecl.Encoding = "UTF-8";

                    xmlIN.InsertBefore(xmldecl, xmlIN.DocumentElement);
                }
                else
                {
                    xmlIN.Load(FileName);
                }

                // Only top-level nodes are compared, and case is ignored. A file whose root has
                // another name fails the load.
                C = false;
                for (int i = 0; i < xmlIN.ChildNodes.Count; ++i)
                {                    
                    if (xmlIN.ChildNodes.Item(i).Name.ToUpper() == inRootItem.ToUpper())
                    {
                        C = true;
                        xmlRootNode = xmlIN.ChildNodes.Item(i);
                        break;
                    }
                }
            }
            catch
            {
            }

            if (C)
            {
                // After a new document is built, FileName is empty, so DumpXML writes nothing
                // until FileName is set.
                this.FileName = FileName;
                return true;
            }

            // A missing file, bad XML or a missing root all end here, and the object is left with
            // no document.
            xmlIN = null;
            xmlRootNode = null;
            this.FileName = "";
            return false;
        }

        /// <summary>
        /// Sauvegarde du Dossier COmplet ( root  xml) dans un fichier XML
        /// </summary>
        /// <param name="inXMLFileName">Nom du fichier XML</param>
        /// <returns>True si l'écriture s'est bien passé</returns>
        public bool SauveXML(String inXMLFileName)
        {
            bool C = false;

            try
            {
                // The whole shared document is written, even when this wrapper points at a child
                // node.
                xmlIN.Save(inXMLFileName);
                C = true;
            }
            catch
            {
                C = false;
            }

            return C;
        }
        /// <summary>
        /// Sauvegarde uniquement du noeud courant
        /// </summary>
        /// <param name="inXMLFileName">Nom du fichier XML</param>
        /// <returns>True si l'écriture s'est bien passé</returns>
        public bool SaveXMLNode(string inXMLFileName)
        {
            bool OK = false;
            System.Xml.XmlDocument xmlDoc = new XmlDocument();

            // These steps run outside the try block, so an exception they raise reaches the caller
            // instead of producing false.
            xmlDoc.LoadXml(xmlRootNode.OuterXml);

            XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", null, null);
            xmldecl.Encoding = "UTF-8";
            xmlDoc.InsertBefore(xmldecl, xmlDoc.DocumentElement);

            try
            {
                xmlDoc.Save(inXMLFileName);
                OK = true;
            }
            catch
            {
                OK = false;
            }

            return OK;
        }
        /// <summary>
        /// Mise à jour du fichier source
        /// </summary>
        /// <returns>true si l'opération s'est bien passée</returns>
        public bool DumpXML()
        {
            bool R;

            if (FileName == "")
            {
                R = false;
            }
            else
            {
                // A child wrapper carries the same FileName, so this call rewrites the entire
                // file.
                R = SauveXML(FileName);
            }


            return R;
        }
        #endregion
        #region DOM
        public int ChildCount(String inNodeName)
        {
            int C = 0;

            // Only direct children are counted, and case is ignored.
            for (int i = 0; i < xmlRootNode.ChildNodes.Count; ++i)
            {
                if (xmlRootNode.ChildNodes.Item(i).Name.ToUpper() == inNodeName.ToUpper())
                {
                    ++C;
                }
            }

            return C;
        }

        public xmlFenvevioClass AppendChild(String inNodeName)
        {
            // The count is taken before the append. Example: with 2 "Item" children, NewIndex is
            // 2, and the new element, added last, is match number 2.
            int NewIndex = ChildCount(inNodeName);

            XmlElement NewElement = xmlIN.CreateElement(inNodeName);
            xmlRootNode.AppendChild(NewElement);

            return GetChild(inNodeName, NewIndex);
        }
        public xmlFenvevioClass GetChild(String inNodeName, int inNodeIndex = 0)
        {
            int J = -1;
            // The returned wrapper shares this document, so edits made through it show up in saves
            // made here.
            xmlFenvevioClass C = new xmlFenvevioClass();

            C.xmlIN = this.xmlIN;
            C.FileName = FileName;  // Filename is used to dump this node.

            if (inNodeIndex >= ChildCount(inNodeName))
            {
                // Any index at or beyond the count of matching children throws.
                throw new Exception("Erreur 001 Index en dehors de la plage\nNode=" + inNodeName + "\nIndex=" + inNodeIndex + "\nMax=" + ChildCount(inNodeName));
            }

            for (int i = 0; i < xmlRootNode.ChildNodes.Count; ++i)
            {
                if (xmlRootNode.ChildNodes.Item(i).Name.ToUpper() == inNodeName.ToUpper())
                {
                    ++J;
                }

                // The check follows the increment, so the loop stops on the matching node itself.
                if (J == inNodeIndex)
                {
                    C.xmlRootNode = xmlRootNode.ChildNodes.Item(i);
                    break;
                }
            }

            return C;
        }

        public string GetValue(String inNodeName, String DafaultValue = "**UNDEF**", int inNodeIndex = 0)
        {
            string R;

            if (inNodeIndex >= ChildCount(inNodeName))
            {
                // The default is returned when fewer matching children exist than the index asks
                // for.
                R = DafaultValue;
            }
            else
            {
                R = GetChild(inNodeName, inNodeIndex).xmlRootNode.InnerText;
            }

            return R;
        }

        public void SetValue(String inNodeName, String Value, int inNodeIndex = 0)
        {
            // Example: with 1 "Tel" child, index 3 gives ToAppend = 3, so children 1 to 3 are
            // created empty. An index already present gives 0 or less, and nothing is appended.
            int ToAppend = inNodeIndex - ChildCount(inNodeName) + 1;
            for (int i = 0; i < ToAppend; ++i)
            {
                AppendChild(inNodeName);
            }

            // Setting InnerText replaces all existing content of the child.
            GetChild(inNodeName, inNodeIndex).xmlRootNode.InnerText = Value;
        }
        #endregion
    }
}
