using WiiMouseUtils.WiiMousePPJoy;

/// <summary>
/// The label each mapping input is registered under.
/// </summary>
internal static class MappingInputExtensions
{
    /// <summary>
    /// The name of the input's export attribute, the key RegisterAll put it under.
    /// </summary>
    internal static string GetMappingLabel(WiiMousePPJoyController.MappingInputs input)
    {
        return EnumRegistry<WiiMousePPJoyController.MappingInputs>.Get(input).GetName();
    }
}
