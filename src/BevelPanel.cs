using System.Windows.Forms;

/// <summary>
/// Thin panel drawn as an etched separator line.
/// </summary>
internal sealed class BevelPanel : Panel
{
	protected override void OnPaint(PaintEventArgs e)
	{
		ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle.Etched);
		base.OnPaint(e);
	}
}
