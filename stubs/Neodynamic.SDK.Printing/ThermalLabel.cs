// Stand-in for Neodynamic.SDK.Printing: the label document and its XML template.
// Written from the program's callers; not the vendor's code.
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

[assembly: InternalsVisibleTo("Neodynamic.Windows.ThermalLabelEditor")]

namespace Neodynamic.SDK.Printing
{
    [XmlRoot("ThermalLabel")]
    public sealed class ThermalLabel
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ThermalLabel));

        public ThermalLabel()
        {
            UnitType = UnitType.Inch;
            Width = 4;
            Height = 3;
            NumOfFractionalDigits = 2;
            Items = new List<Item>();
        }

        /// <summary>No key is made or checked here: labels always print with the evaluation mark.</summary>
        public static string LicenseOwner { get; set; }
        public static string LicenseKey { get; set; }

        public UnitType UnitType { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double GapLength { get; set; }
        public double OffsetLength { get; set; }
        public int NumOfFractionalDigits { get; set; }

        [XmlArrayItem(typeof(TextItem))]
        [XmlArrayItem(typeof(BarcodeItem))]
        [XmlArrayItem(typeof(ImageItem))]
        [XmlArrayItem(typeof(RectangleShapeItem))]
        [XmlArrayItem(typeof(EllipseShapeItem))]
        [XmlArrayItem(typeof(LineShapeItem))]
        public List<Item> Items { get; set; }

        /// <summary>Rows merged into the items when printing; null prints one label as designed.</summary>
        [XmlIgnore]
        public DataTable DataSource { get; set; }

        public string GetXmlTemplate()
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        public static ThermalLabel CreateFromXmlTemplate(string xmlTemplate)
        {
            using (var reader = new StringReader(xmlTemplate))
            {
                return (ThermalLabel)Serializer.Deserialize(reader);
            }
        }

        internal static bool IsLicensed
        {
            get { return false; }
        }
    }
}
