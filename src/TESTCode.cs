#if DEBUG

using System;

using EtiqPro.Common;
using EtiqPro.Common.Dto;

using EtiqPro.BL.Service;
using EtiqPro.DAL;


namespace EtiqPro
{
    public static class TESTCode
    {
        public static void TestConfigService()
        {
            try
            {
                BLService bl = new BLService();
                ConfigService cs = new ConfigService(null);

                #region SageDb

                DsConfig cfg = new DsConfig() 
                {
                    DsType = DataSourceType.Csv,
                    Title = "TEST",
                    DbName = "DEMO",
                    DbServerName = @"sqlserver.example\SQLINSTANCE",
                    AuthenticationType = AuthenticationType.Windows,
                    UserName = "EtiqPro",
                    Password = "<password>",
                    SageType = SageFileType.SageComptabilite100DriverName,
                    File1 = "FileCompta",
                    File2 = "FileGestion",
                    ColumnDelimeter = "\t",
                    ColumntHeader = true,
                    FolderPath = @"\\fileserver.example\share\EtiqPro\CSV"
                };

                var dalService = DALFactory.Instance.GetDALService(cfg);
                DataService srv = new DataService(bl);
                srv.Init(dalService);
                string command = "ArticlesTab.csv";
                DataList list = new DataList("TEST", "test", command, "");
                srv.GetDataRows(list);
                #endregion

            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }

        }
    }

   
}
#endif
