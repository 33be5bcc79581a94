public static class DraranorKey {
	/// <summary>
	/// Signed text is the payload, a newline and a base64 signature on the last line. Returns the
	/// payload only when AppKey verifies it, otherwise null.
	/// </summary>
	public static string GetVerifiedString(string signedText) {
		if (string.IsNullOrEmpty(signedText)) {
			return null;
		}
		try {
			signedText = signedText.TrimEnd('\r', '\n');
			int split = signedText.LastIndexOf('\n');
			if (split < 0) {
				return null;
			}
			string payload = signedText.Substring(0, split);
			return AppKey.Verify(payload, signedText.Substring(split + 1).Trim()) ? payload : null;
		}
		catch {
			return null;
		}
	}
}
