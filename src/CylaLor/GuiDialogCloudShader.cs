/*
 * Provides the in-game settings dialog for the cloud shader: a strip of five tabs, each holding
 * slider rows bound by field name to a float on the shared ShaderCloudSetting configuration.
 * Sliders move in integer steps, and each move writes the scaled value straight into that
 * configuration, which the render patch uploads every frame, so changes show at once. Switching
 * tabs or resetting rebuilds the whole composer from the current configuration values. The
 * configuration is written to the mod config file only when the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

namespace CylaLor;

/// <summary>
/// activeTab is the only per-instance state, and ComposeGui rebuilds the entire layout from it.
/// </summary>
public class GuiDialogCloudShader : GuiDialog
{
    /// <summary>
    /// File name used by StoreModConfig when the dialog closes.
    /// </summary>
    private const string ConfigFile = "EvviniaFuzzyShaderCloud.json";

    private const int ColumnWidth = 320;
    private const int ColumnGap = 20;
    /// <summary>
    /// Distance from one column's left edge to the next: 320 + 20 = 340.
    /// </summary>
    private const int ColumnPitch = ColumnWidth + ColumnGap;
    private const int RowHeight = 45;
    private const int TabsHeight = 25;
    private const int HintWidth = 300;

    /// <summary>
    /// Index into both TabNames and Tabs. It starts at 0, so the dialog opens on the first tab, and
    /// it persists across rebuilds.
    /// </summary>
    private int activeTab;

    private static readonly string[] TabNames = { "Clouds", "Shape", "Lighting", "Quality", "Sky" };

    /// <summary>
    /// Keys must match TabNames indices, because tab clicks pass DataInt and ComposeGui reads
    /// Tabs[activeTab]. Every Field must name a public field of ShaderCloudSetting, or GetField
    /// throws while the tab is built. Min and Max are turned into slider ranges as rounded Min/Step
    /// and Max/Step, so they work best as whole multiples of Step.
    /// </summary>
    private static readonly Dictionary<int, Entry[]> Tabs = new()
    {
        [0] = new Entry[]
        {
            new("swg_cloudDensity", "Cloud Density", "How thick and opaque the clouds look. Higher = denser, more solid clouds.", 0f, 10f, 0.1f),
            new("swg_cloudHeight", "Cloud Altitude", "Moves the whole cloud layer up (higher value = clouds further above you).", 0f, 2000f, 10f),
            new("swg_sampleSmoothCeiling", "Edge Softness", "How strongly cloud shapes are blurred. Higher = softer, smoother outlines.", 0f, 1f, 0.01f),
            new("swg_sampleSmoothMul", "Edge Softness Brightness", "Strength of the blurred copy used for Edge Softness. 0.5 keeps the original shape size; change it to grow/shrink clouds slightly.", 0f, 2f, 0.01f),
            new("swg_sampleColSmoothCeiling", "Colour Blending", "How strongly cloud colours blend into their neighbours. Higher = smoother colour transitions.", 0f, 1f, 0.01f),
            new("swg_sampleColSmoothMul", "Colour Blending Brightness", "Strength of the blurred colour copy. 0.5 keeps colours at their original brightness.", 0f, 2f, 0.01f)
        },
        [1] = new Entry[]
        {
            new("swg_noisPosDiv", "Puff Size", "Size of the puffs and billows. Higher = larger, calmer shapes; lower = small, busy detail.", 10f, 400f, 1f),
            new("swg_sampleDensitiyworldPosMul", "Vertical Stretch", "Stretches the cloud detail pattern vertically.", 0f, 4f, 0.05f),
            new("swg_sampleDensitiyNoiseSpeed", "Cloud Animation Speed", "How fast the clouds slowly morph. 0 = frozen shapes.", 0f, 0.1f, 0.001f),
            new("swg_sampleDensitiysurfaceTurb1", "Top Billow Scale", "Size of the large bulges on the top of clouds.", 0f, 10f, 0.1f),
            new("swg_sampleDensitiysurfaceTurb2", "Top Billow Strength", "How pronounced the large bulges on top are.", 0f, 5f, 0.05f),
            new("swg_sampleDensitiysurfaceTurb3", "Top Fine Detail Scale", "Size of the small details on top of clouds.", 0f, 15f, 0.1f),
            new("swg_sampleDensitiysurfaceTurb4", "Top Fine Detail Strength", "How pronounced the small details on top are.", 0f, 3f, 0.01f),
            new("swg_sampleDensitiyHeightInfluence", "Top Billow Falloff", "How quickly the top billows fade in towards the top of the cloud. Higher = only the very top is affected.", 0f, 4f, 0.05f),
            new("swg_sampleDensitiyTurbDisplace", "Top Flattening", "Pushes the cloud tops down. Higher = flatter cloud tops.", 0f, 2f, 0.01f),
            new("swg_sampleDensitiyTurbBottom1", "Underside Detail Scale", "Size of the roughness on the bottom of clouds.", 0f, 10f, 0.1f),
            new("swg_sampleDensitiyTurbBottom2", "Underside Roughness", "How uneven the bottom of the clouds is.", 0f, 5f, 0.05f),
            new("swg_sampleDensitiyTurbBottom3", "Underside Strength", "Overall strength of the underside effect.", 0f, 2f, 0.01f),
            new("swg_sampleDensitiyCurvedTurbulence", "Underside Rounding", "Blends between sharp (0) and rounded (1) cloud bottoms.", 0f, 1f, 0.01f),
            new("swg_sampleDensitiyTurbDisplaceBottomMod", "Underside Max Droop", "Limits how far the cloud bottoms may hang down.", 0f, 10f, 0.05f),
            new("swg_sampleDensitiySurfaceTurbDiv", "Billow Shading Softness", "Softens how much the billows affect the cloud tint. Higher = less tint variation.", 0.1f, 8f, 0.01f),
            new("swg_sampleDensitiyErosion1", "Wisp Scale", "Size of the wispy gaps eaten into cloud edges.", 0f, 15f, 0.1f),
            new("swg_sampleDensitiyErosion2", "Wisp Amount", "How many wispy gaps appear in the clouds.", 0f, 3f, 0.01f),
            new("swg_sampleDensitiyErosionStrength", "Edge Erosion", "How much the cloud edges are eaten away. Higher = thinner, more ragged clouds.", 0f, 2f, 0.01f)
        },
        [2] = new Entry[]
        {
            new("swg_shadedCloudSplitH", "Underside Zone Height", "Fraction of the cloud (from the bottom) that counts as the 'underside' for the settings below.", 0.01f, 0.99f, 0.01f),
            new("swg_shadedCloudDayBrightMax", "Daylight Influence Limit", "Caps how much the time-of-day light brightens the clouds.", 0f, 2f, 0.01f),
            new("swg_shadedCloudBrightBase", "Base Brightness", "Overall brightness of all clouds.", 0f, 3f, 0.01f),
            new("swg_shadedCloudBrightLow0", "Underside Brightness (Very Bottom)", "Brightness at the very bottom of the clouds.", 0f, 3f, 0.01f),
            new("swg_shadedCloudBrightLow1", "Underside Brightness (Top of Zone)", "Brightness at the upper edge of the underside zone.", 0f, 3f, 0.01f),
            new("swg_shadedCloudBrightHigh", "Cloud Top Brightness", "Brightness of the sunlit upper part of the clouds.", 0f, 8f, 0.05f),
            new("swg_shadedCloudBlueLow0", "Underside Blue Tint (Very Bottom)", "Blue tint at the very bottom of clouds.", 0f, 1f, 0.01f),
            new("swg_shadedCloudBlueLow1", "Underside Blue Tint (Top of Zone)", "Blue tint at the upper edge of the underside zone.", 0f, 1f, 0.01f),
            new("swg_shadedCloudBlueHigh", "Cloud Top Blue Tint", "Blue tint on the upper part of clouds.", 0f, 1f, 0.01f),
            new("swg_shadedCloudGreySumLimit", "Dark Sky Greying Threshold", "Greying only applies when the cloud colour is darker than this (dusk, night, storms).", 0f, 3f, 0.01f),
            new("swg_shadedCloudGreyEdge", "Greying Range", "How wide a range of dark colours gets the grey-blue tint.", 0.01f, 1f, 0.01f),
            new("swg_shadedCloudGreyStrength", "Greying Strength", "How strongly dark clouds are tinted grey-blue.", 0f, 15f, 0.05f),
            new("swg_shadedCloudGreyMax", "Greying Maximum", "Upper limit of the grey-blue tint.", 0f, 1f, 0.01f),
            new("swg_shadedCloudTurbEdge", "Tint Patch Range", "How far the billows have to reach before they colour the cloud.", 0.01f, 2f, 0.01f),
            new("swg_shadedCloudTurbUpper", "Cloud Top Warm Tint", "Yellowish tint on the billowing tops of clouds.", 0f, 1f, 0.01f),
            new("swg_shadedCloudTurbLower", "Underside Dark Tint", "Dark greenish tint in the billowing undersides.", 0f, 1f, 0.01f)
        },
        [3] = new Entry[]
        {
            new("swg_traverseStepsMin", "Minimum Quality Steps", "Fewest samples used per pixel. Lower = faster but can look grainy.", 4f, 128f, 1f),
            new("swg_traverseStepsMax", "Maximum Quality Steps", "Most samples used per pixel. Lower = better FPS, higher = smoother clouds.", 4f, 256f, 1f),
            new("swg_traverseVerticalBias", "Looking-Up Extra Quality", "Extra samples when looking up at the sky.", 0f, 8f, 0.05f),
            new("swg_traverseSkipGrow", "Empty Sky Skip Speed", "How quickly empty sky is skipped. Higher = faster, but thin clouds may be missed.", 1f, 3f, 0.05f),
            new("swg_traverseSkipMax", "Empty Sky Skip Limit", "Largest jump allowed through empty sky.", 1f, 16f, 0.5f),
            new("swg_traverseStartOffset", "Grain Animation", "How much the sampling pattern changes every frame to hide banding.", 0f, 1f, 0.01f),
            new("swg_ditherStrength", "Anti-Banding Noise", "Strength of the noise that hides colour banding. 0 = off.", 0f, 3f, 0.1f),
            new("swg_mainDitherScale", "Anti-Banding Scale", "Higher = weaker, finer anti-banding noise.", 0f, 10000f, 10f),
            new("swg_traverseRefStep", "Density Step Reference", "Keeps cloud opacity consistent between quality steps. Normally leave at 1.", 0.25f, 4f, 0.05f),
            new("swg_traverseDarkLimit", "Dark Cloud Threshold", "Clouds darker than this become denser (storm clouds).", 0f, 1f, 0.01f),
            new("swg_traverseDarkBoost", "Dark Cloud Extra Density", "How much denser dark clouds become.", 0f, 5f, 0.05f),
            new("swg_traverseOitDist", "Transparency Depth Scale", "Distance scale for sorting clouds against transparent objects (water, glass, particles).", 1f, 200f, 1f),
            new("swg_traverseOitRange", "Transparency Depth Range", "Distance range for sorting clouds against transparent objects.", 10f, 2000f, 10f)
        },
        [4] = new Entry[]
        {
            new("swg_mainCurve", "Horizon Curvature", "Bends the cloud layer down towards the horizon like a planet. 0 = flat.", 0f, 0.5f, 0.005f),
            new("swg_mainWarp", "Sky Wobble", "Wobble of the clouds during in-game perception effects (e.g. temporal instability).", 0f, 0.2f, 0.001f),
            new("swg_mainPlaneLow", "Cloud Layer Bottom", "Lower limit of the cloud layer, relative to the cloud altitude.", -500f, 0f, 0.5f),
            new("swg_mainPlaneHigh", "Cloud Layer Top", "Upper limit of the cloud layer, relative to the cloud altitude.", 0f, 2000f, 1f)
        }
    };

    public override string ToggleKeyCombinationCode => "cloudshadergui";

    public GuiDialogCloudShader(ICoreClientAPI capi) : base(capi)
    {
        // Composed in the constructor, so the composer already exists before the dialog is first
        // shown.
        this.capi = capi;
        ComposeGui();
    }

    /// <summary>
    /// A misspelled field name fails with an ArgumentException instead of producing a slider bound
    /// to nothing.
    /// </summary>
    private static FieldInfo GetField(string name)
    {
        return typeof(ShaderCloudSetting).GetField(name)
               ?? throw new ArgumentException("Field '" + name + "' not found on ShaderCloudSetting");
    }

    /// <summary>
    /// Reads the field from the shared configuration through reflection and converts the boxed
    /// value to float.
    /// </summary>
    private static float GetValue(string field)
    {
        return Convert.ToSingle(GetField(field).GetValue(CylaLorModSystem.config));
    }

    /// <summary>
    /// Writes straight into the shared configuration object, so the render patch picks up the new
    /// value on its next frame.
    /// </summary>
    private static void SetValue(string field, float value)
    {
        GetField(field).SetValue(CylaLorModSystem.config, value);
    }

    /// <summary>
    /// Decimal places follow the step size. Step 10 gives 0 places, 0.1 gives 1, 0.05 gives 2 and
    /// 0.001 gives 3, so 0.3 with step 0.01 shows "0.30". Invariant culture keeps a dot as the
    /// separator in every locale.
    /// </summary>
    private static string FormatValue(Entry entry, float value)
    {
        var decimals = entry.Step >= 1f ? 0 : entry.Step >= 0.1f ? 1 : entry.Step >= 0.01f ? 2 : 3;
        return value.ToString("F" + decimals, CultureInfo.InvariantCulture);
    }

    private void ComposeGui()
    {
        var entries = Tabs[activeTab];
        // Rounds up so the left column takes the extra row. For example, 13 entries give 7 rows:
        // entries 0–6 go on the left and 7–12 on the right.
        var rowsPerColumn = (entries.Length + 1) / 2;
        // Leaves room under the 25-pixel tab strip before the first row.
        var contentTop = 40;
        // Two columns wide: 340 + 320 = 660 pixels, which is also the width of the tab strip.
        var contentWidth = ColumnPitch + ColumnWidth;
        // Height of the left column, the taller one. It places the reset buttons below both
        // columns, for example 7 × 45 = 315.
        var columnHeight = rowsPerColumn * RowHeight;

        var bgBounds = ElementBounds.Fill.WithFixedPadding(GuiStyle.ElementToDialogPadding);
        // The background grows to enclose its children, so the dialog's height follows the active
        // tab's row count.
        bgBounds.BothSizing = ElementSizing.FitToChildren;

        var dialogBounds = ElementStdBounds.AutosizedMainDialog.WithAlignment(EnumDialogArea.CenterMiddle);

        var tabs = new GuiTab[TabNames.Length];
        for (var tabIndex = 0; tabIndex < tabs.Length; tabIndex++)
        {
            // DataInt carries the tab index back to OnTabClicked.
            tabs[tabIndex] = new GuiTab { Name = TabNames[tabIndex], DataInt = tabIndex };
        }

        var composer = capi.Gui.CreateCompo("cloudshadergui", dialogBounds)
            .AddShadedDialogBG(bgBounds, true, 5, 0.75f)
            .AddDialogTitleBar("Shader Clouds Settings", OnTitleBarClose)
            .BeginChildElements(bgBounds)
            .AddHorizontalTabs(
                tabs,
                ElementBounds.Fixed(0, 0, contentWidth, TabsHeight),
                OnTabClicked,
                CairoFont.WhiteSmallText(),
                CairoFont.WhiteSmallText().WithColor(new[] { 1, 0.9, 0.5, 1 }),
                "tabs");

        for (var entryIndex = 0; entryIndex < entries.Length; entryIndex++)
        {
            var entry = entries[entryIndex];
            // Integer division fills the left column completely before the right column starts.
            var column = entryIndex / rowsPerColumn;
            var row = entryIndex % rowsPerColumn;
            double x = column * ColumnPitch;
            // Each row holds a 20-pixel label at y, a slider at y + 18 and a 40-pixel hover area
            // over both, and rows are 45 pixels apart.
            double y = contentTop + row * RowHeight;

            // Keys prefix the field name with t_ or s_ so labels and sliders can be found again by
            // field. The entry variable is declared inside the loop, so each slider's callback
            // captures its own row.
            composer
                .AddDynamicText("", CairoFont.WhiteSmallText(), ElementBounds.Fixed(x, y, ColumnWidth, 20), "t_" + entry.Field)
                .AddSlider(sliderValue => OnSlider(entry, sliderValue), ElementBounds.Fixed(x, y + 18, ColumnWidth, 20), "s_" + entry.Field)
                .AddHoverText(entry.Hint, CairoFont.WhiteSmallText(), HintWidth, ElementBounds.Fixed(x, y, ColumnWidth, 40));
        }

        // Buttons sit 10 pixels below the left column, for example 40 + 315 + 10 = 365 with 7
        // rows.
        double buttonY = contentTop + columnHeight + 10;

        composer
            .AddSmallButton("Reset this tab", OnResetTab, ElementBounds.Fixed(0, buttonY, 140, 25), EnumButtonStyle.Normal)
            .AddSmallButton("Reset all", OnResetAll, ElementBounds.Fixed(ColumnPitch, buttonY, 100, 25), EnumButtonStyle.Normal)
            .EndChildElements();

        // Assigning a new composer replaces the previous tab's elements, and the tab highlight is
        // then set on the composed strip.
        SingleComposer = composer.Compose();
        SingleComposer.GetHorizontalTabs("tabs").activeElement = activeTab;

        // Sliders hold integer step counts. Cloud Altitude (0–2000, step 10) gets the range 0–200,
        // and a stored 1234 becomes round(123.4) = 123. The label still shows 1234, because it is
        // built from the stored value rather than the slider position.
        foreach (var entry in entries)
        {
            var value = GetValue(entry.Field);
            // Negative ranges work as well: Cloud Layer Bottom, from -500 to 0 with step 0.5,
            // becomes -1000 to 0.
            var min = (int)Math.Round(entry.Min / entry.Step);
            var max = (int)Math.Round(entry.Max / entry.Step);
            // Clamping affects only the slider position; an out-of-range stored value stays in the
            // configuration until the slider is moved.
            var current = Math.Clamp((int)Math.Round(value / entry.Step), min, max);
            SingleComposer.GetSlider("s_" + entry.Field).SetValues(current, min, max, 1, "");
            UpdateLabel(entry, value);
        }
    }

    private void UpdateLabel(Entry entry, float value)
    {
        SingleComposer.GetDynamicText("t_" + entry.Field).SetNewText(entry.Name + ": " + FormatValue(entry, value));
    }

    private bool OnSlider(Entry entry, int sliderValue)
    {
        // Turns the step count back into real units, for example 123 × 10 = 1230. FormatValue
        // rounds the label, so float products such as 3 × 0.1 still display cleanly.
        var value = sliderValue * entry.Step;
        SetValue(entry.Field, value);
        UpdateLabel(entry, value);
        return true;
    }

    private void OnTabClicked(int tabIndex)
    {
        // Switching tabs works by rebuilding the dialog around the new index.
        activeTab = tabIndex;
        ComposeGui();
    }

    private bool OnResetTab()
    {
        // A fresh instance supplies the defaults, which come from ShaderCloudSetting's own field
        // initialisers.
        var defaults = new ShaderCloudSetting();
        // Only the fields listed on the current tab are reset; edits on other tabs are kept.
        foreach (var entry in Tabs[activeTab])
        {
            SetValue(entry.Field, Convert.ToSingle(GetField(entry.Field).GetValue(defaults)));
        }

        // Rebuilt so the sliders and labels show the restored values.
        ComposeGui();
        return true;
    }

    private bool OnResetAll()
    {
        var defaults = new ShaderCloudSetting();
        // Covers every field listed on any tab; fields of ShaderCloudSetting that appear in no tab
        // are left unchanged.
        foreach (var entries in Tabs.Values)
        {
            foreach (var entry in entries)
            {
                SetValue(entry.Field, Convert.ToSingle(GetField(entry.Field).GetValue(defaults)));
            }
        }

        ComposeGui();
        return true;
    }

    private void OnTitleBarClose()
    {
        // Closes through TryClose rather than hiding the dialog directly.
        TryClose();
    }

    public override void OnGuiClosed()
    {
        // Slider moves and resets already live in the configuration object, so this single save
        // persists everything changed while the dialog was open.
        capi.StoreModConfig(CylaLorModSystem.config, ConfigFile);
        base.OnGuiClosed();
    }

    /// <summary>
    /// One slider row: the configuration field name, its label, its hover hint, and its range and
    /// step in real units.
    /// </summary>
    private record Entry(string Field, string Name, string Hint, float Min, float Max, float Step);
}
