using System.Collections;
using System.IO;
using System.Windows;
using System.Xml.Linq;

namespace TotalCareSetup.Common.Utility
{
    // Records the program's Ceement events. The data of an event is filled until the application
    // exits, so the events are appended to Ceement.log in the generated-files folder then, one
    // element a line: <name type="type" key="value" ... />.
    public static class CeementManager
    {
        private static readonly ArrayList m_Elements = new ArrayList();

        public static void writeElement(string name, string type, Hashtable data)
        {
            if (m_Elements.Count == 0)
            {
                Application.Current.Exit += (sender, e) => AppendElements();
            }
            m_Elements.Add(new object[] { name, type, data });
        }

        private static void AppendElements()
        {
            string ceementFile = Path.Combine((string)Utils.m_GlobalSettings[Utils.eGlobalVariables.GeneratedFileslocation], "Ceement.log");
            foreach (object[] element in m_Elements)
            {
                var line = new XElement((string)element[0], new XAttribute("type", element[1]));
                foreach (DictionaryEntry entry in (Hashtable)element[2])
                {
                    line.Add(new XAttribute((string)entry.Key, entry.Value));
                }
                File.AppendAllText(ceementFile, line.ToString(SaveOptions.DisableFormatting) + "\n");
            }
            m_Elements.Clear();
        }
    }
}
