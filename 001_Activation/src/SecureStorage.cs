/*
 * Offers file helpers. TryCreateTempFile checks whether a file can be created beside a path, and
 * SaveObject writes a value as protobuf bytes wrapped in a VersionedPayload. The remaining methods
 * each forward to ResourceProvider.Cd() with a fixed string key and an object array of arguments,
 * casting whatever comes back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

using ProtoBuf;

internal static class SecureStorage
{
    /// <summary>
    /// Four names from StringTable; HashSet&lt;string&gt; compares case-sensitively by default, and
    /// equal entries would collapse into one.
    /// </summary>
    private static readonly HashSet<string> ReservedNames = new HashSet<string>
    {
        StringTable.Get(-2074886502),
        StringTable.Get(-2074886475),
        StringTable.Get(-2074886592),
        StringTable.Get(-2074886629)
    };

    /// <summary>
    /// Creates a randomly named file in the directory of path, and DeleteOnClose removes it when
    /// the using block disposes it. Any failure, including a path with no directory part, where
    /// GetDirectoryName returns null and Path.Combine throws, gives false, or is rethrown when
    /// throwOnError is set.
    /// </summary>
    public static bool TryCreateTempFile(string path, bool throwOnError)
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
                throw;

            return false;
        }
    }

    /// <summary>
    /// Serializes twice: first the value, then those bytes inside a payload tagged version 1.
    /// WriteAllBytes replaces any existing file.
    /// </summary>
    public static void SaveObject<T>(string path, T value)
    {
        VersionedPayload payload = new VersionedPayload(1, ProtoArrayConverter.ToBytes(value));
        File.WriteAllBytes(path, ProtoArrayConverter.ToBytes(payload));
    }

    public static void SaveBytes(string path, byte[] data)
    {
        SaveBytesCore(path, data);
    }

    public static byte[] ProtectAssembly(string path, Assembly assembly)
    {
        return ProtectAssemblyCore(path, assembly);
    }

    private static RSACryptoServiceProvider CreateRsaProvider()
    {
        return (RSACryptoServiceProvider)ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "QG^\"nP*:ui", null);
    }

    private static RijndaelManaged CreateRijndael(byte[] key, byte[] iv)
    {
        return (RijndaelManaged)ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "QN+^bP*:ui", 
            new object[2]
            {
                key,
                iv
            });
    }
    
    private static void SaveBytesCore(string path, byte[] data)
    {
        ResourceProvider.Cd().a(ResourceProvider.Dd(), "QMuo0P*:ui",  new object[2]
        {
            path,
            data
        });
    }

    private static byte[] ProtectAssemblyCore(string path, Assembly assembly)
    {
        return (byte[])ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "Q3Fa_P*:ui", 
            new object[2]
            {
                path,
                assembly
            });
    }

    /// <summary>
    /// Passes data inside an argument array so the callee can put a new array in its slot; the
    /// finally copies that slot back into the ref parameter even when the call throws.
    /// </summary>
    private static int TransformInPlace(ref byte[] data)
    {
        object[] memberArgs = new object[1]
        {
                data
        };
        try
        {
            return (int)ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "QI;[rP*:ui",  memberArgs);
        }
        finally
        {
            data = (byte[])memberArgs[0];
        }
    }

    private static byte[] FirstTransform(byte[] data)
    {
        return (byte[])ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "Q@k]mP*:ui", 
            new object[1]
            {
                data
            });
    }

    private static byte[] SecondTransform(byte[] data)
    {
        return (byte[])ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "QDoY)P*:ui", 
            new object[1]
            {
                data
            });
    }

    private static RijndaelManaged CreateDefaultRijndael()
    {
        return (RijndaelManaged)ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "QA3)<P*:ui", null);
    }

    private static byte[] ThirdTransform(byte[] data)
    {
        return (byte[])ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "QKNmcP*:ui", 
            new object[1]
            {
                data
            });
    }

    private static byte[] FourthTransform(byte[] data)
    {
        return (byte[])ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "QF_s=P*:ui", 
            new object[1]
            {
                data
            });
    }

    private static byte[] TransformWithCount(byte[] data, int count)
    {
        return (byte[])ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "Q=manP*:ui", 
            new object[2]
            {
                data,
                count
            });
    }

    private static byte[] FifthTransform(byte[] data)
    {
        return (byte[])ResourceProvider.Cd().ajm(ResourceProvider.Dd(), "QBne@P*:ui", 
            new object[1]
            {
                data
            });
    }

    /// <summary>
    /// SkipConstructor lets protobuf-net build instances without running the constructor, and it
    /// still fills the private setters from tags 1 and 2; changing those tags stops existing files
    /// from reading back.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    private sealed class VersionedPayload
    {
        public VersionedPayload(int version, byte[] payload)
        {
            this.Version = version;
            this.Payload = payload;
        }

        [ProtoMember(1)]
        public int Version { get; private set; }

        [ProtoMember(2)]
        public byte[] Payload { get; private set; }
    }
}
