using System;
using LogicNP.CryptoLicensing;

namespace Cymevik.Core
{
    /// <summary>
    /// How IsTrial reads the time: RealTime from the network clock, None from this computer's.
    /// </summary>
    public enum LicenseCheckFlags
    {
        None = 0,
        RealTime = 1
    }

    /// <summary>
    /// The program's stored licence as the About window reads it, through the licence manager.
    /// </summary>
    public sealed class License : IDisposable
    {
        private readonly LicenseManager manager;

        private License(LicenseManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Loads the stored licence of this product; the SKU version and product code name it,
        /// and the licence manager keeps one licence file for it.
        /// </summary>
        public static License InitLicense(string skuVersion, string productCode)
        {
            LicenseManager manager = new LicenseManager(ActivationMode.File, AppData.DataFilePath, null);
            manager.LoadLicense();
            return new License(manager);
        }

        public LicenseStatus Status => manager.GetStatus();

        public DateTime LicenseExpirationDate => manager.GetExpiryDate();

        public string CustomerName => manager.GetLicenseFieldOne();

        public string SerialNumber => manager.GetLicenseCode();

        /// <summary>
        /// A trial is a licence with an expiry date still ahead by the clock the flags choose.
        /// </summary>
        public bool IsTrial(LicenseCheckFlags flags)
        {
            DateTime now = flags == LicenseCheckFlags.RealTime ? NtpClock.Instance.GetCurrentInstant().ToDateTimeUtc() : DateTime.UtcNow;
            return LicenseExpirationDate != DateTime.MaxValue && LicenseExpirationDate > now;
        }

        public void Dispose()
        {
            manager.Dispose();
        }
    }
}
