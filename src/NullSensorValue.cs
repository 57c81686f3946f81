/// <summary>
/// A digital signal, optionally named, whose analog value always reads zero.
/// </summary>
internal sealed class NullSensorValue : DigitalSignal {
    internal NullSensorValue() {
    }

    internal NullSensorValue(string name) : base(name) {
    }

    internal override float GetAnalogValue() {
        return 0f;
    }
}
