/*
 * Gathers UI helpers behind a singleton: message boxes, file and folder pickers, assembly metadata
 * and deep copies. The message and dialog methods run on the application dispatcher, so worker
 * threads can call them. Messages return a task that completes once the box is closed, while the
 * pickers block the caller until the user chooses.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Windows;

namespace EtiqPro.Common.Business
{
    /// <summary>
    /// Messages, file and folder dialogs shown on the UI thread, and assembly and copy helpers.
    /// </summary>
    public sealed class UITools
    {
        public static UITools Instance { get; } = new UITools();

        private UITools() { }

        #region Messages

        public Task<bool> ShowMessageErrorAsync(Exception ex)
        {
            return ShowMessageErrorAsync(ex.Message);
        }

        public Task<bool> ShowMessageErrorAsync(string text)
        {
            return ShowMessageAsync(null, text, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public Task<bool> ShowMessageErrorAsync(Window owner, string text)
        {
            return ShowMessageAsync(owner, text, "Erreur", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public Task<bool> ShowMessageInfoAsync(string text)
        {
            return ShowMessageAsync(null, text, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// True when the user answers yes.
        /// </summary>
        public Task<bool> ShowMessageConfirmationAsync(string text)
        {
            return ShowMessageAsync(null, text, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        private Task<bool> ShowMessageAsync(Window owner, string text, string caption, MessageBoxButton buttons, MessageBoxImage image)
        {
            // InvokeAsync queues the box on the UI thread, and the task carries whether the answer
            // was Yes, so OK-only boxes always yield false. Passing an owner window makes the box
            // modal to that window.
            return Application.Current.Dispatcher.InvokeAsync(() =>
                (owner == null ? MessageBox.Show(text, caption, buttons, image) : MessageBox.Show(owner, text, caption, buttons, image)) == MessageBoxResult.Yes).Task;
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Returns the chosen file, or an empty string when the dialog is cancelled.
        /// </summary>
        public string OpenFileDialog(string extension)
        {
            // Invoke is synchronous, so the calling thread waits for the dialog. For extension csv
            // the filter is *.csv|*.csv, which lists only that extension. ShowDialog returns a
            // nullable bool, hence the == true test.
            return Application.Current.Dispatcher.Invoke(() =>
            {
                var dlg = new Microsoft.Win32.OpenFileDialog { Filter = string.Format("*.{0}|*.{0}", extension) };
                return dlg.ShowDialog() == true ? dlg.FileName : string.Empty;
            });
        }

        /// <summary>
        /// Returns the chosen folder, or an empty string when the dialog is cancelled.
        /// </summary>
        public string OpenFolderBrowserDialog()
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                // The WinForms dialog is disposed once its result is read.
                using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
                {
                    return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dlg.SelectedPath : string.Empty;
                }
            });
        }

        #endregion

        #region Assembly

        /// <summary>
        /// GetExecutingAssembly returns the assembly holding this code, so the attributes below
        /// describe that assembly, not the caller's.
        /// </summary>
        public static Assembly GetExecutingAssembly()
        {
            return Assembly.GetExecutingAssembly();
        }

        public static AssemblyCompanyAttribute GetAssemblyCompanyAttribute()
        {
            return GetExecutingAssembly().GetCustomAttribute<AssemblyCompanyAttribute>();
        }

        public static AssemblyProductAttribute GetAssemblyProductAttribute()
        {
            return GetExecutingAssembly().GetCustomAttribute<AssemblyProductAttribute>();
        }

        public static AssemblyCopyrightAttribute GetAssemblyCopyrightAttribute()
        {
            return GetExecutingAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>();
        }

        public static Version GetAssemblyVersion()
        {
            return GetExecutingAssembly().GetName().Version;
        }

        #endregion

        /// <summary>
        /// Deep copy of a [Serializable] object; null gives null.
        /// </summary>
        public static T CopyObject<T>(T source)
        {
            if (source == null)
                return default(T);
            using (var stream = new MemoryStream())
            {
                // BinaryFormatter walks the whole object graph, and any member type not marked
                // [Serializable] makes Serialize throw.
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, source);
                // Serialize leaves the stream at its end, so it must be rewound or Deserialize
                // would find nothing to read.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
