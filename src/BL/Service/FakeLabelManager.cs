/*
 * Keeps labels in a memory list for design time, seeded with one label stored as article.dat.
 */
using System.Collections.Generic;
using System.Linq;
using EtiqPro.BL.Interface;
using EtiqPro.Common.Dto;

namespace EtiqPro.BL.Service
{
    /// <summary>
    /// Design-time ILabelManager: labels in memory, no file is touched.
    /// </summary>
    public sealed class FakeLabelManager : ILabelManager
    {
        private List<Label> _labels = new List<Label>
        {
            new Label("Etiquette article", "Code et libellé", null, "article.dat")
        };

        public List<Label> GetLabels(string dataListKey) { return _labels.OrderBy(o => o.Title).ToList(); }

        public Label GetLabelByFilename(string filename) { return _labels.FirstOrDefault(o => o.Filename == filename); }

        /// <summary>
        /// Acts as an upsert on Filename: a label with the same file name is replaced and the new
        /// one goes to the end. Listing re-sorts by title.
        /// </summary>
        public void SaveLabel(Label label)
        {
            _labels.RemoveAll(o => o.Filename == label.Filename);
            _labels.Add(label);
        }

        public void DeleteLabel(Label label) { _labels.Remove(label); }
    }
}
