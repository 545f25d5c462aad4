/*
 * Drives an Infragistics data grid of label rows from text commands sent through the MVVM Light
 * messenger. On load the control registers for DataViewMessage under its view model's Id and drops
 * it on unload. A DataContext change while loaded repeats both steps, so the token follows the new
 * view model. When the grid builds a field layout, the QUANTITE and CHECK columns are made
 * editable. ViewMessage branches on the message text to set quantities, tick rows, or copy rows
 * into a table sent on for printing or preview, and each handler shows its exceptions through
 * UITools instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using System.Windows;
using System.Windows.Controls;

using EtiqPro.Common.Business;
using EtiqPro.Common.ViewModel;
using EtiqPro.Properties;

using EtiqPro.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Infragistics.Windows.DataPresenter;

namespace EtiqPro.View.DataList
{
    /// <summary>
    /// Logique d'interaction pour DataView.xaml
    /// </summary>
    public partial class DataView : UserControl
    {

        #region Constructeur

        public DataView()
        {

            this.InitializeComponent();
            // The tab control reuses this view between two data list tabs: the messages followed
            // are those of the new view model's Id.
            this.DataContextChanged += (o, e) =>
            {
                // Before the first load nothing is needed, because the Loaded handler will
                // register with whatever Id the current view model has.
                if (IsLoaded)
                {
                    // Unregistering comes first so the previous view model's token is dropped;
                    // without it the view would still answer commands meant for the old tab. Both
                    // handlers get null event args, which neither reads.
                    UserControl_Unloaded(o, null);
                    UserControl_Loaded(o, null);
                }
            };

        }

        #endregion


        #region Private Methods

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // register messenger
                DataViewModel vm = this.DataContext as DataViewModel;
                // The token limits delivery to messages sent with the same Id, so each view only
                // reacts to its own view model. A DataContext that is not a DataViewModel leaves
                // vm null, and the resulting exception is shown below.
                Messenger.Default.Register<DataViewMessage>(this, vm.Id, ViewMessage);
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex.Message);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // This overload removes every registration held by this recipient, whatever the
                // message type or token.
                Messenger.Default.Unregister(this);
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex.Message);
            }
        }

        private void gridData_FieldLayoutInitialized(object sender, Infragistics.Windows.DataPresenter.Events.FieldLayoutInitializedEventArgs e)
        {
            try
            {
                //configure field Quantite for edit as integer
                if (e.FieldLayout.Fields.Where(o => o.Name.ToUpper() == "QUANTITE").Count() > 0)
                {
                    e.FieldLayout.Fields["QUANTITE"].Settings.AllowEdit = true;
                    e.FieldLayout.Fields["QUANTITE"].Settings.CellClickAction = Infragistics.Windows.DataPresenter.CellClickAction.EditCell;
                    // Editing as UInt16 keeps typed quantities in the range 0 to 65535.
                    e.FieldLayout.Fields["QUANTITE"].Settings.EditAsType = Type.GetType("System.UInt16");
                    e.FieldLayout.Fields["QUANTITE"].Settings.LabelWidth = 30;
                }

                //configure field Check
                if (e.FieldLayout.Fields.Where(o => o.Name.ToUpper() == "CHECK").Count() > 0)
                {
                    // The header text is emptied so the column header shows only what the
                    // HeaderCheckBox style draws.
                    e.FieldLayout.Fields["CHECK"].Label = "";
                    e.FieldLayout.Fields["CHECK"].Settings.AllowEdit = true;
                    e.FieldLayout.Fields["CHECK"].Settings.CellClickAction = Infragistics.Windows.DataPresenter.CellClickAction.EditCell;
                    e.FieldLayout.Fields["CHECK"].Settings.EditAsType = Type.GetType("System.Boolean");
                    e.FieldLayout.Fields["CHECK"].Settings.LabelWidth = 30;
                    // FindResource throws when the key is missing, which is caught below; the as
                    // cast yields null when the resource is not a Style.
                    e.FieldLayout.Fields["CHECK"].Settings.CellValuePresenterStyle = Application.Current.FindResource("CellCheckBox") as Style;
                    e.FieldLayout.Fields["CHECK"].Settings.LabelPresenterStyle = Application.Current.FindResource("HeaderCheckBox") as Style;
                }
            }
            catch (Exception ex)
            {
                UITools.Instance.ShowMessageErrorAsync(ex.Message);
            }
        }

        private void ViewMessage(DataViewMessage message)
        {
            try
            {
                // Only the listed command strings do anything; any other text falls through all
                // branches unhandled.
                if (message.Message == "SET_QTY_FOCUS")
                {
                    txtQty.Focus();
                }
                else if (message.Message == "SET_QTY")
                {
                    // Overwrites the quantity of every selected record and ticks it, e.g. a
                    // quantity of 3 with two rows selected leaves both rows at 3 and checked.
                    foreach (DataRecord record in gridData.SelectedItems.Records)
                    {
                        record.Cells["QUANTITE"].Value = message.Quantity;
                        record.Cells["CHECK"].Value = true;
                    }
                }
                else if (message.Message == "SET_QTY1")
                {
                    foreach (DataRecord record in gridData.SelectedItems.Records)
                    {
                        if (record.Cells["QUANTITE"].Value != null && record.Cells["QUANTITE"].Value != DBNull.Value)
                        {
                            // Adds to the existing quantity instead of replacing it, e.g. 5 plus 2
                            // gives 7; an empty cell just takes the message quantity.
                            record.Cells["QUANTITE"].Value = Convert.ToUInt16(record.Cells["QUANTITE"].Value) + message.Quantity;
                        }
                        else
                        {
                            record.Cells["QUANTITE"].Value = message.Quantity;
                        }
                        record.Cells["CHECK"].Value = true;
                    }
                }
                else if (message.Message == "SET_TO_PRINT")
                {
                    // Unlike the other commands this acts on every record that passes the grid
                    // filter, selected or not.
                    IEnumerable<DataRecord> records = gridData.RecordManager.GetFilteredInDataRecords();
                    int qty = 0;
                    foreach (DataRecord record in records)
                    {
                        qty = 0;
                        record.Cells["CHECK"].Value = message.ToPrint;
                        if (record.Cells["QUANTITE"].Value != null && record.Cells["QUANTITE"].Value != DBNull.Value)
                        {
                            qty = Convert.ToUInt16(record.Cells["QUANTITE"].Value);
                        }
                        // Any record with an empty or zero quantity gets 1, even when ToPrint is
                        // false, e.g. a null cell becomes 1 while 4 stays 4.
                        if (qty == 0)
                        {
                            record.Cells["QUANTITE"].Value = 1;
                        }
                    }
                }
                else if (message.Message == "CHECK_SELECTED")
                {
                    // Same rule as SET_TO_PRINT but limited to the selection and always ticking:
                    // ticked rows never keep a quantity of 0.
                    var records = gridData.SelectedItems.Records;
                    int qty = 0;
                    foreach (DataRecord record in records)
                    {
                        qty = 0;
                        record.Cells["CHECK"].Value = true;
                        if (record.Cells["QUANTITE"].Value != null && record.Cells["QUANTITE"].Value != DBNull.Value)
                        {
                            qty = Convert.ToUInt16(record.Cells["QUANTITE"].Value);
                        }
                        if (qty == 0)
                        {
                            record.Cells["QUANTITE"].Value = 1;
                        }
                    }
                }
                else if (message.Message == "UNCHECK_SELECTED")
                {
                    foreach (DataRecord record in gridData.SelectedItems.Records)
                    {
                        // Unticking leaves the quantity as it is.
                        record.Cells["CHECK"].Value = false;
                    }
                }
                else if (message.Message == "PRINT_SELECTED")
                {
                    // Each selected record with a quantity above 0 adds its row that many times,
                    // e.g. row A at 2 and row B at 1 give rows A, A, B; records with empty or zero
                    // quantity are skipped.
                    var records = gridData.SelectedItems.Records;
                    DataTable table = null;
                    int qty = 0;

                    foreach (DataRecord record in records)
                    {
                        if (record.Cells["QUANTITE"].Value != null && record.Cells["QUANTITE"].Value != DBNull.Value && Convert.ToUInt16(record.Cells["QUANTITE"].Value) > 0)
                        {
                            DataRowView rowView = record.DataItem as DataRowView;

                            if (table == null)
                            {
                                // Clone copies only the schema of the first qualifying row's
                                // table, and ImportRow then copies values into it.
                                table = rowView.Row.Table.Clone();
                            }

                            qty = Convert.ToUInt16(record.Cells["QUANTITE"].Value);

                            for (int i = 0; i < qty; i++)
                            {
                                table.ImportRow(rowView.Row);
                            }

                            // The quantity is cleared while the table is being built, before the
                            // print message is sent, and only when a label layout and a printer
                            // are chosen, so nothing is cleared when printing is refused or fails.
                            if (Settings.Default.ResetQty && (this.DataContext as DataViewModel).SelectedLabel != null && (this.DataContext as DataViewModel).SelectedPrinter != null)
                            {
                                record.Cells["QUANTITE"].Value = 0;
                                record.Cells["CHECK"].Value = false;
                            }
                        }
                    }

                    DataViewModel viewModel = this.DataContext as DataViewModel;

                    // A label and at least one row are required to send; the printer is passed
                    // through as it is, possibly null. Otherwise an error saying there is no data
                    // to print is shown.
                    if (table != null && viewModel.SelectedLabel != null && table.Rows.Count > 0)
                    {
                        Messenger.Default.Send<ViewPrintPreviewMessage>(new ViewPrintPreviewMessage("PRINT", table, viewModel.SelectedLabel, viewModel.SelectedPrinter));
                    }
                    else
                    {
                        UITools.Instance.ShowMessageErrorAsync("Pas de données à imprimer.");
                    }
                }
                else if (message.Message == "PREVIEW_SELECTED")
                {
                    // Preview takes every selected record once, ignoring quantity and the check
                    // box.
                    var records = gridData.SelectedItems.Records;
                    DataTable table = null;

                    foreach (DataRecord record in records)
                    {
                        DataRowView rowView = record.DataItem as DataRowView;

                        if (table == null)
                        {
                            table = rowView.Row.Table.Clone();
                        }

                        table.ImportRow(rowView.Row);
                    }

                    DataViewModel viewModel = this.DataContext as DataViewModel;

                    // With no selection or no label nothing is sent and no message is shown; the
                    // preview message carries no printer.
                    if (table != null && viewModel.SelectedLabel != null)
                    {
                        Messenger.Default.Send<ViewPrintPreviewMessage>(new ViewPrintPreviewMessage("PREVIEW", table, viewModel.SelectedLabel));
                    }
                }
                else if (message.Message == "CLEAR_CHECKED")
                {
                    foreach (DataRecord record in gridData.Records)
                    {
                        // Nothing is cleared unless the ResetQty setting is on; then every ticked
                        // record in the grid's Records collection goes back to quantity 0 and
                        // unticked.
                        if (Convert.ToBoolean(record.Cells["CHECK"].Value) && Settings.Default.ResetQty)
                        {
                            record.Cells["QUANTITE"].Value = 0;
                            record.Cells["CHECK"].Value = false;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Cells changed before the exception keep their new values, since the loops do not
                // undo earlier records.
                UITools.Instance.ShowMessageErrorAsync(ex.Message);
            }

        }


        #endregion

    }
}
