// Stand-in for the maker's parameters manager framework (ParametersManager.*): the element interfaces the brick uses.
using System.Collections.Generic;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations
{
    /// <summary>
    /// An element of a model: model, configuration, group, parameter or attribute.
    /// </summary>
    public interface IElement
    {
        /// <summary>
        /// Id of the element.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Element holding this one, null for a model.
        /// </summary>
        IElement Parent { get; }
    }
}

namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// Raised when the value of an attribute really changes.
    /// </summary>
    public delegate void IAttributeValueChangedHandler(object sender, IAttribute attribute);

    /// <summary>
    /// A typed value of a parameter or a configuration.
    /// </summary>
    public interface IAttribute : IElement
    {
        /// <summary>
        /// Raised, with the sender given to ChangeFrom, when the value changes.
        /// </summary>
        event IAttributeValueChangedHandler ValueChanged;

        /// <summary>
        /// Data type of an enumerated or mixed value, null otherwise.
        /// </summary>
        IDataType DataType { get; }

        /// <summary>
        /// Range of the accepted values.
        /// </summary>
        Range Range { get; }

        /// <summary>
        /// Value as a boolean.
        /// </summary>
        bool AsBoolean();

        /// <summary>
        /// Value as a string (the code of an enumeration).
        /// </summary>
        string AsString();

        /// <summary>
        /// Value as stored.
        /// </summary>
        object AsObject();

        /// <summary>
        /// Value as little-endian bytes (8 bytes).
        /// </summary>
        byte[] AsBytes();

        /// <summary>
        /// Value as displayed to the user.
        /// </summary>
        string AsDisplayedValue();

        /// <summary>
        /// Changes the value; false when the value can't be taken.
        /// </summary>
        bool ChangeFrom(object sender, object value);

        /// <summary>
        /// Changes the value from its displayed text; false when the text can't be taken.
        /// </summary>
        bool ChangeFromDisplayedString(object sender, string displayedValue);
    }

    /// <summary>
    /// An attribute with a path, properties and a range.
    /// </summary>
    public interface IExtendedAttribute : IAttribute
    {
        /// <summary>
        /// Path of the attribute in its model.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Property of the attribute (such as ModifiedFS), null if absent.
        /// </summary>
        IAttribute GetProperty(string id);

        /// <summary>
        /// Sets the range: "+[min;max]", "+{a§b}" or both concatenated.
        /// </summary>
        void UpdateRange(string range);
    }
}

namespace ParametersManager.Valorizations.Attributes.Enum
{
    /// <summary>
    /// An attribute whose values are listed (enumerations and the special values of mixed values).
    /// </summary>
    public interface IEnumerableAttribute : IExtendedAttribute
    {
        /// <summary>
        /// Displayed texts of the listed values.
        /// </summary>
        IEnumerable<string> GetPossibleDisplayedValues();

        /// <summary>
        /// Code of the listed value shown as the given text, null if none.
        /// </summary>
        string GetCodeValueFromDisplayedValue(string displayedValue);
    }
}

namespace ParametersManager.Valorizations.Parameters
{
    /// <summary>
    /// A parameter: a set of attributes.
    /// </summary>
    public interface IParameter : IElement
    {
        /// <summary>
        /// Attribute of the parameter, null if absent.
        /// </summary>
        IExtendedAttribute GetAttribute(string id);

        /// <summary>
        /// True when the value differs from the default one.
        /// </summary>
        bool IsModifiedFromDefault { get; set; }

        /// <summary>
        /// True when the parameter is to be persisted.
        /// </summary>
        bool Persisted { get; set; }
    }
}

namespace ParametersManager.Valorizations.Configurations
{
    /// <summary>
    /// A configuration: parameters, sub-configurations and attributes.
    /// </summary>
    public interface IConfiguration : IElement
    {
        /// <summary>
        /// Parameters of the configuration (a List).
        /// </summary>
        IEnumerable<IParameter> GetParameters();

        /// <summary>
        /// Parameter of the configuration, null if absent.
        /// </summary>
        IParameter GetParameter(string id);

        /// <summary>
        /// Direct sub-configuration, null if absent.
        /// </summary>
        IConfiguration GetSubConfiguration(string id);

