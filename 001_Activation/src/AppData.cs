using System;
using System.IO;
using System.Text.RegularExpressions;

internal static class AppData
{
    /// <summary>
    /// The stored licence file.
    /// </summary>
    internal static readonly string DataFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyteTro", "CyteTro.lic");

    /// <summary>
    /// Licence features, highest priority first; the last one is what a licence without any of
    /// them gets.
    /// </summary>
    internal static readonly LicenseManager.FeatureDefinition[] Editions =
    {
        new LicenseManager.FeatureDefinition((int)MusicEditorEditions.Editor, nameof(MusicEditorEditions.Editor)),
        new LicenseManager.FeatureDefinition((int)MusicEditorEditions.Base, nameof(MusicEditorEditions.Base)),
        new LicenseManager.FeatureDefinition((int)MusicEditorEditions.Unlicensed, nameof(MusicEditorEditions.Unlicensed))
    };

    /// <summary>
    /// Letters that are no swara (S R G M P D N, in either case): a Note cell drops them and
    /// refuses a paste that holds one.
    /// </summary>
    internal static readonly Regex NamePattern = new Regex("[A-Za-z-[DGMNPRSdgmnprs]]");
}
