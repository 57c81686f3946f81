using System.CodeDom.Compiler;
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
}
