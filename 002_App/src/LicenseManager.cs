/*
 * Wraps a licensing-library CryptoLicense in each instance and adds machine-wide static state: the
 * local machine code, the service URL, a settings file path, a protected settings key and a
 * feature priority list. It also defines request and response data types and a small 32-bit block
 * cipher. The static constructor reads the machine code and resolves the URL once. Initialize must
 * run before any LicenseManager is constructed, because the constructor throws until it has.
 * Loading a license or setting its code refreshes a cached feature dictionary that the value
 * getters read, and Load and Save are serialized on one lock shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Runtime.Serialization;

using NodaTime;

using LogicNP.CryptoLicensing;

using log4net;

using EnumsNET;

using Cymevik.Core;
using Newtonsoft.Json;
using ProtoBuf;

public sealed class LicenseManager : IDisposable
{
    /// <summary>
    /// Flag tested with HasAllFlags at the end of ApplyLicenseUpdate; when it is set, the
    /// activation key file is renamed and the message callback is invoked.
    /// </summary>
    private const LicenseStatus ActivationRequiredStatus = (LicenseStatus)16;

    private static readonly byte[] machineCode;
    /// <summary>
    /// Resolved once in the static constructor and copied into every instance's CryptoLicense.
    /// </summary>
    private static readonly string licenseServiceUrl;

    /// <summary>
    /// Set by Initialize with a resolved prefix in front; the constructor applies it to the license
    /// only when it is not blank.
    /// </summary>
    private static string licenseServiceSettingsFilePath;
    /// <summary>
    /// Stored in DataProtector-protected form (CurrentUser scope) and unprotected in the
    /// constructor only when no key is passed in; stays null when Initialize received null or an
    /// empty array.
    /// </summary>
    private static byte[] licenseServiceSettingsKey;
    /// <summary>
    /// One lock object for all instances, so LoadLicense and SaveLicense calls on different
    /// managers never overlap.
    /// </summary>
    private static readonly object cryptoLicenseStaticMethodLock;
    /// <summary>
    /// Set by Initialize and never cleared; while false the constructor throws
    /// InvalidOperationException.
    /// </summary>
    private static bool staticLicenceMethodsInitialised;

    /// <summary>
    /// Network time source compared against the system clock in CheckClockSkew.
    /// </summary>
    private static readonly NtpClock clock;
    /// <summary>
    /// Kept in the order Initialize received it; GetActiveFeature treats earlier entries as higher
    /// priority and falls back to the last one.
    /// </summary>
    private static FeatureDefinition[] sortedFeaturePrioritiesDescending;

    private CryptoLicense cryptoLicense;
    /// <summary>
    /// Null until UpdateCache runs after SetLicenseCode or a successful LoadLicense; the getters
    /// treat null as an empty set.
    /// </summary>
    private IReadOnlyDictionary<string, string> cryptoFeatures;

    /// <summary>
    /// Request payload serializable through protobuf (members 1 to 7) and JSON; SkipConstructor
    /// means protobuf fills the private setters without running the constructor, so only hand-built
    /// instances get a fresh id and timestamp.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [DataContract(Namespace = "http://www.vendor-software.example/")]
    public sealed class LicenseRequestData
    {
	    [JsonProperty("TransactionId")]
	    [ProtoMember(1)]
	    public string TransactionId { get; private set; }

	    [ProtoMember(2)]
	    [JsonProperty("ItemCode")]
	    public CymevikProductCode ItemCode { get; private set; }

	    [ProtoMember(3)]
	    [JsonProperty("FirstName")]
	    public string FirstName { get; private set; }

	    [JsonProperty("LastName")]
	    [ProtoMember(4)]
	    public string LastName { get; private set; }

	    [ProtoMember(5)]
	    [JsonProperty("EmailAddress")]
	    public string EmailAddress { get; private set; }

	    [JsonProperty("Timestamp")]
	    [ProtoMember(6)]
	    public DateTime Timestamp { get; private set; }

	    [ProtoMember(7)]
	    [JsonProperty("Comment")]
	    public string Comment { get; private set; }

	    public LicenseRequestData(CymevikProductCode itemCode, 
		    string firstName, string lastName, string emailAddress, string commentReason = null)
	    {
		    // A new GUID per construction, so two requests built from identical inputs still get
		    // different transaction ids and compare unequal.
		    TransactionId = ArgumentGuard.ToBase64String(Guid.NewGuid().ToByteArray());
		    ItemCode = itemCode;
		    FirstName = firstName;
		    LastName = lastName;
		    EmailAddress = emailAddress;
		    Timestamp = DateTime.UtcNow;
		    // A null comment is stored as empty, so Comment itself never makes GetHashCode or
		    // Equals dereference null.
		    Comment = commentReason ?? string.Empty;
	    }

	    public override string ToString()
	    {
		    return JsonHelper.Serialize(this, true);
	    }

	    /// <summary>
	    /// XORs the hashes of the same six fields that Equals compares; Timestamp is left out of
	    /// both, and ItemCode is hashed through its string form to match the string comparison in
	    /// Equals.
	    /// </summary>
	    public override int GetHashCode()
	    {
		    return TransactionId.GetHashCode() ^ ItemCode.ToString().GetHashCode() ^
			    FirstName.GetHashCode() ^ LastName.GetHashCode() ^
			    EmailAddress.GetHashCode() ^ Comment.GetHashCode();
	    }

	    public override bool Equals(object obj)
	    {
		    if (obj == null)
			    return false;

		    // The as-cast yields null for any other type, which the typed Equals then rejects.
		    LicenseRequestData data = obj as LicenseRequestData;

		    return Equals(data);
	    }

	    public bool Equals(LicenseRequestData other)
	    {
		    if (ReferenceEquals(other, null))
			    return false;

		    if (ReferenceEquals(this, other))
			    return true;

		    // ItemCode is compared by its ToString text using ordinal comparison, not by its
		    // underlying enum value.
		    return (other.ItemCode.ToString().Equals(ItemCode.ToString(), StringComparison.Ordinal)) &&
			    (other.TransactionId.Equals(TransactionId, StringComparison.Ordinal)) &&
			    (other.FirstName.Equals(FirstName, StringComparison.Ordinal)) &&
			    (other.LastName.Equals(LastName, StringComparison.Ordinal)) &&
			    (other.EmailAddress.Equals(EmailAddress, StringComparison.Ordinal)) &&
			    (other.Comment.Equals(Comment, StringComparison.Ordinal));
	    }

	    /// <summary>
	    /// Two nulls or the same reference give true, a null left side gives false, and otherwise
	    /// the typed Equals handles a null right side.
	    /// </summary>
	    public static bool operator ==(LicenseRequestData a, LicenseRequestData b)
	    {
		    if (ReferenceEquals(a, b))
			    return true;

		    if (ReferenceEquals(a, null))
			    return false;

		    return a.Equals(b);
	    }

	    public static bool operator !=(LicenseRequestData a, LicenseRequestData b)
	    {
		    return !(a == b);
	    }
    }

    /// <summary>
    /// Details is passed through ArgumentGuard.Encode before it is stored, and Timestamp records
    /// the UTC construction time; the public setters let JSON overwrite all three.
    /// </summary>
    public sealed class ActivationResponse
    {
        [JsonProperty("Successful")]
        public bool Successful { get; set; }

        [JsonProperty("Details")]
        public string Details { get; set; }

        [JsonProperty("Timestamp")]
        public DateTime Timestamp { get; set; }

        public ActivationResponse(bool successful, string details)
        {
            Successful = successful;
            Details = ArgumentGuard.Encode(details);
            Timestamp = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Id and name are fixed at construction; the id is cast to uint and checked through
    /// IsFeaturePresent in GetActiveFeature.
    /// </summary>
    public sealed class FeatureDefinition
    {
        private int featureId;

        private string featureName;

        public FeatureDefinition(int value, string descriptor)
        {
            this.SetId(value);
            this.SetName(descriptor);
        }

        public int GetId()
        {
            return this.featureId;
        }

        private void SetId(int value)
        {
            this.featureId = value;
        }

        public string GetName()
        {
            return this.featureName;
        }

        private void SetName(string value)
        {
            this.featureName = value;
        }
    }

    /// <summary>
    /// Creates a throwaway CryptoLicense only to read the local machine code, disposing it in the
    /// finally block even if the read throws.
    /// </summary>
    static LicenseManager()
    {
        cryptoLicenseStaticMethodLock = new object();
        staticLicenceMethodsInitialised = false;
        clock = NtpClock.Instance;

        CryptoLicense initialLicense = null;
        try
        {
            initialLicense = new CryptoLicense();
            machineCode = initialLicense.GetLocalMachineCode();
            // The resolved string is used as the URL when it starts with the second resolved
            // string; otherwise it is run through StringUtil.Decode first.
            licenseServiceUrl = StringResolver.GetString(1913268043).StartsWith(StringResolver.GetString(1913268088), StringComparison.Ordinal)
                ? StringResolver.GetString(1913268043)
                : StringUtil.Decode(StringResolver.GetString(1913268043));
        }
        finally
        {
            if (initialLicense != null)
            {
                initialLicense.Dispose();
            }
        }
    }

    /// <summary>
    /// Constructs a CryptoLicense to cache licensing info for the local machine (that was previously used to validate or activate a license) from the cache dir
    /// </summary>
    public LicenseManager(
        ActivationMode licenseStorageMode = default(ActivationMode),
        string fileStoragePath = null,
        string licenseProductKeyToCache = null)
    {
        // Initialize has to be called before the first instance can be created.
        if (staticLicenceMethodsInitialised == false)
        {
            throw new InvalidOperationException(
                "Cannot construct CryptoLicense instance until static methods are initialised.");
        }

        // An explicit key takes precedence; otherwise the stored protected key is unprotected for
        // the current user and converted back to a string. With neither, the key stays null or
        // empty, which the CryptoLicense constructors accept.
        if (string.IsNullOrEmpty(licenseProductKeyToCache))
        {
            if (licenseServiceSettingsKey != null && licenseServiceSettingsKey.Length > 0)
            {
                licenseProductKeyToCache = ArgumentGuard.BytesToString(
                    DataProtector.Unprotect(
                        licenseServiceSettingsKey,
                        DataProtectionScope.CurrentUser));
            }
        }

        // cryptoLicenseKey can be null or empty
        cryptoLicense = string.IsNullOrWhiteSpace(fileStoragePath)
            ? new CryptoLicense((LicenseStorageMode)licenseStorageMode, licenseProductKeyToCache)
            : new CryptoLicense((LicenseStorageMode)licenseStorageMode, fileStoragePath, licenseProductKeyToCache);

        // Every instance points at the URL resolved once in the static constructor.
        cryptoLicense.LicenseServiceURL = licenseServiceUrl;

        if (string.IsNullOrWhiteSpace(licenseServiceSettingsFilePath) == false)
        {
            cryptoLicense.LicenseServiceSettingsFilePath = licenseServiceSettingsFilePath;
        }
    }

    /// <summary>
    /// The flag is set first. Calling this again overwrites the path and the priorities, but a null
    /// or empty key leaves any earlier protected key in place.
    /// </summary>
    public static void Initialize(
        string licenseServiceSettingsFilePath,
        byte[] licenseServiceSettingsKey,
#pragma warning disable 0618
        FeatureDefinition[] featurePriorities)
#pragma warning restore 0618
    {
        staticLicenceMethodsInitialised = true;
        // string.Concat treats null as empty, so a null argument still leaves the resolved prefix
        // as the path, and the constructor will apply it.
        LicenseManager.licenseServiceSettingsFilePath = string.Concat(StringResolver.GetString(1913268015), licenseServiceSettingsFilePath);
        if (licenseServiceSettingsKey != null)
        {
            if (licenseServiceSettingsKey.Length > 0)
            {
                LicenseManager.licenseServiceSettingsKey =
                    DataProtector.Protect(
                        licenseServiceSettingsKey,
                        DataProtectionScope.CurrentUser);
            }
        }

        sortedFeaturePrioritiesDescending = featurePriorities;
    }

    public static Dictionary<string, string> ConvertHashtable(Hashtable hashTable)
    {
        // Casts every key and value to string, so a non-string entry throws InvalidCastException;
        // Hashtable keys are unique, so ToDictionary meets no duplicates.
        return hashTable.Cast<DictionaryEntry>().ToDictionary(k => (string)k.Key, k => (string)k.Value);
    }

    public static string GetServiceUrl()
    {
        return licenseServiceUrl;
    }

    public static string GetMachineCodeBase64()
    {
        return Convert.ToBase64String(machineCode);
    }

    public static string GetMachineCodeHash()
    {
        return ArgumentGuard.ToHexString(LicenseManager.machineCode);
    }

    public static byte[] GetMachineCodeBytes()
    {
        return ArrayExtensions.Clone<byte>(machineCode);
    }

    public ActivationMode GetStorageMode()
    {
        return (ActivationMode)cryptoLicense.StorageMode;
    }

    public void SetStorageMode(ActivationMode licenseStorageMode)
    {
        cryptoLicense.StorageMode = (LicenseStorageMode)licenseStorageMode;
    }

    public string GetFileStoragePath()
    {
        return cryptoLicense.FileStoragePath;
    }

    public void SetFileStoragePath(string licenseRootFolderWithCache)
    {
        cryptoLicense.FileStoragePath = licenseRootFolderWithCache;
    }

    public string GetLicenseCode()
    {
        return cryptoLicense.LicenseCode;
    }

    public void SetLicenseCode(string value)
    {
        // Refreshes the feature cache straight away, so GetLicenseValue reflects the new code
        // without a separate load.
        cryptoLicense.LicenseCode = value;
        UpdateCache();
    }

    public bool HasUserData()
    {
        return cryptoLicense.HasUserData;
    }

    public LicenseStatus GetStatus()
    {
        return cryptoLicense.Status;
    }

    public string GetStatusExceptions()
    {
        return cryptoLicense.GetAllStatusExceptionsAsString();
    }

    public CryptoLicense GetCryptoLicense()
    {
        return cryptoLicense;
    }

    public IReadOnlyDictionary<string, string> GetLicenseData()
    {
        // Returns a new empty dictionary when no feature data has been loaded yet.
        return cryptoFeatures ?? new Dictionary<string, string>();
    }

    public string GetLicenseValue(string featureName)
    {
        string featureValueFound;
        // A missing cache and a missing name both give an empty string, so callers cannot tell an
        // absent field from an empty one.
        if (cryptoFeatures == null || !cryptoFeatures.TryGetValue(featureName, out featureValueFound))
        {
            featureValueFound = string.Empty;
        }

        return featureValueFound;
    }

    private void UpdateCache()
    {
        // Rebuilds the whole dictionary from the current license; within this class only
        // SetLicenseCode and a successful LoadLicense call it.
        cryptoFeatures = LicenseDataLoader.Load(cryptoLicense);
    }

    public string GetLicenseFieldOne()
    {
        // Each of these three getters looks up a fixed field name resolved at call time.
        return GetLicenseValue(StringResolver.GetString(1913268173));
    }

    public string GetLicenseFieldTwo()
    {
        return GetLicenseValue(StringResolver.GetString(1913268194));
    }

    public string GetLicenseFieldThree()
    {
        return GetLicenseValue(StringResolver.GetString(1913268214));
    }

    public DateTime GetExpiryDate()
    {
        if (cryptoLicense.HasDateExpires == false)
        {
            // DateTime.MaxValue stands for no expiry; CheckClockSkew uses this value to skip the
            // network time query.
            return DateTime.MaxValue;
        }

        return cryptoLicense.DateExpires;
    }

    public bool LoadLicense()
    {
        bool setLicenseState;
        // Only the library Load runs under the shared lock; the cache refresh that follows is
        // outside it and runs only on success.
        lock (cryptoLicenseStaticMethodLock)
        {
            setLicenseState = cryptoLicense.Load();
        }

        if (setLicenseState)
        {
            UpdateCache();
        }

        return setLicenseState;
    }

    public bool SaveLicense()
    {
        lock (cryptoLicenseStaticMethodLock)
        {
            return cryptoLicense.Save();
        }
    }

    public bool IsFeaturePresent(uint featureId)
    {
        // DataProtector.ToFeatureMask turns the numeric id into the mask that IsFeaturePresentEx
        // expects.
        var featureMask = DataProtector.ToFeatureMask(featureId);
        return cryptoLicense.IsFeaturePresentEx(featureMask);
    }

    public FeatureDefinition GetActiveFeature()
    {
        // Returns the first listed feature that the license contains. With ids [3, 2, 1] and only
        // feature 2 present the result is 2; with none present it is the last entry, 1. A null
        // array makes the foreach throw, and an empty array makes Last throw.
        foreach (var licenceFeature in sortedFeaturePrioritiesDescending)
        {
            if (this.IsFeaturePresent((uint)licenceFeature.GetId()))
            {
                return licenceFeature;
            }
        }

        return sortedFeaturePrioritiesDescending.Last();
    }

    public bool UpdateLicense(string fullLicenseCode)
    {
        return cryptoLicense.UpdateLicense(fullLicenseCode);
    }

    public string PingServiceError()
    {
        var exception = cryptoLicense.PingLicenseService();
        return exception != null ? exception.ToString() : string.Empty;
    }

    /// <summary>
    /// On success, saves the license and replaces the passed-in status with the license's own
    /// status; the save result is ignored. On failure with ping errors, it logs them, invokes the
    /// callback and returns the passed-in status. On failure without ping errors, it continues to
    /// the flag check with the caller's status.
    /// </summary>
    public LicenseStatus ApplyLicenseUpdate(
        LicenseStatus licenseStatus,
        string activationKeyFilePath,
        Action<string> exitRonDsAndShowMessage,
        ILog logger,
        string activationKeyToValidate)
    {
        logger.Debug("Trying to validate license with Key...");
        if (cryptoLicense.UpdateLicense(activationKeyToValidate))
        {
            logger.Debug("Successfully validated the license.");
            cryptoLicense.Save();
            licenseStatus = cryptoLicense.Status;
        }
        else
        {
            logger.Debug("Could not validate license against server");

            var exceptions = this.PingServiceError();
            if (string.IsNullOrEmpty(exceptions))
            {
                logger.Debug("Had no exceptions to report when pinging licensing service");
            }
            else
            {
                logger.Debug(exceptions);
                exitRonDsAndShowMessage(
                    "Could not validate product license. Please check log for details. RonDS will exit.");
                return licenseStatus;
            }
        }

        if (licenseStatus.HasAllFlags(ActivationRequiredStatus))
        {
            var originalName = activationKeyFilePath;
            // Appends the UTC date as yyMMdd with no separator; File.Move throws if a file with
            // that name already exists, for example after a second failure on the same day.
            File.Move(originalName, originalName + DateTime.UtcNow.ToString("yyMMdd"));
            exitRonDsAndShowMessage("Could not validate license, please get a new license and install it into your RonDS cache folder. RonDS will now exit.");
        }

        return licenseStatus;
    }

    public string GetStatusSummary()
    {
        return cryptoLicense.GetAllStatusExceptionsAsString();
    }

    public void DeleteDeactivationRecord()
    {
        // The library's result is discarded.
        var dummyResult = cryptoLicense.DeleteDeactivationRecord();
    }

    public bool CheckClockSkew(ILog logger)
    {
        // The logger is checked before anything else, even for licenses that never expire.
        ArgumentGuard.NotNull(logger, StringResolver.GetString(1913267577));

        bool istrue;
        if (GetExpiryDate() == DateTime.MaxValue)
        {
            return true;
        }

        try
        {
            Instant insNetwork = LicenseManager.clock.GetCurrentInstant();
            Instant insSystem = SystemClock.Instance.GetCurrentInstant();
            // Passes when the clocks differ by at most 60 minutes in either direction: a system
            // clock 45 minutes behind gives true, while one 61 minutes ahead gives false and is
            // logged.
            istrue = Math.Abs((insSystem - insNetwork).ToTimeSpan().TotalMinutes) <= 60;
            if (!istrue)
            {
                logger.Debug(
                    ArgumentGuard.Encode(
                        string.Format(StringResolver.GetString(1913267460), istrue, insNetwork, insSystem)));
            }
        }
        catch (SocketException exception)
        {
            logger.Error(exception);
            istrue = false;
        }

        return istrue;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The cache is dropped only when disposing, but the license is disposed and nulled either way,
    /// so a second call does nothing further and later instance calls that use cryptoLicense throw
    /// NullReferenceException.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (disposing && cryptoFeatures != null)
        {
            cryptoFeatures = null;
        }

        if (cryptoLicense != null)
        {
            cryptoLicense.Dispose();
            cryptoLicense = null;
        }
    }
}

/// <summary>
/// SymmetricAlgorithm with a fixed 4-byte block and a 10-byte key in ECB mode without padding; the
/// IV is ignored, and generating a key or an IV is not supported. Each block goes through Degrade,
/// which applies 24 keyed round steps that alternate between the block's two 16-bit halves.
/// </summary>
internal sealed class LegacyCipher : SymmetricAlgorithm
{
    public LegacyCipher()
    {
        LegalBlockSizesValue = new[] { new KeySizes(32, 32, 0) };
        // 80 bits is 10 bytes, matching the modulo 10 key indexing in RoundFunction.
        LegalKeySizesValue = new[] { new KeySizes(80, 80, 0) };
        BlockSizeValue = 32;
        KeySizeValue = 80;
        ModeValue = CipherMode.ECB;
        PaddingValue = PaddingMode.None;
    }

    private sealed class LegacyCipherTransform : ICryptoTransform
    {
        private byte[] key;

        private bool forEncryption;

        #region ITransforms

        public LegacyCipherTransform(byte[] key, bool forEncryption)
        {
            this.key = key;
            this.forEncryption = forEncryption;
        }

        public int InputBlockSize
        {
            get { return 4; }
        }

        public int OutputBlockSize
        {
            get { return 4; }
        }

        public bool CanTransformMultipleBlocks
        {
            get { return true; }
        }

        public bool CanReuseTransform
        {
            get { return true; }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Input must be a multiple of 4 bytes or ArgumentOutOfRangeException is thrown; each
        /// 4-byte block is transformed independently, and the return value is the byte count
        /// written.
        /// </summary>
        public int TransformBlock(byte[] inputBuffer, int inputOffset,
            int inputCount, byte[] outputBuffer, int outputOffset)
        {
            if (inputCount % 4 != 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            for (int i = 0; i < inputCount; i += 4)
            {
                Degrade(key, inputBuffer, inputOffset + i, outputBuffer, outputOffset + i, forEncryption);
            }

            return inputCount;
        }

        /// <summary>
        /// No padding is added, so the final block must also be a multiple of 4; an empty input
        /// gives an empty array.
        /// </summary>
        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] transformResult = new byte[inputCount];

            TransformBlock(inputBuffer, inputOffset, inputCount, transformResult, 0);
            return transformResult;
        }

        #endregion
    }

    private static byte[] degradeSBox;

    /// <summary>
    /// The iv argument is ignored by both factory methods.
    /// </summary>
    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
    {
        return new LegacyCipherTransform(key, false);
    }

    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
    {
        return new LegacyCipherTransform(key, true);
    }

    public override void GenerateIV()
    {
        throw new NotSupportedException();
    }

    public override void GenerateKey()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Splits the 16-bit input into high and low bytes and applies four table lookups, each XORing
    /// a key byte chosen by (index * 4 + k) % 10. For index 3 that means key bytes 12 to 15 mod 10,
    /// which are 2, 3, 4 and 5.
    /// </summary>
    private static ushort RoundFunction(byte[] key, int index, ushort input)
    {
        byte ptrn = (byte) (input >> 8);
        byte innerXPattern = (byte) input;
        byte newXPattern = (byte) (degradeSBox[innerXPattern ^ key[(index * 4 + 0) % 10]] ^ ptrn);
        var newPtrn = (byte) (degradeSBox[newXPattern ^ key[(index * 4 + 1) % 10]] ^ innerXPattern);
        byte pairedPtrn = (byte) (degradeSBox[newPtrn ^ key[(index * 4 + 2) % 10]] ^ newXPattern);
        byte pairedXPattern = (byte) (degradeSBox[pairedPtrn ^ key[(index * 4 + 3) % 10]] ^ newPtrn);
        return (ushort) ((pairedPtrn << 8) + pairedXPattern);
    }

    /// <summary>
    /// Reads the block as two big-endian 16-bit halves and runs 12 iterations of two round steps.
    /// The key index runs 0 to 23 for encryption and 23 down to 0 for decryption, so decryption
    /// undoes each encryption step in reverse order.
    /// </summary>
    private static void Degrade(byte[] key, byte[] inBuf, int inStart,
        byte[] outBuf, int outStart, bool forEncryption)
    {
        int keyIndexIncrement, keyIndex;
        if (forEncryption)
        {
            keyIndexIncrement = 1;
            keyIndex = 0;
        }
        else
        {
            keyIndexIncrement = -1;
            keyIndex = 23;
        }

        var pattern = (ushort) ((inBuf[inStart] << 8) + inBuf[inStart + 1]);
        var xPattern = (ushort) ((inBuf[inStart + 2] << 8) + inBuf[inStart + 3]);
        for (int round = 0; round < 12; round++)
        {
            // The key index is also XORed into the round output, which makes each of the 24 steps
            // use its own constant.
            xPattern ^= (ushort) (RoundFunction(key, keyIndex, pattern) ^ keyIndex);
            keyIndex += keyIndexIncrement;
            pattern ^= (ushort) (RoundFunction(key, keyIndex, xPattern) ^ keyIndex);
            keyIndex += keyIndexIncrement;
        }

        // The halves are written back in swapped order; this swap is what lets the same routine
        // with reversed indices invert an encrypted block.
        outBuf[outStart] = (byte) (xPattern >> 8);
        outBuf[outStart + 1] = (byte) xPattern;
        outBuf[outStart + 2] = (byte) (pattern >> 8);
        outBuf[outStart + 3] = (byte) pattern;
    }
}
