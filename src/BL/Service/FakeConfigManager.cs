/*
 * Keeps the whole configuration in memory fields, so design-time view models get answers without
 * files. Lists are copied on the way in and out, so a caller editing a returned list changes
 * nothing until it saves the list back. Both mappings are lists of Mapping pairs. The
 * source-to-list pairs store the source in Key1 and the list in Key2; the list-to-label pairs
 * store the list in Key1 and the label in Key2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EtiqPro.BL.Interface;
using EtiqPro.Common;
using EtiqPro.Common.Dto;

namespace EtiqPro.BL.Service
{
    /// <summary>
    /// Design-time IConfigManager: keeps everything in memory and touches no file.
    /// </summary>
    public sealed class FakeConfigManager : IConfigManager
    {
        private BaseConfig _config = new BaseConfig { DataFolderPath = String.Empty, ResetQty = false };
        private List<Parameter> _parameters = new List<Parameter> { new Parameter("DEPOT", "Dépôt", "01", ParameterType.TypeString) };
        private Dictionary<string, DataListParam> _dataListParams = new Dictionary<string, DataListParam>();
        private List<Mapping> _dsDlMapping = new List<Mapping>();
        private List<Mapping> _dlLabelMapping = new List<Mapping>();
        private List<PrintSettings> _printSettings = new List<PrintSettings>();

        /// <summary>
        /// The base configuration object itself is shared: this hands out the stored instance, so
        /// edits to it show without a save.
        /// </summary>
        public BaseConfig GetBaseConfiguration() { return _config; }

        public void SaveBaseConfiguration(BaseConfig config) { _config = config; }

        public List<Parameter> GetParameters() { return _parameters.ToList(); }

        /// <summary>
        /// ToList throws ArgumentNullException on a null list.
        /// </summary>
        public void SaveParameters(List<Parameter> list) { _parameters = list.ToList(); }

        public DataListParam GetDataListParam(string name)
        {
            // A missing name gives a fresh default DataListParam that is not stored. Only
            // SaveDataListParam adds an entry, replacing any previous one.
            return _dataListParams.ContainsKey(name) ? _dataListParams[name] : new DataListParam();
        }

        public void SaveDataListParam(string name, DataListParam param) { _dataListParams[name] = param; }

        public List<String> GetDataSourceByDataListMapping(String name)
        {
            return _dsDlMapping.Where(o => o.Key2 == name).Select(o => o.Key1).ToList();
        }

        public List<String> GetDataListByDataSourceMapping(String name)
        {
            return _dsDlMapping.Where(o => o.Key1 == name).Select(o => o.Key2).ToList();
        }

        public void SaveDataSourceMapping(String name, List<String> list)
        {
            // This replaces rather than merges. With (DEMO,Articles) and (DEMO,Fournisseurs)
            // stored, saving "DEMO" with [Articles] leaves only (DEMO,Articles), and an empty list
            // removes every pair of DEMO.
            _dsDlMapping.RemoveAll(o => o.Key1 == name);
            list.ForEach(o => _dsDlMapping.Add(new Mapping(name, o)));
        }

        public void SaveDataListMapping(String name, List<String> list)
        {
            _dsDlMapping.RemoveAll(o => o.Key2 == name);
            list.ForEach(o => _dsDlMapping.Add(new Mapping(o, name)));
        }

        public List<string> GetLabelByDataListMapping(string name)
        {
            return _dlLabelMapping.Where(o => o.Key1 == name).Select(o => o.Key2).ToList();
        }

        public List<string> GetDataListByLabelMapping(string name)
        {
            return _dlLabelMapping.Where(o => o.Key2 == name).Select(o => o.Key1).ToList();
        }

        public void SaveLabelDataListMapping(String name, List<String> list)
        {
            // Same replacement, keyed on the label side: every list mapped to this label is
            // dropped, then one pair is added per name, duplicates included.
            _dlLabelMapping.RemoveAll(o => o.Key2 == name);
            list.ForEach(o => _dlLabelMapping.Add(new Mapping(o, name)));
        }

        public void SaveDataListLabelMapping(String name, List<String> list)
        {
            _dlLabelMapping.RemoveAll(o => o.Key1 == name);
            list.ForEach(o => _dlLabelMapping.Add(new Mapping(name, o)));
        }

        public List<PrintSettings> GetPrintSettings() { return _printSettings.ToList(); }

        public void SavePrintSetting(List<PrintSettings> list) { _printSettings = list.ToList(); }
    }
}
