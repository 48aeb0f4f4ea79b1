using System;
using System.IO;
using System.Windows.Forms;

namespace AutoTest
{
	public partial class LoopCollectionControl
	{
		/// <summary>
		/// Picks the collection file; it is kept by its name alone, so it must lie in the project
		/// script folder.
		/// </summary>
		private void selectCollectionNameButton_Click(object sender, EventArgs e)
		{
			string folder = VWF.AT.Config.Config.Instance.ProjectScriptLocation;
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Title = "Select Collections File from current Project Scripts folder";
			dlg.InitialDirectory = folder;
			dlg.CheckFileExists = false;
			dlg.AddExtension = false;
			dlg.Filter = "Variable File (*.csv;*.tc)|*.csv;*.tc";
			dlg.FileName = collectionNameTextBox.Text;
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				if (String.Compare(Path.GetDirectoryName(dlg.FileName), Path.GetFullPath(folder).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase) != 0)
				{
					MessageBox.Show("File must be in the current Project Scripts folder. \nFile not selected.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					collectionNameTextBox.Text = Path.GetFileName(dlg.FileName);
				}
			}
		}
	}
}
