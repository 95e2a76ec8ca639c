/*
 * Adapts a Ps2ParametersManagerBrick to IPs2ParametersManagerPort by forwarding each method and
 * property to that brick, keeping no state of its own beyond the brick reference. The constructor
 * gives the brick and owner to the base port and keeps a typed reference, so every member reads or
 * changes the brick's shared state directly. A few members reshape the call on the way. The
 * parameterless update goes through the forcing overload, GetActiveConfID feeds the active
 * configuration back into the brick, and ActiveInterpreter reaches through the active GP.
 */
using System.Collections.Generic;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;

namespace Ps2ParametersManager
{
	public class Ps2ParametersManagerPort : ParametersManagerPort, IPs2ParametersManagerPort
    {
        /// <summary>
        /// Typed view of the same brick handed to the base constructor; every member below goes
        /// through it, so it must be non-null for any of them to work.
        /// </summary>
        private readonly Ps2ParametersManagerBrick ps2ParameterManagerBrick;

        public Ps2ParametersManagerPort(ParametersManagerBrick myParametersManagerBrick, ArchitectureLayer.Architecture.IArchitectureElement myPortOwner)
            : base(myParametersManagerBrick, myPortOwner)
        {
            // The as cast yields null rather than throwing when the brick is not a
            // Ps2ParametersManagerBrick. Construction then still succeeds, but the first forwarded
            // member used throws NullReferenceException, so callers must pass that brick type.
            ps2ParameterManagerBrick = myParametersManagerBrick as Ps2ParametersManagerBrick;
        }

        #region IPs2ParametersManagerPort Members

        public void DisableConfigurationUpdate(bool uploadStatus)
        {
            ps2ParameterManagerBrick.DisableConfigurationUpdate(uploadStatus);
        }

        public void ResetToFactorySettings()
        {
            ps2ParameterManagerBrick.ResetToFactorySettings();
        }

        public void ResetAllConfigurations()
        {
            this.ps2ParameterManagerBrick.ResetAllConfigurations();
        }

        public bool EnableConsistency()
        {
            return this.ps2ParameterManagerBrick.EnableConsistency();
        }

        public void UpdateOperateSettingsRAMParameter()
        {
            ps2ParameterManagerBrick.UpdateOperateSettingsRAMParameter();
        }

        public Dictionary<Ps2ParametersManagerBrick.eConfId, Ps2ParametersManagerBrick.struct_GP> DicoGpByConfId
        {
            get
            {
                // Each read fetches the dictionary from the brick afresh; the port caches nothing.
                return ps2ParameterManagerBrick.DicoGpByConfId;
            }
        }

        public bool MultiConfAssignmentInProgress
        {
            get
            {
                return ps2ParameterManagerBrick.MultiConfAssignmentInProgress;
            }
            set
            {
                ps2ParameterManagerBrick.MultiConfAssignmentInProgress = value;
            }
        }

        public bool factoryResetInProgress
        {
            // Both accessors go straight to the brick, so a value set here is what every other
            // holder of the same brick reads.
            get { return ps2ParameterManagerBrick.factoryResetInProgress; }
            set { ps2ParameterManagerBrick.factoryResetInProgress = value; }
        }

        public bool DisableConsistency()
        {
            return ps2ParameterManagerBrick.DisableConsistency();
        }

        public void UpdateActiveConfParameters()
        {
            ps2ParameterManagerBrick.UpdateActiveConfParameters();
        }
        public bool IsMixedTypeParameter(string sMnemo)
        {
            return ps2ParameterManagerBrick.IsMixedTypeParameter(sMnemo);
        }

        public ParametersManager.Valorizations.Parameters.IParameter getRamParameterFromConfigurationParameter(ParametersManager.Valorizations.Parameters.IParameter configurationParameter)
        {
            return ps2ParameterManagerBrick.getRamParameterFromConfigurationParameter(configurationParameter);
        }

        public Ps2Interpreter.IPs2Interpreter ActiveInterpreter
        {
            get
            {
                // Reads through the brick's ActiveGP at call time, so the interpreter returned
                // follows whichever configuration is active then; it is not cached on the port.
                return ps2ParameterManagerBrick.ActiveGP.ps2Interpreter;
            }
        }

        public bool InhibateAttributeValueChanged
        {
            // Set-only: the port offers no way to read this flag back.
            set { ps2ParameterManagerBrick.InhibateAttributeValueChanged = value; }
        }

        public string GetActiveConfID()
        {
            // Two brick calls: the active configuration id is fetched first, then passed back to
            // the brick to obtain the string it associates with that id.
            return ps2ParameterManagerBrick.GetActiveConfID(ps2ParameterManagerBrick.GetActiveConfiguration());
        }

