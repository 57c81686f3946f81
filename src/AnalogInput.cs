using System;
using System.Collections.Generic;

/// <summary>
/// Class for a "analog/absolute" value input, compared to a a digital button.
/// </summary>
internal class AnalogInput : ControlBase
{
    #region "Fields"

    /// <summary>
    /// This holds the raw value in device units. NaN marks a reading that is not available.
    /// </summary>
    protected float currentValue;
    protected float minimum;
    protected float maximum;
    #endregion

    #region "Initializers"

    /// <summary>
    /// Initializes a new instance of the AnalogInput class. 
    /// Default range is -1 to 1 with 0 being the starting point.
    /// </summary>
    internal AnalogInput()
    {
        minimum = -1.0f;
        maximum = 1.0f;
        currentValue = 0;
    }

    /// <summary>
    /// Initializes a new instance of the AnalogInput class. 
    /// </summary>
    /// <param name="valueMinimum">Minimum value of analog range.</param>
    /// <param name="valueMaximum">Maximum value of analog range.</param>
    /// <param name="name">Name of button.</param>
    internal AnalogInput(float valueMinimum, float valueMaximum, string name) : base(name)
    {
        minimum = valueMinimum;
        maximum = valueMaximum;
        // The value starts at the middle of the range. For a range of 0 to 255 that is 127.5.
        currentValue = (valueMinimum + valueMaximum) / 2;
    }

    /// <summary>
    /// Initializes a new instance of the AnalogInput class.
    /// </summary>
    /// <param name="valueMinimum">Minimum value of analog range.</param>
    /// <param name="valueMaximum">Maximum value of analog range.</param>
    internal AnalogInput(float valueMinimum, float valueMaximum)
    {
        minimum = valueMinimum;
        maximum = valueMaximum;
        currentValue = (valueMinimum + valueMaximum) / 2;
    }
    #endregion

    /// <summary>
    /// Analog button is reading.
    /// </summary>
    internal override ControlKind GetKind()
    {
        return ControlKind.Analog;
    }

    /// <summary>
    /// Execute the commands on this analog button.
    /// </summary>
    /// <param name="send">The list of outputs that get sent to the drivers that this button is affecting.</param>
    internal override void Bind(List<ControllerDevice> send)
    {
        float refFloat = GetRawLevel();
        // A NaN reading dispatches nothing. The level is read a second time for the actual call.
        if (!float.IsNaN(refFloat))
        {
            EventDispatcher.CommitMouseAction(this, send, GetRawLevel());
        }
    }

    /// <summary>
    /// Get the distance of the value from the center of the range, from 0 to 1.
    /// </summary>
    /// <returns>Absolute analog value, or 0 if the value is not a number.</returns>
    internal override float GetAnalogValue()
    {
        if (!float.IsNaN(currentValue))
        {
            // This is the distance from the center, scaled to 0..1 and not clamped. With a range
            // of 0 to 255 and a value of 255 it gives |1*2-1| = 1, and 127.5 gives 0.
            return Math.Abs((currentValue - minimum) / (maximum - minimum) * 2f - 1f);
        }
        return 0f;
    }

    /// <summary>
    /// Get the minimum usable value for this analog button.
    /// </summary>
    /// <returns>The raw analog value minimum.</returns>
    internal float GetMinimum()
    {
        return minimum;
    }

    /// <summary>
    /// Get the maximum usable value for this analog button.
    /// </summary>
    /// <returns>The raw analog value maximum.</returns>
    internal float GetMaximum()
    {
        return maximum;
    }

    /// <summary>
    /// Get the value currently stored in this analog button.
    /// </summary>
    /// <returns>Current value of the analog button.</returns>
    internal float GetValue()
    {
        return currentValue;
    }

    /// <summary>
    /// Set the value currently stored in this analog button.
    /// </summary>
    /// <param name="newValue">New value of the analog button.</param>
    internal void SetValue(float newValue)
    {
        this.currentValue = newValue;
    }

    internal override float GetLevel()
    {
        return GetValue();
    }

    internal override void SetLevel(float newValue)
    {
        SetValue(newValue);
    }

    /// <summary>
    /// Takes the raw value currently held and converts it into a value from -1 to 1 based on the maximum and minimum.
    /// </summary>
    /// <returns>Value corrected/converted into a valid range of -1 to 1.</returns>
    internal override float GetRawLevel()
    {
        if (!float.IsNaN(currentValue))
        {
            // The value is mapped linearly to -1..1. With a range of 0 to 200 and a value of 150
            // it gives 2*0.75-1 = 0.5.
            float tmb = (2 * ((currentValue - minimum) / (maximum - minimum))) - 1;
            // Values outside the range are clamped, so a value of 250 in a range of 0 to 200 gives
            // 1 rather than 1.5.
            if (tmb > 1)
            {
                tmb = 1;
            }
            else if (tmb < -1)
            {
                tmb = -1;
            }
            return tmb;
        }
        // A NaN value is passed through unchanged, and callers check for it.
        return currentValue;
    }
}
