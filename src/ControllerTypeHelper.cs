using System;
using System.Collections.Generic;
using System.Linq;
using WiiMouse;

static class ControllerTypeHelper {
    static ControllerTypeHelper() {
        var controllerTypes = Enum.GetValues(typeof(ControllerType)).Cast<ControllerType>();
        ControllerTypes = controllerTypes.Where(c => c != ControllerType.Unknown);
    }

    static T GetAttributeOfType<T>(this Enum enumVal) where T : Attribute {
        var children = enumVal.GetType().GetMember(enumVal.ToString());
        var attributes = children[0].GetCustomAttributes(typeof(T), false);
        var singleAttributes = attributes.OfType<T>();
        var attribute = singleAttributes.SingleOrDefault();
        return attribute;
    }

    public static IEnumerable<ControllerType> ControllerTypes { get; private set; }

    public static ControllerType ControllerTypeFromClassType(Type t) {
        foreach (var ct in ControllerTypes) {
            if (ControllerClassType(ct) == t) return ct;
        }
        return ControllerType.Unknown;
    }

    public static ControllerType ControllerTypeFromControllerObject(object o) {
        if (null == o) {
            return ControllerType.Unknown;
        }
        return ControllerTypeFromClassType(o.GetType());
    }

    public static ControllerType TypeNameControllerType(string name) {
        if (name.Length > 1) {
            name = name.ToUpper();
            foreach (var ct in ControllerTypes) {
                if (name.StartsWith(ct.SimpleName())) return ct;
            }
        }
        return ControllerType.Unknown;
    }

    public static Type ControllerClassType(this ControllerType ct) {
        var info = ct.Info();
        return null == info ? null : info.ClassType;
    }

    public static ControllerType ControllerTypeByName(string name) {
        foreach (var ct in ControllerTypes) {
            if (name == ct.Name()) return ct;
        }
        return ControllerType.Unknown;
    }

    public static ControllerInfo Info(this ControllerType ct) {
        return ct.GetAttributeOfType<ControllerInfo>();
    }

    public static string Name(this ControllerType ct) {
        var info = ct.Info();
        if (null != info) {
            return info.Exclusive ? string.Format("{0} *", info.Name) : info.Name;
        }
        return string.Empty;
    }

    public static string SimpleName(this ControllerType ct) {
        var info = ct.Info();
        return null == info ? string.Empty : info.SimpleName;
    }

    public static bool Exclusive(this ControllerType ct) {
        var info = ct.Info();
        return null != info && info.Exclusive;
    }

    public static bool BalanceBoardCompatible(this ControllerType ct) {
        var info = ct.Info();
        return null != info && info.BalanceBoardCompatible;
    }
}
