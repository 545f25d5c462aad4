using EtiqPro.Common.Dto;

namespace EtiqPro.BL.Interface
{
    /// <summary>
    /// Point d'accès aux services métier
    /// </summary>
    public interface IBLService
    {
        IConfigManager ConfigManager { get; }
        IDataManager DataManager { get; }
        ILabelManager LabelManager { get; }

        void Init(DsConfig config);
        void ClearAll();
    }
}
