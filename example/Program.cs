/*
 * The start. The game loads a mod; the game is not here, so this does its part with the stand-ins
 * of stubs/: a client over the data path and the enabled mod ids, a GL context, the mod's systems
 * loaded for the client side, the two cloud renderers, and one host event a line from standard input.
 * Usage: dotnet run --project example -- [--dataPath DIR] [MODID ...]
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CylaLor;
using FluffyClouds;
using GameStub;
using OpenTK.Graphics.OpenGL;
using Vintagestory.API.Client;
using Vintagestory.API.Common;

// With no --dataPath the data path is "data", relative to the working directory; the client reads
// and writes ModConfig files under it.
var dataPath = "data";
var modIds = new List<string>();
// The token after --dataPath is taken as its value, and ++i keeps the loop from reading it again;
// every other token is an enabled mod id, so "--dataPath d drtagx" gives path d and the mod
// drtagx.
for (var i = 0; i < args.Length; i++)
{
    if (args[i] == "--dataPath") dataPath = args[++i];
    else modIds.Add(args[i]);
}

var api = new ClientApi(dataPath, modIds);
// The context must be current before anything calls GL, because InitCloudTiles creates textures
// and the tiles event reads GL state.
GlContext.MakeCurrent();

// Every concrete ModSystem subclass in the mod's assembly is created through its parameterless
// constructor, and only those that load on the client side are kept.
var modSystems = typeof(CylaLorModSystem).Assembly.GetTypes()
    .Where(type => type.IsSubclassOf(typeof(ModSystem)) && !type.IsAbstract)
    .Select(type => (ModSystem)Activator.CreateInstance(type))
    .Where(system => system.ShouldLoad(EnumAppSide.Client))
    .ToList();
// AssetsLoaded runs on every system before the shader is read, so the printed first line shows
// which shader now sits at game:shaders/cloudvolumetric.fsh; the tests expect that line to start
// with // and the shader's own location.
modSystems.ForEach(system => system.AssetsLoaded(api));
var cloudShader = api.Assets.TryGet(new AssetLocation("game", "shaders/cloudvolumetric.fsh"));
Console.WriteLine(Encoding.UTF8.GetString(cloudShader.Data).Split('\n')[0]);
// StartClientSide comes after AssetsLoaded, as in the tests, which show that it registers the F8
// dialog hotkey and applies the Harmony patches before the renderers below are made.
modSystems.ForEach(system => system.StartClientSide(api));

var program = new ShaderProgram();
var volumetric = new CloudRendererVolumetric(api, program);
var map = new CloudRendererMap();

string line;
while ((line = Console.ReadLine()) != null)
{
    // Splitting into at most two parts keeps the rest of the line whole, so "button Reset all"
    // gives the argument "Reset all".
    var words = line.Trim().Split(' ', 2);
    var argument = words.Length > 1 ? words[1] : "";
    // Events act on the most recently opened dialog; with none open the composer is null, every
    // guarded case fails, and the line falls to default, which prints the usage.
    var composer = api.OpenedGuis.LastOrDefault()?.SingleComposer;
    switch (words[0])
    {
        // A key name that does not parse also falls through to default.
        case "key" when Enum.TryParse(argument, out GlKeys key):
            api.KeyPress(key);
            break;
        case "show":
            foreach (var dialog in api.OpenedGuis)
            {
                Console.WriteLine(dialog.GetType().Name);
                dialog.SingleComposer.Elements.ForEach(element => Console.WriteLine("  " + element));
            }
            break;
        case "tab" when composer != null:
            composer.Elements.OfType<GuiElementHorizontalTabs>().First().Click(int.Parse(argument));
            break;
        case "slide" when composer != null:
            var slide = argument.Split(' ');
            composer.GetSlider(slide[0]).Drag(int.Parse(slide[1]));
            break;
        case "button" when composer != null:
            composer.Elements.OfType<GuiElementTextButton>().First(button => button.Text == argument).Click();
            break;
        case "close" when composer != null:
            composer.Elements.OfType<GuiElementDialogTitleBar>().First().Click();
            break;
        case "render":
            volumetric.OnRenderFrame(1 / 60f, EnumRenderStage.Opaque);
            Console.WriteLine("program in use: " + program.InUse);
            foreach (var (name, value) in program.Uniforms) Console.WriteLine(FormattableString.Invariant($"{name} = {value}"));
            break;
        case "tiles":
            map.InitCloudTiles();
            // The current binding is saved and restored at the end, so the binds made for
            // inspection do not change the printed value, which is the one InitCloudTiles left.
            var bound = GL.GetInteger(GetPName.TextureBinding2D);
            foreach (var (name, texture) in new[] { ("TextureMap", map.TextureMap), ("TextureCol", map.TextureCol) })
            {
                GL.BindTexture(TextureTarget.Texture2D, texture);
                GL.GetTexParameter(TextureTarget.Texture2D, GetTextureParameter.TextureMinFilter, out int min);
                GL.GetTexParameter(TextureTarget.Texture2D, GetTextureParameter.TextureMagFilter, out int mag);
                Console.WriteLine($"{name} {texture}: min {(TextureMinFilter)min}, mag {(TextureMagFilter)mag}");
            }
            GL.BindTexture(TextureTarget.Texture2D, bound);
            Console.WriteLine("bound to Texture2D: " + bound);
            break;
        default:
            Console.WriteLine("events: key KEY, show, tab N, slide KEY STEPS, button TEXT, close (the last four on an open dialog), render, tiles");
            break;
    }
}

// Systems are disposed only after standard input ends.
modSystems.ForEach(system => system.Dispose());
