/*
 * Stores values as UTF-8 JSON text and passes the bytes through SecureStorage on every read and
 * write. It also gives an MD5 digest of a value's ProtoArrayConverter byte form. SaveToFile makes
 * the parent directory first, and LoadFromFile deserializes whatever text ReadText decodes.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class HashedFileStore
{
	public static T LoadFromFile<T>(string path)
	{
		ArgumentGuard.NotNullOrEmpty(path, "Json path cannot be null or empty.");
		return JsonHelper.Deserialize<T>(HashedFileStore.ReadText(path));
	}
	public static void SaveToFile<T>(this T value, string path)
	{
		ArgumentGuard.NotNullOrEmpty(path, "Json path cannot be null or empty.");
		string directory = Path.GetDirectoryName(path);
		// Path.GetDirectoryName returns null for a root path, so directory creation is skipped in
		// that case.
		if (directory != null && !Directory.Exists(directory))
		{
			Directory.CreateDirectory(directory);
		}
		HashedFileStore.WriteText(path, JsonHelper.Serialize(value, false));
	}
	public static string ComputeHashHex<T>(this T value)
	{
		return ArgumentGuard.ToHexString(value.ComputeHash());
	}
	public static byte[] ComputeHash<T>(this T value)
	{
		// The digest covers the ProtoArrayConverter bytes, not the JSON that SaveToFile writes, so
		// the two forms are hashed independently.
		return HashedFileStore.Hasher.ComputeHash(ProtoArrayConverter.ToBytes(value));
	}
	private static readonly MD5Cng Hasher = new System.Security.Cryptography.MD5Cng();
	private static void WriteText(string path, string text)
	{
		SecureStorage.SaveBytes(path, Encoding.UTF8.GetBytes(text));
	}
	private static string ReadText(string path)
	{
		byte[] bytes = SecureStorage.ProtectAssembly(path, null);
		return Encoding.UTF8.GetString(bytes);
	}
}
