/*
 * Supplies the data shown by an About dialog. It reads a license file once at construction and
 * keeps its expiry date, edition name and licensee line. It also exposes text properties built
 * from assembly attributes, with fallbacks read from an XML data provider resource keyed "root".
 * Each attribute-backed property goes through GetAttributeValue, which falls back to
 * SelectXmlText, which loads the XML document lazily through GetResourceDocument. A link handler
 * opens URLs and reports failures to AppLogger instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Navigation;
using System.Xml;
using LogicNP.CryptoLicensing;

namespace Activation.Dialogs;

public sealed partial class AboutWindow : Window
{
    /// <summary>
    /// DateTime.MaxValue here stands for a license without expiry; ExpiryDate and TimeRemaining
    /// both show "Never" for it.
    /// </summary>
    private DateTime expiryDate;

    private string licenseeText;

    private Assembly assembly;

    private string editionName;

    private XmlDocument resourceDocument;

    protected AboutWindow(string licensePath, Assembly assembly)
    {
        this.assembly = assembly;
        // The manager is disposed at the end of this block, so only the values copied into fields
        // below stay available to the properties.
        using (LicenseManager edition = new LicenseManager(ActivationMode.InMemoryProtection, licensePath, null))
        {
            // A license that fails to load or is not in the Licensed state aborts construction
            // with a TrackedException, so no window is created.
            if (!edition.LoadLicense() || edition.GetStatus() != LicenseStatus.Licensed)
            {
                throw new TrackedException("The license file is invalid.", "Invalid license");
            }
            expiryDate = edition.GetExpiryDate();
            editionName = edition.GetActiveFeature().GetName();
            // For field values "A" and "B" this gives "A is licensed to B.".
            licenseeText = edition.GetLicenseFieldOne() + " is licensed to " + edition.GetLicenseFieldTwo() + ".";
            // InitializeComponent runs after the license fields are set, so property reads made
            // during initialization already see the license data.
            InitializeComponent();
        }
    }

    public AboutWindow(Window owner, string licensePath, Assembly assembly)
        : this(licensePath, assembly)
    {
        // Owner is set only after the license checks in the protected constructor have succeeded.
        base.Owner = owner;
    }

    private void WebsiteLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        try
        {
            if (e.Uri != null && !string.IsNullOrEmpty(e.Uri.OriginalString))
            {
                // The returned process, possibly null, is disposed at once; the event is marked
                // handled only if starting it did not throw.
                using (Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)))
                {
                    e.Handled = true;
                }
            }
        }
        catch (Exception innerException)
        {
            // The failure is logged rather than rethrown, so the exception does not propagate out
            // of the event handler.
            AppLogger.ReportException(new TrackedException("The web browser could not be launched.", innerException));
        }
    }

    /// <summary>
    /// Hides Window.Title. The lookup order is AssemblyTitleAttribute.Title, then the
    /// "AssemblyTitle" XML node, then the assembly file name; e.g. a CodeBase ending in "Tool.exe"
    /// gives "Tool".
    /// </summary>
    public new string Title
    {
        get
        {
            string text = GetAttributeValue<AssemblyTitleAttribute>("Title", "AssemblyTitle");
            if (string.IsNullOrEmpty(text))
            {
                text = Path.GetFileNameWithoutExtension(assembly.CodeBase);
            }
            return text;
        }
    }

    public string Version
    {
        get
        {
            Version version = assembly.GetName().Version;
            string text;
            if (version != null)
            {
                text = version.ToString();
            }
            else
            {
                // Only reached when the assembly name carries no version; the text of the XML node
                // "1.0" is used then, empty if absent.
                text = SelectXmlText("1.0");
            }
            return text + " (BUILD " + EpochClock.Epoch.ToString("yyyy-MM-dd") + ")";
        }
    }

    /// <summary>
    /// The "{Version}" token in the product name is replaced with the name of the license's active
    /// feature.
    /// </summary>
    public string Product => GetAttributeValue<AssemblyProductAttribute>("Product", "Name").Replace("{Version}", editionName);

    public string Copyright
    {
        get
        {
            string text = GetAttributeValue<AssemblyCompanyAttribute>("Company", "Name");
            return GetAttributeValue<AssemblyCopyrightAttribute>("Copyright", "AssemblyCopyright") + " by " + text;
        }
    }

    public string GetCompany()
    {
        return GetAttributeValue<AssemblyCompanyAttribute>("Company", "Name");
    }

    public string LinkText => SelectXmlText("ContactLink");

    public string LicenseNotice => SelectXmlText("UserLicensedTextEnglish");

    public string Licensee => "User: " + licenseeText;

    public string ExpiryDate
    {
        get
        {
            DateTime dateTime;
            string text = "Expires: ";
            string result;
            if (!(expiryDate == DateTime.MaxValue))
            {
                // Converted to local time before formatting as a long date in the current culture.
                DateTime dateTime2 = expiryDate.ToLocalTime();
                dateTime = dateTime2;
                result = dateTime.ToLongDateString();
            }
            else
            {
                result = "Never";
            }
            return text + result;
        }
    }

    public string TimeRemaining
    {
        get
        {
            TimeSpan timeSpan;
            int days;
            string result = "Expires In Days : ";
            string result2;
            if (!(expiryDate == DateTime.MaxValue))
            {
                // TimeSpan.Days truncates toward zero: 36 hours left gives "1", an expiry 12 hours
                // past gives "0", and further past gives negative values.
                TimeSpan timeSpan2 = expiryDate - DateTime.UtcNow;
                timeSpan = timeSpan2;
                days = timeSpan.Days;
                result2 = days.ToString();
            }
            else
            {
                result2 = "Never";
            }
            return result + result2;
        }
    }

    protected XmlDocument GetResourceDocument()
    {
        if (resourceDocument == null)
        {
            // If no resource named "root" is an XmlDataProvider, the field stays null and the
            // lookup is repeated on the next call.
            XmlDataProvider xmlDataProvider = base.TryFindResource("root") as XmlDataProvider;
            XmlDataProvider xmlDataProvider2 = xmlDataProvider;
            if (xmlDataProvider2 != null)
            {
                resourceDocument = xmlDataProvider2.Document;
            }
        }
        return resourceDocument;
    }

    private string GetAttributeValue<T>(string propertyName, string xpath)
    {
        string result = string.Empty;
        object[] customAttributes = assembly.GetCustomAttributes(typeof(T), inherit: false);
        if (customAttributes.Length != 0)
        {
            // Only the first matching attribute is used, and inherited attributes are not
            // searched.
            T val = (T)customAttributes[0];
            PropertyInfo property = val.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
            if (property != null)
            {
                // A value that is not a string becomes null here and is returned as is, because
                // only an empty string leads to the XML fallback.
                result = property.GetValue(customAttributes[0], null) as string;
            }
        }
        if (result == string.Empty)
        {
            result = SelectXmlText(xpath);
        }
        return result;
    }

    protected string SelectXmlText(string xpath)
    {
        string value = string.Empty;
        XmlDocument xmlDocument = GetResourceDocument();
        if (xmlDocument != null)
        {
            XmlNode xmlNode = xmlDocument.SelectSingleNode(xpath);
            if (xmlNode != null)
            {
                // Attributes yield their Value, other nodes the concatenated text of their
                // children; a missing document or node yields an empty string.
                if (xmlNode is XmlAttribute)
                {
                    value = xmlNode.Value;
                }
                else
                {
                    value = xmlNode.InnerText;
                }
            }
        }
        return value;
    }
}
