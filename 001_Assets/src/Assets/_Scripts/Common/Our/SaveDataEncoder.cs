/*
 * Scrambles save bytes with a rolling key and reverses it for three versions. Encoding uses the
 * key followed by the device identifier's bytes, so its output is tied to the device, and prefixes
 * the result with 'v', 'v' and version 2. Decoding reads that header to pick a routine. Version 2
 * uses the same device-bound key, version 1 uses the plain key, and version 0 handles anything
 * else.
 */
using UnityEngine;

namespace Our
{
	public class SaveDataEncoder
	{
		private const string TAG = "SaveDataEncoder: ";

		private const byte _VersionCode = 2;

		[SerializeField]
		private byte[] _EncodeKey;
		private int _EncodeKeyLength;

		private byte[] _UniqueEncodeKey;
		private int _UniqueEncodeKeyLength;

		public SaveDataEncoder(string encodeKey)
		{
			_EncodeKeyLength = encodeKey.Length;
			_EncodeKey = new byte[_EncodeKeyLength];

			string deviceId = SystemInfo.deviceUniqueIdentifier;
			_UniqueEncodeKeyLength = encodeKey.Length + deviceId.Length;
			_UniqueEncodeKey = new byte[_UniqueEncodeKeyLength];

			for (int i = 0; i < _EncodeKeyLength; ++i)
			{
				// Each char is cast to a byte, keeping only its low 8 bits.
				_EncodeKey[i] = (byte)encodeKey[i];
				_UniqueEncodeKey[i] = (byte)encodeKey[i];
			}

			for (int i = 0; i < deviceId.Length; ++i)
			{
				_UniqueEncodeKey[_EncodeKeyLength + i] = (byte)deviceId[i];
			}
		}

		public SaveDataEncoder(byte[] encodeKey)
		{
			_EncodeKey = encodeKey;
			string deviceId = SystemInfo.deviceUniqueIdentifier;
			_UniqueEncodeKeyLength = encodeKey.Length + deviceId.Length;
			_UniqueEncodeKey = new byte[_UniqueEncodeKeyLength];
			for (int i = 0; i < deviceId.Length; ++i)
			{
				_UniqueEncodeKey[_EncodeKeyLength + i] = (byte)deviceId[i];
			}
		}

		public byte[] EncodeSaveData(byte[] data)
		{
			byte[] encoded = new byte[data.Length];
			int keyIndex = 0;
			int prevByte = 0;

			for (int i = 0; i < data.Length; i++)
			{
				//Increment key index by alphabet position of current key character, encode too.
				int encodedByte = data[i];
				// Each step moves the key index by the current key byte plus the previous encoded
				// byte, then adds the new key byte mod 256. With key bytes 10, 20, 30 and a first
				// data byte of 250, the index goes from 0 to 1 and the output is (250 + 20) % 256
				// = 14.
				keyIndex = (keyIndex + _UniqueEncodeKey[keyIndex] + prevByte) % _UniqueEncodeKeyLength;
				encoded[i] = (byte)((encodedByte + _UniqueEncodeKey[keyIndex]) % 256);
				prevByte = encoded[i];
			}

			return EncodeVersion(encoded);
		}

		public byte[] DecodeSaveData(byte[] data)
		{
			byte versionCode;
			byte[] countData;
			GetDataAndVersionCode(data, out countData, out versionCode);

			if (versionCode == 1)
			{
				return DecodeSaveDataV01(countData);
			}
			else if (versionCode == 2)
				{
					return DecodeSaveDataV02(countData);
				}

			return DecodeSaveDataV00(countData);
		}

		private byte[] DecodeSaveDataV02(byte[] data)
		{
			byte[] decoded = new byte[data.Length];
			int keyIndex = 0;
			int prevByte = 0;

			for (int i = 0; i < data.Length; ++i)
			{
				//Increment key index by alphabet position of current key character, decode too.
				int encodedByte = data[i];
				keyIndex = (keyIndex + _UniqueEncodeKey[keyIndex] + prevByte) % _UniqueEncodeKeyLength;
				decoded[i] = (byte)((encodedByte - _UniqueEncodeKey[keyIndex]) % 256);
				// The chain is fed the encoded byte, as in EncodeSaveData, so both sides walk the
				// same key indices; in that example, 14 - 20 = -6 casts to byte 250.
				prevByte = encodedByte;
			}

			return decoded;
		}

		private byte[] DecodeSaveDataV01(byte[] data)
		{
			byte[] decoded = new byte[data.Length];
			int keyIndex = 0;
			int prevByte = 0;

			for (int i = 0; i < data.Length; ++i)
			{
				//Increment key index by alphabet position of current key character, decode too.
				int encodedByte = data[i];
				keyIndex = (keyIndex + _EncodeKey[keyIndex] + prevByte) % _EncodeKeyLength;
				decoded[i] = (byte)((encodedByte - _EncodeKey[keyIndex]) % 256);
				prevByte = encodedByte;
			}

			return decoded;
		}

		public byte[] DecodeSaveDataV00(byte[] data)
		{
			byte[] decoded = new byte[data.Length];
			int keyIndex = 0;

			for (int i = 0; i < data.Length; ++i)
			{
				//Increment key index by alphabet position of current key character, decode too.
				int encodedByte = data[i];
				// Version 0 has no previous-byte term, so the index depends on the key alone.
				keyIndex = (keyIndex + _EncodeKey[keyIndex]) % _EncodeKeyLength;
				decoded[i] = (byte)((encodedByte - _EncodeKey[keyIndex]) % 256);
			}

			return decoded;
		}

		private byte[] EncodeVersion(byte[] saveData)
		{
			byte[] data = new byte[saveData.Length + 3];
			saveData.CopyTo(data, 3);

			data[0] = (byte)'v';
			data[1] = (byte)'v';
			data[2] = _VersionCode;

			return data;
		}

		private void GetDataAndVersionCode(byte[] data, out byte[] saveData, out byte versionCode)
		{
			// Input needs at least three bytes, and the first three are removed in both branches.
			if (data[0] == 'v' && data[1] == 'v')
			{
				//Versioned save, get version from it
				versionCode = data[2];
			}
			else
			{
				//old type save, set to version 0
				versionCode = 0;
			}

			saveData = new byte[data.Length - 3];
			System.Array.Copy(data, 3, saveData, 0, saveData.Length);
		}
	}
}
