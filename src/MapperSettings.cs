using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
/// <summary>
/// A collection of <c>ControllerDevice</c>s.
/// </summary>
sealed class MapperSettings : List<ControllerDevice> {
    protected ProfileIndex encoder = new ProfileIndex();

    #region Constructors 
    public MapperSettings()
        : base()
    {
    }

    #endregion

    #region Public Methods
    /// <summary>
    /// Gets the highest axis count of the devices.
    /// </summary>
    internal uint MaxPrimaryIndex() {
        uint max = 0;
        foreach (ControllerDevice device in this) {
            if (device.GetAxisCount() > max)
                max = device.GetAxisCount();
        }
        return max;
    }

    /// <summary>
    /// Encoded form of the profile index.
    /// </summary>
    internal string ToEncodedString()
    {
        BinaryEncoder bre = new BinaryEncoder();
        encoder.WriteToEncoder(bre);
        return bre.ToString();
    }

    internal void AddText(string text)
    {
        encoder.Load(new HexStreamReader(text));
    }

    /// <summary>
    /// Gets the highest button count of the devices.
    /// </summary>
    internal uint MaxSecondaryIndex() {
        uint max = 0;
        foreach (ControllerDevice device in this) {
            if (device.GetButtonCount() > max)
                max = device.GetButtonCount();
        }
        return max;
    }

    internal ProfileIndex GetEncoder() {
        return this.encoder;
    }

    internal uint MaxTertiaryIndex() {
        uint maxIndex = 0;
        foreach (ControllerDevice device in this) {
            if (device.GetIndex() > maxIndex)
                maxIndex = device.GetIndex();
        }
        return maxIndex;
    }

    protected void FillSlots(uint firstIndex, uint colour, bool autoGenerate) {
        int neededSize = GetEncoder().GetHighestLevel() + 1;
        List<uint> idx = ControllerDevice.FindDevices((uint)neededSize);

        int i;
        foreach(ControllerDevice device in this) {
            i = idx.IndexOf(device.GetIndex());
            if (i != -1) {
                idx.RemoveAt(i);
            }
        }

        while(this.Count < neededSize) {
            if (idx.Count > 0) {
                uint newIndex = idx[0];
                idx.RemoveAt(0);
                if(autoGenerate) {
                    this.Add(MappingRegistry.CreateDefaultDevice(newIndex));
                } else {
                    this.Add(new ControllerDevice(newIndex, firstIndex, colour));
                }
            } else {
                uint newIndex = MaxTertiaryIndex() + 1;
                if (autoGenerate) {
                    this.Add(MappingRegistry.CreateDefaultDevice(newIndex));
                } else {
                    this.Add(new ControllerDevice(newIndex, firstIndex, colour));
                }
            }
        }
    }

    internal void Commit(bool resetLayout)
    {
        if (resetLayout)
        {
            ResetLayout();
        }
        encoder.ProcessAll(this);
    }

    internal void Commit() {
        Commit(true);
    }

    internal void ResetLayout() {
        foreach (ControllerDevice device in this) {
            device.ClearAxes();
            device.ClearButtons();
        }
    }

    internal void ClearEncoder() {
        encoder.RefreshAll();
    }

    internal void AddSlots(uint firstIndex, uint colour) {
        FillSlots(firstIndex, colour, false);
    }

    internal void AddDefaultSlot() {
        FillSlots(0, 0, true);
    }

    internal void CommitChanges() {
        foreach (ControllerDevice device in this) {
            device.Flush();
        }
    }
    #endregion

}
