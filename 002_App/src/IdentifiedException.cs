/*
 * Exception that carries a Guid error id and a dictionary of string data. The id is either passed
 * in or generated, is put in upper case in front of Message, and is written to and read from
 * serialization under the same resolved key. The data dictionary is not serialized, so a
 * deserialized instance starts with it empty. Data and GetExtraData return the same dictionary
 * that AddData fills.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

[Serializable]
public class IdentifiedException : Exception
{
    private readonly Dictionary<string, string> data = new Dictionary<string, string>();
    private Guid errorId;
    public IdentifiedException(Guid errorId, String message, Exception innerException) : base(message, innerException)
    {
        this.SetErrorId(errorId);
    }
    /// <summary>
    /// Each call generates a new Guid, so two exceptions built this way have different ids.
    /// </summary>
    public IdentifiedException(String message, Exception innerException) : this(Guid.NewGuid(), message, innerException)
    {
    }
    /// <summary>
    /// When info is null, errorId stays Guid.Empty.
    /// </summary>
    protected IdentifiedException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        if(info != null)
        {
            this.SetErrorId(new Guid(info.GetString(StringResolver.GetString(1913267872))));
        }
    }
    public Guid GetErrorId()
    {
        return this.errorId;
    }
    protected void SetErrorId(Guid errorId)
    {
        this.errorId = errorId;
    }
    [Obsolete("Please use AddData method or ExceptionData property for adding data to the exception")]
    public override System.Collections.IDictionary Data { get { return this.data; } }
    public IDictionary<string, string> GetExtraData()
    {
        return this.data;
    }
    public void AddData(string key, string value, bool isSensitive)
    {
        // A repeated key overwrites the earlier value. Sensitive values are passed through
        // ArgumentGuard.Obfuscate before storage.
        this.data[key] = isSensitive == false ? value : ArgumentGuard.Obfuscate(value);
    }
    /// <summary>
    /// value.ToString() runs before anything is stored, so a null reference value throws
    /// NullReferenceException.
    /// </summary>
    public void AddFormattedData<T>(String key, T value, bool isSensitive)
    {
        this.AddData(key, value.ToString(), isSensitive);
    }
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(StringResolver.GetString(1913267872), this.GetErrorId().ToString());
        base.GetObjectData(info, context);
    }
    public override string Message
    {
        get
        {
            return this.GetErrorId().ToString(StringResolver.GetString(1913267892)).ToUpper() + StringResolver.GetString(1913267900) + base.Message;
        }
    }
}
