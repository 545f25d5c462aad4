/*
 * Declares the configuration store behind the business layer. It holds the base configuration,
 * query parameters, per-list parameters keyed by name and print settings. It also holds two
 * many-to-many mappings: data source to data list, and data list to label.
 */
using System;
using System.Collections.Generic;
using EtiqPro.Common;
using EtiqPro.Common.Dto;

namespace EtiqPro.BL.Interface
{
    /// <summary>
    /// Paramètres, correspondances et imprimantes
    /// </summary>
    public interface IConfigManager
    {
        BaseConfig GetBaseConfiguration();
        void SaveBaseConfiguration(BaseConfig config);

        List<Parameter> GetParameters();
        void SaveParameters(List<Parameter> list);
        DataListParam GetDataListParam(string name);
        void SaveDataListParam(string name, DataListParam param);

        /// <summary>
        /// Each mapping can be read and saved from either of its sides. The in-memory
        /// FakeConfigManager replaces every pair of the named side on save.
        /// </summary>
        List<String> GetDataSourceByDataListMapping(String name);
        List<String> GetDataListByDataSourceMapping(String name);
        void SaveDataSourceMapping(String name, List<String> list);
        void SaveDataListMapping(String name, List<String> list);
        List<string> GetLabelByDataListMapping(string name);
        List<string> GetDataListByLabelMapping(string name);
        void SaveLabelDataListMapping(String name, List<String> list);
        void SaveDataListLabelMapping(String name, List<String> list);

        List<PrintSettings> GetPrintSettings();
        void SavePrintSetting(List<PrintSettings> list);
    }
}
