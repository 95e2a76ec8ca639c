/*
 * Runs the parameters manager brick through a Drive test harness and checks that the model and the
 * per-configuration interpreters agree. Each test starts its own drive. It then changes values
 * through the model, through an interpreter or through environment attributes, and reads the
 * result back from both sides. The paths are "RAM" and "Conf0" to "Conf2". The tests cover factory
 * settings, edits, resets, consistency, refresh and switching the active configuration. They also
 * cover environment states, topology, loading, release and the writing access lock. A test that
 * starts with topology: false either checks the state before topology is applied or applies it
 * itself.
 */
using Ps2ParametersManager.Properties;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ParametersManager.Valorizations.Attributes;
using Ps2ParametersManager;
using Xunit;
using static Ps2ParametersManager.Ps2ParametersManagerBrick;

public class JobTests
{
    [Fact]
    public void NewDeviceGetsFactorySettingsInEveryConfigurationAndInterpreter()
    {
        // Conf0 is the active configuration after start, so "RAM" mirrors Conf0 in the later
        // tests.
        Drive drive = Drive.Start(topology: false);
        foreach (eConfId conf in new[] { eConfId.Conf0, eConfId.Conf1, eConfId.Conf2 })
        {
            // Each configuration is checked both as a number and as model text, with the same
            // factory values: ACC 30 and HSP 500.
            Assert.Equal(30, drive.Gp(conf, "ACC"));
            Assert.Equal("30", drive.Text(conf.ToString(), "ACC"));
            Assert.Equal("500", drive.Text(conf.ToString(), "HSP"));
        }
        Assert.Equal("30", drive.Text("RAM", "ACC"));
        // The RAM attributes give ACC a maximum of 9999, the unit "s" and one decimal. That
        // decimal is why a real 30 is displayed as "3.0" in a later test.
        Assert.Equal("9999", drive.Attribute("RAM", "ACC", "MaxValue").AsString());
        Assert.Equal("s", drive.Attribute("RAM", "ACC", "UnitLabel").AsString());
        Assert.Equal("1", drive.Attribute("RAM", "ACC", "DecimalNb").AsString());
    }

    [Fact]
    public void PostInitializeRemovesIplFromSimplyStartForOtherDriveReferences()
    {
        Drive drive = Drive.Start(topology: false);
        // With no matching drive reference in the topology, SimplyStart keeps only ACC; IPL is
        // removed. RuleTests shows the references that keep it.
        IEnumerable<string> simplyStart = drive.Group("SimplyStart").GetParameters().Select(parameter => parameter.Id);
        Assert.Equal(new[] { "ACC" }, simplyStart);
    }

    [Fact]
    public void UserEditGoesIntoTheInterpreterAndComesBackIntoTheModel()
    {
        Drive drive = Drive.Start();
        // An edit in RAM lands in the active Conf0. An edit in the inactive Conf1 stays there, so
        // Conf0 and RAM still read HSP 500.
        Assert.True(drive.Set("RAM", "ACC", 45));
        Assert.True(drive.Set("Conf1", "HSP", 600));
        Assert.Equal(45, drive.Gp(eConfId.Conf0, "ACC"));
        Assert.Equal("45", drive.Text("Conf0", "ACC"));
        // ModifiedFS on the Conf0 value records that ACC now differs from its factory setting.
        Assert.True(drive.Value("Conf0", "ACC").GetProperty("ModifiedFS").AsBoolean());
        Assert.Equal(600, drive.Gp(eConfId.Conf1, "HSP"));
        Assert.Equal(500, drive.Gp(eConfId.Conf0, "HSP"));
        Assert.Equal("500", drive.Text("RAM", "HSP"));
        Assert.True(drive.Brick.IsDataSetModified);
    }

    [Fact]
    public void FactoryResetsTheActiveConfigurationAndAllOfThemInMultiConfiguration()
    {
        Drive drive = Drive.Start();
        drive.Set("Conf0", "ACC", 45);
        drive.Set("Conf1", "ACC", 45);
        // ResetToFactorySettings resets only the active Conf0. With multi-configuration off,
        // ResetAllConfigurations leaves Conf1 at 45.
        drive.Port.ResetToFactorySettings();
        drive.Port.ResetAllConfigurations();
        Assert.Equal("30", drive.Text("Conf0", "ACC"));
        Assert.Equal("45", drive.Text("Conf1", "ACC"));
        // Assigning CNF1 to an input turns multi-configuration on, and only then does
        // ResetAllConfigurations bring Conf1 back to 30.
        drive.Set("RAM", "CNF1", "LI1");
        drive.Port.ResetAllConfigurations();
        Assert.Equal("30", drive.Text("Conf1", "ACC"));
        Assert.Equal(30, drive.Gp(eConfId.Conf1, "ACC"));
    }

