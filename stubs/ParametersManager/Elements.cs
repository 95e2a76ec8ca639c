// Stand-in for the maker's parameters manager framework (ParametersManager.Valorizations): the element tree of a model.
using System;
using System.Collections.Generic;
using System.Linq;
using Attribute = ParametersManager.Valorizations.Attributes.Attribute;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace ParametersManager.Valorizations
{
    /// <summary>
    /// Paths of elements: MDL#..|CFG#..|PRM#..|ATB#.. or MDL#..|GRP#...
    /// </summary>
    public static class ElementPaths
    {
        /// <summary>
        /// Path of the given element.
        /// </summary>
        public static string Of(IElement element)
        {
            string kind = element is IModel ? "MDL#" : element is IConfiguration ? "CFG#" : element is IParameter ? "PRM#" : element is IGroup ? "GRP#" : "ATB#";
            return (element.Parent == null ? string.Empty : Of(element.Parent) + "|") + kind + element.Id;
        }

        /// <summary>
        /// Element at the given path under the given model, null if absent. A CFG is found at any depth below the
        /// element before it.
        /// </summary>
        public static IElement Find(Func<string, IModel> models, string path)
        {
            IElement current = null;
            foreach (string segment in path.Split('|'))
            {
                int separator = segment.IndexOf('#');
                string id = segment.Substring(separator + 1);
                switch (separator < 0 ? string.Empty : segment.Substring(0, separator))
                {
                    case "MDL":
                        current = current == null ? models(id) : null;
                        break;
                    case "CFG":
                        current = current is IElementContainer ? FindConfiguration(((IElementContainer)current).Configurations, id) : null;
                        break;
                    case "PRM":
                        current = current is IConfiguration ? ((IConfiguration)current).GetParameter(id) : null;
                        break;
                    case "ATB":
                        current = current is IParameter ? ((IParameter)current).GetAttribute(id) : current is IConfiguration ? ((IConfiguration)current).GetAttribute(id) : null;
                        break;
                    case "GRP":
                        current = current is IModel ? ((IModel)current).GetGroup(id) : null;
                        break;
                    default:
                        current = null;
                        break;
                }
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        private static IConfiguration FindConfiguration(IEnumerable<Configurations.Configuration> configurations, string id)
        {
            foreach (Configurations.Configuration configuration in configurations)
            {
                IConfiguration found = configuration.Id == id ? configuration : FindConfiguration(configuration.Configurations, id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// An element holding configurations.
    /// </summary>
    internal interface IElementContainer
    {
        List<Configurations.Configuration> Configurations { get; }
    }
}

namespace ParametersManager.Valorizations.Parameters
{
    /// <summary>
    /// A parameter: a set of attributes.
    /// </summary>
    public class Parameter : IParameter
    {
        internal readonly Dictionary<string, Attribute> Attributes = new Dictionary<string, Attribute>();

        /// <summary>
        /// Creates the parameter.
        /// </summary>
        public Parameter(string id, IElement parent)
        {
            Id = id;
            Parent = parent;
        }

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public IElement Parent { get; }

        /// <inheritdoc/>
        public bool IsModifiedFromDefault { get; set; }

        /// <inheritdoc/>
        public bool Persisted { get; set; }

        /// <inheritdoc/>
        public IExtendedAttribute GetAttribute(string id)
        {
            Attribute attribute;
            return Attributes.TryGetValue(id, out attribute) ? attribute : null;
        }
    }
}

namespace ParametersManager.Valorizations.Configurations
{
    /// <summary>
    /// A configuration: parameters, sub-configurations and attributes.
    /// </summary>
    public class Configuration : IConfiguration, IElementContainer
    {
        internal readonly List<IParameter> Parameters = new List<IParameter>();
        internal readonly Dictionary<string, Attribute> Attributes = new Dictionary<string, Attribute>();

        /// <summary>
        /// Creates the configuration.
        /// </summary>
        public Configuration(string id, IElement parent)
        {
            Id = id;
            Parent = parent;
        }

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public IElement Parent { get; }

        /// <summary>
        /// Sub-configurations.
        /// </summary>
        public List<Configuration> Configurations { get; } = new List<Configuration>();

        /// <inheritdoc/>
        public IEnumerable<IParameter> GetParameters()
        {
            return Parameters;
        }

        /// <inheritdoc/>
        public IParameter GetParameter(string id)
        {
            return Parameters.FirstOrDefault(parameter => parameter.Id == id);
        }

        /// <inheritdoc/>
        public IConfiguration GetSubConfiguration(string id)
        {
            return Configurations.FirstOrDefault(configuration => configuration.Id == id);
        }

        /// <inheritdoc/>
        public IAttribute GetAttribute(string id)
        {
            Attribute attribute;
            return Attributes.TryGetValue(id, out attribute) ? attribute : null;
        }
    }
}

namespace ParametersManager.Valorizations.Groups
{
    /// <summary>
    /// A group of parameters, with sub-groups.
    /// </summary>
    public class Group : IGroup
    {
        private readonly Dictionary<string, IParameter> parametersByLocalId = new Dictionary<string, IParameter>();
        internal readonly List<IGroup> Subgroups = new List<IGroup>();

        /// <summary>
        /// Creates the group.
        /// </summary>
        public Group(string id, IElement parent, bool isPersistent)
        {
            Id = id;
            Parent = parent;
            IsPersistent = isPersistent;
        }

        /// <inheritdoc/>
        public event ParameterAdded OnParameterAdded;

        /// <inheritdoc/>
        public event ParameterRemoved OnParameterRemoved;

        /// <inheritdoc/>
        public event SubGroupAdded OnSubGroupAdded;

        /// <inheritdoc/>
        public event SubGroupRemoved OnSubGroupRemoved;

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public IElement Parent { get; }

        /// <inheritdoc/>
        public bool IsPersistent { get; }

        /// <inheritdoc/>
        public bool Persisted { get; set; }

        /// <inheritdoc/>
        public IEnumerable<IParameter> GetParameters()
        {
            return parametersByLocalId.Values.ToList();
        }

        /// <inheritdoc/>
        public IEnumerable<IGroup> GetSubgroups()
        {
            return Subgroups;
        }

        /// <inheritdoc/>
        public IDictionary<string, IParameter> GetParametersByLocalId()
        {
            return parametersByLocalId;
        }

        /// <inheritdoc/>
        public void RemoveParameter(string localId)
        {
            IParameter parameter;
            if (parametersByLocalId.TryGetValue(localId, out parameter))
            {
                parametersByLocalId.Remove(localId);
                OnParameterRemoved?.Invoke(this, parameter);
            }
        }

        internal void AddParameter(string localId, IParameter parameter)
        {
            parametersByLocalId[localId] = parameter;
            OnParameterAdded?.Invoke(this, parameter);
        }

        internal void AddSubgroup(Group subgroup)
        {
            Subgroups.Add(subgroup);
            OnSubGroupAdded?.Invoke(this, subgroup);
        }
    }
}

namespace ParametersManager.Valorizations.Model
{
    /// <summary>
    /// A model: configurations and groups.
    /// </summary>
    public class Model : IModel, IElementContainer
    {
        internal readonly List<IGroup> Groups = new List<IGroup>();

        /// <summary>
        /// Creates the model.
        /// </summary>
        public Model(string id)
        {
            Id = id;
        }

        /// <inheritdoc/>
        public string Id { get; }

        /// <inheritdoc/>
        public IElement Parent
        {
            get { return null; }
        }

        /// <summary>
        /// Top configurations.
        /// </summary>
        public List<Configurations.Configuration> Configurations { get; } = new List<Configurations.Configuration>();

        /// <inheritdoc/>
        public IEnumerable<IConfiguration> GetConfigurations()
        {
            return Configurations;
        }

        /// <inheritdoc/>
        public IConfiguration GetConfiguration(string id)
        {
            return Configurations.FirstOrDefault(configuration => configuration.Id == id);
        }

        /// <inheritdoc/>
        public IEnumerable<IGroup> GetGroups()
        {
            return Groups;
        }

        /// <inheritdoc/>
        public IGroup GetGroup(string id)
        {
            return Find(Groups, id);
        }

        private static IGroup Find(IEnumerable<IGroup> groups, string id)
        {
            foreach (IGroup group in groups)
            {
                IGroup found = group.Id == id ? group : Find(group.GetSubgroups(), id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
