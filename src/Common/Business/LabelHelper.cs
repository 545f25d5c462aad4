/*
 * Prints a stored label template against a DataTable through the Neodynamic ThermalLabel SDK.
 * PrintLabel builds the label from the template XML and binds the table. It then lets CheckLabel
 * hide empty barcodes and missing images, fills a PrintJob from the PrintSettings and prints.
 */
using EtiqPro.Common.Dto;
using Neodynamic.SDK.Printing;
using System.Data;
using System.Linq;
using System.Net;

namespace EtiqPro.Common.Business
{
    public static class LabelHelper
    {
        public static void CheckLabel(ThermalLabel label, DataTable data)
        {
            foreach (var _BarcodeItem in label.Items.OfType<BarcodeItem>())
            {
                // A barcode is hidden when its value is empty, instead of printing an empty
                // symbol.
                _BarcodeItem.HideIfEmpty = true;
                switch (_BarcodeItem.Symbology)
                {
                    case BarcodeSymbology.Code128:
                        {
                            break;
                        }
                    case BarcodeSymbology.Code39:
                        {
                            break;
                        }
                    case BarcodeSymbology.Gs1128:
                        {
                            break;
                        }
                }
            }

            foreach (var _ImageItem in label.Items.OfType<ImageItem>())
            {
                // The same applies to images whose source cannot be found.
                _ImageItem.HideIfNotFound = true;
            }
        }

        public static void PrintLabel(Label label, DataTable data, PrintSettings printer)
        {
            // label.Data holds the template XML.
            var _ThermalLabel = ThermalLabel.CreateFromXmlTemplate(label.Data);   

            _ThermalLabel.DataSource = data;

            CheckLabel(_ThermalLabel, data);

            using (var _PrintJob = new PrintJob())
            {
                _PrintJob.PrinterSettings = new PrinterSettings();
                _PrintJob.PrinterSettings.Communication.CommunicationType = printer.PrinterType;
                _PrintJob.PrinterSettings.Dpi = printer.Dpi;
                _PrintJob.PrinterSettings.PrinterName = printer.PrinterName;
                _PrintJob.PrinterSettings.ProgrammingLanguage = printer.Language;

                // For network printers, NetworkIPAddress holds either an IP address or, when it
                // does not parse, the printer name used in its place.
                if (printer.PrinterType == CommunicationType.Network)
                {
                    var _IpAddress = IPAddress.None;
                    // Parse throws on text that is not an address, and on null; the catch then
                    // leaves IPAddress.None.
                    try
                    {
                        _IpAddress = IPAddress.Parse(printer.NetworkIPAddress);
                    }
                    catch { }

                    // IPAddress has no == overload, so this compares references, and only a failed
                    // parse leaves the value equal to None.
                    if (_IpAddress != IPAddress.None)
                    {
                        _PrintJob.PrinterSettings.Communication.NetworkIPAddress = _IpAddress;
                    }
                    else
                    {
                        //pour probleme avec spooler, il faut stocker le nom d'imprimante a utiliser dans l'adresse IP :(
                        _PrintJob.PrinterSettings.PrinterName = printer.NetworkIPAddress;
                    }

                    // The port is set in both cases.
                    _PrintJob.PrinterSettings.Communication.NetworkPort = printer.NetworkPort;
                }

                _PrintJob.Copies = 1;
                _PrintJob.PrintOrientation = printer.Orientation;
                _PrintJob.ThermalLabel = _ThermalLabel;
                _PrintJob.Print();
            }
        }
             
    }
}
