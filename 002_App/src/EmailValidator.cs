/*
 * Decides whether an email address is acceptable, first against a case-insensitive set of domains
 * and otherwise through a remote HTTP lookup. ValidateEmail checks the basic shape of the address
 * and returns early for a listed domain. For any other domain it sends one GET request through
 * RestSharp and maps either the reply or the service's error body to a ValidationResult. The
 * private nested types mirror the JSON the service returns: RestSharp fills the reply type and
 * Newtonsoft.Json fills the error type. The domain set is the only state shared across calls; it
 * is built once and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;

internal static class EmailValidator
{
    /// <summary>
    /// Built once, when the class is first used, and never changed afterwards. If any string lookup
    /// in TrustedDomains throws, the runtime wraps the exception in a TypeInitializationException
    /// and the class stays unusable for the rest of the process.
    /// </summary>
    private static readonly HashSet<string> _trustedDomains = TrustedDomains();

    private static HashSet<string> TrustedDomains()
    {
        // OrdinalIgnoreCase lets the lookup in ValidateEmail treat "Example.COM" and "example.com"
        // alike, and entries that resolve to the same text collapse into one.
        return new HashSet<string>(new[]
            {
                StringResolver.GetString(1913259236), StringResolver.GetString(1913259254), StringResolver.GetString(1913259136),
                StringResolver.GetString(1913259158), StringResolver.GetString(1913259179), StringResolver.GetString(1913259195),
                StringResolver.GetString(1913259333), StringResolver.GetString(1913259352), StringResolver.GetString(1913259375),
                StringResolver.GetString(1913259389), StringResolver.GetString(1913259281), StringResolver.GetString(1913259299),
                StringResolver.GetString(1913259310), StringResolver.GetString(1913259327), StringResolver.GetString(1913259465),
                StringResolver.GetString(1913259482), StringResolver.GetString(1913259502), StringResolver.GetString(1913259516),
                StringResolver.GetString(1913259404), StringResolver.GetString(1913259426), StringResolver.GetString(1913259442),
                StringResolver.GetString(1913258560), StringResolver.GetString(1913258576), StringResolver.GetString(1913258594),
                StringResolver.GetString(1913258611), StringResolver.GetString(1913258496), StringResolver.GetString(1913258519),
                StringResolver.GetString(1913258535), StringResolver.GetString(1913258551), StringResolver.GetString(1913258693),
                StringResolver.GetString(1913258710), StringResolver.GetString(1913258724), StringResolver.GetString(1913258740),
                StringResolver.GetString(1913258639), StringResolver.GetString(1913258658), StringResolver.GetString(1913258678),
                StringResolver.GetString(1913258816), StringResolver.GetString(1913258834), StringResolver.GetString(1913258850),
                StringResolver.GetString(1913258867), StringResolver.GetString(1913258754), StringResolver.GetString(1913258774),
                StringResolver.GetString(1913258788), StringResolver.GetString(1913258806), StringResolver.GetString(1913258954),
                StringResolver.GetString(1913258971), StringResolver.GetString(1913258990), StringResolver.GetString(1913258880),
                StringResolver.GetString(1913258905), StringResolver.GetString(1913258931), StringResolver.GetString(1913258050),
                StringResolver.GetString(1913258071), StringResolver.GetString(1913258080), StringResolver.GetString(1913258103),
                StringResolver.GetString(1913257985), StringResolver.GetString(1913258004), StringResolver.GetString(1913258024),
                StringResolver.GetString(1913258047), StringResolver.GetString(1913258195), StringResolver.GetString(1913258206),
                StringResolver.GetString(1913258223), StringResolver.GetString(1913258233), StringResolver.GetString(1913258116),
                StringResolver.GetString(1913258132), StringResolver.GetString(1913258154), StringResolver.GetString(1913258171),
                StringResolver.GetString(1913258308), StringResolver.GetString(1913258330), StringResolver.GetString(1913258344),
                StringResolver.GetString(1913258366), StringResolver.GetString(1913258252), StringResolver.GetString(1913258273),
                StringResolver.GetString(1913258294), StringResolver.GetString(1913258432), StringResolver.GetString(1913258450),
                StringResolver.GetString(1913258465), StringResolver.GetString(1913258487), StringResolver.GetString(1913258374),
                StringResolver.GetString(1913258384), StringResolver.GetString(1913258406), StringResolver.GetString(1913258423),
                StringResolver.GetString(1913265734), StringResolver.GetString(1913265750), StringResolver.GetString(1913265761),
                StringResolver.GetString(1913265772), StringResolver.GetString(1913265790), StringResolver.GetString(1913265672),
                StringResolver.GetString(1913265691), StringResolver.GetString(1913265706), StringResolver.GetString(1913265716),
                StringResolver.GetString(1913265860), StringResolver.GetString(1913265882), StringResolver.GetString(1913265893),
                StringResolver.GetString(1913265910), StringResolver.GetString(1913265798), StringResolver.GetString(1913265812),
                StringResolver.GetString(1913265835), StringResolver.GetString(1913265846), StringResolver.GetString(1913265989),
                StringResolver.GetString(1913266006), StringResolver.GetString(1913266016), StringResolver.GetString(1913266033),
                StringResolver.GetString(1913265922), StringResolver.GetString(1913265933), StringResolver.GetString(1913265950),
                StringResolver.GetString(1913265966), StringResolver.GetString(1913265976), StringResolver.GetString(1913266127),
                StringResolver.GetString(1913266143), StringResolver.GetString(1913266155), StringResolver.GetString(1913266165),
                StringResolver.GetString(1913266052), StringResolver.GetString(1913266070), StringResolver.GetString(1913266086),
                StringResolver.GetString(1913266097), StringResolver.GetString(1913265221), StringResolver.GetString(1913265236),
                StringResolver.GetString(1913265263), StringResolver.GetString(1913265277), StringResolver.GetString(1913265170),
                StringResolver.GetString(1913265188), StringResolver.GetString(1913265208), StringResolver.GetString(1913265357),
                StringResolver.GetString(1913265378), StringResolver.GetString(1913265392), StringResolver.GetString(1913265287),
                StringResolver.GetString(1913265306), StringResolver.GetString(1913265325), StringResolver.GetString(1913265474),
                StringResolver.GetString(1913265493), StringResolver.GetString(1913265512), StringResolver.GetString(1913265535),
                StringResolver.GetString(1913265422), StringResolver.GetString(1913265443), StringResolver.GetString(1913265459),
                StringResolver.GetString(1913265610), StringResolver.GetString(1913265621), StringResolver.GetString(1913265640),
                StringResolver.GetString(1913265656), StringResolver.GetString(1913265548)
            },
            StringComparer.OrdinalIgnoreCase
            );
    }

    /// <summary>
    /// Null, blank or wrongly split input returns an invalid result without a network call.
    /// Otherwise Message holds a resolved text for a listed domain, or the raw body of the
    /// service's reply whatever the outcome.
    /// </summary>
    public static ValidationResult ValidateEmail(string email)
    {
        // Catches null, "" and "   " before Split runs, because calling Split on null would throw.
        if (string.IsNullOrWhiteSpace(email))
            return new ValidationResult(false, StringResolver.GetString(1913265564));

        var splits = email.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
        if(splits.Length != 2) return new ValidationResult(false, StringResolver.GetString(1913265584));

        var name = splits[0];
        var domain = splits[1];

        // A listed domain is accepted with no request, and the part before it is not examined, so
        // any non-empty name in front of a listed domain is valid.
        if (_trustedDomains.Contains(domain)) return new ValidationResult(true, StringResolver.GetString(1913264723));

        // The parts are joined as typed; the client URL-encodes the value once when it adds the
        // parameter.
        var mailEncoded = name + StringResolver.GetString(1913264748) + domain;
        // A new client and a new request are built on every call, so nothing from the HTTP layer
        // is kept between calls.
        var client = new RestClient(StringResolver.GetString(1913264756));
        var request = new RestRequest(StringResolver.GetString(1913264662), Method.GET);
        request.AddParameter(StringResolver.GetString(1913264674), StringResolver.GetString(1913264689));
        request.AddParameter(StringResolver.GetString(1913264858), mailEncoded);
        // RestSharp's Execute<T> reports failures through the response instead of throwing. A
        // reply that does not map onto MailboxLayerReturnData leaves Data null or Email empty.
        var response = client.Execute<MailboxLayerReturnData>(request);

        // An error reply has no email field, so Email stays empty and the same body is read again
        // as MailboxLayerErrorData.
        if (response.Data == null || string.IsNullOrEmpty(response.Data.Email))
        {
            var errorObject = Newtonsoft.Json.JsonConvert.DeserializeObject<MailboxLayerErrorData>(response.Content);
            // Error codes 104 and 999 accept the address. Any other code, or a body without an
            // error object, rejects it, and both paths return the raw body as the message.
            if(errorObject?.Error != null && (errorObject.Error.Code == 104 || errorObject.Error.Code == 999)) return new ValidationResult(true, response.Content);
            return new ValidationResult(false, response.Content);
        }

        var data = response.Data;

        // Rejects the address when the format check fails, when it is disposable, or when the
        // score is below 0.15. For example, a well-formed, non-disposable reply with score 0.14 is
        // rejected, and one with 0.15 is accepted.
        if (!data.FormatValid || data.DisposableEmail || data.Score < 0.15) return new ValidationResult(false, response.Content);

        return new ValidationResult(true, response.Content);
    }

    #region MailBoxLayer

    /// <summary>
    /// Read only through JsonConvert, so the JsonProperty names decide the mapping. Changing the
    /// name on Error would leave it null and turn codes 104 and 999 into rejections.
    /// </summary>
    [DataContract(Namespace = "http://www.renneto.com/")]
    private sealed class MailboxLayerErrorData
    {
        [RestSharp.Deserializers.DeserializeAs(Name = "success")]
        [Newtonsoft.Json.JsonProperty("success")]
        [DataMember]
        public bool Success { get; set; }

        [RestSharp.Deserializers.DeserializeAs(Name = "error")]
        [DataMember]
        [Newtonsoft.Json.JsonProperty("error")]
        public ErrorInfo Error { get; set; }
    }

    /// <summary>
    /// Filled by Execute&lt;T&gt; through the DeserializeAs names. These properties carry no
    /// JsonProperty attributes, so Newtonsoft.Json would not map keys such as "format_valid" or
    /// "disposable" onto them.
    /// </summary>
    [DataContract(Namespace = "http://www.renneto.com/")]
    private sealed class MailboxLayerReturnData
    {
        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "email")]
        public string Email { get; set; }

        [RestSharp.Deserializers.DeserializeAs(Name = "did_you_mean")]
        [DataMember]
        public string DidYouMean { get; set; }

        [RestSharp.Deserializers.DeserializeAs(Name = "user")]
        [DataMember]
        public string User { get; set; }

        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "domain")]
        public string Domain { get; set; }

        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "format_valid")]
        public bool FormatValid { get; set; }

        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "mx_found")]
        public bool MxFound { get; set; }

        [RestSharp.Deserializers.DeserializeAs(Name = "smtp_check")]
        [DataMember]
        public bool SmtpCheck { get; set; }

        [RestSharp.Deserializers.DeserializeAs(Name = "catch_all")]
        [DataMember]
        public bool CatchAll { get; set; }

        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "role")]
        public bool Role { get; set; }

        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "disposable")]
        public bool DisposableEmail { get; set; }

        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "free")]
        public bool FreeEmail { get; set; }

        /// <summary>
        /// ValidateEmail compares this with 0.15. A reply with no score key leaves it at 0, which
        /// rejects the address.
        /// </summary>
        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "score")]
        public double Score { get; set; }
    }

    /// <summary>
    /// The outcome of one check. Both setters are private and run only in the constructor, so
    /// IsValid() and Message() return what ValidateEmail chose.
    /// </summary>
    public sealed class ValidationResult
    {
        private bool _isValid;
        private string _message;

        public ValidationResult(bool isValid, string message)
        {
            SetIsValid(isValid);
            SetMessage(message);
        }

        public bool IsValid()
        {
            return _isValid;
        }

        private void SetIsValid(bool isValid)
        {
            _isValid = isValid;
        }

        public string Message()
        {
            return _message;
        }

        private void SetMessage(string message)
        {
            _message = message;
        }
    }

    /// <summary>
    /// ValidateEmail compares Code with 104 and 999; ErrorType and Info are mapped but
    /// ValidateEmail does not consult them.
    /// </summary>
    private sealed class ErrorInfo
    {
        [Newtonsoft.Json.JsonProperty("code")]
        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "code")]
        public int Code { get; set; }

        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "type")]
        [Newtonsoft.Json.JsonProperty("type")]
        public string ErrorType { get; set; }

        [DataMember]
        [RestSharp.Deserializers.DeserializeAs(Name = "info")]
        [Newtonsoft.Json.JsonProperty("info")]
        public string Info { get; set; }
    }

    #endregion
}
