/*
 * Client-only mod system. After assets load, it replaces the game's volumetric cloud fragment
 * shader with one of this mod's own when a listed other mod is enabled. On client start it applies
 * Harmony patches, loads or creates the settings in a shared static, saves them back and binds F8
 * to toggle the settings dialog. The static config and client API stay null until StartClientSide
 * runs.
 */
using HarmonyLib;
using System;
using Vintagestory.API.Client;
using Vintagestory.API.Common;


namespace CylaLor
{
    public class CylaLorModSystem : ModSystem
    {
        /// <summary>
        /// Shared static, so other code can read the current settings without a reference to this
        /// system; it is assigned only in StartClientSide.
        /// </summary>
        public static ShaderCloudSetting config;
        public static ICoreClientAPI _capi;
        private static Harmony? harmony;
        private const string HarmonyId = "cylaLor.patches";
        public override bool ShouldLoad(EnumAppSide forSide)
        {
            return forSide == EnumAppSide.Client;
        }

        public override void AssetsLoaded(ICoreAPI api)
        {
            // Each call checks one mod id. If both mods are enabled, the second call runs last,
            // and its shader overwrites the one set by the first.
            CheckAndDisableConflict(api, "vintageshaderpolish", "cloudvolumetric.fsh");

            CheckAndDisableConflict(api, "drtagx", "cloudvolumetricdrx.fsh");
        }

        public override void StartClientSide(ICoreClientAPI api)
        {
            _capi = api;

            harmony = new Harmony(HarmonyId);


            // PatchAll scans this assembly for Harmony patch classes and applies them under the id
            // above.
            harmony.PatchAll();

            // --- DIAGNOSTIC LINES ---
            api.Logger.Notification("[CylaLor] Harmony patches applied.");
            // ------------------------
            // Load Config

            config = api.LoadModConfig<ShaderCloudSetting>("EvviniaFuzzyShaderCloud.json");
            // LoadModConfig gives null when the file is absent, so the defaults of a new
            // ShaderCloudSetting are used and then stored.
            if (config == null)
            {
                config = new ShaderCloudSetting();
            }
            // Created once and captured by the hotkey handler, so every toggle shows or hides the
            // same dialog instance.
            var dialog = new GuiDialogCloudShader(_capi);

            //save config file.
            api.StoreModConfig(config, "EvviniaFuzzyShaderCloud.json");

            api.Input.RegisterHotKey("shaderCloudToggle", "Open ShaderCloud Settings", GlKeys.F8, HotkeyType.CharacterControls);
            // Returning true marks the key press as handled.
            api.Input.SetHotKeyHandler("shaderCloudToggle", _ => {
                dialog.Toggle();
                return true;
            });
        }

        private void CheckAndDisableConflict(ICoreAPI api, string conflictModId, String fileToReplaceWith = "cloudvolumetric.fsh")
        {

            
                if (api.ModLoader.IsModEnabled(conflictModId))
                {
                    // Besides registering the replacement under the game location, the code
                    // overwrites this existing asset object's Data, so code already holding that
                    // object sees the new shader source.
                    var asset = api.Assets.TryGet(new AssetLocation("game", "shaders/cloudvolumetric.fsh"));
                    var newShader = api.Assets.TryGet(new AssetLocation("cylalor", "shaders/" + fileToReplaceWith));
                    AssetLocation gameCloud = new AssetLocation("game", "shaders/cloudvolumetric.fsh");
                    // If this mod has no shader under the given name, nothing is replaced and
                    // nothing is logged.
                    if (newShader != null)
                    {
                        api.Assets.Add(gameCloud, newShader);
                        asset.Data = newShader.Data;
                        api.Logger.Notification($"[CylaLor] Detected {conflictModId}, overriding cloudvolumetric.fsh with CylaLor version.");
                    }

                }
            

        }

        public override void Dispose()
        {
            harmony?.UnpatchAll(HarmonyId);
            base.Dispose();
        }

    }
}
