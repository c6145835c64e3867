using System;
using System.Resources;
using Licensing;
using Xunit;

namespace JalmeLia.Tests
{
	/// <summary>
	/// Every DbObject constructor runs the licence check, and GetResString reads the resource
	/// named after the assembly.
	/// </summary>
	public class DbObjectTests
	{
		[Fact]
		public void CheckLicenseRefusesWhenNoLicenseInfoIsSet()
		{
			Exception aException = Assert.Throws<Exception>(() => LicenseChecker.CheckLicense());
			Assert.Equal("License information is either missing or corrupted.", aException.Message);
		}

		[Fact]
		public void ResourceNamedAfterTheAssemblyIsShipped()
		{
			System.Reflection.Assembly aAssembly = typeof(DbObject).Assembly;
			ResourceManager rm = new ResourceManager(aAssembly.GetName().Name, aAssembly);
			Assert.Null(rm.GetString("AnyKey"));
		}
	}
}
