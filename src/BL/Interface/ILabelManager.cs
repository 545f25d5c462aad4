/*
 * Declares the label store: labels listed for a data list key, read by file name, saved and
 * deleted.
 */
using System.Collections.Generic;
using EtiqPro.Common.Dto;

namespace EtiqPro.BL.Interface
{
    /// <summary>
    /// Etiquettes enregistrées
    /// </summary>
    public interface ILabelManager
    {
        List<Label> GetLabels(string dataListKey);
        Label GetLabelByFilename(string filename);
        void SaveLabel(Label label);
        void DeleteLabel(Label label);
    }
}
