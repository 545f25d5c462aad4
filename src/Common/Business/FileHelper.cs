/*
 * Stores program objects as encrypted files and resolves the folders the program reads and writes,
 * creating them on demand. SerializeObject runs BinaryFormatter, encrypts the bytes with
 * CryptoTools and writes them; DeserializeObject reads, decrypts and deserializes in reverse, and
 * both hold the same lock. There are two roots: the default path, next to the program or in the
 * ClickOnce data folder, whose Data subfolder holds shipped files, and the data path, taken from
 * settings or placed under Common Documents. CopyDefaultData seeds the data and backup folders
 * from the default ones. TypeConvertorAssembly decides which types a data file may hold and maps
 * names from Etiq100 to this assembly.
 */
using EtiqPro.Common.Dto;
using EtiqPro.Properties;
using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;

namespace EtiqPro.Common.Business
{
    public static class FileHelper
    {
        /// <summary>
        /// One lock for both directions, so within this process a read never overlaps a write made
        /// through this class.
        /// </summary>
        private static readonly object fileLock = new object();

        public const string FolderPath = "EtiqPro";
        public const string DsConfigFile = "dsconfig.dat";
        public const string PrintSettingFile = "print.dat";
        public const string ParamsFile = "param.dat";
        public const string DsDlMapping = "dsdlmap.dat";
        public const string DlLabelMapping = "dllabelmap.dat";
        public const string DlParam = "dlparam.dat";
        public const string FolderDefault = "Data";
        public const string FolderDataList = "Datalist";
        public const string FolderLabel = "Label";
        public const string FolderBackup = "Backup";

        /// <summary>
        /// Returns the deserialized root object, or null when the file is missing; T is not
        /// checked, so callers cast the result.
        /// </summary>
        public static object DeserializeObject<T>(string path, string fileName)
        {
            lock (fileLock)
            {
                fileName = Path.Combine(path, fileName);
                if (!File.Exists(fileName)) { return null; }

                using (var fs = File.Open(fileName, FileMode.Open))
                {
                    var buffer = new byte[fs.Length];
                    // The whole file is decrypted at once, so it is read into one buffer of the
                    // file's length.
                    fs.Read(buffer, 0, Convert.ToInt32(fs.Length));
                    // CBC decryption needs a whole number of 16-byte blocks, so a file cut to
                    // another length throws a CryptographicException here, before any type is
                    // bound.
                    using (var m = new MemoryStream(CryptoTools.Decrypt(buffer, CryptoTools.PassPhrase, CryptoTools.InitVectorBytesEtiqPro)))
                    {
                        var b = new BinaryFormatter();
                        // Every type named in the stream goes through this binder, which throws
                        // SerializationException for types outside its allowed set.
                        b.Binder = new TypeConvertorAssembly();
                        m.Seek(0, SeekOrigin.Begin);
                        return b.Deserialize(m);
                    }
                }
            }

        }

        public static void SerializeObject<T>(this T obj, string path, string fileName)
        {
            lock (fileLock)
            {
                fileName = Path.Combine(path, fileName);

                // FileMode.Create truncates the file before serialization runs, so if Serialize
                // throws, the file is left empty.
                using (var f = File.Open(fileName, FileMode.Create))
                {
                    using (var m = new MemoryStream())
                    {
                        var b = new BinaryFormatter();
                        b.Binder = new TypeConvertorAssembly();
                        b.Serialize(m, obj);
                        m.Seek(0, SeekOrigin.Begin);
                        var buffer = new byte[m.Length];
                        m.Read(buffer, 0, (int)m.Length);
                        var crypt = CryptoTools.Encrypt(buffer, CryptoTools.PassPhrase, CryptoTools.InitVectorBytesEtiqPro);
                        f.Write(crypt, 0, crypt.Length);
                    }
                }
            }
        }      

        /// <summary>
        /// A ClickOnce-installed copy uses its deployment data folder; otherwise the folder of the
        /// assembly UITools.GetExecutingAssembly returns is used.
        /// </summary>
        public static string GetDefaultPath()
        {
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                return ApplicationDeployment.CurrentDeployment.DataDirectory;
            }