    [Fact]
    public void ConsistencySwitchesTheRangeChecksOfTheValueAttributes()
    {
        Drive drive = Drive.Start();
        // Both calls report success, and each one flips CheckRangeEnabled on value attributes,
        // here those of an inactive configuration.
        Assert.True(drive.Port.DisableConsistency());
        Assert.False(drive.Value("Conf2", "ACC").Range.CheckRangeEnabled);
        Assert.True(drive.Port.EnableConsistency());
        Assert.True(drive.Value("Conf2", "ACC").Range.CheckRangeEnabled);
    }

    [Fact]
    public void RefreshCopiesTheInterpretersIntoTheModel()
    {
        Drive drive = Drive.Start();
        // Writing straight into the interpreters bypasses the model, so the model only changes
        // when a refresh copies the values across.
        drive.Port.DicoGpByConfId[eConfId.Conf0].ps2Interpreter.SetParameterCurrentValue("ACC", 80);
        drive.Port.DicoGpByConfId[eConfId.Conf1].ps2Interpreter.SetParameterCurrentValue("ACC", 70);
        // UpdateActiveConfParameters copies only the active interpreter, so RAM shows 80 while
        // Conf1 stays at 30 until UpdateParameters(true).
        drive.Port.UpdateActiveConfParameters();
        Assert.Equal("80", drive.Text("RAM", "ACC"));
        Assert.Equal("30", drive.Text("Conf1", "ACC"));
        drive.Port.UpdateParameters(true);
        Assert.Equal("70", drive.Text("Conf1", "ACC"));
    }

    [Fact]
    public void CnfsFromTheDriveSwitchesTheActiveConfigurationAndWarns()
    {
        Drive drive = Drive.Start();
        drive.Set("Conf1", "ACC", 45);
        drive.SetEnv(Drive.Synchronized, "YES");
        // A CNFS change whose origin is GPInhibateGPUpdate acts as a change coming from the drive.
        // While synchronized, it makes Conf1 active, loads Conf1's 45 into RAM and shows the
        // active-configuration warning once.
        drive.Value("RAM", "CNFS").ChangeFrom(new GPInhibateGPUpdate(), "Config. 1");
        Assert.Equal(eConfId.Conf1, drive.Port.GetActiveConfiguration());
        Assert.Equal("Conf1", drive.Port.GetActiveConfID());
        Assert.Equal("45", drive.Text("RAM", "ACC"));
        Assert.Equal(new[] { Resources.ACTIVE_CONF_TITLE }, drive.Host.UserFunctions.ShownTitles);
        // A later RAM edit does not switch back. CNFS reads back as the code "CNF1", not the
        // "Config. 1" label it was set with.
        Assert.True(drive.Set("RAM", "HSP", 1500));
        Assert.Equal(eConfId.Conf1, drive.Port.GetActiveConfiguration());
        Assert.Equal("CNF1", drive.Text("RAM", "CNFS"));
    }

    [Fact]
    public void CopyConfigurationValuesCopiesModelAndInterpreter()
    {
        Drive drive = Drive.Start();
        drive.Set("Conf0", "ACC", 45);
        // The copy goes from Conf0 to Conf2 in both the model and the interpreter, and Conf1 is
        // left untouched.
        Assert.True(drive.Port.CopyConfigurationValues(eConfId.Conf0, eConfId.Conf2));
        Assert.Equal("45", drive.Text("Conf2", "ACC"));
        Assert.Equal(45, drive.Gp(eConfId.Conf2, "ACC"));
        Assert.Equal(30, drive.Gp(eConfId.Conf1, "ACC"));
    }

    [Fact]
    public void UpdateCommonParamForMultiConfCopiesOnlyCommonParameters()
    {
        Drive drive = Drive.Start();
        // With InhibateAttributeValueChanged set, the COD edit does not reach the other
        // configurations, so Conf1 still reads 0 before the explicit update.
        drive.Port.InhibateAttributeValueChanged = true;
        drive.Set("Conf0", "COD", 1234);
        drive.Set("Conf0", "ACC", 45);
        drive.Port.InhibateAttributeValueChanged = false;
        Assert.Equal(0, drive.Gp(eConfId.Conf1, "COD"));
        // UpdateCommonParamForMultiConf spreads COD to Conf1 and Conf2 but not ACC, which is not a
        // common parameter.
        drive.Port.UpdateCommonParamForMultiConf();
        Assert.Equal(1234, drive.Gp(eConfId.Conf1, "COD"));
        Assert.Equal(1234, drive.Gp(eConfId.Conf2, "COD"));
        Assert.Equal(30, drive.Gp(eConfId.Conf1, "ACC"));
    }

