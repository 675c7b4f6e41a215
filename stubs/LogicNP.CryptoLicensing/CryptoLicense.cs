// Stand-in for the LogicNP.CryptoLicensing licence library, which no registry serves (see
// README.md). Only the members the program calls. The licence check stays in force: this
// stand-in makes no key, cannot verify a licence code's signature, so it never reports a licence
// Valid, and it refuses every update and activation. It stores and reads licence codes and pings
// the licence service for real.
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace LogicNP.CryptoLicensing
{
    /// <summary>
    /// Flags; Valid is no flag at all. The program casts 16 (activation required), 26500
    /// (rejected) and 134217725 (not checked) itself.
    /// </summary>
    [Flags]
    public enum LicenseStatus
    {
        Valid = 0,
        Licensed = Valid,
        NotFound = 1,
        InvalidSignature = 2,
        Deactivated = 262144
    }

    public enum LicenseStorageMode
    {
        None = 0,
        File = 1,
        Memory = 2
    }

    public sealed class CryptoLicense : IDisposable
    {
        public CryptoLicense()
        {
        }

        public CryptoLicense(LicenseStorageMode storageMode, string validationKey)
            : this(storageMode, null, validationKey)
        {
        }

        public CryptoLicense(LicenseStorageMode storageMode, string fileStoragePath, string validationKey)
        {
            StorageMode = storageMode;
            FileStoragePath = fileStoragePath;
            ValidationKey = validationKey;
        }

        public string ValidationKey { get; }

        public LicenseStorageMode StorageMode { get; set; }

        public string FileStoragePath { get; set; }

        public string LicenseCode { get; set; }

        public string LicenseServiceURL { get; set; }

        public string LicenseServiceSettingsFilePath { get; set; }

        /// <summary>
        /// A code's user data is part of its signed content, which this stand-in cannot verify.
        /// </summary>
        public string UserData => null;

        public bool HasUserData => !string.IsNullOrEmpty(UserData);

        public bool HasDateExpires => false;

        public DateTime DateExpires => DateTime.MaxValue;

        /// <summary>
        /// The features a verified code enables; none, as no code is verified.
        /// </summary>
        public string Features => string.Empty;

        public LicenseStatus Status
        {
            get { return string.IsNullOrWhiteSpace(LicenseCode) ? LicenseStatus.NotFound : LicenseStatus.InvalidSignature; }
        }

        public string GetAllStatusExceptionsAsString()
        {
            return Status == LicenseStatus.NotFound
                ? "No licence code is loaded."
                : "The licence code's signature cannot be verified.";
        }

        /// <summary>
        /// The code of this machine: a SHA-1 digest of its name.
        /// </summary>
        public byte[] GetLocalMachineCode()
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
            }
        }

        /// <summary>
        /// Reads the stored licence code. Only file storage keeps codes between instances.
        /// </summary>
        public bool Load()
        {
            if (StorageMode != LicenseStorageMode.File || !File.Exists(FileStoragePath))
            {
                return false;
            }
            LicenseCode = File.ReadAllText(FileStoragePath).Trim();
            return true;
        }

        public bool Save()
        {
            if (StorageMode != LicenseStorageMode.File || string.IsNullOrWhiteSpace(FileStoragePath))
            {
                return false;
            }
            File.WriteAllText(FileStoragePath, LicenseCode ?? string.Empty);
            return true;
        }

        /// <summary>
        /// Updating asks the licence service to activate the code; the stand-in always refuses.
        /// </summary>
        public bool UpdateLicense(string licenseCode)
        {
            return false;
        }

        /// <summary>
        /// Null when the licence service answers an HTTP request, otherwise the failure.
        /// </summary>
        public Exception PingLicenseService()
        {
            try
            {
                WebRequest request = WebRequest.Create(LicenseServiceURL);
                request.Timeout = 3000;
                using (request.GetResponse())
                {
                }
                return null;
            }
            catch (WebException ex) when (ex.Response != null)
            {
                ex.Response.Dispose();
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// The stand-in keeps no deactivation records, so there is never one to delete.
        /// </summary>
        public bool DeleteDeactivationRecord()
        {
            return false;
        }

        public bool IsFeaturePresentEx(uint featureMask)
        {
            return false;
        }

        /// <summary>
        /// Parses "name=value" pairs separated by '#'.
        /// </summary>
        public Hashtable ParseUserData(string userData)
        {
            Hashtable result = new Hashtable();
            foreach (string pair in (userData ?? string.Empty).Split(new[] { '#' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = pair.IndexOf('=');
                if (separator > 0)
                {
                    result[pair.Substring(0, separator)] = pair.Substring(separator + 1);
                }
            }
            return result;
        }

        public void Dispose()
        {
        }
    }
}
