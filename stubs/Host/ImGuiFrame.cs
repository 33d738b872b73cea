// Stand-in of the game's host machinery, written from this project's calls: one ImGui frame, in
// which a mod's ImGui calls run, as ConfigLib's window would draw them.
using System;
using System.Numerics;
using ImGuiNET;

namespace Host
{
    public static class ImGuiFrame
    {
        /// <summary>Why ImGui's native library cannot be used here, or null when it can.</summary>
        public static string Unavailable
        {
            get
            {
                try
                {
                    ImGui.GetVersion();
                    return null;
                }
                catch (Exception e) when (e is DllNotFoundException || e is BadImageFormatException || e is EntryPointNotFoundException)
                {
                    return "ImGui's native library cimgui cannot be loaded on " + System.Runtime.InteropServices.RuntimeInformation.RuntimeIdentifier + ": " + e.Message.Split('\n')[0];
                }
            }
        }

        /// <summary>Draws one frame; returns how many vertices it made.</summary>
        public static int Run(Action draw)
        {
            IntPtr context = ImGui.CreateContext();
            try
            {
                ImGui.SetCurrentContext(context);
                var io = ImGui.GetIO();
                io.DisplaySize = new Vector2(1280, 720);
                io.DeltaTime = 1 / 60f;
                io.Fonts.AddFontDefault();
                io.Fonts.GetTexDataAsRGBA32(out IntPtr _, out int _, out int _);
                io.Fonts.SetTexID((IntPtr)1);
                ImGui.NewFrame();
                draw();
                ImGui.Render();
                return ImGui.GetDrawData().TotalVtxCount;
            }
            finally
            {
                ImGui.DestroyContext(context);
            }
        }
    }
}
