namespace AutoTest
{
    public partial class Options
    {
        /// <summary>
        /// Commits the settings: the save questions, and the project folder when one is set here.
        /// </summary>
        private void OnApply()
        {
            VWF.AT.Config.Config config = VWF.AT.Config.Config.Instance;
            config.SetPromptAtFileSave(askFileSave.Checked);
            config.SetPromptAtEnd(askResetTestSettingsSave.Checked);
            if (radioButtonSetProject.Checked && projectDefaultScriptLocation.Text.Length > 0)
            {
                config.SetProjectScriptLocation(projectDefaultScriptLocation.Text);
            }
            apply.Enabled = false;
        }
    }
}
