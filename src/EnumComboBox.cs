using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;

/// <summary>
/// A combo box listing the members of an enumeration.
/// </summary>
public class EnumComboBox<T> : ComboBox where T : struct
{
    /// Constructor
    public EnumComboBox()
    {
        this.InitializeComponent();

        // Skips reflection over the enum while the designer hosts the control, so the design
        // surface shows an empty box.
        if (!IsDesignMode())
            LoadEnumItems();
    }

    private System.ComponentModel.IContainer components;

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
    }

    /// <summary>
    /// Tells whether the control is being used by the designer.
    /// </summary>
    protected bool IsDesignMode()
    {
        return (LicenseManager.UsageMode == LicenseUsageMode.Designtime);
    }

    /// <summary>
    /// Auto-populates the items with our enumeration descriptions.
    /// </summary>
    protected void LoadEnumItems()
    {
        this.BeginUpdate();
        try
        {
            // Uses a list-only style so the user can pick only a listed member, never free text.
            this.DropDownStyle = ComboBoxStyle.DropDownList;
            Items.Clear();

            var theEnumUnderlyingType = Enum.GetUnderlyingType(typeof(T));
            var theFieldAnnounced = false;
            var theFieldAnnouncedValue = default(T);

            // Only public static fields are the enum members; instance fields such as value__ are
            // left out.
            foreach (var theFieldInfo in typeof(T).GetFields(BindingFlags.GetField | BindingFlags.Static | BindingFlags.Public))
            {
                // look for description
                var theDescription = theFieldInfo.Name;
                // look for hide attribute
                var isHidden = false;
                foreach (var theAttribute in theFieldInfo.GetCustomAttributes(true))
                {
                    // If several members carry this attribute, the last one read wins as the
                    // initial selection.
                    if (theAttribute is UniqueFieldAttribute)
                    {
                        // An enum field is static, so the argument passed to GetValue is ignored;
                        // any object would do.
                        theFieldAnnouncedValue = (T)theFieldInfo.GetValue(theFieldInfo);
                        theFieldAnnounced = true;
                    }

                    if (theAttribute is FieldLabelAttribute)
                    {
                        // The shown label is whatever the attribute's ToString returns.
                        theDescription = theAttribute.ToString();
                    }

                    if (theAttribute is SingleUseFieldAttribute)
                    {
                        // Hidden members are not listed, so setting Value to one of them clears
                        // the selection.
                        isHidden = true;
                    }
                }

                if (!isHidden)
                {
                    Items.Add(new EnumItem(theDescription, (T)theFieldInfo.GetValue(theFieldInfo)));
                }
            }

            // Select the announced value (if such a value exists)
            if (theFieldAnnounced)
                this.Value = theFieldAnnouncedValue;
        }
        finally
        {
            // Runs even when reflection or a cast throws, so the box never stays frozen.
            EndUpdate();
        }
    }

    /// <summary>
    /// The selected value, or null when nothing is selected.
    /// </summary>
    [DefaultValue(null)]
    public T? BoxedValue
    {
        get
        {
            // With nothing selected this returns null, where Value would return default(T) and
            // hide the empty state.
            if (this.SelectedIndex != -1)
                return Value;
            else
                return null;
        }
        set
        {
            if (value.HasValue)
            {
                Debug.Assert(value != null && value.HasValue);
                Value = value.Value;
            }
            else
            {
                // A null value clears the selection and leaves the items in place.
                this.SelectedIndex = -1;
            }
        }
    }

    /// <summary>
    /// The selected value, or the default value when nothing is selected.
    /// </summary>
    public T Value
    {
        get
        {
            if (this.SelectedIndex != -1)
                return ((EnumItem)Items[this.SelectedIndex]).Value;
            else
                return default(T);
        }
        set
        {
            // Linear search by Equals; a value with no listed item clears the selection, it does
            // not throw.
            for (int index = 0; index < Items.Count; index++)
                if (((EnumItem)Items[index]).Value.Equals(value))
                {
                    this.SelectedIndex = index;
                    return;
                }
            this.SelectedIndex = -1;
        }
    }

    /// <summary>
    /// A container for showing the Description of enumerations in Combo Boxes
    /// </summary>
    public sealed class EnumItem
    {
        private string description;
        private T value;

        /// <summary>
        /// Consuctor
        /// </summary>
        public EnumItem(string text, T value)
        {
            // The class constraint only says struct, so the enum check happens at run time, when
            // each item is built.
            if (!typeof(T).IsEnum)
                throw new ArgumentException("EnumComboBoxItem.T must be enum");
            this.description = text;
            this.value = value;
        }

        /// <summary>
        /// Description to show
        /// </summary>
        public override string ToString()
        {
            return description;
        }

        /// <summary>
        /// Read-only value of the enum in this object.
        /// </summary>
        public T Value { get { return value; } }
    }
}
