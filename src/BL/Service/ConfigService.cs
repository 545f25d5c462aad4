/*
 * Stores the program's configuration: two values in the application settings, plus a set of
 * serialized files in the data folder that hold parameters, per-list parameters, name-to-name
 * mappings and print settings. Each group has read methods and save methods that use the same file
 * name, so a change to a name must be made on both sides. Most read methods catch any exception
 * and return an empty object or list, so a missing or unreadable file reads like an empty one.
 * Save methods do not catch exceptions, so a write failure reaches the caller.
 */
using System;
using System.Collections.Generic;
using EtiqPro.BL.Interface;
using EtiqPro.Common;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;
using EtiqPro.Properties;
using System.IO;
using System.Linq;

namespace EtiqPro.BL.Service
{
    public class ConfigService : IConfigManager
    {
        private IBLService _service;

        public ConfigService(IBLService service)
        {
            _service = service;
        }


        #region BaseConfig Xml File

        /// <summary>
        /// Builds a BaseConfig from the two application settings, and falls back to a default
        /// BaseConfig if reading them throws.
        /// </summary>
        public BaseConfig GetBaseConfiguration()
        {
            try
            {
                return new BaseConfig
                                    {
                                        DataFolderPath = Settings.Default.DataFolderPath,
                                        ResetQty = Settings.Default.ResetQty
                                    };
            }
            catch (Exception)
            {
                return new BaseConfig();
            }
        }

        public void SaveBaseConfiguration(BaseConfig config)
        {
            // Reload re-reads the settings from storage first, so any unsaved in-memory changes to
            // other settings are discarded rather than written out by Save.
            Settings.Default.Reload();
            Settings.Default.DataFolderPath = config.DataFolderPath;
            Settings.Default.ResetQty = config.ResetQty;
            Settings.Default.Save();
        }

        #endregion

        #region Parameters

        /// <summary>
        /// Returns an empty list both when deserialization gives null and when it throws, so
        /// callers never get null.
        /// </summary>
        public List<Parameter> GetParameters()
        {
            try
            {
                var lstParams = (List<Parameter>)FileHelper.DeserializeObject<List<Parameter>>(FileHelper.GetDataPath(), "param.dat");
                return lstParams ?? new List<Parameter>();
            }
            catch (Exception)
            {
                return new List<Parameter>();
            }
        }

        /// <summary>
        /// Fills null values with an empty value for their declared type before writing: an empty
        /// string, 1900-01-01, zero or false. Other data types are left as they are. The objects in
        /// the caller's list are changed in place, so the caller sees these defaults after the
        /// call.
        /// </summary>
        public void SaveParameters(List<Parameter> list)
        {
            foreach (Parameter param in list)
            {
                if (param.DataType == ParameterType.TypeString)
                {
                    if (param.Value == null)
                        param.Value = String.Empty;
                }
                else if (param.DataType == ParameterType.TypeDate)
                {
                    if (param.Value == null)
                        param.Value = new DateTime(1900, 1, 1);
                }
                else if (param.DataType == ParameterType.TypeInteger)
                {
                    if (param.Value == null)
                        param.Value = 0;
                }
                else if (param.DataType == ParameterType.TypeDecimal)
                {
                    if (param.Value == null)
                        param.Value = 0;
                }
                else if (param.DataType == ParameterType.TypeBool)
                {
                    if (param.Value == null)
                        param.Value = false;
                }
            }
            // Overwrites the whole parameter file with the given list, so parameters left out of
            // the list are dropped.
            FileHelper.SerializeObject(list, FileHelper.GetDataPath(), "param.dat");
        }

        /// <summary>
        /// Looks the name up in the dictionary stored in dlparam.dat. An unknown name, a null
        /// dictionary or a read error each give a new, empty DataListParam instead of null.
        /// </summary>
        public DataListParam GetDataListParam(string name)
        {
            try
            {
                var dict = (Dictionary<string, DataListParam>)FileHelper.DeserializeObject<Dictionary<string, DataListParam>>(FileHelper.GetDataPath(), "dlparam.dat");
                if (dict == null)
                    return new DataListParam();
                if (!dict.ContainsKey(name))
                    return new DataListParam();
                return dict[name];
            }
            catch (Exception)
            {
                return new DataListParam();
            }
        }

        public void SaveDataListParam(string name, DataListParam param)
        {
            var dict = (Dictionary<string, DataListParam>)FileHelper.DeserializeObject<Dictionary<string, DataListParam>>(FileHelper.GetDataPath(), "dlparam.dat") ?? new Dictionary<string, DataListParam>();
            // Adding a null entry and then assigning it amounts to insert-or-replace: a new name
            // gains an entry, and an existing name has its value overwritten.
            if (!dict.ContainsKey(name))
                dict.Add(name, null);
            dict[name] = param;
            FileHelper.SerializeObject(dict, FileHelper.GetDataPath(), "dlparam.dat");
        }

        #endregion

        #region Mapping

        /// <summary>
        /// Both mapping files hold a flat list of Mapping pairs. Each getter filters on one key and
        /// returns the other key, and gives an empty list on any read failure.
        /// </summary>
        public List<String> GetDataSourceByDataListMapping(String name)
        {
            try
            {
                var mappingList = (List<Mapping>)FileHelper.DeserializeObject<List<Mapping>>(FileHelper.GetDataPath(), "dsdlmap.dat") ?? new List<Mapping>();
                return mappingList.Where(o => o.Key2 == name).Select(o => o.Key1).ToList();
            }
            catch (Exception)
            {
                return new List<String>();
            }
        }

