/*
 * Stand-in for the game's common API (Vintagestory.API.Common and friends): only the types and
 * members this mod calls. The game implements the interfaces; here ClientHost.cs does.
 */
using Vintagestory.API.Client;
using Vintagestory.API.MathTools;

namespace Vintagestory.API.Common
{
    public enum EnumAppSide { Server, Client, Universal }

    public delegate bool ActionConsumable();
    public delegate bool ActionConsumable<T>(T t);

    public abstract class ModSystem
    {
        public virtual bool ShouldLoad(EnumAppSide forSide) => true;
        public virtual void AssetsLoaded(ICoreAPI api) { }
        public virtual void StartClientSide(ICoreClientAPI api) { }
        public virtual void Dispose() { }
    }

    public interface ICoreAPI
    {
        IModLoader ModLoader { get; }
        IAssetManager Assets { get; }
        ILogger Logger { get; }
        /// <summary>Null when the file is absent.</summary>
        T LoadModConfig<T>(string filename);
        void StoreModConfig<T>(T data, string filename);
    }

    public interface IModLoader { bool IsModEnabled(string modId); }

    public interface IAssetManager
    {
        /// <summary>Null when no asset is at that location.</summary>
        IAsset TryGet(AssetLocation location);
        /// <summary>Puts the asset at that location, replacing any there.</summary>
        void Add(AssetLocation location, IAsset asset);
    }

    public interface IAsset { byte[] Data { get; set; } }

    public record AssetLocation(string Domain, string Path);

    public interface ILogger { void Notification(string message); }

    public interface IGameCalendar { }

    public class EntityPlayer { public Vec3d CameraPos = new(); }
}

namespace Vintagestory.API.Common.Entities
{
    public class EntityPos { public double X, Y, Z; }
}

namespace Vintagestory.API.MathTools
{
    public class Vec3d { public double X, Y, Z; }
}
