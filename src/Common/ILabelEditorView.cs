using System.Collections.Generic;

namespace EtiqPro.Common
{
    /// <summary>
    /// Vue de l'éditeur d'étiquette, pilotée par son view model
    /// </summary>
    public interface ILabelEditorView
    {
        string GetLabel();
        void SetLabel(string data);
        void SetAvailableBindingColumns(List<QueryColumn> list);
    }
}
