// The start: does the host's part (kernel, host bricks, topology) and loads the PS2 parameters manager brick on the
// shipped data, then prints the active configuration and the RAM parameters.
using System;
using System.Collections.Generic;
using DeviceToolHost;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using Ps2ParametersManager;

Host host = new Host("Domain1");
Ps2ParametersManagerBrick brick = new Ps2ParametersManagerBrick();
brick.Join(host.Kernel, "Domain1#DEV#Drive#DeviceModule.CD.ParameterModel");
brick.LoadConfiguration("Ps2ParametersManager/Ps2ParametersManager.config.xml");
brick.LoadModelsFromFiles(new List<string> { "Ps2ParametersManager/DeviceParameters.xml" }, null);
brick.PostInitialize();
host.SystemDevice.ApplyTopology(false);

Console.WriteLine("Active configuration: {0}", brick.GetActiveConfiguration());
IConfiguration ram = (IConfiguration)brick.GetElement("MDL#DeviceParameters|CFG#RAM");
foreach (IParameter parameter in ram.GetParameters())
{
    IAttribute value = parameter.GetAttribute("Value");
    IAttribute unit = parameter.GetAttribute("UnitLabel");
    IAttribute min = parameter.GetAttribute("MinValue");
    IAttribute max = parameter.GetAttribute("MaxValue");
    Console.WriteLine("{0,-6} {1,-12} {2,-3} {3}", parameter.Id, value.AsDisplayedValue(), unit == null ? string.Empty : unit.AsString(), min == null ? string.Empty : "[" + min.AsString() + ";" + max.AsString() + "]");
}
brick.Release();
