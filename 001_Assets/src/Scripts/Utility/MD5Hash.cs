using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Our
{
	public static class MD5Hash
	{
		private const string TAG = "MD5Hash: ";
		
		
		/// <summary>
		/// Normalises line ends only where the newline is "\r\n". The byte overload hashes raw
		/// bytes.
		/// </summary>
		public static string Compute(string input)
		{
			if (Environment.NewLine == "\r\n") { // to be backward compatible on windows and osx, otherwise hashes are different for \n and \r\n
				input = input.Replace("\r\n", "\n");
			}
        
			// Use input string to calculate MD5 hash
			return Compute(Encoding.UTF8.GetBytes(input));
		}

		public static string Compute(byte[] input)
		{
			// compute hash from the bytes
			MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
			byte[] hashBytes = provider.ComputeHash(input);
         
			// and then convert hash bytes to string, format with lowercase and removing dashes
			StringBuilder sb = new StringBuilder();
			// 16 hash bytes become 32 lowercase hex characters.
			for (var c= 0; c < hashBytes.Length; ++c) {
				sb.Append(hashBytes[c].ToString("x2"));
			}
			return sb.ToString();
		}
		
		public static bool Verify(string input, string hash)
		{
			// Goes through the string overload, so line-end normalisation applies here too.
			string inputHash = Compute(input);

			// Case-insensitive, so uppercase hex hashes also verify.
			StringComparer comparer = StringComparer.OrdinalIgnoreCase;
			if (comparer.Compare(inputHash, hash) == 0) {
				return true;
			} 
			return false;
		}
	}
}
