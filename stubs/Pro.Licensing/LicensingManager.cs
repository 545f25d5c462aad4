// Stand-in for Pro.Licensing: LicensingManager, the program's licence service. It always refuses. Written from the program's callers; not the vendor's code.
using System;
using System.Security.Cryptography;
using System.Text;
using Portable.Licensing;

namespace Pro.Licensing
{
    /// <summary>
    /// No licence is stored or accepted here: CheckLicense and AddLicence always return null.
    /// </summary>
    public class LicensingManager
    {
        private static readonly LicensingManager _instance = new LicensingManager();

        private LicensingManager()
        {
        }

        public static LicensingManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// SHA-256, in upper-case hex, of this machine's name, OS version, processor count and user domain.
        /// </summary>
        public string GetMachineFingerPrint()
        {
            var text = string.Join("|", Environment.MachineName, Environment.OSVersion.VersionString, Environment.ProcessorCount, Environment.UserDomainName);
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// The stored licence: there is none.
        /// </summary>
        public License CheckLicense()
        {
            return null;
        }

        /// <summary>
        /// Refuses every licence: stores nothing and returns null.
        /// </summary>
        public License AddLicence(string key, string licence)
        {
            return null;
        }
    }
}
