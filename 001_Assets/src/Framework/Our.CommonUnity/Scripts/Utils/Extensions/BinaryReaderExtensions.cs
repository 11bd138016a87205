/*
 * Reads the reader's underlying stream from its current position to the end into a new byte array,
 * by copying it through a temporary MemoryStream.
 */
using System.IO;


namespace Our
{
	public static class BinaryReaderExtensions
	{
		private const string TAG = "BinaryReaderExtensions: ";


		//******************************************
		/// <summary>Reads everything left in the reader's stream.</summary>
		public static byte[] ReadAllBytes(this BinaryReader reader)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				reader.BaseStream.CopyTo(memoryStream);
				return memoryStream.ToArray();
			}
		}
	}
}
