// Stand-in for the host's device bricks (DD.SysDev.Architecture): the drive's device brick and the system device
// brick that applies the topology.
using System;
using System.Collections.Generic;
using ArchitectureLayer;
using DD.FM.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace DD.SysDev.Architecture
{
    /// <summary>
    /// Raised when the topology has been applied.
    /// </summary>
    public delegate void TopologyApplied();

    /// <summary>
    /// Synchronous services of a device.
    /// </summary>
    public interface IDeviceBrick
    {
        /// <summary>
        /// True when the device has the service.
        /// </summary>
        bool SynchronousServiceExists(string id);

        /// <summary>
        /// Runs a service of the device.
        /// </summary>
        void ExecuteSynchronousDeviceService(string id);
    }

    /// <summary>
    /// The system device.
    /// </summary>
    public interface ISystemDevice
    {
        /// <summary>
        /// Raised when the topology has been applied.
        /// </summary>
        event TopologyApplied TopologyApplied;

        /// <summary>
        /// True once the topology has been applied.
        /// </summary>
        bool IsTopologyInitialized { get; }
    }

    /// <summary>
    /// A device brick: its parameters managers, function manager and services.
    /// </summary>
    public class DeviceBrick : IDeviceBrick
    {
        /// <summary>
        /// Function manager of the device.
        /// </summary>
        public IFunctionsProvider functionManager;

        /// <summary>
        /// Function manager of the device.
        /// </summary>
        public IFunctionsProvider FunctionManager
        {
            get { return functionManager; }
        }

        /// <summary>
        /// Port of the device's parameters manager.
        /// </summary>
        public IParametersManagerPort ParametersManager { get; set; }

        /// <summary>
        /// Port of the device's extra data parameters manager.
        /// </summary>
        public IParametersManagerPort ExtraDataParametersManager { get; set; }

        /// <summary>
        /// Synchronous services of the device by id.
        /// </summary>
        public Dictionary<string, Action> SynchronousServices { get; } = new Dictionary<string, Action>();

        /// <inheritdoc/>
        public bool SynchronousServiceExists(string id)
        {
            return SynchronousServices.ContainsKey(id);
        }

        /// <inheritdoc/>
        public void ExecuteSynchronousDeviceService(string id)
        {
            SynchronousServices[id]();
        }
    }

    /// <summary>
    /// The system device: applies the topology being edited (System_Temp) onto the applied one (System_New).
    /// </summary>
    public class SystemDeviceBrick : DeviceBrick, ISystemDevice
    {
        /// <inheritdoc/>
        public event TopologyApplied TopologyApplied;

        /// <inheritdoc/>
        public bool IsTopologyInitialized { get; private set; }

        /// <summary>
        /// True while the topology is re-applied for a change between standard and expert mode.
        /// </summary>
        public bool ModeChangingBetweenStandardAndExpert { get; set; }

        /// <summary>
        /// Copies the *_Temp topology onto *_New, then raises TopologyApplied.
        /// </summary>
        /// <param name="askConfirmation">Accepted; the stand-in asks nothing.</param>
        public void ApplyTopology(bool askConfirmation)
        {
            IsTopologyInitialized = false;
            ParametersManager.Valorizations.Model.IModel topology = ParametersManager.GetModel("Topology");
            Copy(topology.GetConfiguration("System_Temp"), topology.GetConfiguration("System_New"));
            IsTopologyInitialized = true;
            TopologyApplied?.Invoke();
            ModeChangingBetweenStandardAndExpert = false;
        }

        private void Copy(IConfiguration source, IConfiguration target)
        {
            if (source == null || target == null)
            {
                return;
            }
            foreach (IParameter parameter in source.GetParameters())
            {
                IParameter targetParameter = target.GetParameter(parameter.Id);
                foreach (IAttribute attribute in ((Parameter)parameter).Attributes.Values)
                {
                    IAttribute targetAttribute = targetParameter == null ? null : targetParameter.GetAttribute(attribute.Id);
                    if (targetAttribute != null)
                    {
                        targetAttribute.ChangeFrom(this, attribute.AsObject());
                    }
                }
            }
            foreach (Configuration configuration in ((Configuration)source).Configurations)
            {
                Copy(configuration, target.GetSubConfiguration(configuration.Id.Replace("_Temp", "_New")));
            }
        }
    }
}

namespace DD.SysDev.Architecture.InternalServices
{
    /// <summary>
    /// Paths that start with the id of a parameters manager brick.
    /// </summary>
    public static class ElementPath
    {
        /// <summary>
        /// Attribute at "&lt;brick id&gt;|MDL#..|..|ATB#..", null if absent.
        /// </summary>
        public static IAttribute GetExistingAttribute(string fullPath, Kernel kernel)
        {
            int separator = fullPath.IndexOf('|');
            ParametersManagerBrick brick = separator < 0 ? null : kernel.ElementsProvider.GetElement<ParametersManagerBrick>(fullPath.Substring(0, separator));
            return brick == null ? null : brick.GetElement(fullPath.Substring(separator + 1)) as IAttribute;
        }
    }
}
