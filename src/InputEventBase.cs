/// <summary>
/// Base of the input events a hook raises; a handler sets Stop to keep the input from going on to
/// other programs.
/// </summary>
internal class InputEventBase
{
  public virtual bool Stop { get; set; }
}
