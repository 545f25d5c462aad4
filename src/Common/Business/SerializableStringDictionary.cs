/*
 * A StringDictionary that XmlSerializer can write and read as one "Pair" element per entry, with
 * Name and Value attributes.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace EtiqPro.Common.Business
{
    public class SerializableStringDictionary : StringDictionary, IXmlSerializable
    {
        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // The element may bear any name (a property's, say): its end is found by its depth
            var depth = reader.Depth;
            var isEmpty = reader.IsEmptyElement;
            while (!isEmpty && reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
                {
                    break;
                }

                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // A missing Name is a FormatException; a missing Value stores null.
                var name = reader["Name"];
                if (name == null)
                {
                    throw new FormatException();
                }

                var value = reader["Value"];

                // StringDictionary keys ignore case and are kept in lower case, so "Printer" is
                // written back as "printer", and a later pair with the same name in any case
                // replaces the earlier one.
                this[name] = value;
            }

            // Past the end tag (or the empty element), as the reader expects
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (var key in Keys)
            {
                writer.WriteStartElement("Pair");
                writer.WriteAttributeString("Name", (string)key);
                writer.WriteAttributeString("Value", this[(string)key]);
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