    [Fact]
    public void OperateSettingsGoBetweenRamAndTheActiveConfiguration()
    {
        Drive drive = Drive.Start();
        // The inhibited RAM edit is not pushed anywhere until UpdateRAMParameterValuesToActiveGp
        // copies RAM into Conf0's model and interpreter.
        drive.Port.InhibateAttributeValueChanged = true;
        drive.Set("RAM", "ACC", 45);
        drive.Port.InhibateAttributeValueChanged = false;
        drive.Port.UpdateRAMParameterValuesToActiveGp("Conf0");
        Assert.Equal("45", drive.Text("Conf0", "ACC"));
        Assert.Equal(45, drive.Gp(eConfId.Conf0, "ACC"));
        drive.Port.InhibateAttributeValueChanged = true;
        drive.Set("RAM", "HSP", 600);
        drive.Port.InhibateAttributeValueChanged = false;
        // UpdateOperateSettingsRAMParameter works the other way: it overwrites the inhibited RAM
        // HSP of 600 with the active configuration's 500.
        drive.Port.UpdateOperateSettingsRAMParameter();
        Assert.Equal("500", drive.Text("RAM", "HSP"));
    }

    [Fact]
    public void ValuesAndParameterFactsComeFromTheInterpreters()
    {
        Drive drive = Drive.Start();
        // The transforms use ACC's one decimal: real "30" becomes displayed "3.0", and "3.0"
        // becomes "30" again.
        Assert.Equal("3.0", drive.Port.TransformRealValueToDisplayedValue(drive.Value("Conf1", "ACC"), "30"));
        Assert.Equal("30", drive.Port.TransformDisplayedValueToRealValue(drive.Value("Conf1", "ACC"), "3.0"));
        // These facts come from the interpreters: an enum code mapped to its numeric value, mixed
        // type, safety type and signedness.
        Assert.Equal(129, drive.Brick.GetNumericValueForEnumCode("LI1", drive.Parameter("Conf0", "CNF1")));
        Assert.True(drive.Port.IsMixedTypeParameter("ACC"));
        Assert.False(drive.Port.IsMixedTypeParameter("COD"));
        Assert.Equal((int)ParameterSafetyType.Configuration, drive.Port.GetSafetyType("TFR"));
        Assert.False(drive.Port.GetParameterSignedStatus("ACC"));
        // ActiveInterpreter is the same object as Conf0's interpreter, and exactly three
        // configurations exist.
        Assert.Same(drive.Port.DicoGpByConfId[eConfId.Conf0].ps2Interpreter, drive.Port.ActiveInterpreter);
        Assert.Equal(new[] { eConfId.Conf0, eConfId.Conf1, eConfId.Conf2 }, drive.Port.DicoGpByConfId.Keys.OrderBy(id => id));
    }

    [Fact]
    public void OnlyTheActiveConfigurationMapsToRam()
    {
        Drive drive = Drive.Start();
        string conf0 = "MDL#DeviceParameters|CFG#Conf0|PRM#ACC|ATB#Value";
        string conf1 = "MDL#DeviceParameters|CFG#Conf1|PRM#ACC|ATB#Value";
        // Only the active Conf0 path is rewritten to its RAM path, and the Conf1 path comes back
        // unchanged.
        Assert.Equal("MDL#DeviceParameters|CFG#RAM|PRM#ACC|ATB#Value", drive.Port.convertConfPathToRAMPathOnlyIfConfIsActive(conf0));
        Assert.Equal(conf1, drive.Port.convertConfPathToRAMPathOnlyIfConfIsActive(conf1));
        // The RAM parameter is found even from the inactive Conf1, and it is the same instance the
        // model holds.
        Assert.Same(drive.Parameter("RAM", "ACC"), drive.Port.getRamParameterFromConfigurationParameter(drive.Parameter("Conf1", "ACC")));
    }

    [Fact]
    public void MotorRunningMakesConfigurationParametersReadOnly()
    {
        Drive drive = Drive.Start();
        // While the motor runs, TFR becomes read-only and ACC stays writable. Clearing the state
        // lifts the flag.
        drive.SetEnv("CFG#DeviceStates|PRM#MotorRunning|ATB#value", true);
        Assert.True(drive.Attribute("RAM", "TFR", "readonly").AsBoolean());
        Assert.False(drive.Attribute("RAM", "ACC", "readonly").AsBoolean());
        drive.SetEnv("CFG#DeviceStates|PRM#MotorRunning|ATB#value", false);
        Assert.False(drive.Attribute("RAM", "TFR", "readonly").AsBoolean());
    }

