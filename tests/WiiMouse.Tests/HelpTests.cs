using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

// The help viewer: the help document from the resources, F1 on a control with a topic, the
// outline, a link to another topic and the search; the compressed-RTF reader it rests on.
public class HelpTests
{
  static T Field<T>(object target, string name)
  {
    return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
  }

  static void Raise(Control control, string method, object args)
  {
    typeof(Control).Assembly.GetType("System.Windows.Forms." + (method == "OnLinkClicked" ? "RichTextBox" : "Control"))
      .GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new[] { args });
  }

  static string Decompress(byte[] data)
  {
    using (MemoryStream output = new MemoryStream())
    {
      Assert.True(RtfDecompressor.DecompressStream(new MemoryStream(data), output));
      return Encoding.ASCII.GetString(output.ToArray());
    }
  }

  [Fact]
  public void F1OpensTheControlsTopicWithTheOutlineAndALinkMovesToAnotherTopic()
  {
    // The controller manager sets the program's own factory, which loads the resource bytes.
    using (new ControllerManager((sender, args) => { }))
    using (Form form = new Form())
    using (HelpTopicProvider topics = new HelpTopicProvider())
    {
      Button button = new Button();
      form.Controls.Add(button);
      topics.SetTopicName(button, "00000000000000000000002919635313");
      form.Show();
      Raise(button, "OnKeyDown", new KeyEventArgs(Keys.F1));
      Application.DoEvents();

      HelpViewerForm viewer = (HelpViewerForm)HelpTopicProvider.GetViewer();
      Assert.True(viewer.Visible);
      Assert.Equal("00000000000000000000002919635313", Field<HelpContent.HelpTopic>(viewer, "CurrentTopic").Name);
      TreeView outline = Field<TreeView>(viewer, "outlineTreeView");
      Assert.Equal("Help", outline.Nodes[0].Text);
      Assert.Equal("Main window", outline.Nodes[0].Nodes[0].Text);

      HighlightableTextBox topic = Field<HighlightableTextBox>(viewer, "topicTextBox");
      Assert.Contains("[00000000000000000000002919648772:00000000000000000000002919635602|Controllers]", topic.Text);
      Raise(topic, "OnLinkClicked", new LinkClickedEventArgs("[00000000000000000000002919648772:00000000000000000000002919635602|Controllers]"));
      Assert.Equal("00000000000000000000002919635602", Field<HelpContent.HelpTopic>(viewer, "CurrentTopic").Name);
      Assert.StartsWith("#0<00000000000000000000002919635602|Controllers", topic.Text);

      // An application link names what it is for: the about box's key opens the about box.
      bool aboutShown = false;
      Timer close = new Timer { Interval = 200, Enabled = true };
      close.Tick += (sender, args) =>
      {
        Form about = Application.OpenForms.Cast<Form>().FirstOrDefault(open => open is AboutForm);
        if (about != null) { aboutShown = true; about.Close(); }
      };
      Raise(topic, "OnLinkClicked", new LinkClickedEventArgs("[@:00000000000000000000002919653280|About]"));
      close.Dispose();
      Assert.True(aboutShown);
    }
  }

  [Fact]
  public void TheHelpLinkOpensTheFirstTopic()
  {
    using (new ControllerManager((sender, args) => { }))
    {
      Assert.True(HelpTopicProvider.DisplayHelp());
      Application.DoEvents();
      HelpViewerForm viewer = (HelpViewerForm)HelpTopicProvider.GetViewer();
      Assert.Equal("00000000000000000000002919672465", Field<HelpContent.HelpTopic>(viewer, "CurrentTopic").Name);
    }
  }

  [Fact]
  public void ASearchListsTheTopicsHoldingTheWordAndAnEmptySearchListsNone()
  {
    using (new ControllerManager((sender, args) => { }))
    {
      Assert.True(HelpTopicProvider.DisplayHelp());
      HelpViewerForm viewer = (HelpViewerForm)HelpTopicProvider.GetViewer();
      TextBox search = Field<TextBox>(viewer, "searchTextBox");
      ListView results = Field<ListView>(viewer, "searchResultsListView");
      search.Text = "server";
      Assert.Equal(new[] { "Updates 1" }, results.Items.Cast<ListViewItem>().Select(item => item.Text + " " + item.SubItems[1].Text));
      search.Text = "";
      Assert.Empty(results.Items);
    }
  }

  [Fact]
  public void CompressedRtfIsExpandedAndADamagedChecksumIsRefused()
  {
    // The example of the compressed-RTF format's description.
    byte[] data = { 0x2d, 0x00, 0x00, 0x00, 0x2b, 0x00, 0x00, 0x00, 0x4c, 0x5a, 0x46, 0x75, 0xf1, 0xc5, 0xc7, 0xa7,
      0x03, 0x00, 0x0a, 0x00, 0x72, 0x63, 0x70, 0x67, 0x31, 0x32, 0x35, 0x42, 0x32, 0x0a, 0xf3, 0x20,
      0x68, 0x65, 0x6c, 0x09, 0x00, 0x20, 0x62, 0x77, 0x05, 0xb0, 0x6c, 0x64, 0x7d, 0x0a, 0x80, 0x0f, 0xa0 };
    Assert.Equal("{\\rtf1\\ansi\\ansicpg1252\\pard hello world}\r\n", Decompress(data));
    data[12] ^= 1;
    Assert.False(RtfDecompressor.DecompressStream(new MemoryStream(data), new MemoryStream()));
  }
}
