/*
 * Reads the version prefix of a saved string, and encrypts or decrypts strings with a 256-bit key
 * derived from a password in CBC mode. Encrypt and Decrypt derive the key the same way, so a round
 * trip needs the same password, salt and IV strings.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public class CSaveEncode
{
    public static int GetVersionCode(string s){
        // The text is split on the literal "###", so "3###data" gives ["3","data"] and returns 3.
        string[] splited = s.Split(new[] { @"###" }, StringSplitOptions.None);
        if (splited.Length == 1)
        {
            // With no marker the text counts as unversioned.
            return 0;
        }
        else if (splited.Length == 2)
        { 
            int versionID;
            if(int.TryParse(splited[0], out versionID)){

            }else{
                // A prefix that is not a number, such as "v2###data", yields 999.
                return 999;
            }
            return versionID;
        }else {
            // More than one marker, as in "1###a###b", is also treated as unversioned.
            return 0;
        }
    }


    public static string Encrypt(string plainText, string PasswordHash, string SaltKey, string VIKey)
    {
        if (plainText == null)
            plainText = string.Empty;
        byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        // Rfc2898DeriveBytes applies PBKDF2 to the password and the salt's ASCII bytes, and 256/8
        // asks it for a 32-byte key.
        byte[] key = new Rfc2898DeriveBytes(PasswordHash, System.Text.Encoding.ASCII.GetBytes(SaltKey)).GetBytes(256 / 8);
        // Zero padding fills the last block with NUL bytes, which Decrypt removes afterwards.
        var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };
        var encryptor = symmetricKey.CreateEncryptor(key, System.Text.Encoding.ASCII.GetBytes(VIKey));

        byte[] cipherTextBytes;

        using (var memoryStream = new MemoryStream())
        {
            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
            {
                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                cryptoStream.FlushFinalBlock();
                // ToArray is called after FlushFinalBlock so that the final padded block is
                // included.
                cipherTextBytes = memoryStream.ToArray();
                cryptoStream.Close();
            }
            memoryStream.Close();
        }
        return Convert.ToBase64String(cipherTextBytes);
    }

    public static string Decrypt(string encryptedText, string PasswordHash, string SaltKey, string VIKey)
    {
       string res = null;
        try
        {
            byte[] cipherTextBytes;
       
            // Text that is not valid Base64 throws here, and the catch turns that into null.
            cipherTextBytes = Convert.FromBase64String(encryptedText);
            

            byte[] key = new Rfc2898DeriveBytes(PasswordHash, System.Text.Encoding.ASCII.GetBytes(SaltKey)).GetBytes(256 / 8);
            // Padding is None, so decryption strips nothing, and the NUL trim below removes
            // Encrypt's zero fill.
            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.None };
            var decryptor = symmetricKey.CreateDecryptor(key, System.Text.Encoding.ASCII.GetBytes(VIKey));



            string plainText;
            using (var memoryStream = new MemoryStream(cipherTextBytes))
            {
                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                {
                    // Plaintext is never longer than the ciphertext, so this buffer is large
                    // enough.
                    byte[] plainTextBytes = new byte[cipherTextBytes.Length];
                    int decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                    memoryStream.Close();
                    cryptoStream.Close();

                    // Every trailing NUL is removed, including any that were part of the original
                    // text.
                    plainText = Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd("\0".ToCharArray());
                }
            }

            res = plainText;

        }
        catch (Exception)
        {
            // Any failure is reported as null instead of being thrown.
            return null;
        }
       return res;
    }

}
