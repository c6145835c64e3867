// STAND-IN: the maker's licence decoding is not part of this source and is not rebuilt here.
// DecodeLicenseData decodes nothing and makes every key fail, so CheckLicense refuses every
// LicenseInfo setting.
using System;

namespace Licensing
{
	internal partial class LicenseChecker
	{
		/// <summary>
		/// Stands for the maker's decoding of the key's bytes; it always throws, so no key passes.
		/// </summary>
		private static void DecodeLicenseData(byte[] data, int length)
		{
			throw new NotSupportedException("The licence decoding is not part of this source.");
		}
	}
}
