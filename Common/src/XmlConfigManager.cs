using System.IO;
using System.Xml.Serialization;

namespace Common
{
    public class XmlConfigManager
    {
        /// <summary>
        /// Reads a configuration object from an XML file.
        /// </summary>
        public static T ReadXmlConfig<T>(string fileName)
        {
            using (var reader = new StreamReader(fileName))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