    [Fact]
    public void SynchronizationInLockModeDisablesThenRestoresTabsAndFunctions()
    {
        Drive drive = Drive.Start();
        // Record fills the list with one string for each call to the named host member, so the
        // assertions can see enable and disable calls after the fact.
        List<string> tabs = drive.Record("DeviceView.TabsPanel.EnableTab");
        drive.SetEnv("CFG#ProtectionStates|PRM#ContinueInLockMode|ATB#value", true);
        // Synchronizing while ContinueInLockMode is set disables the parameters tab and a drive
        // function, yet RSA stays writable.
        drive.SetEnv(Drive.Synchronized, "YES");
        Assert.Contains("DEV#Drive ParametersListTabPage False", tabs);
        Assert.Contains("ATV71Protection", drive.Host.DriveFunctions.DisabledFunctions);
        Assert.False(drive.Attribute("RAM", "RSA", "readonly").AsBoolean());
        // Leaving synchronization re-enables the tab, empties the disabled functions, sets LFA to
        // read-only and clears ContinueInLockMode.
        drive.SetEnv(Drive.Synchronized, "NO");
        Assert.Contains("DEV#Drive ParametersListTabPage True", tabs);
        Assert.Empty(drive.Host.DriveFunctions.DisabledFunctions);
        Assert.True(drive.Attribute("RAM", "LFA", "readonly").AsBoolean());
        Assert.False(drive.Env("CFG#ProtectionStates|PRM#ContinueInLockMode|ATB#value").AsBoolean());
    }

    [Fact]
    public void ActiveParameterSetWritesItsValueIntoTheAddressedParameter()
    {
        Drive drive = Drive.Start();
        drive.SetEnv(Drive.Synchronized, "YES");
        // When IL1R is 1 and CHA1 and PR2 are assigned while synchronized, parameter set 2 becomes
        // active. Its ACC value of 100 is written into Conf0 and RAM, and PR2 is flagged active.
        drive.Set("RAM", "IL1R", 1);
        drive.Set("RAM", "CHA1", "LI1");
        drive.Set("RAM", "PR2", "LI1");
        Assert.Equal("2", drive.Env("CFG#SketchviewStates|PRM#ParameterSwitchingSet|ATB#ActiveSet").AsString());
        Assert.Equal("100", drive.Text("Conf0", "ACC"));
        Assert.Equal("100", drive.Text("RAM", "ACC"));
        Assert.True(drive.Env("CFG#SketchviewStates|PRM#PR2Activation|ATB#value").AsBoolean());
    }

    [Fact]
    public void PersistFlagPersistsTheFaultParametersAndNotifies()
    {
        Drive drive = Drive.Start();
        List<string> events = new List<string>();
        drive.Host.Kernel.ServicesManager.SubscribeEvent("OnParameterChanged", events.Add);
        // Setting the Persist flag marks RAM LFT as persisted and raises exactly one
        // OnParameterChanged event.
        drive.SetEnv(Drive.Persist, true);
        Assert.True(drive.Parameter("RAM", "LFT").Persisted);
        Assert.Equal(new[] { "<OnParameterChanged/>" }, events);
    }

    [Fact]
    public void TopologyAppliedPushesIdentificationAndShowsTheParametersTab()
    {
        Drive drive = Drive.Start(topology: false);
        List<string> visibility = drive.Record("DeviceView.TabsPanel.ChangeVisibilityOfTab");
        List<string> control = drive.Record("SetCurrentControlParameters");
        // The NCV of 77 is staged in the topology, and range checks stay off until the topology is
        // applied.
        drive.Host.Topology(Drive.DriveTemp + "Drive_NCV").ChangeFrom(Drive.User, "77");
        Assert.False(drive.Value("Conf1", "ACC").Range.CheckRangeEnabled);
        // Applying the topology pushes NCV into the Conf0 interpreter and turns range checks on.
        // It also shows the parameters tab once and sets control parameters exactly once.
        drive.Host.SystemDevice.ApplyTopology(false);
        Assert.Equal(77, drive.Gp(eConfId.Conf0, "NCV"));
        Assert.True(drive.Value("Conf1", "ACC").Range.CheckRangeEnabled);
        Assert.Equal(new[] { "DEV#Drive ParametersListTabPage True" }, visibility);
        Assert.Single(control);
    }

