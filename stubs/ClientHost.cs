/*
 * Stand-in for the game client, the host that loads the mod: one object serving the client API's
 * interfaces. It reads assets from assets/<domain>/<path> beside the program, knows the enabled mod
 * ids it is given, logs to the console, reads and writes ModConfig files as JSON under the data
 * path, keeps hotkeys and open dialogs, and holds a world with a calendar, a player and a spawn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;

namespace GameStub
{
    public class ClientApi : ICoreClientAPI, IModLoader, IAssetManager, ILogger, IInputAPI, IGuiAPI,
        IClientWorldAccessor, IClientPlayer, IGameCalendar
    {
        private readonly string dataPath;
        private readonly HashSet<string> enabledModIds;
        private readonly Dictionary<AssetLocation, IAsset> assets = new();
        private readonly Dictionary<string, GlKeys> hotkeys = new();
        private readonly Dictionary<string, ActionConsumable<KeyCombination>> hotkeyHandlers = new();

        public ClientApi(string dataPath, IEnumerable<string> enabledModIds)
        {
            this.dataPath = dataPath;
            this.enabledModIds = new HashSet<string>(enabledModIds);
            var assetsFolder = Path.Combine(AppContext.BaseDirectory, "assets");
            foreach (var file in Directory.EnumerateFiles(assetsFolder, "*", SearchOption.AllDirectories))
            {
                var parts = Path.GetRelativePath(assetsFolder, file).Replace('\\', '/').Split('/', 2);
                assets[new AssetLocation(parts[0], parts[1])] = new Asset { Data = File.ReadAllBytes(file) };
            }
        }

        public IModLoader ModLoader => this;
        public IAssetManager Assets => this;
        public ILogger Logger => this;
        public IInputAPI Input => this;
        public IGuiAPI Gui => this;
        public IClientWorldAccessor World => this;

        public bool IsModEnabled(string modId) => enabledModIds.Contains(modId);

        public IAsset TryGet(AssetLocation location) => assets.GetValueOrDefault(location);
        public void Add(AssetLocation location, IAsset asset) => assets[location] = asset;

        public void Notification(string message) => Console.WriteLine("[Notification] " + message);

        public T LoadModConfig<T>(string filename)
        {
            var path = Path.Combine(dataPath, "ModConfig", filename);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default;
        }

        public void StoreModConfig<T>(T data, string filename)
        {
            var folder = Directory.CreateDirectory(Path.Combine(dataPath, "ModConfig")).FullName;
            File.WriteAllText(Path.Combine(folder, filename), JsonConvert.SerializeObject(data, Formatting.Indented));
        }

        public void RegisterHotKey(string hotkeyCode, string name, GlKeys key, HotkeyType type) => hotkeys[hotkeyCode] = key;
        public void SetHotKeyHandler(string hotkeyCode, ActionConsumable<KeyCombination> handler) => hotkeyHandlers[hotkeyCode] = handler;

        /// <summary>A key press: calls the handler of each hotkey bound to that key.</summary>
        public void KeyPress(GlKeys key)
        {
            foreach (var (code, boundKey) in hotkeys)
            {
                if (boundKey == key && hotkeyHandlers.TryGetValue(code, out var handler)) handler(new KeyCombination());
            }
        }

        public GuiComposer CreateCompo(string dialogName, ElementBounds bounds) => new();
        public List<GuiDialog> OpenedGuis { get; } = new();

        public IGameCalendar Calendar => this;
        public IClientPlayer Player => this;
        public EntityPlayer Entity { get; } = new();
        public EntityPos DefaultSpawnPosition { get; } = new();

        private class Asset : IAsset { public byte[] Data { get; set; } }
    }

    /// <summary>The game's shader program: remembers whether it is in use and each uniform given.</summary>
    public class ShaderProgram : IShaderProgram
    {
        public bool InUse;
        public readonly SortedDictionary<string, float> Uniforms = new();
        public void Use() => InUse = true;
        public void Uniform(string uniformName, float value) => Uniforms[uniformName] = value;
    }
}
