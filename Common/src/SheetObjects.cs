/*
 * Describes a drawing sheet, with its units, its size and a list of typed objects that carry
 * bounding rectangles and name/value attributes, and maps it to an XML document with
 * XmlSerializer. Load reads a file into a new instance and remembers its path, Save writes back to
 * that path, and AddObject appends objects between the two calls. The Xml attributes on each class
 * fix the element and attribute names used in the file.
 */
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Common
{
    [XmlRoot("Sheet")]
    public class SheetObjects
    {
        /// <summary>
        /// XmlSerializer skips private fields, so the path never appears in the XML and must be set
        /// by the file-name constructor or by Load.
        /// </summary>
        [XmlIgnore()]
        private string _fileName;

        public string Units;

        public SheetSize SheetSize = new SheetSize();

        [XmlArray("SheetObjects"),
         XmlArrayItem("Object")]
        public List<SheetObject> ObjectList = new List<SheetObject>();

        public SheetObjects()
        {
        }

        public SheetObjects(string fileName)
        {
            _fileName = fileName;
        }

        public SheetObject AddObject(string id, string typeName, NameValueCollection attributes)
        {
            var someObject = new SheetObject {Id = id, ObjectType = typeName};
            // Each key becomes one attribute; for a key that holds several values, the
            // NameValueCollection indexer returns them joined with commas.
            foreach (var attributeName in attributes.AllKeys)
            {
                var someAttribute = new ObjectAttribute { Name = attributeName, Value = attributes[attributeName]};
                someObject.Attributes.Add(someAttribute);
            }
            ObjectList.Add(someObject);
            return someObject;
        }

        public void Save()
        {
            var serializer = new XmlSerializer(GetType());

            // The file is overwritten, and the finally block closes it even if serialization
            // throws.
            var writer = new StreamWriter(_fileName);
            try
            {
                serializer.Serialize(writer, this);
            }
            finally
            {
                writer.Close();
            }
        }

        public static SheetObjects Load(string fileName)
        {
            SheetObjects sheet = null;

            var serializer = new XmlSerializer(typeof (SheetObjects));

            var reader = new StreamReader(fileName);
            try
            {
                sheet = (SheetObjects)serializer.Deserialize(reader);
                // Set after deserialization because the path is not stored in the XML.
                sheet._fileName = fileName;
            }
            finally
            {
                reader.Close();
            }

            return sheet;
        }
    }

    [System.Serializable()]
    public class SheetSize
    {
        public double Width;
        public double Height;
    }

    [System.Serializable()]
    public class BoundingRectangle
    {
        [XmlElement("Left")] public double Left;
        [XmlElement("Right")] public double Right;
        [XmlElement("Top")] public double Top;
        [XmlElement("Bottom")] public double Bottom;
    }

    [System.Serializable()]
    public class SheetObject
    {
        /// <summary>
        /// Id and type are written as XML attributes of each Object element, the rectangle and the
        /// attribute list as child elements, and each attribute as an Add element.
        /// </summary>
        [XmlAttribute("id")] public string Id;
        [XmlAttribute("type")] public string ObjectType;
        [XmlElement("BoundingRectangle")] public BoundingRectangle BoundingRectangle = new BoundingRectangle();
        [XmlArray("Attributes"), XmlArrayItem("Add")] public List<ObjectAttribute> Attributes = new List<ObjectAttribute>();
    }

    [System.Serializable()]
    public class ObjectAttribute
    {
        [XmlAttribute("name")] public string Name;
        [XmlAttribute("value")] public string Value;
    }
}
