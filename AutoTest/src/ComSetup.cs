using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AutoTest
{
    /// <summary>
    /// Communication setup: the simulation (ADS) project the engine opens; its AT control nodes
    /// are the test machines (TM). Kept in ATComSetup.xml beside the AT user settings.
    /// </summary>
    public class ComSetup : System.Windows.Forms.Form
    {
        private Label adsLabel;
        private Common.TextBoxAscii.TextBoxAscii adsProjectTextBox;
        private Button browseAdsButton;
        private Button okButton;
        private Button cancelButton;

        private static string SettingsFile
        {
            get { return Path.Combine(Path.GetDirectoryName(VWF.AT.Config.Config.ConfigFile), "ATComSetup.xml"); }
        }

        private static XElement Settings()
        {
            return File.Exists(SettingsFile) ? XDocument.Load(SettingsFile).Root : new XElement("ATComSetup");
        }

        /// <summary>
        /// The ADS project file; empty when none is set.
        /// </summary>
        public static string AdsProjectFile
        {
            get { return (string)Settings().Element("ADS") ?? string.Empty; }
        }

        public ComSetup()
        {
            InitializeComponent();
            adsProjectTextBox.Text = AdsProjectFile;
        }

        private void InitializeComponent()
        {
            this.adsLabel = new Label();
            this.adsProjectTextBox = new Common.TextBoxAscii.TextBoxAscii();
            this.browseAdsButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            this.adsLabel.AutoSize = true;
            this.adsLabel.Location = new System.Drawing.Point(12, 9);
            this.adsLabel.Text = "ADS (simulation) project file";
            this.adsProjectTextBox.Location = new System.Drawing.Point(12, 25);
            this.adsProjectTextBox.Size = new System.Drawing.Size(300, 20);
            this.browseAdsButton.Location = new System.Drawing.Point(320, 23);
            this.browseAdsButton.Size = new System.Drawing.Size(75, 23);
            this.browseAdsButton.Text = "Browse...";
            this.browseAdsButton.Click += new EventHandler(this.browseAdsButton_Click);
            this.okButton.Location = new System.Drawing.Point(239, 60);
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton.Location = new System.Drawing.Point(320, 60);
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(407, 95);
            this.Controls.AddRange(new Control[] { this.adsLabel, this.adsProjectTextBox, this.browseAdsButton, this.okButton, this.cancelButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ComSetup";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Communication Setup";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void browseAdsButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "nVe project (*." + VWF.NetsimDataConst.NVEPRJEXT + ")|*." + VWF.NetsimDataConst.NVEPRJEXT + "|All files (*.*)|*.*";
            dlg.FileName = adsProjectTextBox.Text;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                adsProjectTextBox.Text = dlg.FileName;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            new XElement("ATComSetup",
                new XElement("ADS", adsProjectTextBox.Text.Trim())).Save(SettingsFile);
        }
    }
}
