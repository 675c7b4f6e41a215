/*
 * An exception that carries a GUID error id and a string-to-string data map. The id is either
 * given or newly generated. It is shown ahead of Message and is stored in and restored from
 * serialization info under one key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#nullable enable

[Serializable]
public class TrackedException : Exception
{
    private Guid errorId;
    private readonly Dictionary<string, string> data = new Dictionary<string, string>();

    public TrackedException(Guid id, string message, Exception innerException) : base(message, innerException) => SetErrorId(id);

    /// <summary>
    /// A new error id; the details follow the message on a line of their own.
    /// </summary>
    public TrackedException(string message, string details) : this(Guid.NewGuid(), message + Environment.NewLine + details, null)
    {
    }

    public TrackedException(string message, Exception innerException) : this(Guid.NewGuid(), message, innerException)
    {
    }

    // This constructor is needed for serialization.
    protected TrackedException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        if (info != null)
            SetErrorId(new Guid(info.GetString(StringTable.Get(-2074899496))));
    }

    public Guid GetErrorId()
    {
        return errorId;
    }

    protected void SetErrorId(Guid id)
    {
        errorId = id;
    }

    [Obsolete("Please use AddData method or ExceptionData property for adding data to the exception")]
    public override System.Collections.IDictionary Data
    {
        // Hands out the string map, so entries added through the non-generic IDictionary must be
        // strings or the Dictionary rejects them.
        get { return data; }
    }

    public IDictionary<string,string> GetDataEntries()
    {
        return data;
    }

    //Methods

    public void AddData(string name, string value, bool isObfuscated)
    {
        data[name] = isObfuscated ? ArgumentGuard.Obfuscate(value) : value;
    }

    public void AddData<T>(string name, T value, bool isObfuscated)
    {
        AddData(name, value.ToString(), isObfuscated);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue(StringTable.Get(-2074899496), GetErrorId().ToString());
        base.GetObjectData(info, context);
    }

    public override string Message
    {
        get
        {
            // The id is formatted and upper-cased, then joined to the base message.
            return GetErrorId().ToString(StringTable.Get(-2074899508)).ToUpper() + StringTable.Get(-2074899516) + base.Message;
        }
    }
}
