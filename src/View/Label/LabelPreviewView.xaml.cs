/*
 * Shows a print preview of a label: on load it fills the label's XML template with the data table,
 * renders it in the background to a multi-frame TIFF, and shows one frame at a time. LoadData does
 * the rendering off the UI thread, then hands the stream to LoadImage on the UI thread, which
 * builds the TIFF decoder and resets to the first frame. RefreshImage shows the frame chosen by
 * the shared page counter, which the previous and next buttons keep between 1 and the frame count.
 * Each frame is re-tagged to 96 dpi before display.
 */
using EtiqPro.Common.Business;
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using EtiqPro.Common.Dto;
using Neodynamic.SDK.Printing;




namespace EtiqPro.View.Label
{
    /// <summary>
    /// Logique d'interaction pour LabelPreviewView.xaml
    /// </summary>
    public partial class LabelPreviewView : MahApps.Metro.Controls.MetroWindow
    {
       
        private ImageSource currentImage;
        private TiffBitmapDecoder decoder;

        private DataTable Data;
        EtiqPro.Common.Dto.Label Label;
        /// <summary>
        /// Resolution passed to the TIFF export; it sets how many pixels each frame has, not its
        /// displayed size, since frames are re-tagged to 96 dpi.
        /// </summary>
        double _dpi = 203;
        /// <summary>
        /// One-based page number; frame lookups subtract one.
        /// </summary>
        int iCurrPage = 1;
        int iPages = 1;

        public LabelPreviewView(DataTable data, Common.Dto.Label label)
        {
            this.Data = data;
            this.Label = label;
            InitializeComponent();
            // Nearest-neighbour scaling keeps label pixels hard-edged instead of blurring them
            // when the image is scaled.
            RenderOptions.SetBitmapScalingMode(imgLabel, BitmapScalingMode.NearestNeighbor);
            this.Title = "Etiquette :" + label.Title;
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            LoadData();
        }

        public async void LoadData()
        {
            try
            {
                // The wait overlay is hidden again after the await, or in the catch if rendering
                // throws.
                gridWait.Visibility = Visibility.Visible;
                await Task.Factory.StartNew(() =>
                {
                    var tl = ThermalLabel.CreateFromXmlTemplate(Label.Data);
                    tl.DataSource = Data;

                    LabelHelper.CheckLabel(tl, Data);

                    using (var printJob = new PrintJob())
                    {
                        printJob.Copies = 1;
                        printJob.ThermalLabel = tl;

                        MemoryStream ms = new MemoryStream();

                        printJob.ExportToImage(ms, new ImageSettings(ImageFormat.Tiff), _dpi);
                        // The export may leave the stream at its end; the decoder reads from the start.
                        ms.Position = 0;

                        // LoadImage touches controls, so it is queued to the UI thread rather than
                        // run here. It runs outside LoadData's try, so its own errors are caught here.
                        GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            try { LoadImage(ms); }
                            catch (Exception ex) { UITools.Instance.ShowMessageErrorAsync(ex); }
                        });

                    }    
                });

                // The queued LoadImage may not have run yet when the overlay is hidden here.
                gridWait.Visibility = Visibility.Collapsed;
                
            }
            catch (Exception ex)
            {
                gridWait.Visibility = Visibility.Collapsed;
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
            
        }

        private void LoadImage(Stream imageStream)
        {
            imgLabel.Source = null;

            if (currentImage != null)
            {
                currentImage = null;
            }
            // With no caching the decoder keeps reading frames from the stream, so the
            // MemoryStream has to stay open for as long as pages are browsed.
            decoder = new TiffBitmapDecoder(imageStream, BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.None);

            iCurrPage = 1;
            RefreshImage();
        }


        private void RefreshImage()
        { 
            // The frame count is read again on each refresh and is the upper bound that
            // btnNext_Click checks against.
            iPages = decoder.Frames.Count;
            lblNumOfLabels.Text= "Etiquette " + iCurrPage.ToString() + " sur " + iPages.ToString();

            currentImage = ConvertBitmapTo96DPI(decoder.Frames[iCurrPage - 1]);
            imgLabel.Source = currentImage;
            // At 96 dpi, device-independent units equal pixels, so an 812-pixel-wide frame is
            // shown 812 units wide; left at 203 dpi it would be about 384.
            imgLabel.Width = currentImage.Width;
            imgLabel.Height = currentImage.Height;

        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops at the first page; extra clicks do nothing.
                if (iCurrPage > 1)
                {
                    iCurrPage--;
                    RefreshImage();
                }
            }
            catch (Exception x)
            {
                UITools.Instance.ShowMessageErrorAsync(x);
            }
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops at the last frame counted by RefreshImage.
                if (iCurrPage < iPages)
                {
                    iCurrPage++;
                    RefreshImage();
                }
            }
            catch (Exception x)
            {
                UITools.Instance.ShowMessageErrorAsync(x);
            }

        }


        private BitmapSource ConvertBitmapTo96DPI(BitmapFrame bitmapFrame)
        {

            double dpi = 96;
            //compute the stride
            int pixelWidth = bitmapFrame.PixelWidth;
            int pixelHeight = bitmapFrame.PixelHeight;
            // Rounds the row's bits up to whole bytes, e.g. 1 bit per pixel at width 812 gives
            // (812 + 7) / 8 = 102 bytes.
            int stride = (pixelWidth * bitmapFrame.Format.BitsPerPixel + 7) / 8;

            //create a byte[]
            byte[] pixels = new byte[stride * pixelHeight];

            //get pixels from the original bitmapFrame
            bitmapFrame.CopyPixels(pixels, stride, 0);
            
            // Same pixels, size and format as the frame; only the resolution changes.
            return BitmapSource.Create(pixelWidth, pixelHeight, dpi, dpi, bitmapFrame.Format, null, pixels, stride);

        }
    
    }
}
