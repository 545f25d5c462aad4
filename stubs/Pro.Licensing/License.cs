// Stand-in for Portable.Licensing: License, LicenseType and Customer, the licence data the program reads. Written from the program's callers; not the vendor's code.
using System;

namespace Portable.Licensing
{
    public enum LicenseType
    {
        Trial,
        Standard
    }

    public class Customer
    {
        public string Company { get; set; }
    }

    /// <summary>
    /// Plain licence data. Building one grants nothing: LicensingManager never returns or accepts one.
    /// </summary>
    public class License
    {
        public LicenseType Type { get; set; }

        public Customer Customer { get; set; }

        public DateTime Expiration { get; set; }
    }
}
