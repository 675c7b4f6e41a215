/*
 * Static helpers for writing and reading protected data. SaveObject stores a protobuf payload
 * wrapped in a versioned envelope, and IsPathWritable probes a directory. The remaining methods
 * pack their arguments into an object array, hand it with a fixed string key to the runner taken
 * from ResourceLocator, and cast whatever comes back. The runner and stream are fetched from
 * ResourceLocator again on every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using ProtoBuf;

internal static class ProtectedAssemblyLoader
{
    /// <summary>
    /// Four names resolved through StringResolver when the type is first initialized.
    /// </summary>
    private static readonly HashSet<string> reservedNames = new HashSet<string>
    {
        StringResolver.GetString(1913262182),
        StringResolver.GetString(1913262099),
        StringResolver.GetString(1913262136),
        StringResolver.GetString(1913262309)
    };

    /// <summary>
    /// Writability is tested by actually creating a randomly named file in the target directory;
    /// DeleteOnClose removes it once the using block ends, so nothing is left behind on success.
    /// </summary>
    public static bool IsPathWritable(string path, bool throwOnError)
    {
        try
        {
            using (File.Create(Path.Combine(Path.GetDirectoryName(path), Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
            {
            }
            return true;
        }
        catch
        {
            if (throwOnError)
            {
                throw;
            }
            return false;
        }
    }

    /// <summary>
    /// Two protobuf layers: the value is serialized first, then wrapped as Payload with Version 1,
    /// and the envelope is serialized again; File.WriteAllBytes replaces any existing file.
    /// </summary>
    public static void SaveObject<T>(string path, T value)
    {
        PayloadEnvelope envelope = new PayloadEnvelope(1, ProtoArrayConverter.ToBytes<T>(value));
        File.WriteAllBytes(path, ProtoArrayConverter.ToBytes<PayloadEnvelope>(envelope));
    }

    public static void SaveBytes(string path, byte[] data)
    {
        WriteProtectedBytes(path, data);
    }

    public static byte[] ProtectAssembly(string path, Assembly assembly)
    {
        return ReadProtectedAssembly(path, assembly);
    }

    private static RSACryptoServiceProvider CreateRsaProvider()
    {
        // The cast throws InvalidCastException if the runner returns another type; the same holds
        // for each wrapper below.
        return (RSACryptoServiceProvider)ResourceLocator.nc().vo(ResourceLocator.oc(), "Q8,Y0P*:ui", (object[])null);
    }

    private static RijndaelManaged CreateRijndael(byte[] key, byte[] iv)
    {
        object[] args = new object[2];
        args[0] = key;
        args[1] = iv;
        return (RijndaelManaged)ResourceLocator.nc().vo(ResourceLocator.oc(), "QAMr5P*:ui", args);
    }

    private static void WriteProtectedBytes(string path, byte[] data)
    {
        object[] args = new object[2];
        args[0] = path;
        args[1] = data;
        IRunner runner = ResourceLocator.nc();
        Stream stream = ResourceLocator.oc();
        runner.a(stream, "QE6+3P*:ui", args);
    }

    private static byte[] ReadProtectedAssembly(string path, Assembly assembly)
    {
        object[] args = new object[2];
        args[0] = path;
        args[1] = assembly;
        return (byte[])ResourceLocator.nc().vo(ResourceLocator.oc(), "Q8uC=P*:ui", args);
    }

    /// <summary>
    /// The finally block copies args[0] back into data even when the call throws, so a replacement
    /// array placed there by the runner reaches the caller.
    /// </summary>
    private static int ProcessInPlace(ref byte[] data)
    {
        object[] args = new object[1];
        args[0] = data;
        IRunner runner = ResourceLocator.nc();
        Stream stream = ResourceLocator.oc();
        try
        {
            return (int)runner.vo(stream, "", args);
        }
        finally
        {
            data = (byte[])args[0];
        }
    }

    private static byte[] Encode(byte[] data)
    {
        object[] args = new object[1];
        args[0] = data;
        return (byte[])ResourceLocator.nc().vo(ResourceLocator.oc(), "QAq>uP*:ui", args);
    }

    private static byte[] Decode(byte[] data)
    {
        object[] args = new object[1];
        args[0] = data;
        return (byte[])ResourceLocator.nc().vo(ResourceLocator.oc(), "QJ[7YP*:ui", args);
    }

    private static RijndaelManaged CreateDefaultRijndael()
    {
        return (RijndaelManaged)ResourceLocator.nc().vo(ResourceLocator.oc(), "Q9i3LP*:ui", (object[])null);
    }

    private static byte[] Encrypt(byte[] data)
    {
        object[] args = new object[1];
        args[0] = data;
        return (byte[])ResourceLocator.nc().vo(ResourceLocator.oc(), "QMlZ*P*:ui", args);
    }

    private static byte[] Decrypt(byte[] data)
    {
        object[] args = new object[1];
        args[0] = data;
        return (byte[])ResourceLocator.nc().vo(ResourceLocator.oc(), "Q2n.SP*:ui", args);
    }

    private static byte[] Transform(byte[] data, int count)
    {
        object[] args = new object[2];
        args[0] = data;
        args[1] = count;
        return (byte[])ResourceLocator.nc().vo(ResourceLocator.oc(), "QIMgtP*:ui", args);
    }

    private static byte[] ComputeDigest(byte[] data)
    {
        object[] args = new object[1];
        args[0] = data;
        return (byte[])ResourceLocator.nc().vo(ResourceLocator.oc(), "QK5?:P*:ui", args);
    }

    /// <summary>
    /// SkipConstructor makes protobuf-net build instances without running the constructor and fill
    /// them through the private setters; member numbers 1 and 2 are the wire format, so renumbering
    /// them stops existing files from reading back.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    private sealed class PayloadEnvelope
    {
        private int version;
        private byte[] payload;

        public PayloadEnvelope(int version, byte[] payload)
        {
            Version = version;
            Payload = payload;
        }

        [ProtoMember(1)]
        public int Version
        {
            get
            {
                return version;
            }
            private set
            {
                version = value;
            }
        }

        [ProtoMember(2)]
        public byte[] Payload
        {
            get
            {
                return payload;
            }
            private set
            {
                payload = value;
            }
        }
    }
}
