using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The script editor (CodeEditorForm → ScriptEditorControl → HighlightingTextBox) under Mono, with
// the RichEdit messages answered by the stand-in.
public class EditorTests
{
  internal static T Field<T>(object owner, string name)
  {
    return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
  }

  static Color ColorAt(RichTextBox box, int index)
  {
    box.Select(index, 1);
    return box.SelectionColor;
  }

  static readonly Color Comment = ColorTranslator.FromWin32(0x00209F20);
  static readonly Color StringText = ColorTranslator.FromWin32(0x002020A0);
  static readonly Color Keyword = ColorTranslator.FromWin32(0x00C00000);

  const string Template = "public class WiimoteScriptClass\n{\n\t// ENTER MAPPING CODE HERE\n\tstatic string s = \"text\";\n}\n";

  [Fact]
  public void EditorOpensWithTheScriptHighlightedAndTheOutlineFilled()
  {
    using (var form = new CodeEditorForm())
    {
      var templates = new CodeTemplateProvider();
      form.Code = Template;
      form.SyntaxHighlighter = new CSharpHighlighter();
      form.RegisterMembers(typeof(ScriptDebug.Debug), "d", true, true, false, templates, templates);
      form.Show();
      Application.DoEvents();

      var box = Field<HighlightingTextBox>(Field<ScriptEditorControl>(form, "editor"), "edtOutput");
      Assert.Equal(Comment, ColorAt(box, Template.IndexOf("ENTER")));
      Assert.Equal(StringText, ColorAt(box, Template.IndexOf("text")));
      Assert.Equal(Keyword, ColorAt(box, Template.IndexOf("class")));

      var outline = Field<TreeView>(Field<ScriptEditorControl>(form, "editor"), "tvwErrList");
      Assert.Equal(new[] { "Debug" }, new[] { outline.Nodes[0].Text });
      Assert.Equal(2, outline.Nodes[0].Nodes.Count);
    }
  }

  static void Type(Control box, string text)
  {
    foreach (char c in text)
    {
      NativeMethods2.SendMessage(box.Handle, NativeMethods2.WindowMessage.WM_KEYFIRST, (int)Keys.OemQuestion, 0);
      NativeMethods2.SendMessage(box.Handle, (NativeMethods2.WindowMessage)0x0102, c, 0);
      NativeMethods2.SendMessage(box.Handle, NativeMethods2.WindowMessage.WM_KEYUP, (int)Keys.OemQuestion, 0);
    }
  }

  [Fact]
  public void TypingRehighlightsTheLineAndUndoTakesTheWordBack()
  {
    using (var form = new Form())
    {
      var box = new HighlightingTextBox { Dock = DockStyle.Fill };
      form.Controls.Add(box);
      form.Show();
      box.Text = "int a;\nint b;\n";
      box.SyntaxHighlighter = new CSharpHighlighter();
      box.Select(7, 0);
      Type(box, "//");
      Application.DoEvents();
      Assert.Equal("int a;\n//int b;\n", box.Text);
      Assert.Equal(Comment, ColorAt(box, 11));
      Assert.NotEqual(Comment, ColorAt(box, 4));

      Assert.True(box.Undo());
      Assert.Equal("int a;\nint b;\n", box.Text);
      Assert.NotEqual(Comment, ColorAt(box, 9));
    }
  }

  [Fact]
  public void TypingABlockCommentOpenerColoursTheLinesItOpens()
  {
    using (var form = new Form())
    {
      var box = new HighlightingTextBox { Dock = DockStyle.Fill };
      form.Controls.Add(box);
      form.Show();
      box.Text = "a x\nb y*/\nc z\n";
      box.SyntaxHighlighter = new CSharpHighlighter();
      Assert.NotEqual(Comment, ColorAt(box, 6));
      box.Select(2, 0);
      Type(box, "/*");
      Application.DoEvents();
      Assert.Equal(Comment, ColorAt(box, 8));
      Assert.NotEqual(Comment, ColorAt(box, 14));
    }
  }

  [Fact]
  public void DebugOutputShowsWhatScriptsWrote()
  {
    using (var form = new Form())
    {
      var panel = new DebugOutputPanel { Dock = DockStyle.Fill };
      form.Controls.Add(panel);
      form.Show();
      ScriptDebug.Debug.WriteLine("axis ", 0.5f);
      typeof(DebugOutputPanel).GetMethod("timer_Tick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { null, EventArgs.Empty });
      Assert.Contains("axis 0.5", Field<LineAwareRichTextBox>(panel, "area").Text);
    }
  }
}
