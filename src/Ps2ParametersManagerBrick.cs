using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using log4net;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Threading;
using DD.SysDev.Architecture;
using ArchitectureLayer;
using DD.FM.Architecture;
using DD.FM;
using Ps2Interpreter;
using Ps2ParametersManager.Properties;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.DataTypes.Enums;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Services;
using System.Text.RegularExpressions;
using ATV71Dtm.Services.Common.ParametersManagerTools;
using ParametersManager.Architecture;
using DD.SysDev.Architecture.InternalServices;
using PmAttribute = ParametersManager.Valorizations.Attributes.Attribute;
using Parameter = Ps2Interpreter.Parameter;

namespace Ps2ParametersManager
{
    /// <summary>
    /// This class is the parameter manager brick for Ps2.
    /// </summary>
    public class Ps2ParametersManagerBrick : RsxParametersManagerBrick
    {
        #region attributes names
        /// <summary>
        /// Attribute ids looked up on parameters; ModbusAddress ("mbAddress") is read from RAM
        /// parameters of the switching group in Pretreatments to build the address-to-parameter
        /// map.
        /// </summary>
        private static class AttributeNames
        {
            /// <summary>
            /// Name of the attribute holding a parameter's current value, used on both gp
            /// configurations and the RAM configuration.
            /// </summary>
            public const string Value = "Value";
            /// <summary>
            /// Editing flag toggled around writes by checkBrhBits and WriteEditModeValue.
            /// </summary>
            public const string Editing = "editing";
            /// <summary>
            /// Parsed as an invariant-culture integer; parameters whose value does not parse are
            /// left out of modbusAddressParameterId.
            /// </summary>
            public const string ModbusAddress = "mbAddress";
        }
        #endregion

        #region Constants

        /// <summary>
        /// Names of the different configurations
        /// </summary>
        private static readonly string[] _DEVICE_CONFIG = new string[] { "Conf0", "Conf1", "Conf2", "RAM" };

        /// <summary>
        /// Dico key of service UpdateParameterValueAttribute.
        /// </summary>
        private const string _FunctionNameUpdateParameterValueAttribute = "UpdateParameterValueAttribute";

        /// <summary>
        /// Dico key of service UpdateParameters.
        /// </summary>
        private const string _FunctionNameUpdateParameters = "UpdateParameters";

        /// <summary>
        /// Dico key of error CanNotFindAttributeFromParameter.
        /// </summary>
        private const string _ErrorMsgCanNotFindAttributeFromParameter = "{0}-{1} : error : can not find attribute \"{2}\" from parameter \"{3}\".";

        /// <summary>
        /// Dico key of error CanNotGetDataTypeFromAttribute.
        /// </summary>
        private const string _ErrorMsgCanNotGetDataTypeFromAttribute = "{0}-{1} : error : can not get data type from attribute \"{2}\".";

        /// <summary>
        /// Dico key of information GpToPmUpdateStarted.
        /// </summary>
        private const string _InformationMsgGpToPmUpdateStarted = "{0}-{1} : information : gp to pm update started for {2} gp.";

        /// <summary>
        /// Dico key of information _InformationMsgGpToPmUpdateEnded.
        /// </summary>
        private const string _InformationMsgGpToPmUpdateEnded = "{0}-{1} : information : gp to pm update ended for {2} gp.";

        /// <summary>
        /// Dico key of information _InformationMsgAddGpToPmUpdate
        /// </summary>
        private const string _InformationMsgAddGpToPmUpdate = "{0}-{1} : information : {2} gp has been added to list of gp to pm updates.";

        /// <summary>
        /// Dico key of information _InformationMsgRemoveGpToPmFromUpdate
        /// </summary>
        private const string _InformationMsgRemoveGpToPmFromUpdate = "{0}-{1} : information : {2} gp has been removed from list of gp to pm updates.";

        /// <summary>
        /// Dico key of information _InformationMsgGpToPmUpdateDelayed
        /// </summary>
        private const string _InformationMsgGpToPmUpdateDelayed = "{0}-{1} : information : {2} gp to pm update has been delayed because of another gp to pm update running.";

        /// <summary>
        /// Dico key of information _InformationMsgGpToPmUpdateWaiting
        /// </summary>
        private const string _InformationMsgGpToPmUpdateWaiting = "{0}-{1} : information : {2} gp to pm update is already running or in wait.";

        /// <summary>
        /// Dico key of information _InformationMsgGpUpdatesDelayedUpdateStarted
        /// </summary>
        private const string _InformationMsgGpUpdatesDelayedUpdateStarted = "{0}-{1} : information : update of gp updates delayed started.";

        /// <summary>
        /// Dico key of information _InformationMsgGpUpdatesDelayedUpdateEnded
        /// </summary>
        private const string _InformationMsgGpUpdatesDelayedUpdateEnded = "{0}-{1} : information : update of gp updates delayed ended.";

        /// <summary>
        /// Paths are '|'-joined segments, each a kind tag and an id (MDL model, CFG configuration,
        /// PRM parameter, ATB attribute), resolved through pamPort; this class treats the string
        /// "YES" in this attribute as synchronized and anything else as not.
        /// </summary>
        public const string SYNCHRONIZATION_STATUS_ATTRIBUT_PATH = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        /// <summary>
        /// Refresh function status; while it reads "EXECUTE_INPROGRESS" UpdateGatingStatus leaves
        /// the writable state alone and DisplayConfigurationChangeWarning marks refreshInProgress.
        /// </summary>
        private const string _RefreshStatePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#RefreshFunctionStatus|ATB#value";
        /// <summary>
        /// Forced local and motor running flags feed UpdateGatingStatus; motor running also gates
        /// FrequencyThresholdExceeded and re-evaluates the parameter set.
        /// </summary>
        private const string _ForcedLocalPath = "MDL#Environment|CFG#DeviceStates|PRM#ForcedLocal|ATB#value";
        private const string _MotorRunningPath = "MDL#Environment|CFG#DeviceStates|PRM#MotorRunning|ATB#value";
        /// <summary>
        /// Editing mode attribute; only a change to true makes UpdateGatingStatus re-evaluate
        /// gating with the stored motor and forced local values.
        /// </summary>
        private const string _EditingModePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#EditingMode";
        /// <summary>
        /// When this reads true, UpdateParameterValueAttribute skips copying VGP from the
        /// interpreter into the model.
        /// </summary>
        private const string _DownGradeCOMPath = "MDL#Environment|CFG#States|CFG#AdditionnalStates|CFG#CommunicationMode|PRM#DowngradedCom|ATB#value";
        /// <summary>
        /// Receives the active configuration's name from SwitchActiveConf through
        /// ChangeFromDisplayedString.
        /// </summary>
        private const string _ActiveConfigurationPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveConfigurationState";
        /// <summary>
        /// Switch mode attribute; switchmodeAtt_ValueChanged reacts only to "EXPERT_ONLY".
        /// </summary>
        private const string switchModePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#SwitchMode";
        /// <summary>
        /// {0} is replaced with the kernel domain id before the element lookup, so each domain
        /// resolves its own system device brick.
        /// </summary>
        private const string SYSTEM_BRICK_PATH = "{0}#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        /// <summary>
        /// Connexion status of the system extra data model; Readonly_OFFLINE_Parameters get their
        /// readonly flag changed only while this reads "ONLINE".
        /// </summary>
        private const string _ConnexionStatusPath = "{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel|MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";
        /// <summary>
        /// Extra data parameter model path pattern; {0} is the kernel domain id.
        /// </summary>
        private const string SYSTEM_EXTRA_DATA_PATH = "{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        /// <summary>
        /// Drive device brick id pattern, formatted with the domain id in Pretreatments; its
        /// function manager enables and disables functions.
        /// </summary>
        public const string ATV71DeviceBrickId = "{0}#DEV#Drive#DeviceModule.DD.Device";
        /// <summary>
        /// Boolean attribute on a RAM parameter that is inverted (not set) each time an enum range
        /// is updated, so listeners see a change even when the range string is equal.
        /// </summary>
        private const string RangeChangedAttributeName = "RangeChanged";
        /// <summary>
        /// RAM configuration inside the DeviceParameters model, read by LoadAllGatingParameters to
        /// build the gating lists.
        /// </summary>
        private const string _RamConfigurationPath = "MDL#DeviceParameters|CFG#RAM";
        /// <summary>
        /// Service id used with PMServicesType requests for value conversion, displayed-value
        /// writes and current-value reads.
        /// </summary>
        private const string ParametersManagerServicesId = "ParametersManagerServices";
        /// <summary>
        /// Compared with the synchronization attribute, with the upper-cased Drive_IsStandardMode
        /// value and written into it by switchmodeAtt_ValueChanged.
        /// </summary>
        private const string SynchronizedYes = "YES";
        /// <summary>
        /// Appended to a target parameter id to find its raw-value helper parameter in the
        /// SwitchingEnumParameters configuration.
        /// </summary>
        private const string SwitchingParameterSuffix = "_SwitchingParameter";
        /// <summary>
        /// Prefix joined with a configuration name, e.g. "CFG#Conf1", when rewriting element paths
        /// to the RAM configuration.
        /// </summary>
        private const string _CONFIG_ATTRIBUTE_ID = "CFG#";
        private const string _RAM_CONFIG = "RAM";
        /// <summary>
        /// CNFS holds the selected configuration plus one (1 for Conf0 up to 3 for Conf2); nonzero
        /// CNF1 or CNF2 means multi-configuration and nonzero CHM means multi-motor.
        /// </summary>
        private const string _CNFS_PARAMETER_NAME_STR = "CNFS";
        private const string _CNF1_PARAMETER_NAME_STR = "CNF1";
        private const string _CNF2_PARAMETER_NAME_STR = "CNF2";
        private const string _CHM_PARAMETER_NAME_STR = "CHM";
        /// <summary>
        /// Counter bounds for disableUpdateConsistencyConfigurations: each disable adds one, each
        /// enable removes one, and the entry is dropped when it reaches zero.
        /// </summary>
        private const int _DisableUpdateConsistencyNullCount = 0;
        private const int _DisableUpdateConsistencyInitialCount = 1;
        /// <summary>
        /// Array.IndexOf result meaning "not found".
        /// </summary>
        private const int _ArrayNotFoundReturnValue = -1;
        /// <summary>
        /// Logger name for the debug messages written during gp-to-model updates.
        /// </summary>
        public const string _DtmDrivePS2ParametersManagerDebugLoggerId = "Dtm.Drive.PS2ParametersManager";

        /// <summary>
        /// Tab pages and functions identifiers.
        /// </summary>
        private const string TOPOLOGY_TAB_PAGE_NAME = "TopologyTabPage";
        /// <summary>
        /// Owner id passed with tab names to the DeviceView.TabsPanel services; topology and scope
        /// tabs use the "System" owner instead.
        /// </summary>
        private const string ATV71_DRIVE_IDENTIFIER = "DEV#Drive";
        /// <summary>
        /// Tab names enabled, disabled or activated by
        /// EnableDisableFunctionsOnSynchronizationChange and systemDevice_TopologyApplied.
        /// </summary>
        private const string _OperateTabName = "OperateTab";
        private const string _FaultTabName = "FaultTabPage";
        private const string PARAMETERS_TAB_PAGE_NAME = "ParametersListTabPage";
        private const string SCOPE_TAB_PAGE_NAME = "ScopeTabPage";
        private const string APPLICATIVE_FUNCTION_TAB_PAGE_NAME = "ApplicativeFunctionTab";
        private const string _MonitoringTabName = "MonitoringTabPage";
        /// <summary>
        /// Function ids given to the drive function manager; in standard mode only
        /// RefreshConfiguration is toggled on synchronization, in expert mode all seven are.
        /// </summary>
        private const string _RefreshConfigurationFunction = "RefreshConfiguration";
        private const string _DiagnosticsServiceId = "ATV71DiagnosticsFunction";
        private const string _MultiConfigurationServiceId = "ATV71MultiConfiguration";
        private const string _ProtectionServiceId = "ATV71Protection";
        private const string _FactorySettingsServiceId = "ATV71FactorySettingsFunction";
        private const string _PersonalisationServiceId = "PersonalisationServiceId";
        private const string _OscilloscopeServiceId = "Oscilloscope";

        /// <summary>
        /// Drive identification elements.
        /// </summary>
        private const string DRIVE_IDENTIFICATION_ELEMENT = "MDL#Topology|CFG#Drive_New|PRM#Drive_Identification";
        /// <summary>
        /// Formatted with a mnemo to name an attribute of Drive_Identification, e.g. "NCV" gives
        /// "Drive_NCV".
        /// </summary>
        private const string DRIVE_NAME_PATTERN = "Drive_{0}";
        /// <summary>
        /// Drive reference attribute in the system parameter model, matched against
        /// NECA_PRD_PATTERN in PostInitializing.
        /// </summary>
        private const string DRIVE_REFERENCE_ELEMENT = "MDL#Topology|CFG#Drive_New|PRM#Drive_Identification|ATB#Drive_Reference";
        /// <summary>
        /// Regex searched anywhere in the drive reference: "ATV71H", then 0 or U, then any two
        /// characters, then "M3"; without a match IPL is removed from SimplyStart groups.
        /// </summary>
        private const string NECA_PRD_PATTERN = "ATV71H[0U]..M3";
        /// <summary>
        /// Root group under which PostInitializing looks for groups whose id contains
        /// "SimplyStart".
        /// </summary>
        private const string ACTIVE_PARAMS_GROUP_ELEMENT = "MDL#DeviceParameters|GRP#ParametersListDataSources";
        /// <summary>
        /// Parameter id removed from those groups when the reference does not match.
        /// </summary>
        private const string SIMPLY_START = "IPL";

        #endregion

        #region Privates members

        /// <summary>
        /// System device.
        /// </summary>
        ISystemDevice systemDevice = null;

        /// <summary>
        /// Device instance of the DeviceModule.
        /// </summary>
        DeviceBrick atv71DeviceBrick = null;

        /// <summary>
        /// Model attribute.
        /// </summary>
        IParametersManagerPort pamPort = null;

        /// <summary>
        /// Synchronized attribute.
        /// </summary>
        IAttribute synchronizationAtt = null;

        /// <summary>
        /// Continue in locked mode attribute.
        /// </summary>
        IAttribute continueInLockMode = null;

        /// <summary>
        /// RefreshStatus attribute.
        /// </summary>
        IAttribute refreshStatus = null;

        /// <summary>
        /// Switch mode attribute.
        /// </summary>
        IAttribute switchMode = null;

        /// <summary>
        /// Forced local attribute.
        /// </summary>
        IAttribute forcedLocalAtt = null;

        /// <summary>
        /// Motor running attribute.
        /// </summary>
        IAttribute motorRunningAtt = null;

        /// <summary>
        /// Editing mode attribute.
        /// </summary>
        IAttribute editingModeAtt = null;

        /// <summary>
        /// Active configuration attribute.
        /// </summary>
        IAttribute activeConfigurationAtt;

        /// <summary>
        /// Persist attribute.
        /// </summary>
        IAttribute persistAttribute;

        /// <summary>
        /// This bool is true if we enable only consistency for gating parameters
        /// </summary>
        bool isItContinueInLockedMode = false;

        /// <summary>
        /// a boolean which states whether the members have been initialized or not.
        /// </summary>
        bool bMembersInitialized = false;

        /// <summary>
        /// Boolean which is true if an upload is in progress.
        /// </summary>
        bool uploadInProgress = false;

        /// <summary>
        /// Boolean which is true if a refresh is in progress
        /// </summary>
        public bool refreshInProgress = false;

        /// <summary>
        /// Boolean which is true if a multi configuration assignment is in progress
        /// </summary>
        public bool MultiConfAssignmentInProgress = false;

        /// <summary>
        /// Boolean which is true if a factory reset is in progress
        /// </summary>
        public bool factoryResetInProgress = false;

        /// <summary>
        /// This boolean is true if there is an error in the persistence of the parameters during preatments.
        /// </summary>
        private bool errorPersistenceStatusDuringPreatments = false;

        /// <summary>
        /// This variable describes the current parameters writable state (by default all parameters are writable)
        /// </summary>
        private ParametersWritableState parametersWritableState = ParametersWritableState.Full;

        /// <summary>
        /// a RO or RW List of parameters which we change the readonly attribute while a motor is running
        /// </summary>
        List<string> RunningList_Not_RO;

        /// <summary>
        /// a RO or RW List of parameters which we change the readonly attribute while a motor is running
        /// </summary>
        List<string> RunningList_RO;

        /// <summary>
        /// a list of RO parameter for which we change the readonly attribute while a motor is running
        /// </summary>
        List<IParameter> RunningList_RO_Parameters;

        /// <summary>
        /// a list of RW parameter for which we change the readonly attribute while a motor is running
        /// </summary>
        List<IParameter> RunningList_Not_RO_Parameters;

        /// <summary>
        /// a RO list always in RO mode
        /// </summary>
        List<string> _AlwaysReadOnly_Parameters = new List<string>
        {
            "L1A",
            "L2A",
            "L3A",
            "L4A",
            "L5A",
            "L6A",
            "L7A",
            "L8A",
            "L9A",
            "L10A",
            "L11A",
            "L12A",
            "L13A",
            "L14A",
            "AI1A",
            "AI1R",
            "AI2A",
            "AI2R",
            "AI3A",
            "AI3R",
            "AI4A",
            "BDR",
            "ADRC",
            //this is a monitoring parameter
            "TUS",
            //Pretreatment : following command auto channel settings
            "ECSS",
            //Pretreatment : following command auto channel assignment
            "ECAA", 
            //Pretreatment : force IO 3rd card
            "CIO3",
            //Pretreatment : 4 pole motor
            "IPAE",
            //FIPIO as run enable
            "IPAD",
            //Pretreatment : Operating status
            "ERR",
            //PRA : Speed regulation
            "PRFL",
            //PRAA : Indirect Rs settings            
            "RSMS",
            //Motor Rs [ohm]
            "RSM",
            //Indirect IdM settings
            "IDM",
            //Indirect LFM settings
            "LFM",
            //Indirect TRM settings
            "TRM",
            //NbSwitchedLIX
            "NSL",
            //NomPowerPlateNumber
            "PPN",
            //ExtendedRatedCurrent
            "ERCO",
            //Multi Motor OR
            "JMUL",
            //Switching OR
            "JEST"
        };

        /// <summary>
        /// boolean to check if the drive is in running or stopped mode
        /// </summary>
        bool motorRunningValue = false;

        /// <summary>
        /// boolean to check if the drive is in forced local mode
        /// </summary>
        bool forcedLocalValue = false;

        /// <summary>
        /// This bool is true while pretreatments are running
        /// </summary>
        bool isInPretreatmentsMode = false;

        /// <summary>
        /// Names of the persisted groups
        /// </summary>
        List<string> persistedGroupNames = new List<string>();

        /// <summary>
        /// RAM Value attributes of PR2 and PR4; their enum codes name an input or command bit whose
        /// state decides whether PR2/PR4 are active.
        /// </summary>
        IAttribute pr2Attribute;
        IAttribute pr4Attribute;
        /// <summary>
        /// Environment Boolean attributes that ActivatePR2 and ActivatePR4 write their result to.
        /// </summary>
        BooleanAttribute pr2ActivationAttribute;
        BooleanAttribute pr4ActivationAttribute;
        /// <summary>
        /// Modbus address to parameter id, built from SketchviewParameterSwitchingGroup; when two
        /// parameters share an address the first one seen is kept.
        /// </summary>
        Dictionary<int, string> modbusAddressParameterId;
        /// <summary>
        /// Configuration name derived from the RAM CNFS value by UpdateActiveConfigurationName;
        /// read when synchronized to choose where switching targets are written.
        /// </summary>
        string activeConfigurationName;
        /// <summary>
        /// RAM configuration of the device model, cached near the end of Pretreatments and used by
        /// the RAM attribute lookups and persistence setters.
        /// </summary>
        IConfiguration ramConfiguration;
        /// <summary>
        /// Holds the "&lt;id&gt;_SwitchingParameter" helper parameters used to turn a raw set value
        /// into a displayed value.
        /// </summary>
        IConfiguration switchingConfiguration;
        /// <summary>
        /// FRH value attribute, compared with FTD or F2D thresholds when a channel code is FTA or
        /// F2A.
        /// </summary>
        IAttribute frhAttribute;
        /// <summary>
        /// Input register value; bit n-1 of its number tells whether LIn is active.
        /// </summary>
        IAttribute il1rAttribute;
        /// <summary>
        /// Command registers whose bits decide whether CD, C1, C2, C3 and C4 codes are active.
        /// </summary>
        IAttribute cmdAttribute;
        IAttribute cmd1Attribute;
        IAttribute cmd2Attribute;
        IAttribute cmd3Attribute;
        IAttribute cmd4Attribute;
        /// <summary>
        /// Channel selections for parameter switching; their codes and activity decide the active
        /// parameter set.
        /// </summary>
        IAttribute cha1Attribute;
        IAttribute cha2Attribute;
        /// <summary>
        /// Frequency thresholds for the FTA and F2A codes.
        /// </summary>
        IAttribute ftdAttribute;
        IAttribute f2dAttribute;
        /// <summary>
        /// Command connection state; when true WriteEditModeValue wraps its write in editing mode.
        /// </summary>
        IAttribute commandActiveAttribute;
        /// <summary>
        /// RAM CNFS Value attribute; its changes refresh activeConfigurationName.
        /// </summary>
        IAttribute activeConfigAttribute;
        /// <summary>
        /// Receives the active parameter set number (0 to 3) from ActivateParameterSet.
        /// </summary>
        IAttribute activeParameterSetAttribute;
        /// <summary>
        /// Downgraded communication flag read when VGP is copied.
        /// </summary>
        IAttribute downGradeCOMAttribute;

        /// <summary>
        /// Device parameters model.
        /// </summary>
        IModel deviceModel;

        #endregion

        #region Protected members

        /// <summary>
        /// bool to check if we have read all parameters from xml
        /// </summary>
        bool gridLoaded = false;

        /// <summary>
        /// When true, UpdateGatingStatus ignores every event, so read-only gating stays as it is.
        /// </summary>
        public bool GridLoaded
        {
            get { return gridLoaded; }
            set { gridLoaded = value; }
        }

