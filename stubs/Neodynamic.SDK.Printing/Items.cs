// Stand-in for Neodynamic.SDK.Printing: the label items, Font and unit conversion.
// Written from the program's callers; not the vendor's code.
using System;
using System.Reflection;

namespace Neodynamic.SDK.Printing
{
    public abstract class Item
    {
        protected Item()
        {
            UnitType = UnitType.Inch;
            Width = 1;
            Height = 0.5;
        }

        public UnitType UnitType { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>The value a rendered label shows for this item.</summary>
        internal virtual string Value
        {
            get { return string.Empty; }
        }

        /// <summary>Sets the value taken from a data row.</summary>
        internal virtual void SetValue(string value)
        {
        }

        internal virtual string BoundField
        {
            get { return null; }
        }

        internal virtual bool IsHidden
        {
            get { return false; }
        }

        public void ConvertToUnit(UnitType unit)
        {
            if (unit == UnitType)
                return;
            Scale(Units.Convert(1, UnitType, unit));
            UnitType = unit;
        }

        protected virtual void Scale(double factor)
        {
            X *= factor;
            Y *= factor;
            Width *= factor;
            Height *= factor;
        }

        /// <summary>Copies every settable property of the given item (nested objects as copies).</summary>
        public void UpdateFrom(Item item)
        {
            CopyProperties(item, this);
        }

        internal Item Clone()
        {
            return (Item)CopyValue(this);
        }

        internal static void CopyProperties(object from, object to)
        {
            foreach (PropertyInfo p in to.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.DeclaringType.IsInstanceOfType(from))
                    p.SetValue(to, CopyValue(p.GetValue(from)));
            }
        }

