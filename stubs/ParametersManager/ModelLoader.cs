// Stand-in for the maker's parameters manager framework: reads the stand-in's own plain model and saved-data XML.
//
// Model:      <Model id=".."> <EnumType id=".."> <Value value="0" code="NO" displayed="No"/> .. </EnumType>
//             <MixedType id=".."> (special values, as above) </MixedType>
//             <Configuration id=".." copyOf="(optional: parameters of an earlier configuration of the model)">
//               <Attribute id=".." type="String|Boolean|Int16|Int32|UInt16|UInt32|Enum|Int16Mixed|UInt16Mixed"
//                          dataType="(Enum and Mixed types)" value=".."> <Property (as Attribute)/> </Attribute>
//               <Parameter id=".."> <Attribute/>.. </Parameter> (a copied parameter of the same id gets these attributes)
//               <Configuration/>.. </Configuration>
//             <Group id=".." persistent="true|false"> <ParameterRef path="CFG#..|PRM#.." localId="(optional)"/>
//               <Group/>.. </Group> </Model>
// Saved data: <ModelData> <Value path="MDL#..|CFG#..|PRM#..|ATB#..">value</Value>.. </ModelData>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Attribute = ParametersManager.Valorizations.Attributes.Attribute;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using PmModel = ParametersManager.Valorizations.Model.Model;

namespace ParametersManager.Architecture
{
    /// <summary>
    /// Builds a model from its XML.
    /// </summary>
    internal static class ModelLoader
    {
        public static PmModel Load(XmlDocument document)
        {
            XmlElement root = document.DocumentElement;
            PmModel model = new PmModel(root.GetAttribute("id"));
            Dictionary<string, IDataType> types = new Dictionary<string, IDataType>();
            Dictionary<string, XmlElement> configurations = new Dictionary<string, XmlElement>();
            foreach (XmlElement element in root.ChildNodes.OfType<XmlElement>())
            {
                if (element.Name == "EnumType" || element.Name == "MixedType")
                {
                    MixedType mixed = new MixedType();
                    EnumType values = element.Name == "EnumType" ? new UInt16EnumType() : mixed.SpecialValues;
                    foreach (XmlElement value in element.GetElementsByTagName("Value"))
                    {
                        values.Values.Add(new EnumValue { Value = int.Parse(value.GetAttribute("value")), Code = value.GetAttribute("code"), Displayed = value.GetAttribute("displayed") });
                    }
                    types[element.GetAttribute("id")] = element.Name == "EnumType" ? (IDataType)values : mixed;
                }
                else if (element.Name == "Configuration")
                {
                    configurations[element.GetAttribute("id")] = element;
                    model.Configurations.Add(LoadConfiguration(element, model, types, configurations));
                }
                else if (element.Name == "Group")
                {
                    model.Groups.Add(LoadGroup(element, model, model));
                }
            }
            return model;
        }

        private static Configuration LoadConfiguration(XmlElement element, IElement parent, Dictionary<string, IDataType> types, Dictionary<string, XmlElement> configurations)
        {
            Configuration configuration = new Configuration(element.GetAttribute("id"), parent);
            List<XmlElement> parameters = new List<XmlElement>();
            if (element.HasAttribute("copyOf"))
            {
                parameters.AddRange(configurations[element.GetAttribute("copyOf")].ChildNodes.OfType<XmlElement>().Where(child => child.Name == "Parameter"));
            }
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                if (child.Name == "Attribute")
                {
                    Attribute attribute = LoadAttribute(child, types);
                    attribute.Parent = configuration;
                    configuration.Attributes[attribute.Id] = attribute;
                }
                else if (child.Name == "Parameter")
                {
                    parameters.Add(child);
                }
                else if (child.Name == "Configuration")
                {
                    configuration.Configurations.Add(LoadConfiguration(child, configuration, types, configurations));
                }
            }
            foreach (XmlElement child in parameters)
            {
                Parameter parameter = configuration.GetParameter(child.GetAttribute("id")) as Parameter;
                if (parameter == null)
                {
                    parameter = new Parameter(child.GetAttribute("id"), configuration);
                    configuration.Parameters.Add(parameter);
                }
                foreach (XmlElement attributeElement in child.GetElementsByTagName("Attribute"))
                {
                    Attribute attribute = LoadAttribute(attributeElement, types);
                    attribute.Parent = parameter;
                    parameter.Attributes[attribute.Id] = attribute;
                }
            }
            return configuration;
        }

        private static Attribute LoadAttribute(XmlElement element, Dictionary<string, IDataType> types)
        {
            string id = element.GetAttribute("id");
            IDataType type;
            types.TryGetValue(element.GetAttribute("dataType"), out type);
            Attribute attribute;
            switch (element.GetAttribute("type"))
            {
                case "Boolean": attribute = new BooleanAttribute(id); break;
                case "Int16": attribute = new Int16Attribute(id); break;
                case "Int32": attribute = new Int32Attribute(id); break;
                case "UInt16": attribute = new UInt16Attribute(id); break;
                case "UInt32": attribute = new UInt32Attribute(id); break;
                case "Enum": attribute = new EnumAttribute(id, (EnumType)type); break;
                case "Int16Mixed": attribute = new Int16MixedAttribute(id, (AbstractMixedType)type); break;
                case "UInt16Mixed": attribute = new UInt16MixedAttribute(id, (AbstractMixedType)type); break;
                default: attribute = new Attribute(id); break;
            }
            if (element.HasAttribute("value") && !attribute.ChangeFrom(null, element.GetAttribute("value")))
            {
                throw new FormatException("Invalid value of attribute " + id + ": " + element.GetAttribute("value"));
            }
            foreach (XmlElement property in element.GetElementsByTagName("Property"))
            {
                attribute.AddProperty(LoadAttribute(property, types));
            }
            return attribute;
        }

        private static Group LoadGroup(XmlElement element, IElement parent, PmModel model)
        {
            Group group = new Group(element.GetAttribute("id"), parent, element.GetAttribute("persistent") == "true");
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                if (child.Name == "ParameterRef")
                {
                    IParameter parameter = (IParameter)ElementPaths.Find(id => model, "MDL#" + model.Id + "|" + child.GetAttribute("path"));
                    group.AddParameter(child.HasAttribute("localId") ? child.GetAttribute("localId") : parameter.Id, parameter);
                }
                else if (child.Name == "Group")
                {
                    group.AddSubgroup(LoadGroup(child, group, model));
                }
            }
            return group;
        }
    }
}
