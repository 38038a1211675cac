/*
 * Signs the UTF-8 source with HMAC-SHA256 keyed by the UTF-8 key, and returns the hash as unpadded
 * base64url, with '+' and '/' replaced by '-' and '_'.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using Belvevik.Server.System;

namespace Belvevik.Kotr.Utility
{
	public class HMACSHA256Encoder : IEncoder
	{

		public HMACSHA256Encoder()
		{

		}

		public string Encode(string key, string source)
		{
			using(var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
			{
				Byte[] results = hmac.ComputeHash(Encoding.UTF8.GetBytes(source));
				return Convert.ToBase64String(results).Replace("=", string.Empty).Replace('+','-').Replace('/','_');
			}
		}
	}
}
