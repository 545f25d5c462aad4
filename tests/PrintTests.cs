/*
 * Prints a one-field label for a two-row table to a loopback listener acting as a network printer,
 * and checks the text the listener receives. A second test checks the three outcomes of the
 * licence check.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using EtiqPro.BL.Helpers;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using Neodynamic.SDK.Printing;
using Portable.Licensing;
using Xunit;

namespace EtiqPro.Tests
{
    /// <summary>
    /// Needs no data folder, so it does not derive from TestData.
    /// </summary>
    public class PrintTests
    {
        [Fact]
        public void NetworkPrinterGetsOneLabelPerRowWithTheBoundColumn()
        {
            var template = new ThermalLabel { UnitType = UnitType.Mm, Width = 50, Height = 30 };
            // The text item is bound to the CODE column; the text sent to the printer carries each
            // row's value instead of the "?".
            template.Items.Add(new TextItem { DataField = "CODE", Text = "?" });
            var label = new Label("Article", "", template.GetXmlTemplate(), "article.dat");
            var data = new DataTable();
            data.Columns.Add("CODE");
            data.Rows.Add("A1");
            data.Rows.Add("B2");
            // Port 0 lets the system pick a free port, which is read back below.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var received = Task.Run(() =>
                {
                    // Accepts one connection and reads until the sender closes it, so the whole
                    // print job is returned.
                    using (var client = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream()))
                        return reader.ReadToEnd();
                });
                var printer = new PrintSettings { PrinterType = CommunicationType.Network, NetworkIPAddress = "127.0.0.1", NetworkPort = ((IPEndPoint)listener.LocalEndpoint).Port, Dpi = 203 };

                LabelHelper.PrintLabel(label, data, printer);

                // A bounded wait, so a print that never connects fails the test instead of hanging
                // it.
                Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
                var lines = received.Result.Split('\n').Select(o => o.Trim()).ToList();
                // One LABEL line per data row: two rows give two labels.
                Assert.Equal(2, lines.Count(o => o.StartsWith("LABEL")));
                // The last word of each Text line is that row's CODE, in row order.
                Assert.Equal(new[] { "A1", "B2" }, lines.Where(o => o.StartsWith("Text")).Select(o => o.Split(' ').Last()));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void LicenceIsInvalidWhenMissingExpiredWhenPastItsDateElseValid()
        {
            var helper = LicenceHelper.Instance;
            Assert.Equal(LicenceCheckResult.Invalid, helper.GetCheckResultLicence(null));
            // An expiration one day back gives Expired, one day ahead gives Valid, and a null
            // licence gives Invalid.
            Assert.Equal(LicenceCheckResult.Expired, helper.GetCheckResultLicence(new License { Expiration = DateTime.Now.AddDays(-1) }));
            Assert.Equal(LicenceCheckResult.Valid, helper.GetCheckResultLicence(new License { Expiration = DateTime.Now.AddDays(1) }));
        }
    }
}
