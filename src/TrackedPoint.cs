using System.Drawing;

/// <summary>
/// A tracked point with its group, capacity and flags.
/// </summary>
internal sealed class TrackedPoint
{
    protected PointF position;
    protected int groupId;
    protected int capacity;
    protected int flags;

    /// <summary>
    /// Flags start at 0 until SetFlags is called.
    /// </summary>
    internal TrackedPoint(float x, float y, int groupId, int capacity)
    {
        position = new PointF(x, y);
        this.groupId = groupId;
        this.capacity = capacity;
        flags = 0;
    }

    internal int GetFlags()
    {
        return flags;
    }

    internal void SetFlags(int flags)
    {
        this.flags = flags;
    }

    internal PointF GetPosition()
    {
        return position;
    }

    internal void SetPosition(PointF position)
    {
        this.position = position;
    }

    internal int GetCapacity()
    {
        return capacity;
    }

    internal void SetCapacity(int capacity)
    {
        this.capacity = capacity;
    }

    internal int GetGroupId()
    {
        return groupId;
    }

    internal void SetGroupId(int groupId)
    {
        this.groupId = groupId;
    }
}