            return Path.GetDirectoryName(UITools.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Creates &lt;default&gt;\Data\Datalist if it is missing, so CopyDefaultData has a source
        /// folder even when nothing was shipped.
        /// </summary>
        public static string GetDefaultDataListPath()
        {
            var path = Path.Combine(GetDefaultPath(), FolderDefault, FolderDataList);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetDefaultLabelPath()
        {
            var path = Path.Combine(GetDefaultPath(), FolderDefault, FolderLabel);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetDataPath()
        {
            var path = string.Empty;
            // An empty setting means Common Documents\<company>\<product>, both names read from
            // the assembly attributes; any other value is used as it is.
            if (string.IsNullOrEmpty(Settings.Default.DataFolderPath))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), UITools.GetAssemblyCompanyAttribute().Company, UITools.GetAssemblyProductAttribute().Product);
            }
            else
            {
                path = Settings.Default.DataFolderPath;
            }
            // Every getter here creates its folder when it finds it missing, so callers can write
            // into the returned path at once.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetDataListPath()
        {
            var path = Path.Combine(GetDataPath(), FolderDataList);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetLabelPath()
        {
            var path = Path.Combine(GetDataPath(), FolderLabel);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetBackupPath()
        {
            var path = Path.Combine(GetDataPath(), FolderBackup);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetBackupDataListPath()
        {
            var path = Path.Combine(GetBackupPath(), FolderDataList);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static string GetBackupLabelPath()
        {
            var path = Path.Combine(GetBackupPath(), FolderLabel);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// Each copy sits in its own try, so one failure does not stop the others; overwrite false
        /// keeps files the user already has, and any exception is dropped.
        /// </summary>
        public static void CopyDefaultData()
        {
            try { Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(GetDefaultDataListPath(), GetDataListPath(), false); }
            catch { }
            try { Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(GetDefaultDataListPath(), GetBackupDataListPath(), false); }
            catch { }
            try { Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(GetDefaultLabelPath(), GetLabelPath(), false); }
            catch { }
            try { Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(GetDefaultLabelPath(), GetBackupLabelPath(), false); }
            catch { }

            try
            {
                var defaultFile = Path.Combine(GetDefaultPath(), FolderDefault, ParamsFile);
                // Copied only when the program ships a default file; a copy already in the data
                // path is kept.
                if (File.Exists(defaultFile)) { Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(defaultFile, Path.Combine(GetDataPath(), ParamsFile), false); }
            }
            catch { }
            try
            {
                var defaultFile = Path.Combine(GetDefaultPath(), FolderDefault, DlLabelMapping);
                if (File.Exists(defaultFile)) { Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(defaultFile, Path.Combine(GetDataPath(), DlLabelMapping), false); }
            }
            catch { }
        }

        public static void DuplicateDataList(string filename)
        {
            // GetRandomFileName gives a name like "k2j4x8qa.w3t"; dropping the extension and
            // adding ".dat" gives "k2j4x8qa.dat".
            string newFile = Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".dat";
            // The copy overwrites a file of the same name; a missing source makes File.Copy throw.
            File.Copy(Path.Combine(GetDataListPath(), filename), Path.Combine(GetDataListPath(), newFile), true);
        }

        public static void DuplicateLabel(string filename)
        {
            string newFile = Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".dat";
            File.Copy(Path.Combine(GetLabelPath(), filename), Path.Combine(GetLabelPath(), newFile), true);
        }
    }

    /// <summary>
    /// Binds type names found in data files to types of this assembly and rejects any type that
    /// IsDataType does not allow.
    /// </summary>
    public sealed class TypeConvertorAssembly : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            var currentAssemb = Assembly.GetExecutingAssembly();
            var currentVersion = currentAssemb.GetName().Version.ToString();
            System.Type typeToDeserialize = null;
            // The whole assembly carries the Etiq100 name: the type name is renamed and the
            // current assembly replaces it, so "Etiq100.Common.Dto.Label" resolves to
            // "EtiqPro.Common.Dto.Label" here.
            if (assemblyName.Contains("Etiq100"))
            {
                typeName = typeName.Replace("Etiq100", "EtiqPro");
                assemblyName = currentAssemb.FullName;

                typeToDeserialize = System.Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
                return CheckDataType(typeToDeserialize, typeName);
            }
            else if (typeName.Contains("Etiq100"))
            {
                typeName = typeName.Replace("Etiq100", "EtiqPro");
                typeName = typeName.Replace("Version=0.8.7.0", "Version=" + currentVersion);
                // Type.GetType returns null for a name it cannot resolve, and CheckDataType turns
                // that into a SerializationException.
                typeToDeserialize = System.Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
                return CheckDataType(typeToDeserialize, typeName);
            }

            // Any other type is bound here too, never by the formatter's default binding
            typeToDeserialize = System.Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            return CheckDataType(typeToDeserialize, typeName);
        }

        /// <summary>
        /// Only the types that the data files hold are read: the program's own, enums, primitives,
        /// string, decimal, DateTime, Guid, arrays of them, and lists and dictionaries of them with
        /// their comparers.
        /// </summary>
        private static System.Type CheckDataType(System.Type type, string typeName)
        {
            if (type == null || !IsDataType(type))
            {
                throw new SerializationException("Type non autorisé dans un fichier de données : " + typeName);
            }
            return type;
        }

        /// <summary>
        /// Arrays are judged by their element type and generics by each type argument, then the
        /// type itself is judged. Example: Dictionary&lt;string, List&lt;Label&gt;&gt; passes when
        /// Label is in this assembly, while List&lt;Uri&gt; fails because Uri is none of the
        /// allowed kinds.
        /// </summary>
        private static bool IsDataType(System.Type type)
        {
            if (type.IsArray)
            {
                return IsDataType(type.GetElementType());
            }
            if (type.IsGenericType && !type.GetGenericArguments().All(IsDataType))
            {
                return false;
            }
            // The last clause admits the core-library comparer types that Dictionary stores
            // alongside its data.
            return type.Assembly == Assembly.GetExecutingAssembly() || type.IsEnum || type.IsPrimitive
                || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid)
                || (type.IsGenericType && new[] { typeof(List<>), typeof(Dictionary<,>), typeof(KeyValuePair<,>) }.Contains(type.GetGenericTypeDefinition()))
                || (type.Assembly == typeof(object).Assembly && type.GetInterfaces().Any(o => o.IsGenericType && o.GetGenericTypeDefinition() == typeof(IEqualityComparer<>)));
        }
    }
}
