/*
 * Stand-in for the GL context that the game's window makes current: an offscreen OSMesa context
 * (Debian's libosmesa6, software OpenGL with no X server), handed to OpenTK so its GL calls work.
 */
using System;
using System.Runtime.InteropServices;
using OpenTK;
using OpenTK.Graphics;

namespace GameStub
{
    public static class GlContext
    {
        private const string OSMesa = "libOSMesa.so.8";
        private const int Size = 64;
        private static GraphicsContext context;

        [DllImport(OSMesa)] private static extern IntPtr OSMesaCreateContextExt(int format, int depthBits, int stencilBits, int accumBits, IntPtr shareList);
        [DllImport(OSMesa)] private static extern bool OSMesaMakeCurrent(IntPtr ctx, IntPtr buffer, int type, int width, int height);
        [DllImport(OSMesa)] private static extern IntPtr OSMesaGetProcAddress(string funcName);
        [DllImport(OSMesa)] private static extern IntPtr OSMesaGetCurrentContext();

        /// <summary>Creates the context once and makes it current on this thread.</summary>
        public static void MakeCurrent()
        {
            if (context != null) return;
            var ctx = OSMesaCreateContextExt(0x1908 /* GL_RGBA */, 24, 8, 0, IntPtr.Zero);
            if (ctx == IntPtr.Zero || !OSMesaMakeCurrent(ctx, Marshal.AllocHGlobal(Size * Size * 4), 0x1401 /* GL_UNSIGNED_BYTE */, Size, Size))
                throw new InvalidOperationException("OSMesa could not make a GL context current; install libosmesa6");
            context = new GraphicsContext(new ContextHandle(ctx), OSMesaGetProcAddress, () => new ContextHandle(OSMesaGetCurrentContext()));
        }
    }
}
