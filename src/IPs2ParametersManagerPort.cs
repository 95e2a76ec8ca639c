/*
 * Declares what a caller can ask of the Ps2 parameter manager beyond the base port. It covers
 * factory and configuration resets and switching consistency on or off, either globally or for one
 * configuration. It also covers choosing and reading the active configuration, pushing RAM,
 * operate-settings and common parameter values, copying one configuration's values into another,
 * and converting attribute values between real and displayed form. Several flags here are state
 * shared with the manager.
 */
using System.Collections.Generic;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;

namespace Ps2ParametersManager
{
    public interface IPs2ParametersManagerPort : IParametersManagerPort
    {
        void ResetToFactorySettings();

        void ResetAllConfigurations();

        bool EnableConsistency();

        bool DisableConsistency();

        void UpdateActiveConfParameters();

        bool Relased { get; }

        Dictionary<Ps2ParametersManagerBrick.eConfId, Ps2ParametersManagerBrick.struct_GP> DicoGpByConfId { get; }

        Ps2Interpreter.IPs2Interpreter ActiveInterpreter { get; }

        /// <summary>
        /// Per-configuration form of DisableConsistency, paired with EnableUpdateConsistency taking
        /// the same configuration id.
        /// </summary>
        void DisableUpdateConsistency(Ps2ParametersManagerBrick.eConfId configurationId);

        void EnableUpdateConsistency(Ps2ParametersManagerBrick.eConfId configurationId);

        void UpdateRAMParameterValuesToActiveGp(string driveActiveConf);

        void UpdateOperateSettingsRAMParameter();

        string GetActiveConfID();

        void UpdateParameters();

        bool ConfChangeDuringRefresh { get; }

        bool MultiConfAssignmentInProgress { get; set; }

        /// <summary>
        /// Write-only: implementers accept a value, but callers holding only this interface cannot
        /// read it back.
        /// </summary>
        bool InhibateAttributeValueChanged { set; }
        /// <summary>
        /// Unlike InhibateAttributeValueChanged, this flag can be both read and written through the
        /// interface.
        /// </summary>
        bool factoryResetInProgress { get; set; }

        void DisableConfigurationUpdate(bool uploadStatus);

        /// <summary>
        /// Overload of the parameterless UpdateParameters that lets the caller ask for a forced
        /// update.
        /// </summary>
        void UpdateParameters(bool forceUpdate);

        void UpdateCommonParamForMultiConf();

        bool IsMultiConf { get; set; }

        bool IsMultiMotor { get; }

        bool SetActiveConfiguration(Ps2ParametersManagerBrick.eConfId configurationId);

        Ps2ParametersManagerBrick.eConfId GetActiveConfiguration();

        void UpdateMultiConfState();

        bool IsMixedTypeParameter(string sMnemo);

        ParametersManager.Valorizations.Parameters.IParameter getRamParameterFromConfigurationParameter(ParametersManager.Valorizations.Parameters.IParameter configurationParameter);

        bool CopyConfigurationValues(Ps2ParametersManagerBrick.eConfId sourceConfiguration, Ps2ParametersManagerBrick.eConfId targetConfiguration);

        string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue);

        string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue);
    }
}