        public bool GetParameterSignedStatus(string sMnemo)
        {
            return ps2ParameterManagerBrick.GetParameterSignedStatus(sMnemo);
        }

        public void DisableUpdateConsistency(Ps2ParametersManagerBrick.eConfId configurationId)
        {
            // The interface's shorter name maps onto the brick's
            // DisableUpdateParametersConsistency, acting on the given configuration;
            // EnableUpdateConsistency below maps the same way.
            ps2ParameterManagerBrick.DisableUpdateParametersConsistency(configurationId);
        }

        public void EnableUpdateConsistency(Ps2ParametersManagerBrick.eConfId configurationId)
        {
            ps2ParameterManagerBrick.EnableUpdateParametersConsistency(configurationId);
        }

        public void UpdateParameters()
        {
            // Goes through the overload so both entry points share one brick call, with
            // forceUpdate set to false.
            this.UpdateParameters(false);
        }

         public void UpdateParameters(bool forceUpdate)
        {
            // The brick's first argument is always false from this port, whichever overload is
            // used; only forceUpdate varies. For example, UpdateParameters() reaches the brick as
            // UpdateParameters(false, false) and UpdateParameters(true) as UpdateParameters(false,
            // true).
            ps2ParameterManagerBrick.UpdateParameters(false, forceUpdate);
        }

        public void UpdateRAMParameterValuesToActiveGp(string driveActiveConf)
        {
            ps2ParameterManagerBrick.UpdateRAMParameterValuesToActiveGp(driveActiveConf);
        }

		 public void UpdateCommonParamForMultiConf()
        {
            // The interface name and the brick name differ here: UpdateCommonParamForMultiConf
            // maps to the brick's UpdateCommonParameters.
            ps2ParameterManagerBrick.UpdateCommonParameters();
        }

        public bool SwitchActiveConf(Ps2ParametersManagerBrick.eConfId ConfID)
        {
            return ps2ParameterManagerBrick.SwitchActiveConf(ConfID);
        }

        public bool IsMultiConf
        {
            get
            {
                return ps2ParameterManagerBrick.IsMultiConf;
            }

            set
            {
                ps2ParameterManagerBrick.IsMultiConf = value;
            }
        }

        public bool IsMultiMotor
        {
            get
            {
                return ps2ParameterManagerBrick.IsMultiMotor;
            }
        }

        public bool ConfChangeDuringRefresh
        {
            get 
            {
                // Reports the brick's refreshInProgress flag, so it is true whenever a refresh is
                // under way, whether or not a configuration actually changed during it.
                return ps2ParameterManagerBrick.refreshInProgress;
            }
        }

        public void UpdateMultiConfState()
        {
            ps2ParameterManagerBrick.UpdateMultiConfState();
        }

        public bool UpdateMultiConfStateAndSwitchActiveConf(Ps2ParametersManagerBrick.eConfId configurationId)
        {
            // Both steps happen in one brick call rather than calling UpdateMultiConfState and
            // SwitchActiveConf from the port in sequence.
            return ps2ParameterManagerBrick.UpdateMultiConfStateAndSwitchActiveConf(configurationId);
        }

        public bool SetActiveConfiguration(Ps2ParametersManagerBrick.eConfId configurationId)
        {
            return ps2ParameterManagerBrick.SetActiveConfiguration(configurationId);
        }

        public Ps2ParametersManagerBrick.eConfId GetActiveConfiguration()
        {
            return ps2ParameterManagerBrick.GetActiveConfiguration();
        }

        public Ps2ParametersManagerBrick.eConfId ActiveGPId
        {
            get
            {
                return ps2ParameterManagerBrick.ActiveGPId;
            }
        }

        public string convertConfPathToRAMPathOnlyIfConfIsActive(string inputPath)
        {
            return ps2ParameterManagerBrick.convertConfPathToRAMPathOnlyIfConfIsActive(inputPath);
        }

        public bool CopyConfigurationValues(Ps2ParametersManagerBrick.eConfId sourceConfiguration, Ps2ParametersManagerBrick.eConfId targetConfiguration)
        {
            return ps2ParameterManagerBrick.CopyConfigurationValues(sourceConfiguration, targetConfiguration);
        }

        public string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue)
        {
            return ps2ParameterManagerBrick.TransformRealValueToDisplayedValue(relatedAttribute, realValue);
        }

        public string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue)
        {
            return ps2ParameterManagerBrick.TransformDisplayedValueToRealValue(relatedAttribute, displayedValue);
        }

        public int GetSafetyType(string mnemo)
        {
            return ps2ParameterManagerBrick.GetSafetyType(mnemo);
        }

        public bool Relased
        {
            // Maps the interface's Relased member onto the brick's Released property.
            get { return ps2ParameterManagerBrick.Released; }
        }

        #endregion
    }
}
