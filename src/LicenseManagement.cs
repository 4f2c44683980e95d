using System;

namespace MitsubishiFX3UEthernet
{
    /// <summary>
    /// The driver's licence check. Read starts it on every call; the check itself runs once per
    /// process and its outcome is written once to the console. The licence is issued by the maker
    /// and this build holds none, so the outcome is NOTFOUND.
    /// </summary>
    public class LicenseManagement
    {
        public static LicenseManagement Instance { get; } = new LicenseManagement();

        private readonly object startLock = new object();
        private LicenseCode? licenseCode;

        private LicenseManagement()
        {
        }

        public void Start()
        {
            lock (startLock)
            {
                if (licenseCode != null) return;
                licenseCode = LicenseCode.NOTFOUND;
                Console.WriteLine(String.Format("License: {0}", licenseCode));
            }
        }
    }
}
