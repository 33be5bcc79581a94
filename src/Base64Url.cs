using System;

public static class Base64Url {
	/// <summary>
	/// URL-safe base64 ('-' and '_') without padding.
	/// </summary>
	public static string Encode(byte[] data) {
		return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
	}
}
