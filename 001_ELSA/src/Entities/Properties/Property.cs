/*
 * Models editable form fields as Property objects and collects them into titled PropertyGroup
 * lists. A Property carries a name, a string value normalized by its PropertyType, range and
 * display settings, and a HasValue flag that its setters raise. PropertyGroup builds properties
 * through its Add overloads, keeps them in an ObservableCollection, and counts as valid when no
 * required property lacks a value; range checks live separately in Property.IsValid, which the
 * group does not call.
 */
namespace ELSA.Entities.Properties
{
    using Helper;
    using System;

    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;

    using Xamarin.Forms;

    /// <summary>
    /// Base class to present a "property" entry. The property has various attributes like name, current value and
    /// format.
    /// Furthermore a property is validatable so that an entity object can indicate which values are acceptable and which doesn't not.
    /// </summary>
    public class Property
    {
        /// <summary>
        /// Shared by every Property: each constructor call takes the current count as Id and then
        /// increments it, so the first property gets Id 0, the next 1.
        /// </summary>
        static public int InstanceCounter;

        string _value;

        /// <summary>
        /// Set in the constructor from the trimmed value, true only for exactly "J"; afterwards
        /// only BoolValue changes it, and Value updates leave it alone.
        /// </summary>
        bool _boolValue; // hack for the binding of the switches

        public Property(string name, string value, PropertyType type, Command selectionCommand = null)
        {
            this.Id = InstanceCounter++;
            HasValue = false;
            this.Name = name;
            // Type must be set before Value, because the Value setter reads Type to decide whether
            // to normalize numbers.
            this.Type = type;
            // With a null value the setter is skipped, so HasValue stays false; any non-null
            // value, even spaces trimmed to "", sets HasValue to true.
            if (value != null)
            {
                this.Value = value.Trim();
                this._boolValue = _value == "J";
            }
            this.ValueUpdated = selectionCommand;
            // With the full int range as default, IsValid rejects nothing on range until a caller
            // narrows MinValue or MaxValue.
            MinValue = Int32.MinValue;
            MaxValue = Int32.MaxValue;

            MissingValueErrorMessage = "Wert \"" + name + "\" fehlt.";

            //set value to false for buttons so it wont be validated
            if (Type == PropertyType.Button)
            {
                HasValue = false;
            }
            if (Type == PropertyType.MenuButton)
            {
                HasValue = false;
            }
            if (Type == PropertyType.SyncButton)
            {
                HasValue = false;
            }
            if (Type == PropertyType.ReadOnlyMenu)
            {
                HasValue = false;
            }
        }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public int Id { get; set; }       

        public string Name { get; private set; }

        public string Value
        {
            get { return _value; }
            set
            {
                // Numeric input gets comma decimals: "1.5" becomes "1,5" and "007" becomes "7".
                // Value must not be null for these two types since Replace is called on it; other
                // types store it unchanged.
                if (Type == PropertyType.Decimal || Type == PropertyType.Number)
                {
                    value = value.Replace(".", ",");
                    if (!value.Contains(","))
                    {
                        // Only whole numbers lose their leading zeros; "000" keeps one zero and
                        // "0,5" keeps its zero.
                        value = value.Length > 0 && value.Trim('0').Length == 0 ? "0" : value.TrimStart('0');
                    }
                }
                _value = value;
                // Any assignment, an empty string included, counts as filled for
                // FirstMissingProperty.
                HasValue = true;
            }
        }

        /// <summary>
        /// Hack for the binding of the switches. the switch had to be a
        /// boolean in order for the binding to work.
        /// </summary>
        public bool BoolValue
        {
            get { return _boolValue; }
            set
            {
                HasValue = true; _boolValue = value;
            }
        }

        public string PlaceHolder { get; set; }

        public string DisplayFormat { get; set; }

        public PropertyType Type { get; private set; }

        public bool IsRequired { get; set; }

        public bool HasValue { get; set; }

        public Command ValueUpdated { get; protected set; }

        public string MissingValueErrorMessage { get; set; }

        public override string ToString()
        {
            return string.Format("{0} = {1}", this.Name, this.Value);
        }

