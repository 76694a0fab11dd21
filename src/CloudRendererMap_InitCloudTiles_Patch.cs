/*
 * After the cloud renderer builds its tiles, switches the map and colour textures to linear
 * filtering so the shader samples them smoothly rather than blockily.
 */
using FluffyClouds;
using HarmonyLib;
using OpenTK.Graphics.OpenGL;

[HarmonyPatch(typeof(CloudRendererMap), "InitCloudTiles")]
public class CloudRendererMap_InitCloudTiles_Patch
{
    [HarmonyPostfix]
    private static void Postfix(CloudRendererMap __instance)
    {
        SetLinearFilter(__instance.TextureMap);
        SetLinearFilter(__instance.TextureCol);
        // Clears the 2D binding so later texture code does not inherit the last texture set here.
        GL.BindTexture(TextureTarget.Texture2D, 0);
    }

    private static void SetLinearFilter(int texture)
    {
        GL.BindTexture(TextureTarget.Texture2D, texture);
        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
        GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
    }
}
