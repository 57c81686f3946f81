/*
 * Adds a gray "Wiimote Disabled" label to the base status drawing, and defines an event argument
 * that carries a topic name.
 */
using System;
using System.Drawing;
using WiimoteLib;

sealed class StatusOverlay : PointerTracker
{
  public StatusOverlay()
    : base()
  {
  }

  internal override void DrawStatusText(Graphics d, int x, int y, WiimoteState ws, WiimoteHandle env, bool disabled)
  {
    if (disabled)
      d.DrawString("Wiimote Disabled", BodyFont, Brushes.Gray, 10, 10);
    // The label is drawn at (10, 10), and the base call always receives false for disabled.
    base.DrawStatusText(d, x, y, ws, env, false);
  }
}

public sealed class TopicEventArgs : EventArgs
{
  protected string topicName;

  public TopicEventArgs(string topicName)
  {
    this.topicName = topicName;
  }

  public string TopicName
  {
    get { return topicName; }
  }
}
