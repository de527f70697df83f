/*
 * Wraps streams in Rijndael encryption or decryption using one static key and IV, so data written
 * through encrypt can be read back through decrypt. Callers must close the write stream so the
 * final padded block reaches the underlying stream.
 */
using System.IO;
using System.Security.Cryptography;

namespace Communicator2
{
	public class Crypt
	{
		private static SymmetricAlgorithm cryptoAlgo = SymmetricAlgorithm.Create("Rijndael");
		private static byte[] key = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
		private static byte[] iv = new byte[] {0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00};
		public static Stream encrypt(Stream outStream)
		{
			// Each call creates a new transform, so separate streams keep no shared cipher state.
			ICryptoTransform ct = cryptoAlgo.CreateEncryptor(key, iv); 
			return new CryptoStream(outStream, ct, CryptoStreamMode.Write);
		}
		public static Stream decrypt(Stream inStream)
		{
			ICryptoTransform ct = cryptoAlgo.CreateDecryptor(key, iv); 
			return new CryptoStream(inStream, ct, CryptoStreamMode.Read);
		}
	}
}
