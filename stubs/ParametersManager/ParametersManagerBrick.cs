// Stand-in for the maker's parameters manager framework (ParametersManager.Architecture, RsxParametersManagerBrick):
// a brick holding models loaded from the stand-in's plain XML, with its port and the loading and release steps that
// lead to the hooks a derived brick overrides.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ArchitectureLayer;
using ArchitectureLayer.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Model;

namespace ParametersManager.Architecture
{
    /// <summary>
    /// A parameters manager brick: models, paths, saved data.
    /// </summary>
    public class ParametersManagerBrick : IArchitectureElement
    {
        private readonly Dictionary<string, IModel> models = new Dictionary<string, IModel>();

        /// <summary>
        /// Kernel the brick is joined to.
        /// </summary>
        protected Kernel kernel;

        /// <summary>
        /// Schemas of the brick's configuration file.
        /// </summary>
        protected List<string> configSchemas;

        /// <summary>
        /// Port of the brick.
        /// </summary>
        public ParametersManagerPort parameterManagerPort;

        /// <summary>
        /// Folders and files named by the brick's configuration.
        /// </summary>
        protected string dataTypesFolder, operationsFolder, encoderConfigFile;

        /// <summary>
        /// Set by a derived brick while it changes attributes itself.
        /// </summary>
        protected bool bInhibateAttributeValueChangedEvent;

        /// <summary>
        /// Creates the brick with its port.
        /// </summary>
        public ParametersManagerBrick()
        {
            parameterManagerPort = new ParametersManagerPort(this, this);
        }

        /// <inheritdoc/>
        public Kernel Kernel
        {
            get { return kernel; }
        }

        /// <summary>
        /// True once the data set has been modified.
        /// </summary>
        public bool IsDataSetModified { get; private set; }

        /// <summary>
        /// Joins the brick to the kernel under the given id.
        /// </summary>
        public void Join(Kernel kernel, string id)
        {
            this.kernel = kernel;
            kernel.ElementsProvider.Register(id, this);
        }

        /// <summary>
        /// Loads the brick's configuration file (a path relative to the program's folder).
        /// </summary>
        public void LoadConfiguration(string configFilePath)
        {
            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(AppContext.BaseDirectory, configFilePath));
            DoLoadConfiguration(document);
        }

        /// <summary>
        /// Loads models from files, then applies the given saved data.
        /// </summary>
        public virtual void LoadModelsFromFiles(IList<string> modelFilePathsList, IList<string> modelDataBuffersList)
        {
            foreach (string modelFilePath in modelFilePathsList)
            {
                XmlDocument document = new XmlDocument();
                document.Load(Path.Combine(AppContext.BaseDirectory, modelFilePath));
                AddModel(document);
            }
            foreach (string modelDataBuffer in modelDataBuffersList ?? new List<string>())
            {
                ApplyData(ReadXml(modelDataBuffer).DocumentElement);
            }
        }

        /// <summary>
        /// Loads a model from its XML, then applies the given saved data (may be null).
        /// </summary>
        public virtual void LoadModelFromResource(string modelBuffer, string modelDataBuffer)
        {
            LoadModel(modelBuffer, modelDataBuffer);
        }

        /// <summary>
        /// Loads the model of a module from its file, then applies the given saved data (may be null).
        /// </summary>
        public virtual void LoadModelFromResource(string moduleId, string modelBufferFilePath, string modelDataBuffer)
        {
            LoadModel(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, modelBufferFilePath)), modelDataBuffer);
        }

        /// <summary>
        /// Loads saved data into the loaded models.
        /// </summary>
        public void LoadModelDatas(string modelDataBuffer)
        {
            DoLoadModelDatas(ReadXml(modelDataBuffer));
        }

        /// <summary>
        /// Ends the initialization of the brick.
        /// </summary>
        public void PostInitialize()
        {
            PostInitializing();
        }

        /// <summary>
        /// Releases the brick.
        /// </summary>
        public void Release()
        {
            Releasing();
        }

        /// <summary>
        /// Element at the given path (MDL#..|CFG#..|PRM#..|ATB#.. or MDL#..|GRP#..), null if absent.
        /// </summary>
        public IElement GetElement(string path)
        {
            return ElementPaths.Find(GetModel, path);
        }

        /// <summary>
        /// Model of the given id, null if absent.
        /// </summary>
        protected IModel GetModel(string id)
        {
            IModel model;
            return models.TryGetValue(id, out model) ? model : null;
        }

        /// <summary>
        /// Marks the data set as modified.
        /// </summary>
        protected void SetDataSetModified()
        {
            IsDataSetModified = true;
        }

        /// <summary>
        /// Registers the internal service "ParametersManagerServices" on the kernel.
        /// </summary>
        protected void InitializeMembers()
        {
            if (!kernel.ServicesManager.SynchronousServiceRegistered(ParametersManagerServices.Id))
            {
                kernel.ServicesManager.RegisterInternalService(ParametersManagerServices.Id, ParametersManagerServices.Execute);
            }
        }

        /// <summary>
        /// Reads the brick's configuration.
        /// </summary>
        protected virtual void DoLoadConfiguration(XmlDocument configDocument)
        {
        }

        /// <summary>
        /// Loads saved data.
        /// </summary>
        protected virtual void DoLoadModelDatas(XmlDocument savedDataDocument)
        {
            LoadingData(savedDataDocument.DocumentElement);
        }

        /// <summary>
        /// Applies saved data to the models.
        /// </summary>
        protected virtual void LoadingData(XmlElement dataElement)
        {
            ApplyData(dataElement);
        }

        /// <summary>
        /// Last step of the initialization.
        /// </summary>
        protected virtual void PostInitializing()
        {
        }

        /// <summary>
        /// Drops the models.
        /// </summary>
        protected virtual void Releasing()
        {
            models.Clear();
        }

        private void LoadModel(string modelBuffer, string modelDataBuffer)
        {
            AddModel(ReadXml(modelBuffer));
            if (modelDataBuffer != null)
            {
                ApplyData(ReadXml(modelDataBuffer).DocumentElement);
            }
        }

        private void AddModel(XmlDocument document)
        {
            IModel model = ModelLoader.Load(document);
            models[model.Id] = model;
        }

        private void ApplyData(XmlElement dataElement)
        {
            foreach (XmlElement value in dataElement.GetElementsByTagName("Value"))
            {
                IAttribute attribute = GetElement(value.GetAttribute("path")) as IAttribute;
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, value.InnerText);
                }
            }
        }

        private static XmlDocument ReadXml(string buffer)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(buffer);
            return document;
        }
    }

    /// <summary>
    /// Port of a parameters manager brick.
    /// </summary>
    public class ParametersManagerPort : IParametersManagerPort
    {
        private readonly ParametersManagerBrick brick;

        /// <summary>
        /// Creates the port of the given brick.
        /// </summary>
        public ParametersManagerPort(ParametersManagerBrick brick, IArchitectureElement owner)
        {
            this.brick = brick;
        }

        /// <inheritdoc/>
        public IModel GetModel(string id)
        {
            return brick.GetElement("MDL#" + id) as IModel;
        }

        /// <inheritdoc/>
        public IAttribute GetAttribute(string path)
        {
            return brick.GetElement(path) as IAttribute;
        }
    }
}

namespace ATV71Dtm.Services.Common.ParametersManagerTools
{
    /// <summary>
    /// The parameters manager brick of the drives.
    /// </summary>
    public class RsxParametersManagerBrick : ParametersManager.Architecture.ParametersManagerBrick
    {
    }
}
