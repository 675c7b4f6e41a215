using System.Collections.Generic;
using LogicNP.CryptoLicensing;

internal static class LicenseDataLoader
{
    /// <summary>
    /// The name/value fields of the licence's user data; empty when it has none.
    /// </summary>
    public static IReadOnlyDictionary<string, string> Load(CryptoLicense license)
    {
        return license.HasUserData
            ? LicenseManager.ConvertHashtable(license.ParseUserData(license.UserData))
            : new Dictionary<string, string>();
    }
}
