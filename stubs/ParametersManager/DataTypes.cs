// Stand-in for the maker's parameters manager framework (ParametersManager.Descriptors): the data types of
// enumerated and mixed values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ParametersManager.Descriptors.DataTypes;

namespace ParametersManager.Descriptors.DataTypes
{
    /// <summary>
    /// Data type of an attribute value.
    /// </summary>
    public interface IDataType
    {
    }
}

namespace ParametersManager.Descriptors.DataTypes.Enums
{
    /// <summary>
    /// One listed value: number, code and displayed text.
    /// </summary>
    public class EnumValue
    {
        /// <summary>
        /// Number of the value.
        /// </summary>
        public int Value;

        /// <summary>
        /// Code of the value.
        /// </summary>
        public string Code;

        /// <summary>
        /// Text shown for the value.
        /// </summary>
        public string Displayed;
    }

    /// <summary>
    /// Base of the enumeration types.
    /// </summary>
    public abstract class AbstractEnumType : IDataType
    {
        /// <summary>
        /// Listed values.
        /// </summary>
        public List<EnumValue> Values = new List<EnumValue>();

        /// <summary>
        /// Listed value of the given number, code or displayed text, null if none.
        /// </summary>
        public EnumValue Find(object value)
        {
            string text = value as string;
            foreach (EnumValue entry in Values)
            {
                if (text != null ? (entry.Code == text || entry.Displayed == text) : entry.Value == Convert.ToInt64(value, CultureInfo.InvariantCulture))
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// Displayed texts of the listed values.
        /// </summary>
        public IEnumerable<string> DisplayedValues()
        {
            return Values.Select(entry => entry.Displayed);
        }

        /// <summary>
        /// Code of the listed value of the given text, null if none.
        /// </summary>
        public string CodeOf(string text)
        {
            EnumValue entry = Find(text);
            return entry == null ? null : entry.Code;
        }
    }

    /// <summary>
    /// An enumeration of the model.
    /// </summary>
    public class EnumType : AbstractEnumType
    {
    }

    /// <summary>
    /// An enumeration of 16-bit values.
    /// </summary>
    public class UInt16EnumType : EnumType
    {
    }
}

namespace ParametersManager.Descriptors.DataTypes.Mixed
{
    /// <summary>
    /// Base of the mixed types: a number with listed special values.
    /// </summary>
    public abstract class AbstractMixedType : IDataType
    {
        /// <summary>
        /// Special values.
        /// </summary>
        public Enums.EnumType SpecialValues = new Enums.EnumType();
    }

    /// <summary>
    /// A mixed type of the model.
    /// </summary>
    public class MixedType : AbstractMixedType
    {
    }
}
