/// <summary>
/// Where a licence is kept. The values are the licence library's LicenseStorageMode values, as
/// LicenseManager casts between the two.
/// </summary>
public enum ActivationMode
{
    Default = 0,
    File = 1,
    InMemoryProtection = 2
}
