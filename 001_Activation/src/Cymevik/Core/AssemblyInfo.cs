namespace Cymevik.Core
{
    /// <summary>
    /// Product strings for the assembly attributes. "{Version}" in the product name stands for the
    /// licensed edition's name, which the About window puts in its place.
    /// </summary>
    internal static class AssemblyInfo
    {
        internal const string DefaultProductTitle = "CyteTro";
        internal const string DefaultProduct = "CyteTro {Version}";
        internal const string SKUVersion = "1";
        internal const string CryptoLicenseProductCode = "HMD-CYTETRO-365";
    }
}