    [Fact]
    public void LoadedDataReachesTheInterpretersAndRestoresPersistence()
    {
        Drive drive = Drive.Start(before: d =>
        {
            // The before callback sets standard mode and Persist on the drive. Persist still reads
            // false once start completes.
            d.Host.Topology(Drive.DriveNew + "Drive_IsStandardMode").ChangeFrom(Drive.User, "YES");
            d.SetEnv(Drive.Persist, true);
        }, topology: false);
        Assert.False(drive.Env(Drive.Persist).AsBoolean());
        // Loading saved data with Conf1 ACC = 45 reaches both the interpreter and the model, and
        // it sets Persist again, so LFT is persisted.
        drive.Brick.LoadModelDatas(Drive.Saved("Conf1", "ACC", "45"));
        Assert.Equal(45, drive.Gp(eConfId.Conf1, "ACC"));
        Assert.Equal("45", drive.Text("Conf1", "ACC"));
        Assert.True(drive.Env(Drive.Persist).AsBoolean());
        Assert.True(drive.Parameter("RAM", "LFT").Persisted);
    }

    [Fact]
    public void ReleaseFinalizesTheInterpretersAndLetsGoOfTheHost()
    {
        List<string> model = new List<string> { Drive.ModelFile };
        Drive drive = Drive.Start(before: d => d.Host.Topology(Drive.DriveTemp + "Drive_IsStandardMode").ChangeFrom(Drive.User, "YES"), load: brick =>
        {
            // The model files are loaded twice, and the later assertions still hold after that
            // second load.
            brick.LoadModelsFromFiles(model, null);
            brick.LoadModelsFromFiles(model, null);
        });
        // These references are taken before Release so the test can show that they stop reacting
        // afterwards.
        IAttribute acc = drive.Value("Conf1", "ACC");
        IAttribute tfrReadonly = drive.Attribute("RAM", "TFR", "readonly");
        List<string> events = new List<string>();
        drive.Host.Kernel.ServicesManager.SubscribeEvent("OnParameterChanged", events.Add);
        Ps2Interpreter.IPs2Interpreter interpreter = drive.Port.DicoGpByConfId[eConfId.Conf1].ps2Interpreter;
        List<string> visibility = drive.Record("DeviceView.TabsPanel.ChangeVisibilityOfTab");
        // After Release the interpreter dictionary is empty and the interpreter no longer returns
        // values. Model attributes still accept edits.
        drive.Brick.Release();
        Assert.True(drive.Port.Relased);
        Assert.Empty(drive.Port.DicoGpByConfId);
        Assert.False(interpreter.GetParameterCurrentValue("ACC", out _));
        Assert.True(acc.ChangeFrom(Drive.User, 45));
        // Environment changes after Release have no effect: TFR stays writable, no event fires,
        // standard mode stays "YES" and applying topology shows no tab.
        drive.SetEnv("CFG#DeviceStates|PRM#MotorRunning|ATB#value", true);
        drive.SetEnv(Drive.Persist, true);
        drive.SetEnv("CFG#ApplicativeStates|ATB#SwitchMode", "EXPERT_ONLY");
        Assert.False(tfrReadonly.AsBoolean());
        Assert.Empty(events);
        Assert.Equal("YES", drive.Host.Topology(Drive.DriveNew + "Drive_IsStandardMode").AsString());
        drive.SetEnv(Drive.Synchronized, "YES");
        drive.Host.SystemDevice.ApplyTopology(false);
        Assert.Empty(visibility);
    }

    [Fact]
    public void ConfChangeDuringRefreshFollowsTheRefreshStatusAndWritingAccessIsExclusive()
    {
        Drive drive = Drive.Start();
        drive.SetEnv(Drive.Synchronized, "YES");
        // A CNFS change while a refresh is running sets ConfChangeDuringRefresh, and returning to
        // IDLE clears it.
        drive.SetEnv("CFG#ApplicativeStates|PRM#RefreshFunctionStatus|ATB#value", "EXECUTE_INPROGRESS");
        drive.Value("RAM", "CNFS").ChangeFrom(new GPInhibateGPUpdate(), "Config. 2");
        Assert.True(drive.Port.ConfChangeDuringRefresh);
        drive.SetEnv("CFG#ApplicativeStates|PRM#RefreshFunctionStatus|ATB#value", "IDLE");
        Assert.False(drive.Port.ConfChangeDuringRefresh);
        bool other = true;
        Thread thread = new Thread(() => other = drive.Brick.GetWritingAccess(10));
        // The main thread holds writing access until after Join, so the other thread's call with
        // 10 must return false.
        drive.Brick.GetWritingAccess();
        thread.Start();
        thread.Join();
        drive.Brick.ReleaseWritingAccess();
        Assert.False(other);
    }
}
