using EtiqPro.BL.Interface;
using EtiqPro.Common.Dto;
using EtiqPro.DAL;

namespace EtiqPro.BL.Service
{
    /// <summary>
    /// IBLService implementation over the real managers. Init hands the data manager the DAL
    /// service of the chosen source; ClearAll drops it.
    /// </summary>
    public sealed class BLService : IBLService
    {
        public IConfigManager ConfigManager { get; private set; }

        public IDataManager DataManager { get; private set; }

        public ILabelManager LabelManager { get; private set; }

        public BLService()
        {
            ConfigManager = new ConfigService(this);
            DataManager = new DataService(this);
            LabelManager = new LabelService(this);
        }

        public void Init(DsConfig config)
        {
            DataManager.Init(DALFactory.Instance.GetDALService(config));
        }

        public void ClearAll()
        {
            DataManager.Init(null);
        }
    }
}
