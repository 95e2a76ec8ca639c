using System.Collections.Generic;
using DeviceToolHost;
using ParametersManager.Valorizations.Attributes;
using Ps2ParametersManager;
using Xunit;

public class LoadTests
{
    [Fact]
    public void NewDeviceGetsTheInterpreterFactorySettings()
    {
        Host host = new Host("D");
        Ps2ParametersManagerBrick brick = new Ps2ParametersManagerBrick();
        brick.Join(host.Kernel, "D#DEV#Drive#DeviceModule.CD.ParameterModel");
        brick.LoadConfiguration("Ps2ParametersManager/Ps2ParametersManager.config.xml");
        brick.LoadModelsFromFiles(new List<string> { "Ps2ParametersManager/DeviceParameters.xml" }, null);
        IAttribute acc = (IAttribute)brick.GetElement("MDL#DeviceParameters|CFG#Conf2|PRM#ACC|ATB#Value");
        Assert.Equal("30", acc.AsString());
    }
}
