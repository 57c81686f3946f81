using System;

/// <summary>
/// Describes a controller type on its ControllerType field: the names shown and matched, whether it
/// takes the remote exclusively, whether a balance board can drive it, and the class created for it.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
internal sealed class ControllerInfo : Attribute
{
    internal ControllerInfo(string name, string simpleName, bool exclusive, bool balanceBoardCompatible, Type classType)
    {
        Name = name;
        SimpleName = simpleName;
        Exclusive = exclusive;
        BalanceBoardCompatible = balanceBoardCompatible;
        ClassType = classType;
    }

    internal string Name { get; }

    internal string SimpleName { get; }

    internal bool Exclusive { get; }

    internal bool BalanceBoardCompatible { get; }

    internal Type ClassType { get; }
}
