/*
 * Checks the evaluation license from the LicenseInfo application setting. It throws if the license
 * is missing, unreadable or outside its evaluation window, and otherwise returns true, never
 * false. LicenseReader and DecodeLicenseData turn the setting into a buffer that holds a start
 * date and an evaluation length in days.
 */
using System;
using System.Configuration;
using JalmeLia;

namespace Licensing
{
	internal partial class LicenseChecker
	{
		public LicenseChecker() {}

		public static bool CheckLicense()
		{
			string pk = ConfigurationSettings.AppSettings["LicenseInfo"];
			if ((pk == null) || (pk.Length == 0x0))
			{
				throw new System.Exception("License information is either missing or corrupted.");
			}

			short nYear = 0x00;
			short nMonth = 0x00;
			short nDay = 0x00;
			short nEvalPeroid = 0x00;

			LicenseReader lk;

			try
			{
				lk = new LicenseReader(pk.ToCharArray());
				byte[] ff = lk.GetData();
				// The highest index read below is 0x17, so at least 0x18 bytes are required.
				if((ff == null) || (ff.Length < 0x18))
				{
					throw new System.Exception("License information is either missing or corrupted.");						
				}
				DecodeLicenseData(ff, ff.Length);
				if((ff[0] != 0x4D) || (ff[1] != 0x5A))
				{
					throw new Exception("License information is either missing or corrupted.");						
				}
				// Each field is a little-endian 16-bit value: the high byte is shifted left 8 and
				// ORed with the low byte.
				nYear = (short)((ff[0x5] << 0x8)|ff[0x4]);
				nMonth = (short)((ff[0x7] << 0x8)|ff[0x6]);
				nDay = (short)((ff[0xB] << 0x8)|ff[0xA]);
				nEvalPeroid = (short)((ff[0x17] << 0x8)|ff[0x16]);
			}
			catch(Exception)
			{
				throw new System.Exception("License information is either missing or corrupted.");						
			}
			// An impossible date throws here, outside the try, so that exception is not turned
			// into the license message.
			System.DateTime dt = new System.DateTime(nYear,nMonth,nDay);
			System.TimeSpan elapsed = DateTime.Now - dt;
			// Elapsed whole days must lie from 0 to the period: with a period of 30, a start date
			// 30 days ago passes, while one 31 days ago or two days ahead fails.
			if((elapsed.Days > nEvalPeroid)||(elapsed.Days < 0))
			{
				throw new System.Exception("Your library has expired the evaluation period of " + Convert.ToString(nEvalPeroid) + " days.");			
			}

			return true;
		}
	}
}