        /// <summary>
        /// Tracks motor running and forced local events to derive parametersWritableState and flip
        /// the readonly flag of RunningList_RO_Parameters. Example: motor starts while state is
        /// Full, so those parameters become readonly and state becomes Terminalcommand; motor stops
        /// outside a refresh, so they become writable and state returns to Full; forced local
        /// switches to Modbus without touching readonly flags. An EditingMode change to true only
        /// re-runs the decision with the stored values.
        /// </summary>
        public void UpdateGatingStatus(object sender, IAttribute attribute)
        {
            // Nothing is stored while the grid is loaded, so a motor change arriving then is not
            // remembered for later events either.
            if (!GridLoaded)
            {
                //bool determining whether we should go on or not processing this value change
                bool decisionProceed = true;
                //Update of the parameter value
                if (attribute.Parent.Id == "MotorRunning")
                {
                    // Stored so that later events from the other two attributes can be evaluated
                    // against the last known motor state.
                    motorRunningValue = attribute.AsBoolean();
                }
                else if (attribute.Parent.Id == "ForcedLocal")
                {
                    forcedLocalValue = attribute.AsBoolean();
                }
                else if(attribute.Parent.Id == "EditingMode")
                {
                    // Leaving editing mode does not re-evaluate; entering it does.
                    if (!attribute.AsBoolean())
                    {
                        decisionProceed = false;
                    }
                }
                else
                {
                    // Any other sender attribute is ignored.
                    decisionProceed = false;
                }

                if (decisionProceed)
                {
                    // Forced local wins over motor running; readonly flags set earlier stay as
                    // they were.
                    if (forcedLocalValue)
                    {
                        parametersWritableState = ParametersWritableState.Modbus;
                    }
                    else if (motorRunningValue)
                    {
                        // Readonly is applied only when coming from Full or Terminalcommand; from
                        // Modbus the state changes without touching flags.
                        if (parametersWritableState != ParametersWritableState.Modbus)
                        {
                            if (parametersWritableState == ParametersWritableState.Full || parametersWritableState == ParametersWritableState.Terminalcommand)
                            {
                                SetReadOnlyStateOfParameters(RunningList_RO_Parameters, true);
                            }
                        }

                        //we change the parameters attributes to readonly="TRUE" for the sake of gating
                        parametersWritableState = ParametersWritableState.Terminalcommand;
                    }
                    else
                    {
                        // A null refresh status, or a refresh still executing, leaves both the
                        // readonly flags and the state unchanged.
                        if (refreshStatus != null && refreshStatus.AsString() != "EXECUTE_INPROGRESS")
                        {
                            //we change the parameters attributes to readonly="FALSE" on the part of the list that needs this
                            SetReadOnlyStateOfParameters(RunningList_RO_Parameters, false);
                            // Full is restored only together with clearing the readonly flags.
                            parametersWritableState = ParametersWritableState.Full;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Changes the readonly attribute of the given parameters.
        /// </summary>
        /// <param name="paramList">The list of parameters to consider</param>
        /// <param name="GatingState">True if the list is readonly from now on, false otherwise</param>
        private void SetReadOnlyStateOfParameters(List<IParameter> paramList, bool GatingState)
        {
            // Receives each parameter's readonly attribute; parameters without one are skipped.
            IAttribute attribute;
            IAttribute statusAtt;
            foreach (IParameter param in paramList)
            {
                attribute = param.GetAttribute("readonly");
                // For parameters listed in Readonly_OFFLINE_Parameters the flag changes only while
                // the system connexion status reads "ONLINE"; offline they keep their current
                // flag.
                if (Readonly_OFFLINE_Parameters.Contains(param.Id))
                {
                    // Looked up again for each listed parameter, so a status change during the
                    // loop is seen by later parameters.
                    statusAtt = ElementPath.GetExistingAttribute(string.Format(_ConnexionStatusPath, kernel.DomainId), kernel);

                    if (statusAtt != null)
                    {
                        if ((statusAtt.AsString().Equals("ONLINE")) && (attribute != null))
                        {
                            attribute.ChangeFrom(this, GatingState);
                        }
                    }
                }
                else
                {
                    if (attribute != null)
                    {
                        attribute.ChangeFrom(this, GatingState);
                    }
                }
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Path of the DLL to DLL library for PS2.
        /// </summary>
        string ps2PamDllPath;

        /// <summary>
        /// Path of the configuration file for PS2.
        /// </summary>
        string ps2PamFilePath;

        /// <summary>
        /// This bool is true if we are loading datas (used to decide whether parameters should be updated or not)
        /// </summary>
        bool isLoadingBackup = false;
        /// <summary>
        /// Bool telling weither the gps are updating themselves to the pm (if it is the case we avoid PM to update the gps while they are
        /// updating the pm for efficiency purpose since just after, they are going to update themselves from the pm with the update pm method)
        /// </summary>
        bool isUpdatingFromGpToPm = false;

        /// <summary>
        /// Configuration id which is being updated from its gp (useful to know which one has more priority than the others in order to know
        /// the active configuration after update, because if we are updating the same parameter in different gp, we want to set active
        /// configurarion to the last gp to update (since common attribute need to be updated at the same time, we use also this variable to know
        /// which gp to read, cf. config1 in the case of multi motor))
        /// </summary>
        eConfId configurationIdUpdatingFromGpToPm = new eConfId();

        /// <summary>
        /// RAM configuration.
        /// </summary>
        IConfiguration RamConfiguration = null;

        /// <summary>
        /// Indicates that SetDataSetModified had been called during a gp to pm update... we will call it after emptying the gp update queue.
        /// </summary>
        bool setDataSetModifiedDelayed = false;

        /// <summary>
        /// brick release state
        /// </summary>
        bool m_Released = false;

        /// <summary>
        /// Dico parameter 'Value' attribute by mnemo for RAM configuration.
        /// </summary>
        Dictionary<IAttribute, string> RAMConfiguration_dicoParamMnemoByAttValue = new Dictionary<IAttribute, string>();
 
        /// <summary>
        /// Dico parameter mnemo by 'Protection' attribute for RAM configuration.
        /// </summary>
        Dictionary<IAttribute, string> RAMConfiguration_dicoParamMnemoByProtectionAttValue = new Dictionary<IAttribute, string>();

        /// <summary>
        /// Dico parameter by mnemo for RAM configuration.
        /// </summary>
        Dictionary<string, IParameter> RAMConfiguration_dicoParamByMnemo = new Dictionary<string, IParameter>();

        /// <summary>
        /// Current active configuration GP Id.
        /// </summary>
        eConfId activeGPId;

        /// <summary>
        /// Multi configuration state.
        /// </summary>
        bool isMultiConf;

        /// <summary>
        /// Multi motor state.
        /// </summary>
        bool isMultiMotor;

        /// <summary>
        /// List of strings according to attributes which must keep on reacting while motor is running.
        /// </summary>
        List<String> ReadOnlyParameters = new List<String>
        {
            "L1A",
            "L2A",
            "L3A",
            "L4A",
            "L5A",
            "L6A",
            "L7A",
            "L8A",
            "L9A",
            "L10A",
            "L11A",
            "L12A",
            "L13A",
            "L14A",
            "AI1A",
            "AI1R",
            "AI2A",
            "AI2R",
            "AI3A",
            "AI3R",
            "AI4A",
            "BDR",
            "AV1A",
            "ADRC"
        };

        /// <summary>
        /// List of input params to exclude from GP / PM auto update
        /// </summary>
        List<string> ExcludeCommonParam = new List<string> { "SMIL", "SMAL" };

        /// <summary>
        /// List of byte params
        /// </summary>
        List<string> BRHBits = new List<string> { "BRH0", "BRH1", "BRH2", "BRH3", "BRH4" };

        /// <summary>
        /// List of parameters which will become readonly while the motor is running
        /// </summary>
        readonly IList<string> readonlyAttributesInRunningMode = new List<string>() { "PRT", "PTCL", "SAT" };

        /// <summary>
        /// List of parameters which will become active while the motor is running
        /// Only applicable for Ethernet based RSX drives
        /// </summary>
        List<string> Readonly_OFFLINE_Parameters = new List<string>() { "RSA", "LFA", "TRA", "IDA" };

        readonly IList<string> adxxParameterIds = new List<string> { "AD01", "AD02", "AD03", "AD04", "AD05", "AD06", "AD07", "AD08", "AD09", "AD10", "AD11", "AD12", "AD13", "AD14", "AD15" };

        /// <summary>
        /// Locker of the brick.
        /// </summary>
        private readonly object PS2ParametersManagerBrickLocker = new object();

        /// <summary>
        /// Gps waiting for a gp to pm update.
        /// </summary>
        private List<eConfId> gpsToCopyToPm = new List<eConfId>();

        /// <summary>
        /// Parameters of the gps waiting for a gp to pm update.
        /// </summary>
        private List<IList<string>> gpParametersToCopyToPm = new List<IList<string>>();

        /// <summary>
        /// Configurations for which the update consistency is disabled, with their disable count.
        /// </summary>
        private Dictionary<eConfId, int> disableUpdateConsistencyConfigurations = new Dictionary<eConfId, int>();

        /// <summary>
        /// Debug logger.
        /// </summary>
        private readonly ILog ps2ParametersManagerDebugLogger = LogManager.GetLogger(_DtmDrivePS2ParametersManagerDebugLoggerId);

        /// <summary>
        /// Gp by configuration name.
        /// </summary>
        private readonly Dictionary<string, struct_GP> dicoGpByConfStrId = new Dictionary<string, struct_GP>();

        /// <summary>
        /// Gp by configuration id.
        /// </summary>
        private readonly Dictionary<eConfId, struct_GP> dicoGpByConfId = new Dictionary<eConfId, struct_GP>();

        private enum ParameterSet
        {
            None = 0,
            Set1 = 1,
            Set2,
            Set3
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Safety types of the parameters
        /// </summary>
        public enum ParameterSafetyType
        {
            Unknown = 0,
            Monitoring = 1,
            Setting = 2,
            Configuration = 3,
            Command = 4,
            Identification = 5
        }

        /// <summary>
        /// This enumeration is used to describe the different configurations available
        /// </summary>
        public enum eConfId { Conf0 = 0, Conf1, Conf2, RAM };

        /// <summary>
        /// Number of GP which contains the parameters which can be read/written.
        /// </summary>
        public struct struct_GP
        {
            /// <summary>
            /// Gp interpreter.
            /// </summary>
            public IPs2Interpreter ps2Interpreter;

            /// <summary>
            /// Dico parameter mnemo by 'Value' attribute.
            /// </summary>
            public Dictionary<IAttribute, string> dicoParamMnemoByAttValue;

            /// <summary>
            /// Dico parameter mnemo by 'Protection' attribute.
            /// </summary>
            public Dictionary<IAttribute, string> dicoParamMnemoByProtectionAttValue;

            /// <summary>
            /// Dico parameter by mnemo.
            /// </summary>
            public Dictionary<string, IParameter> dicoParamByMnemo;

            /// <summary>
            /// List of parameters mnemos.
            /// </summary>
            public List<string> mnemos;

            /// <summary>
            /// Id of the configuration which use this gp.
            /// </summary>
            public eConfId ConfId;
        };

        #endregion

        #region constructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Ps2ParametersManagerBrick()
            : base()
        {
            // Replaces configSchemas with two schema paths relative to the current directory.
            configSchemas = new List<string>();
            configSchemas.Add(Path.Combine(".", @"data\Schemas\CommonFmk\ArchitectureLayer\modules.config.xsd"));
            configSchemas.Add(Path.Combine(".", @"data\Schemas\DtmFmk\DeviceDomain\Ps2ParametersManager\CD.PS2PM.Config.xsd"));
        }
        #endregion

        /// <summary>
        /// Splits every RAM parameter into RunningList_RO (safety type Configuration, or listed in
        /// readonlyAttributesInRunningMode) and RunningList_Not_RO (the rest). Parameters in
        /// _AlwaysReadOnly_Parameters that would be RO end up in neither list, so gating never
        /// makes them writable. The four lists must exist beforehand; Pretreatments creates them
        /// right before calling this.
        /// </summary>
        private void LoadAllGatingParameters()
        {
            //RAM Conf is the one we have to look for gating (comprobation of ReadOnlyAttribute)
            IConfiguration RAMConfiguration = GetElement(_RamConfigurationPath) as IConfiguration;
            // Without a RAM configuration the lists stay empty and gating changes nothing.
            if (RAMConfiguration != null)
            {
                IEnumerable<IParameter> parameters = RAMConfiguration.GetParameters();
                foreach (IParameter param in parameters)
                {
                    // A parameter without a Mnemo attribute is classified under the empty mnemo.
                    IAttribute MnemoAtt = param.GetAttribute("Mnemo");
                    string Mnemo = "";
                    if (MnemoAtt != null)
                    {
                        Mnemo = MnemoAtt.AsString();
                    }

                    //If the parameter is a configuration one or it's included in the list of readonlyAttributesInRunningMode
                    ParameterSafetyType safetyType = (ParameterSafetyType)GetSafetyType(Mnemo);
                    // The safety type comes from the active gp's interpreter; the cast relies on
                    // ParameterSafetyType numbering, where Configuration is 3.
                    if ((safetyType == ParameterSafetyType.Configuration) || readonlyAttributesInRunningMode.Contains(Mnemo))
                    {
                        // Always-readonly parameters are kept out of the list that gets unlocked
                        // when the motor stops.
                        if (!_AlwaysReadOnly_Parameters.Contains(Mnemo))//If the parameter is not included in the List of always-readOnly parameters
                        {
                            RunningList_RO.Add(Mnemo);
                            RunningList_RO_Parameters.Add(param);
                        }
                    }
                    else
                    {
                        // Kept for reference; UpdateGatingStatus only acts on the RO list.
                        RunningList_Not_RO.Add(Mnemo);
                        RunningList_Not_RO_Parameters.Add(param);
                    }
                }
            }
        }
        #region IParametersManagerBrick methods overrirde
        /// <summary>
        /// <see cref="RsxParametersManagerBrick"/>
        /// </summary>
        /// <param name="configDocument"><see cref="RsxParametersManagerBrick"/></param>
        protected override void DoLoadConfiguration(XmlDocument configDocument)
        {
         
            // Load the additional datatype folder
            XmlNode additionalDatatTypesFolder = configDocument.DocumentElement.SelectSingleNode("AdditionalDataTypesFolder");
            // Each optional node keeps the field's previous value when absent; a present node
            // without the named attribute makes Attributes return null and .Value throw.
            if (additionalDatatTypesFolder != null)
            {
                dataTypesFolder = additionalDatatTypesFolder.Attributes["folder"].Value;
            }

            // Load the additional operation folder
            XmlNode additionalOperationsFolder = configDocument.DocumentElement.SelectSingleNode("AdditionalOperationsFolder");
            if (additionalOperationsFolder != null)
            {
                operationsFolder = additionalOperationsFolder.Attributes["folder"].Value;
            }

            // Load the additional converters configuration file
            XmlNode filesEncoders = configDocument.DocumentElement.SelectSingleNode("FilesEncoders");
            if (filesEncoders != null)
            {
                // Retrieve configuration file
                encoderConfigFile = filesEncoders.Attributes["encoderConfigurationFile"].Value;
            }

            //Instantiates the port
            parameterManagerPort = new Ps2ParametersManagerPort(this, this);


            // Library and file paths passed to InitializePam for every gp; Releasing sets them
            // back to null so a later load can use other files.
            XmlNode ps2PamDll = configDocument.DocumentElement.SelectSingleNode("Ps2PamDll");
            if (ps2PamDll != null)
            {
                ps2PamDllPath = ps2PamDll.Attributes["file"].Value;
            }

            // Gp description file path, read before any gp is instantiated by Pretreatments.
            XmlNode ps2PamFile = configDocument.DocumentElement.SelectSingleNode("Ps2PamFile");
            if (ps2PamFile != null)
            {
                ps2PamFilePath = ps2PamFile.Attributes["file"].Value;
            }
        }


        /// <summary>
        /// Loads models.
        /// </summary>
        /// <param name="modelFilePathsList">Models files paths</param>
        /// <param name="modelDataBuffersList">datas buffers</param>
        public override void LoadModelsFromFiles(IList<string> modelFilePathsList, IList<string> modelDataBuffersList)
        {
            // isLoadingBackup is true only when data buffers are given and non-empty;
            // ParameterValueHasChanged and NotifyToFDTOnParameterChanged read it during the load.
            isLoadingBackup = false;

            if (modelDataBuffersList != null
                && modelDataBuffersList.Count != 0)
            {
                isLoadingBackup = true;
            }

            // Order matters: the base load creates the model, InitializeMembers subscribes
            // TopologyApplied, then Pretreatments pushes backup values into the interpreters
            // (backup) or resets them to factory values (no backup).
            base.LoadModelsFromFiles(modelFilePathsList, modelDataBuffersList);
            base.InitializeMembers();
            InitializeMembers();
            Pretreatments(isLoadingBackup);

            // Cleared after Pretreatments so later user edits are not treated as backup loading.
            isLoadingBackup = false;
        }

        /// <summary>
        /// Loads a model from resource (xml string).
        /// </summary>
        /// <param name="modelBuffer">model in xml</param>
        /// <param name="modelDataBuffer">datas in xml</param>
        public override void LoadModelFromResource(string modelBuffer, string modelDataBuffer)
        {
            // Unlike the list overload, any non-null buffer counts as a backup, even an empty
            // string.
            isLoadingBackup = false;
            if (modelDataBuffer != null)
            {
                isLoadingBackup = true;
            }
            // Same sequence as LoadModelsFromFiles: base load, both member initializations, then
            // Pretreatments with the backup flag.
            base.LoadModelFromResource(modelBuffer, modelDataBuffer);
            base.InitializeMembers();
            InitializeMembers();
            Pretreatments(isLoadingBackup);

            isLoadingBackup = false;

        }

        /// <summary>
        /// Load a model and initializes the associated parameter manager.
        /// </summary>
        /// <param name="moduleId">Module attribute id of the model (equivalent to DUT file path)</param>
        /// <param name="modelBufferFilePath">Xml file path</param>
        /// <param name="modelDataBuffer">Xml string backup
        /// <para>If null, default values will be loaded and will be the ini file values, not the factory settings</para></param>
        public override void LoadModelFromResource(string moduleId, string modelBufferFilePath, string modelDataBuffer)
        {
            // A null data buffer means default values, which Pretreatments replaces with each gp's
            // factory settings.
            isLoadingBackup = false;
            if (modelDataBuffer != null)
            {
                isLoadingBackup = true;
            }

            // Same order as the other loaders so Pretreatments sees a fully loaded model.
            base.LoadModelFromResource(moduleId, modelBufferFilePath, modelDataBuffer);
            base.InitializeMembers();
            InitializeMembers();
            Pretreatments(isLoadingBackup);

            isLoadingBackup = false;

        }

        /// <summary>
        /// <see cref="RsxParametersManagerBrick"/>
        /// </summary>
        /// <param name="savedDataDocument"><see cref="RsxParametersManagerBrick"/></param>
        protected override void DoLoadModelDatas(XmlDocument savedDataDocument)
        {
            // The flag makes ParameterValueHasChanged treat every value set by the base load as
            // part of a bulk update; afterwards every gp is copied back into the model with forced
            // attribute updates.
            isLoadingBackup = true;
            // Value attributes set here reach ParameterValueHasChanged, which pushes them into the
            // interpreters.
            base.DoLoadModelDatas(savedDataDocument);
            isLoadingBackup = false;
            // Inactive gps are copied first and the active one last, each with forceUpdate true.
            UpdateParameters(false, true);
        }

        /// <summary>
        /// Group all preatments related to Ps2ParametersManager
        /// </summary>
        protected virtual void Pretreatments(bool bConfLoading)
        {
            // Once an interpreter fails to initialize, the loop stops before the next
            // configuration that still needs a gp and none of the later setup in the success
            // branch runs. deviceModel is fetched first because every later step reads it.
            bool gpLibraryInitialized = true;
            // Set while this runs so NotifyToFDTOnParameterChanged stays silent; cleared after the
            // gating lists are built.
            isInPretreatmentsMode = true;

            //We store the deviceModel
            deviceModel = GetModel("DeviceParameters");

            //We store the systemDevice
            if (systemDevice == null)
            {
                // Looked up only once; later loads reuse the stored brick.
                systemDevice = Kernel.ElementsProvider.GetElement<DeviceBrick>(string.Format(SYSTEM_BRICK_PATH, Kernel.DomainId)) as ISystemDevice;
            }
            //We store the atv71DeviceBrick, handling the Device instance
            if (atv71DeviceBrick == null)
            {
                // Drive device brick whose function manager is used to enable or disable functions
                // and show dialog boxes.
                atv71DeviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(string.Format(ATV71DeviceBrickId, kernel.DomainId));
            }
            //We store the model attributes, i.e.
            //-continueInLockMode attribute
            if (pamPort == null)
            {
                // Assumes the system device is a DeviceBrick; its extra data parameters manager
                // hosts the Environment model.
                pamPort = (systemDevice as DeviceBrick).ExtraDataParametersManager;
            }
            // GetConfiguration, GetParameter and GetAttribute are chained without null checks, so
            // these elements must exist in the Environment model.
            IModel modelEnvironement = pamPort.GetModel("Environment");
            if (modelEnvironement != null)
            {
                continueInLockMode = modelEnvironement.GetConfiguration("ProtectionStates").GetParameter("ContinueInLockMode").GetAttribute("value");
            }


            //-synchronization attribute
            if (pamPort != null)
            {
                //Management of the missing tab page in case of Ethernet drive
                if (downGradeCOMAttribute == null)
                {
                    // Fetched once and kept across reloads.
                    downGradeCOMAttribute = pamPort.GetAttribute(_DownGradeCOMPath);
                }

                //We get the synchronizationAtt
                synchronizationAtt = pamPort.GetAttribute(SYNCHRONIZATION_STATUS_ATTRIBUT_PATH);
                // Removing the handler before adding it keeps a single subscription when
                // Pretreatments runs again after a reload.
                if (synchronizationAtt != null)
                {
                    synchronizationAtt.ValueChanged -= new IAttributeValueChangedHandler(synchronizationAtt_ValueChanged);
                    synchronizationAtt.ValueChanged += new IAttributeValueChangedHandler(synchronizationAtt_ValueChanged);
                }

                //We get the refreshStatus attribute
                refreshStatus = pamPort.GetAttribute(_RefreshStatePath);

                // refreshStatus_ValueChanged clears refreshInProgress once the status leaves
                // "EXECUTE_INPROGRESS".
                if (refreshStatus != null)
                {
                    refreshStatus.ValueChanged -= new IAttributeValueChangedHandler(refreshStatus_ValueChanged);
                    refreshStatus.ValueChanged -= new IAttributeValueChangedHandler(refreshStatus_ValueChanged);
                    refreshStatus.ValueChanged += new IAttributeValueChangedHandler(refreshStatus_ValueChanged);
                }
                if (refreshStatus != null)
                {
                    refreshStatus.ValueChanged += new IAttributeValueChangedHandler(refreshStatus_ValueChanged);
                }

                //We get the ActiveConfigurationAtt
                if (activeConfigurationAtt == null)
                {
                    // Later written by SwitchActiveConf with the active configuration name.
                    activeConfigurationAtt = pamPort.GetAttribute(_ActiveConfigurationPath);
                }

                //We get the gating attributes
                if (forcedLocalAtt == null)
                {
                    // Gating attributes are fetched once; their handlers are re-attached on every
                    // run with the remove-then-add pattern.
                    forcedLocalAtt = pamPort.GetAttribute(_ForcedLocalPath);
                }
                if (motorRunningAtt == null)
                {
                    motorRunningAtt = pamPort.GetAttribute(_MotorRunningPath);
                }
                if (editingModeAtt == null)
                {
                    editingModeAtt = pamPort.GetAttribute(_EditingModePath);
                }
                // Forced local, motor running and editing mode all feed the same gating handler,
                // which tells them apart by parameter id.
                if (forcedLocalAtt != null)
                {
                    forcedLocalAtt.ValueChanged -= new IAttributeValueChangedHandler(UpdateGatingStatus);
                    forcedLocalAtt.ValueChanged += new IAttributeValueChangedHandler(UpdateGatingStatus);
                }
                if (motorRunningAtt != null)
                {
                    // Motor running also feeds the parameter set evaluation, because FTA/F2A
                    // thresholds only count while the motor runs.
                    motorRunningAtt.ValueChanged -= new IAttributeValueChangedHandler(UpdateGatingStatus);
                    motorRunningAtt.ValueChanged -= new IAttributeValueChangedHandler(motorRunningAtt_ValueChanged);
                    motorRunningAtt.ValueChanged += new IAttributeValueChangedHandler(UpdateGatingStatus);
                    motorRunningAtt.ValueChanged += new IAttributeValueChangedHandler(motorRunningAtt_ValueChanged);
                }
                if (editingModeAtt != null)
                {
                    editingModeAtt.ValueChanged -= new IAttributeValueChangedHandler(UpdateGatingStatus);
                    editingModeAtt.ValueChanged += new IAttributeValueChangedHandler(UpdateGatingStatus);
                }

                //We store the switchingMode
                switchMode = pamPort.GetAttribute(switchModePath);
                // Switch mode changes can flip the topology from standard to expert.
                if (switchMode != null)
                {
                    switchMode.ValueChanged -= new IAttributeValueChangedHandler(switchmodeAtt_ValueChanged);
                    switchMode.ValueChanged += new IAttributeValueChangedHandler(switchmodeAtt_ValueChanged);
                }
            }
            // Without a DeviceParameters model no gp, gating or switching state is set up.
            if (deviceModel != null)
            {
                // Each configuration may get a gp, and every configuration except UNITS gets its
                // parameters indexed.
                foreach (IConfiguration configuration in deviceModel.GetConfigurations())
                {
                    // A configuration that already has a gp keeps it, so reloads do not create a
                    // second interpreter for it.
                    if (!DicoGpByConfStrId.ContainsKey(configuration.Id))//if no gp has been instanciated for this configuration yet
                    {
                        // Stops instantiating after the first failure; the dialog shown by
                        // InstanciateConfigurationGp is not repeated.
                        if (!gpLibraryInitialized)                                // MantisId: 0012580
                        {
                            break;
                        }
                        // False only when the interpreter library could not be initialized;
                        // configurations that do not ask for a gp return true.
                        gpLibraryInitialized = InstanciateConfigurationGp(configuration);
                    }
                    // The UNITS configuration is never indexed.
                    if (!configuration.Id.Equals("UNITS"))
                    {
                        // We catch some useful properties to make Pretreatments below
                        if (DicoGpByConfStrId.ContainsKey(configuration.Id))
                        {
                            // Builds the gp dictionaries for this configuration and subscribes its
                            // Value and Protection attributes.
                            foreach (IParameter parameter in configuration.GetParameters())
                            {
                                IExtendedAttribute valueAtt = parameter.GetAttribute("Value") as IExtendedAttribute;
                                IExtendedAttribute protectionAtt = parameter.GetAttribute("Protection") as IExtendedAttribute;
                                if (valueAtt != null)
                                {
                                    // struct_GP is copied, but its dictionaries and list are
                                    // shared references, so the additions below land in the stored
                                    // gp.
                                    struct_GP gp = DicoGpByConfStrId[configuration.Id];
                                    // The mnemo comes from the parameter's Mnemo attribute. UELC
                                    // has its range check turned off here and turned back on by
                                    // UpdateParameter once the interpreter range has been copied.
                                    string mnemo = Ps2ParametersManagerBrick._GetMnemo(parameter);

                                    //RangeCheckRequired set to false at this step
                                    //to be reset to true in UpdateParameter
                                    if (mnemo == "UELC")
                                        ((PmAttribute)valueAtt).RangeCheckRequired = false;

                                    // A mnemo or attribute already indexed is skipped, so a reload
                                    // does not subscribe the same attribute twice and a duplicate
                                    // mnemo keeps the first parameter.
                                    if ((!gp.dicoParamByMnemo.ContainsKey(mnemo)) && (!gp.dicoParamMnemoByAttValue.ContainsKey(valueAtt)))
                                    {
                                        gp.dicoParamByMnemo.Add(mnemo, parameter);
                                        gp.dicoParamMnemoByAttValue.Add(valueAtt, mnemo);
                                        gp.mnemos.Add(mnemo);
                                        // From now on each user change of this value is pushed
                                        // into the interpreter.
                                        valueAtt.ValueChanged += new IAttributeValueChangedHandler(ParameterValueHasChanged);
                                        // Protection changes are pushed into every interpreter and
                                        // update the RAM persistence flag.
                                        if (protectionAtt != null)
                                        {
                                            gp.dicoParamMnemoByProtectionAttValue.Add(protectionAtt, mnemo);
                                            protectionAtt.ValueChanged += new IAttributeValueChangedHandler(attProtectionStatus_ValueChanged);
                                        }
                                    }
                                }
                            }
                        }

                        //we get ram parameters for further modification
                        if (configuration.Id == _RAM_CONFIG)
                        {
                            // These fields start initialized and Releasing clears rather than
                            // nulls them, so the null checks only guard derived classes that null
                            // them.
                            if (RAMConfiguration_dicoParamByMnemo == null)
                            {
                                RAMConfiguration_dicoParamByMnemo = new Dictionary<string, IParameter>();
                            }
                            if (RAMConfiguration_dicoParamMnemoByAttValue == null)
                            {
                                RAMConfiguration_dicoParamMnemoByAttValue = new Dictionary<IAttribute, string>();
                            }
                            if (RAMConfiguration_dicoParamMnemoByProtectionAttValue == null)
                            {
                                RAMConfiguration_dicoParamMnemoByProtectionAttValue = new Dictionary<IAttribute, string>();
                            }

                            // We catch some useful properties to make Pretreatments below
                            foreach (IParameter parameter in configuration.GetParameters())
                            {
                                // Parameters are loaded from the eprom file (NVM) - So we need to ensure that IsModifiedFromDefault flag is off at first
                                parameter.IsModifiedFromDefault = false;

                                // The RAM dictionaries are keyed by mnemo, like the gp ones, but
                                // hold no mnemo list.
                                IExtendedAttribute valueAtt = parameter.GetAttribute("Value") as IExtendedAttribute;
                                IExtendedAttribute protectionAtt = parameter.GetAttribute("Protection") as IExtendedAttribute;
                                if (valueAtt != null)
                                {
                                    string mnemo = Ps2ParametersManagerBrick._GetMnemo(parameter);
                                    // A duplicate mnemo in RAM keeps the first parameter and no
                                    // second subscription.
                                    if (!RAMConfiguration_dicoParamByMnemo.ContainsKey(mnemo))
                                    {
                                        RAMConfiguration_dicoParamByMnemo.Add(mnemo, parameter);
                                        RAMConfiguration_dicoParamMnemoByAttValue.Add(valueAtt, mnemo);
                                        // RAM value changes are routed to the active gp, or to the
                                        // gp named by an IGPInhibateGPUpdate sender.
                                        valueAtt.ValueChanged += new IAttributeValueChangedHandler(ParameterValueHasChanged);
                                        if (protectionAtt != null)
                                        {
                                            RAMConfiguration_dicoParamMnemoByProtectionAttValue.Add(protectionAtt, mnemo);
                                            protectionAtt.ValueChanged += new IAttributeValueChangedHandler(attProtectionStatus_ValueChanged);
                                        }

                                        //this is done only for RAM Configuration otherwise it causes problems since ProtectionStatus attribute and operateVisible attribute are shared 
                                        //between RAM and conf model...
                                        IAttribute operatevisibleAttr = parameter.GetAttribute("OperateVisible");
                                        if (operatevisibleAttr != null)
                                        {
                                            operatevisibleAttr.ValueChanged += operateVisibleAttributeValue_ValueChanged;
                                        }
                                    }
                                }
                            }

                        }
                    }

                }

                // The remaining setup runs only when every interpreter needed so far was
                // initialized.
                if (gpLibraryInitialized)
                {
                    // Store persisted groups name
                    persistedGroupNames = new List<string>();
                    // We catch some useful properties to make Pretreatments below
                    foreach (IGroup selectedGroup in deviceModel.GetGroups())
                    {
                        // Try to read group Persist attribute value
                        if (selectedGroup.IsPersistent == true)
                        {
                            // Rebuilt on each run; Releasing uses these names to detach the group
                            // handlers.
                            if (!persistedGroupNames.Contains(selectedGroup.Id))
                            {
                                persistedGroupNames.Add(selectedGroup.Id);
                            }

                            // When a group is created or loaded from a PG file, group's attribute will contain a default value. So we must reset the Persist attribute to false
                            selectedGroup.Persisted = false;

                            // Register service call when a parameter is added is removed from this group
                            selectedGroup.OnParameterAdded += new ParameterAdded(group_OnParameterAdded);
                            // Once Persisted has been reset to false, any parameter or subgroup
                            // added or removed sets it back to true through the handlers.
                            selectedGroup.OnParameterRemoved += new ParameterRemoved(group_OnParameterRemoved);
                            selectedGroup.OnSubGroupAdded += new SubGroupAdded(group_OnSubGroupAdded);
                            selectedGroup.OnSubGroupRemoved += new SubGroupRemoved(group_OnSubGroupRemoved);
                        }
                    }

                    // Stays null when pamPort is null, which leaves the checkbox untouched.
                    IAttribute showPersistCheckboxAttribute = null;
                    // Extra data parameter model of the system device, which holds the error
                    // persistence attribute.
                    string PMId = Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
                    ParametersManagerBrick PM = Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(PMId);

                    // Without that brick the persistence setup is skipped and persistAttribute
                    // keeps its previous value.
                    if (null != PM)
                    {
                        // Get the show persist checkbox attribute
                        if (pamPort != null)
                        {
                            // Shown only in standard mode.
                            showPersistCheckboxAttribute = pamPort.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ShowPersistCheckbox");
                        }

                        // Get persist attribute
                        persistAttribute = PM.parameterManagerPort.GetAttribute("MDL#ExtraDataPM|CFG#ErrorStaus|ATB#Persist");

                        if (null != showPersistCheckboxAttribute)
                        {
                            if (IsStandardMode())
                            {
                                showPersistCheckboxAttribute.ChangeFrom(this, true);
                            }
                            else
                            {
                                showPersistCheckboxAttribute.ChangeFrom(this, false);
                            }
                        }

                        // Initialize DisableState with the persistAttribute value
                        if (persistAttribute != null)
                        {
                            // Remembered so LoadingData can restore the persist value after the
                            // data load.
                            errorPersistenceStatusDuringPreatments = persistAttribute.AsBoolean();

                            // While calling pretreatments, the IsPersistent flag may be set to true for error parameters in pg files
                            // We must disable persist flag during pretreatment (it will be reinitialized in loadingdata)
                            // But we must ensure that control function is not alled during this step since the persist attribute value 
                            // does not mean anything for the drive... Hence this test
                            if (IsStandardMode())
                            {
                                // In standard mode the persist flag and the fault parameters'
                                // Persisted flags are cleared for the duration of the load.
                                persistAttribute.ChangeFrom(this, false);
                                UpdateErrorParametersPersistance(false);
                            }

                            // Re-attached with the remove-then-add pattern after the value has
                            // been changed, so the change above does not run the handler.
                            persistAttribute.ValueChanged -= new IAttributeValueChangedHandler(OnPersistAttributeValueChanged);
                            persistAttribute.ValueChanged += new IAttributeValueChangedHandler(OnPersistAttributeValueChanged);
                        }
                    }
                    // Interpreter consistency and range checks on gp Value attributes stay off
                    // until systemDevice_TopologyApplied re-enables them.
                    DisableConsistency();

                    // With a backup, each interpreter takes the model's values; without one, each
                    // interpreter is reset to factory settings and copied back into the model.
                    if (bConfLoading)
                    {
                        // Update Ps2Interpreter with the configuration value
                        foreach (struct_GP gp in this.DicoGpByConfStrId.Values)
                        {
                            //Inhibate all -- we do not want that common param do updates automatically
                            this.bInhibateAttributeValueChangedEvent = true;
                            // The flag stops ParameterValueHasChanged from pushing values back
                            // while the interpreter is filled from this gp.
                            foreach (KeyValuePair<string, IParameter> kvp in gp.dicoParamByMnemo)
                            {
                                IParameter parameter = kvp.Value;
                                string sMnemo = kvp.Key;
                                IAttribute valueAtt = parameter.GetAttribute("Value");
                                // Reads the first two bytes of the value as an Int16; on a
                                // little-endian machine bytes 0x2C,0x01 give 300.
                                int iValue = GetParameterValue(valueAtt);
                                gp.ps2Interpreter.SetParameterCurrentValue(sMnemo, iValue);
                                // Recomputes the ModifiedFS property against the factory value;
                                // for Conf0..Conf2 parameters this also sets the RAM Persisted
                                // flag.
                                UpdateParameterValueProperty(parameter);
                            }

                            //Restore automatic updates ability
                            this.bInhibateAttributeValueChangedEvent = false;
                        }
                    }
                    else
                    {
                        // Raising the counters makes the gp-to-model drain inhibit value-changed
                        // handling for every configuration during the resets.
                        DisableUpdateParametersConsistency(eConfId.RAM);
                        DisableUpdateParametersConsistency(eConfId.Conf0);
                        DisableUpdateParametersConsistency(eConfId.Conf1);
                        DisableUpdateParametersConsistency(eConfId.Conf2);
                        
                        // Update Ps2Interpreter with the factory reset value
                        foreach (struct_GP gp in this.DicoGpByConfStrId.Values)
                        {
                            // Resets the interpreter and queues a forced copy of all of this gp's
                            // mnemos into the model.
                            this.ResetToFactorySettings(gp);
                        }

                        // Each enable matches one disable above; a configuration that was already
                        // disabled before stays disabled.
                        EnableUpdateParametersConsistency(eConfId.RAM);
                        EnableUpdateParametersConsistency(eConfId.Conf0);
                        EnableUpdateParametersConsistency(eConfId.Conf1);
                        EnableUpdateParametersConsistency(eConfId.Conf2);
                    }
                    #region Pretreatments for read-only parameters

                    // Recreated before LoadAllGatingParameters fills them, so a reload does not
                    // keep stale entries.
                    RunningList_Not_RO = new List<string>();
                    RunningList_RO = new List<string>();
                    RunningList_Not_RO_Parameters = new List<IParameter>();
                    RunningList_RO_Parameters = new List<IParameter>();

                    #endregion

                    // Safety types are read from the active gp's interpreter, which is available
                    // at this point.
                    LoadAllGatingParameters();
                    isInPretreatmentsMode = false;
                    // Cached for the RAM lookups used by the switching and PR2/PR4 logic below.
                    ramConfiguration = deviceModel.GetConfiguration(_RAM_CONFIG);
                    // Parameters of this group are the possible targets of parameter set
                    // switching.
                    IGroup parameterSwitchingGroup = deviceModel.GetGroup("SketchviewParameterSwitchingGroup");
                    if (parameterSwitchingGroup != null)
                    {
                       // The map is built only when GetParameters yields a List<IParameter>.
                       var parameters = parameterSwitchingGroup.GetParameters() as List<IParameter>;
                        if (parameters != null)
                        {
                            // Capacity is the group size; parameters whose mbAddress does not
                            // parse are skipped.
                            modbusAddressParameterId = new Dictionary<int, string>(parameters.Count);
                            foreach (IParameter parameter in parameters)
                            {
                                // Each group member's address is read from its RAM counterpart.
                                IAttribute modbusAddressAttribute = GetAttributeOfParameterFromRAM(parameter.Id, AttributeNames.ModbusAddress);
                                int modbusAddress;
                                if (modbusAddressAttribute != null
                                    &&
                                    int.TryParse(modbusAddressAttribute.AsString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out modbusAddress)
                                    &&
                                    !modbusAddressParameterId.ContainsKey(modbusAddress)
                                )
                                {
                                    // Example: two parameters with address 3000 map 3000 to the
                                    // first one; the second is ignored.
                                    modbusAddressParameterId.Add(modbusAddress, parameter.Id);
                                }
                            }
                        }
                    }
                    // Environment attributes written or read by the switching and PR2/PR4 logic;
                    // they are dereferenced later without null checks.
                    activeParameterSetAttribute = pamPort.GetAttribute("MDL#Environment|CFG#SketchviewStates|PRM#ParameterSwitchingSet|ATB#ActiveSet");
                    pr2ActivationAttribute = pamPort.GetAttribute("MDL#Environment|CFG#SketchviewStates|PRM#PR2Activation|ATB#value") as BooleanAttribute;
                    pr4ActivationAttribute = pamPort.GetAttribute("MDL#Environment|CFG#SketchviewStates|PRM#PR4Activation|ATB#value") as BooleanAttribute;
                    commandActiveAttribute = pamPort.GetAttribute("MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state");
                    // Optional; without it switching values are converted directly from their raw
                    // value.
                    switchingConfiguration = deviceModel.GetConfiguration("SwitchingEnumParameters");
                    // RAM Value attributes are used so the switching logic sees what the drive is
                    // running.
                    activeConfigAttribute = GetAttributeOfParameterFromRAM(_CNFS_PARAMETER_NAME_STR, AttributeNames.Value);
                    cha1Attribute = GetAttributeOfParameterFromRAM("CHA1", AttributeNames.Value);
                    cha2Attribute = GetAttributeOfParameterFromRAM("CHA2", AttributeNames.Value);
                    pr2Attribute = GetAttributeOfParameterFromRAM("PR2", AttributeNames.Value);
                    pr4Attribute = GetAttributeOfParameterFromRAM("PR4", AttributeNames.Value);
                    ftdAttribute = GetAttributeOfParameterFromRAM("FTD", AttributeNames.Value);
                    f2dAttribute = GetAttributeOfParameterFromRAM("F2D", AttributeNames.Value);
                    frhAttribute = GetAttributeOfParameterFromRAM("FRH", AttributeNames.Value);
                    il1rAttribute = GetAttributeOfParameterFromRAM("IL1R", AttributeNames.Value);
                    cmdAttribute = GetAttributeOfParameterFromRAM("CMD", AttributeNames.Value);
                    cmd1Attribute = GetAttributeOfParameterFromRAM("CMD1", AttributeNames.Value);
                    cmd2Attribute = GetAttributeOfParameterFromRAM("CMD2", AttributeNames.Value);
                    cmd3Attribute = GetAttributeOfParameterFromRAM("CMD3", AttributeNames.Value);
                    cmd4Attribute = GetAttributeOfParameterFromRAM("CMD4", AttributeNames.Value);
                    // Event registration for switching code processing
                    if (activeConfigAttribute != null)
                    {
                        // CNFS changes only refresh the configuration name; switching the gp is
                        // done elsewhere.
                        activeConfigAttribute.ValueChanged += configuration_ValueChanged;
                    }
                    // Sets the name once from the current CNFS value.
                    UpdateActiveConfigurationName();
                    if (frhAttribute != null)
                    {
                        // FRH, register and channel changes each re-run the switching evaluation.
                        frhAttribute.ValueChanged += frhAttribute_ValueChanged;
                    }
                    if (il1rAttribute != null)
                    {
                        // Register bits decide LI and command codes, so they also re-run PR2 and
                        // PR4.
                        il1rAttribute.ValueChanged += registerBitAttribute_ValueChanged;
                    }
                    if (cmdAttribute != null)
                    {
                        cmdAttribute.ValueChanged += registerBitAttribute_ValueChanged;
                    }
                    if (cmd1Attribute != null)
                    {
                        cmd1Attribute.ValueChanged += registerBitAttribute_ValueChanged;
                    }
                    if (cmd2Attribute != null)
                    {
                        cmd2Attribute.ValueChanged += registerBitAttribute_ValueChanged;
                    }
                    if (cmd3Attribute != null)
                    {
                        cmd3Attribute.ValueChanged += registerBitAttribute_ValueChanged;
                    }
                    if (cmd4Attribute != null)
                    {
                        cmd4Attribute.ValueChanged += registerBitAttribute_ValueChanged;
                    }
                    // Channel selection changes can move the active parameter set.
                    if (cha1Attribute != null)
                    {
                        cha1Attribute.ValueChanged += chaxAttribute_ValueChanged;
                    }
                    if (cha2Attribute != null)
                    {
                        cha2Attribute.ValueChanged += chaxAttribute_ValueChanged;
                    }
                    // PR4 also depends on PR2, so a PR2 change re-evaluates both.
                    if (pr2Attribute != null)
                    {
                        pr2Attribute.ValueChanged += pr2Attribute_ValueChanged;
                    }
                    if (pr4Attribute != null)
                    {
                        pr4Attribute.ValueChanged += pr4Attribute_ValueChanged;
                    }
                    // Initial evaluation so the environment attributes match the loaded values
                    // before any change arrives.
                    ActivatePR2();
                    ActivatePR4();
                    ActivateParameterSet();
                }
            }
        }

        /// <summary>
        /// Any structural change of a persistent group marks it persisted.
        /// </summary>
        private void group_OnSubGroupRemoved(IGroup group, IGroup subGroup)
        {
            group.Persisted = true;
        }

        private void group_OnSubGroupAdded(IGroup group, IGroup subGroup)
        {
            group.Persisted = true;
        }

        private void group_OnParameterRemoved(IGroup group, IParameter parameter)
        {
            group.Persisted = true;
        }

        private void group_OnParameterAdded(IGroup group, IParameter parameter)
        {
            group.Persisted = true;
        }

        /// <summary>
        /// The Boolean here is copied into the RAM parameter's Persisted flag; Parent.Id is taken
        /// as the parameter id.
        /// </summary>
        private void operateVisibleAttributeValue_ValueChanged(object sender, IAttribute attribute)
        {
            UpdateRamParameterPersistenceProperty(attribute.Parent.Id, attribute.AsBoolean());
        }

        /// <summary>
        /// We override LoadingData to manage the errorPersistence
        /// </summary>
        /// <param name="dataElement"></param>
        protected override void LoadingData(XmlElement dataElement)
        {
            // After the base data load, the persist attribute is set back to the value saved in
            // Pretreatments with its handler detached, so no control function or FDT notification
            // fires; the fault parameters' Persisted flags are updated to match. persistAttribute
            // must have been set by Pretreatments before this runs.
            base.LoadingData(dataElement);

            // Really ugly way to force PersistAttribute value to its original one when the drive is already connected.
            persistAttribute.ValueChanged -= OnPersistAttributeValueChanged;

            // Method call to update the properties according to the good value
            UpdateErrorParametersPersistance(errorPersistenceStatusDuringPreatments);

            // Notify to the FDT the new value without triggering control functions
            persistAttribute.ChangeFrom(this, errorPersistenceStatusDuringPreatments);

            // Restore event
            persistAttribute.ValueChanged += OnPersistAttributeValueChanged;

            // Reset variable status to its initial value
            errorPersistenceStatusDuringPreatments = false;
        }

        /// <summary>
        /// Applies the new persistence to fault parameters, then tells the FDT a parameter changed.
        /// </summary>
        private void OnPersistAttributeValueChanged(object sender, IAttribute attribute)
        {
            // Notification is skipped while a backup is loading or pretreatments are running.
            UpdateErrorParametersPersistance(attribute.AsBoolean());

            // Notify modification to FDT
            NotifyToFDTOnParameterChanged();
        }

        /// <summary>
        /// Does nothing unless both fault groups exist; then every parameter in them and their
        /// subgroups, plus RAM HMIS, LFT and ETA, get the same Persisted flag.
        /// </summary>
        private void UpdateErrorParametersPersistance(bool persist)
        {
            if (deviceModel != null)
            {
                IGroup historyFaults = deviceModel.GetGroup("FaultDataSources.TVFault.HistoryFaults");
                if (historyFaults != null)
                {
                    IGroup currentFaults = deviceModel.GetGroup("FaultDataSources.TVFault.Faults");
                    if (currentFaults != null)
                    {
                        // Update local group persistancy
                        UpdateParameterPersistance(historyFaults, persist);
                        UpdateParameterPersistance(currentFaults, persist);

                        // Update ram persistancy
                        SetPersistanceOfParameter("HMIS", persist);
                        SetPersistanceOfParameter("LFT", persist);
                        SetPersistanceOfParameter("ETA", persist);
                    }
                }
            }
        }

        /// <summary>
        /// Silently ignores a missing RAM configuration or parameter.
        /// </summary>
        private void SetPersistanceOfParameter(string parameterId, bool persist)
        {
            if (ramConfiguration != null)
            {
                IParameter parameter = ramConfiguration.GetParameter(parameterId);
                if (parameter != null)
                {
                    parameter.Persisted = persist;
                }
            }
        }

        /// <summary>
        /// Recursive walk; a subgroup's parameters get the same flag as the root group's.
        /// </summary>
        private void UpdateParameterPersistance(IGroup group, bool persist)
        {
            if (group == null)
            {
                return;
            }

            // Update parameter persist flag
            foreach (IParameter parameter in group.GetParameters())
            {
                parameter.Persisted = persist;
            }

            // Update subgroup persist flag
            foreach (IGroup subgroup in group.GetSubgroups())
            {
                UpdateParameterPersistance(subgroup, persist);
            }
        }

        /// <summary>
        /// Refreshstatus attribute change handler
        /// as soon as the refresh function stops being activated, restore buttons that are related to PS2
        /// </summary>
        /// <param name="sender">publisher</param>
        /// <param name="attribute">attribute</param>
        private void refreshStatus_ValueChanged(object sender, IAttribute attribute)
        {
            // Any status other than "EXECUTE_INPROGRESS" ends the refresh state.
            if (attribute.AsString() != "EXECUTE_INPROGRESS")
            {
                refreshInProgress = false;
            }
        }

        /// <summary>
        /// Boolean is standard mode?
        /// </summary>
        /// <returns>True if the drive topology is in standard mode</returns>
        private bool IsStandardMode()
        {
            // Reads Drive_IsStandardMode from the topology's Drive_Identification; "yes" in any
            // letter case counts, anything else or a missing system device gives false.
            bool IsItStandardMode = false;

            string isStandardModeStr = null;

            if (systemDevice != null)
            {

                DeviceBrick deviceBrick = (DeviceBrick)systemDevice;

                // The chain of Get calls assumes the Topology model, System_New and Drive_New
                // configurations and the parameter all exist.
                IAttribute isStandardModeAttribute =
                    deviceBrick.ParametersManager.GetModel("Topology").GetConfiguration("System_New").GetSubConfiguration("Drive_New").
                    GetParameter("Drive_Identification").GetAttribute("Drive_IsStandardMode");
                if (isStandardModeAttribute != null)
                {
                    isStandardModeStr = isStandardModeAttribute.AsString();
                }

                if (!string.IsNullOrEmpty(isStandardModeStr) && isStandardModeStr.ToUpper() == SynchronizedYes)
                {
                    IsItStandardMode = true;
                }
                else
                {
                    IsItStandardMode = false;
                }
            }

            return IsItStandardMode;
        }


        /// <summary>
        /// Returns false only when both option card names in the temporary topology are among the
        /// three listed values; a missing system device or attribute gives true.
        /// </summary>
        private bool IsUIOptionCardSelectedInTopologyInBasicMode()
        {
            bool IsSelected = true;

            DeviceBrick deviceBrick = null;
            List<String> ExpandedCards = new List<String> { "IO basic", "IO extended", "None" };

            IAttribute RsxOB1_NameAttribute = null;
            IAttribute RsxOB2_NameAttribute = null;

            if (systemDevice != null)
            {
                deviceBrick = (DeviceBrick)systemDevice;

                RsxOB1_NameAttribute = deviceBrick.ParametersManager.GetModel("Topology").GetConfiguration("System_Temp").GetSubConfiguration("Drive_Temp").
                    GetSubConfiguration("RsxOB1_Temp").GetParameter("RsxOB1_Identification").GetAttribute("RsxOB1_Name");
                RsxOB2_NameAttribute = deviceBrick.ParametersManager.GetModel("Topology").GetConfiguration("System_Temp").GetSubConfiguration("Drive_Temp").
                    GetSubConfiguration("RsxOB2_Temp").GetParameter("RsxOB2_Identification").GetAttribute("RsxOB2_Name");

                // Example: "IO basic" and "None" give false; any other name in either slot gives
                // true.
                if (RsxOB1_NameAttribute != null && RsxOB2_NameAttribute != null && ExpandedCards.Contains(RsxOB1_NameAttribute.AsString()) && ExpandedCards.Contains(RsxOB2_NameAttribute.AsString()))
                {
         
                    IsSelected = false;
                }
            }

            return IsSelected;
        }
        /// <summary>
        /// Function to enable or disable pamreter editor functions on modification of synchronization state
        /// </summary>
        /// <param name="syncronizedAtt">Synchronized state variable</param>
        private void EnableDisableFunctionsOnSynchronizationChange(IAttribute syncronizedAtt)
        {
            // Acts only while ContinueInLockMode is true: "YES" disables tabs and functions and
            // "NO" enables them again, then clears ContinueInLockMode so later changes do nothing
            // until it is set again. Other values change nothing.
            isItContinueInLockedMode = continueInLockMode.AsBoolean();
            if (isItContinueInLockedMode)
            {
                // Standard mode toggles fewer tabs and only the refresh function; expert mode also
                // handles scope, applicative function and the other services.
                if (syncronizedAtt.AsString() == SynchronizedYes)
                {
                    if (IsStandardMode())
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", "System", TOPOLOGY_TAB_PAGE_NAME, false);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, _OperateTabName, false);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, _FaultTabName, false);

                        // The parameters tab is toggled only when this check returns true.
                        if (IsUIOptionCardSelectedInTopologyInBasicMode())
                        {
                            kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, PARAMETERS_TAB_PAGE_NAME, false);
                        }

                        atv71DeviceBrick.FunctionManager.DisableFunctions(new String[] { _RefreshConfigurationFunction });
                    }
                    else
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", "System", TOPOLOGY_TAB_PAGE_NAME, false);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, PARAMETERS_TAB_PAGE_NAME, false);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, _OperateTabName, false);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, _FaultTabName, false);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", "System", SCOPE_TAB_PAGE_NAME, false);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, APPLICATIVE_FUNCTION_TAB_PAGE_NAME, false);
                        // Expert mode also moves the user to the monitoring tab.
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", ATV71_DRIVE_IDENTIFIER, _MonitoringTabName);

                        atv71DeviceBrick.FunctionManager.DisableFunctions(new String[] { _DiagnosticsServiceId, _RefreshConfigurationFunction, _MultiConfigurationServiceId,
                            _ProtectionServiceId, _FactorySettingsServiceId, _PersonalisationServiceId, _OscilloscopeServiceId });
                    }
                }
                else if (syncronizedAtt.AsString() == "NO")
                {
                    // Same split as the "YES" branch, with every tab and function enabled instead.
                    if (IsStandardMode())
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", "System", TOPOLOGY_TAB_PAGE_NAME, true);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, _OperateTabName, true);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, _FaultTabName, true);
                        if (IsUIOptionCardSelectedInTopologyInBasicMode())
                        {
                            kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, PARAMETERS_TAB_PAGE_NAME, true);
                        }
                        atv71DeviceBrick.FunctionManager.EnableFunctions(new String[] { _RefreshConfigurationFunction });
                    }
                    else
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", "System", TOPOLOGY_TAB_PAGE_NAME, true);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, PARAMETERS_TAB_PAGE_NAME, true);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, _OperateTabName, true);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, _FaultTabName, true);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", "System", SCOPE_TAB_PAGE_NAME, true);
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.EnableTab", ATV71_DRIVE_IDENTIFIER, APPLICATIVE_FUNCTION_TAB_PAGE_NAME, true);
                        atv71DeviceBrick.FunctionManager.EnableFunctions(new String[] { _DiagnosticsServiceId, _RefreshConfigurationFunction, _MultiConfigurationServiceId,
                            _ProtectionServiceId, _FactorySettingsServiceId, _PersonalisationServiceId, _OscilloscopeServiceId });
                    }
                    // Clearing this makes the next synchronization change a no-op.
                    continueInLockMode.ChangeFrom(this, false);
                }
            }
        }

