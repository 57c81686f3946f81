using WiiMouseUtils.Processing;

/// <summary>
/// A combo box listing the off-screen modes.
/// </summary>
internal sealed class OffScreenModeComponent : EnumComboBox<OffScreenModeType>
{
}
