// Stand-in of the ConfigLib mod's API (mod id "configlib"), written from this project's calls: it
// keeps the screens that mods register and draws one with ImGui when asked.
using System;
using System.Collections.Generic;
using Vintagestory.API.Common;

namespace ConfigLib
{
    public class ControlButtons
    {
        public bool Save;
        public bool Defaults;
    }

    public class ConfigLibModSystem : ModSystem
    {
        private readonly Dictionary<string, Action<string, ControlButtons>> customConfigs = new Dictionary<string, Action<string, ControlButtons>>();

        public override bool ShouldLoad(EnumAppSide forSide) => forSide == EnumAppSide.Client;

        public void RegisterCustomConfig(string domain, Action<string, ControlButtons> drawDelegate)
        {
            customConfigs[domain] = drawDelegate;
        }

        public IEnumerable<string> Domains => customConfigs.Keys;

        /// <summary>Draws the domain's screen once inside an ImGui frame, with the buttons as pressed; returns the vertices drawn.</summary>
        public int Draw(string domain, ControlButtons buttons)
        {
            if (!customConfigs.TryGetValue(domain, out var draw)) throw new ArgumentException("no config screen for " + domain);
            return Host.ImGuiFrame.Run(() =>
            {
                if (ImGuiNET.ImGui.Begin(domain))
                {
                    draw(domain, buttons);
                }
                ImGuiNET.ImGui.End();
            });
        }
    }
}
