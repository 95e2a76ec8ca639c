// Stand-in for the device tool's host: sets up the kernel of a domain with the host's bricks under the ids the
// PS2 parameters manager looks up, and the host's own small models (Topology, Environment, ExtraDataPM).
using System.Collections.Generic;
using ArchitectureLayer;
using DD.FM.Architecture;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace DeviceToolHost
{
    /// <summary>
    /// The host's part: kernel, system device, drive device and function managers.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Creates the kernel of the given domain and registers the host's bricks.
        /// </summary>
        public Host(string domainId)
        {
            Kernel = new Kernel(domainId);
            SystemParameters = LoadParametersManager("{0}#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel", "Host/Topology.xml");
            ExtraDataParameters = LoadParametersManager("{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel", "Host/Environment.xml", "Host/ExtraDataPM.xml");
            SystemDevice = new SystemDeviceBrick { ParametersManager = SystemParameters.parameterManagerPort, ExtraDataParametersManager = ExtraDataParameters.parameterManagerPort };
            Register("{0}#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice", SystemDevice);
            Drive = new DeviceBrick { functionManager = DriveFunctions };
            Register("{0}#DEV#Drive#DeviceModule.DD.Device", Drive);
            Register("{0}#FunctionModule#FunctionModule.DD.UserFunctions", UserFunctions);
        }

        /// <summary>
        /// Kernel of the domain.
        /// </summary>
        public Kernel Kernel { get; }

        /// <summary>
        /// Parameters manager of the system device (model Topology).
        /// </summary>
        public ParametersManagerBrick SystemParameters { get; }

        /// <summary>
        /// Extra data parameters manager of the system device (models Environment and ExtraDataPM).
        /// </summary>
        public ParametersManagerBrick ExtraDataParameters { get; }

        /// <summary>
        /// System device.
        /// </summary>
        public SystemDeviceBrick SystemDevice { get; }

        /// <summary>
        /// Drive device.
        /// </summary>
        public DeviceBrick Drive { get; }

        /// <summary>
        /// Function manager of the drive device.
        /// </summary>
        public FunctionsManagerBrick DriveFunctions { get; } = new FunctionsManagerBrick();

        /// <summary>
        /// User functions manager.
        /// </summary>
        public FunctionsManagerBrick UserFunctions { get; } = new FunctionsManagerBrick();

        /// <summary>
        /// Attribute of the Environment or ExtraDataPM model at the given path.
        /// </summary>
        public IAttribute ExtraData(string path)
        {
            return ExtraDataParameters.parameterManagerPort.GetAttribute(path);
        }

        /// <summary>
        /// Attribute of the Topology model at the given path.
        /// </summary>
        public IAttribute Topology(string path)
        {
            return SystemParameters.parameterManagerPort.GetAttribute(path);
        }

        private ParametersManagerBrick LoadParametersManager(string id, params string[] modelFiles)
        {
            ParametersManagerBrick brick = new ParametersManagerBrick();
            brick.Join(Kernel, string.Format(id, Kernel.DomainId));
            brick.LoadModelsFromFiles(new List<string>(modelFiles), null);
            return brick;
        }

        private void Register(string id, object element)
        {
            Kernel.ElementsProvider.Register(string.Format(id, Kernel.DomainId), element);
        }
    }
}
