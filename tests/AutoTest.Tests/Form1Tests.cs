using System.Diagnostics;
using System.IO;
using System.Linq;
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

    const string SetVarScript = "<?xml version=\"1.0\"?><ATScript Version=\"2\" Locked=\"false\"><Step Cmd=\"SETVAR\" Enabled=\"true\" ControlNumber=\"1\">" +
      "<Var Type=\"GAP BLOCK\">PUMP_SPEED</Var><Value Index=\"1\" Type=\"CONSTANT\">42</Value></Step></ATScript>";

    [Fact]
    public void StepEditor_ChangesSetVarVariableAndValue_SavedScriptHoldsThem() {
      string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(dir);
      string script = Path.Combine(dir, "edit.xml");
      File.WriteAllText(script, SetVarScript);
      VWF.AT.Config.Config.ConfigFile = Path.Combine(dir + ".cfg", "ATConfig.xml");
      VWF.AT.Config.Config.Instance.SetProjectScriptLocation(dir);

      using (Form1 form = new Form1()) {
        form.Show();
        EditFirstStep(form, script, delegate(EditDlgCommand dlg) {
          Control[] variable = dlg.Controls.Find("varNameTextBox", true), value = dlg.Controls.Find("textBoxV_1", true);
          if (variable.Length != 1 || value.Length != 1) {
            return false;
          }
          variable[0].Text = "SET_POINT";
          value[0].Text = "7";
          return true;
        });
        form.Close();
      }
      string xml = File.ReadAllText(script);
      Assert.Contains(">SET_POINT</Var>", xml);
      Assert.Contains("<Value Index=\"1\" Type=\"CONSTANT\">7</Value>", xml);
      Directory.Delete(dir, true);
      Directory.Delete(dir + ".cfg", true);
    }

    // Opens the script, edits its first step in the (modal) step editor, which a timer fills in
    // through edit and closes with OK (Cancel when edit finds no fields), and saves the script;
    // true when edit filled the editor in.
    static bool EditFirstStep(Form1 form, string script, System.Func<EditDlgCommand, bool> edit) {
      form.OpenScriptFile(script);
      form.tabs.SelectedTab.Controls.OfType<ListView>().First().SelectedIndices.Add(0);
      Timer timer = new Timer();
      bool edited = false;
      timer.Interval = 100;
      timer.Tick += delegate {
        EditDlgCommand dlg = Application.OpenForms.OfType<EditDlgCommand>().FirstOrDefault();
        if (dlg == null) {
          return;
        }
        timer.Stop();
        edited = edit(dlg);
        if (edited) {
          dlg.AcceptButton.PerformClick();
        } else {
          dlg.DialogResult = DialogResult.Cancel;
        }
      };
      timer.Start();
      ((Button)form.Controls.Find("editStep", true)[0]).PerformClick();
      ((ToolStripMenuItem)form.MainMenuStrip.Items["mainMenuFile"]).DropDownItems["saveScript"].PerformClick();
      return edited;
    }

    // A node's Modbus slave (its port settings' portname0..999) takes the write types, so a
    // MODBUS_FORCE AW on it keeps AW through the editor once communications are up.
    [Fact]
    public void StepEditor_ModbusForceOnASlave_KeepsItsWriteType() {
      string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(dir);
      File.WriteAllText(Path.Combine(dir, "p.nveprj"), "[Project]\nname=p\n[Node1]\nnodename=G1\nnodetype=VWF_GAP_NODE\nconfigfile=g1.nvenode\n");
      File.WriteAllText(Path.Combine(dir, "g1.nvenode"), "[GapVars]\nPUMP_SPEED=0\n[portset.cfg]\nportname0=SLAVE_A\nportname1000=MASTER_B\n");
      string script = Path.Combine(dir, "force.xml");
      File.WriteAllText(script, "<?xml version=\"1.0\"?><ATScript Version=\"2\" Locked=\"false\"><Step Cmd=\"MODBUS_FORCE\" Enabled=\"true\" ControlNumber=\"1\" " +
        "Modbus=\"SLAVE_A\" FunctionType=\"AW\" Repeat=\"3\" ExitForce=\"false\"><Value Index=\"1\" Type=\"CONSTANT\">5</Value></Step></ATScript>");
      VWF.AT.Config.Config.ConfigFile = Path.Combine(dir + ".cfg", "ATConfig.xml");
      VWF.AT.Config.Config.Instance.SetProjectScriptLocation(dir);
      string name = string.Empty, description = string.Empty;
      Assert.True(VWF.NativeMethodAccessors.OpenProject(Path.Combine(dir, "p.nveprj"), ref name, ref description));

      try {
        using (Form1 form = new Form1()) {
          form.Show();
          ((ToolStripMenuItem)form.MainMenuStrip.Items["mainMenuCommunications"]).DropDownItems["startComm"].PerformClick();
          Application.DoEvents();
          Assert.True(EditFirstStep(form, script, dlg => dlg.Controls.Find("typeComboBox", true).Length == 1));
          form.Close();
        }
      } finally {
        VWF.NativeMethodAccessors.CloseProject(name);
      }
      Assert.Contains("FunctionType=\"AW\"", File.ReadAllText(script));
      Directory.Delete(dir, true);
      Directory.Delete(dir + ".cfg", true);
    }

    // A call step's editor keeps a native block of its parameters; disposing the editor again,
    // as Dispose allows, frees nothing more.
    [Fact]
    public unsafe void CallControl_DisposedTwice_FreesItsParametersOnce() {
      CallControl call = new CallControl();
      Assert.True(call.GetParameters() != null);
      call.Dispose();
      call.Dispose();
    }

    // A node number typed as a negative number shows the selector's pages as for a variable node.
    [Fact]
    public void ControlVarSelector_NegativeNodeNumber_ShowsThePages() {
      string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(dir);
      VWF.AT.Config.Config.ConfigFile = Path.Combine(dir + ".cfg", "ATConfig.xml");
      VWF.AT.Config.Config.Instance.SetProjectScriptLocation(dir);
      string[][] none = { new string[0] };
      using (Form1 form = new Form1())
      using (ControlVarSelector selector = new ControlVarSelector(none, none, none, none, none, none, new int[] { 0 })) {
        selector.FillList(-1);
        selector.DisplayChoices(false, false, true, true);
        Assert.Equal("Control Variables", selector.Controls.Find("GAP", true)[0].Text);
      }
      Directory.Delete(dir, true);
      Directory.Delete(dir + ".cfg", true);
    }

    // AutoTest.exe is run as its users run it, in a process of its own (with the display the
    // tests have), its settings and the engine's project in a temp home.
    [Fact]
    public void CommandLineRun_WithExitAndLogFile_WritesTheLogAndEnds() {
      string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      string settings = Path.Combine(dir, "home", ".config", "nVe");
      Directory.CreateDirectory(settings);
      File.WriteAllText(Path.Combine(dir, "p.nveprj"), "[Project]\nname=p\n[Node1]\nnodename=G1\nnodetype=VWF_GAP_NODE\nconfigfile=g1.nvenode\n");
      File.WriteAllText(Path.Combine(dir, "g1.nvenode"), "[GapVars]\nPUMP_SPEED=0\n");
      File.WriteAllText(Path.Combine(settings, "ATComSetup.xml"), "<ATComSetup><ADS>" + Path.Combine(dir, "p.nveprj") + "</ADS></ATComSetup>");
      File.WriteAllText(Path.Combine(settings, "ATConfig.xml"), "<ATConfig><ScriptLocation>" + dir + "</ScriptLocation></ATConfig>");
      string script = Path.Combine(dir, "run.xml"), log = Path.Combine(dir, "run.log");
      File.WriteAllText(script, SetVarScript);

      ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\" -re -lf \"{2}\"", Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "AutoTest.exe"), script, log));
      start.UseShellExecute = false;
      start.EnvironmentVariables["HOME"] = Path.Combine(dir, "home");
      start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(dir, "home", ".config");
      start.EnvironmentVariables["nveAppData"] = dir;
      start.EnvironmentVariables["MONO_IOMAP"] = "all";
      using (Process run = Process.Start(start)) {
        bool ended = run.WaitForExit(60000);
        if (!ended) {
          run.Kill();
        }
        Assert.True(ended, "AutoTest did not end after the run");
      }
      Assert.Contains("SETVAR PUMP_SPEED = 42", File.ReadAllText(log));
      Assert.Contains("Script \"run\" completed", File.ReadAllText(log));
      Directory.Delete(dir, true);
    }
  }
}
