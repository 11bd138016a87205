/*
 * Protects strings with the Windows data protection API (ProtectedData), tied to the current user
 * and a fixed extra entropy array, and encodes the result as Base64. Encrypt passes the message
 * through a read-only SecureString before getting its UTF-16 bytes. Decrypt reverses the steps and
 * returns an empty string whenever unprotecting fails.
 */
using System;
using System.Security.Cryptography;
using System.Security;
using System.Text;
using System.Net.Sockets;
using System.Runtime.InteropServices;

internal static class SecretEncryptionClass
{
    private static string EncryptString(SecureString input)
	{
		// The bytes are UTF-16 (Encoding.Unicode), and the same encoding decodes them in
		// DecryptString. Only the same Windows user, passing the same SALT bytes, can unprotect
		// the output.
		byte[] encryptedData = ProtectedData.Protect(
			Encoding.Unicode.GetBytes(ToInsecureString(input)),
			SALT,
			DataProtectionScope.CurrentUser);
		return Convert.ToBase64String(encryptedData);
	}

    private static SecureString DecryptString(string encryptedData)
	{
		try
		{
			byte[] decryptedData = ProtectedData.Unprotect(
				Convert.FromBase64String(encryptedData),
				SALT,
				DataProtectionScope.CurrentUser);
			return ToSecureString(Encoding.Unicode.GetString(decryptedData));
		}
		catch
		{
			// Any failure gives an empty SecureString, which Decrypt turns into "". Failures
			// include bad Base64, data protected by another user, changed bytes and different
			// entropy.
			return new SecureString();
		}
	}

    private static SecureString ToSecureString(string input)
	{
		SecureString secure = new SecureString();
		foreach (char c in input)
		{
			secure.AppendChar(c);
		}
		// Read-only means no character can be appended once the copy is built.
		secure.MakeReadOnly();
		return secure;
	}

    private static string ToInsecureString(SecureString input)
    {
        string returnValue = string.Empty;
		IntPtr ptr = Marshal.SecureStringToBSTR(input);
		try
		{
			returnValue = Marshal.PtrToStringBSTR(ptr);
		}
		finally
		{
			// ZeroFreeBSTR clears the unmanaged copy before freeing it. Doing this in finally
			// means it runs even if the string conversion throws.
			Marshal.ZeroFreeBSTR(ptr);
		}
		return returnValue;
    }

    /******************************************************************/

    public static string Encrypt(string message)
    {
        return EncryptString(ToSecureString(message));
    }

    public static string Decrypt(string cipherText)
    {
        // An empty or failed decryption comes back as "", so an empty result cannot be told apart
        // from a failure.
        return ToInsecureString(DecryptString(cipherText));
    }

    //--------------------------------------------------------------

    private static byte[] SALT = Encoding.Unicode.GetBytes("ENTROPY_PLACEHOLDER");
}
