/*
 * Stand-in for the game's client API (Vintagestory.API.Client): only the types and members this mod
 * and the renderers it patches call. The game implements the interfaces; here ClientHost.cs does.
 */
using Vintagestory.API.Common;
using Vintagestory.API.Common.Entities;

namespace Vintagestory.API.Client
{
    public interface ICoreClientAPI : ICoreAPI
    {
        IInputAPI Input { get; }
        IGuiAPI Gui { get; }
        IClientWorldAccessor World { get; }
    }

    public enum GlKeys { F8 }
    public enum HotkeyType { CharacterControls }
    public class KeyCombination { }

    public interface IInputAPI
    {
        void RegisterHotKey(string hotkeyCode, string name, GlKeys key, HotkeyType type);
        void SetHotKeyHandler(string hotkeyCode, ActionConsumable<KeyCombination> handler);
    }

    public interface IClientWorldAccessor
    {
        IGameCalendar Calendar { get; }
        IClientPlayer Player { get; }
        EntityPos DefaultSpawnPosition { get; }
    }

    public interface IClientPlayer { EntityPlayer Entity { get; } }

    public interface IShaderProgram
    {
        void Use();
        void Uniform(string uniformName, float value);
    }

    public enum EnumRenderStage { Opaque }
}
