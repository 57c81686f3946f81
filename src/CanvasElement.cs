/*
 * Base for items placed on an ElementList canvas. Each one keeps its owner, a source key and a
 * rectangle, answers hit tests against that rectangle and tracks a selected flag. Subclasses
 * override the virtual snap, input and activation hooks, whose defaults do nothing or return
 * false.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using WiiMouseUtils;

#pragma warning disable CS1591

internal abstract class CanvasElement
{
  protected InputSimulator.VirtualKey2 source;
  protected RectangleF bounds;
  protected ElementList canvas;
  protected bool isSelected;

  internal CanvasElement(ElementList owner, InputSimulator.VirtualKey2 key, RectangleF area)
  {
    this.canvas = owner;
    this.source = key;
    this.bounds = area;
  }

  /// <summary>
  /// Edges are inclusive: bounds at (10,10) sized 20x20 hit the point (30,30). Because &amp;&amp;
  /// binds before ||, when includeCaptured is true the element that holds the canvas capture hits
  /// any point.
  /// </summary>
  internal bool HitTest(PointF point, bool includeCaptured)
  {
    return includeCaptured && this.canvas.GetCapture() == this || (point.X >= this.bounds.Left && point.X <= this.bounds.Right && point.Y >= this.bounds.Top && point.Y <= this.bounds.Bottom);
  }

  internal virtual bool TryGetSnapPoint(PointF point, ref float distance, ref PointF snapPoint)
  {
    return false;
  }

  internal virtual bool HandleInput(ElementList.InputEvent inputEvent)
  {
    return false;
  }

  internal virtual void OnDeactivate()
  {
  }

  internal virtual void OnActivate()
  {
  }

  internal virtual void Deselect()
  {
    this.isSelected = false;
  }

  internal virtual void Select()
  {
    this.isSelected = true;
  }

  internal ElementList GetCanvas()
  {
    return this.canvas;
  }

  internal bool IsSelected()
  {
    return this.isSelected;
  }

  internal InputSimulator.VirtualKey2 GetSource()
  {
    return this.source;
  }
}