        public string GetFormattedString()
        {
            if (string.IsNullOrEmpty(DisplayFormat))
                return Value;

            if (Type == PropertyType.FormattedGenericDecimal || Type == PropertyType.Decimal)
            {
                if (!string.IsNullOrEmpty(Value))
                {
                    Tools.Helper.WriteDeviceLogging("Input: " + DisplayFormat + " : " + Value, "ELSA-mobile", Tools.MsgType.MSG);
                    CultureInfo culture = new CultureInfo("de-DE");
                    NumberFormatInfo numberFormat = new NumberFormatInfo();
                    numberFormat.NumberDecimalSeparator = ",";
                    numberFormat.NumberGroupSeparator = ".";
                    numberFormat.NumberGroupSizes = new int[] { 3 };

                    double formatValue = Convert.ToDouble(Value, numberFormat);
                    return string.Format(culture, this.DisplayFormat, formatValue);

                }
            }
            // Reached for other types and empty decimal values; the format receives the string
            // itself, so numeric specifiers such as N2 have no effect.
            return string.Format(this.DisplayFormat, this.Value);

        }

        /// <summary>
        /// Only the three numeric types are checked, all others return true. val is parsed with
        /// comma decimals and compared inclusively, so with MinValue 1 and MaxValue 10 "10" passes,
        /// "10,5" fails and "abc" fails through the catch.
        /// </summary>
        public bool IsValid(string val)
        {
            if (Type == PropertyType.Number || Type == PropertyType.Decimal || Type == PropertyType.FormattedGenericDecimal)
            {
                NumberFormatInfo numberFormat = new NumberFormatInfo();
                numberFormat.NumberDecimalSeparator = ",";
                numberFormat.NumberGroupSeparator = ".";
                numberFormat.NumberGroupSizes = new int[] { 3 };
                Tools.Helper.WriteDeviceLogging("Property.IsValid().Convert.ToDouble faild: Ungültiger Eingabewert \"value=" + val + "\"", "ELSA-mobile", Tools.MsgType.MSG);
                try
                {
                    double number = Convert.ToDouble(val, numberFormat);
                    if (number < MinValue || number > MaxValue)
                    {
                        return false;
                    }
                }
                catch
                {
                    Tools.Helper.WriteDeviceLogging("Property.IsValid().Convert.ToDouble faild: Ungültiger Eingabewert \"value=" + val + "\"", "ELSA-mobile", Tools.MsgType.MSG);
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Implementing IEnumerable&lt;Property&gt; alongside the Add overloads lets a group be filled
    /// with collection initializer syntax and iterated directly.
    /// </summary>
    public class PropertyGroup : IEnumerable<Property>
    {
        public string Title { get; private set; }

        public ObservableCollection<Property> Properties { get; private set; }


    public PropertyGroup(string title)
        {
            this.Title = title;
            this.Properties = new ObservableCollection<Property>();
        }

        public void Add(Property p)
        {
            this.Properties.Add(p);
        }

        /// <summary>
        /// Adds a new property to the property list.
        /// </summary>
        public Property Add(string name, string value, PropertyType type, Command command = null)
        {
            return Add(name, value, null, type, command);
        }

        /// <summary>
        /// Adds a new property to the property list.
        /// </summary>
        public Property Add(string name, string value, string placeholder, PropertyType type, Command command)
        {
            return this.Add(name, value, placeholder, type, command, false);
        }

        /// <summary>
        /// Adds a required property to the property list.
        /// </summary>
        public void AddRequired(string name, string value, string placeholder, PropertyType type, Command command)
        {
            this.Add(name, value, placeholder, type, command, true);
        }

        /// <summary>
        /// The other name-based Add overloads and AddRequired end here: the short one passes a null
        /// placeholder, the placeholder one passes required false, AddRequired passes true.
        /// </summary>
        public Property Add(string name, string value, string placeholder, PropertyType type, Command command, bool required)
        {
            var p = new Property(name, value, type, command);
            p.IsRequired = required;
            p.PlaceHolder = placeholder;
            this.Properties.Add(p);
            return p;
        }

        /// <summary>
        /// Required for the IEnumerable generic interface
        /// </summary>
        IEnumerator<Property> IEnumerable<Property>.GetEnumerator()
        {
            return this.Properties.GetEnumerator();
        }

        /// <summary>
        /// Required for the IEnumerable interface
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.Properties.GetEnumerator();
        }

        /// <summary>
        /// Returns the first required property, in insertion order, whose HasValue is false, or
        /// null when there is none or the group is empty.
        /// </summary>
        public Property FirstMissingProperty()
        {
            foreach (var property in this.Properties)
            {
                if (property.IsRequired && !property.HasValue)
                {
                    return property;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks only that required values are present, not ranges, so a required Number holding
        /// "abc" still passes here.
        /// </summary>
        public bool IsValid()
        {
            return this.FirstMissingProperty() == null;
        }
    }
}
