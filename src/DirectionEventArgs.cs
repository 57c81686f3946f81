#region

using System;

#endregion

/// <summary>
/// Event data carrying a direction; Name starts as the direction's enum text and may then be
/// changed independently.
/// </summary>
internal sealed class DirectionEventArgs : EventArgs
{
    #region Fields

    protected FlowDirection2 DirectionValue;
    protected string NameValue;

    #endregion

    #region Constructors

    public DirectionEventArgs(FlowDirection2 Direction)
    {
        DirectionValue = Direction;
        // Taken once here, so changing Name later does not affect Direction.
        NameValue = Direction.ToString();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the direction associated with this event.
    /// </summary>
    public FlowDirection2 Direction
    {
        get { return DirectionValue; }
    }

    /// <summary>
    /// Gets or sets the name of the direction.
    /// </summary>
    public string Name
    {
        get { return NameValue; }
        set { NameValue = value; }
    }

    #endregion
}
