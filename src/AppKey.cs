/*
 * Checks an RSA signature over the UTF-8 bytes of a string, using the embedded modulus and
 * exponent with SHA-1. It also requires the XOR of all modulus bytes to equal a stored constant.
 * Null or empty input returns false before any decoding, and a malformed base64 signature throws.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

internal static class AppKey
{
	// RSA public key modulus (placeholder)
	private static byte[] n = new byte[]
	{
		0x00
	};

	private static byte[] e = new byte[]
	{
		0x01, 0x00, 0x01
	};
	
	private const byte xorSumComp = 0x27;


	public static bool Verify(string signedData, string signature)
	{
		if (signedData == null || signedData.Length == 0 || signature == null || signature.Length == 0)
			return false;

		byte xorSum = 0x00;
		foreach (byte c in n)
			xorSum ^= c;

		RSAParameters rsaParameters = new RSAParameters();
		rsaParameters.Modulus = n;
		rsaParameters.Exponent = e;

		byte[] dataBytes = Encoding.UTF8.GetBytes(signedData);
		byte[] signedBytes = Convert.FromBase64String(signature);

		RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
		provider.ImportParameters(rsaParameters);

		SHA1Managed sha1 = new SHA1Managed();

		return
			provider.VerifyData(dataBytes, sha1, signedBytes) &&
			xorSum == xorSumComp;
	}
}
