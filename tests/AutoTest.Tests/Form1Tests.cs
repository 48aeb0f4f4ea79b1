using System.IO;
using System.Windows.Forms;
using AutoTest;
using Xunit;

namespace AutoTest.Tests {
  public class Form1Tests {
    // Needs a display (CI runs the tests under xvfb-run).
    [Fact]
    public unsafe void Form1_OpensWithMenusToolbarAndEngineObjects() {
      string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(dir);
      File.WriteAllText(Path.Combine(dir, "first.xml"), "<?xml version=\"1.0\"?><ATScript Version=\"2\" Locked=\"false\" />");
      VWF.AT.Config.Config.ConfigFile = Path.Combine(dir + ".cfg", "ATConfig.xml");
      VWF.AT.Config.Config.Instance.SetProjectScriptLocation(dir);

      using (Form1 form = new Form1()) {
        form.Show();
        Application.DoEvents();
        Assert.True(form.Visible);
        Assert.Same(form, Form1.staticForm1);
        Assert.Equal("zenvoLin AT", form.Text);
        Assert.True(form.MainMenuStrip.Items.Count >= 6);
        Assert.Same(VWF.AT.ScriptRunner.Instance, Module1.Runner(Module1.scriptRunner));
        Assert.Same(VWF.AT.Config.Config.Instance, Module1.Config(Module1.config));
        Assert.Same(VWF.AT.LocalVariableManager.Instance, Module1.LocalVariables());
        Assert.Equal(0, Module1.scriptRunner->inTestMode);
        // The script tree shows the project folder's script.
        TreeView tree = (TreeView)form.Controls.Find("scriptTree", true)[0];
        Assert.Equal("first", tree.Nodes[0].Nodes[0].Text);
        form.Close();
      }
      Directory.Delete(dir, true);
      Directory.Delete(dir + ".cfg", true);
    }
  }
}
