/*
 * Hosts a ThermalLabelEditor control in a WPF user control and implements ILabelEditorView, so an
 * AddLabelViewModel can read and write the edited label as an XML template. When the control is
 * loaded, and again on each later DataContext change, it registers itself as the view model's
 * LabelEditor, shows lblDemo when ProgramHelper's EditorOwner or EditorKey is null, and styles the
 * editor from application accent resources. Toolbar handlers choose a drawing tool with a preset
 * item in the document's unit. Context-menu handlers open dialogs that edit the selected item and
 * copy the result back. Every user edit reaches the view model through SetDirty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using Neodynamic.SDK.Printing;
using Neodynamic.Windows.ThermalLabelEditor;
using EtiqPro.Common;
using EtiqPro.Common.Business;

using System.Xml.Serialization;
using System.Windows.Markup;

namespace EtiqPro.View.Label
{
    /// <summary>
    /// Logique d'interaction pour AddLabelView.xaml
    /// </summary>
    public partial class AddLabelView : UserControl, ILabelEditorView
    {
        /// <summary>
        /// Columns offered to the text, barcode and image dialogs for binding.
        /// SetAvailableBindingColumns replaces the reference, so each dialog gets whatever list is
        /// stored when it opens.
        /// </summary>
        List<QueryColumn> AvailableColumns;

        public AddLabelView()
        {
            InitializeComponent();
            // Starting with an empty list means a dialog opened before SetAvailableBindingColumns
            // runs still receives a list.
            AvailableColumns = new List<QueryColumn>();
            // The tab control reuses this view between two label tabs: the tab left takes its
            // layout back, the new one gets the editor.
            DataContextChanged += (o, e) =>
            {
                // Before the first load nothing is done here, and registration is left to
                // UserControl_Loaded.
                if (!IsLoaded)
                    return;
                // Clearing the old view model's LabelEditor stops it from calling into a view that
                // now serves another view model.
                if (e.OldValue is EtiqPro.ViewModel.AddLabelViewModel)
                    ((EtiqPro.ViewModel.AddLabelViewModel)e.OldValue).LabelEditor = null;
                // The null event args are safe because UserControl_Loaded never reads its
                // arguments.
                UserControl_Loaded(o, null);
            };
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Registration comes before the styling, so a missing or mistyped resource below
                // still leaves the view model attached to this editor.
                if (this.DataContext is EtiqPro.ViewModel.AddLabelViewModel)
                    ((EtiqPro.ViewModel.AddLabelViewModel)this.DataContext).LabelEditor = this;

                if (ProgramHelper.Instance.EditorOwner == null || ProgramHelper.Instance.EditorKey == null)
                {
                    lblDemo.Visibility = Visibility.Visible;
                }

                // A brush resource of another type gives null through "as". The (Color) casts
                // below throw instead, and the catch reports that.
                thermalLabelEditor1.RulerBackground = Application.Current.FindResource("AccentColorBrush3") as SolidColorBrush;
                thermalLabelEditor1.RulerLinesColor = (Color)Application.Current.FindResource("AccentColor");
                thermalLabelEditor1.RulerForeColor = Colors.Black;
                thermalLabelEditor1.RulerSelectionColor = (Color)Application.Current.FindResource("AccentColor2");
                thermalLabelEditor1.Background = Application.Current.FindResource("AccentColorBrush4") as SolidColorBrush;
                thermalLabelEditor1.AdornerHandlerBackColor = (Color)Application.Current.FindResource("AccentColor2");
                thermalLabelEditor1.AdornerHandlerHoverBackColor = (Color)Application.Current.FindResource("AccentColor");
                thermalLabelEditor1.AdornerHandlerBorderColor = Colors.Gray;
                thermalLabelEditor1.AdornerFrameBorderColor = Colors.Gray;
                thermalLabelEditor1.AdornerSelectionBackColor = (Color)Application.Current.FindResource("AccentColor4");
                thermalLabelEditor1.AdornerSelectionBorderColor = (Color)Application.Current.FindResource("AccentColor");
                thermalLabelEditor1.ImageProcessingDpi = 300;
            }
            catch (Exception ex)
            {
                // Errors are reported to the user and not rethrown, so a failed styling step never
                // stops the control from loading.
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        /// <summary>
        /// The pointer tool needs no label document, so unlike the other tools it is set without a
        /// check.
        /// </summary>
        private void tbbPointer_Click(object sender, RoutedEventArgs e)
        {
            thermalLabelEditor1.ActiveTool = EditorTool.Pointer;
        }

        private void tbbRect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // While no label document is loaded, every drawing tool button does nothing.
                if (thermalLabelEditor1.LabelDocument != null)
                {
                    thermalLabelEditor1.ActiveTool = EditorTool.Rectangle;
                    RectangleShapeItem it = new RectangleShapeItem();
                    // Converting the new item to the document's unit keeps its default geometry in
                    // the same unit as the label it will be drawn on.
                    it.ConvertToUnit(thermalLabelEditor1.LabelDocument.UnitType);
                    thermalLabelEditor1.ActiveToolItem = it;
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void tbbEllipse_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (thermalLabelEditor1.LabelDocument != null)
                {
                    thermalLabelEditor1.ActiveTool = EditorTool.Ellipse;
                    EllipseShapeItem it = new EllipseShapeItem();
                    it.ConvertToUnit(thermalLabelEditor1.LabelDocument.UnitType);
                    thermalLabelEditor1.ActiveToolItem = it;
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void tbbLine_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (thermalLabelEditor1.LabelDocument != null)
                {
                    thermalLabelEditor1.ActiveTool = EditorTool.Line;
                    LineShapeItem it = new LineShapeItem();
                    it.ConvertToUnit(thermalLabelEditor1.LabelDocument.UnitType);
                    thermalLabelEditor1.ActiveToolItem = it;
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void tbbText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (thermalLabelEditor1.LabelDocument != null)
                {
                    thermalLabelEditor1.ActiveTool = EditorTool.Text;
                    TextItem it = new TextItem();
                    // The new text item gets this font, size and sample text before its unit is
                    // converted.
                    it.Font.Name = "NativePrinterFontA";
                    it.Font.Size = 10;
                    it.Text = "Votre texte ici";
                    it.ConvertToUnit(thermalLabelEditor1.LabelDocument.UnitType);
                    thermalLabelEditor1.ActiveToolItem = it;
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void tbbImage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (thermalLabelEditor1.LabelDocument != null)
                {
                    thermalLabelEditor1.ActiveTool = EditorTool.Image;
                    ImageItem it = new ImageItem();
                    // The image tool only sets the dither method and applies no unit conversion,
                    // unlike the other shape and text tools.
                    it.MonochromeSettings.DitherMethod = DitherMethod.Burkes;
                    thermalLabelEditor1.ActiveToolItem = it;
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void tbbBarcode_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (thermalLabelEditor1.LabelDocument != null)
                {
                    thermalLabelEditor1.ActiveTool = EditorTool.Barcode;
                    BarcodeItem it = new BarcodeItem();
                    it.Symbology = BarcodeSymbology.Code128Subset;
                    it.AddChecksum = false;
                    // The sample code is generated after the symbology is set, so the code matches
                    // Code128Subset.
                    it.Code = BarcodeItemUtils.GenerateSampleCode(it.Symbology);
                    it.Font.Name = "NativePrinterFontA";
                    it.Font.Size = 5f;
                    it.BarcodeAlignment = BarcodeAlignment.BelowCenter;
                    // The font size of 5 is set before ConvertToUnit, like the other preset
                    // values.
                    it.ConvertToUnit(thermalLabelEditor1.LabelDocument.UnitType);
                    thermalLabelEditor1.ActiveToolItem = it;
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void tbbZoom100_Click(object sender, RoutedEventArgs e)
        {
            // Resets the zoom slider to 100.
            sldZoom.Value = 100;
        }

        private void thermalLabelEditor1_SelectionChanged(object sender, EventArgs e)
        {
            try
            {
                // The properties button is disabled by default and enabled only for a single
                // selected item. With no selection or a MultipleSelectionItem it stays disabled.
                tbbProp.IsEnabled = false;

                if (thermalLabelEditor1.CurrentSelection != null)
                    tbbProp.IsEnabled = !(thermalLabelEditor1.CurrentSelection is MultipleSelectionItem);
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void thermalLabelEditor1_SelectionAreaChanged(object sender, EventArgs e)
        {
            try
            {
                Rect r = thermalLabelEditor1.CurrentSelectionArea;
                // A selection area with zero width or height, as when nothing is selected, clears
                // the info text.
                if (r.Width > 0 && r.Height > 0)
                {
                    var unit = "";
                    // Inch, Dot, Pica and Point get short suffixes. Any other unit uses its
                    // lowercased enum name, for example UnitType.Mm gives "mm".
                    if (thermalLabelEditor1.LabelDocument.UnitType == UnitType.Inch)
                        unit = "in";
                    else if (thermalLabelEditor1.LabelDocument.UnitType == UnitType.Dot)
                        unit = "dots";
                    else if (thermalLabelEditor1.LabelDocument.UnitType == UnitType.Pica)
                        unit = "pc";
                    else if (thermalLabelEditor1.LabelDocument.UnitType == UnitType.Point)
                        unit = "pt";
                    else
                        unit = thermalLabelEditor1.LabelDocument.UnitType.ToString().ToLower();

                    object[] args = { unit, r.X, r.Y, r.Width, r.Height };
                    // Builds the decimal part of the number format. With NumOfFractionalDigits = 2
                    // this is "00", so X = 12.345 in mm shows as "12.35mm". PadRight never
                    // shortens, so 0 digits still yields "0" and one decimal is shown.
                    string fmt = "0".PadRight(thermalLabelEditor1.LabelDocument.NumOfFractionalDigits, '0');
                    // Index 0 is the unit and is appended after each of the four values. Indexes 1
                    // to 4 are X, Y, width and height from the selection rectangle.
                    txtSelectionInfo.Text = string.Format("X : {1:0." + fmt + "}{0}   Y : {2:0." + fmt + "}{0}   Largeur : {3:0." + fmt + "}{0}   Hauteur : {4:0." + fmt + "}{0}", args);
                }
                else
                    txtSelectionInfo.Text = "";

            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void menuLabelSetup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (thermalLabelEditor1.LabelDocument != null)
                {
                    // The LabelDoc dialog is prefilled from the current document: unit, size,
                    // OffsetLength as MarginTop, and gap.
                    var dlg = new LabelDoc();

                    dlg.LabelUnit = thermalLabelEditor1.LabelDocument.UnitType;
                    dlg.LabelWidth = thermalLabelEditor1.LabelDocument.Width;
                    dlg.LabelHeight = thermalLabelEditor1.LabelDocument.Height;
                    dlg.MarginTop = thermalLabelEditor1.LabelDocument.OffsetLength;
                    dlg.GapLength = thermalLabelEditor1.LabelDocument.GapLength;

                    dlg.Owner = Application.Current.MainWindow;
                    if (dlg.ShowDialog() == true)
                    {
                        // The label is resized only when the dialog returns true, and the
                        // document's current fractional digit count is kept. Cancelling leaves the
                        // label unchanged and not dirty.
                        thermalLabelEditor1.UpdateLabelDocument(dlg.LabelUnit, dlg.LabelWidth, dlg.LabelHeight, thermalLabelEditor1.LabelDocument.NumOfFractionalDigits, dlg.GapLength, 0, dlg.MarginTop, 1, 0, false);

                        SetDirty(true);
                    }
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void editorContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selection may be null or a multiple selection. In both cases the font and
                // format entries and their separators end up collapsed.
                var it = thermalLabelEditor1.CurrentSelection;

                if (it is TextItem || it is BarcodeItem)
                {
                    cmFont.Visibility = Visibility.Visible;
                }
                else
                {
                    cmFont.Visibility = Visibility.Collapsed;
                }

                // Each separator copies the visibility of the entry it belongs to, so no separator
                // is left standing alone.
                Sep1.Visibility = cmFont.Visibility;

                cmFormat.Visibility = Visibility.Visible;

                // Each concrete item type gets its own French header. Any other selection hides
                // the format entry.
                if (it is TextItem)
                {
                    cmFormat.Header = "Editer le texte";
                }
                else if (it is BarcodeItem)
                {
                    cmFormat.Header = "Editer le code-barres";
                }
                else if (it is RectangleShapeItem)
                {
                    cmFormat.Header = "Editer rectangle";
                }
                else if (it is EllipseShapeItem)
                {
                    cmFormat.Header = "Editer l'ellipse";
                }
                else if (it is LineShapeItem)
                {
                    cmFormat.Header = "Editer la ligne";
                }
                else if (it is ImageItem)
                {
                    cmFormat.Header = "Editer l'image";
                }
                else
                {
                    cmFormat.Visibility = Visibility.Collapsed;
                }

                Sep3.Visibility = cmFormat.Visibility;

            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void cmFont_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var it = thermalLabelEditor1.CurrentSelection;

                if (it is TextItem || it is BarcodeItem)
                {
                    Font ft;

                    if (it is TextItem)
                        ft = ((TextItem)it).Font;
                    else
                        ft = ((BarcodeItem)it).Font;

                    // The dialog starts from the item's current Font.
                    var dlg = new FontDialog();
                    dlg.Font = ft;

                    dlg.Owner = Application.Current.MainWindow;
                    if (dlg.ShowDialog() == true)
                    {
                        ft = dlg.Font;

                        // The chosen font is copied into the item's existing Font object through
                        // UpdateFrom rather than assigned.
                        if (it is TextItem)
                            ((TextItem)it).Font.UpdateFrom(ft);
                        else
                            ((BarcodeItem)it).Font.UpdateFrom(ft);

                        // The editor redraws the selection from the updated item properties. The
                        // same refresh follows every dialog edit below.
                        thermalLabelEditor1.UpdateSelectionItemsProperties();

                        SetDirty(true);
                    }

                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void cmFormat_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var it = thermalLabelEditor1.CurrentSelection;

                // ImageItem is checked first. ShapeItem then covers the rectangle, ellipse and
                // line items, and text and barcode follow.
                if (it is ImageItem)
                {
                    var dlg = new ImageItemDialog();
                    dlg.Owner = Application.Current.MainWindow;

                    var ithelper = it as ImageItem;
                    dlg.ImageItem = ithelper;

                    // Image, text and barcode dialogs get the binding columns. The shape dialog
                    // does not.
                    dlg.SetBindingColumns(AvailableColumns);

                    if (dlg.ShowDialog() == true)
                    {
                        // The dialog result is copied onto the selected item with UpdateFrom, so
                        // the item in the label stays the same instance.
                        ithelper.UpdateFrom(dlg.ImageItem);

                        thermalLabelEditor1.UpdateSelectionItemsProperties();

                        SetDirty(true);
                    }
                }
                else if (it is ShapeItem)
                {
                    var dlg = new ShapeItemDialog();
                    dlg.Owner = Application.Current.MainWindow;

                    var ithelper = it as ShapeItem;
                    dlg.ShapeItem = ithelper;
                    // The dialog title is built by removing the namespace prefix and the
                    // "ShapeItem" suffix from the item's ToString. If that yields
                    // "Neodynamic.SDK.Printing.EllipseShapeItem", the title becomes "Ellipse".
                    dlg.Title = ithelper.ToString().Replace("Neodynamic.SDK.Printing.", "").Replace("ShapeItem", "");

                    if (dlg.ShowDialog() == true)
                    {
                        ithelper.UpdateFrom(dlg.ShapeItem);

                        thermalLabelEditor1.UpdateSelectionItemsProperties();

                        SetDirty(true);
                    }
                }
                else if (it is TextItem)
                {
                    var dlg = new TextItemDialog();
                    dlg.Owner = Application.Current.MainWindow;

                    var ithelper = it as TextItem;
                    dlg.TextItem = ithelper;
                    dlg.SetBindingColumns(AvailableColumns);

                    if (dlg.ShowDialog() == true)
                    {
                        ithelper.UpdateFrom(dlg.TextItem);

                        thermalLabelEditor1.UpdateSelectionItemsProperties();

                        SetDirty(true);
                    }
                }
                else if (it is BarcodeItem)
                {
                    var dlg = new BarcodeItemDialog();
                    dlg.Owner = Application.Current.MainWindow;

                    var ithelper = it as BarcodeItem;
                    dlg.BarcodeItem = ithelper;
                    dlg.SetBindingColumns(AvailableColumns);

                    if (dlg.ShowDialog() == true)
                    {
                        ithelper.UpdateFrom(dlg.BarcodeItem);

                        thermalLabelEditor1.UpdateSelectionItemsProperties();

                        SetDirty(true);
                    }
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        private void menuPrint_Click(object sender, RoutedEventArgs e)
        {
        }
        #region Interface ILabelEditorView
        /// <summary>
        /// Returns the label as an XML template string. It returns an empty string when no document
        /// is loaded or when anything throws.
        /// </summary>
        public string GetLabel()
        {
            var rtn = string.Empty;
            try
            {
                // Dispatcher.Invoke runs the read on the UI thread and waits, so rtn is filled
                // before it is returned, even when GetLabel is called from another thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (thermalLabelEditor1.LabelDocument != null)
                        {
                            //Create a new instance of ThermalLabel to contain the current label editor data.
                            var tl = thermalLabelEditor1.CreateThermalLabel();

                            rtn = tl.GetXmlTemplate();
                        }
                    });

                return rtn;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Loads a label into the editor, either from an XML template or, when none is given, as a
        /// new default label. Loading never calls SetDirty.
        /// </summary>
        public void SetLabel(string data)
        {
            try
            {
                if (string.IsNullOrEmpty(data))
                {
                    // Null or empty data yields a new label of 38.1 by 24.5 mm with a gap of 3 and
                    // no offset.
                    var tl = new ThermalLabel();
                    tl.Width = 38.1;
                    tl.Height = 24.5;
                    tl.UnitType = UnitType.Mm;
                    tl.GapLength = 3;
                    tl.OffsetLength = 0;
                    thermalLabelEditor1.LoadThermalLabel(tl);
                }
                else
                {
                    // An unreadable template throws here. The error is shown and the editor keeps
                    // whatever label it had before.
                    ThermalLabel tl = ThermalLabel.CreateFromXmlTemplate(data);
                    //Load the loaded ThermalLabel into the ThermalLabelEditorControl
                    thermalLabelEditor1.LoadThermalLabel(tl);
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex);
            }
        }

        public void SetAvailableBindingColumns(List<QueryColumn> list)
        {
            // Stores the caller's list itself, so later changes to that list show up in dialogs
            // opened afterwards.
            AvailableColumns = list;
        }
        #endregion Interface ILabelEditorView

        /// <summary>
        /// Any property change on a selected item marks the label as modified.
        /// </summary>
        private void thermalLabelEditor1_SelectionItemPropertyChanged(object sender, EventArgs e)
        {
            SetDirty(true);
        }

        /// <summary>
        /// Drawing a new item with a tool marks the label as modified.
        /// </summary>
        private void thermalLabelEditor1_NewItemCreated(object sender, EventArgs e)
        {
            SetDirty(true);
        }

        /// <summary>
        /// Forwards the flag only when the DataContext is an AddLabelViewModel. Under any other
        /// DataContext the call does nothing.
        /// </summary>
        private void SetDirty(bool isDirty)
        {
            if (this.DataContext is EtiqPro.ViewModel.AddLabelViewModel)
                ((EtiqPro.ViewModel.AddLabelViewModel)this.DataContext).SetDirty(isDirty);
        }
    }
}
