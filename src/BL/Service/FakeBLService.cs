/*
 * Implements the BL service with fake config, data and label managers created in the constructor,
 * and its Init and ClearAll methods do nothing.
 */
using EtiqPro.BL.Interface;
using EtiqPro.Common;
using EtiqPro.Common.Dto;

namespace EtiqPro.BL.Service
{
    public sealed class FakeBLService : IBLService
    {
        #region IBLService Members
        public IConfigManager ConfigManager { get; private set; }

        public IDataManager DataManager { get; private set; }

        public ILabelManager LabelManager { get; private set; }

        public FakeBLService()
        {
            ConfigManager = new FakeConfigManager();
            DataManager = new FakeDataManager();
            LabelManager = new FakeLabelManager();
        }

        public void Init(DsConfig config)
        {
            
        }

        public void ClearAll()
        {
            
        }
        #endregion
    }
}