        public List<String> GetDataListByDataSourceMapping(String name)
        {
            try
            {
                var mappingList = (List<Mapping>)FileHelper.DeserializeObject<List<Mapping>>(FileHelper.GetDataPath(), "dsdlmap.dat") ?? new List<Mapping>();
                return mappingList.Where(o => o.Key1 == name).Select(o => o.Key2).ToList();
            }
            catch (Exception)
            {
                return new List<String>();
            }
        }

        /// <summary>
        /// Replaces every pair whose Key1 equals name with one new pair per item in list. For
        /// example, with (A,x), (A,y) and (B,x) stored, calling this with "A" and [z] leaves (B,x)
        /// and (A,z). An empty list removes every pair for that name.
        /// </summary>
        public void SaveDataSourceMapping(String name, List<String> list)
        {
            var mappingList = (List<Mapping>)FileHelper.DeserializeObject<List<Mapping>>(FileHelper.GetDataPath(), "dsdlmap.dat") ?? new List<Mapping>();
            mappingList.RemoveAll(o => o.Key1 == name);
            list.ForEach(o => mappingList.Add(new Mapping(name, o)));
            FileHelper.SerializeObject(mappingList, FileHelper.GetDataPath(), "dsdlmap.dat");
        }

        /// <summary>
        /// Works like SaveDataSourceMapping, but matches on Key2 and builds each pair with the list
        /// item first.
        /// </summary>
        public void SaveDataListMapping(String name, List<String> list)
        {
            var mappingList = (List<Mapping>)FileHelper.DeserializeObject<List<Mapping>>(FileHelper.GetDataPath(), "dsdlmap.dat") ?? new List<Mapping>();
            mappingList.RemoveAll(o => o.Key2 == name);
            list.ForEach(o => mappingList.Add(new Mapping(o, name)));
            FileHelper.SerializeObject(mappingList, FileHelper.GetDataPath(), "dsdlmap.dat");
        }

        /// <summary>
        /// Reads dllabelmap.dat and returns the Key2 of each pair whose Key1 equals name.
        /// </summary>
        public List<string> GetLabelByDataListMapping(string name)
        {
            try
            {
                var mappingList = (List<Mapping>)FileHelper.DeserializeObject<List<Mapping>>(FileHelper.GetDataPath(), "dllabelmap.dat") ?? new List<Mapping>();
                return mappingList.Where(o => o.Key1 == name).Select(o => o.Key2).ToList();
            }
            catch (Exception)
            {
                return new List<String>();
            }
        }

        /// <summary>
        /// Returns the Key1 of each pair whose Key2 equals name, and an empty list on failure.
        /// </summary>
        public List<string> GetDataListByLabelMapping(string name)
        {
            try
            {
                try
                {
                    var mappingList = (List<Mapping>)FileHelper.DeserializeObject<List<Mapping>>(FileHelper.GetDataPath(), "dllabelmap.dat") ?? new List<Mapping>();
                    return mappingList.Where(o => o.Key2 == name).Select(o => o.Key1).ToList();
                }
                catch (Exception)
                {
                    return new List<string>();
                }
            }
            catch (Exception)
            {
                return new List<String>();
            }
        }

        /// <summary>
        /// Removes the pairs whose Key2 equals name, then adds one pair per item with that item
        /// first, so the label side is replaced as a whole.
        /// </summary>
        public void SaveLabelDataListMapping(String name, List<String> list)
        {
            var mappingList = (List<Mapping>)FileHelper.DeserializeObject<List<Mapping>>(FileHelper.GetDataPath(), "dllabelmap.dat") ?? new List<Mapping>();
            mappingList.RemoveAll(o => o.Key2 == name);
            list.ForEach(o => mappingList.Add(new Mapping(o, name)));
            FileHelper.SerializeObject(mappingList, FileHelper.GetDataPath(), "dllabelmap.dat");
        }

        /// <summary>
        /// Removes the pairs whose Key1 equals name, then adds one pair per item with name first.
        /// </summary>
        public void SaveDataListLabelMapping(String name, List<String> list)
        {
            var mappingList = (List<Mapping>)FileHelper.DeserializeObject<List<Mapping>>(FileHelper.GetDataPath(), "dllabelmap.dat") ?? new List<Mapping>();
            mappingList.RemoveAll(o => o.Key1 == name);
            list.ForEach(o => mappingList.Add(new Mapping(name, o)));
            FileHelper.SerializeObject(mappingList, FileHelper.GetDataPath(), "dllabelmap.dat");
        }

        #endregion

        #region Print

        public List<PrintSettings> GetPrintSettings()
        {
            try
            {
                var lstPrintSettings = (List<PrintSettings>)FileHelper.DeserializeObject<List<PrintSettings>>(FileHelper.GetDataPath(), "print.dat");
                // Sorting descending on the boolean puts entries with IsDefault set first, and
                // ties are then ordered by Title.
                return (lstPrintSettings ?? new List<PrintSettings>()).OrderByDescending(o => o.IsDefault).ThenBy(o => o.Title).ToList();
            }
            catch (Exception)
            {
                return new List<PrintSettings>();
            }
        }
        /// <summary>
        /// Writes the list as given, with no sorting or checks, and replaces the whole file.
        /// </summary>
        public void SavePrintSetting(List<PrintSettings> list)
        {
            FileHelper.SerializeObject(list, FileHelper.GetDataPath(), "print.dat");
        }
        #endregion
    }
}
