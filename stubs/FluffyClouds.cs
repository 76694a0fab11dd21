/*
 * Stand-in for the FluffyClouds mod's cloud renderers that this mod patches. They draw nothing:
 * the volumetric renderer holds the client and its shader program, and the map renderer creates
 * its two cloud tile textures with GL, nearest filtered, as a plain renderer would. Harmony patches
 * both methods, so the JIT must not inline them.
 */
using System;
using System.Runtime.CompilerServices;
using OpenTK.Graphics.OpenGL;
using Vintagestory.API.Client;

namespace FluffyClouds
{
    public class CloudRendererVolumetric
    {
        private IShaderProgram program;
        private ICoreClientAPI capi;

        public CloudRendererVolumetric(ICoreClientAPI capi, IShaderProgram program)
        {
            this.capi = capi;
            this.program = program;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnRenderFrame(float deltaTime, EnumRenderStage stage) { }
    }

    public class CloudRendererMap
    {
        public int TextureMap;
        public int TextureCol;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitCloudTiles()
        {
            TextureMap = CreateTexture();
            TextureCol = CreateTexture();
        }

        private static int CreateTexture()
        {
            var texture = GL.GenTexture();
            GL.BindTexture(TextureTarget.Texture2D, texture);
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, 1, 1, 0, PixelFormat.Rgba, PixelType.UnsignedByte, IntPtr.Zero);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
            return texture;
        }
    }
}
