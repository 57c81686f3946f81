/*
 * Maps control ids to controls and acts on every entry: resetting samples, binding to devices, and
 * picking the control with the strongest analog reading. Load and WriteToEncoder move the bindings
 * as a list of records, each an id, a count and that many bindings; Load calls RefreshAll before
 * adding what it reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class ProfileIndex : Dictionary<String, ControlBase>
{
    public ProfileIndex() { }

    internal bool TryGetBest(ref KeyValuePair<String, ControlBase> rKeyValuePair)
    {
        KeyValuePair<String, ControlBase> HighestKeyValuePair = new KeyValuePair<String, ControlBase>();
        float HighestValue = 0;
        bool changedHighest = false;
        float vCurValue;
        foreach (var vKeyValue in this)
        {
            vCurValue = vKeyValue.Value.GetAnalogValue();
            // Only positive readings can win, since the best starts at 0. On a tie the later entry
            // wins, but the flag turns false: 0.5 then 0.5 returns false.
            if (vCurValue >= HighestValue && vCurValue != 0)
            {
                changedHighest = vCurValue > HighestValue;
                HighestKeyValuePair = vKeyValue;
                HighestValue = vCurValue;
            }
        }
        rKeyValuePair = HighestKeyValuePair;
        return changedHighest;
    }
    internal void RefreshAll()
    {
        foreach (var vKeyValue in this)
        {
            vKeyValue.Value.ResetSamples();
        }
    }
    internal void ProcessAll(List<ControllerDevice> Devices)
    {
        foreach (var vKeyValue in this)
        {
            vKeyValue.Value.Bind(Devices);
        }
    }
    internal void Load(HexStreamReader Reader)
    {

        RefreshAll();
        // The first int is skipped, matching the entry count WriteToEncoder puts first.
        if (Reader.BytesLeft >= 8)
        {
            Reader.ReadInt();
            while (Reader.BytesLeft > 0)
            {
                String ControlId = Reader.ReadString();
                ControlBase vControl;
                if (this.ContainsKey(ControlId))
                    vControl = this[ControlId];
                else
                    vControl = null;
                // Bindings for unknown ids are still read, so the next record starts at the right
                // position.
                for (int count = Reader.ReadInt(), i = 0; i < count; i++)
                {
                    ControlBinding vBinding = ControlBinding.Read(Reader);
                    if (vControl != null)
                        vControl.GetSamples().Add(vBinding);
                }
            }
        }
    }
    public void WriteToEncoder(BinaryEncoder encoder)
    {
        encoder.Write(this.Count);
        foreach (var vControls in this)
        {
            encoder.Write(vControls.Key);
            encoder.Write(vControls.Value.GetSamples().Count);
            foreach (ControlBinding vBinding in vControls.Value.GetSamples())
            {
                vBinding.WriteToEncoder(encoder);
            }
        }
    }
    internal int GetHighestLevel()
    {
        // Starting at -1 means an empty index returns -1.
        int longestID = -1;
        int CurID;
        foreach (var vKeyValue in this)
        {
            CurID = vKeyValue.Value.SampleCount();
            if (CurID > longestID)
                longestID = CurID;
        }
        return longestID;
    }
}
