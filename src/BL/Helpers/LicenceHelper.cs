using System;
using Portable.Licensing;
using Pro.Licensing;

namespace EtiqPro.BL.Helpers
{
    public enum LicenceCheckResult
    {
        Valid,
        Invalid,
        Expired
    }

    /// <summary>
    /// Checks the program's licence as the licence service hands it back.
    /// </summary>
    public sealed class LicenceHelper
    {
        public static LicenceHelper Instance { get; } = new LicenceHelper();

        private LicenceHelper() { }

        public LicensingManager LicensingManager
        {
            get { return LicensingManager.Instance; }
        }

        /// <summary>
        /// No licence is Invalid, a licence past its expiry date is Expired, any other is Valid.
        /// </summary>
        public LicenceCheckResult GetCheckResultLicence(License licence)
        {
            if (licence == null)
                return LicenceCheckResult.Invalid;
            if (licence.Expiration < DateTime.Now)
                return LicenceCheckResult.Expired;
            return LicenceCheckResult.Valid;
        }

        public bool IsLicenceValide(License licence)
        {
            return GetCheckResultLicence(licence) == LicenceCheckResult.Valid;
        }
    }
}