        /// <summary>
        /// Reacts only when the new mode is "EXPERT_ONLY" while the topology is in standard mode;
        /// it writes "NO" into the temporary topology's standard mode flag, applies the topology
        /// and waits in a loop until the system device reports it initialized, blocking the calling
        /// thread meanwhile.
        /// </summary>
        private void switchmodeAtt_ValueChanged(object sender, IAttribute attribute)
        {
            SystemDeviceBrick systemDeviceBrick = (SystemDeviceBrick)systemDevice;
            if (attribute != null && attribute.AsString().Equals("EXPERT_ONLY") && IsStandardMode())
            {
                IAttribute isStandardModeAttribute = systemDeviceBrick.ParametersManager.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IsStandardMode");

                if (attribute != null && isStandardModeAttribute != null)
                {
                    string currentStatus = isStandardModeAttribute.AsString();

                    if (currentStatus != null)
                    {
                        string value = attribute.AsString();
                        switch (value)
                        {
                            case "EXPERT_ONLY":
                                isStandardModeAttribute.ChangeFrom(this, "NO");
                                break;

                            default:
                                isStandardModeAttribute.ChangeFrom(this, SynchronizedYes);
                                break;
                        }

                        // UpdateParameterValueAttribute reads this flag and, while it is set,
                        // copies RAM values into the active gp's attributes instead of the other
                        // way round.
                        systemDeviceBrick.ModeChangingBetweenStandardAndExpert = true;    // MantisId: 0016027
                        systemDeviceBrick.ApplyTopology(false);

                        while (!systemDevice.IsTopologyInitialized) ;
                    }
                }
            }
        }

