// Stand-in for the BlowFishCS library (BlowFishCS.BlowFish): Blowfish in ECB mode, handed on to BouncyCastle's BlowfishEngine.
// The key is the key string's UTF-8 bytes; the data is padded with zero bytes to a whole 8-byte block.
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace BlowFishCS
{
	public class BlowFish
	{
		readonly byte[] key;

		public BlowFish(string key)
		{
			this.key = System.Text.Encoding.UTF8.GetBytes(key);
		}

		public byte[] Encrypt_ECB(byte[] plain)
		{
			var engine = new BlowfishEngine();
			engine.Init(true, new KeyParameter(key));
			int size = (plain.Length + 7) / 8 * 8;
			var data = new byte[size];
			System.Array.Copy(plain, data, plain.Length);
			var output = new byte[size];
			for (int i = 0; i < size; i += 8)
			{
				engine.ProcessBlock(data, i, output, i);
			}
			return output;
		}
	}
}
