/*
 * Wraps a Neodynamic BarcodeItem so the label editor can bind to its settings, and creates an
 * empty item when none is given. Most properties read and write the item directly and raise no
 * change notification. Only BarcodeSymbology notifies, and it then resets the symbology-specific
 * settings through SetDefaultValues. Data exposes the same wrapped instance, so edits made here
 * are seen by whoever holds that item.
 */
using EtiqPro.BL.Helpers;
using GalaSoft.MvvmLight;
using Neodynamic.SDK.Printing;

namespace EtiqPro.ViewModel.LabelEditor
{
    public sealed class BarcodeViewModel : ViewModelBase
    {
        private BarcodeItem _barcode;

        public BarcodeViewModel(BarcodeItem barcode)
        {
            if (barcode == null)
                _barcode = new BarcodeItem();
            else
                _barcode = barcode;
        }

        public BarcodeItem Data
        {
            get { return _barcode; }
        }

        /// <summary>
        /// Setting the symbology notifies first and then overwrites the bar ratio and per-symbology
        /// options. Options chosen before a symbology change are lost, and assigning the same
        /// symbology again also resets them.
        /// </summary>
        public BarcodeSymbology BarcodeSymbology
        {
            get { return _barcode.Symbology; }
            set
            {
                _barcode.Symbology = value;
                RaisePropertyChanged("BarcodeSymbology");
                this.SetDefaultValues();
            }
        }

        public bool DisplayCode
        {
            get { return _barcode.DisplayCode; }
            set { _barcode.DisplayCode = value; }
        }

        public string ValueToEncode
        {
            get { return _barcode.Code; }
            set { _barcode.Code = value; }
        }

        public double BarCodeBarWidth
        {
            get { return _barcode.BarWidth; }
            set { _barcode.BarWidth = value; }
        }

        public double BarHeight
        {
            get { return _barcode.BarHeight; }
            set { _barcode.BarHeight = value; }
        }

        public double QRCodeModuleSize
        {
            get { return _barcode.QRCodeModuleSize; }
            set { _barcode.QRCodeModuleSize = value; }
        }

        /// <summary>
        /// Every symbology gets BarRatio 2. Code39, Code128, UPCA and QRCode also get fixed
        /// options, and any other symbology keeps its remaining settings untouched.
        /// </summary>
        private void SetDefaultValues()
        {
            _barcode.BarRatio = 2;
            switch (_barcode.Symbology)
            {
                case BarcodeSymbology.Code39:
                    _barcode.Code39FullAsciiMode = true;
                    _barcode.AddChecksum = false;
                    break;
                case BarcodeSymbology.Code128:
                    _barcode.Code128CharSet = Code128.Auto;
                    _barcode.AddChecksum = false;
                    break;
                case BarcodeSymbology.UPCA:
                    _barcode.EanUpcGuardBar = false;
                    _barcode.AddChecksum = true;
                    _barcode.Text = string.Empty; break;
                case BarcodeSymbology.QRCode:
                    _barcode.QRCodeVersion = QRCodeVersion.Auto;
                    _barcode.QRCodeErrorCorrectionLevel = QRCodeErrorCorrectionLevel.M;
                    _barcode.QRCodeEncoding = QRCodeEncoding.Auto;
                    break;
                default:
                    break;
            }
        }
    }
}
