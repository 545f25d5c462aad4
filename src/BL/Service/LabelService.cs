/*
 * Reads and writes labels as files in the folder FileHelper.GetLabelPath names, using file names
 * as their identity. Listing filters through the data-list-to-label mapping of the owning
 * service's ConfigManager, so that manager must already exist. Reading sets Label.Filename from
 * the file, so a later SaveLabel writes back over the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EtiqPro.BL.Interface;
using EtiqPro.Common.Business;
using EtiqPro.Common.Dto;

namespace EtiqPro.BL.Service
{
    /// <summary>
    /// Labels kept as encrypted files in the label folder, the way DataService keeps data lists.
    /// </summary>
    public class LabelService : ILabelManager
    {
        private IBLService _service;

        public LabelService(IBLService service)
        {
            _service = service;
        }

        public List<Label> GetLabels(string dataListKey)
        {
            var lst = new List<Label>();
            List<String> mapping = null;
            // With a null key every label is returned; otherwise only labels mapped to that
            // data list.
            if (dataListKey != null)
            {
                mapping = _service.ConfigManager.GetLabelByDataListMapping(dataListKey);
            }
            DirectoryInfo di = new DirectoryInfo(FileHelper.GetLabelPath());
            foreach (FileInfo file in di.GetFiles())
            {
                // The extension test ignores case: article.DAT and article.dat both pass, and any
                // other file is left out.
                if (file.Extension.ToUpper() != ".DAT")
                    continue;
                try
                {
                    var label = (Label)FileHelper.DeserializeObject<Label>(FileHelper.GetLabelPath(), file.Name);
                    label.Filename = file.Name;
                    // Labels match on Key: a label whose Key is not in the mapping is left out,
                    // and an empty mapping returns none.
                    if (mapping == null || mapping.Contains(label.Key))
                    {
                        lst.Add(label);
                    }
                }
                catch (Exception)
                {
                    // A file that cannot be read as a Label is skipped.
                    continue;
                }
            }
            return lst.OrderBy(o => o.Title).ToList();
        }

        public Label GetLabelByFilename(string filename)
        {
            try
            {
                var label = (Label)FileHelper.DeserializeObject<Label>(FileHelper.GetLabelPath(), filename);
                label.Filename = filename;
                return label;
            }
            catch (Exception)
            {
                // Any exception while reading or casting gives null.
                return null;
            }
        }

        public void SaveLabel(Label label)
        {
            // A new label gets a random eight-character base name plus .dat; a random name such as
            // x3k9ab2q.p1z becomes x3k9ab2q.dat. Because the name is kept on the label, later
            // saves overwrite that file.
            if (String.IsNullOrEmpty(label.Filename))
                label.Filename = Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".dat";
            FileHelper.SerializeObject(label, FileHelper.GetLabelPath(), label.Filename);
        }

        public void DeleteLabel(Label label)
        {
            // Nothing happens when there is no file name or when the file is already gone.
            if (String.IsNullOrEmpty(label.Filename))
                return;
            var path = Path.Combine(FileHelper.GetLabelPath(), label.Filename);
            if (File.Exists(path))
                File.Delete(path);
        }
    }
}
