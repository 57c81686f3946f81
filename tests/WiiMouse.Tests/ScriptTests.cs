using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Scripts: compiled by ScriptEvaluator with the CodeDom C# provider (Mono's mcs), their errors shown
// in the editor, their hooks run by name.
public class ScriptTests
{
  [Fact]
  public void ScriptWithAnErrorShowsTheErrorAndGoesToItsLine()
  {
    using (var form = new CodeEditorForm())
    {
      form.Code = "public class WiimoteScriptClass\n{\n\tpublic static void AfterMapping(object m) { undefinedName = 1; }\n}\n";
      form.Compile += (sender, e) => ScriptEvaluator.CompileSource("CSharp", e.Code, e.Errors);
      form.Show();
      EditorTests.Field<Button>(form, "compileButton").PerformClick();

      var editor = EditorTests.Field<ScriptEditorControl>(form, "editor");
      var list = EditorTests.Field<ListBox>(editor, "lstCompilerErrors");
      Assert.Single(list.Items);
      Assert.StartsWith("(3,", list.Items[0].ToString());
      Assert.Contains("undefinedName", list.Items[0].ToString());

      list.SelectedIndex = 0;
      typeof(ScriptEditorControl).GetMethod("lstCompilerErrors_DoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { list, System.EventArgs.Empty });
      var box = EditorTests.Field<HighlightingTextBox>(editor, "edtOutput");
      Assert.Equal(2, box.GetLineFromCharIndex(box.SelectionStart));
    }
  }

  [Fact]
  public void HookScriptCompilesInDebugModeAndItsHookRuns()
  {
    string script = "public class WiimoteScriptClass\n{\n\tpublic static void AfterMapping(object mapper)\n\t{\n\t\tScriptDebug.Debug.WriteLine(\"axis \", 0.5f);\n\t}\n}\n";
    var errors = new List<CompilerError>();
    CompilerParameters parameters;
    string folder = Path.Combine(Path.GetTempPath(), "ScriptTests");
    Assembly assembly = ScriptEvaluator.CompileAssembly("CSharp", script, errors, folder, true, out parameters);
    Assert.Empty(errors);

    object result;
    ScriptDebug.Debug.TakeContents();
    Assert.True(ScriptEvaluator.InvokeStatic(assembly, "WiimoteScriptClass", "AfterMapping", out result, new object[] { null }));
    Assert.Equal("axis 0.5\n", ScriptDebug.Debug.TakeContents().Replace("\r", ""));
    ScriptEvaluator.DeleteTempFiles(ref assembly, ref parameters);
  }

  [Fact]
  public void ErrorCountLeavesOutWarnings()
  {
    Assert.Equal(0, ScriptEvaluator.CountErrors("CSharp", "public class A { public static void F() { int unused; } }"));
    Assert.Equal(2, ScriptEvaluator.CountErrors("CSharp", "public class A { public static void F() { a = 1; b = 2; } }"));
  }

  // The joystick controller's settings dialog opens the editor on the script tab; the script written
  // there is applied, and the stand-in remote's tilt reaches the virtual joystick through its hook.
  [Fact]
  public void ScriptFromTheSettingsDialogSetsAJoystickAxisFromTilt()
  {
    string dir = Path.Combine(Path.GetTempPath(), "script-tests-" + Guid.NewGuid().ToString("N"));
    Directory.CreateDirectory(dir);
    string reports = Path.Combine(dir, "reports.txt");
    Environment.SetEnvironmentVariable("WIIMOTE_STANDIN_REPORTS", reports);
    Environment.SetEnvironmentVariable("WIIMOTE_STANDIN_STATE", Path.Combine(dir, "remote.state"));
    Environment.SetEnvironmentVariable("WIIMOUSE_JOYSTICK_DIR", dir);
    // The script folder's cleaner reads the temp folder from the variable a hidden string names.
    Environment.SetEnvironmentVariable(StringDecoder.Decode(-1375310191), Path.GetTempPath());
    WiimoteHandle remote = null;
    WiimoteHandle.EnumerateDevices(path => { remote = new WiimoteHandle(path); return false; });
    remote.Open();
    while (!remote.WaitUntilReady(100, 100)) { }
    remote.SetReportType(WiimoteLib.InputReport.IRExtensionAccel, ReportPriority.Maximum, true);
    var owner = new Form();
    owner.Show();
    // As the main form's screen list does first.
    ScreenManager.MakeIndex(0);
    var controller = new WiiMouseUtils.WiiMousePPJoy.WiiMousePPJoyController(remote, owner, 0, 1);
    try
    {
      const string script = "public class WiimoteScriptClass\n{\n" +
        "\tpublic static void BeforeMapping(WiiMouseUtils.WiiMousePPJoy.WiimoteScriptPPJoyMapper Mapper) { }\n" +
        "\tpublic static void AfterMapping(WiiMouseUtils.WiiMousePPJoy.WiimoteScriptPPJoyMapper Mapper)\n\t{\n" +
        "\t\tMapper.SetJoyAxisValue(Mapper.JoystickIndex, 2, Mapper[\"Tip Left or Right\"].AnalogValue);\n\t}\n}\n";
      Color templateComment = Color.Empty;
      string[] outline = null;
      int step = 0;
      Exception failure = null;
      // The editor opens modally from the dialog, so a second timer acts in it.
      var inEditor = new System.Windows.Forms.Timer { Interval = 50 };
      inEditor.Tick += (sender, e) =>
      {
        var form = Application.OpenForms.OfType<CodeEditorForm>().FirstOrDefault(f => f.Visible);
        if (form == null || step != 1) return;
        step = 2;
        var editor = EditorTests.Field<ScriptEditorControl>(form, "editor");
        var box = EditorTests.Field<HighlightingTextBox>(editor, "edtOutput");
        box.Select(box.Text.IndexOf("ENTER MAPPING"), 1);
        templateComment = box.SelectionColor;
        outline = EditorTests.Field<TreeView>(editor, "tvwErrList").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        form.Code = script;
        InBase<Button>(form, "okButton").PerformClick();
      };
      var inDialog = new System.Windows.Forms.Timer { Interval = 50 };
      inDialog.Tick += (sender, e) =>
      {
        var settings = Application.OpenForms.OfType<PpJoySettingsForm>().FirstOrDefault(f => f.Visible);
        if (settings == null || step != 0) return;
        step = 1;
        try
        {
          // The script tab's Load Script button.
          typeof(PpJoySettingsForm).GetMethod("GenerateScript", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(settings, new object[] { null, EventArgs.Empty });
          InBase<Button>(settings, "applyButton").PerformClick();
        }
        catch (Exception x) { failure = x; }
        settings.Close();
      };
      inDialog.Start();
      inEditor.Start();
      controller.ShowSettings2(string.Empty);
      inDialog.Dispose();
      inEditor.Dispose();
      Assert.Null(failure);
      Assert.Equal(2, step);
      Assert.Equal(ColorTranslator.FromWin32(0x00209F20), templateComment);
      Assert.Contains("Joystick Writing", outline);
      Assert.Contains("Mapped Input Variables", outline);
      Assert.Equal(script, controller.GetScript());

      string joystick = Path.Combine(dir, "joystick1");
      File.WriteAllLines(reports, new[] { "accel 0.5 0 1" });
      // 0.5 on the axis is 0x4000 + 0.5 * 0x3fff; the third axis is the script's.
      Assert.Matches("^axes 16 \\d+ \\d+ 24575 ", WaitForState(joystick, " 24575 "));
      File.WriteAllLines(reports, new[] { "accel -1 0 1" });
      Assert.Matches("^axes 16 \\d+ \\d+ 1 ", WaitForState(joystick, " 1 16384 "));
      Assert.Empty(controller.GetScriptErrors());

      // The template a new script opens with compiles, and its hooks run.
      controller.SetScript(WiiMouseUtils.WiiMousePPJoy.WiimoteScriptPPJoyMapper.GetDefaultCode());
      Assert.True(InBase<WiiMouseUtils.WiiMousePPJoy.WiimoteScriptPPJoyMapper>(controller, "scriptMapper").IsScriptReady());
      StandInRemoteTests.Pump(() => controller.GetScriptErrors().Count > 0, 500);
      Assert.Empty(controller.GetScriptErrors());

      // A script turns Motion Plus off.
      controller.SetMotionPlusEnabled(true);
      controller.SetScript(script.Replace("Mapper) { }", "Mapper) { Mapper.MotionPlusEnabled = false; }"));
      Assert.True(StandInRemoteTests.Pump(() => !remote.GetMotionPlusType()));
    }
    finally
    {
      controller.SetWiimote(null);
      WiimoteHandle.ReleaseAll();
      owner.Dispose();
      try { Directory.Delete(dir, true); } catch (IOException) { }
    }
  }

  static T InBase<T>(object owner, string name)
  {
    for (Type t = owner.GetType(); t != null; t = t.BaseType)
    {
      FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
      if (f != null) return (T)f.GetValue(owner);
    }
    throw new MissingFieldException(name);
  }

  static string WaitForState(string file, string expected)
  {
    string state = null;
    for (int i = 0; i < 500; i++)
    {
      state = File.Exists(file) ? File.ReadAllText(file) : null;
      if (state != null && state.Contains(expected))
        return state;
      Application.DoEvents();
      Thread.Sleep(10);
    }
    return state;
  }
}
