/// <summary>
/// Reads the single T attribute on an enum value's member; returns null if absent, throws if
/// several.
/// </summary>
internal static class EnumExtensions {
    internal static T GetAttribute<T>(this System.Enum value) where T : System.Attribute {
        T attribute = System.Linq.Enumerable.SingleOrDefault(System.Linq.Enumerable.Cast<T>(value.GetType().GetMember(value.ToString())[0].GetCustomAttributes(typeof(T), false)));
        return attribute;
    }
}