        private static object CopyValue(object value)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            object copy = Activator.CreateInstance(value.GetType());
            CopyProperties(value, copy);
            return copy;
        }
    }

    public sealed class Font
    {
        public Font()
        {
            Name = "Arial";
            Size = 10;
        }

        public string Name { get; set; }
        public double Size { get; set; }

        public void UpdateFrom(Font font)
        {
            Item.CopyProperties(font, this);
        }
    }

    public sealed class TextItem : Item
    {
        public TextItem()
        {
            Text = string.Empty;
            Font = new Font();
            Height = 0.25;
        }

        public string Text { get; set; }
        public Font Font { get; set; }
        public string DataField { get; set; }

        internal override string Value
        {
            get { return Text; }
        }

        internal override void SetValue(string value)
        {
            Text = value;
        }

        internal override string BoundField
        {
            get { return DataField; }
        }
    }

    public sealed class BarcodeItem : Item
    {
        public BarcodeItem()
        {
            Code = string.Empty;
            Text = string.Empty;
            Font = new Font();
            DisplayCode = true;
            Width = 1.5;
            BarWidth = 0.01;
            BarHeight = 0.4;
            BarRatio = 2;
            QRCodeModuleSize = 0.02;
            QRCodeErrorCorrectionLevel = QRCodeErrorCorrectionLevel.M;
        }

        public BarcodeSymbology Symbology { get; set; }
        public string Code { get; set; }
        /// <summary>Human-readable text shown instead of the code when not empty.</summary>
        public string Text { get; set; }
        public bool DisplayCode { get; set; }
        public Font Font { get; set; }
        public string DataField { get; set; }
        public bool HideIfEmpty { get; set; }
        /// <summary>
        /// Stored only: nothing here adds a check character when this is true, which the SDK does
        /// for symbologies that take one.
        /// </summary>
        public bool AddChecksum { get; set; }
        public double BarWidth { get; set; }
        public double BarHeight { get; set; }
        public double BarRatio { get; set; }
        public double QRCodeModuleSize { get; set; }
        public bool Code39FullAsciiMode { get; set; }
        public Code128 Code128CharSet { get; set; }
        public bool EanUpcGuardBar { get; set; }
        public QRCodeVersion QRCodeVersion { get; set; }
        public QRCodeErrorCorrectionLevel QRCodeErrorCorrectionLevel { get; set; }
        public QRCodeEncoding QRCodeEncoding { get; set; }
        public BarcodeAlignment BarcodeAlignment { get; set; }

        internal override string Value
        {
            // Nothing is encoded into bars: a rendered barcode is just the symbology name and code
            // as text, where the SDK draws the barcode itself.
            get { return Symbology + " " + Code; }
        }

        internal override void SetValue(string value)
        {
            Code = value;
        }

        internal override string BoundField
        {
            get { return DataField; }
        }

        internal override bool IsHidden
        {
            get { return HideIfEmpty && string.IsNullOrEmpty(Code); }
        }

        protected override void Scale(double factor)
        {
            base.Scale(factor);
            BarWidth *= factor;
            BarHeight *= factor;
            QRCodeModuleSize *= factor;
        }
    }

    public sealed class MonochromeSettings
    {
        public DitherMethod DitherMethod { get; set; }
    }

    public sealed class ImageItem : Item
    {
        public ImageItem()
        {
            SourceFile = string.Empty;
            MonochromeSettings = new MonochromeSettings();
            Height = 1;
        }

        /// <summary>Path of the image file.</summary>
        public string SourceFile { get; set; }
        public string DataField { get; set; }
        public bool HideIfNotFound { get; set; }
        public MonochromeSettings MonochromeSettings { get; set; }

        internal override string Value
        {
            // An image renders as its file path only; the SDK prints the picture itself.
            get { return SourceFile; }
        }

        internal override void SetValue(string value)
        {
            SourceFile = value;
        }

        internal override string BoundField
        {
            get { return DataField; }
        }

        internal override bool IsHidden
        {
            get { return HideIfNotFound && !System.IO.File.Exists(SourceFile); }
        }
    }

    public abstract class ShapeItem : Item
    {
        protected ShapeItem()
        {
            StrokeThickness = 0.01;
        }

        public double StrokeThickness { get; set; }

        internal override string Value
        {
            // Shapes render as a line of text giving their stroke width, in invariant culture with
            // at most three decimals; no outline is drawn as the SDK would.
            get { return "stroke " + StrokeThickness.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture); }
        }

        protected override void Scale(double factor)
        {
            base.Scale(factor);
            StrokeThickness *= factor;
        }
    }

    public sealed class RectangleShapeItem : ShapeItem
    {
    }

    public sealed class EllipseShapeItem : ShapeItem
    {
    }

    /// <summary>A line from (X, Y) to (X + Width, Y + Height).</summary>
    public sealed class LineShapeItem : ShapeItem
    {
        public LineShapeItem()
        {
            Height = 0;
        }
    }

    public static class BarcodeItemUtils
    {
        /// <summary>A value the symbology can encode: digits for UPC-A, text otherwise.</summary>
        public static string GenerateSampleCode(BarcodeSymbology symbology)
        {
            switch (symbology)
            {
                case BarcodeSymbology.UPCA:
                    return "01234567890";
                case BarcodeSymbology.Gs1128:
                    return "(01)01234567890128";
                case BarcodeSymbology.Code39:
                    return "CODE39";
                default:
                    return "ABC123";
            }
        }
    }

    internal static class Units
    {
        /// <summary>Printer dots are taken at 203 dpi.</summary>
        public const double DotsPerInch = 203;

        public static double Convert(double value, UnitType from, UnitType to)
        {
            return value * Inches(from) / Inches(to);
        }

        /// <summary>Inches in one unit.</summary>
        public static double Inches(UnitType unit)
        {
            switch (unit)
            {
                case UnitType.Mm:
                    return 1 / 25.4;
                case UnitType.Cm:
                    return 1 / 2.54;
                case UnitType.Point:
                    return 1 / 72.0;
                case UnitType.Pica:
                    return 1 / 6.0;
                case UnitType.Dot:
                    return 1 / DotsPerInch;
                default:
                    return 1;
            }
        }
    }
}
