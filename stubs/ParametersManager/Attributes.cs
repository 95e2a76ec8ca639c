// Stand-in for the maker's parameters manager framework (ParametersManager.Valorizations.Attributes): typed attributes
// with value conversion, range check and change events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Attributes.Enum;

namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// Range of the values an attribute accepts: min and max and/or listed displayed texts.
    /// </summary>
    public class Range
    {
        private long? min;
        private long? max;
        private readonly HashSet<string> displayedValues = new HashSet<string>();

        /// <summary>
        /// While true, a value outside the range is refused.
        /// </summary>
        public bool CheckRangeEnabled { get; set; } = true;

        internal void Update(string range)
        {
            Match minMax = Regex.Match(range, @"\+\[(-?\d+);(-?\d+)\]");
            min = minMax.Success ? long.Parse(minMax.Groups[1].Value, CultureInfo.InvariantCulture) : (long?)null;
            max = minMax.Success ? long.Parse(minMax.Groups[2].Value, CultureInfo.InvariantCulture) : (long?)null;
            displayedValues.Clear();
            Match listed = Regex.Match(range, @"\+\{([^}]*)\}");
            if (listed.Success && listed.Groups[1].Value.Length > 0)
            {
                displayedValues.UnionWith(listed.Groups[1].Value.Split('§'));
            }
        }

        internal bool Accepts(long? number, string displayed)
        {
            if (min == null && displayedValues.Count == 0)
            {
                return true;
            }
            return (number >= min && number <= max) || displayedValues.Contains(displayed);
        }
    }

    /// <summary>
    /// A string attribute, and the base of the typed attributes.
    /// </summary>
    public class Attribute : IExtendedAttribute
    {
        private readonly Dictionary<string, IAttribute> properties = new Dictionary<string, IAttribute>();

        /// <summary>
        /// Stored value.
        /// </summary>
        protected object value = string.Empty;

        /// <summary>
        /// Creates the attribute.
        /// </summary>
        public Attribute(string id, IDataType dataType = null)
        {
            Id = id;
            DataType = dataType;
        }

        /// <inheritdoc/>
        public event IAttributeValueChangedHandler ValueChanged;

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public IElement Parent { get; internal set; }

        /// <inheritdoc/>
        public IDataType DataType { get; }

        /// <inheritdoc/>
        public Range Range { get; } = new Range();

        /// <summary>
        /// While true (the default), the range is checked.
        /// </summary>
        public bool RangeCheckRequired { get; set; } = true;

        /// <inheritdoc/>
        public string Path
        {
            get { return ElementPaths.Of(this); }
        }

        /// <inheritdoc/>
        public bool ChangeFrom(object sender, object newValue)
        {
            object converted;
            if (newValue == null || !TryConvert(newValue, out converted))
            {
                return false;
            }
            if (RangeCheckRequired && Range.CheckRangeEnabled && !Range.Accepts(Number(converted), Display(converted)))
            {
                return false;
            }
            if (!converted.Equals(value))
            {
                value = converted;
                ValueChanged?.Invoke(sender, this);
            }
            return true;
        }

        /// <inheritdoc/>
        public bool ChangeFromDisplayedString(object sender, string displayedValue)
        {
            return ChangeFrom(sender, displayedValue);
        }

        /// <inheritdoc/>
        public bool AsBoolean()
        {
            bool result;
            return value is bool ? (bool)value : bool.TryParse(AsString(), out result) ? result : Number(value) > 0;
        }

        /// <inheritdoc/>
        public virtual string AsString()
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <inheritdoc/>
        public object AsObject()
        {
            return value;
        }

        /// <inheritdoc/>
        public byte[] AsBytes()
        {
            return BitConverter.GetBytes(Number(value) ?? 0);
        }

        /// <inheritdoc/>
        public string AsDisplayedValue()
        {
            return Display(value);
        }

        /// <inheritdoc/>
        public IAttribute GetProperty(string id)
        {
            IAttribute property;
            return properties.TryGetValue(id, out property) ? property : null;
        }

        /// <inheritdoc/>
        public void UpdateRange(string range)
        {
            Range.Update(range);
        }

        internal void AddProperty(Attribute property)
        {
            property.Parent = this;
            properties[property.Id] = property;
        }

        /// <summary>
        /// Displayed text of the given raw or displayed value, null when it can't be converted.
        /// </summary>
        internal string ToDisplayed(string text)
        {
            object converted;
            return TryConvert(text, out converted) ? Display(converted) : null;
        }

        /// <summary>
        /// The raw value of the given displayed text, null when it can't be converted.
        /// </summary>
        internal string ToRaw(string displayed)
        {
            object converted;
            return TryConvert(displayed, out converted) ? Convert.ToString(Number(converted) ?? converted, CultureInfo.InvariantCulture) : null;
        }

        /// <summary>
        /// Converts a given value to the stored type; false when it can't be.
        /// </summary>
        protected virtual bool TryConvert(object input, out object converted)
        {
            converted = Convert.ToString(input, CultureInfo.InvariantCulture);
            return true;
        }

        /// <summary>
        /// Displayed text of a stored value.
        /// </summary>
        protected virtual string Display(object stored)
        {
            return Convert.ToString(stored, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Number of a stored value, null if it has none.
        /// </summary>
        protected virtual long? Number(object stored)
        {
            long number;
            return long.TryParse(Convert.ToString(stored, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? number : (long?)null;
        }
    }

    /// <summary>
    /// A boolean attribute.
    /// </summary>
    public class BooleanAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute, false.
        /// </summary>
        public BooleanAttribute(string id) : base(id)
        {
            value = false;
        }

        /// <inheritdoc/>
        protected override bool TryConvert(object input, out object converted)
        {
            bool flag;
            long? number = base.Number(input);
            converted = input is bool ? input : bool.TryParse(input as string, out flag) ? flag : number.HasValue ? (object)(number != 0) : null;
            return converted != null;
        }

        /// <inheritdoc/>
        protected override long? Number(object stored)
        {
            return (bool)stored ? 1 : 0;
        }
    }

    /// <summary>
    /// A numeric attribute of the given type.
    /// </summary>
    public class NumericAttribute<T> : Attribute where T : struct, IConvertible
    {
        /// <summary>
        /// Creates the attribute, 0.
        /// </summary>
        public NumericAttribute(string id, IDataType dataType = null) : base(id, dataType)
        {
            value = default(T);
        }

        /// <inheritdoc/>
        protected override bool TryConvert(object input, out object converted)
        {
            try
            {
                converted = Convert.ChangeType(input, typeof(T), CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception exception) when (exception is FormatException || exception is OverflowException || exception is InvalidCastException)
            {
                converted = null;
                return false;
            }
        }

        /// <inheritdoc/>
        protected override long? Number(object stored)
        {
            return Convert.ToInt64(stored, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A 16-bit signed attribute.
    /// </summary>
    public class Int16Attribute : NumericAttribute<short>
    {
        /// <summary>
        /// Creates the attribute.
        /// </summary>
        public Int16Attribute(string id) : base(id)
        {
        }
    }

    /// <summary>
    /// A 32-bit signed attribute.
    /// </summary>
    public class Int32Attribute : NumericAttribute<int>
    {
        /// <summary>
        /// Creates the attribute.
        /// </summary>
        public Int32Attribute(string id) : base(id)
        {
        }
    }

    /// <summary>
    /// A 16-bit unsigned attribute.
    /// </summary>
    public class UInt16Attribute : NumericAttribute<ushort>
    {
        /// <summary>
        /// Creates the attribute.
        /// </summary>
        public UInt16Attribute(string id) : base(id)
        {
        }
    }

    /// <summary>
    /// A 32-bit unsigned attribute.
    /// </summary>
    public class UInt32Attribute : NumericAttribute<uint>
    {
        /// <summary>
        /// Creates the attribute.
        /// </summary>
        public UInt32Attribute(string id) : base(id)
        {
        }
    }
}

namespace ParametersManager.Valorizations.Attributes.Enum
{
    /// <summary>
    /// An attribute whose value is one of the listed values of its enumeration type.
    /// </summary>
    public class EnumAttribute : Attribute, IEnumerableAttribute
    {
        private readonly EnumType type;

        /// <summary>
        /// Creates the attribute.
        /// </summary>
        public EnumAttribute(string id, EnumType type) : base(id, type)
        {
            this.type = type;
            value = 0;
        }

        /// <inheritdoc/>
        public override string AsString()
        {
            EnumValue entry = type.Find(value);
            return entry == null ? null : entry.Code;
        }

        /// <inheritdoc/>
        public IEnumerable<string> GetPossibleDisplayedValues()
        {
            return type.DisplayedValues();
        }

        /// <inheritdoc/>
        public string GetCodeValueFromDisplayedValue(string displayedValue)
        {
            return type.CodeOf(displayedValue);
        }

        /// <inheritdoc/>
        protected override bool TryConvert(object input, out object converted)
        {
            EnumValue entry = type.Find(input) ?? (base.Number(input).HasValue ? type.Find(base.Number(input)) : null);
            converted = entry == null ? null : (object)entry.Value;
            return entry != null;
        }

        /// <inheritdoc/>
        protected override string Display(object stored)
        {
            EnumValue entry = type.Find(stored);
            return entry == null ? null : entry.Displayed;
        }
    }
}

namespace ParametersManager.Valorizations.Attributes.Mixed
{
    /// <summary>
    /// A number with listed special values.
    /// </summary>
    public class MixedAttribute<T> : NumericAttribute<T>, IEnumerableAttribute where T : struct, IConvertible
    {
        private readonly EnumType specialValues;

        /// <summary>
        /// Creates the attribute.
        /// </summary>
        public MixedAttribute(string id, AbstractMixedType type) : base(id, type)
        {
            specialValues = type.SpecialValues;
        }

        /// <inheritdoc/>
        public IEnumerable<string> GetPossibleDisplayedValues()
        {
            return specialValues.DisplayedValues();
        }

        /// <inheritdoc/>
        public string GetCodeValueFromDisplayedValue(string displayedValue)
        {
            return specialValues.CodeOf(displayedValue);
        }

        /// <inheritdoc/>
        protected override bool TryConvert(object input, out object converted)
        {
            EnumValue entry = input is string ? specialValues.Find(input) : null;
            return base.TryConvert(entry == null ? input : entry.Value, out converted);
        }

        /// <inheritdoc/>
        protected override string Display(object stored)
        {
            EnumValue entry = specialValues.Find(stored);
            return entry == null ? base.Display(stored) : entry.Displayed;
        }
    }

    /// <summary>
    /// A 16-bit signed mixed attribute.
    /// </summary>
    public class Int16MixedAttribute : MixedAttribute<short>
    {
        /// <summary>
        /// Creates the attribute.
        /// </summary>
        public Int16MixedAttribute(string id, AbstractMixedType type) : base(id, type)
        {
        }
    }

    /// <summary>
    /// A 16-bit unsigned mixed attribute.
    /// </summary>
    public class UInt16MixedAttribute : MixedAttribute<ushort>
    {
        /// <summary>
        /// Creates the attribute.
        /// </summary>
        public UInt16MixedAttribute(string id, AbstractMixedType type) : base(id, type)
        {
        }
    }
}