        /// <summary>
        /// Attribute of the configuration, null if absent.
        /// </summary>
        IAttribute GetAttribute(string id);
    }
}

namespace ParametersManager.Valorizations.Groups
{
    /// <summary>
    /// Raised when a parameter is added to a group.
    /// </summary>
    public delegate void ParameterAdded(IGroup group, IParameter parameter);

    /// <summary>
    /// Raised when a parameter is removed from a group.
    /// </summary>
    public delegate void ParameterRemoved(IGroup group, IParameter parameter);

    /// <summary>
    /// Raised when a sub-group is added to a group.
    /// </summary>
    public delegate void SubGroupAdded(IGroup group, IGroup subGroup);

    /// <summary>
    /// Raised when a sub-group is removed from a group.
    /// </summary>
    public delegate void SubGroupRemoved(IGroup group, IGroup subGroup);

    /// <summary>
    /// A group of parameters of the model's configurations, with sub-groups.
    /// </summary>
    public interface IGroup : IElement
    {
        /// <summary>
        /// True when the group can be persisted.
        /// </summary>
        bool IsPersistent { get; }

        /// <summary>
        /// True when the group is to be persisted.
        /// </summary>
        bool Persisted { get; set; }

        /// <summary>
        /// Raised when a parameter is added.
        /// </summary>
        event ParameterAdded OnParameterAdded;

        /// <summary>
        /// Raised when a parameter is removed.
        /// </summary>
        event ParameterRemoved OnParameterRemoved;

        /// <summary>
        /// Raised when a sub-group is added.
        /// </summary>
        event SubGroupAdded OnSubGroupAdded;

        /// <summary>
        /// Raised when a sub-group is removed.
        /// </summary>
        event SubGroupRemoved OnSubGroupRemoved;

        /// <summary>
        /// Parameters of the group (a List).
        /// </summary>
        IEnumerable<IParameter> GetParameters();

        /// <summary>
        /// Sub-groups of the group.
        /// </summary>
        IEnumerable<IGroup> GetSubgroups();

        /// <summary>
        /// Parameters of the group by their local id in the group.
        /// </summary>
        IDictionary<string, IParameter> GetParametersByLocalId();

        /// <summary>
        /// Removes the parameter of the given local id.
        /// </summary>
        void RemoveParameter(string localId);
    }
}

namespace ParametersManager.Valorizations.Model
{
    /// <summary>
    /// A model: configurations and groups.
    /// </summary>
    public interface IModel : IElement
    {
        /// <summary>
        /// Top configurations of the model.
        /// </summary>
        IEnumerable<IConfiguration> GetConfigurations();

        /// <summary>
        /// Top configuration, null if absent.
        /// </summary>
        IConfiguration GetConfiguration(string id);

        /// <summary>
        /// Top groups of the model.
        /// </summary>
        IEnumerable<IGroup> GetGroups();

        /// <summary>
        /// Group of the model at any depth, null if absent.
        /// </summary>
        IGroup GetGroup(string id);
    }
}

namespace ParametersManager.Services
{
    /// <summary>
    /// Operations of the internal service "ParametersManagerServices".
    /// </summary>
    public enum PMServicesType
    {
        /// <summary>
        /// A value (raw or displayed) to its displayed text.
        /// </summary>
        ConvertValue,

        /// <summary>
        /// A displayed text to the raw value.
        /// </summary>
        ConvertValueToRaw,

        /// <summary>
        /// Writes a displayed text into the attribute.
        /// </summary>
        WriteDisplayedValue,

        /// <summary>
        /// Reads the displayed value of the attribute.
        /// </summary>
        GetCurrentValue
    }
}

namespace ParametersManager.Architecture
{
    /// <summary>
    /// Port of a parameters manager brick.
    /// </summary>
    public interface IParametersManagerPort
    {
        /// <summary>
        /// Model of the given id, null if absent.
        /// </summary>
        IModel GetModel(string id);

        /// <summary>
        /// Attribute at the given path (MDL#..|CFG#..|PRM#..|ATB#..), null if absent.
        /// </summary>
        IAttribute GetAttribute(string path);
    }
}
