using System;
using System.IO;
using EtiqPro.Properties;
using Xunit;

// The program keeps its settings and data folder in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EtiqPro.Tests
{
    /// <summary>
    /// Points the program's data folder at a new temporary folder for each test.
    /// </summary>
    public abstract class TestData : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "etiq-tests", Guid.NewGuid().ToString("N"));

        protected TestData()
        {
            Directory.CreateDirectory(Folder);
            Settings.Default.DataFolderPath = Folder;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
