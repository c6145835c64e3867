using System;

namespace Licensing
{
	/// <summary>
	/// Reads the LicenseInfo setting: its text is the Base64 form of the key's bytes.
	/// </summary>
	internal class LicenseReader
	{
		private char[] _licenseText;

		public LicenseReader(char[] licenseText)
		{
			this._licenseText = licenseText;
		}

		/// <summary>
		/// Returns the key's bytes; text that is not Base64 throws a FormatException.
		/// </summary>
		public byte[] GetData()
		{
			return Convert.FromBase64CharArray(this._licenseText, 0, this._licenseText.Length);
		}
	}
}