        /// <summary>
        /// Synchronized attribute change handler
        /// </summary>
        /// <param name="sender">publisher</param>
        /// <param name="attribute">attribute</param>
        private void synchronizationAtt_ValueChanged(object sender, IAttribute attribute)
        {
            //We enable (or not) some services
            EnableDisableFunctionsOnSynchronizationChange(attribute);
            // Synchronized makes RSA, IDA, TRA and LFA writable in RAM; any other value makes them
            // readonly.
            if (attribute.AsString() == SynchronizedYes)
            {
                // set RSA LFA RANSTA, NETSTATUD read-only attribute for further modification
                SetReadOnlyAttributeToSomeParameters(false);
            }
            else
            {
                SetReadOnlyAttributeToSomeParameters(true);
            }

            // Parameter set and PR2/PR4 evaluations return None or false when not synchronized, so
            // they are re-run here.
            ActivateParameterSet();
            ActivatePR2();
            ActivatePR4();
        }

        /// <summary>
        /// set RSA LFA RANSTA, NETSTATUD read-only attribute for further modification
        /// </summary>
        private void SetReadOnlyAttributeToSomeParameters(bool setValue)
        {
            // Each listed parameter must exist in RAM, since the lookup chain has no null check
            // before GetAttribute.
            IAttribute readOnly;
            foreach (string parameter in readOnlySettingParameters)
            {
                readOnly = deviceModel.GetConfiguration(_RAM_CONFIG).GetParameter(parameter).GetAttribute("readonly");
                if (readOnly != null)
                {
                    readOnly.ChangeFrom(this, setValue);
                }
            }
        }

        /// <summary>
        /// Parameters made readonly or writable by synchronization changes.
        /// </summary>
        List<String> readOnlySettingParameters = new List<String>() { "RSA", "IDA", "TRA", "LFA" };

        /// <summary>
        /// Ram Attributes for Common Parameters
        /// </summary>
        readonly string[] _ExtraConfigurationCommonParametersId = { 
                                                                        "KEY",   // MantisId: 0016266: Added to fix an issue while switching from one configuration to another
                                                                        "COD", 
                                                                        "COD2" 
                                                                  };

        /// <summary>
        /// Instanciates the gp of the configuration if the configuration needs one.
        /// </summary>
        /// <param name="configuration">Configuration</param>
        /// <returns>False if the gp library could not be initialized</returns>
        private bool InstanciateConfigurationGp(IConfiguration configuration)
        {
            // Only configurations whose NeedGpInstance attribute reads exactly "True" get an
            // interpreter; others return true unchanged. RAM maps to eConfId.RAM, Conf0..Conf2 map
            // by name and any other id falls back to Conf0. On success the gp is registered under
            // both the configuration id and the enum id; on failure a dialog is shown when the
            // drive brick is known.
            bool toReturn = true;
            IExtendedAttribute gpAttribute = configuration.GetAttribute("NeedGpInstance") as IExtendedAttribute;
            if ((gpAttribute != null) && (gpAttribute.AsString() == Boolean.TrueString))
            {
                struct_GP gp = new struct_GP();
                gp.ps2Interpreter = InstantiatePs2Interpreter();

                // Identification values from the system model are handed to InitializePam.
                Dictionary<string, ushort> dico = retrieveExtendedValues();

                eConfId configurationId = eConfId.Conf0;
                if (configuration.Id == _RAM_CONFIG)
                {
                    configurationId = eConfId.RAM;
                }
                else
                {
                    // Index into _DEVICE_CONFIG: Conf0 is 0, Conf1 is 1, Conf2 is 2.
                    for (eConfId index = eConfId.Conf0; index <= eConfId.Conf2; index++)
                    {
                        if (configuration.Id == _DEVICE_CONFIG[(int) index])
                        {
                            configurationId = index;
                            break;
                        }
                    }
                }

                // Uses the paths read by DoLoadConfiguration.
                toReturn = gp.ps2Interpreter.InitializePam(ps2PamFilePath, ps2PamDllPath, dico);

                if (toReturn)
                {
                    gp.dicoParamByMnemo = new Dictionary<string, IParameter>();
                    gp.dicoParamMnemoByAttValue = new Dictionary<IAttribute, string>();
                    gp.dicoParamMnemoByProtectionAttValue = new Dictionary<IAttribute, string>();
                    gp.mnemos = new List<string>();
                    gp.ConfId = configurationId;
                    // Adding the same key twice throws, so each configuration id and enum id can
                    // have only one gp.
                    DicoGpByConfStrId.Add(configuration.Id, gp);
                    DicoGpByConfId.Add(configurationId, gp);
                }
                else if (atv71DeviceBrick != null)
                {
                    // The dialog reports the invalid library and the method returns false, which
                    // stops Pretreatments from creating more gps.
                    IFunctionsProvider functionManager = atv71DeviceBrick.functionManager;
                    MsgConf messageBoxErrorParameters = new MsgConf(MsgIco.Exclamation, MsgStyle.modal, MsgBt.Ok, Resources.InvalidLibraryFileTitle);
                    List<string> message = new List<string>();
                    message.Add(Resources.InvalidLibraryFile);
                    functionManager.DisplayMessageDialogBox(messageBoxErrorParameters, message);
                }
            }

            return toReturn;
        }


        /// <summary>
        /// For each listed mnemo reads Drive_&lt;mnemo&gt; from the system model's
        /// Drive_Identification and parses it as UInt16; a missing attribute or a value that does
        /// not parse gives 0. C1CT is left out only when its attribute exists with an empty string;
        /// a missing C1CT attribute is added as 0 like the others. Example: Drive_NCV "12" gives
        /// NCV=12, "abc" gives 0.
        /// </summary>
        public Dictionary<string, ushort> retrieveExtendedValues()
        {
            string[] extendedValueNames ={    "NCV",
                                        "VCAL",
                                        "VGP",
                                        "VFD",
                                        "O1CT",
                                        "O2CT",
                                        "EBHT",
                                        "NCVE",
                                        "C1CT"};
            // drive_Identification is dereferenced without a null check, so the element must
            // exist.
            ParametersManagerBrick systemPM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(
                 string.Format("{0}#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel", kernel.DomainId));


            IParameter drive_Identification = systemPM.GetElement(DRIVE_IDENTIFICATION_ELEMENT) as IParameter;

            Dictionary<string, ushort> dico = new Dictionary<string, ushort>();
            foreach (string retreivedParameter in extendedValueNames)
            {
                IAttribute attribute = drive_Identification.GetAttribute(string.Format(DRIVE_NAME_PATTERN, retreivedParameter));
                ushort retreivedValueFromPm = 0;
                if (attribute != null)
                {
                    string val = attribute.AsString();
                    UInt16.TryParse(val, out retreivedValueFromPm);
                }
                //If we are in case of C1CT value and it is empty we don't put anything into the gp, so the attribute is not visible
                if (attribute != null && retreivedParameter == "C1CT")
                {
                    if (!string.IsNullOrEmpty(attribute.AsString()))
                    {
                        dico.Add(retreivedParameter, retreivedValueFromPm);
                    }
                }
                else
                {
                    dico.Add(retreivedParameter, retreivedValueFromPm);
                }
            }
            return dico;
            
        }
        /// <summary>
        /// Method to initialize the members
        /// </summary>
        private void InitializeMembers()
        {
            // Runs once per instance; later loads reuse the stored system device and subscription.
            if (bMembersInitialized == false)
            {
                //We store the systemDevice
                systemDevice = Kernel.ElementsProvider.GetElement<DeviceBrick>(string.Format(SYSTEM_BRICK_PATH, Kernel.DomainId)) as ISystemDevice;

                // Topology application re-enables consistency and forces a full gp-to-model copy.
                systemDevice.TopologyApplied += new TopologyApplied(systemDevice_TopologyApplied);
                bMembersInitialized = true;
            }
        }

        /// <summary>
        /// Pushes identification values into the active interpreter, re-enables the consistency
        /// that Pretreatments turned off, forces a copy of every gp into the model, then sets
        /// parameters tab visibility, hides SelectPrintableData in standard mode and finally calls
        /// SetCurrentControlParameters when that service is registered.
        /// </summary>
        private void systemDevice_TopologyApplied()
        {
            UpdateIdentificationParameters();
            EnableConsistency();
            UpdateParameters(false, true);

            // In standard mode the parameters tab follows the option card check; in expert mode it
            // is always shown.
            if (systemDevice.IsTopologyInitialized)
            {
                if (IsStandardMode())
                {
                    if (IsUIOptionCardSelectedInTopologyInBasicMode())
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", ATV71_DRIVE_IDENTIFIER, PARAMETERS_TAB_PAGE_NAME, true);
                    }
                    else
                    {
                        kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", ATV71_DRIVE_IDENTIFIER, PARAMETERS_TAB_PAGE_NAME, false);
                    }
                }
                else
                {
                    kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", ATV71_DRIVE_IDENTIFIER, PARAMETERS_TAB_PAGE_NAME, true);
                }
            }
            if(IsStandardMode() && atv71DeviceBrick != null)
            {
                atv71DeviceBrick.FunctionManager.ChangeFunctionState("SystemFunctions", "SelectPrintableData", "Status.hidden", "true");
            }

