// Stand-in for the game's application server: reads a request's "contents" field. NetworkTaskBase.CodedParamsBase
// writes the posted parameters as a JSON object, encrypts its UTF-8 bytes with BlowFishCS.BlowFish(AuthKey).Encrypt_ECB
// and sends them as Base64; this undoes that with Blowfish in ECB mode, the key being the AuthKey string's UTF-8
// bytes and the last block filled out with zero bytes. Actions the client sends unencrypted carry "{}" and their
// parameters as plain form fields.
using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace GameServer
{
	public static class ContentsCodec
	{
		/// <summary>The posted parameters, or null when contents does not decode under the key.</summary>
		public static Dictionary<string, string> Decode(string contents, string authKey, Dictionary<string, string> form)
		{
			if (contents == "{}") return form;
			try
			{
				byte[] data = Convert.FromBase64String(contents);
				if (data.Length == 0 || data.Length % 8 != 0 || string.IsNullOrEmpty(authKey)) return null;
				var engine = new BlowfishEngine();
				engine.Init(false, new KeyParameter(Encoding.UTF8.GetBytes(authKey)));
				var plain = new byte[data.Length];
				for (int i = 0; i < data.Length; i += 8) engine.ProcessBlock(data, i, plain, i);
				int length = plain.Length;
				while (length > 0 && plain[length - 1] == 0) length--;
				var json = JObject.Parse(Encoding.UTF8.GetString(plain, 0, length));
				var result = new Dictionary<string, string>(form);
				foreach (var p in json.Properties()) result[p.Name] = (string)p.Value;
				return result;
			}
			catch (Exception)
			{
				return null;
			}
		}
	}
}
