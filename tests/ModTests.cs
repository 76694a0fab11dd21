/*
 * One test a job of the mod, through CylaLorModSystem as the start joins it: the stand-in client
 * over a fresh data path, AssetsLoaded, StartClientSide, then the host's events. The mod keeps
 * static state (its config, Harmony patches), so the tests run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CylaLor;
using GameStub;
using Vintagestory.API.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ModTests
{
    private readonly string dataPath = Directory.CreateTempSubdirectory().FullName;
    private readonly StringWriter log = new();

    [Theory]
    [InlineData("cylalor:shaders/cloudvolumetricdrx.fsh", "drtagx")]
    [InlineData("cylalor:shaders/cloudvolumetric.fsh", "vintageshaderpolish")]
    [InlineData("cylalor:shaders/cloudvolumetricdrx.fsh", "vintageshaderpolish", "drtagx")]
    [InlineData("game:shaders/cloudvolumetric.fsh")]
    public void AssetsLoaded_PutsTheShaderOfTheEnabledModInPlaceOfTheGames(string expected, params string[] modIds)
    {
        Console.SetOut(log);
        var api = new ClientApi(dataPath, modIds);

        new CylaLorModSystem().AssetsLoaded(api);

        var shader = Encoding.UTF8.GetString(api.Assets.TryGet(new AssetLocation("game", "shaders/cloudvolumetric.fsh")).Data);
        Assert.StartsWith("// " + expected + " ", shader);
        Assert.Equal(
            modIds.Select(id => $"[Notification] [CylaLor] Detected {id}, overriding cloudvolumetric.fsh with CylaLor version."),
            log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }
}
