/*
 * Test helper that starts a Ps2ParametersManagerBrick on a host in a fixed order (join, optional
 * hook, configuration, models, post-initialization, optional topology), then reaches its elements
 * by building MDL#..|CFG#..|PRM#..|ATB#.. paths. Tests read and change attributes with User as the
 * source, read interpreter values by configuration id and record calls to internal services.
 */
using System;
using System.Collections.Generic;
using DeviceToolHost;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using Ps2ParametersManager;
using static Ps2ParametersManager.Ps2ParametersManagerBrick;

public sealed class Drive
{
    public const string ConfigFile = "Ps2ParametersManager/Ps2ParametersManager.config.xml";
    public const string ModelFile = "Ps2ParametersManager/DeviceParameters.xml";
    /// <summary>
    /// Has no MDL# part, so Env looks it up under MDL#Environment; DriveNew and DriveTemp end with
    /// ATB# so the caller appends the attribute id.
    /// </summary>
    public const string Synchronized = "CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
    public const string DriveNew = "MDL#Topology|CFG#Drive_New|PRM#Drive_Identification|ATB#";
    public const string DriveTemp = "MDL#Topology|CFG#Drive_Temp|PRM#Drive_Identification|ATB#";
    public const string Persist = "MDL#ExtraDataPM|CFG#ErrorStaus|ATB#Persist";

    public static readonly object User = new object();

    public Host Host { get; } = new Host("D");

    public Ps2ParametersManagerBrick Brick { get; } = new Ps2ParametersManagerBrick();

    public Ps2ParametersManagerPort Port { get; private set; }

    public static Drive Start(Action<Drive> before = null, bool topology = true, string data = null, string config = ConfigFile, Action<Ps2ParametersManagerBrick> load = null)
    {
        Drive drive = new Drive();
        // Joining comes first because the brick needs the kernel; the before hook runs after it
        // and ahead of the configuration, so a test can prepare the host in between.
        drive.Brick.Join(drive.Host.Kernel, "D#DEV#Drive#DeviceModule.CD.ParameterModel");
        before?.Invoke(drive);
        drive.Brick.LoadConfiguration(config);
        drive.Port = (Ps2ParametersManagerPort)drive.Brick.parameterManagerPort;
        if (load == null)
        {
            // A null data gives a null buffer list, which the base brick reads as no saved data.
            drive.Brick.LoadModelsFromFiles(new List<string> { ModelFile }, data == null ? null : new List<string> { data });
        }
        else
        {
            load(drive.Brick);
        }
        drive.Brick.PostInitialize();
        if (topology)
        {
            drive.Host.SystemDevice.ApplyTopology(false);
        }
        return drive;
    }

    public static string Saved(string conf, string mnemo, string value)
    {
        // Builds the saved-data XML that the brick applies by path, e.g. Saved("C", "M", "5")
        // gives one Value element with path MDL#DeviceParameters|CFG#C|PRM#M|ATB#Value and text 5.
        return "<ModelData><Value path=\"MDL#DeviceParameters|CFG#" + conf + "|PRM#" + mnemo + "|ATB#Value\">" + value + "</Value></ModelData>";
    }

    public IExtendedAttribute Attribute(string conf, string mnemo, string id)
    {
        return (IExtendedAttribute)Brick.GetElement("MDL#DeviceParameters|CFG#" + conf + "|PRM#" + mnemo + "|ATB#" + id);
    }

    public IExtendedAttribute Value(string conf, string mnemo)
    {
        return Attribute(conf, mnemo, "Value");
    }

    public string Text(string conf, string mnemo)
    {
        return Value(conf, mnemo).AsString();
    }

    public bool Set(string conf, string mnemo, object value)
    {
        return Value(conf, mnemo).ChangeFrom(User, value);
    }

    public IParameter Parameter(string conf, string mnemo)
    {
        return (IParameter)Value(conf, mnemo).Parent;
    }

    public IGroup Group(string id)
    {
        return (IGroup)Brick.GetElement("MDL#DeviceParameters|GRP#" + id);
    }

    public int Gp(eConfId conf, string mnemo)
    {
        // Reads the interpreter's current value for that configuration id directly, not through
        // the attribute.
        return Port.DicoGpByConfId[conf].ps2Interpreter.GetParameterCurrentValueDirectGPRead(mnemo);
    }

    public IAttribute Env(string path)
    {
        // A path that already starts with MDL# is used as is; any other is put under the
        // Environment model.
        return Host.ExtraData(path.StartsWith("MDL#") ? path : "MDL#Environment|" + path);
    }

    public void SetEnv(string path, object value)
    {
        Env(path).ChangeFrom(User, value);
    }

    public List<string> Record(string serviceId)
    {
        List<string> calls = new List<string>();
        // Each call is stored as its arguments joined by spaces and answered with null; the
        // returned list fills as the service is called later.
        Host.Kernel.ServicesManager.RegisterInternalService(serviceId, arguments =>
        {
            calls.Add(string.Join(" ", arguments));
            return null;
        });
        return calls;
    }
}
