/*
 * String helpers for saves: a per-character XOR, encryption handed to CSaveEncode, and UTF-8 GZip
 * with its reverse.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

public static class CStringExtension
{
	public static string X(this string s, char key)
	{
		if (s == null) return null;
		char[] cs = s.ToCharArray();
		for (int i = 0; i < cs.Length; i++) {
			// XOR with the same key twice restores the text, e.g. 'A' (65) with key 3 gives 'B'
			// (66) and back again.
			cs[i] = (char)(cs[i] ^ key);
		}
		return new string(cs);
	}

	public static string Encrypt(this string s, string PasswordHash, string SaltKey, string VIKey)
	{
		return CSaveEncode.Encrypt(s, PasswordHash, SaltKey, VIKey);
	}

	public static string Decrypt(this string s, string PasswordHash, string SaltKey, string VIKey)
	{
		return CSaveEncode.Decrypt(s, PasswordHash, SaltKey, VIKey);
	}

	public static byte[] Zip(this string s)
	{
		using (MemoryStream ms = new MemoryStream()) {
			using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress)) {
				byte[] bs = Encoding.UTF8.GetBytes(s);
				gz.Write(bs, 0, bs.Length);
			}
			// Read only after the inner using has closed the GZip stream, which writes its last
			// bytes.
			return ms.ToArray();
		}
	}

	public static string Unzip(byte[] bytes)
	{
		using (GZipStream gz = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress)) {
			using (StreamReader sr = new StreamReader(gz, Encoding.UTF8)) {
				return sr.ReadToEnd();
			}
		}
	}
}
