/*
 * Windows Forms extender that gives every Control a TopicName property and shows that topic in one
 * shared help viewer. All state is static: the per-control table, the viewer, the control under
 * the mouse and its saved cursor. F1 shows the topic of the focused control's nearest ancestor
 * that has one, and Ctrl+F1 does the same for the control under the mouse. A 250 ms timer swaps in
 * the Help cursor while Ctrl is held over a hooked control. The viewer is built lazily from a
 * factory, and closing it only hides it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

[ProvideProperty("TopicName", typeof(Control))]
public sealed class HelpTopicProvider : Component, IExtenderProvider
{
  /// <summary>
  /// Shared by every provider instance and keyed by control; an entry is removed when its control is disposed.
  /// </summary>
  static Hashtable controlStates = new Hashtable();
  /// <summary>
  /// Created on demand by EnsureViewer from viewerFactory; SetViewer moves the closing hook onto
  /// it.
  /// </summary>
  private static HelpViewer viewer = null;
  private static Func<HelpViewer> viewerFactory = null;
  /// <summary>
  /// Set on MouseEnter, cleared on MouseLeave or when the control is disposed.
  /// </summary>
  private static Control activeControl = null;
  /// <summary>
  /// Non-null only while the help cursor replaces activeControl's own cursor, which it holds so it
  /// can be put back.
  /// </summary>
  private static Cursor savedCursor = null;
  private static Timer cursorTimer = null;
  private sealed class ControlState
  {
    public String TopicName = String.Empty;
  }

  /// <summary>
  /// The timer starts when the type loads, so the Ctrl check runs on every tick even when the mouse
  /// is still.
  /// </summary>
  static HelpTopicProvider()
  {
    cursorTimer = new Timer();
    cursorTimer.Interval = 250;
    cursorTimer.Tick += OnCursorTimerTick;
    cursorTimer.Enabled = true;
  }

  public HelpTopicProvider()
  {
  }

  public HelpTopicProvider(IContainer container) : this()
  {
    container.Add(this);
  }

  static void OnCursorTimerTick(object sender, EventArgs e)
  {
    UpdateHelpCursor();
  }

  /// <summary>
  /// Cancelling the close and hiding instead keeps the same viewer for later DisplayHelp calls.
  /// </summary>
  private static void OnViewerClosing(object sender, CancelArgs e)
  {
    e.Cancel = true;
    ((HelpViewer)sender).Hide();
  }

  private static void UpdateHelpCursor()
  {
    if (activeControl != null)
    {
      // Equality means Ctrl alone; Ctrl together with Shift or Alt does not count.
      bool controlIsPressed = (Control.ModifierKeys == Keys.Control);

      // Acts only when the Ctrl state differs from whether a cursor is saved, so repeated ticks
      // with no change do nothing.
      if (controlIsPressed != (savedCursor != null))
      {
        if (controlIsPressed)
        {
          savedCursor = activeControl.Cursor;
          activeControl.Cursor = Cursors.Help;
        }
        else
        {
          RestoreCursor();
        }
      }
    }
  }

  private static void RestoreCursor()
  {
    if (activeControl != null)
    {
      if (savedCursor != null)
      {
        activeControl.Cursor = savedCursor;
        savedCursor = null;
      }
    }
  }

  /// <summary>
  /// Skipped while a cursor is saved, so the saved original is never overwritten with the help
  /// cursor.
  /// </summary>
  private static void RefreshCursor()
  {
    if (savedCursor == null)
    {
      UpdateHelpCursor();
    }
  }

  private static void EnsureViewer()
  {
    if (viewer == null) // If the help viewer is null
    {
      if (GetViewerFactory() != null) // If the viewer factory is not null
      {
        SetViewer(GetViewerFactory().Invoke()); // Initialize with the function call
      }
    }
  }

  internal static Control GetActiveControl()
  {
    return activeControl;
  }

  /// <summary>
  /// Restoring first gives the old control its own cursor back; the new control gets the help
  /// cursor at once if Ctrl is already held.
  /// </summary>
  internal static void SetActiveControl(Control source)
  {
    RestoreCursor();
    activeControl = source;
    RefreshCursor();
  }

  internal static Func<HelpViewer> GetViewerFactory()
  {
    return viewerFactory;
  }

  /// <summary>
  /// An existing viewer is detached and disposed, so the next EnsureViewer builds one from the new
  /// factory.
  /// </summary>
  internal static void SetViewerFactory(Func<HelpViewer> hwC)
  {
    viewerFactory = hwC;

    if (viewer != null) // If there is already an active help viewer
    {
      HelpViewer previousHw = GetViewer();
      SetViewer(null); // Clear it
      previousHw.Dispose(); // Dispose of it
    }
  }

  internal static HelpViewer GetViewer()
  {
    return viewer;
  }

  /// <summary>
  /// The closing handler moves from the old viewer to the new one, so only the current viewer is
  /// hooked.
  /// </summary>
  internal static void SetViewer(HelpViewer helpWindow)
  {
    if (viewer != null)
    {
      viewer.HelpViewerClosing -= OnViewerClosing;
    }

    viewer = helpWindow;

    if (viewer != null)
    {
      viewer.HelpViewerClosing += OnViewerClosing;
    }
  }

  public static bool DisplayHelp()
  {
    EnsureViewer();

    if (GetViewer() != null)
    {
      GetViewer().Show();
      GetViewer().BringToFront();
      return true;
    }
    return false;
  }

  /// <summary>
  /// An empty topic or no viewer shows a message box and returns false; otherwise the result is
  /// that of NavigateToTopic.
  /// </summary>
  public static bool ShowTopic(string topicName)
  {
    if (!string.IsNullOrEmpty(topicName) && DisplayHelp())
    {
      return GetViewer().NavigateToTopic(topicName);
    }
    else
    {
      MessageBox.Show(StringDecoder.Decode(-1375293892), StringDecoder.Decode(-1375335605), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
      return false;
    }
  }

  /// <summary>
  /// Walks up the parents, so a text box with no topic inside a panel that has one shows the
  /// panel's topic; returns false if no ancestor has a topic.
  /// </summary>
  private bool ShowHelpFor(Control control)
  {
    bool helpFound = false;

    while (!helpFound && control != null)
    {
      string controlHelp = GetTopicName(control);

      if (!string.IsNullOrEmpty(controlHelp))
      {
        helpFound = true;
        ShowTopic(GetTopicName(control));
      }
      else
      {
        control = control.Parent;
      }
    }

    return helpFound;
  }

  /// <summary>
  /// Handlers are attached only when the state is first created, so each control is hooked once
  /// however often it is looked up.
  /// </summary>
  private ControlState GetControlState(Control control)
  {
    //creates and stores control data if necessary
    if (!controlStates.ContainsKey(control))
    {
      ControlState controlData = new ControlState();

      controlStates[control] = controlData;

      control.KeyDown += (object sender, KeyEventArgs e) =>
      {
        if (e.KeyCode == Keys.F1)
        {
          // Ctrl+F1 targets the control under the mouse; plain F1 targets the control that
          // received the key.
          if (e.Modifiers == Keys.Control)
          {
            e.Handled = true;
            if (activeControl != null)
                ShowHelpFor(activeControl);
          }
          else if (e.Modifiers == Keys.None)
          {
            e.Handled = true;
            ShowHelpFor((Control)sender);
          }
        }
      };

      control.MouseEnter += (object sender, EventArgs e) => { SetActiveControl((Control)sender); };
      control.MouseLeave += (object sender, EventArgs e) => { SetActiveControl(null); };
      // Removing the entry and clearing the active control keeps the static table and cursor state
      // from holding a disposed control.
      control.Disposed += (object sender, EventArgs e) =>
      {
        controlStates.Remove(sender);
        if (activeControl == sender)
        {
          activeControl = null;
          savedCursor = null;
        }
      };
    }

    return (ControlState)controlStates[control];
  }

  private void ResetTopicName(Control control)
  {
    SetTopicName(control, null);
  }

  [Category("Help")]
  [Description("The help topic name for when the user presses F1 on this control.")]
  public string GetTopicName(Control control)
  {
    // Checks the table first so that reading the property creates no state and attaches no
    // handlers.
    if (controlStates.ContainsKey(control))
    {
      return GetControlState(control).TopicName;
    }

    return null;
  }

  public void SetTopicName(Control control, string topicName)
  {
    GetControlState(control).TopicName = topicName;
  }

  public bool CanExtend(Object target)
  {
    return (target is Control);
  }
}
