using System.Windows;
using LogicNP.CryptoLicensing;

namespace Cymevik.Core.Wpf.Extensions
{
    internal static class LicenseExtensions
    {
        /// <summary>
        /// The licence was loaded and its status holds no fault.
        /// </summary>
        public static bool IsStatusValid(this License license)
        {
            return license.Status == LicenseStatus.Valid;
        }
    }
}

namespace Cymevik.Core.Wpf
{
    internal static class WPFHelpers
    {
        /// <summary>
        /// Gives a dialog its owner's icon.
        /// </summary>
        public static void ApplyIcon(Window window, Window owner)
        {
            if (owner != null)
            {
                window.Icon = owner.Icon;
            }
        }
    }
}
