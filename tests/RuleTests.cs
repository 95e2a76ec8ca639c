/*
 * Checks the brick's rules with parameterized cases. The cases cover three ways of loading saved
 * data, rejecting a bad parameter file and drive references that keep IPL. They also cover range
 * refusal, counted consistency enables, which parameters are shared across configurations and
 * active-configuration switching. Forced local mode, parameter switching sets, value transforms,
 * BRH bits, persistence and standard mode are tested too. Each case builds its own drive and
 * asserts on both the interpreters and the model.
 */
using Ps2ParametersManager.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ParametersManager.Valorizations.Attributes;
using Ps2ParametersManager;
using Xunit;
using static Ps2ParametersManager.Ps2ParametersManagerBrick;

public class RuleTests
{
    [Theory]
    [InlineData("files")]
    [InlineData("xml")]
    [InlineData("module")]
    public void SavedDataReachesTheInterpretersWhicheverWayTheModelIsLoaded(string way)
    {
        string data = Drive.Saved("Conf1", "ACC", "45");
        Action<Ps2ParametersManagerBrick> load = brick =>
        {
            // "files" passes the saved data next to the model file list. "xml" passes the model
            // text read from the test output folder. "module" passes a module name and the model
            // file.
            if (way == "files")
            {
                brick.LoadModelsFromFiles(new List<string> { Drive.ModelFile }, new List<string> { data });
            }
            else if (way == "xml")
            {
                brick.LoadModelFromResource(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, Drive.ModelFile)), data);
            }
            else
            {
                brick.LoadModelFromResource("DeviceParameters", Drive.ModelFile, data);
            }
        };
        Drive drive = Drive.Start(load: load);
        Assert.Equal(45, drive.Gp(eConfId.Conf1, "ACC"));
        Assert.Equal("45", drive.Text("Conf1", "ACC"));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("ACC;NUMBER;30;0;9999;1;s;2;false;")]
    public void WrongParameterFileShowsInvalidLibraryAndCreatesNoInterpreter(string content)
    {
        // A null content leaves no file at the path. The other case writes a single line that the
        // manager rejects.
        string folder = Directory.CreateTempSubdirectory().FullName;
        string pam = Path.Combine(folder, "Ps2Parameters.txt");
        if (content != null)
        {
            File.WriteAllText(pam, content);
        }
        string config = Path.Combine(folder, "config.xml");
        // The configuration points Ps2PamFile at that path, so the brick shows the invalid-library
        // title and builds no interpreters.
        File.WriteAllText(config, "<Ps2ParametersManagerConfiguration><Ps2PamFile file=\"" + pam + "\"/></Ps2ParametersManagerConfiguration>");
        Drive drive = Drive.Start(topology: false, config: config);
        Assert.Equal(new[] { Resources.InvalidLibraryFileTitle }, drive.Host.DriveFunctions.ShownTitles);
        Assert.Empty(drive.Port.DicoGpByConfId);
        // Release still completes when no interpreter exists. The folder is deleted at the end.
        drive.Brick.Release();
        Assert.True(drive.Port.Relased);
        Directory.Delete(folder, true);
    }

    [Theory]
    [InlineData("ATV71H075M3")]
    [InlineData("ATV71HU22M3")]
    public void IplIsKeptInSimplyStartForMatchingDriveReferences(string reference)
    {
        // Setting the drive reference before start makes SimplyStart keep IPL.
        Drive drive = Drive.Start(before: d => d.Host.Topology(Drive.DriveNew + "Drive_Reference").ChangeFrom(Drive.User, reference), topology: false);
        Assert.Contains("IPL", drive.Group("SimplyStart").GetParameters().Select(parameter => parameter.Id));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void OutOfRangeValueIsRefusedOnlyWithConsistency(bool consistency)
    {
        Drive drive = Drive.Start();
        if (!consistency)
        {
            drive.Port.DisableConsistency();
        }
        // 20000 is above ACC's maximum of 9999. With consistency, Set returns false and Conf1
        // keeps 30. Without it, the value is stored as is.
        Assert.Equal(!consistency, drive.Set("Conf1", "ACC", 20000));
        Assert.Equal(consistency ? 30 : 20000, drive.Gp(eConfId.Conf1, "ACC"));
    }

    [Fact]
    public void DisabledUpdateConsistencyNeedsAsManyEnables()
    {
        Drive drive = Drive.Start();
        // Two disables and one enable still leave consistency off, so the COD change is not spread
        // to Conf1 and Conf1 reads 0.
        drive.Port.DisableUpdateConsistency(eConfId.Conf0);
        drive.Port.DisableUpdateConsistency(eConfId.Conf0);
        drive.Port.EnableUpdateConsistency(eConfId.Conf0);
        drive.Port.ActiveInterpreter.SetParameterCurrentValue("COD", 1234);
        drive.Port.UpdateParameters();
        Assert.Equal(0, drive.Gp(eConfId.Conf1, "COD"));
        // The second enable balances the count, and the next update spreads 4321 to Conf1.
        drive.Port.EnableUpdateConsistency(eConfId.Conf0);
        drive.Port.ActiveInterpreter.SetParameterCurrentValue("COD", 4321);
        drive.Port.UpdateParameters();
        Assert.Equal(4321, drive.Gp(eConfId.Conf1, "COD"));
    }

    [Theory]
    [InlineData("NO", "NO", false)]
    [InlineData("LI1", "NO", true)]
    [InlineData("LI1", "LI2", false)]
    public void CodIsAlwaysCommonAndAComZoneParameterOnlyInMultiConfigurationWithoutMultiMotor(string cnf1, string chm, bool comZoneCommon)
    {
        Drive drive = Drive.Start();
        // COD always reaches Conf2. ADD is shared only when CNF1 is assigned and CHM is "NO". For
        // ("LI1", "NO"), Conf2 ADD becomes 17, and in the other two cases it stays 0.
        drive.Set("RAM", "CNF1", cnf1);
        drive.Set("RAM", "CHM", chm);
        drive.Set("RAM", "COD", 1234);
        drive.Set("RAM", "ADD", 17);
        Assert.Equal(cnf1 != "NO", drive.Port.IsMultiConf);
        Assert.Equal(chm != "NO", drive.Port.IsMultiMotor);
        Assert.Equal(1234, drive.Gp(eConfId.Conf2, "COD"));
        Assert.Equal("1234", drive.Text("Conf2", "COD"));
        Assert.Equal(comZoneCommon ? 17 : 0, drive.Gp(eConfId.Conf2, "ADD"));
    }

    [Fact]
    public void SwitchFallsBackToConf0UnlessMultiConfiguration()
    {
        Drive drive = Drive.Start();
        drive.Set("Conf2", "ACC", 45);
        // Without multi-configuration the switch to Conf2 falls back to Conf0.
        drive.Port.UpdateMultiConfStateAndSwitchActiveConf(eConfId.Conf2);
        Assert.Equal(eConfId.Conf0, drive.Port.ActiveGPId);
        // Assigning CNF2 turns multi-configuration on, so the switch holds, the environment
        // reports "Conf2" and RAM loads Conf2's 45.
        drive.Set("RAM", "CNF2", "LI2");
        drive.Port.UpdateMultiConfStateAndSwitchActiveConf(eConfId.Conf2);
        Assert.Equal(eConfId.Conf2, drive.Port.ActiveGPId);
        Assert.Equal("Conf2", drive.Env("CFG#ApplicativeStates|ATB#ActiveConfigurationState").AsString());
        Assert.Equal("45", drive.Text("RAM", "ACC"));
    }

    [Theory]
    [InlineData("NO", "")]
    [InlineData("YES", "upload")]
    [InlineData("YES", "assignment")]
    [InlineData("YES", "reset")]
    public void CnfsSwitchesWithoutWarningWhenNotSynchronizedOrBusy(string synchronized, string busy)
    {
        Drive drive = Drive.Start();
        drive.SetEnv(Drive.Synchronized, synchronized);
        // Any one of these is enough: not synchronized, configuration update disabled for an
        // upload, assignment in progress or factory reset in progress. In each case CNFS still
        // switches to Conf2 but no warning is shown.
        drive.Port.DisableConfigurationUpdate(busy == "upload");
        drive.Port.MultiConfAssignmentInProgress = busy == "assignment";
        drive.Port.factoryResetInProgress = busy == "reset";
        drive.Value("RAM", "CNFS").ChangeFrom(new GPInhibateGPUpdate(), "Config. 2");
        Assert.Equal(eConfId.Conf2, drive.Port.GetActiveConfiguration());
        Assert.Empty(drive.Host.UserFunctions.ShownTitles);
    }

    [Fact]
    public void ForcedLocalLeavesReadOnlyFlagsAlone()
    {
        Drive drive = Drive.Start();
        // While forced local is on, the motor starting does not make TFR read-only.
        drive.SetEnv("CFG#DeviceStates|PRM#ForcedLocal|ATB#value", true);
        drive.SetEnv("CFG#DeviceStates|PRM#MotorRunning|ATB#value", true);
        Assert.False(drive.Attribute("RAM", "TFR", "readonly").AsBoolean());
        drive.SetEnv("CFG#DeviceStates|PRM#ForcedLocal|ATB#value", false);
        drive.SetEnv("CFG#DeviceStates|PRM#MotorRunning|ATB#value", false);
        // Sequence trace: the motor starts with forced local off, so TFR becomes read-only. Forced
        // local then turns on, so the motor stopping leaves TFR read-only.
        drive.SetEnv("CFG#DeviceStates|PRM#MotorRunning|ATB#value", true);
        drive.SetEnv("CFG#DeviceStates|PRM#ForcedLocal|ATB#value", true);
        drive.SetEnv("CFG#DeviceStates|PRM#MotorRunning|ATB#value", false);
        Assert.True(drive.Attribute("RAM", "TFR", "readonly").AsBoolean());
    }

    [Theory]
    [InlineData("YES", 2, "3", "150")]
    [InlineData("YES", 0, "0", "30")]
    [InlineData("NO", 2, "0", "30")]
    public void ParameterSetThreeNeedsChannelTwoActiveAndAssignedWhileSynchronized(string synchronized, int il1r, string set, string acc)
    {
        Drive drive = Drive.Start();
        drive.SetEnv(Drive.Synchronized, synchronized);
        // Only the synchronized case with IL1R 2 activates set 3 and loads its ACC of 150. IL1R 0
        // or no synchronization leaves set "0" and ACC 30.
        drive.Set("RAM", "IL1R", il1r);
        drive.Set("RAM", "CHA2", "LI2");
        Assert.Equal(set, drive.Env("CFG#SketchviewStates|PRM#ParameterSwitchingSet|ATB#ActiveSet").AsString());
        Assert.Equal(acc, drive.Text("RAM", "ACC"));
    }

    [Fact]
    public void Pr4IsInactiveWhilePr2IsNo()
    {
        Drive drive = Drive.Start();
        drive.SetEnv(Drive.Synchronized, "YES");
        drive.Set("RAM", "IL1R", 4);
        // PR4 stays inactive while PR2 is "NO". Assigning PR2 then makes PR4 active while PR2
        // itself reads inactive.
        drive.Set("RAM", "PR4", "LI3");
        Assert.False(drive.Env("CFG#SketchviewStates|PRM#PR4Activation|ATB#value").AsBoolean());
        drive.Set("RAM", "PR2", "LI2");
        Assert.False(drive.Env("CFG#SketchviewStates|PRM#PR2Activation|ATB#value").AsBoolean());
        Assert.True(drive.Env("CFG#SketchviewStates|PRM#PR4Activation|ATB#value").AsBoolean());
    }

    [Fact]
    public void ValueThatCannotBeTransformedComesBackUnchanged()
    {
        Drive drive = Drive.Start();
        // Text that is not a number, such as "abc", comes back unchanged both ways. So does ADD's
        // "OFF", and IL1R's "5" is not scaled.
        Assert.Equal("abc", drive.Port.TransformRealValueToDisplayedValue(drive.Value("RAM", "ACC"), "abc"));
        Assert.Equal("abc", drive.Port.TransformDisplayedValueToRealValue(drive.Value("RAM", "ACC"), "abc"));
        Assert.Equal("OFF", drive.Port.TransformDisplayedValueToRealValue(drive.Value("RAM", "ADD"), "OFF"));
        Assert.Equal("5", drive.Port.TransformRealValueToDisplayedValue(drive.Value("RAM", "IL1R"), "5"));
    }

    [Fact]
    public void BrhAndItsBitsStayInStepBothWays()
    {
        Drive drive = Drive.Start();
        string conf = "Conf0";
        // BRH 5 is binary 101, so the bits read 1,0,1,0,0 from BRH0 to BRH4.
        drive.Set(conf, "BRH", 5);
        Assert.Equal(new[] { "1", "0", "1", "0", "0" }, Enumerable.Range(0, 5).Select(bit => drive.Text(conf, "BRH" + bit)));
        // Setting BRH1 makes binary 111, so BRH becomes 7 in both the model and the interpreter.
        drive.Set(conf, "BRH1", 1);
        Assert.Equal("7", drive.Text(conf, "BRH"));
        Assert.Equal(7, drive.Gp(eConfId.Conf0, "BRH"));
    }

    [Fact]
    public void RamPersistenceFollowsOperateVisibleAndProtectionAndGroupsFollowTheirParameters()
    {
        Drive drive = Drive.Start();
        // Setting OperateVisible or Protection marks that RAM parameter as persisted. Removing a
        // parameter from UserMenu marks the group as persisted.
        drive.Attribute("RAM", "ACC", "OperateVisible").ChangeFrom(Drive.User, true);
        Assert.True(drive.Parameter("RAM", "ACC").Persisted);
        drive.Attribute("RAM", "HSP", "Protection").ChangeFrom(Drive.User, true);
        Assert.True(drive.Parameter("RAM", "HSP").Persisted);
        drive.Group("UserMenu").RemoveParameter("HSP");
        Assert.True(drive.Group("UserMenu").Persisted);
    }

    [Fact]
    public void StandardModeHidesPrintableDataAndExpertSwitchReappliesTheTopology()
    {
        Drive drive = Drive.Start(before: d => d.Host.Topology(Drive.DriveTemp + "Drive_IsStandardMode").ChangeFrom(Drive.User, "YES"), topology: false);
        List<string> visibility = drive.Record("DeviceView.TabsPanel.ChangeVisibilityOfTab");
        // In standard mode, applying topology hides the printable data selection and the
        // parameters tab.
        drive.Host.SystemDevice.ApplyTopology(false);
        Assert.Equal("true", drive.Host.DriveFunctions.FunctionStates["SystemFunctions/SelectPrintableData/Status.hidden"]);
        // Switching to EXPERT_ONLY sets standard mode to "NO" and applies the topology again,
        // which shows the tab. The recorded calls are hide, then show.
        drive.SetEnv("CFG#ApplicativeStates|ATB#SwitchMode", "EXPERT_ONLY");
        Assert.Equal("NO", drive.Host.Topology(Drive.DriveNew + "Drive_IsStandardMode").AsString());
        Assert.Equal(new[] { "DEV#Drive ParametersListTabPage False", "DEV#Drive ParametersListTabPage True" }, visibility);
    }
}
