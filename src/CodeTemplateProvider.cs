/*
 * Builds editor code snippets for reflected methods and properties from the
 * MethodTemplateAttribute or PropertyTemplateAttribute attached to them. Each GetCodeTemplate
 * overload reads the single template attribute, then private builders compose three texts: a
 * description, a declaration prefixed by the declaring type or class alias, and a subroutine line.
 * The parameter builders walk the attribute's ParameterNames in order and look each one up among
 * the member's real parameters by name. The attribute therefore decides which parameters appear
 * and in what order, while reflection supplies modifiers and types. Format strings come from
 * StringDecoder and are filled with String.Format.
 */
#region

using System;
using System.Reflection;
using System.Text;

#endregion

internal sealed class CodeTemplateProvider : TemplateProviderBase, ICodeTemplateProvider
{
    #region Constructors

    internal CodeTemplateProvider()
    {
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Produces one indented line per template parameter name that matches a real parameter, in the
    /// form "    [ParamArray ][Out |ByRef ][[]Name[]] As Value", where Value is the attribute's
    /// ParameterValues entry at the same index.
    /// </summary>
    private string BuildEventParameterString(MethodTemplateAttribute Properties, MethodInfo Element)
    {
        StringBuilder Builder = new StringBuilder();
        System.Reflection.ParameterInfo[] Parameters = Element.GetParameters();
        // Keyed by parameter name, so lookups below follow the attribute's order rather than the
        // method signature's order.
        System.Collections.Generic.Dictionary<string, System.Reflection.ParameterInfo> Dictionary = new System.Collections.Generic.Dictionary<string, System.Reflection.ParameterInfo>();
        foreach (System.Reflection.ParameterInfo Parameter in Parameters)
        {
            Dictionary[Parameter.Name] = Parameter;
        }
        for (int i = 0; i < Properties.ParameterNames().Length; i++)
        {
            System.Reflection.ParameterInfo Parameter;
            // Names in the attribute with no matching parameter produce no output at all.
            if (Dictionary.TryGetValue(Properties.ParameterNames()[i], out Parameter))
            {
                // When ParameterValues is shorter than ParameterNames, a matched parameter past
                // its end still gets an empty line from the AppendLine below.
                if (Properties.ParameterValues().Length > i)
                {
                    Builder.Append("    ");
                    if (System.Attribute.IsDefined(Parameter, typeof (System.ParamArrayAttribute)))
                    {
                        Builder.Append("ParamArray ");
                    }
                    // Out is checked first because out parameters are also by-ref types; this
                    // keeps a parameter from getting both Out and ByRef.
                    if (Parameter.IsOut)
                    {
                        Builder.Append("Out ");
                    }
                    else
                    {
                        if (Parameter.ParameterType.IsByRef)
                        {
                            Builder.Append("ByRef ");
                        }
                    }
                    // Optional parameters are wrapped in square brackets, e.g. "[count]".
                    if (Parameter.IsOptional)
                    {
                        Builder.Append('[');
                    }
                    Builder.Append(Parameter.Name);
                    if (Parameter.IsOptional)
                    {
                        Builder.Append(']');
                    }
                    Builder.Append(" As ");
                    Builder.Append(Properties.ParameterValues()[i]);
                }
                Builder.AppendLine();
            }
        }
        // A closing blank line is added even when no parameter matched, unlike the property
        // version, which adds it only when there was output.
        Builder.AppendLine();
        return Builder.ToString();
    }

    /// <summary>
    /// Builds a comma-separated parameter list. With IncludeParameterName true it gives "Int32
    /// count"-style entries for a signature. With false it gives bare names for a call.
    /// </summary>
    private string BuildEventTypeString(MethodTemplateAttribute Properties, MethodInfo Element, bool IncludeParameterName)
    {
        StringBuilder Builder = new StringBuilder();
        System.Reflection.ParameterInfo[] Parameters = Element.GetParameters();
        System.Collections.Generic.Dictionary<string, System.Reflection.ParameterInfo> Dictionary = new System.Collections.Generic.Dictionary<string, System.Reflection.ParameterInfo>();
        foreach (System.Reflection.ParameterInfo Parameter in Parameters)
        {
            Dictionary[Parameter.Name] = Parameter;
        }
        for (int i = 0; i < Properties.ParameterNames().Length; i++)
        {
            System.Reflection.ParameterInfo Parameter;
            if
                (Dictionary.TryGetValue(Properties.ParameterNames()[i], out Parameter))
            {
                // Number of entries emitted for this parameter. A ParamArray parameter in a call
                // list expands to three numbered entries, the last one ending in a semicolon:
                // "args" becomes "args1, args2, args3;".
                int Interval = 1;
                if (System.Attribute.IsDefined(Parameter, typeof (System.ParamArrayAttribute)))
                {
                    if (!IncludeParameterName)
                    {
                        Interval = 3;
                    }
                    else
                    {
                        // In the typed form a ParamArray parameter gets the keyword once and a
                        // single entry instead of the expansion.
                        Builder.Append("ParamArray ");
                    }
                }
                for (int i2 = 0; i2 < Interval; i2++)
                {
                    if (Parameter.IsOut)
                    {
                        Builder.Append("Out ");
                    }
                    else
                    {
                        if (Parameter.ParameterType.IsByRef)
                        {
                            Builder.Append("ByRef ");
                        }
                    }
                    if (IncludeParameterName)
                    {
                        if (Parameter.IsOut || Parameter.ParameterType.IsByRef)
                        {
                            // Reflection names a by-ref type with a trailing ampersand, e.g.
                            // "Int32&", so it is stripped to "Int32".
                            Builder.Append(Parameter.ParameterType.Name.Replace("&", String.Empty));
                        }
                        else
                        {
                            Builder.Append(Parameter.ParameterType.Name);
                        }
                        Builder.Append(' ');
                    }
                    Builder.Append(Parameter.Name);
                    if (Interval > 1)
                    {
                        Builder.Append(i2 + 1);
                    }
                    if (Interval > 1 && i2 == Interval - 1)
                    {
                        Builder.Append(";");
                    }
                    Builder.Append(", ");
                }
            }
        }
        // Removes the trailing ", " left by the last entry. An empty list stays empty.
        if (Builder.Length >= 2)
        {
            Builder.Length -= 2;
        }
        return Builder.ToString();
    }

    private string BuildEventDeclarationString(MethodTemplateAttribute Properties, string ClassAlias, MethodInfo Element)
    {
        // The prefix is the declaring type's name plus "." for static methods. For instance
        // methods it is the alias plus ".", or nothing when the alias is empty.
        return String.Format(StringDecoder.Decode(-1375319425), Element.IsStatic ? Element.DeclaringType.Name + "." : ClassAlias.Length > 0 ? ClassAlias + "." : String.Empty, Element.Name, BuildEventTypeString(Properties, Element, false));
    }

    private string BuildEventSignatureString(MethodTemplateAttribute Properties, MethodInfo Element)
    {
        // Combines the return type name, the method name and the typed parameter list.
        return String.Format(StringDecoder.Decode(-1375319399), Element.ReturnType.Name, Element.Name, BuildEventTypeString(Properties, Element, true));
    }

    private string BuildEventSubroutineString(MethodTemplateAttribute Properties, MethodInfo Element)
    {
        // Shares its format string with BuildPropertySubroutineString. The first argument is the
        // literal "static" or "instance".
        return String.Format(StringDecoder.Decode(-1375319380), Element.IsStatic ? "static" : "instance", Element.Name, Properties.Description());
    }

    private string BuildEventDescriptionString(MethodTemplateAttribute Properties, MethodInfo Element)
    {
        string format = StringDecoder.Decode(-1375319342);
        // Fills the description format with the name, static/instance word, attribute description,
        // the per-parameter lines and the signature, in that argument order.
        return String.Format(format, Element.Name, Element.IsStatic ? "static" : "instance", Properties.Description(), BuildEventParameterString(Properties, Element), BuildEventSignatureString(Properties, Element));
    }

    /// <summary>
    /// Same line layout as BuildEventParameterString, but over index parameters and without
    /// modifier keywords or optional brackets.
    /// </summary>
    private string BuildPropertyParameterString(PropertyTemplateAttribute Properties, PropertyInfo Element)
    {
        StringBuilder Builder = new StringBuilder();
        System.Reflection.ParameterInfo[] Parameters = Element.GetIndexParameters();
        System.Collections.Generic.Dictionary<string, System.Reflection.ParameterInfo> Dictionary = new System.Collections.Generic.Dictionary<string, System.Reflection.ParameterInfo>();
        foreach (System.Reflection.ParameterInfo Parameter in Parameters)
        {
            Dictionary[Parameter.Name] = Parameter;
        }
        for (int i = 0; i < Properties.ParameterNames().Length; i++)
        {
            System.Reflection.ParameterInfo Parameter;
            if (Dictionary.TryGetValue(Properties.ParameterNames()[i], out Parameter))
            {
                if (Properties.ParameterValues().Length > i)
                {
                    Builder.Append("    ");
                    Builder.Append(Parameter.Name);
                    Builder.Append(" As ");
                    Builder.Append(Properties.ParameterValues()[i]);
                }
                Builder.AppendLine();
            }
        }
        // The closing blank line is only added when at least one line was written, so a
        // non-indexed property yields an empty string.
        if (Builder.Length > 0)
        {
            Builder.AppendLine();
        }
        return Builder.ToString();
    }

    /// <summary>
    /// Lists matched index parameters inside square brackets, e.g. "[Int32 index]" typed or
    /// "[index]" untyped. A non-indexed property gives an empty string.
    /// </summary>
    private string BuildPropertyTypeString(PropertyTemplateAttribute Properties, PropertyInfo Element, bool IncludeParameterName)
    {
        StringBuilder Builder = new StringBuilder();
        System.Reflection.ParameterInfo[] Parameters = Element.GetIndexParameters();
        System.Collections.Generic.Dictionary<string, System.Reflection.ParameterInfo> Dictionary = new System.Collections.Generic.Dictionary<string, System.Reflection.ParameterInfo>();
        foreach (System.Reflection.ParameterInfo Parameter in Parameters)
        {
            Dictionary[Parameter.Name] = Parameter;
        }
        for (int i = 0; i < Properties.ParameterNames().Length; i++)
        {
            System.Reflection.ParameterInfo Parameter;
            if (Dictionary.TryGetValue(Properties.ParameterNames()[i], out Parameter))
            {
                if (IncludeParameterName)
                {
                    Builder.Append(Parameter.ParameterType.Name);
                    Builder.Append(' ');
                }
                Builder.Append(Parameter.Name);
                Builder.Append(", ");
            }
        }
        if (Builder.Length >= 2)
        {
            Builder.Length -= 2;
            // Brackets are only added inside this branch, i.e. when at least one parameter was
            // appended.
            Builder.Insert(0, '[');
            Builder.Append(']');
        }
        return Builder.ToString();
    }

    /// <summary>
    /// Yields "{ Get }", "{ Set }" or "{ Get  Set }" depending on the accessors present.
    /// </summary>
    private string BuildPropertyAccessorString(PropertyInfo Element)
    {
        StringBuilder Builder = new StringBuilder();
        Builder.Append("{");
        if (Element.CanRead)
        {
            Builder.Append(" Get ");
        }
        if (Element.CanWrite)
        {
            Builder.Append(" Set ");
        }
        Builder.Append("}");
        return Builder.ToString();
    }

    private bool PropertyHasParameters(PropertyInfo Element)
    {
        return Element.GetIndexParameters().Length > 0;
    }

    /// <summary>
    /// Decides static versus instance from the getter when the property is readable, otherwise from
    /// the setter.
    /// </summary>
    private bool PropertyAccessStatic(PropertyInfo Element)
    {
        if (Element.CanRead)
        {
            return Element.GetGetMethod().IsStatic;
        }
        return Element.GetSetMethod().IsStatic;
    }

    /// <summary>
    /// The two-argument overload formats the full signature; the three-argument one only builds the
    /// bracketed index list.
    /// </summary>
    private string BuildPropertyTypeString(PropertyTemplateAttribute Properties, PropertyInfo Element)
    {
        return String.Format(StringDecoder.Decode(-1375319276), Element.PropertyType.Name, Element.Name, BuildPropertyTypeString(Properties, Element, true));
    }

    private string BuildPropertySubroutineString(PropertyTemplateAttribute Properties, PropertyInfo Element)
    {
        return String.Format(StringDecoder.Decode(-1375319380), PropertyAccessStatic(Element) ? StringDecoder.Decode(-1375319244) : StringDecoder.Decode(-1375319259), Element.Name, Properties.Description());
    }

    private string BuildPropertyDeclarationString(PropertyTemplateAttribute Properties, string ClassAlias, PropertyInfo Element)
    {
        // Starts with the declaring type name for static properties, else the alias. ".Name" is
        // added only for non-indexed properties, with the dot omitted when an instance alias is
        // empty. Alias "obj" gives "obj.Count" for a plain property and "obj[index]" for an
        // indexed one.
        return String.Format("{0}{1}{2}", PropertyAccessStatic(Element) ? Element.DeclaringType.Name : ClassAlias, !PropertyHasParameters(Element) ? (PropertyAccessStatic(Element) || ClassAlias.Length > 0 ? "." : String.Empty) + Element.Name : String.Empty, BuildPropertyTypeString(Properties, Element, false));
    }

    private string BuildPropertyDescriptionString(PropertyTemplateAttribute Properties, PropertyInfo Element)
    {
        string format = StringDecoder.Decode(-1375319190);
        // Argument order: name, static/instance word, description, index parameter lines, typed
        // signature, accessor list.
        return String.Format(format, Element.Name, PropertyAccessStatic(Element) ? StringDecoder.Decode(-1375319244) : StringDecoder.Decode(-1375319259), Properties.Description(), BuildPropertyParameterString(Properties, Element), BuildPropertyTypeString(Properties, Element), BuildPropertyAccessorString(Element));
    }

    #endregion

    #region Public methods

    public ScriptEditorControl.CodeSnippet GetCodeTemplate(MethodInfo Element, string Alias, out string Problem)
    {
        Problem = null;
        string Description = null;
        string Declaration = null;
        string Subroutine = null;
        // Inherited attributes are included in the search.
        object[] Properties = Element.GetCustomAttributes(typeof (MethodTemplateAttribute), true);
        // Exactly one attribute is required. With none or several, every text and Problem stay
        // null and the method returns null.
        if (Properties.Length == 1)
        {
            MethodTemplateAttribute Property = (MethodTemplateAttribute) Properties[0];
            Description = BuildEventDescriptionString(Property, Element);
            Declaration = BuildEventDeclarationString(Property, Alias, Element);
            Subroutine = BuildEventSubroutineString(Property, Element);
            Problem = Property.Problem();
        }
        // A snippet is returned only when the attribute reports a non-null Problem; otherwise the
        // result is null even if the texts were built.
        if (Problem != null)
        {
            return new ScriptEditorControl.CodeSnippet(Declaration, Subroutine, Description);
        }
        return null;
    }

    public ScriptEditorControl.CodeSnippet GetCodeTemplate(PropertyInfo Element, string Alias, out string Problem)
    {
        Problem = null;
        string Description = null;
        string Declaration = null;
        string Subroutine = null;
        object[] Properties = Element.GetCustomAttributes(typeof (PropertyTemplateAttribute), true);
        if (Properties.Length == 1)
        {
            PropertyTemplateAttribute Property = (PropertyTemplateAttribute) Properties[0];
            Description = BuildPropertyDescriptionString(Property, Element);
            Declaration = BuildPropertyDeclarationString(Property, Alias, Element);
            Subroutine = BuildPropertySubroutineString(Property, Element);
            Problem = Property.Problem();
        }
        if (Problem != null)
        {
            return new ScriptEditorControl.CodeSnippet(Declaration, Subroutine, Description);
        }
        return null;
    }

    #endregion
}
