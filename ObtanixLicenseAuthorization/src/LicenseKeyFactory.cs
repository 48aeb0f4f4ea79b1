/*
 * Builds time-bound license keys for three product kinds, each pairing a license file name with
 * its own software id and encryption key. The shared flow runs two dialogs in order. First, while
 * the owner form shows a wait cursor, a drive information dialog returns a hardware identifier.
 * Then an authorization dialog takes that identifier, a Rijndael-based cipher and a license path
 * under the common application data folder, and produces the key. If no identifier comes back, the
 * result is null.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Windows.Forms;

using Obtanix.Encryption;

namespace Obtanix.LicenseAuthorization
{
    public class LicenseKeyFactory
    {
        /// <summary>
        /// Get a license key for a trial software product.
        /// </summary>
        public static LicenseKey CreateTrialLicense(IWin32Window owner)
        {
            return CreateTimeboundLicense(owner, "ObtanixToolsTrial.lic", LicenseKey.TrialSoftwareId, LicenseKey.TrialEncryptionKey);
        }

        /// <summary>
        /// Get a license key for an annual software product.
        /// </summary>
        public static LicenseKey CreateAnnualLicense(IWin32Window owner)
        {
            return CreateTimeboundLicense(owner, "ObtanixToolsAnnual.lic", LicenseKey.AnnualSoftwareId, LicenseKey.AnnualEncryptionKey);
        }

        /// <summary>
        /// Get a license key for an annual simulation software product.
        /// </summary>
        public static LicenseKey CreateAnnualSimulationLicense(IWin32Window owner)
        {
            return CreateTimeboundLicense(owner, "ObtanixAnnualSimulation.lic", LicenseKey.AnnualSimulationSoftwareId, LicenseKey.AnnualSimulationEncryptionKey);
        }

        private static LicenseKey CreateTimeboundLicense(IWin32Window owner, string licenseFilename, byte[] softwareId, byte[] encryptionKey)
        {
            HardwareIdentifier hardwareIdentifier = null;

            // The cast gives null when the owner is not a Form, and then the scope changes no
            // cursor. The cursor is restored as soon as the drive dialog returns, before the
            // authorization dialog opens.
            using (var scope = new WaitCursorScope(owner as System.Windows.Forms.Form))
            {
                // Only the drive root of the common application data path is passed, for example
                // "C:\" from "C:\ProgramData\...".
                hardwareIdentifier = DriveInformationForm.Show(owner, System.IO.Path.GetPathRoot(Application.CommonAppDataPath));
            }

            if (hardwareIdentifier != null)
            {
                var licenseFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Obtanix");
                var encryptionAlgorithm = new RijndaelEncryption(encryptionKey);

                return AuthorizationForm.Show(owner, hardwareIdentifier, softwareId, licenseFilename, licenseFilePath, encryptionAlgorithm);
            }

            return null;
        }

        /// <summary>
        /// Keeps a cursor change scoped to a using block, so Dispose restores the form's earlier
        /// cursor.
        /// </summary>
        private class WaitCursorScope : IDisposable
        {
            private Form _ownerForm = null;
            private Cursor _saveCursor = Cursors.Default;

            public WaitCursorScope(Form ownerForm)
            {
                if (null != ownerForm)
                {
                    _ownerForm = ownerForm;
                    // Saving the current cursor, rather than assuming Default, lets Dispose put
                    // back whatever cursor the form had.
                    _saveCursor = ownerForm.Cursor;
                    ownerForm.Cursor = Cursors.WaitCursor;
                }
            }

            public void Dispose()
            {
                if (null != _ownerForm)
                {
                    _ownerForm.Cursor = _saveCursor;
                }
            }
        }
    }
}