            if (kernel.ServicesManager.SynchronousServiceRegistered("SetCurrentControlParameters"))
                kernel.ServicesManager.ExecuteInternalService("SetCurrentControlParameters");
        }

        /// <summary>
        /// Only the active gp receives identification values; other gps keep the ones given to
        /// InitializePam.
        /// </summary>
        private void UpdateIdentificationParameters()
        {
            Dictionary<string, ushort> dico = retrieveExtendedValues();
            foreach(KeyValuePair<string,ushort> kvpair in dico)
            {
                ActiveGP.ps2Interpreter.SetParameterCurrentValue(kvpair.Key, kvpair.Value);
            }
        }
        /// <summary>
        /// Method for instantiating the ps2 interpreter library
        /// Needed for overload in Ps2ParameterManagerBrickWithIdentification
        /// </summary>
        /// <returns></returns>
        protected virtual IPs2Interpreter InstantiatePs2Interpreter()
        {
            // Overridable so a derived brick can supply another interpreter; called once per
            // configuration that needs a gp.
            return new Ps2Interpreter.Ps2Interpreter(kernel);
        }
        /// <summary>
        /// part of the post initializing that depends on Rsx
        /// </summary>
        protected override void PostInitializing()
        {
            // If the drive reference does not match NECA_PRD_PATTERN, IPL is removed from every
            // group under ParametersListDataSources whose id contains "SimplyStart";
            // drive_reference must exist in the system model.
            base.PostInitializing();

            #region overloading of mnemo which depends on NECA_PRD
            ParametersManagerBrick systemPM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(
                            string.Format("{0}#SystemDeviceModule#SystemDeviceModule.CD.ParameterModel", kernel.DomainId));

            IAttribute drive_reference = systemPM.GetElement(DRIVE_REFERENCE_ELEMENT) as IAttribute;
            string drive_program = drive_reference.AsString();
            Regex regex = new Regex(NECA_PRD_PATTERN);
            Match match = regex.Match(drive_program);
            if (!match.Success)
            {
                IGroup groupactive = GetElement(ACTIVE_PARAMS_GROUP_ELEMENT) as IGroup;
                if (groupactive != null)
                {
                    RemoveParameterFromGroup(SIMPLY_START, groupactive, "SimplyStart");
                }
            }

            #endregion
        }


        /// <summary>
        /// Recursive: a matching group loses the parameter, then every subgroup is searched the
        /// same way whether or not the parent matched.
        /// </summary>
        private void RemoveParameterFromGroup(string parameterId, IGroup rootGroup, string partialGroupName)
        {
            if (rootGroup.Id.Contains(partialGroupName))
            {
                string parameterLocalId = GetParameterLocalId(rootGroup, parameterId);

                if (!string.IsNullOrEmpty(parameterLocalId))
                {
                    rootGroup.RemoveParameter(parameterLocalId);
                }
            }

            foreach (IGroup subgroup in rootGroup.GetSubgroups())
            {
                RemoveParameterFromGroup(parameterId, subgroup, partialGroupName);
            }
        }

        /// <summary>
        /// Returns the local id of the first entry whose parameter id matches, or null when the
        /// group has none.
        /// </summary>
        private string GetParameterLocalId(IGroup group, string parameterId)
        {
            string ret = null;
            foreach (KeyValuePair<string, IParameter> kvp in group.GetParametersByLocalId())
            {
                if (kvp.Value.Id == parameterId)
                {
                    ret = kvp.Key;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Release state getter.
        /// </summary>
        public bool Released
        {
            get
            {
                return m_Released;
            }
        }
        /// <summary>
        /// Finalizes each interpreter, detaches every handler attached in Pretreatments and
        /// InitializeMembers, empties the dictionaries and queues and nulls the library paths, then
        /// lets the base release and marks the brick released.
        /// </summary>
        protected override void Releasing()
        {   
            foreach (struct_GP gp in DicoGpByConfId.Values)
            {
                // Each gp's interpreter is finalized before its dictionaries are cleared.
                gp.ps2Interpreter.FinalizePam();
                foreach (IExtendedAttribute attrib in gp.dicoParamMnemoByAttValue.Keys)
                {
                    if(attrib!=null)
                        attrib.ValueChanged -= new IAttributeValueChangedHandler(ParameterValueHasChanged);
                }
                foreach (IExtendedAttribute attrib in gp.dicoParamMnemoByProtectionAttValue.Keys)
                {
                    if (attrib != null)
                        attrib.ValueChanged -= new IAttributeValueChangedHandler(attProtectionStatus_ValueChanged);
                }
                gp.dicoParamByMnemo.Clear();
                gp.dicoParamMnemoByAttValue.Clear();
                gp.mnemos.Clear();
            }

            // RAM attributes were subscribed separately from the gp ones, so they are detached
            // here.
            foreach (IExtendedAttribute attrib in RAMConfiguration_dicoParamMnemoByAttValue.Keys)
            {
                attrib.ValueChanged -= new IAttributeValueChangedHandler(ParameterValueHasChanged);
            }

            foreach (IExtendedAttribute attrib in RAMConfiguration_dicoParamMnemoByProtectionAttValue.Keys)
            {
                attrib.ValueChanged -= new IAttributeValueChangedHandler(attProtectionStatus_ValueChanged);
            }

            foreach (IParameter attrib in RAMConfiguration_dicoParamByMnemo.Values)
            {
                IAttribute att = attrib.GetAttribute("OperateVisible");
                if (att != null)
                {
                    att.ValueChanged -= operateVisibleAttributeValue_ValueChanged;
                }
            }

            // Uses the names gathered by Pretreatments; each group is looked up again before
            // detaching.
            foreach (string persistGroupName in persistedGroupNames)
            {
                if (deviceModel != null)
                {
                    IGroup group = deviceModel.GetGroup(persistGroupName);
                    group.OnParameterAdded -= new ParameterAdded(group_OnParameterAdded);
                    group.OnParameterRemoved -= new ParameterRemoved(group_OnParameterRemoved);
                    group.OnSubGroupAdded -= new SubGroupAdded(group_OnSubGroupAdded);
                    group.OnSubGroupRemoved -= new SubGroupRemoved(group_OnSubGroupRemoved);
                }
            }

            // Emptied rather than nulled, so a later Pretreatments reuses the same dictionaries.
            RAMConfiguration_dicoParamMnemoByAttValue.Clear();
            RAMConfiguration_dicoParamByMnemo.Clear();
            DicoGpByConfId.Clear();
            DicoGpByConfStrId.Clear();
            gpsToCopyToPm.Clear();
            gpParametersToCopyToPm.Clear();
            disableUpdateConsistencyConfigurations.Clear();
            // Without the model, later persistence updates return early.
            deviceModel = null;

            //We clear the path of the gp and the library,
            //for a further init with a different gp.
            ps2PamDllPath = null;
            // A later load reads new paths from the configuration document.
            ps2PamFilePath = null;

            //We unregister events.
            if (synchronizationAtt != null)
            {
                synchronizationAtt.ValueChanged -= new IAttributeValueChangedHandler(synchronizationAtt_ValueChanged);
            }
            if (refreshStatus != null)
            {
                refreshStatus.ValueChanged -= new IAttributeValueChangedHandler(refreshStatus_ValueChanged);
                refreshStatus.ValueChanged -= new IAttributeValueChangedHandler(refreshStatus_ValueChanged);
            }
            if (systemDevice != null)
            {
                systemDevice.TopologyApplied -= new TopologyApplied(systemDevice_TopologyApplied);
            }
            if (activeConfigAttribute != null)
            {
                activeConfigAttribute.ValueChanged -= configuration_ValueChanged;
            }
            if (frhAttribute != null)
            {
                frhAttribute.ValueChanged -= frhAttribute_ValueChanged;
            }
            if (il1rAttribute != null)
            {
                il1rAttribute.ValueChanged -= registerBitAttribute_ValueChanged;
            }
            if (cmdAttribute != null)
            {
                cmdAttribute.ValueChanged -= registerBitAttribute_ValueChanged;
            }
            if (cmd1Attribute != null)
            {
                cmd1Attribute.ValueChanged -= registerBitAttribute_ValueChanged;
            }
            if (cmd2Attribute != null)
            {
                cmd2Attribute.ValueChanged -= registerBitAttribute_ValueChanged;
            }
            if (cmd3Attribute != null)
            {
                cmd3Attribute.ValueChanged -= registerBitAttribute_ValueChanged;
            }
            if (cmd4Attribute != null)
            {
                cmd4Attribute.ValueChanged -= registerBitAttribute_ValueChanged;
            }
            if (cha1Attribute != null)
            {
                cha1Attribute.ValueChanged -= chaxAttribute_ValueChanged;
            }
            if (cha2Attribute != null)
            {
                cha2Attribute.ValueChanged -= chaxAttribute_ValueChanged;
            }
            if (pr2Attribute != null)
            {
                pr2Attribute.ValueChanged -= pr2Attribute_ValueChanged;
            }
            if (pr4Attribute != null)
            {
                pr4Attribute.ValueChanged -= pr4Attribute_ValueChanged;
            }
            if (motorRunningAtt != null)
            {
                motorRunningAtt.ValueChanged -= motorRunningAtt_ValueChanged;
                motorRunningAtt.ValueChanged -= new IAttributeValueChangedHandler(UpdateGatingStatus);
            }
            if (forcedLocalAtt != null)
            {
                forcedLocalAtt.ValueChanged -= new IAttributeValueChangedHandler(UpdateGatingStatus);
            }
            if (editingModeAtt != null)
            {
                editingModeAtt.ValueChanged -= new IAttributeValueChangedHandler(UpdateGatingStatus);
            }
            if (switchMode != null)
            {
                switchMode.ValueChanged -= new IAttributeValueChangedHandler(switchmodeAtt_ValueChanged);
            }
            if (persistAttribute != null)
            {
                persistAttribute.ValueChanged -= new IAttributeValueChangedHandler(OnPersistAttributeValueChanged);
            }
            // The base release runs after every handler here is detached.
            base.Releasing();
            m_Released = true;
        }

        
        /// <summary>
        /// RESET TO FACTORY SETTINGS of the active configuration gp
        /// </summary>
        public virtual void ResetToFactorySettings()
        {
            // Only the active gp is reset; other configurations keep their values.
            ResetToFactorySettings(ActiveGP);
        }

        /// <summary>
        /// Resets every gp when either multi flag is set, otherwise only the active one; the flags
        /// are the last values set by UpdateMultiConfState.
        /// </summary>
        public virtual void ResetAllConfigurations()
        {
            if(IsMultiConf || IsMultiMotor)
            {
                foreach (struct_GP gp in this.DicoGpByConfStrId.Values)
                {
                    this.ResetToFactorySettings(gp);
                }
            }
            else
            {
                this.ResetToFactorySettings();
            }
        }
        
        /// <summary>
        /// Resets the given gp to factory settings and updates the pm from it.
        /// </summary>
        public virtual void ResetToFactorySettings(struct_GP GP)
        {
            // Under the brick lock, the interpreter is reset and all of the gp's mnemos are queued
            // for a forced copy into the model.
            List<string> paramListToUpdate;
            lock (PS2ParametersManagerBrickLocker)
            {
                GP.ps2Interpreter.ResetToFactorySettings();
                // The queued update replaces this list with the gp's own mnemo list.
                paramListToUpdate = new List<string>(GP.dicoParamMnemoByAttValue.Values);
                UpdateParameters(GP, paramListToUpdate, true);
            }
        }
        /// <summary>
        /// Update ps2 gp protection status due to protection attribute change.
        /// </summary>
        /// <param name="GP">PS2 gp.</param>
        /// <param name="protectionAttribute">Attribute.</param>
        private void setProtectionStatus(struct_GP GP, IAttribute protectionAttribute)
        {
            // The interpreter is addressed by parameter id, not by the Mnemo attribute.
            GP.ps2Interpreter.setParameterProtectionValue(protectionAttribute.Parent.Id,
                                                                     protectionAttribute.AsBoolean());
        }

        /// <summary>
        /// Value change handler of protection status attribute.
        /// </summary>
        /// <param name="sender">Publisher.</param>
        /// <param name="attribute">Protection status attribute.</param>
        protected virtual void attProtectionStatus_ValueChanged(object sender,
                                                                  IAttribute attribute)
        {
            // Protection is shared by all gps, so every interpreter gets the new value; the RAM
            // parameter's Persisted flag then follows it.
            foreach (struct_GP gp in this.DicoGpByConfStrId.Values)
            {
                setProtectionStatus(gp, attribute);
            }
            UpdateRamParameterPersistenceProperty(attribute.Parent.Id, attribute.AsBoolean());
        }

        /// <summary>
        /// Value change handler of value attribute.
        /// </summary>
        /// <param name="sender">Publisher.</param>
        /// <param name="attribute">Value attribute.</param>
        protected virtual void ParameterValueHasChanged(object sender,
                                                           IAttribute attribute)
        {
            // Pushes a user's value change into the right interpreter and refreshes the model from
            // it. A default gp with no interpreter is used when nothing matches. RAM changes go to
            // the active gp or the one named by an IGPInhibateGPUpdate sender; other
            // configurations use their own gp. Example: a non-common Conf1 value is written into
            // the Conf1 interpreter, then Conf1 alone is copied back.
            struct_GP GP = new struct_GP();

            // Runs under the same lock as UpdateParameters, which is re-entrant on the same
            // thread.
            lock (PS2ParametersManagerBrickLocker)
            {
                // While the flag is set the value is not pushed, but the data set modified step
                // below still runs.
                if (!bInhibateAttributeValueChangedEvent)
                {
                    // Subscribed attributes belong to parameters directly inside a configuration,
                    // so both casts hold for them.
                    IParameter parameter = (IParameter)attribute.Parent;
                    IConfiguration parameterConf = (IConfiguration)parameter.Parent;

                    // Get the current group representing the ram configuration or the the selected configuration

                    string sMnemo = null;
                    int iValue = 0;
                    // True means the caller is doing a bulk update itself, so no gp-to-model copy
                    // is started here.
                    bool updateAllParameters = false;
                    // During backup loading every change is part of a bulk load.
                    if (isLoadingBackup)
                        updateAllParameters = true;
                    else if (sender is IGPInhibateGPUpdate)
                        updateAllParameters = ((IGPInhibateGPUpdate)sender).InhibateGPUpdate;

                    // RAM values change through the active gp, so they need the RAM dictionaries
                    // and a chosen gp.
                    if (parameterConf.Id == _RAM_CONFIG)
                    {
                        // During backup loading RAM changes are handled only when a RAM gp exists.
                        bool pm2GpRamUpdatePossible = this.dicoGpByConfId.ContainsKey(eConfId.RAM);

                        if ((!isLoadingBackup) || (pm2GpRamUpdatePossible))
                        {
                            // CopyConfigurationValues passes such a sender; a ConfId on it selects
                            // the target gp directly.
                            if ((sender is IGPInhibateGPUpdate) && ((IGPInhibateGPUpdate)sender).ConfId.HasValue)
                            {
                                GP = this.dicoGpByConfId[((IGPInhibateGPUpdate)sender).ConfId.Value];
                            }
                            else
                            {
                                GP = this.ActiveGP;
                            }

                            // An attribute not indexed in RAM leaves sMnemo null and skips the
                            // push.
                            if (RAMConfiguration_dicoParamMnemoByAttValue.ContainsKey(attribute))
                            {
                                sMnemo = this.RAMConfiguration_dicoParamMnemoByAttValue[attribute];
                                iValue = GetParameterValue(sMnemo, attribute, GP);
                            }
                        }
                    }
                    else
                    {
                        // Only configurations with a gp have subscribed attributes, so this key is
                        // present.
                        GP = this.DicoGpByConfStrId[parameterConf.Id];

                        //update the corresponding gp only if the attribut has changed from a user action:
                        //during the refresh boutton press, the change from the ram has to be done without any interaction with the gps
                        if (GP.dicoParamMnemoByAttValue.ContainsKey(attribute))
                        {
                            sMnemo = GP.dicoParamMnemoByAttValue[attribute];
                            iValue = GetParameterValue(sMnemo, attribute, GP);
                        }
                    }

                    // A false return, e.g. an interpreter rejecting the value, skips the model
                    // refresh; the CNFS check inside may also switch the active configuration.
                    if (null != sMnemo && SetParameterToAllConfIfItIsACommonParameter(sMnemo, iValue, GP, !updateAllParameters))
                    {
                        // A change caused by the gp currently being copied into the model is not
                        // copied again.
                        if (this.isUpdatingFromGpToPm && GP.ConfId == this.configurationIdUpdatingFromGpToPm)
                        {
                            updateAllParameters = true;
                        }

                        // We do not update other gp if we have a gp to pm update in progress and we are not the ones who have put the update in progress
                        // i.e. we let the pm update in progress (commenced in gpToPMupdate)
                        if (!updateAllParameters)
                        {
                            // A common parameter touches every gp, so all are queued; otherwise
                            // only this gp is.
                            if (IsItACommonParameter(sMnemo))
                            {
                                UpdateParameters(false, false);
                            }
                            else
                            {
                                UpdateParameters(GP, false);
                            }

                            //We update the parameter of the gp view
                            if (GP.dicoParamByMnemo.ContainsKey(sMnemo))
                            {
                                // The ModifiedFS flag of the gp's own parameter is refreshed
                                // against its factory value.
                                IParameter parameter_ = GP.dicoParamByMnemo[sMnemo];
                                UpdateParameterValueProperty(parameter_);
                            }
                        }
                    }

                    // MantisId: 0012289
                    checkBrhBits(GP, sMnemo);
                }

                // While a gp-to-model copy runs, the data set modified call is deferred to the end
                // of the drain.
                if (this.isUpdatingFromGpToPm)
                {
                    this.setDataSetModifiedDelayed = true;
                }
                else
                {
                    base.SetDataSetModified();
                }
            }
        }

        /// <summary>
        /// When a BRH0..BRH4 bit changes, refreshes its ModifiedFS and rebuilds BRH: bits 0..4 come
        /// from the bit parameters ("1" sets, anything else clears) and higher bits are kept.
        /// Example: BRH 32 with BRH0 "1" and the others "0" becomes 33. Editing is set around the
        /// write and cleared after.
        /// </summary>
        private void checkBrhBits(struct_GP gp, string sMnemo)
        {
            if (BRHBits.Contains(sMnemo))
            {
                
                IParameter param;
                if (gp.dicoParamByMnemo.ContainsKey(sMnemo))
                {
                    param = gp.dicoParamByMnemo[sMnemo];
                    UpdateParameterValueProperty(param);
                }

                IParameter parameter = null;
                string brhString = "BRH";
                if (gp.dicoParamByMnemo.TryGetValue(brhString, out parameter))
                {
                    IExtendedAttribute attributeValue = parameter.GetAttribute(AttributeNames.Value);
                    IExtendedAttribute BRHEditing = parameter.GetAttribute("editing");
                    if (attributeValue != null)
                    {
                        // Parses BRH as Int32 and pads its binary text to 16 characters, then
                        // reverses it so array index i is bit i.
                        int value = Convert.ToInt32(attributeValue.AsString());
                        string valueCrude = Convert.ToString(value, 2).PadLeft(16, '0');
                        char[] cArray = valueCrude.ToCharArray();

                        Array.Reverse(cArray);

                        for (int i = 4; i >= 0; i--)
                        {
                            if (gp.dicoParamByMnemo.TryGetValue(brhString + i, out parameter))
                            {
                                IExtendedAttribute auxBRH = parameter.GetAttribute("Value");
                                if (attributeValue != null)
                                {
                                    char auxValue = auxBRH.AsString() == "1" ? '1' : '0';
                                    cArray[i] = auxValue;
                                }
                            }
                        }
                        // Reversed back before parsing, so bit i returns to its place in the
                        // binary text.
                        Array.Reverse(cArray);
                        valueCrude = new string(cArray);

                        Int64 decValue = Convert.ToInt64(valueCrude, 2);
                        BRHEditing.ChangeFrom(this, true);
                        attributeValue.ChangeFrom(this, decValue.ToString());
                        BRHEditing.ChangeFrom(this, false);
                    }
                }
            }
        }

        /// <summary>
        /// Calls the base SetDataSetModified.
        /// </summary>
        public void DataSetModified()
        {
            // Public entry point to the base data set modified notification.
            base.SetDataSetModified();
        }

        /// <summary>
        /// Sets the upload in progress state.
        /// </summary>
        /// <param name="uploadStatus">True if an upload is in progress</param>
        public void DisableConfigurationUpdate(bool uploadStatus)
        {
            // While true, DisplayConfigurationChangeWarning shows nothing.
            uploadInProgress = uploadStatus;
        }

        /// <summary>
        /// Displays a warning when the active configuration changes while the drive is synchronized.
        /// </summary>
        public void DisplayConfigurationChangeWarning()
        {
            // Shown only when synchronized and no upload, multi configuration assignment or
            // factory reset is in progress. If the command link is connected it is marked as
            // activated, disconnected around the modal dialog and reconnected afterwards, then the
            // mark is cleared.
            if (synchronizationAtt.AsString().Equals(SynchronizedYes) && !uploadInProgress && !MultiConfAssignmentInProgress && !factoryResetInProgress)
            {
                IAttribute commandStateAttribute = null;
                string commandStatePath = "MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state";
                commandStateAttribute = pamPort.GetAttribute(commandStatePath);
                IAttribute multiconfActivatedAttribute = null;
                string multiconfActivatedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#MulticonfActivatedStatus|ATB#MulticonfActivated";
                multiconfActivatedAttribute = pamPort.GetAttribute(multiconfActivatedPath);
                if (commandStateAttribute != null && commandStateAttribute.AsBoolean() && multiconfActivatedAttribute != null)
                {
                    multiconfActivatedAttribute.ChangeFrom(this, true);
                }

                // A refresh still executing marks refreshInProgress so related buttons wait for
                // the status handler.
                if (refreshStatus.AsString().Equals("EXECUTE_INPROGRESS"))
                {
                    refreshInProgress = true;
                }

                IDeviceBrick deviceBrick = atv71DeviceBrick;
                if (multiconfActivatedAttribute != null && multiconfActivatedAttribute.AsBoolean() && deviceBrick.SynchronousServiceExists("DisconnectCommandService"))
                {
                    deviceBrick.ExecuteSynchronousDeviceService("DisconnectCommandService");
                }

                FunctionsManagerBrick functionsManager = kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(
                    string.Format("{0}#FunctionModule#FunctionModule.DD.UserFunctions", kernel.DomainId));
                MsgConf messageBoxConfiguration = new MsgConf(MsgIco.Information, MsgStyle.modal, MsgBt.Ok, Resources.ACTIVE_CONF_TITLE);
                List<string> message = new List<string>();
                message.Add(Resources.ActiveConfiguration);
                functionsManager.DisplayMessageDialogBox(messageBoxConfiguration, message);

                if (multiconfActivatedAttribute != null && multiconfActivatedAttribute.AsBoolean())
                {
                    if (deviceBrick.SynchronousServiceExists("ConnectCommandService"))
                    {
                        deviceBrick.ExecuteSynchronousDeviceService("ConnectCommandService");
                    }
                    multiconfActivatedAttribute.ChangeFrom(this, false);
                }
            }
        }

        /// <summary>
        /// Retrieves parameter value from value attribute.
        /// </summary>
        /// <param name="attribute">Value attribute.</param>
        /// <returns>Parameter value.</returns>
        protected static short GetParameterValue(IAttribute attribute)
        {
            // Raw Int16 from the first two attribute bytes, in machine byte order.
            return BitConverter.ToInt16(attribute.AsBytes(), 0);
        }

        /// <summary>
        /// Retrieves parameter value from value attribute.
        /// </summary>
        /// <param name="sMnemo">Mnemo of the parameter.</param>
        /// <param name="attribute">Value attribute.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <returns>Parameter value.</returns>
        protected static short GetParameterValue(String sMnemo, IAttribute attribute, struct_GP gp)
        {

            // Bit and no-value types take AsObject directly; enum, mixed and numeric types require
            // an enumerable or mixed data type and throw otherwise. Any other type leaves a plain
            // object, whose text never parses, so the raw bytes are used. Example: AsObject 300
            // gives "300" and returns 300; "70000" overflows Int16, fails the parse and falls back
            // to the bytes.
            Ps2Interpreter.Parameter.enumType eParamType = gp.ps2Interpreter.getParameterType(sMnemo);

            Object oValue = new Object();
            short sValue = 0;
            
            switch (eParamType)
            {
                case Parameter.enumType.enum_BIT:
                case Parameter.enumType.enum_NovalueDisplayed:

                    oValue = attribute.AsObject();
                    break;
                    
                case Parameter.enumType.enum_ENUM:
                case Parameter.enumType.enum_MIXED:
                case Parameter.enumType.enum_NUM:

                    if (attribute.DataType is AbstractEnumType ||
                        attribute.DataType is AbstractMixedType)
                    {
                        oValue = attribute.AsObject();
                    }
                    else
                    {
                        throw new Exception("That cast has failed");
                    }
                    break;
            }

            if (!Int16.TryParse(oValue.ToString(), out sValue))
            {
                return BitConverter.ToInt16(attribute.AsBytes(), 0);
            }

            return sValue;
        }
        /// <summary>
        /// This method is used to disable the update consistency of a configuration.
        /// Warning : each call must be paired with a call to EnableUpdateParametersConsistency
        /// </summary>
        public void DisableUpdateParametersConsistency(eConfId configurationId)
        {
            // Counted so nested callers can disable the same configuration; e.g. two disables give
            // 2, and the configuration stays disabled until two enables.
            lock (PS2ParametersManagerBrickLocker)
            {
                if (disableUpdateConsistencyConfigurations.ContainsKey(configurationId))
                {
                    disableUpdateConsistencyConfigurations[configurationId] = disableUpdateConsistencyConfigurations[configurationId] + _DisableUpdateConsistencyInitialCount;
                }
                else
                {
                    disableUpdateConsistencyConfigurations.Add(configurationId, _DisableUpdateConsistencyInitialCount);
                }
            }
        }
        /// <summary>
        /// This method is called after a call to the method DisableUpdateParametersConsistency
        /// </summary>

        public void EnableUpdateParametersConsistency(eConfId configurationId)
        {
            // An enable without a matching disable does nothing, so the count never goes below
            // zero.
            lock (PS2ParametersManagerBrickLocker)
            {
                if (disableUpdateConsistencyConfigurations.ContainsKey(configurationId))
                {
                    disableUpdateConsistencyConfigurations[configurationId] = disableUpdateConsistencyConfigurations[configurationId] - _DisableUpdateConsistencyInitialCount;
                    if (disableUpdateConsistencyConfigurations[configurationId] == _DisableUpdateConsistencyNullCount)
                    {
                        disableUpdateConsistencyConfigurations.Remove(configurationId);
                    }
                }
            }
        }
        /// <summary>
        /// Update all parameters values from ps2 gp to pam.
        /// </summary>
        public virtual void UpdateParameters(bool updateOnlyActiveConf, bool forceUpdate)
        {
            // Inactive gps are queued first and the active gp last, so RAM ends with the active
            // gp's attributes.
            if (!updateOnlyActiveConf)
            {
                foreach (struct_GP gp in this.DicoGpByConfId.Values)
                {
                    if (gp.ConfId != this.ActiveGPId)
                    {
                        UpdateParameters(gp, forceUpdate);
                    }
                }
            }

            this.UpdateParameters(this.ActiveGP, forceUpdate);
        }
        /// <summary>
        /// Method to update list of parameters values from ps2 gp to pam.
        /// </summary>
        protected virtual void UpdateParameters(object sender,
                                                   List<String> listParamsMnemoToUpdate,
                                                   struct_GP gp,
                                                   bool forceUpdate)
        {
            // Writes the listed mnemos directly, not through the queue, with value-changed
            // handling off; the flag is set back to false rather than to its previous value.
            bInhibateAttributeValueChangedEvent = true;
            foreach (string Mnemo in listParamsMnemoToUpdate)
            {
                UpdateParameter(Mnemo, gp, forceUpdate);
            }
            bInhibateAttributeValueChangedEvent = false;
        }

        /// <summary>
        /// Method to update the active conf only if the active conf is updatable (RAM will never update gps)
        /// </summary>
        public virtual void UpdateActiveConfParameters()
        {
            // Copies only the active gp, under the brick lock.
            lock (PS2ParametersManagerBrickLocker)
            {
                this.UpdateParameters(true, false);
            }
        }

        /// <summary>
        /// Method to update all gp values from ps2 gp to pam.
        /// If we have already called this method and it has not finished yet, we refresh pm in 3 steps :
        /// 1) we stock parameters for gps which still need update (avoiding doubles)
        /// 2) we let the last update finish by itself
        /// 3) we call the end of the method which has not been executed until now) (cf. code just below)
        /// </summary>
        protected virtual void UpdateParameters(struct_GP gp, bool forceUpdate)
        {
            // Queues the gp's whole mnemo list.
            UpdateParameters(gp, gp.mnemos, forceUpdate);
        }

        protected virtual void UpdateParameters(struct_GP gp, IList<string> parametersToUpdate, bool forceUpdate)
        {
            // Queues the gp if it is not queued yet; the first caller then drains the queue in
            // order while later calls, including re-entrant ones from value-changed handlers on
            // the same thread, only enqueue. Example: draining Conf1 writes a common value,
            // ParameterValueHasChanged queues the other gps, and the loop copies them before
            // returning.
            lock (PS2ParametersManagerBrickLocker)
            {
                // Whatever list the caller passes, the gp's full mnemo list is what gets queued.
                parametersToUpdate = gp.mnemos;

                // A gp that is already queued, or still being copied, is not queued again.
                bool gpAlreadyQueued = gpsToCopyToPm.Contains(gp.ConfId);

                if (!gpAlreadyQueued)
                {
                    gpsToCopyToPm.Add(gp.ConfId);
                    gpParametersToCopyToPm.Add(parametersToUpdate);

                    if (this.ps2ParametersManagerDebugLogger.IsInfoEnabled)
                    {
                        this.ps2ParametersManagerDebugLogger.InfoFormat(_InformationMsgAddGpToPmUpdate,
                            this.GetType().FullName, _FunctionNameUpdateParameters, gp.ConfId);
                    }
                }

                // Only the outermost call drains; nested calls return after queuing.
                if (!this.isUpdatingFromGpToPm)
                {
                    this.isUpdatingFromGpToPm = true;
                    // Value changes during the drain set this instead of notifying, and the
                    // notification is sent once at the end.
                    this.setDataSetModifiedDelayed = false;

                    while (gpsToCopyToPm.Count > 0)
                    {
                        // Always takes the head of the queue; entries added during the loop are
                        // picked up later.
                        eConfId tempConfId = gpsToCopyToPm[0];
                        gp = this.DicoGpByConfId[tempConfId];
                        parametersToUpdate = gpParametersToCopyToPm[0];

                        // ParameterValueHasChanged and the SetParameterToAll methods read this to
                        // avoid writing back into the gp being copied.
                        this.configurationIdUpdatingFromGpToPm = tempConfId;

                        if (this.ps2ParametersManagerDebugLogger.IsInfoEnabled)
                        {
                            this.ps2ParametersManagerDebugLogger.InfoFormat(_InformationMsgGpToPmUpdateStarted,
                                this.GetType().FullName, _FunctionNameUpdateParameters, gp.ConfId );
                        }

                        // The previous flag is restored after this gp, so an outer inhibition
                        // survives.
                        bool bInhibateAttributeValueChangedEventTemp = this.bInhibateAttributeValueChangedEvent;
                        // Inactive gps and gps with disabled consistency are copied without
                        // value-changed handling; the active gp's writes still reach
                        // ParameterValueHasChanged.
                        if (tempConfId != this.ActiveGPId || disableUpdateConsistencyConfigurations.ContainsKey(tempConfId))
                        {
                            this.bInhibateAttributeValueChangedEvent = true;
                        }
                        
                        foreach (string Mnemo in parametersToUpdate)
                        {
                            // Empty mnemos and mnemos containing ':' are skipped.
                            if (!(string.IsNullOrEmpty(Mnemo) || Mnemo.Contains(":")))
                            {
                                UpdateParameter(Mnemo, gp, forceUpdate);
                            }
                        }
                        this.bInhibateAttributeValueChangedEvent = bInhibateAttributeValueChangedEventTemp;

                        if (this.ps2ParametersManagerDebugLogger.IsInfoEnabled)
                        {
                            this.ps2ParametersManagerDebugLogger.InfoFormat(_InformationMsgGpToPmUpdateEnded,
                                this.GetType().FullName, _FunctionNameUpdateParameters, gp.ConfId);
                        }

                        // Removed only after copying, so requests for this gp made during the copy
                        // see it as queued and are dropped.
                        gpsToCopyToPm.RemoveAt(0);
                        gpParametersToCopyToPm.RemoveAt(0);

                        if (this.ps2ParametersManagerDebugLogger.IsInfoEnabled)
                        {
                            this.ps2ParametersManagerDebugLogger.InfoFormat(_InformationMsgRemoveGpToPmFromUpdate,
                                this.GetType().FullName, _FunctionNameUpdateParameters, tempConfId);
                        }
                    }

                    if (this.ps2ParametersManagerDebugLogger.IsInfoEnabled)
                    {
                        this.ps2ParametersManagerDebugLogger.InfoFormat(_InformationMsgGpUpdatesDelayedUpdateStarted,
                            this.GetType().FullName, _FunctionNameUpdateParameters);
                    }

                    // One deferred notification covers every change made during the drain.
                    if (this.setDataSetModifiedDelayed)
                    {
                        base.SetDataSetModified();
                    }

                    if (this.ps2ParametersManagerDebugLogger.IsInfoEnabled)
                    {
                        this.ps2ParametersManagerDebugLogger.InfoFormat(_InformationMsgGpUpdatesDelayedUpdateEnded,
                            this.GetType().FullName, _FunctionNameUpdateParameters);
                    }

                    // Cleared last, so calls made during the notification above still only
                    // enqueue.
                    this.isUpdatingFromGpToPm = false;
                }
                else
                {
                    // Only logs whether the gp was newly queued or already waiting.
                    if (this.ps2ParametersManagerDebugLogger.IsInfoEnabled)
                    {
                        if (!gpAlreadyQueued)
                        {
                            this.ps2ParametersManagerDebugLogger.InfoFormat(_InformationMsgGpToPmUpdateDelayed,
                                this.GetType().FullName, _FunctionNameUpdateParameters, gp.ConfId);
                        }
                        else
                        {
                            this.ps2ParametersManagerDebugLogger.InfoFormat(_InformationMsgGpToPmUpdateWaiting,
                                this.GetType().FullName, _FunctionNameUpdateParameters, gp.ConfId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates a parameter value and attributes from gp to Pam
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">Gp</param>
        /// <param name="forceUpdate">Force attribute update.</param>
        protected virtual void UpdateParameter(string sMnemo,
                                                  struct_GP gp,
                                                  bool forceUpdate)
        {
            // BRH bit parameters only get their ModifiedFS refreshed, since their values come from
            // BRH. Other mnemos get their type-specific range attributes, then the common
            // attributes; an unknown type throws.
            IParameter parameter;
            if (BRHBits.Contains(sMnemo))
            {
                parameter = null;
                if (gp.dicoParamByMnemo.TryGetValue(sMnemo, out parameter))
                    UpdateParameterValueProperty(parameter);
                return;
            }

            // The type comes from the gp's interpreter, so the same mnemo is handled by the type
            // that gp reports.
            Parameter.enumType eParamType = gp.ps2Interpreter.getParameterType(sMnemo);
            switch (eParamType)
            {
                // Each typed case updates ranges, then jumps to the common block shared with
                // no-value parameters.
                case Parameter.enumType.enum_BIT:
                    UpdateSimpleParameterAttributes(sMnemo, gp, forceUpdate);
                    goto case Parameter.enumType.enum_NovalueDisplayed;
                case Parameter.enumType.enum_ENUM:
                case Parameter.enumType.enum_NUM:
                    UpdateEnumerateParameterAttributes(sMnemo, gp, forceUpdate);
                    goto case Parameter.enumType.enum_NovalueDisplayed;
                case Parameter.enumType.enum_MIXED:
                    UpdateMixedParameterAttributes(sMnemo, gp, forceUpdate);
                    goto case Parameter.enumType.enum_NovalueDisplayed;
                default:
                    throw new Exception("An unknown parameter type has been detected");
                // Protection, unit, value, factory value and decimals are copied here for every
                // type.
                case Parameter.enumType.enum_NovalueDisplayed:
                    UpdateParametersCommonAttributes(sMnemo, gp, forceUpdate);
                    parameter = null;
                    // After the value copy, ModifiedFS is recomputed; UELC gets its range check
                    // back now that its range is up to date.
                    if (gp.dicoParamByMnemo.TryGetValue(sMnemo, out parameter))
                    {
                        UpdateParameterValueProperty(parameter);

                        IExtendedAttribute valueAttribut = parameter.GetAttribute(AttributeNames.Value);

                        //Let us recover range properties
                        if (parameter.Id == "UELC")
                        {
                            ((PmAttribute)valueAttribut).RangeCheckRequired = true;
                        }
                    }
                    // A BRH update is spread into the BRH0..BRH4 bit parameters.
                    UpdateBRHBits(sMnemo, gp, parameter);
                    return;
            }
        }

        /// <summary>
        /// Splits BRH into bits 0..4 and writes each as "0" or "1" into BRH0..BRH4. Example: 5 is
        /// 0000000000000101, reversed so index 0 is bit 0, giving BRH0 "1", BRH1 "0", BRH2 "1",
        /// BRH3 "0", BRH4 "0".
        /// </summary>
        private void UpdateBRHBits(string sMnemo, struct_GP gp, IParameter parameter)
        {

            if (sMnemo == "BRH")
            {
                IParameter param = null;

                int value = Convert.ToInt32(parameter.GetAttribute(AttributeNames.Value).AsString());
                string valueCrude = Convert.ToString(value, 2).PadLeft(16, '0');

                char[] cArray = valueCrude.ToCharArray();

                Array.Reverse(cArray);
                string brhString = "BRH";
                for (int i = 4; i >= 0; i--)
                {
                    if (gp.dicoParamByMnemo.TryGetValue(brhString + i, out param))
                    {
                        IExtendedAttribute auxBRH = param.GetAttribute(AttributeNames.Value);
                        if (auxBRH != null)
                        {
                            auxBRH.ChangeFrom(this, cArray[i].ToString());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Updates parameter common attribute values for Byte, Enum and Mixed parameter types
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="forceUpdate">Force attribute update.</param>
        private void UpdateParametersCommonAttributes(string sMnemo, struct_GP gp, bool forceUpdate)
        {
            // Order matters: protection and unit are set before the value, and factory value and
            // decimals after.
            IParameter parameter = null;
            if (gp.dicoParamByMnemo.TryGetValue(sMnemo, out parameter))
            {
                UpdateParameterProtectionAttribute(sMnemo, parameter, gp, forceUpdate);
                UpdateParameterUnitLabelAttribute(sMnemo, parameter, gp, forceUpdate);
                UpdateParameterValueAttribute(sMnemo, parameter, gp, forceUpdate);
                UpdateParameterFactoryValueAttribute(sMnemo, parameter, gp, forceUpdate);
                UpdateParameterNbDecimalAttribute(sMnemo, parameter, gp, forceUpdate);
            }
        }

        /// <summary>
        /// Update parameter attribute values for byte parameter
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="forceUpdate">Force attribute update.</param>
        protected virtual void UpdateSimpleParameterAttributes(string sMnemo,
                                                               struct_GP gp,
                                                               bool forceUpdate)
        {
            // Copies min/max; when they were copied, the range "+[min;max]" is also applied.
            IParameter parameter = null;

            if (gp.dicoParamByMnemo.TryGetValue(sMnemo, out parameter))
            {
                StringBuilder sbRange;

                if (UpdateSimpleParameterMinMaxValueAttribute(sMnemo, parameter, gp, forceUpdate, out sbRange))
                {
                    UpdateRange(parameter, sMnemo, gp, sbRange);
                }
            }
        }

        /// <summary>
        /// Applies the range string to the gp's Value attribute and, for the active gp, to the RAM
        /// one; the RAM lookup assumes the mnemo exists in RAM. Returns false only when no range
        /// was given.
        /// </summary>
        private bool UpdateRange(IParameter parameter, string sMnemo, struct_GP gp, StringBuilder sbRange)
        {
            bool bReturn = false;
            if (sbRange != null)
            {
                string Range = sbRange.ToString();

                IExtendedAttribute valueAttribut = parameter.GetAttribute(AttributeNames.Value);

                if (valueAttribut != null)
                {
                    valueAttribut.UpdateRange(Range);
                }

                if (gp.ConfId == ActiveGPId)
                {
                    IParameter ramConfigParameter = this.RAMConfiguration_dicoParamByMnemo[sMnemo];
                    IExtendedAttribute ramConfigValueAttribut = ramConfigParameter.GetAttribute(AttributeNames.Value);

                    if (ramConfigValueAttribut != null)
                    {
                        ramConfigValueAttribut.UpdateRange(Range);
                    }
                }
                bReturn = true;
            }
            return bReturn;
        }

        /// <summary>
        /// Update parameter attribute values for enum or num parameter
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="forceUpdate">Force attribute update.</param>
        protected virtual void UpdateEnumerateParameterAttributes(string sMnemo,
                                                                  struct_GP gp,
                                                                  bool forceUpdate)
        {
            // Enum and numeric types take their range from the possible values. For the active gp,
            // or CNF1, CNF2 and CHM in any gp, the RAM parameter's RangeChanged flag is inverted
            // so its listeners refresh.
            IParameter parameter = null;
            if (gp.dicoParamByMnemo.TryGetValue(sMnemo, out parameter))
            {
                StringBuilder sbRange;
                if (UpdateParameterPossibleValues(sMnemo, parameter, gp, forceUpdate, out sbRange))
                {
                    UpdateRange(parameter, sMnemo, gp, sbRange);

                    // If the gp configuration is updated...
                    if (gp.ConfId == this.ActiveGPId || sMnemo == _CNF1_PARAMETER_NAME_STR || sMnemo == _CNF2_PARAMETER_NAME_STR || sMnemo == _CHM_PARAMETER_NAME_STR)
                    {
                        IParameter ramConfigParameter = this.RAMConfiguration_dicoParamByMnemo[sMnemo];

                        // ...toggle the ram configuration range changed flag for a refresh purpose
                        BooleanAttribute att = ramConfigParameter.GetAttribute(RangeChangedAttributeName) as BooleanAttribute;
                        if (att != null)
                        {
                            // Get the current value
                            bool originalRangeChangedValue = att.AsBoolean();

                            att.ChangeFrom(this, !originalRangeChangedValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update parameter attribute values for mixed parameter
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="forceUpdate">Force attribute update.</param>
        protected virtual void UpdateMixedParameterAttributes(string sMnemo,
                                                              struct_GP gp,
                                                              bool forceUpdate)
        {
            // Mixed types carry both a min/max range and a list of values; the combined range is
            // min/max followed by the values, e.g. "+[0;500]+{A§B}".
            IParameter parameter = null;
            if (gp.dicoParamByMnemo.TryGetValue(sMnemo, out parameter))
            {
                StringBuilder sbRangePossibleValues;
                bool possibleValues =
                    UpdateParameterPossibleValues(sMnemo, parameter, gp, forceUpdate, out sbRangePossibleValues);
                StringBuilder sbRangeMinMax;
                bool MinMax =
                    UpdateSimpleParameterMinMaxValueAttribute(sMnemo, parameter, gp, forceUpdate, out sbRangeMinMax);
                if (possibleValues || MinMax)
                {
                    if (sbRangePossibleValues != null && sbRangeMinMax != null)
                    {
                        UpdateRange(parameter, sMnemo, gp, sbRangeMinMax.Append(sbRangePossibleValues));
                    }
                }
            }
        }

        /// <summary>
        /// Update parameter protection attribute value.
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="forceUpdate">Force attribute update.</param>
        protected virtual void UpdateParameterProtectionAttribute(string sMnemo,
                                                                  IParameter parameter,
                                                                  struct_GP gp,
                                                                  bool forceUpdate)
        {
            // Copied when the interpreter call returns true or the update is forced; the active gp
            // also updates RAM, which must hold the mnemo.
            bool bProtection = false;

            if (gp.ps2Interpreter.GetParameterProtectionStatus(sMnemo, out bProtection) || forceUpdate)
            {
                IExtendedAttribute protectionAttribut = parameter.GetAttribute("Protection");

                if (protectionAttribut != null)
                {
                    protectionAttribut.ChangeFrom(this, bProtection);
                }

                if (gp.ConfId == ActiveGPId)
                {
                    IParameter ramConfigParameter = this.RAMConfiguration_dicoParamByMnemo[sMnemo];
                    IExtendedAttribute ramConfigProtectionAttribut = ramConfigParameter.GetAttribute("Protection");

                    if (ramConfigProtectionAttribut != null)
                    {
                        ramConfigProtectionAttribut.ChangeFrom(this, bProtection);
                    }
                }
            }
        }

        /// <summary>
        /// Update parameter value attribute.
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="forceUpdate">Force attribute update.</param>
        protected virtual void UpdateParameterValueAttribute(string sMnemo,
                                                             IParameter parameter,
                                                             struct_GP gp,
                                                             bool forceUpdate)
        {
            // Copies the current value when the interpreter call returns true or the update is
            // forced. VGP is skipped while communication is downgraded. Normally the active gp,
            // plus CNF1, CNF2 and CHM from any gp, are mirrored into RAM; during a standard/expert
            // mode change the active gp's attribute takes the RAM value instead.
            Int32 parameterValue = 0;
            if (gp.ps2Interpreter.GetParameterCurrentValue(sMnemo, out parameterValue) || forceUpdate)
            {
                if (string.Equals(sMnemo, "VGP") && downGradeCOMAttribute != null && (downGradeCOMAttribute.AsBoolean()))
                {
                    return;
                }

                IExtendedAttribute valueAttribut = parameter.GetAttribute(AttributeNames.Value);
                bool valueAttributeHasChanged = false;
                if (valueAttribut != null)
                {
                    // ChangeFrom reports whether the attribute accepted the value; false leads to
                    // the warning at the end.
                    valueAttributeHasChanged = valueAttribut.ChangeFrom(this, parameterValue);
                    // ModifiedFS is recomputed right after the value.
                    UpdateParameterValueProperty(parameter);
                }

                // Mirroring into RAM is suspended while the topology switches between standard and
                // expert.
                if (!(this.systemDevice as SystemDeviceBrick).ModeChangingBetweenStandardAndExpert) // MantisId: 0012404
                {
                    // CNF1, CNF2 and CHM are mirrored from any gp because they describe the multi
                    // configuration set-up.
                    if (gp.ConfId == ActiveGPId || sMnemo == _CNF1_PARAMETER_NAME_STR || sMnemo == _CNF2_PARAMETER_NAME_STR || sMnemo == _CHM_PARAMETER_NAME_STR)
                    {
                        IParameter ramConfigParameter = this.RAMConfiguration_dicoParamByMnemo[sMnemo];
                        IExtendedAttribute ramConfigValueAttribut = ramConfigParameter.GetAttribute(AttributeNames.Value);
                        if (ramConfigValueAttribut != null)
                        {
                            ramConfigValueAttribut.ChangeFrom(this, parameterValue);
                        }
                    }
                }

                // MantisId: 0012404
                //If the user is changing from basic to expert or from expert to basic, we update the gp whose the
                //topology is the one of the active configuration
                if ((this.systemDevice as SystemDeviceBrick).ModeChangingBetweenStandardAndExpert && gp.ConfId == ActiveGPId)
                {
                    // Reverse direction during a mode change: the RAM value is written into the
                    // active gp's attribute.
                    IParameter ramConfigParameter = this.RAMConfiguration_dicoParamByMnemo[sMnemo];
                    IExtendedAttribute ramConfigValueAttribut = ramConfigParameter.GetAttribute(AttributeNames.Value);

                    if (ramConfigValueAttribut != null)
                    {
                        valueAttribut.ChangeFrom(this, ramConfigValueAttribut.AsObject());
                    }
                }

                // Logged only when the value attribute did not accept the value.
                if (!valueAttributeHasChanged && this.ps2ParametersManagerDebugLogger.IsWarnEnabled)
                {
                    this.ps2ParametersManagerDebugLogger.WarnFormat(_ErrorMsgCanNotGetDataTypeFromAttribute,
                        this.GetType().FullName,
                        _FunctionNameUpdateParameterValueAttribute,
                        valueAttribut.Path);
                }
            }
        }

        /// <summary>
        /// Updates model parameter values property.
        /// </summary>
        public virtual void UpdateParameterValueProperty(IParameter param)
        {
            // ModifiedFS is set when the value text differs from the factory value text, e.g. "50"
            // against "50" gives false. For Conf0..Conf2 parameters the RAM parameter's Persisted
            // flag follows it, and for common parameters RAM IsModifiedFromDefault is raised.
            // Value and FactoryValue attributes must exist when the property does.
            if (param != null)
            {
                // Check if each param is modified
                IExtendedAttribute valueAttribut = param.GetAttribute(AttributeNames.Value);
                IExtendedAttribute factoryValueAtt = param.GetAttribute("FactoryValue");
                
                // Parameters whose Value attribute lacks a ModifiedFS property are left untouched.
                IAttribute modifiedParamAttribute = valueAttribut.GetProperty("ModifiedFS");
                if (modifiedParamAttribute != null)
                {
                    if (valueAttribut.AsString() != factoryValueAtt.AsString())
                    {
                        modifiedParamAttribute.ChangeFrom(this, true);
                    }
                    else
                    {
                        modifiedParamAttribute.ChangeFrom(this, false);
                    }

                    // RAM parameters themselves do not drive persistence here; only the three gp
                    // configurations do.
                    if (param.Parent.Id == "Conf0" || param.Parent.Id == "Conf1" || param.Parent.Id == "Conf2")
                    {
                        UpdateRamParameterPersistenceProperty(param.Id, modifiedParamAttribute.AsBoolean());

                        // Common parameters share their RAM counterpart, so any gp marks it
                        // modified.
                        if (IsItACommonParameter(param.Id))
                        {
                            UpdateRamParameterIsModifiedFromDefaultProperty(param.Id, modifiedParamAttribute.AsBoolean());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only ever raises the flag; a false value leaves RAM IsModifiedFromDefault as it was.
        /// </summary>
        private void UpdateRamParameterIsModifiedFromDefaultProperty(string parameterId, bool isModifiedFromDefault)
        {
            if (deviceModel == null)
            {
                return;
            }

            IConfiguration ramConfiguration = deviceModel.GetConfiguration(_RAM_CONFIG);
            if (ramConfiguration != null)
            {
                IParameter ramConfigParameter = ramConfiguration.GetParameter(parameterId);
                if (ramConfigParameter == null)
                {
                    return;
                }

                if (isModifiedFromDefault)
                {
                    ramConfigParameter.IsModifiedFromDefault = isModifiedFromDefault;
                }

            }
        }
        /// <summary>
        /// Update the RAM parameter with new persistence flag value
        /// </summary>
        /// <param name="parameterId"></param>
        /// <param name="checkForPersistence"></param>
        private void UpdateRamParameterPersistenceProperty(string parameterId, bool checkForPersistence)
        {
            // Persisted follows the given flag, e.g. a modified or protected parameter is
            // persisted.
            SetPersistanceOfParameter(parameterId, checkForPersistence);
        }

        /// <summary>
        /// Update parameter factory value attribute.
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="forceUpdate">Force attribute update.</param>
        protected virtual void UpdateParameterFactoryValueAttribute(string sMnemo,
                                                                    IParameter parameter,
                                                                    struct_GP gp,
                                                                    bool forceUpdate)
        {
            // Copied when the interpreter call returns true or the update is forced; the active gp
            // also updates RAM, which must hold the mnemo.
            Int32 defaultValue = 0;
            if (gp.ps2Interpreter.GetNumericalParameterDefaultValue(sMnemo, out defaultValue) || forceUpdate)
            {
                IExtendedAttribute defaultValueAttribut = parameter.GetAttribute("FactoryValue");

                if (defaultValueAttribut != null)
                {
                    defaultValueAttribut.ChangeFrom(this, defaultValue);
                }

                if (gp.ConfId == ActiveGPId)
                {
                    IParameter ramConfigParameter = this.RAMConfiguration_dicoParamByMnemo[sMnemo];
                    IExtendedAttribute ramConfigDefaultValueAttribut = ramConfigParameter.GetAttribute("FactoryValue");
                    if (ramConfigDefaultValueAttribut != null)
                    {
                        ramConfigDefaultValueAttribut.ChangeFrom(this, defaultValue);
                    }
                }
            }
        }

        /// <summary>
        /// Update parameter unit label attribute.
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="forceUpdate">Force attribute update.</param>
        protected virtual void UpdateParameterUnitLabelAttribute(string sMnemo,
                                                                 IParameter parameter,
                                                                 struct_GP gp,
                                                                 bool forceUpdate)
        {
            // Unit labels follow the same rule as factory values, including the RAM mirror for the
            // active gp.
            string UnitId = string.Empty;

            if (gp.ps2Interpreter.getParameterUnitId(sMnemo, out UnitId) || forceUpdate)
            {
                IExtendedAttribute unitIdAttribut = parameter.GetAttribute("UnitLabel");

                if (unitIdAttribut != null)
                {
                    unitIdAttribut.ChangeFrom(this, UnitId);
                }

                if (gp.ConfId == ActiveGPId)
                {
                    IParameter ramConfigParameter = this.RAMConfiguration_dicoParamByMnemo[sMnemo];
                    IExtendedAttribute ramConfigUnitIdAttribut = ramConfigParameter.GetAttribute("UnitLabel");
                    if (ramConfigUnitIdAttribut != null)
                    {
                        ramConfigUnitIdAttribut.ChangeFrom(this, UnitId);
                    }
                }
            }
        }

        /// <summary>
        /// Update parameter number of decimal attribute.
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="forceUpdate">Force attribute update.</param>
        protected virtual void UpdateParameterNbDecimalAttribute(string sMnemo,
                                                                 IParameter parameter,
                                                                 struct_GP gp,
                                                                 bool forceUpdate)
        {
            // Decimal counts follow the same rule, including the RAM mirror for the active gp.
            uint NbOfDecimal = 0;

            if (gp.ps2Interpreter.GetParameterNumberOfDecimal(sMnemo, out NbOfDecimal) || forceUpdate)
            {
                IExtendedAttribute nbOfDecimalAttribut = parameter.GetAttribute("DecimalNb");

                if (nbOfDecimalAttribut != null)
                {
                    nbOfDecimalAttribut.ChangeFrom(this, NbOfDecimal);
                }

                if (gp.ConfId == ActiveGPId)
                {
                    IParameter ramConfigParameter = this.RAMConfiguration_dicoParamByMnemo[sMnemo];
                    IExtendedAttribute ramConfignbOfDecimalAttribut = ramConfigParameter.GetAttribute("DecimalNb");
                    if (ramConfignbOfDecimalAttribut != null)
                    {
                        ramConfignbOfDecimalAttribut.ChangeFrom(this, NbOfDecimal);
                    }
                }
            }
        }

        /// <summary>
        /// Update parameter min & max attributes.
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="forceUpdate">Force attributes update.</param>
        protected virtual bool UpdateSimpleParameterMinMaxValueAttribute(string sMnemo,
                                                                         IParameter parameter,
                                                                         struct_GP gp,
                                                                         bool forceUpdate, out StringBuilder rangeMinMax)
        {
            // The range string is built from whatever the interpreter returned, even when it
            // reports the values as not valid. Attributes are written only when both MinValue and
            // MaxValue exist; the RAM mirror also checks that the mnemo exists in RAM.
            int paramMin = 0;
            int paramMax = 0;

            bool valid = gp.ps2Interpreter.GetNumericalParameterMinMaxValue(sMnemo, out paramMin, out paramMax);
            rangeMinMax = _GetRangeFromMinMax(paramMin, paramMax);
            bool ret = valid || forceUpdate;
            if (ret)
            {
                IExtendedAttribute paramMinAttribut = parameter.GetAttribute("MinValue");
                IExtendedAttribute paramMaxAttribut = parameter.GetAttribute("MaxValue");

                if (paramMinAttribut != null && paramMaxAttribut != null)
                {
                    paramMinAttribut.ChangeFrom(this, paramMin);
                    paramMaxAttribut.ChangeFrom(this, paramMax);
                }

                if (gp.ConfId == ActiveGPId && RAMConfiguration_dicoParamByMnemo.ContainsKey(sMnemo))
                {
                    IParameter ramConfigParameter = this.RAMConfiguration_dicoParamByMnemo[sMnemo];
                    IExtendedAttribute ramConfigParamMinAttribut =
                        ramConfigParameter.GetAttribute("MinValue");
                    IExtendedAttribute ramConfigParamMaxAttribut =
                        ramConfigParameter.GetAttribute("MaxValue");

                    if (ramConfigParamMinAttribut != null && ramConfigParamMaxAttribut != null)
                    {
                        ramConfigParamMinAttribut.ChangeFrom(this, paramMin);
                        ramConfigParamMaxAttribut.ChangeFrom(this, paramMax);
                    }
                }
            }
            return ret;
        }

        private static StringBuilder _GetRangeFromMinMax(int min, int max)
        {
            // Example: min -10 and max 100 give "+[-10;100]".
            return new StringBuilder("+[").Append(min).Append(";").Append(max).Append("]");
        }

        private static StringBuilder _GetPossibleValuesRange(IEnumerable<string> codeList)
        {
            // Values are joined with '§'; e.g. "NO" and "YES" give "+{NO§YES}" and an empty list
            // gives "+{}".
            StringBuilder rangePossibleValues = new StringBuilder("+{");
            bool first = true;
            foreach (string displayedValue in codeList)
            {
                if (first)
                    first = false;
                else
                    rangePossibleValues.Append("§");
                rangePossibleValues.Append(displayedValue);
            }
            return rangePossibleValues.Append("}");
        }

        /// <summary>
        /// Update parameter possible values attribute.
        /// </summary>
        /// <param name="sMnemo">Parameter mnemo.</param>
        /// <param name="gp">PS2 gp.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="forceUpdate">Force attribut update.</param>
        protected virtual bool UpdateParameterPossibleValues(string sMnemo, IParameter parameter, struct_GP gp, bool forceUpdate, out StringBuilder rangePossibleValues)
        {

            // The range is built before the validity check, so the interpreter must return a
            // non-null dictionary even when invalid. The result is true when valid, else whatever
            // forceUpdate says.
            Dictionary<Int32, String> paramPossibleValues = null;
            bool valid = gp.ps2Interpreter.GetParameterPossibleValues(sMnemo, out paramPossibleValues);
            rangePossibleValues = _GetPossibleValuesRange(paramPossibleValues.Values);

            if (!valid)
            {
                return forceUpdate;
            }
            else
            {
                return true;
            }
        }

        #endregion

        #region consistencies management

        /// <summary>
        /// Enable consistency on original and backup parameters
        /// </summary>
        public bool EnableConsistency()
        {
            // Enables consistency in every interpreter under the lock and returns the result of
            // the last one iterated, or false with no gp; range checks on gp Value attributes are
            // then turned on outside the lock.
            bool toReturn = false;
            lock (PS2ParametersManagerBrickLocker)
            {
                foreach (struct_GP gp in this.dicoGpByConfId.Values)
                {
                    toReturn = gp.ps2Interpreter.EnableConsistency();
                }
            }
            foreach (struct_GP gp in this.dicoGpByConfId.Values)
            {
                foreach (KeyValuePair<string, IParameter> kvp in gp.dicoParamByMnemo)
                {
                    IParameter parameter = kvp.Value;

                    IAttribute attValue = parameter.GetAttribute(AttributeNames.Value);
                    if (attValue != null && attValue.Range!=null)
                        attValue.Range.CheckRangeEnabled = true;
                }
            }
            return toReturn;
        }
        /// <summary>
        /// Enable consistency on parameters for a specified configuration
        /// </summary>
        /// <param name="configurationId"></param>
        /// <returns></returns>
        protected bool EnableConsistency(eConfId configurationId)
        {
            // Throws KeyNotFoundException when the configuration has no gp.
            bool toReturn = false;
            lock (PS2ParametersManagerBrickLocker)
            {
                toReturn = dicoGpByConfId[configurationId].ps2Interpreter.EnableConsistency();
            }

            struct_GP gp = dicoGpByConfId[configurationId];

            foreach (KeyValuePair<string, IParameter> kvp in gp.dicoParamByMnemo)
            {
                IParameter parameter = kvp.Value;

                IAttribute attValue = parameter.GetAttribute(AttributeNames.Value);
                if (attValue != null && attValue.Range != null)
                    attValue.Range.CheckRangeEnabled = true;
            }

            return toReturn;
        }
        /// <summary>
        /// Disable consistency on original and backup parameters
        /// </summary>
        public bool DisableConsistency()
        {
            // Mirror of EnableConsistency: interpreter consistency and Value range checks are
            // turned off for every gp.
            bool toReturn = false;
            lock (PS2ParametersManagerBrickLocker)
            {
                foreach (struct_GP gp in this.dicoGpByConfId.Values)
                {
                    toReturn = gp.ps2Interpreter.DisableConsistency();
                }
            }
            foreach (struct_GP gp in this.dicoGpByConfId.Values)
            {
                foreach (KeyValuePair<string, IParameter> kvp in gp.dicoParamByMnemo)
                {
                    IParameter parameter = kvp.Value;

                    IAttribute attValue = parameter.GetAttribute(AttributeNames.Value);
                    if (attValue != null && attValue.Range != null)
                        attValue.Range.CheckRangeEnabled = false;
                }
            }
            return toReturn;
        }
        /// <summary>
        /// Disable consistency on parameters for a specified configuration
        /// </summary>
        /// <param name="configurationId"></param>
        /// <returns></returns>
        protected bool DisableConsistency(eConfId configurationId)
        {
            // Throws KeyNotFoundException when the configuration has no gp.
            bool toReturn = false;
            lock (PS2ParametersManagerBrickLocker)
            {
                toReturn = dicoGpByConfId[configurationId].ps2Interpreter.DisableConsistency();
            }
            struct_GP gp = dicoGpByConfId[configurationId];

            foreach (KeyValuePair<string, IParameter> kvp in gp.dicoParamByMnemo)
            {
                IParameter parameter = kvp.Value;

                IAttribute attValue = parameter.GetAttribute(AttributeNames.Value);
                if (attValue != null && attValue.Range != null)
                    attValue.Range.CheckRangeEnabled = false;
            }

            return toReturn;
        }
        #endregion
        /// <summary>
        /// retirve the correct gp according to the conf to wich the attribute belongs
        /// </summary>
        /// <param name="relatedAttribute"></param>
        /// <returns></returns>
        protected struct_GP GetGpFromAttribute(IAttribute relatedAttribute)
        {
            // Falls back to the active gp for configurations without a gp, such as RAM without its
            // own interpreter.
            struct_GP toReturn = new struct_GP();
            IParameter parameter = (IParameter)relatedAttribute.Parent;
            IConfiguration configuration = (IConfiguration)parameter.Parent;
            if (DicoGpByConfStrId.ContainsKey(configuration.Id))
            {
                toReturn = DicoGpByConfStrId[configuration.Id];
            }
            else
            {
                toReturn = ActiveGP;
            }
            return toReturn;
        }

        #region Ps2Interpreter library interface overrirde
        /// <summary>
        /// <see cref="IPs2Interpreter"/>
        /// </summary>
        public bool GetParameterSignedStatus(string sMnemo)
        {
            // Asks the active gp's interpreter.
            return ActiveGP.ps2Interpreter.GetParameterSignedStatus(sMnemo);
        }
        #endregion Ps2Interpreter library interface overrirde
        /// <summary>
        /// Gets the mnemo of a parameter.
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <returns>Mnemo</returns>
        public static string _GetMnemo(IElement parameter)
        {
            // The mnemo is the Mnemo attribute's text.
            return ((IParameter)parameter).GetAttribute("Mnemo").AsString();
        }

        /// <summary>
        /// Transforms real value of parameter to a readable value
        /// </summary>
        /// <param name="relatedAttribute">relatedAttribute</param>
        /// <returns></returns>
        public string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue)
        {
            // Converts only integer attributes and enumerable ones whose value is not already a
            // displayed value; the interpreter of the attribute's configuration does the
            // conversion. Any parse or interpreter exception returns the input unchanged. Example:
            // "3" is converted unless "3" is itself one of the displayed values.
            string toreturn = realValue;
            if (relatedAttribute is Int16Attribute || relatedAttribute is Int32Attribute
                || relatedAttribute is UInt16Attribute || relatedAttribute is UInt32Attribute ||
                (relatedAttribute is IEnumerableAttribute && IsConversionRequired(relatedAttribute as IEnumerableAttribute, toreturn)))
            {
                struct_GP gp = GetGpFromAttribute(relatedAttribute);
                IPs2Interpreter interpreter = gp.ps2Interpreter;
                string mnemo = Ps2ParametersManagerBrick._GetMnemo(relatedAttribute.Parent);
                try
                {
                    Int32 val = Convert.ToInt32(realValue, CultureInfo.InvariantCulture);
                    toreturn = interpreter.TransformRealValueToDisplayedValue(mnemo, val);
                }
                catch (System.Exception)
                {
                    toreturn = realValue;
                }
            }
            return toreturn;
        }

        /// <summary>
        /// Get numeric value for given enum displayed value
        /// You must use this method in pretreatment part only for enum values to avoid importing pmexceptions
        /// synchronously
        /// </summary>
        /// <param name="displayedValue">Displayed value</param>
        /// <param name="parameter">Enum parameter</param>
        /// <returns>Value/Code corresponding to the given displayed value of the specified parameter</returns>
        public int GetNumericValueForEnumCode(string displayedValue, IParameter parameter)
        {
            // Returns the first code whose displayed text equals the given value, using the
            // parameter id as mnemo; -1 when there is no match, the parent is not a configuration
            // or the gp has no interpreter.
            int val = -1;
            if (parameter.Parent is IConfiguration)
            {
                IConfiguration configuration = parameter.Parent as IConfiguration;
                struct_GP gp = new struct_GP();
                if (DicoGpByConfStrId.ContainsKey(configuration.Id))
                {
                    gp = DicoGpByConfStrId[configuration.Id];
                }
                else
                {
                    gp = ActiveGP;
                }
                if (gp.ps2Interpreter != null)
                {
                    Dictionary<Int32, String> paramPossibleValues = gp.ps2Interpreter.GetParameterPossibleValues(parameter.Id);
                    if (paramPossibleValues.ContainsValue(displayedValue))
                    {
                        foreach (KeyValuePair<Int32, String> pair in paramPossibleValues)
                        {
                            if (pair.Value == displayedValue)
                            {
                                val = pair.Key;
                                return val;
                            }
                        }

                    }
                }
            }
            return val;
        }
        /// <summary>
        /// Is Mixed type test
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <returns></returns>
        public bool IsMixedTypeParameter(string sMnemo)
        {
            // Asks the active gp's interpreter for the type.
            bool isMixedType = false;
            Ps2Interpreter.Parameter.enumType paramType = ActiveGP.ps2Interpreter.getParameterType(sMnemo);
            if (paramType == Parameter.enumType.enum_MIXED)
            {
                isMixedType = true;
            }
            return isMixedType;
        }

        /// <summary>
        /// Transforms a displayed value of a parameter in real value
        /// </summary>
        /// <param name="relatedAttribute">relatedAttribute</param>
        /// <param name="displayedValue">displayed value</param>
        /// <returns></returns>
        public string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue)
        {
            // Inverse of TransformRealValueToDisplayedValue with the same rules; the result uses
            // invariant culture.
            string toreturn = displayedValue;
            //Convert only when it is required [Converting is not required if the obtained displayedValue was through key (e.g. value attribute of CVMS_ParamLCD1 = ADV)]
            if (relatedAttribute is Int16Attribute || relatedAttribute is Int32Attribute
                || relatedAttribute is UInt16Attribute || relatedAttribute is UInt32Attribute ||
                (relatedAttribute is IEnumerableAttribute && IsConversionRequired(relatedAttribute as IEnumerableAttribute, displayedValue)))
            {
                struct_GP gp = GetGpFromAttribute(relatedAttribute);
                IPs2Interpreter interpreter = gp.ps2Interpreter;
                string mnemo = Ps2ParametersManagerBrick._GetMnemo(relatedAttribute.Parent);
                try
                {
                    int value = interpreter.TransformDisplayedValueToRealValue(mnemo, displayedValue);
                    toreturn = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                catch (System.Exception)
                {
                    toreturn = displayedValue;
                }
            }
            return toreturn;
        }
        //Checks whether the conversion is required: not required if the value is already one of the possible displayed values
        private bool IsConversionRequired(IEnumerableAttribute attribute, string valueToTest)
        {
            // False when the value already is one of the displayed values, or when listing them
            // throws.
            bool conversionRequired = true;
            try
            {
                IEnumerable<string> list = attribute.GetPossibleDisplayedValues();
                foreach (string item in list)
                {
                    if (item == valueToTest)
                    {
                        conversionRequired = false;// No need of Conversion
                        break;
                    }
                }
            }
            catch
            {
                conversionRequired = false;
            }
            return conversionRequired;
        }

        #region gestion conf courante
        /// <summary>
        /// Only stores the id; the getter returns RAM whenever a RAM gp exists, and nothing is
        /// copied.
        /// </summary>
        public bool SetActiveConfiguration(eConfId configurationId)
        {
            ActiveGPId = configurationId;
            return true;
        }
        public eConfId GetActiveConfiguration()
        {
            return ActiveGPId;
        }

        /// <summary>
        /// Switches the active configuration. Calls UpdateParameters() in case the conf isn't active.
        /// </summary>
        /// <param name="ConfID"></param>
        /// <returns></returns>
        public bool SwitchActiveConf(eConfId ConfID)
        {
            // Compares with ActiveGPId, which reads RAM whenever a RAM gp exists. On a change the
            // name is written to activeConfigurationAtt and the active gp is force-copied into the
            // model; the result is always true.
            bool toReturn = true;

            lock (PS2ParametersManagerBrickLocker)
            {
                //if the selected is not equal to the active one
                if (this.ActiveGPId != ConfID)
                {
                    this.ActiveGPId = ConfID;

                    //we set the active configuration ALSO via this atribute for the sake of synchronizing states via SynchronizeStates
                    if (activeConfigurationAtt != null)
                    {
                        activeConfigurationAtt.ChangeFromDisplayedString(this, this.ActiveGPName);
                    }

                    //Update API values. Update here (not a gp to pm update) because pm is already up to date.
                    UpdateParameters(true, true);
                }
            }
            return toReturn;
        }
        
        #endregion
        #region gestion gp courant et interface IPs2Interpreter
        /// <summary>
        /// Get active configuration gp.
        /// </summary>
        public struct_GP ActiveGP
        {
            // ActiveGPId already returns RAM when a RAM gp exists; with no gp for the id and no
            // RAM gp, the last indexer throws KeyNotFoundException.
            get
            {
                {
                    if (DicoGpByConfId.ContainsKey(ActiveGPId))
                    {
                        return DicoGpByConfId[ActiveGPId];
                    }
                    else
                    {
                        if (DicoGpByConfId.ContainsKey(eConfId.RAM))
                        {
                            return DicoGpByConfId[eConfId.RAM];
                        }
                        else
                        {
                            return DicoGpByConfId[ActiveGPId];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the inhibition of the attribute value changed event.
        /// </summary>
        public bool InhibateAttributeValueChanged
        {
            // Write-only switch for the flag that makes ParameterValueHasChanged skip pushing
            // values.
            set
            {
                bInhibateAttributeValueChangedEvent = value;
            }
        }

        /// <summary>
        /// Current active configuration GP Id.
        /// </summary>
        public eConfId ActiveGPId
        {
            // Whenever a RAM gp exists the stored id is overwritten with RAM on each read, so
            // SetActiveConfiguration(Conf1) is followed by GetActiveConfiguration returning RAM.
            get
            {
                if (dicoGpByConfId != null)
                {
                    if (dicoGpByConfId.ContainsKey(eConfId.RAM))
                    {
                        activeGPId = eConfId.RAM;
                    }
                }
                return activeGPId;
            }
            protected set
            {
                activeGPId = value;
            }
        }

        /// <summary>
        /// Gets Folder Of Active Configuration
        /// </summary>
        public string ActiveGPName
        {
            // Reads the stored field, not the getter; e.g. 3 gives "RAM".
            get
            {
                return _DEVICE_CONFIG[(int)this.activeGPId];
            }
        }

        /// <summary>
        /// Ps2 configuration ram descriptor with devices
        /// </summary>
        public bool IsMultiConf
        {
            get
            {
                return isMultiConf;
            }
            set
            {
                isMultiConf = value;
            }
        }

        /// <summary>
        /// Ps2 multimotoring descriptor with devices
        /// </summary>
        public bool IsMultiMotor
        {
            get
            {
                return isMultiMotor;
            }
        }
        /// <summary>
        /// Update the member variable that describes the multiconf state
        /// </summary>
        public void UpdateMultiConfState()
        {
            // Reads CNF1 and CNF2 directly from the active interpreter; CHM is read only when one
            // of them is nonzero. Example: CNF1 0 and CNF2 2 with CHM 1 sets both flags; CNF1 and
            // CNF2 both 0 clear both.
            lock (PS2ParametersManagerBrickLocker)
            {
                ushort cnf1Value = (ushort)this.ActiveGP.ps2Interpreter.GetParameterCurrentValueDirectGPRead(_CNF1_PARAMETER_NAME_STR);
                ushort cnf2Value = (ushort)this.ActiveGP.ps2Interpreter.GetParameterCurrentValueDirectGPRead(_CNF2_PARAMETER_NAME_STR);

                if (cnf1Value != 0 || cnf2Value != 0) //if it is multiconf
                {
                    ushort multimotorValue = (ushort)this.ActiveGP.ps2Interpreter.GetParameterCurrentValueDirectGPRead(_CHM_PARAMETER_NAME_STR);

                    //we set the multiconf flag
                    this.isMultiConf = true;

                    //we update the multimotor flag according to the value
                    if (multimotorValue != 0)
                    {
                        this.isMultiMotor = true;
                    }
                    else
                    {
                        this.isMultiMotor = false;
                    }
                }
                else//if it is not a multiconf, both flags are set to false, no need for 2 more gp reads.
                {
                    this.isMultiConf = false;
                    this.isMultiMotor = false;
                }
            }
        }

        /// <summary>
        /// Checks multi conf state and switches active gp configuration   
        /// </summary>
        /// <param name="configurationId">New candidate conf id if the device is multi conf, it will be conf id if the device isn't multiconf</param>
        /// <returns></returns>
        public bool UpdateMultiConfStateAndSwitchActiveConf(eConfId configurationId)
        {
            // Without multi configuration the candidate is replaced by Conf0 before switching.
            bool toReturn = true;

            lock (PS2ParametersManagerBrickLocker)
            {
                this.UpdateMultiConfState();
                if (this.isMultiConf == false)
                {
                    configurationId = eConfId.Conf0;
                }
                toReturn = this.SwitchActiveConf(configurationId);
            }
            return toReturn;
        }
        
        /// <summary>
        /// Conf gp dictionary list.
        /// </summary>
        public Dictionary<string, struct_GP> DicoGpByConfStrId
        {
            get
            {
                return dicoGpByConfStrId;
            }
        }

        /// <summary>
        /// Conf gp dictionary list.
        /// </summary>
        public Dictionary<eConfId, struct_GP> DicoGpByConfId
        {
            get
            {
                return dicoGpByConfId;
            }
        }
        /// <summary>
        /// if the inputpath indicates the active conf, we convert it to ram config and *given the fact it is a devive parameter* on the RAM conf. if not we don't convert it.
        /// </summary>
        /// <param name="inputPath"></param>
        /// <returns></returns>
        public string convertConfPathToRAMPathOnlyIfConfIsActive(string inputPath)
        {
            // Rewrites "CFG#ConfN" to "CFG#RAM" only when ConfN is the active configuration.
            // Example: with Conf1 active, "...|CFG#Conf1|PRM#X|ATB#Value" becomes
            // "...|CFG#RAM|PRM#X|ATB#Value". When the active id is RAM no name matches and the
            // path is returned unchanged.
            string toReturn = inputPath;
            
            //We check if the path given in parameter can be converted to RAM_CONF path
            for (eConfId confId = eConfId.Conf0; confId<=eConfId.Conf2; confId ++)
            {
                uint index = (uint)confId;
                if (confId == ActiveGPId 
                    && inputPath.Contains(_CONFIG_ATTRIBUTE_ID + _DEVICE_CONFIG[index]))
                {
                    toReturn = inputPath.Replace(_CONFIG_ATTRIBUTE_ID + _DEVICE_CONFIG[index],_CONFIG_ATTRIBUTE_ID + _RAM_CONFIG);
                    break;
                }
            }
            return toReturn;
        }
        /// <summary>
        /// gets the corresponding parameter in the RAM config. 
        /// </summary>
        /// <param name="configurationParameter"></param>
        /// <returns></returns>
        public IParameter getRamParameterFromConfigurationParameter(IParameter configurationParameter)
        {
            // A RAM parameter is returned as is; a Conf0..Conf2 parameter maps to the RAM
            // parameter with the same id in the same model; anything else gives null.
            IParameter retreivedParameterInRamConfig = null;
            if (configurationParameter != null)
            {
                IConfiguration configParent = configurationParameter.Parent as IConfiguration;

                if (configParent != null)
                {
                    if (configParent.Id == _RAM_CONFIG)
                    {
                        retreivedParameterInRamConfig = configurationParameter;
                    }
                    else
                    {
                        bool isDeviceConfigParam = Array.IndexOf(_DEVICE_CONFIG, configParent.Id) != _ArrayNotFoundReturnValue;
                        if (isDeviceConfigParam)
                        {
                            IModel model = configurationParameter.Parent.Parent as IModel;
                            if (model != null)
                            {
                                IConfiguration ramConfig = model.GetConfiguration(_RAM_CONFIG);
                                if (ramConfig != null)
                                {
                                    retreivedParameterInRamConfig = ramConfig.GetParameter(configurationParameter.Id);
                                }
                            }
                        }
                    }
                }
            }
            return retreivedParameterInRamConfig;
        }

        /// <summary>
        /// Returns Active Config ID for a given GP conf ID
        /// This method is useful to read/write parameters of GP's
        /// Even if the value is retreived from active configuration , the default gp (conf0) should be taken if the value does not exist in the active gp
        /// </summary>
        /// <param name="gpConfId"></param>
        /// <returns></returns>
        public string GetActiveConfID(eConfId gpConfId)
        {
            // Maps the enum to the configuration name, with Conf0 for any other value.
            string confId = _DEVICE_CONFIG[(int)eConfId.Conf0];

            switch (gpConfId)
            {
                case eConfId.RAM:
                    confId = _RAM_CONFIG;
                    break;
                case eConfId.Conf0:
                    confId = _DEVICE_CONFIG[(int)eConfId.Conf0];
                    break;

                case eConfId.Conf1:
                    confId = _DEVICE_CONFIG[(int)eConfId.Conf1];
                    break;
                case eConfId.Conf2:
                    confId = _DEVICE_CONFIG[(int)eConfId.Conf2];
                    break;

            }

            return confId;
        }
        /// <summary>
        /// Update the RAM configuration from Active Gp configuration Synchronously
        /// </summary>
        public void UpdateOperateSettingsRAMParameter()
        {
            // For each parameter of OperateSettingParameters, copies the value of the same
            // parameter id from the active configuration. Enum-based types and mixed attributes
            // are copied as objects, others as strings. The active configuration must contain
            // every parameter of the group.
            List<IParameter> operateSettingRAMParameters =
                deviceModel.GetGroup("OperateSettingParameters").GetParameters() as List<IParameter>;
   
            string driveActiveConfID = GetActiveConfID(this.ActiveGP.ConfId);
            foreach (IParameter operateRAMParameter in operateSettingRAMParameters)
            {
                IAttribute operateRAMAttribute = operateRAMParameter.GetAttribute("Value");
                IAttribute operateActiveConfigParameterAttribute = deviceModel.GetConfiguration(driveActiveConfID).GetParameter(operateRAMParameter.Id).GetAttribute("Value");
                IDataType rType = operateRAMAttribute.DataType;
                if (rType != null)
                {
                    if (rType.GetType().BaseType.Name.StartsWith("Enum") || (operateRAMAttribute is UInt16MixedAttribute) || (operateRAMAttribute is Int16MixedAttribute))
                        operateRAMAttribute.ChangeFrom(this, operateActiveConfigParameterAttribute.AsObject());
                    else
                        operateRAMAttribute.ChangeFrom(this, operateActiveConfigParameterAttribute.AsString());
                }
            }
        }
        /// <summary>
        /// Update the active gp configuration Synchronously with parameter value of RAM Configuration
        /// </summary>
        public void UpdateRAMParameterValuesToActiveGp(string driveActiveConfID)
        {
            // Reverse of UpdateOperateSettingsRAMParameter, writing into the named configuration.
            List<IParameter> operateSettingRAMParameters =
                deviceModel.GetGroup("OperateSettingParameters").GetParameters() as List<IParameter>;
            foreach (IParameter operateRAMParameter in operateSettingRAMParameters)
            {
                IAttribute operateRAMAttribute  = operateRAMParameter.GetAttribute("Value");
                IAttribute operateActiveConfigParameterAttribute = deviceModel.GetConfiguration(driveActiveConfID).GetParameter(operateRAMParameter.Id).GetAttribute("Value");
                IDataType rType = operateRAMAttribute.DataType;
                if (rType != null)
                {
                    if (rType.GetType().BaseType.Name.StartsWith("Enum") || (operateRAMAttribute is UInt16MixedAttribute) || (operateRAMAttribute is Int16MixedAttribute))
                        operateActiveConfigParameterAttribute.ChangeFrom(this, operateRAMAttribute.AsObject());
                    else
                        operateActiveConfigParameterAttribute.ChangeFrom(this, operateRAMAttribute.AsString());
                }
            }
        }
        /// <summary>
        /// Changes the active configuration if the mnemo is CNFS with a valid value.
        /// </summary>
        public bool ifCNFSValueThenChangeActiveConf(String sMnemo, int iValue)
        {
            // Only CNFS values 1 to 3 are handled; value minus one picks the configuration, e.g. 2
            // selects Conf1. A different selection stores it, may show the warning and refreshes
            // RAM from the active gp. Any valid CNFS returns true, even without a change.
            bool toReturn = false;

            if (sMnemo == _CNFS_PARAMETER_NAME_STR &&
                (iValue - 1) >= (int)eConfId.Conf0 && (iValue - 1) <= (int)eConfId.Conf2)
            {
                //If the value of CNFS is Ok
                eConfId newActiveGpId = (eConfId)(iValue - 1);

                //if CNFS value is a pretended change of the active conf
                if (newActiveGpId != ActiveGPId)
                {
                    ActiveGPId = newActiveGpId;

                    //after a conf change by refresh button, if the active conf is not RAM, 
                    //then the user is informed in the HMI that s/he has to exit offline mode so that the device conf will be updated to the new rack
                    //Display Warning prior to writing the configuration in the device
                    if (ActiveGPId != eConfId.RAM)
                    {
                        DisplayConfigurationChangeWarning();
                    }

                    UpdateRAMConfigurationFromActiveConf();
                }
                toReturn = true;
            }
            return toReturn;
        }

        /// <summary>
        /// Update the RAM configuration Synchronously with parameter value of active gp configuration
        /// </summary>
        private void UpdateRAMConfigurationFromActiveConf()
        {
                // Every RAM parameter that also exists in the active configuration and is not
                // common is force-copied from the active gp, using the parameter id as mnemo.
                List<IParameter> ramParameters = ramConfiguration.GetParameters() as List<IParameter>;
                string driveActiveConfID = GetActiveConfID(this.ActiveGP.ConfId);

                //Common parameters must not be updated
                foreach (IParameter ramParameter in ramParameters)
                {
                    IParameter activeParam =
                        deviceModel.GetConfiguration(driveActiveConfID).GetParameter(ramParameter.Id);
                    if (activeParam != null && !IsItACommonParameter(ramParameter.Id))
                    {
                        UpdateParameter(ramParameter.Id, ActiveGP, true);
                    }
                }
        }
        /// <summary>
        /// Method to set a value of a mnemo to all gps and pm
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <param name="iValue"></param>
        /// <returns></returns>
        protected bool SetParameterToAllConf(string sMnemo, int iValue, bool updateAllParameters)
        {
            // Writes the value into every interpreter except the one being copied into the model,
            // and into its Value attribute unless listed in ReadOnlyParameters. The result is the
            // AND of the interpreter returns; each gp must index the mnemo.
            bool toReturn = true;

            eConfId? confDontUpdate = null;
            if (this.isUpdatingFromGpToPm)
            {
                confDontUpdate = this.DicoGpByConfId[this.configurationIdUpdatingFromGpToPm].ConfId;
            }

            foreach (struct_GP gp in dicoGpByConfId.Values)
            {
                bool set = true;

                if (confDontUpdate != null)
                {
                    if (confDontUpdate == gp.ConfId)
                    {
                        set = false;
                    }
                }

                if (set)
                {
                    toReturn &= gp.ps2Interpreter.SetParameterCurrentValue(sMnemo, iValue);
                    IAttribute valAtt=gp.dicoParamByMnemo[sMnemo].GetAttribute(AttributeNames.Value);
                    if (!ReadOnlyParameters.Contains(sMnemo) &&
                        valAtt!=null)
                        valAtt.ChangeFrom(this, iValue);
                }
            }
            return toReturn;
        }
               
        /// <summary>
        /// Tests whether a paramter is common is to ALL gps(note that this is different from testing whether the parameter has a singlevalueaccrossconf value in the sox)
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <returns></returns>
        protected bool IsItACommonParameter(String sMnemo)
        {
            // Refreshes the multi configuration flags first. KEY, COD and COD2 are always common
            // and SMIL and SMAL never; other mnemos are decided by the EEPROMGpZoneValue of the
            // active gp's parameter. A mnemo missing there, or without the attribute, is not
            // common.
            bool toReturn = false;
            UpdateMultiConfState();

            //Common extra parameter
            if (Array.IndexOf(_ExtraConfigurationCommonParametersId, sMnemo) != _ArrayNotFoundReturnValue)
            {
                toReturn = true;
                return toReturn;
            }

            if (ExcludeCommonParam.Contains(sMnemo))
            {
                toReturn = false;
                return toReturn;
            }

            IParameter parameter = null;
            if (ActiveGP.dicoParamByMnemo.TryGetValue(sMnemo, out parameter))
            {
                IExtendedAttribute EEPROMGpZone = parameter.GetAttribute("EEPROMGpZoneValue");

                if (EEPROMGpZone != null)
                {
                    // The attribute object must box a ushort for this cast to succeed.
                    ushort EEPROMGpZoneCode = (ushort)EEPROMGpZone.AsObject();
                    Ps2Interpreter.Parameter.enumEEPROMGPZoneType EEPROMGpZoneType =
                        ((Ps2Interpreter.Parameter.enumEEPROMGPZoneType)(EEPROMGpZoneCode));

                    switch (EEPROMGpZoneType)
                    {

                        // Per-configuration zones are never common.
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_CONFIG0:
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_CONFIG1:
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_CONFIG2:
                            {
                                toReturn = false;
                                break;
                            }
                        // COM zones are common only with multi configuration and without multi
                        // motor.
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_COM1:
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_COM2:
                            {
                                if ((!IsMultiMotor) && (IsMultiConf))
                                {
                                    toReturn = true;
                                }
                                else
                                {
                                    toReturn = false;
                                }
                                break;
                            }
                        // The listed zones and any unlisted zone are common.
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_CONFIG0_NUM_CNF0:
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_CONFIG1_ACCESS:
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_CONFIG1_NUM_CNF0:
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_CONFIG2_ACCESS:
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_CONFIG2_NUM_CNF0:
                        case Parameter.enumEEPROMGPZoneType.enumEEPROMGPZoneType_ZONE_COM_NUM_CNF0:
                        default:
                            {
                                toReturn = true;
                                break;
                            }

                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Method to set a value of a mnemo to all concerned gps and pm
        /// When updateAllParameters is false, we do actualizations for OFF_Line side only as the parameter is concerned by MPA switching action only
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <param name="iValue"></param>
        /// <returns></returns>
        protected bool SetParameterToAllConfIfItIsACommonParameter(String sMnemo, int iValue, struct_GP gp, bool updateAllParameters)
        {
            // Checks CNFS first, which may switch the active configuration. During a gp-to-model
            // copy the gp being copied is left out. A common parameter is spread to every gp only
            // when it changed in the active gp; otherwise nothing is written and true is returned.
            // A non-common parameter goes only into its own gp.
            bool toReturn = true;


            // Runs for every mnemo; only CNFS with a valid value does anything.
            this.ifCNFSValueThenChangeActiveConf(sMnemo, iValue);
            this.UpdateMultiConfState();

            eConfId? confDontUpdate = null;
            if (this.isUpdatingFromGpToPm)
            {
                // This means to common parameters will be synchro with gps from pm
                updateAllParameters = false;
                // The gp being copied into the model already holds this value.
                confDontUpdate = this.DicoGpByConfId[this.configurationIdUpdatingFromGpToPm].ConfId;
            }

            if (IsItACommonParameter(sMnemo))
            {
                if (gp.ConfId == ActiveGPId)
                {
                    toReturn = SetParameterToAllConf(sMnemo, iValue, updateAllParameters);
                }
            }
            else
            {
                if (gp.ConfId != confDontUpdate || confDontUpdate == null)
                {
                    toReturn = gp.ps2Interpreter.SetParameterCurrentValue(sMnemo, iValue);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Copies the common parameters of the active gp to the other gps
        /// </summary>
        public void UpdateCommonParameters()
        {
            // Copies common values from the active gp's Value attributes into the other
            // interpreters only, without touching the model; multi configuration state is re-read
            // for each attribute.
            int iValue = 0;
            foreach (struct_GP gp in this.DicoGpByConfId.Values)
            {
                //We just update the non active Gp's (note that the updates are bilateral (gp to pm) and (pm_to_gp) and we do not want the gp to receive too many updates.
                //...already updates which are going to be gotten with the GpToPmUpdate (the same applies to pm, it already receives updates from gp with GPToPmUpdate)
                if (gp.ConfId != this.ActiveGP.ConfId)
                {
                    //we do not want to call  update method from common parameters in order to avoid infinite loops
                    foreach (KeyValuePair<IAttribute, string> kvPair in this.ActiveGP.dicoParamMnemoByAttValue)
                    {
                        IAttribute attribute = kvPair.Key;
                        if (this.IsItACommonParameter(kvPair.Value) && attribute != null)
                        {
                            iValue = GetParameterValue(kvPair.Value, attribute, this.ActiveGP);
                            gp.ps2Interpreter.SetParameterCurrentValue(kvPair.Value, iValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method is called to copy a configuration to another one
        /// </summary>
        /// <param name="sourceConfiguration"></param>
        /// <param name="targetConfiguration"></param>
        /// <returns></returns>
        public bool CopyConfigurationValues(eConfId sourceConfiguration, eConfId targetConfiguration)
        {
            // Copies source Value attributes into the target configuration when both have gps and
            // differ; otherwise returns true without change. The target's consistency is off
            // during the copy, and afterwards the target gp is force-copied into the model. Any
            // source mnemo missing in the target, or a missing attribute, makes the result false
            // while the rest is still copied.
            bool toReturn = true;

            if (sourceConfiguration != targetConfiguration)
            {
                bool sourceConfExists = this.DicoGpByConfId.ContainsKey(sourceConfiguration);
                bool targetConfExists = this.DicoGpByConfId.ContainsKey(targetConfiguration);

                if (sourceConfExists)
                {
                    if (targetConfExists)
                    {
                        struct_GP sourceGp = this.DicoGpByConfId[sourceConfiguration];
                        struct_GP targetGp = this.DicoGpByConfId[targetConfiguration];

                        // Writes use this sender so ParameterValueHasChanged can read its
                        // InhibateGPUpdate and ConfId.
                        GPInhibateGPUpdate gPInhibateGPUpdate = new GPInhibateGPUpdate();

                        //we first disable the consistency for the consistency to be disabled at a gp level
                        //this way, we don't have to wonder about the setdatset modified value at each such action later
                        {
                            // Consistency stays off while values arrive in an arbitrary order.
                            this.DisableConsistency(targetConfiguration);

                            //we set the values in the target gp
                            foreach (KeyValuePair<IAttribute, string> kvPair in sourceGp.dicoParamMnemoByAttValue)
                            {
                                IAttribute sourceAttribute = kvPair.Key;
                                if (sourceAttribute != null)
                                {
                                    {
                                        bool containsParamMnemo = targetGp.dicoParamByMnemo.ContainsKey(kvPair.Value);

                                        if (containsParamMnemo)
                                        {
                                            IParameter targetParameter = targetGp.dicoParamByMnemo[kvPair.Value];
                                            if(targetParameter != null)
                                            {
                                                IExtendedAttribute targetMnemoAttribute = targetParameter.GetAttribute(AttributeNames.Value);
                                                if (targetMnemoAttribute != null)
                                                {
                                                    targetMnemoAttribute.ChangeFrom(gPInhibateGPUpdate,
                                                        sourceAttribute.AsObject());
                                                }
                                                else
                                                {
                                                    toReturn = false;
                                                }
                                            }
                                            else
                                            {
                                                toReturn = false;
                                            }
                                        }
                                        else
                                        {
                                            toReturn = false;
                                        }
                                    }
                                }
                                else
                                {
                                    toReturn = false;
                                }
                            }
                        }
                        // Re-enabled before the forced copy so ranges are checked again.
                        this.EnableConsistency(targetConfiguration);

                        this.UpdateParameters(targetGp, true);
                    }
                }
            }

            return toReturn;
        }
        /// <summary>
        /// Takes the brick lock also used internally; it is re-entrant and must be released by
        /// ReleaseWritingAccess on the same thread.
        /// </summary>
        public void GetWritingAccess()
        {
            System.Threading.Monitor.Enter(PS2ParametersManagerBrickLocker);
        }
        /// <summary>
        /// Waits up to timeToWait milliseconds; false means the lock was not taken and must not be
        /// released.
        /// </summary>
        public bool GetWritingAccess(int timeToWait)
        {
            return System.Threading.Monitor.TryEnter(PS2ParametersManagerBrickLocker, timeToWait);
        }
        /// <summary>
        /// Releases one level of the lock taken by GetWritingAccess.
        /// </summary>
        public void ReleaseWritingAccess()
        {
            System.Threading.Monitor.Exit(PS2ParametersManagerBrickLocker);
        }
        #endregion

        /// <summary>
        /// Method used to access the safeties type of parameters
        /// 1 – Parameters that can be modified while the drive motor is running
        /// 2 – Parameters that can only be modified when the drive motor is stopped
        /// 3 – Parameters that can only be modified when the drive motor is stopped,
        /// and whose values are stored in non-volatile memory
        /// 4 – Command parameters that can be modified while the drive motor is running
        /// 5 – Parameters associated with the product identification characteristics
        /// </summary>
        /// <param name="mnemo"></param>
        /// <returns></returns>
        public int GetSafetyType(string mnemo)
        {
            // Reads from the active gp's interpreter, so the same mnemo may differ when another
            // configuration becomes active.
            return (int)ActiveGP.ps2Interpreter.getParameterSafetyType(mnemo);
        }

        private void NotifyToFDTOnParameterChanged()
        {
            // Sent only outside backup loading and pretreatments.
            const string onParameterChangedRoot = @"<OnParameterChanged/>";
            if((!isLoadingBackup) && (!isInPretreatmentsMode))
            {
                kernel.ServicesManager.NotifyEvent("OnParameterChanged", onParameterChangedRoot);
            }
        }
        /// <summary>
        /// Writes the active set number, then for each of AD01..AD15 copies the matching switching
        /// value into its target. Example: Set2 and AD07 use S207. With None the number 0 is
        /// written and nothing is copied.
        /// </summary>
        private void ActivateParameterSet()
        {
            var activeParameterSet = this.GetActiveParameterSet();
            this.activeParameterSetAttribute.ChangeFrom(this, (ushort)activeParameterSet);
            foreach (string adxxParameterId in this.adxxParameterIds)
            {
                // The number comes from the first run of digits in the id.
                int parameterNumber = GetParameterControlNumber(adxxParameterId);
                if (activeParameterSet != ParameterSet.None)
                {
                    string sxyzParameterId = BuildSxyzParameterId(activeParameterSet, parameterNumber);
                    this.UpdateSwitchingParameterOnValueChange(adxxParameterId, sxyzParameterId);
                }
            }
        }

        private ParameterSet GetActiveParameterSet()
        {
            // Not synchronized gives None. An active and assigned CHA2 gives Set3; otherwise an
            // assigned CHA1 gives Set2 when active and Set1 when not; an unassigned CHA1 gives
            // None.
            ParameterSet parameterSet = ParameterSet.None;
            bool cha1Active = IsChannelActive(cha1Attribute);
            bool cha2Active = IsChannelActive(cha2Attribute);
            bool cha1Assigned = IsChannelAssigned(cha1Attribute);
            bool cha2Assigned = IsChannelAssigned(cha2Attribute);
            bool synchronized = (synchronizationAtt != null) && (string.Equals(synchronizationAtt.AsString(), SynchronizedYes));
            if (synchronized)
            {
                if (cha2Active && cha2Assigned)
                {
                    parameterSet = ParameterSet.Set3;
                }
                else
                {
                    if (cha1Assigned)
                    {
                        parameterSet = cha1Active ? ParameterSet.Set2 : ParameterSet.Set1;
                    }
                }
            }
            return parameterSet;
        }

        /// <summary>
        /// The RAM value of ADxx is a Modbus address mapped to a target parameter id. The Sxyz RAM
        /// value is turned into display text, through the "&lt;id&gt;_SwitchingParameter" helper
        /// when it exists or directly otherwise, then written to the target in the active
        /// configuration. Nothing happens if any lookup or parse fails.
        /// </summary>
        private void UpdateSwitchingParameterOnValueChange(string adxxParameterId, string sxyzParameterId)
        {
            if (!string.IsNullOrEmpty(adxxParameterId) && !string.IsNullOrEmpty(sxyzParameterId))
            {
                
                IAttribute adxxAttribute;
                if ((adxxAttribute = GetAttributeOfParameterFromRAM(adxxParameterId, AttributeNames.Value)) != null)
                {
                    IAttribute sxyzAttribute;
                    IAttribute sxyzAttributeInActiveConf;
                    int modbusAddress;
                    string modbusAddressParameter;
                    // Each step of this chain must succeed: Sxyz present, ADxx parsing as an
                    // integer, the address being mapped and the target existing.
                    if (   (sxyzAttributeInActiveConf = GetAttributeOfParameterFromRAM(sxyzParameterId, AttributeNames.Value)) != null
                        && int.TryParse(adxxAttribute.AsObject().ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out modbusAddress)
                        && modbusAddressParameterId.TryGetValue(modbusAddress, out modbusAddressParameter)
                        && (sxyzAttribute = GetAttributeOfParameterFromActiveConf(modbusAddressParameter, AttributeNames.Value)) != null)
                    {
                        object sxyzValue = sxyzAttributeInActiveConf.AsObject();
                        object[] executeServiceResult = null;
                        bool switchingParameterRawValueAttributeFound = false;
                        
                        if (switchingConfiguration != null)
                        {
                            IParameter parameterSwitchingParameter;
                            if ((parameterSwitchingParameter = switchingConfiguration.GetParameter(modbusAddressParameter + SwitchingParameterSuffix)) != null)
                            {
                                IExtendedAttribute switchingParameterRawValueAttribute = parameterSwitchingParameter.GetAttribute(AttributeNames.Value);
                                if (switchingParameterRawValueAttribute != null)
                                {
                                    switchingParameterRawValueAttributeFound = true;
                                    int rawValue;
                                    if (int.TryParse(sxyzValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out rawValue))
                                    {
                                        // Int16 mixed targets take a short raw value; others take
                                        // an int.
                                        if (sxyzAttribute is Int16MixedAttribute)
                                        {
                                            switchingParameterRawValueAttribute.ChangeFrom(this, (short)rawValue);
                                        }
                                        else
                                        {
                                            switchingParameterRawValueAttribute.ChangeFrom(this, rawValue);
                                        }
                                        // The helper's displayed value is what gets converted for
                                        // the target.
                                        sxyzValue = switchingParameterRawValueAttribute.AsDisplayedValue();
                                        executeServiceResult = kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.ConvertValue, sxyzAttribute, sxyzValue.ToString());
                                    }
                                }
                            }
                        }

                        // Without a helper parameter the raw Sxyz value is converted directly.
                        if (!switchingParameterRawValueAttributeFound)
                        {
                            executeServiceResult = kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.ConvertValue, sxyzAttribute, sxyzValue.ToString());
                        }

                        // Only a non-empty result with a non-null first element is written.
                        if (executeServiceResult != null && executeServiceResult.Length > 0 && executeServiceResult[0] != null)
                        {
                            string displayValue = executeServiceResult[0].ToString();
                            WriteEditModeValue(modbusAddressParameter, displayValue);
                        }
                    }
                }
            }
        }

        private void WriteEditModeValue(string parameterId, string displayValue)
        {
            // Strips any unit, writes the display text through the parameters manager service,
            // then reads the current value back. While the command link is connected, editing is
            // set first and cleared after the write; if already editing while synchronized, it is
            // cleared and set again.
            bool commandActive = commandActiveAttribute != null && commandActiveAttribute.AsBoolean();
            if (!string.IsNullOrEmpty(parameterId))
            {
                IAttribute valueAttribute;
                if ((valueAttribute = GetAttributeOfParameterFromActiveConf(parameterId, AttributeNames.Value)) != null)
                {
                    // Example: "50.0 Hz" gives "50.0".
                    string toWriteValue = GetValueWithoutUnit(displayValue);
                    bool synchronized = (synchronizationAtt != null) && (string.Equals(synchronizationAtt.AsString(), SynchronizedYes));
                    IAttribute editingAttribute = GetAttributeOfParameterFromActiveConf(parameterId, AttributeNames.Editing);
                    if (commandActive && editingAttribute != null)
                    {
                        if (synchronized && editingAttribute.AsBoolean())
                        {
                            editingAttribute.ChangeFrom(this, false);
                            editingAttribute.ChangeFrom(this, true);
                        }

                        if (!editingAttribute.AsBoolean())
                        {
                            editingAttribute.ChangeFrom(this, true);
                        }
                    }

                    kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.WriteDisplayedValue, valueAttribute, toWriteValue);
                    kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.GetCurrentValue, valueAttribute);
                    
                    if (commandActive && editingAttribute != null)
                    {
                        editingAttribute.ChangeFrom(this, false);
                    }
                }
            }
        }

        private static string GetValueWithoutUnit(string numericText)
        {
            // Null or empty text gives an empty string.
            if (string.IsNullOrEmpty(numericText))
            {
                return string.Empty;
            }

            string toReturn = string.Empty;
            string[] splitNumberWithUnit = numericText.Split(' ');
            if (splitNumberWithUnit.Length > 0)
            {
                toReturn = splitNumberWithUnit[0];
            }

            return toReturn;
        }

        /// <summary>
        /// Takes the first run of digits: "AD07" gives 7, and no digits give 0.
        /// </summary>
        private static int GetParameterControlNumber(string parameterName)
        {
            Regex indexRegex = new Regex(@"(?<Index>\d+)", RegexOptions.Compiled);
            string parameterControlNumber = indexRegex.Match(parameterName).Groups["Index"].Value;
            int controlNumber = 0;

            int.TryParse(parameterControlNumber, NumberStyles.Integer, CultureInfo.CurrentCulture, out controlNumber);

            return controlNumber;
        }

        /// <summary>
        /// Example: Set1 and 7 give "S107".
        /// </summary>
        private static string BuildSxyzParameterId(ParameterSet parameterSet, int parameterNumber)
        {
            return string.Format("S{0}{1}", (int)parameterSet, parameterNumber.ToString("d2", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// True only while the motor runs and both raw values parse, when FRH is at or above the
        /// threshold. Example: FRH raw 500 and threshold raw 450 give true.
        /// </summary>
        private bool FrequencyThresholdExceeded(IAttribute frequencyThresholdAttribute)
        {
            bool isFrequencyThresholdExceeded = false;
            // Raw values come from the ConvertValueToRaw service applied to the displayed texts.
            string frh = GetRawValueFromDisplayedValue(frhAttribute.AsDisplayedValue(), ((IParameter)frhAttribute.Parent).Id);
            string frequencyThreshold = GetRawValueFromDisplayedValue(frequencyThresholdAttribute.AsDisplayedValue(), ((IParameter)frequencyThresholdAttribute.Parent).Id);
            int frhIntegerValue;
            int frequencyThresholdIntegerValue;
            if (   motorRunningAtt != null
                && motorRunningAtt.AsBoolean()
                && int.TryParse(frh, NumberStyles.Integer, CultureInfo.InvariantCulture, out frhIntegerValue)
                && int.TryParse(frequencyThreshold, NumberStyles.Integer, CultureInfo.InvariantCulture, out frequencyThresholdIntegerValue)
            )
            {
                isFrequencyThresholdExceeded = frhIntegerValue >= frequencyThresholdIntegerValue;
            }
            return isFrequencyThresholdExceeded;
        }

        /// <summary>
        /// FTA uses FTD as threshold and F2A uses F2D; other codes are inactive.
        /// </summary>
        private bool IsFRHActive(string code)
        {
            bool isActive = false;
            switch (code)
            {
                case "FTA":
                    isActive = FrequencyThresholdExceeded(ftdAttribute);
                    break;
                case "F2A":
                    isActive = FrequencyThresholdExceeded(f2dAttribute);
                    break;
            }
            return isActive;
        }

        /// <summary>
        /// LIn uses bit n-1 of the input register.
        /// </summary>
        private bool IsLIActive(string liName)
        {
            return IsLIRegisterBitActive(liName, il1rAttribute.AsString());
        }

        /// <summary>
        /// Each command code prefix maps to its own command register.
        /// </summary>
        private bool IsCMDActive(string cmdName)
        {
            return IsCommandRegisterBitActive("CD", cmdName, cmdAttribute.AsString());
        }

        private bool IsCMD1Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C1", cmdName, cmd1Attribute.AsString());
        }

        private bool IsCMD2Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C2", cmdName, cmd2Attribute.AsString());
        }

        private bool IsCMD3Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C3", cmdName, cmd3Attribute.AsString());
        }

        private bool IsCMD4Active(string cmdName)
        {
            return IsCommandRegisterBitActive("C4", cmdName, cmd4Attribute.AsString());
        }

        /// <summary>
        /// Only the code "NO" means unassigned; an empty code, as for a non-enumerable attribute,
        /// counts as assigned.
        /// </summary>
        private bool IsChannelAssigned(IAttribute channelAttribute)
        {
            string channelDisplayedValue = channelAttribute.AsDisplayedValue();
            string channelCode = GetCodeOfEnumeration(channelAttribute.Parent.Id, channelDisplayedValue);
            return !string.Equals(channelCode, "NO");
        }

        /// <summary>
        /// Picks the register or threshold test by code prefix; codes matching none of them are
        /// inactive.
        /// </summary>
        private bool IsChannelActive(IAttribute channelAttribute)
        {
            string channelDisplayedValue = channelAttribute.AsDisplayedValue();
            string channelCode = GetCodeOfEnumeration(channelAttribute.Parent.Id, channelDisplayedValue);
            bool isActive = false;
            if (channelCode.StartsWith("LI", StringComparison.OrdinalIgnoreCase))
            {
                isActive = IsLIActive(channelCode);
            }
            else if (channelCode.StartsWith("CD", StringComparison.OrdinalIgnoreCase))
            {
                isActive = IsCMDActive(channelCode);
            }
            else if (channelCode.StartsWith("C1", StringComparison.OrdinalIgnoreCase))
            {
                isActive = IsCMD1Active(channelCode);
            }
            else if (channelCode.StartsWith("C2", StringComparison.OrdinalIgnoreCase))
            {
                isActive = IsCMD2Active(channelCode);
            }
            else if (channelCode.StartsWith("C3", StringComparison.OrdinalIgnoreCase))
            {
                isActive = IsCMD3Active(channelCode);
            }
            else if (channelCode.StartsWith("C4", StringComparison.OrdinalIgnoreCase))
            {
                isActive = IsCMD4Active(channelCode);
            }
            else if (string.Equals(channelCode, "FTA") || string.Equals(channelCode, "F2A"))
            {
                isActive = IsFRHActive(channelCode);
            }
            return isActive;
        }

        /// <summary>
        /// Maps CNF0, CNF1 and CNF2 to Conf0, Conf1 and Conf2; any other value is kept as the name.
        /// </summary>
        private void UpdateActiveConfigurationName()
        {
            if (activeConfigAttribute != null)
            {
                activeConfigurationName = activeConfigAttribute.AsString();
                switch (activeConfigurationName)
                {
                    case "CNF0":
                        activeConfigurationName = _DEVICE_CONFIG[(int)eConfId.Conf0];
                        break;
                    case _CNF1_PARAMETER_NAME_STR:
                        activeConfigurationName = _DEVICE_CONFIG[(int)eConfId.Conf1];
                        break;
                    case _CNF2_PARAMETER_NAME_STR:
                        activeConfigurationName = _DEVICE_CONFIG[(int)eConfId.Conf2];
                        break;
                }
            }
        }

        /// <summary>
        /// Empty when the RAM Value attribute is missing or not enumerable.
        /// </summary>
        private string GetCodeOfEnumeration(string parameterId, string displayedValue)
        {
            string toReturn = string.Empty;
            IAttribute valueAttribute = GetAttributeOfParameterFromRAM(parameterId, AttributeNames.Value);

            if (valueAttribute is IEnumerableAttribute)
            {
                IEnumerableAttribute enumerableAttribute = valueAttribute as IEnumerableAttribute;
                toReturn = enumerableAttribute.GetCodeValueFromDisplayedValue(displayedValue);
            }
            return toReturn;
        }

        /// <summary>
        /// Empty when the attribute is missing, the text is empty or the service returns nothing.
        /// </summary>
        private string GetRawValueFromDisplayedValue(string displayedValue, string parameterId)
        {
            string rawValue = string.Empty;
            IAttribute valueAttribute = GetAttributeOfParameterFromRAM(parameterId, AttributeNames.Value);
            if (valueAttribute != null && !string.IsNullOrEmpty(displayedValue))
            {
                object[] executeServiceResult = kernel.ServicesManager.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.ConvertValueToRaw, valueAttribute, displayedValue);
                if ((executeServiceResult != null) && (executeServiceResult.Length > 0) && (executeServiceResult[0] != null))
                {
                    rawValue = executeServiceResult[0].ToString();
                }
            }
            return rawValue;
        }

        /// <summary>
        /// Synchronized reads go to the configuration named by activeConfigurationName; otherwise
        /// RAM is used.
        /// </summary>
        private IAttribute GetAttributeOfParameterFromActiveConf(string parameterId, string attributeId)
        {
            IAttribute toReturn = null;
            bool synchronized = (synchronizationAtt != null) && string.Equals(synchronizationAtt.AsString(), SynchronizedYes);
            if (synchronized)
            {
                if (deviceModel != null)
                {
                    IConfiguration configuration;
                    if ((configuration = deviceModel.GetConfiguration(activeConfigurationName)) != null)
                    {
                        if (!string.IsNullOrEmpty(parameterId) && !string.IsNullOrEmpty(attributeId))
                        {
                            IParameter parameter;
                            if ((parameter = configuration.GetParameter(parameterId)) != null)
                            {
                                toReturn = parameter.GetAttribute(attributeId);
                            }
                        }
                    }
                }
            }
            else
            {
                toReturn = GetAttributeOfParameterFromRAM(parameterId, attributeId);
            }

            return toReturn;
        }

        /// <summary>
        /// Null when either id is empty, RAM is not cached yet or the parameter is missing.
        /// </summary>
        protected IAttribute GetAttributeOfParameterFromRAM(string parameterId, string attributeId)
        {
            if (       !string.IsNullOrEmpty(parameterId)
                    && !string.IsNullOrEmpty(attributeId)
                    && ramConfiguration != null)
            {
                IParameter parameter;
                if ((parameter = ramConfiguration.GetParameter(parameterId)) != null)
                {
                    return parameter.GetAttribute(attributeId);
                }
            }
            return null;
        }

        /// <summary>
        /// The digits after the prefix give the bit index; e.g. "CD11" with register 2048 reads bit
        /// 11, which is set, so the result is true.
        /// </summary>
        private static bool IsCommandRegisterBitActive(string prefix, string name, string currentValue)
        {
            bool isActive = false;
            int index;
            if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(prefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
            {
                BitArray bitArray = GetBits(currentValue);
                isActive = bitArray[index];
            }
            return isActive;
        }

        /// <summary>
        /// Example: "LI3" reads bit 2; register 4 has bit 2 set, so LI3 is active.
        /// </summary>
        private static bool IsLIRegisterBitActive(string name, string currentValue)
        {
            bool isActive = false;
            int index;
            if (name.StartsWith("LI", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring("LI".Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
            {
                // convert "LIX" to "RI(X-1)"
                int riDecimalIndex = index - 1;

                BitArray bitArray = GetBits(currentValue);
                isActive = bitArray[riDecimalIndex];
            }
            return isActive;
        }

        /// <summary>
        /// On a little-endian platform bit i of the BitArray is bit i of the value, covering
        /// indices 0 to 15; text that does not parse gives null.
        /// </summary>
        private static BitArray GetBits(string value)
        {
            ushort intValue;
            if (ushort.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
            {
                byte[] bytes = BitConverter.GetBytes(intValue);
                return new BitArray(bytes);
            }
            return null;
        }

        /// <summary>
        /// PR4 depends on PR2's value, so both are refreshed.
        /// </summary>
        private void pr2Attribute_ValueChanged(object sender, IAttribute attribute)
        {
            ActivatePR2();
            ActivatePR4();
        }

        private void pr4Attribute_ValueChanged(object sender, IAttribute attribute)
        {
            ActivatePR4();
        }

        /// <summary>
        /// FRH changes can cross the FTA/F2A thresholds.
        /// </summary>
        private void frhAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            ActivateParameterSet();
        }

        private void chaxAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            ActivateParameterSet();
        }

        /// <summary>
        /// Thresholds only count while the motor runs.
        /// </summary>
        private void motorRunningAtt_ValueChanged(object sender, IAttribute attribute)
        {
            ActivateParameterSet();
        }

        /// <summary>
        /// Register bits feed both PR2/PR4 and the channel tests.
        /// </summary>
        private void registerBitAttribute_ValueChanged(object sender, IAttribute attribute)
        {
            ActivatePR2();
            ActivatePR4();
            ActivateParameterSet();
        }

        /// <summary>
        /// Keeps activeConfigurationName in step with CNFS.
        /// </summary>
        private void configuration_ValueChanged(object sender, IAttribute attribute)
        {
            UpdateActiveConfigurationName();
        }

        /// <summary>
        /// Writes whether PR2's selected input or command bit is active.
        /// </summary>
        private void ActivatePR2()
        {
            if (pr2ActivationAttribute != null)
            {
                bool isPR2Active = IsPRxActive(pr2Attribute);
                pr2ActivationAttribute.ChangeFrom(this, isPR2Active);
            }
        }

        /// <summary>
        /// PR4 counts as active only when its own input is active and PR2 is not set to the code of
        /// "NO".
        /// </summary>
        private void ActivatePR4()
        {
            if (pr4ActivationAttribute != null)
            {
                string prxValue = GetCodeOfEnumeration(pr2Attribute.Parent.Id, pr2Attribute.AsDisplayedValue());
                string noValue = GetCodeOfEnumeration(pr2Attribute.Parent.Id, "NO");

                bool isPR4Active = IsPRxActive(pr4Attribute) && !string.Equals(prxValue, noValue);
                pr4ActivationAttribute.ChangeFrom(this, isPR4Active);
            }
        }

        /// <summary>
        /// Not synchronized gives false; LI and CD/C1..C4 codes are tested against their registers
        /// and any other code gives false.
        /// </summary>
        private bool IsPRxActive(IAttribute prxAttribute)
        {
            bool synchronized = (synchronizationAtt != null) && string.Equals(synchronizationAtt.AsString(), SynchronizedYes);
            bool isActive = false;
            if (synchronized)
            {
                var value = prxAttribute.AsDisplayedValue();
                string prxValue = GetCodeOfEnumeration(prxAttribute.Parent.Id, value);

                if (prxValue.StartsWith("LI", StringComparison.OrdinalIgnoreCase))
                {
                    isActive = IsLIActive(prxValue);
                }
                else
                {
                    if (prxValue.StartsWith("CD", StringComparison.OrdinalIgnoreCase))
                    {
                        isActive = IsCMDActive(prxValue);
                    }
                    else
                    {
                        if (prxValue.StartsWith("C1", StringComparison.OrdinalIgnoreCase))
                        {
                            isActive = IsCMD1Active(prxValue);
                        }
                        else
                        {
                            if (prxValue.StartsWith("C2", StringComparison.OrdinalIgnoreCase))
                            {
                                isActive = IsCMD2Active(prxValue);
                            }
                            else
                            {
                                if (prxValue.StartsWith("C3", StringComparison.OrdinalIgnoreCase))
                                {
                                    isActive = IsCMD3Active(prxValue);
                                }
                                else
                                {
                                    if (prxValue.StartsWith("C4", StringComparison.OrdinalIgnoreCase))
                                    {
                                        isActive = IsCMD4Active(prxValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return isActive;
        }
    }
    
}
