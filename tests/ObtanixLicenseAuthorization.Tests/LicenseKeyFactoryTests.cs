using System;
using System.IO;
using Obtanix.LicenseAuthorization;
using Xunit;

public class LicenseKeyFactoryTests
{
    [Fact]
    public void TrialLicenseIsRefusedAndNoFileIsWritten()
    {
        string licenseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Obtanix", "ObtanixToolsTrial.lic");

        Assert.Null(LicenseKeyFactory.CreateTrialLicense(null));
        Assert.False(File.Exists(licenseFile));
    }
}
