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
using FluffyClouds;
using GameStub;
using HarmonyLib;
using Newtonsoft.Json.Linq;
using OpenTK.Graphics.OpenGL;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ModTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own empty temporary data
    /// path and never sees another test's config.
    /// </summary>
    private readonly string dataPath = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Console output goes to this writer, so the mod's notifications can be read back from it.
    /// </summary>
    private readonly StringWriter log = new();

    private string ConfigPath => Path.Combine(dataPath, "ModConfig", "EvviniaFuzzyShaderCloud.json");

    /// <summary>
    /// Output is redirected before the client exists, and AssetsLoaded runs before StartClientSide,
    /// in the same order the program uses.
    /// </summary>
    private ClientApi Start(params string[] modIds)
    {
        Console.SetOut(log);
        var api = new ClientApi(dataPath, modIds);
        var mod = new CylaLorModSystem();
        mod.AssetsLoaded(api);
        mod.StartClientSide(api);
        return api;
    }

    /// <summary>
    /// Single throws unless exactly one dialog is open, which also checks that F8 never opens a
    /// second one.
    /// </summary>
    private static GuiComposer Dialog(ClientApi api) => api.OpenedGuis.Single().SingleComposer;

    /// <summary>
    /// Labels are dynamic texts keyed "t_" plus the setting name, and sliders are keyed "s_" plus
    /// it.
    /// </summary>
    private static string Label(ClientApi api, string field) => Dialog(api).GetDynamicText("t_" + field).Text;

    private static void ClickButton(ClientApi api, string text) =>
        Dialog(api).Elements.OfType<GuiElementTextButton>().Single(button => button.Text == text).Click();

    private JObject SavedConfig() => JObject.Parse(File.ReadAllText(ConfigPath));

    /// <summary>
    /// drtagx alone gives the drx shader, vintageshaderpolish alone the plain one, both together
    /// the drx one, and no mod leaves the game's shader with no notification.
    /// </summary>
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
        // One notification is expected for each enabled mod id, in the order the ids are given.
        Assert.Equal(
            modIds.Select(id => $"[Notification] [CylaLor] Detected {id}, overriding cloudvolumetric.fsh with CylaLor version."),
            log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void ClientStart_OnClientOnly_PatchesOnceAfterARejoin_AndWritesDefaultSettingsWhenNoFile()
    {
        Assert.False(new CylaLorModSystem().ShouldLoad(EnumAppSide.Server));
        Assert.True(new CylaLorModSystem().ShouldLoad(EnumAppSide.Client));
        // A first system starts and is disposed, as on leaving a world; after the second start
        // exactly one prefix and one postfix must remain, so a restart neither stacks the patches
        // nor leaves them off.
        var left = new CylaLorModSystem();
        left.StartClientSide(new ClientApi(dataPath, new string[0]));
        left.Dispose();

        Start();

        Assert.Contains("[CylaLor] Harmony patches applied.", log.ToString());
        Assert.Equal(new[] { "InitCloudTiles", "OnRenderFrame" }, Harmony.GetAllPatchedMethods().Select(method => method.Name).OrderBy(name => name));
        Assert.Single(Harmony.GetPatchInfo(AccessTools.Method(typeof(CloudRendererVolumetric), "OnRenderFrame")).Prefixes);
        Assert.Single(Harmony.GetPatchInfo(AccessTools.Method(typeof(CloudRendererMap), "InitCloudTiles")).Postfixes);
        var saved = SavedConfig();
        // With no file, the saved config holds 57 swg_ settings at their defaults, such as -77.5
        // for swg_mainPlaneLow.
        Assert.Equal(57, saved.Properties().Count(property => property.Name.StartsWith("swg_")));
        Assert.Equal(-77.5f, (float)saved["swg_mainPlaneLow"]);
    }

    [Fact]
    public void ClientStart_WithSettingsFile_KeepsEditedValue_DefaultsMissingKeys_DropsUnknownKey()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        // The file holds one edited value and one unknown key; the rewritten file keeps 350, fills
        // swg_cloudDensity with its default of 5, and drops swg_unknown, for 57 keys in all.
        File.WriteAllText(ConfigPath, "{ \"swg_cloudHeight\": 350, \"swg_unknown\": 1 }");

        Start();

        Assert.Equal(350f, CylaLorModSystem.config.swg_cloudHeight);
        var saved = SavedConfig();
        Assert.Equal(350f, (float)saved["swg_cloudHeight"]);
        Assert.Equal(5f, (float)saved["swg_cloudDensity"]);
        Assert.Equal(57, saved.Properties().Count());
        Assert.Null(saved["swg_unknown"]);
    }

    [Fact]
    public void F8_TogglesOneAndTheSameDialog_AndClosingWritesTheSettings()
    {
        var api = Start();

        api.KeyPress(GlKeys.F8);
        var dialog = api.OpenedGuis.Single();
        // Dragging the density slider to 20 stores 2, so each slider step is 0.1 of density.
        Dialog(api).GetSlider("s_swg_cloudDensity").Drag(20);
        api.KeyPress(GlKeys.F8);

        Assert.Empty(api.OpenedGuis);
        Assert.Equal(2f, (float)SavedConfig()["swg_cloudDensity"]);
        // A third press must reopen the very same dialog object, not a new one.
        api.KeyPress(GlKeys.F8);
        Assert.Same(dialog, api.OpenedGuis.Single());
    }

    [Fact]
    public void Dialog_LaysOutTheActiveTabsRows_WithLabelsAndSliderRanges()
    {
        var api = Start();
        api.KeyPress(GlKeys.F8);

        var tabs = Dialog(api).GetHorizontalTabs("tabs");
        Assert.Equal(new[] { "Clouds", "Shape", "Lighting", "Quality", "Sky" }, tabs.Tabs.Select(tab => tab.Name));
        Assert.Equal(0, tabs.activeElement);
        // Tab 0 shows six sliders in two columns at x 0 and 340, in rows 45 apart starting at y
        // 58.
        Assert.Equal(
            new[] { (0.0, 58.0), (0, 103), (0, 148), (340, 58), (340, 103), (340, 148) },
            Dialog(api).Elements.OfType<GuiElementSlider>().Select(slider => (slider.Bounds.fixedX, slider.Bounds.fixedY)));
        Assert.Equal("Cloud Density: 5.0", Label(api, "swg_cloudDensity"));
        Assert.Equal("Cloud Altitude: 200", Label(api, "swg_cloudHeight"));
        Assert.Equal("Edge Softness: 0.35", Label(api, "swg_sampleSmoothCeiling"));
        var altitude = Dialog(api).GetSlider("s_swg_cloudHeight");
        // An altitude of 200 shows as slider value 20, so this slider counts in units of 10 (20 ×
        // 10 = 200), over a range of 0 to 200.
        Assert.Equal((20, 0, 200), (altitude.Value, altitude.Min, altitude.Max));

        // After the click the composer holds only tab 1's rows, so the density slider is no longer
        // found.
        tabs.Click(1);

        Assert.Equal(1, Dialog(api).GetHorizontalTabs("tabs").activeElement);
        Assert.Equal("Cloud Animation Speed: 0.030", Label(api, "swg_sampleDensitiyNoiseSpeed"));
        Assert.Null(Dialog(api).GetSlider("s_swg_cloudDensity"));
    }

    [Fact]
    public void Slider_HoldsAnOutOfRangeValueInside_AndADragWritesStepsTimesStep_ThenTitleBarCloseSaves()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
        File.WriteAllText(ConfigPath, "{ \"swg_cloudDensity\": 50 }");
        var api = Start();
        api.KeyPress(GlKeys.F8);

        // The label and the setting keep the out-of-range 50, while the slider is held at its
        // maximum of 100, since 50 / 0.1 = 500 is beyond it.
        Assert.Equal("Cloud Density: 50.0", Label(api, "swg_cloudDensity"));
        Assert.Equal(100, Dialog(api).GetSlider("s_swg_cloudDensity").Value);
        Assert.Equal(50f, CylaLorModSystem.config.swg_cloudDensity);

        // With Min 0 and Step 1 the stub's Drag sets the value to 37, and the mod stores 37 × 0.1
        // = 3.7.
        Dialog(api).GetSlider("s_swg_cloudDensity").Drag(37);
        Assert.Equal(3.7f, CylaLorModSystem.config.swg_cloudDensity);
        Assert.Equal("Cloud Density: 3.7", Label(api, "swg_cloudDensity"));

        // Closing through the title bar saves the settings, just as a second F8 does.
        Dialog(api).Elements.OfType<GuiElementDialogTitleBar>().Single().Click();
        Assert.Empty(api.OpenedGuis);
        Assert.Equal(3.7f, (float)SavedConfig()["swg_cloudDensity"]);
    }

    [Fact]
    public void ResetThisTab_RestoresOnlyThatTab_ResetAll_RestoresEveryListedField()
    {
        var api = Start();
        api.KeyPress(GlKeys.F8);
        Dialog(api).GetSlider("s_swg_cloudDensity").Drag(20);
        Dialog(api).GetHorizontalTabs("tabs").Click(1);
        Dialog(api).GetSlider("s_swg_noisPosDiv").Drag(100);

        // Reset this tab restores only tab 1's swg_noisPosDiv to its default of 223 and leaves the
        // density of 2 set on tab 0, which only Reset all restores to 5.
        ClickButton(api, "Reset this tab");
        Assert.Equal((223f, 2f), (CylaLorModSystem.config.swg_noisPosDiv, CylaLorModSystem.config.swg_cloudDensity));
        Assert.Equal("Puff Size: 223", Label(api, "swg_noisPosDiv"));

        ClickButton(api, "Reset all");
        Assert.Equal(5f, CylaLorModSystem.config.swg_cloudDensity);
    }

    [Fact]
    public void EachFrame_MakesTheProgramCurrent_AndUploadsEverySettingAsAUniform()
    {
        var api = Start();
        var program = new ShaderProgram();
        var renderer = new CloudRendererVolumetric(api, program);

        renderer.OnRenderFrame(1 / 60f, EnumRenderStage.Opaque);

        Assert.True(program.InUse);
        // Each public field of ShaderCloudSetting must be uploaded under its own name with the
        // config's current value.
        Assert.Equal(
            typeof(ShaderCloudSetting).GetFields().ToDictionary(field => field.Name, field => (float)field.GetValue(CylaLorModSystem.config)),
            program.Uniforms);
        api.KeyPress(GlKeys.F8);
        Dialog(api).GetSlider("s_swg_cloudDensity").Drag(20);
        renderer.OnRenderFrame(1 / 60f, EnumRenderStage.Opaque);
        // A drag made between frames reaches the next frame's uniforms.
        Assert.Equal(2f, program.Uniforms["swg_cloudDensity"]);
    }

    [Fact]
    public void CloudTiles_GetLinearFilters_AndNoTextureStaysBound()
    {
        // GL calls need a current context; MakeCurrent creates it only once, however many tests
        // call it.
        GlContext.MakeCurrent();
        Start();
        var map = new CloudRendererMap();

        map.InitCloudTiles();

        // The stub leaves its second texture bound and both textures nearest filtered, so an
        // unbound slot and linear filters can only come from the patch on InitCloudTiles.
        Assert.Equal(0, GL.GetInteger(GetPName.TextureBinding2D));
        foreach (var texture in new[] { map.TextureMap, map.TextureCol })
        {
            GL.BindTexture(TextureTarget.Texture2D, texture);
            GL.GetTexParameter(TextureTarget.Texture2D, GetTextureParameter.TextureMinFilter, out int min);
            GL.GetTexParameter(TextureTarget.Texture2D, GetTextureParameter.TextureMagFilter, out int mag);
            Assert.Equal(((int)TextureMinFilter.Linear, (int)TextureMagFilter.Linear), (min, mag));
        }
    }
}
