using Cymevik.Core;
using Cymevik.Core.Wpf;
using Cymevik.Core.Wpf.Extensions;
using System;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
#region FxCop suppression
#pragma warning disable CA1053 // Static holder types should not have default constructors
#pragma warning disable CA1031 // Do not catch general exception types
#endregion

namespace CyteTro
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    internal partial class AboutWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutWindow"/> class.
        /// </summary>
        /// <exception cref="Cymevik.Core.CymevikException">The license is not valid.</exception>
        protected AboutWindow()
            : base()
        {
            // The licence object is disposed when this block ends, so everything the dialog shows
            // is copied into fields here first.
            using (var license = License.InitLicense(AssemblyInfo.SKUVersion, AssemblyInfo.CryptoLicenseProductCode))
            {
                // Both the status check and an exact Valid status must pass. Otherwise the
                // constructor throws and no window is ever built.
                if ((!license.IsStatusValid())
                    || (license.Status != LogicNP.CryptoLicensing.LicenseStatus.Valid))
                {
                    throw new Cymevik.Core.CymevikException(
                        StringPool.Get(786),
                        StringPool.Get(859));
                }

                // This holds the result of IsTrial with a real-time check, not a separate expiry
                // test. ProductTitle and Product choose their suffix from it.
                this.isTrialExpired = license.IsTrial(LicenseCheckFlags.RealTime);
                this.licenseExpirationDate = license.LicenseExpirationDate;
                this.licensedTo = license.CustomerName + " (" + license.SerialNumber + ")";
                // This runs last, after the check and the fields are set. No UI exists for an
                // invalid licence, and bindings created here see filled values.
                InitializeComponent();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AboutWindow"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <exception cref="Cymevik.Core.CymevikException">The license is not valid.</exception>
        public AboutWindow(System.Windows.Window owner)
            : this()
        {
            // The chained constructor has already done the licence check, so the icon is applied
            // only to a window that passed it.
            WPFHelpers.ApplyIcon(this, owner);
        }

        /// <summary>
        /// Reads the named string property of the first T attribute on this assembly. Only an exact
        /// empty string falls back to the XML resource; a null value is returned as null.
        /// </summary>
        private string CalculatePropertyValue<T>(string propertyName, string xpathRoot)
        {
            string result = string.Empty;
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);

            if (attributes != null)
            {
                if (attributes.Length > 0)
                {
                    T att = (T)attributes[0];

                    System.Reflection.PropertyInfo prop = att.GetType().GetProperty(propertyName);
                    if (prop != null)
                    {
                        result = prop.GetValue(attributes[0], null) as string;
                    }
                }
            }

            if (result == string.Empty)
            {
                result = this.GetXmlNodeValue(xpathRoot);
            }

            return result;
        }

        /// <summary>
        /// Evaluates and retrieves the assembly information from the xml resource document
        /// </summary>
        /// <param name="xpathRoot">
        /// The XML path expression string that specifies the node to be retrieved
        /// </param>
        /// <returns>The string contents of the XML node located using the xmlPathExpression</returns>
        protected string GetXmlNodeValue(string xpathRoot)
        {
            string result = string.Empty;

            System.Xml.XmlDocument rxD = this.ResourceXmlDocument;
            if (rxD != null)
            {
                System.Xml.XmlNode rn = rxD.SelectSingleNode(xpathRoot);
                if (rn != null)
                {
                    // In System.Xml only element nodes have a non-null Attributes collection. An
                    // element yields its InnerText; an attribute or text node yields its Value.
                    if (rn.Attributes != null)
                    {
                        result = rn.InnerText;
                    }
                    else
                    {
                        result = rn.Value;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Handles the RequestNavigate event of the hyperlink control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Navigation.RequestNavigateEventArgs"/> instance containing the event data.</param>
        private void hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // With shell execute, Process.Start can return null when an existing process handles
            // the URI, so a null here is not a failure.
            Process process = null;

            try
            {
                if (e.Uri != null)
                {
                    if (!string.IsNullOrEmpty(e.Uri.OriginalString))
                    {
                        // AbsoluteUri throws for a relative URI; that is caught below. Handled is
                        // set only after a successful start.
                        process = Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogger.ReportException(new CymevikException(StringPool.Get(32), ex));
            }
            finally
            {
                if (process != null)
                {
                    // Close releases the process handle only; the launched handler keeps running.
                    process.Close();
                }
            }

            return;
        }

        /// <summary>
        /// Gets the Product Title string
        /// </summary>
        public string ProductTitle
        {
            get
            {
                string result = this.CalculatePropertyValue<AssemblyTitleAttribute>(PropertyNameTitle, XPathTitle);
                if (string.IsNullOrEmpty(result))
                {
                    // CodeBase is a file URI, and this still yields the bare assembly name.
                    result = System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
                }

                return result +
                    StringPool.Get(159) +
                    (this.isTrialExpired ? StringPool.Get(175) : StringPool.Get(162));
            }
        }

        /// <summary>
        /// Gets the Version string from the Assembly Version
        /// </summary>
        public string Version
        {
            get
            {
                // The XML version is used only when the assembly has no version.
                System.Version av = Assembly.GetExecutingAssembly().GetName().Version;
                string s;

                if (av != null)
                {
                    s = av.ToString();
                }
                else
                {
                    s = this.GetXmlNodeValue(XPathVersion);
                }

                return s + StringPool.Get(235) + EpochClock.Epoch.ToString(StringPool.Get(240)) + StringPool.Get(243);
            }
        }

        /// <summary>
        /// Gets the Product string from the assembly attribute
        /// </summary>
        public string Product
        {
            get
            {
                string trial = this.isTrialExpired ? StringPool.Get(261) : StringPool.Get(246);
                return this.CalculatePropertyValue<AssemblyProductAttribute>(
                    PropertyNameProduct,
                    XPathProduct) + trial;
            }
        }

        /// <summary>
        /// Gets the Copyright string from the Assembly Attribute
        /// </summary>
        public string Copyright
        {
            get
            {
                var company = this.CalculatePropertyValue<AssemblyCompanyAttribute>(
                    PropertyNameCompany,
                    XPathCompany);
                return this.CalculatePropertyValue<AssemblyCopyrightAttribute>(
                    PropertyNameCopyright,
                    XPathCopyright) + StringPool.Get(470) + company;
            }
        }

        /// <summary>
        /// Gets the Company string from the AssemblyAttribute
        /// </summary>
        public string Company
        {
            get
            {
                return this.CalculatePropertyValue<AssemblyCompanyAttribute>(
                    PropertyNameCompany,
                    XPathCompany);
            }
        }

        /// <summary>
        /// Gets the LinkText string for the hyperlink from the xml document
        /// </summary>
        public string LinkText
        {
            get
            {
                return this.GetXmlNodeValue(XPathLink);
            }
        }

        /// <summary>
        /// Gets the LinkUri string for the hyperlink from the xml document.
        /// </summary>
        public string LinkUri
        {
            get
            {
                return this.GetXmlNodeValue(XPathLinkUri);
            }
        }

        /// <summary>
        /// Gets the Licenses LicensedTo string
        /// </summary>
        public string LicensedTo { get { return StringPool.Get(567) + this.licensedTo; } }

        /// <summary>
        /// Gets the string for when the trial license expires.
        /// </summary>
        public string LicenseExpires
        {
            get
            {
                // DateTime.MaxValue stands for no expiry date and shows fixed text instead.
                return StringPool.Get(594) + (this.licenseExpirationDate != DateTime.MaxValue
                    ? this.licenseExpirationDate.ToLocalTime().ToLongDateString()
                    : StringPool.Get(629));
            }
        }

        /// <summary>
        /// Gets the number of days remaining for the trial license.
        /// </summary>
        public string LicensedDaysRemaining
        {
            get
            {
                // TimeSpan.Days truncates toward zero. An expiry 2.9 days ahead shows 2, and 0.5
                // days past shows 0. Only a full day past shows a negative number.
                return StringPool.Get(640) + (this.licenseExpirationDate != DateTime.MaxValue
                    ? this.licenseExpirationDate.Subtract(DateTime.Now).Days.ToString()
                    : StringPool.Get(673));
            }
        }

        /// <summary>
        /// Gets the xml resource document.
        /// </summary>
        protected System.Xml.XmlDocument ResourceXmlDocument
        {
            get
            {
                // A found document is cached. If the resource is missing, the field stays null and
                // the lookup is retried on each access.
                if (this.resourceXmlDocument == null)
                {
                    var provider = this.TryFindResource(StringPool.Get(680)) as System.Windows.Data.XmlDataProvider;
                    if (provider != null)
                    {
                        this.resourceXmlDocument = provider.Document;
                    }
                }

                return this.resourceXmlDocument;
            }
        }

        private static readonly string PropertyNameTitle = StringPool.Get(105);
        private static readonly string PropertyNameProduct = StringPool.Get(276);
        private static readonly string PropertyNameCopyright = StringPool.Get(400);
        private static readonly string PropertyNameCompany = StringPool.Get(338);

        private static readonly string XPathTitle = StringPool.Get(116);
        private static readonly string XPathVersion = StringPool.Get(188);
        private static readonly string XPathProduct = StringPool.Get(291);
        private static readonly string XPathCopyright = StringPool.Get(419);
        private static readonly string XPathCompany = StringPool.Get(353);
        private static readonly string XPathLink = StringPool.Get(475);
        private static readonly string XPathLinkUri = StringPool.Get(516);

        private bool isTrialExpired;  // trial version
        private System.DateTime licenseExpirationDate;  // expiration DateTime
        private string licensedTo;  // license holder and serial number

        private System.Xml.XmlDocument resourceXmlDocument;  // the AssemblyInfo.xml resource document
    }
}
