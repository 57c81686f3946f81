/// <summary>
/// The pointer tracker of the named-pipe controller: its position, rotation and Motion Plus
/// orientation go into the data sent to pipe clients.
/// </summary>
internal sealed class PointerState : PointerTracker
{
	internal PointerState()
	{
	}
}
