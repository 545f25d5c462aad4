// Stand-in for Neodynamic.SDK.Printing: PrintJob, PrinterSettings and ImageSettings.
// Labels print as plain text over TCP or to a file; ExportToImage writes blank grayscale TIFF frames.
// Written from the program's callers; not the vendor's code.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Neodynamic.SDK.Printing
{
    public sealed class Communication
    {
        public CommunicationType CommunicationType { get; set; }
        public IPAddress NetworkIPAddress { get; set; }
        public int NetworkPort { get; set; }
    }

    public sealed class PrinterSettings
    {
        public PrinterSettings()
        {
            Communication = new Communication();
            Dpi = Units.DotsPerInch;
        }

        public Communication Communication { get; set; }
        public double Dpi { get; set; }
        public string PrinterName { get; set; }
        public ProgrammingLanguage ProgrammingLanguage { get; set; }
    }

    public sealed class ImageSettings
    {
        public ImageSettings(ImageFormat imageFormat)
        {
            ImageFormat = imageFormat;
        }

        public ImageFormat ImageFormat { get; set; }
    }

    public sealed class PrintJob : IDisposable
    {
        private const string UnlicensedLine = "Printed by an unlicensed (evaluation) component";

        public PrintJob()
        {
            Copies = 1;
            PrinterSettings = new PrinterSettings();
        }

        public ThermalLabel ThermalLabel { get; set; }
        public PrinterSettings PrinterSettings { get; set; }
        public int Copies { get; set; }
        public PrintOrientation PrintOrientation { get; set; }

        /// <summary>
        /// Sends the merged labels, Copies times, to NetworkIPAddress:NetworkPort for a network
        /// printer, else appends them to "&lt;PrinterName&gt;.prn" in the temp folder. A network printer
        /// with no address (the name kept in PrinterName) also goes to that file.
        /// </summary>
        public void Print()
        {
            var job = new StringBuilder();
            string text = Render();
            for (int i = 0; i < Copies; i++)
                job.Append(text);
            byte[] bytes = new UTF8Encoding(false).GetBytes(job.ToString());

            var com = PrinterSettings.Communication;
            if (com.CommunicationType == CommunicationType.Network && com.NetworkIPAddress != null)
            {
                using (var client = new TcpClient(com.NetworkIPAddress.AddressFamily))
                {
                    client.Connect(com.NetworkIPAddress, com.NetworkPort);
                    client.GetStream().Write(bytes, 0, bytes.Length);
                }
            }
            else
            {
                // A printer driver is never reached: the bytes go to a temp file, where the SDK
                // sends them through the named Windows printer.
                if (string.IsNullOrEmpty(PrinterSettings.PrinterName))
                    throw new InvalidOperationException("No printer name.");
                string name = string.Join("_", PrinterSettings.PrinterName.Split(Path.GetInvalidFileNameChars()));
                using (var file = new FileStream(Path.Combine(Path.GetTempPath(), name + ".prn"), FileMode.Append))
                {
                    file.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// Writes a little-endian multi-page TIFF, one blank white 8-bit grayscale frame per merged
        /// label at the label's size in pixels at dpi. A seekable stream is left at the image's start.
        /// </summary>
        public void ExportToImage(Stream stream, ImageSettings imageSettings, double dpi)
        {
            // Only TIFF is accepted here; the SDK also exports other formats such as PNG and JPEG,
            // which this stub's ImageFormat lacks.
            if (imageSettings.ImageFormat != ImageFormat.Tiff)
                throw new NotSupportedException(imageSettings.ImageFormat.ToString());
            double pixelsPerUnit = Units.Inches(ThermalLabel.UnitType) * dpi;
            uint width = (uint)Math.Max(1, Math.Round(ThermalLabel.Width * pixelsPerUnit));
            uint height = (uint)Math.Max(1, Math.Round(ThermalLabel.Height * pixelsPerUnit));
            uint res = (uint)Math.Round(dpi * 100);
            int frames = Merge().Count;
            if (frames == 0)
                throw new InvalidOperationException("No label to export: the data source has no row.");

            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write((ushort)0x4949);
            w.Write((ushort)42);
            long next = ms.Position;
            w.Write(0u);
            byte[] pixels = Enumerable.Repeat((byte)255, (int)(width * height)).ToArray();
            for (int f = 0; f < frames; f++)
            {
                uint data = (uint)ms.Position;
                w.Write(pixels);
                if (ms.Position % 2 == 1)
                    w.Write((byte)0);
                uint ifd = (uint)ms.Position;
                ms.Position = next;
                w.Write(ifd);
                ms.Position = ifd;
                uint rationals = ifd + 2 + 12 * 12 + 4;
                w.Write((ushort)12);
                Entry(w, 256, 4, width);
                Entry(w, 257, 4, height);
                Entry(w, 258, 3, 8);
                Entry(w, 259, 3, 1);
                Entry(w, 262, 3, 1);
                Entry(w, 273, 4, data);
                Entry(w, 277, 3, 1);
                Entry(w, 278, 4, height);
                Entry(w, 279, 4, width * height);
                Entry(w, 282, 5, rationals);
                Entry(w, 283, 5, rationals + 8);
                Entry(w, 296, 3, 2);
                next = ms.Position;
                w.Write(0u);
                w.Write(res);
                w.Write(100u);
                w.Write(res);
                w.Write(100u);
            }
            w.Flush();

            long start = stream.CanSeek ? stream.Position : 0;
            ms.WriteTo(stream);
            if (stream.CanSeek)
                stream.Position = start;
        }

        public void Dispose()
        {
            ThermalLabel = null;
        }

        private static void Entry(BinaryWriter w, ushort tag, ushort type, uint value)
        {
            w.Write(tag);
            w.Write(type);
            w.Write(1u);
            if (type == 3)
            {
                w.Write((ushort)value);
                w.Write((ushort)0);
            }
            else
            {
                w.Write(value);
            }
        }

        /// <summary>One list of visible items per label: one per DataSource row, or one when it is null.</summary>
        private List<List<Item>> Merge()
        {
            if (ThermalLabel == null)
                throw new InvalidOperationException("No ThermalLabel to print.");
            var labels = new List<List<Item>>();
            DataTable table = ThermalLabel.DataSource;
            var rows = table == null ? new DataRow[] { null } : table.Rows.Cast<DataRow>();
            foreach (DataRow row in rows)
            {
                var items = new List<Item>();
                foreach (Item source in ThermalLabel.Items)
                {
                    Item item = source.Clone();
                    string field = item.BoundField;
                    if (row != null && !string.IsNullOrEmpty(field) && table.Columns.Contains(field))
                        item.SetValue(Convert.ToString(row[field]));
                    if (!item.IsHidden)
                        items.Add(item);
                }
                labels.Add(items);
            }
            return labels;
        }

        private string Render()
        {
            var ci = CultureInfo.InvariantCulture;
            var tl = ThermalLabel;
            var text = new StringBuilder();
            int n = 0;
            foreach (List<Item> items in Merge())
            {
                n++;
                // Each label becomes a LABEL header, one text line per visible item and END;
                // ProgrammingLanguage only appears in the header, and no EPL, ZPL or TSPL commands
                // are produced as the SDK would.
                text.AppendLine(string.Format(ci, "LABEL {0} {1:0.##}x{2:0.##} {3} {4} {5}dpi {6}", n, tl.Width, tl.Height,
                    tl.UnitType, PrinterSettings.ProgrammingLanguage, PrinterSettings.Dpi, PrintOrientation));
                foreach (Item item in items)
                {
                    text.AppendLine(string.Format(ci, "{0} {1:0.##},{2:0.##} {3:0.##}x{4:0.##} {5}", item.GetType().Name.Replace("Item", ""),
                        item.X, item.Y, item.Width, item.Height, item.Value));
                }
                if (!ThermalLabel.IsLicensed)
                    text.AppendLine(UnlicensedLine);
                text.AppendLine("END");
            }
            return text.ToString();
        }
    }
}
