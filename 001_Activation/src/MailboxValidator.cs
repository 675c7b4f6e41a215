/*
 * Decides whether an email address is acceptable and returns a verdict with a message. Addresses
 * are screened locally first. Blank input, and anything that does not split into exactly two parts
 * around '@', is rejected. A domain found in a fixed case-insensitive set is accepted at once. Any
 * other address goes to a remote validation service over HTTP, and its JSON reply is read either
 * as a result, judged on format, disposability and score, or as an error, judged by its code. The
 * nested data classes only mirror the reply's shape for deserialization.
 */
using RenneTo.MusicEditor.Core;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

internal static class MailboxValidator
{
	/// <summary>
	/// Built once, when the type is first used, and shared by every call. Membership here is the
	/// only way an address is accepted without a network request.
	/// </summary>
	private static readonly HashSet<string> knownDomains = CreateKnownDomains();

	private static HashSet<string> CreateKnownDomains()
	{
		// The 140 strings from the string table become the set. The OrdinalIgnoreCase comparer
		// makes lookups ignore letter case, so a domain typed in capitals still matches its entry.
		return new HashSet<string>(new string[140]
		{
			StringTable.Get(-2074891748), StringTable.Get(-2074891766), StringTable.Get(-2074891720), StringTable.Get(-2074891734), StringTable.Get(-2074890787), StringTable.Get(-2074890803), StringTable.Get(-2074890757), StringTable.Get(-2074890784), StringTable.Get(-2074890863), StringTable.Get(-2074890877), StringTable.Get(-2074890825), StringTable.Get(-2074890843), StringTable.Get(-2074890926), StringTable.Get(-2074890943), StringTable.Get(-2074890881), StringTable.Get(-2074890898),
			StringTable.Get(-2074890990), StringTable.Get(-2074891004), StringTable.Get(-2074890956), StringTable.Get(-2074890970), StringTable.Get(-2074891050), StringTable.Get(-2074891016), StringTable.Get(-2074891032), StringTable.Get(-2074891034), StringTable.Get(-2074891115), StringTable.Get(-2074891080), StringTable.Get(-2074891095), StringTable.Get(-2074891175), StringTable.Get(-2074891191), StringTable.Get(-2074891141), StringTable.Get(-2074891158), StringTable.Get(-2074891236),
			StringTable.Get(-2074891252), StringTable.Get(-2074891215), StringTable.Get(-2074891226), StringTable.Get(-2074890294), StringTable.Get(-2074890248), StringTable.Get(-2074890250), StringTable.Get(-2074890266), StringTable.Get(-2074890347), StringTable.Get(-2074890362), StringTable.Get(-2074890326), StringTable.Get(-2074890404), StringTable.Get(-2074890422), StringTable.Get(-2074890370), StringTable.Get(-2074890387), StringTable.Get(-2074890478), StringTable.Get(-2074890440),
			StringTable.Get(-2074890449), StringTable.Get(-2074890539), StringTable.Get(-2074890554), StringTable.Get(-2074890519), StringTable.Get(-2074890600), StringTable.Get(-2074890615), StringTable.Get(-2074890617), StringTable.Get(-2074890580), StringTable.Get(-2074890672), StringTable.Get(-2074890687), StringTable.Get(-2074890635), StringTable.Get(-2074890654), StringTable.Get(-2074890735), StringTable.Get(-2074890737), StringTable.Get(-2074890692), StringTable.Get(-2074890708),
			StringTable.Get(-2074889762), StringTable.Get(-2074889779), StringTable.Get(-2074889732), StringTable.Get(-2074889746), StringTable.Get(-2074889840), StringTable.Get(-2074889854), StringTable.Get(-2074889804), StringTable.Get(-2074889817), StringTable.Get(-2074889910), StringTable.Get(-2074889864), StringTable.Get(-2074889866), StringTable.Get(-2074889881), StringTable.Get(-2074889975), StringTable.Get(-2074889926), StringTable.Get(-2074889944), StringTable.Get(-2074890022),
			StringTable.Get(-2074890039), StringTable.Get(-2074889990), StringTable.Get(-2074890006), StringTable.Get(-2074890009), StringTable.Get(-2074890092), StringTable.Get(-2074890110), StringTable.Get(-2074890064), StringTable.Get(-2074890067), StringTable.Get(-2074890146), StringTable.Get(-2074890164), StringTable.Get(-2074890116), StringTable.Get(-2074890130), StringTable.Get(-2074890213), StringTable.Get(-2074890230), StringTable.Get(-2074890182), StringTable.Get(-2074890196),
			StringTable.Get(-2074889251), StringTable.Get(-2074889270), StringTable.Get(-2074889221), StringTable.Get(-2074889238), StringTable.Get(-2074889320), StringTable.Get(-2074889321), StringTable.Get(-2074889338), StringTable.Get(-2074889293), StringTable.Get(-2074889310), StringTable.Get(-2074889390), StringTable.Get(-2074889408), StringTable.Get(-2074889359), StringTable.Get(-2074889375), StringTable.Get(-2074889443), StringTable.Get(-2074889461), StringTable.Get(-2074889412),
			StringTable.Get(-2074889430), StringTable.Get(-2074889510), StringTable.Get(-2074889513), StringTable.Get(-2074889477), StringTable.Get(-2074889492), StringTable.Get(-2074889583), StringTable.Get(-2074889597), StringTable.Get(-2074889546), StringTable.Get(-2074889636), StringTable.Get(-2074889664), StringTable.Get(-2074889613), StringTable.Get(-2074889626), StringTable.Get(-2074889720), StringTable.Get(-2074889671), StringTable.Get(-2074889682), StringTable.Get(-2074888749),
			StringTable.Get(-2074888762), StringTable.Get(-2074888725), StringTable.Get(-2074888816), StringTable.Get(-2074888831), StringTable.Get(-2074888782), StringTable.Get(-2074888795), StringTable.Get(-2074888875), StringTable.Get(-2074888834), StringTable.Get(-2074888853), StringTable.Get(-2074888944), StringTable.Get(-2074888960), StringTable.Get(-2074888908)
		}, StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// The message is a fixed table string for the local outcomes and the raw response body for
	/// every outcome that reached the service. On that path the HTTP call is synchronous, so the
	/// caller waits for the reply.
	/// </summary>
	public static ValidationResult Validate(string email)
	{
		// Checked first so that Split is never called on null; a string of only spaces is rejected
		// here too.
		if (string.IsNullOrWhiteSpace(email))
		{
			return new ValidationResult(false, StringTable.Get(-2074888924));
		}
		// RemoveEmptyEntries drops empty pieces, so "a@@b" yields ["a","b"] and passes as two
		// parts. "@b" yields only ["b"] and "a@b@c" yields three pieces, and the length check
		// below rejects both.
		string[] parts = email.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length != 2)
		{
			return new ValidationResult(false, StringTable.Get(-2074889016));
		}
		string localPart = parts[0];
		// The domain is used exactly as split, with no trimming, so a trailing space keeps it out
		// of the known set and sends the address to the service.
		string domain = parts[1];
		// A match returns before any request is built, so known domains never depend on the
		// network.
		if (knownDomains.Contains(domain))
		{
			return new ValidationResult(true, StringTable.Get(-2074888971));
		}
		// The parts are joined as typed; the client URL-encodes the value once when it adds the
		// parameter.
		string resource = localPart + StringTable.Get(-2074889068) + domain;
		// Both parameters go on a GET request. The second carries the address rebuilt from the
		// split parts rather than the original input.
		RestRequest restRequest = new RestRequest(StringTable.Get(-2074889046), Method.GET);
		restRequest.AddParameter(StringTable.Get(-2074889050), StringTable.Get(-2074889129));
		restRequest.AddParameter(StringTable.Get(-2074889106), resource);
		// A new client is made for each call. RestSharp fills Data with its own deserializer,
		// which maps the body through the DeserializeAs names on the result class.
		IRestResponse<MailboxLayerReturnData> response = new RestClient(StringTable.Get(-2074889076)).Execute<MailboxLayerReturnData>(restRequest);
		// No data or an empty Email means the body is not a result, so the raw content is read
		// again as error data.
		if (response.Data == null || string.IsNullOrEmpty(response.Data.Email))
		{
			// The body is parsed again with Json.NET, which maps through the JsonProperty names on
			// the error classes. A body that yields no object leaves errorData null and falls to
			// the rejection below.
			MailboxLayerErrorData errorData = JsonConvert.DeserializeObject<MailboxLayerErrorData>(response.Content);
			// Only codes 104 and 999 accept the address; any other error code, or an error that
			// cannot be read, rejects it. Either way the raw response becomes the message.
			if (errorData?.Error != null && (errorData.Error.Code == 104 || errorData.Error.Code == 999))
			{
				return new ValidationResult(true, response.Content);
			}
			return new ValidationResult(false, response.Content);
		}
		MailboxLayerReturnData data = response.Data;
		// Any one of three tests rejects: an invalid format, a disposable address, or a score
		// under 0.15. A score of exactly 0.15 passes and 0.14 fails. Fields such as MxFound and
		// SmtpCheck are filled in but not consulted.
		if (!data.FormatValid || data.DisposableEmail || data.Score < 0.15)
		{
			return new ValidationResult(false, response.Content);
		}
		return new ValidationResult(true, response.Content);
	}

	/// <summary>
	/// Shape of the service's error reply. Each property has both a RestSharp DeserializeAs name
	/// and a Json.NET JsonProperty name, but Validate reads it only through Json.NET and looks only
	/// at Error.
	/// </summary>
	[DataContract(Namespace = "http://schemas.musiceditor.example/")]
	private sealed class MailboxLayerErrorData
	{
		private bool success;

		private ErrorDetail error;

		[DeserializeAs(Name = "success")]
		[DataMember]
		[JsonProperty("success")]
		public bool Success
		{
			get
			{
				return success;
			}
			set
			{
				success = value;
			}
		}

		[DeserializeAs(Name = "error")]
		[DataMember]
		[JsonProperty("error")]
		public ErrorDetail Error
		{
			get
			{
				return error;
			}
			set
			{
				error = value;
			}
		}
	}

	/// <summary>
	/// Shape of a successful reply, mapped by RestSharp through the DeserializeAs names; it has no
	/// JsonProperty attributes. Validate treats a non-empty Email as the sign that the body is a
	/// result.
	/// </summary>
	[DataContract(Namespace = "http://schemas.musiceditor.example/")]
	private sealed class MailboxLayerReturnData
	{
		private string email;

		private string didYouMean;

		private string user;

		private string domain;

		private bool formatValid;

		private bool mxFound;

		private bool smtpCheck;

		private bool catchAll;

		private bool role;

		private bool disposableEmail;

		private bool freeEmail;

		private double score;

		[DataMember]
		[DeserializeAs(Name = "email")]
		public string Email
		{
			get
			{
				return email;
			}
			set
			{
				email = value;
			}
		}

		[DataMember]
		[DeserializeAs(Name = "did_you_mean")]
		public string DidYouMean
		{
			get
			{
				return didYouMean;
			}
			set
			{
				didYouMean = value;
			}
		}

		[DataMember]
		[DeserializeAs(Name = "user")]
		public string User
		{
			get
			{
				return user;
			}
			set
			{
				user = value;
			}
		}

		[DataMember]
		[DeserializeAs(Name = "domain")]
		public string Domain
		{
			get
			{
				return domain;
			}
			set
			{
				domain = value;
			}
		}

		[DataMember]
		[DeserializeAs(Name = "format_valid")]
		public bool FormatValid
		{
			get
			{
				return formatValid;
			}
			set
			{
				formatValid = value;
			}
		}

		[DataMember]
		[DeserializeAs(Name = "mx_found")]
		public bool MxFound
		{
			get
			{
				return mxFound;
			}
			set
			{
				mxFound = value;
			}
		}

		[DataMember]
		[DeserializeAs(Name = "smtp_check")]
		public bool SmtpCheck
		{
			get
			{
				return smtpCheck;
			}
			set
			{
				smtpCheck = value;
			}
		}

		[DataMember]
		[DeserializeAs(Name = "catch_all")]
		public bool CatchAll
		{
			get
			{
				return catchAll;
			}
			set
			{
				catchAll = value;
			}
		}

		[DataMember]
		[DeserializeAs(Name = "role")]
		public bool Role
		{
			get
			{
				return role;
			}
			set
			{
				role = value;
			}
		}

		/// <summary>
		/// The JSON key is "disposable", not the property name. This flag alone is enough to reject
		/// the address.
		/// </summary>
		[DataMember]
		[DeserializeAs(Name = "disposable")]
		public bool DisposableEmail
		{
			get
			{
				return disposableEmail;
			}
			set
			{
				disposableEmail = value;
			}
		}

		[DataMember]
		[DeserializeAs(Name = "free")]
		public bool FreeEmail
		{
			get
			{
				return freeEmail;
			}
			set
			{
				freeEmail = value;
			}
		}

		[DeserializeAs(Name = "score")]
		[DataMember]
		public double Score
		{
			get
			{
				return score;
			}
			set
			{
				score = value;
			}
		}
	}

	/// <summary>
	/// Both values are fixed by the constructor and the setters are private, so a result cannot
	/// change after Validate returns it.
	/// </summary>
	public sealed class ValidationResult
	{
		private bool isValid;

		private string message;

		public ValidationResult(bool isValid, string message)
		{
			this.SetIsValid(isValid);
			this.SetMessage(message);
		}

		public bool IsValid()
		{
			return isValid;
		}

		private void SetIsValid(bool value)
		{
			isValid = value;
		}

		public string Message()
		{
			return message;
		}

		private void SetMessage(string value)
		{
			message = value;
		}
	}

	/// <summary>
	/// Error code and details inside an error reply. Validate tests only Code, against 104 and 999;
	/// Type and Info are filled in but not read.
	/// </summary>
	private sealed class ErrorDetail
	{
		private int code;

		private string type;

		private string info;

		[DeserializeAs(Name = "code")]
		[JsonProperty("code")]
		[DataMember]
		public int Code
		{
			get
			{
				return code;
			}
			set
			{
				code = value;
			}
		}

		[DeserializeAs(Name = "type")]
		[JsonProperty("type")]
		[DataMember]
		public string Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		[DeserializeAs(Name = "info")]
		[JsonProperty("info")]
		[DataMember]
		public string Info
		{
			get
			{
				return info;
			}
			set
			{
				info = value;
			}
		}
	}
}
