/*
 * Builds an About window for a given assembly. Its text comes from three sources: the assembly's
 * attributes and version, a license that is checked as the window is created, and an XML resource
 * document used as a fallback. The constructor reads the licensee name, expiry date and active
 * feature once, then the public string properties compose display text from those fields. Each
 * attribute lookup falls back to an XPath query against an XmlDataProvider resource, which is
 * found and cached on first use.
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

namespace App.Player
{
	public sealed partial class AboutWindow : Window
	{
        /// <summary>
        /// Runs the private constructor first, so the license check and InitializeComponent are
        /// done before the owner is assigned.
        /// </summary>
        public AboutWindow(Window owner, string licenseKey, Assembly assembly)
                : this(licenseKey, assembly)
		{
			base.Owner = owner;
		}

		private AboutWindow(string licenseKey, Assembly assembly)
		{
			AboutWindow window = this;
			this.assembly = assembly;
			// Loads the key with the CryptoLicensing LicenseManager and disposes it once the
			// needed values have been copied into fields.
			using (LicenseManager nLicense = new LicenseManager(ActivationMode.InMemoryProtection, licenseKey, null))
			{
				// A failed load or any status other than Valid throws before InitializeComponent
				// runs, so no window is built for an invalid key.
				if (!nLicense.LoadLicense() || nLicense.GetStatus() != LicenseStatus.Valid)
				{
					throw new TrackedException(StringResolver.GetString(1913266255), StringResolver.GetString(1913266292));
				}
                // The expiry date, feature name and licensee fields are copied here so the
                // properties below never touch the license again.
                window.expiryDate = nLicense.GetExpiryDate();
                window.featureName = nLicense.GetActiveFeature().GetName();
                window.licenseeName = nLicense.GetLicenseFieldOne() + StringResolver.GetString(1913266383) + nLicense.GetLicenseFieldTwo() + StringResolver.GetString(1913260930);
                InitializeComponent();
            }
		}

		private void LinkHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process process = null;
			try
			{
				// Handled is set only when a process was actually started, and any failure is
				// logged rather than rethrown.
				if (e.Uri != null && !string.IsNullOrEmpty(e.Uri.OriginalString))
				{
					process = Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
					e.Handled = true;
				}
			}
			catch (Exception ex)
			{
				AppLogger.ReportException(new TrackedException(StringResolver.GetString(1913266389), ex));
			}
			finally
			{
				if (process != null)
				{
					process.Dispose();
				}
			}
		}

		public string AssemblyTitle
		{
			get
			{
				// Uses the attribute's Title, then the resource XPath, and finally the assembly
				// file name. For example, a CodeBase ending in "/App.exe" gives "App".
				string text = this.GetAttributeValue<AssemblyTitleAttribute>(StringResolver.GetString(1913266306), StringResolver.GetString(1913266318));
				if (string.IsNullOrEmpty(text))
				{
					text = Path.GetFileNameWithoutExtension(this.assembly.CodeBase);
				}
				return text;
			}
		}

		public string Version
		{
			get
			{
				// When the assembly has no version, the text comes from the resource document
				// instead. In both cases the EpochClock value, formatted, is appended.
				Version version = this.assembly.GetName().Version;
				string text;
				if (version != null)
				{
					text = version.ToString();
				}
				else
				{
					text = this.SelectResourceValue(StringResolver.GetString(1913266346));
				}
				return text + StringResolver.GetString(1913266500) + EpochClock.Epoch.ToString(StringResolver.GetString(1913260009)) + StringResolver.GetString(1913260930);
			}
		}

		public string Product
		{
			get
			{
				string product = this.GetAttributeValue<AssemblyProductAttribute>(StringResolver.GetString(1913266515), StringResolver.GetString(1913266525));
				string placeholder = StringResolver.GetString(1913266559);
				// The resolved placeholder text inside the product string is replaced with the
				// active license feature name.
				return product.Replace(placeholder, this.featureName);
			}
		}

		public string Copyright
		{
			get
			{
				string text = this.GetAttributeValue<AssemblyCompanyAttribute>(StringResolver.GetString(1913266448), StringResolver.GetString(1913266466));
				return this.GetAttributeValue<AssemblyCopyrightAttribute>(StringResolver.GetString(1913266492), StringResolver.GetString(1913266636)) + StringResolver.GetString(1913261043) + text;
			}
		}

		public string GetCompany()
		{
			return this.GetAttributeValue<AssemblyCompanyAttribute>(StringResolver.GetString(1913266448), StringResolver.GetString(1913266466));
		}

		public string LinkText
		{
			get
			{
				AboutWindow window = this;
				return window.SelectResourceValue(StringResolver.GetString(1913266668));
			}
		}

		public string LinkUrl
		{
			get
			{
				AboutWindow window = this;
				return window.SelectResourceValue(StringResolver.GetString(1913266569));
			}
		}

		public string LicenseeDetails
		{
			get
			{
				return StringResolver.GetString(1913266601) + this.licenseeName;
			}
		}

		public string ExpiryText
		{
			get
			{
				string label = StringResolver.GetString(1913266621);
				string value;
				// DateTime.MaxValue marks a license with no expiry. Any other date is converted to
				// local time for display.
				if (this.expiryDate != DateTime.MaxValue)
				{
					DateTime dateTime = this.expiryDate.ToLocalTime();
					value = dateTime.ToLongDateString();
				}
				else
				{
					value = StringResolver.GetString(1913273941);
				}
				return label + value;
			}
		}

		public string DaysRemaining
		{
			get
			{
				TimeSpan timeSpan;
				int num;
				string label = StringResolver.GetString(1913273953);
				string value;
				if (this.expiryDate != DateTime.MaxValue)
				{
					// TimeSpan.Days truncates toward zero. An expiry 2.9 days away shows 2, and
					// one 1.5 days past shows -1.
					timeSpan = this.expiryDate - DateTime.UtcNow;
					num = timeSpan.Days;
					value = num.ToString();
				}
				else
				{
					value = StringResolver.GetString(1913273978);
				}
				return label + value;
			}
		}

		/// <summary>
		/// Caches the provider's document lazily. If the resource or its Document is still null,
		/// nothing is cached and the lookup is tried again on the next call.
		/// </summary>
		private XmlDocument GetResourceDocument()
		{
			if (this.resourceDocument == null)
			{
				XmlDataProvider xmlDataProvider = base.TryFindResource(StringResolver.GetString(1913273856)) as XmlDataProvider;
				if (xmlDataProvider != null)
				{
					this.resourceDocument = xmlDataProvider.Document;
				}
			}
			return this.resourceDocument;
		}

		/// <summary>
		/// Reads a public instance property, named by propertyName, from the first non-inherited
		/// attribute of type T. An empty result falls back to the XPath lookup.
		/// </summary>
		private string GetAttributeValue<T>(string propertyName, string xpath)
		{
			string text = string.Empty;
			object[] customAttributes = this.assembly.GetCustomAttributes(typeof(T), false);
			if (customAttributes.Length != 0)
			{
				T t = (T)((object)customAttributes[0]);
				PropertyInfo property = t.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
				if (property != null)
				{
					text = property.GetValue(customAttributes[0], null) as string;
				}
			}
			if (text == string.Empty)
			{
				text = this.SelectResourceValue(xpath);
			}
			return text;
		}

		/// <summary>
		/// Returns an empty string when there is no document or no node matches. Attribute nodes
		/// give their Value and other nodes their InnerText.
		/// </summary>
		private string SelectResourceValue(string xpath)
		{
			string text = string.Empty;
			XmlDocument xmlDocument = this.GetResourceDocument();
			if (xmlDocument != null)
			{
				XmlNode xmlNode = xmlDocument.SelectSingleNode(xpath);
				if (xmlNode != null)
				{
					if (xmlNode is XmlAttribute)
					{
						text = xmlNode.Value;
					}
					else
					{
						text = xmlNode.InnerText;
					}
				}
			}
			return text;
		}

		/// <summary>
		/// Holds DateTime.MaxValue when the license has no expiry, which ExpiryText and
		/// DaysRemaining both test for.
		/// </summary>
		private DateTime expiryDate;
		private string licenseeName;
		private Assembly assembly;
		private string featureName;
		private XmlDocument resourceDocument;
	}
}
