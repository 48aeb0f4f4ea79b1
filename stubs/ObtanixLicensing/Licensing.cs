// Stands in for the maker's licence-authorisation component (LicenseKey, HardwareIdentifier,
// DriveInformationForm, AuthorizationForm). It is not in the repository; this stand-in always
// refuses: it holds no software id or key and never makes a licence.
using System.Windows.Forms;
using Obtanix.Encryption;

namespace Obtanix.LicenseAuthorization
{
    /// <summary>A licence; the software ids and encryption keys are the maker's and stay absent.</summary>
    public class LicenseKey
    {
        public static readonly byte[] TrialSoftwareId = null;
        public static readonly byte[] TrialEncryptionKey = null;
        public static readonly byte[] AnnualSoftwareId = null;
        public static readonly byte[] AnnualEncryptionKey = null;
        public static readonly byte[] AnnualSimulationSoftwareId = null;
        public static readonly byte[] AnnualSimulationEncryptionKey = null;
    }

    /// <summary>The drive a licence would be bound to.</summary>
    public class HardwareIdentifier
    {
        public HardwareIdentifier(string drive)
        {
            Drive = drive;
        }

        public string Drive { get; }
    }

    public static class DriveInformationForm
    {
        /// <summary>Names the drive at the given root.</summary>
        public static HardwareIdentifier Show(IWin32Window owner, string driveRoot)
        {
            return new HardwareIdentifier(driveRoot);
        }
    }

    public static class AuthorizationForm
    {
        /// <summary>Always refuses: no licence is made and no file is written.</summary>
        public static LicenseKey Show(IWin32Window owner, HardwareIdentifier hardwareIdentifier, byte[] softwareId,
            string licenseFilename, string licenseFilePath, RijndaelEncryption encryptionAlgorithm)
        {
            return null;
        }
    }
}

namespace Obtanix.Encryption
{
    /// <summary>Holds the key it is given; the maker's algorithm is not in the repository.</summary>
    public class RijndaelEncryption
    {
        public RijndaelEncryption(byte[] key)
        {
            Key = key;
        }

        public byte[] Key { get; }
    }
}
