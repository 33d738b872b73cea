// Stand-in of the game's host machinery, written from this project's calls: the client's API,
// with settings, hotkeys, chat and the block-info HUD.
using System;
using System.Collections.Generic;
using Vintagestory.API.Client;
using Vintagestory.API.Common;
using Vintagestory.Client.NoObf;

namespace Host
{
    public class HostSettingsClass<T> : ISettingsClass<T>
    {
        private readonly Dictionary<string, T> values = new Dictionary<string, T>();
        private readonly Dictionary<string, List<Action<T>>> watchers = new Dictionary<string, List<Action<T>>>();

        public T this[string key]
        {
            get => values.TryGetValue(key, out var v) ? v : default;
            set
            {
                values[key] = value;
                if (watchers.TryGetValue(key, out var list)) foreach (var w in list.ToArray()) w(value);
            }
        }

        public bool Exists(string key) => values.ContainsKey(key);

        public void AddWatcher(string key, Action<T> onChanged)
        {
            if (!watchers.TryGetValue(key, out var list)) watchers[key] = list = new List<Action<T>>();
            list.Add(onChanged);
        }
    }

    public class HostSettings : ISettings
    {
        public ISettingsClass<bool> Bool { get; } = new HostSettingsClass<bool>();
        public ISettingsClass<int> Int { get; } = new HostSettingsClass<int>();
        public ISettingsClass<float> Float { get; } = new HostSettingsClass<float>();
        public ISettingsClass<string> String { get; } = new HostSettingsClass<string>();
    }

    public class HostInput : IInputAPI
    {
        public Dictionary<string, HotKey> HotKeys { get; } = new Dictionary<string, HotKey>();
        public bool[] KeyboardKeyState { get; } = new bool[512];

        public void RegisterHotKey(string hotkeyCode, string name, GlKeys key, HotkeyType type = HotkeyType.CharacterControls, bool altPressed = false, bool ctrlPressed = false, bool shiftPressed = false)
        {
            HotKeys[hotkeyCode] = new HotKey
            {
                Code = hotkeyCode,
                Name = name,
                KeyCombinationType = type,
                CurrentMapping = new KeyCombination { KeyCode = (int)key, Alt = altPressed, Ctrl = ctrlPressed, Shift = shiftPressed },
            };
        }

        public void SetHotKeyHandler(string hotkeyCode, ActionConsumable<KeyCombination> handler)
        {
            HotKeys[hotkeyCode].Handler = handler;
        }

        /// <summary>The keys the player's movement controls are on.</summary>
        public static readonly Dictionary<string, GlKeys> ControlKeys = new Dictionary<string, GlKeys>
        {
            ["forward"] = GlKeys.W, ["backward"] = GlKeys.S, ["left"] = GlKeys.A, ["right"] = GlKeys.D,
            ["jump"] = GlKeys.Space, ["sneak"] = GlKeys.ShiftLeft, ["sprint"] = GlKeys.ControlLeft,
        };

        /// <summary>Holds down or lets go of the key a movement control is on.</summary>
        public void HoldControlKey(string control, bool down)
        {
            if (ControlKeys.TryGetValue(control, out var key)) KeyboardKeyState[(int)key] = down;
        }

        /// <summary>Presses a hotkey: its handler runs; returns false for an unknown code.</summary>
        public bool Press(string hotkeyCode)
        {
            if (!HotKeys.TryGetValue(hotkeyCode, out var hotkey)) return false;
            hotkey.Handler?.Invoke(hotkey.CurrentMapping);
            return true;
        }
    }

    public partial class HostGui : IGuiAPI
    {
        private readonly ClientSide capi;
        public HostGui(ClientSide capi) { this.capi = capi; }
        public List<GuiDialog> OpenedGuis { get; } = new List<GuiDialog>();
        public GuiComposer CreateCompo(string dialogName, ElementBounds bounds) => new GuiComposer(capi, dialogName, bounds);
    }

    public partial class ClientSide : SideApi, ICoreClientAPI
    {
        public readonly HostRender HostRender;
        public readonly HostSettings HostSettings = new HostSettings();
        public readonly HostInput HostInput = new HostInput();
        public readonly HostGui HostGui;
        public HudElementBlockAndEntityInfo BlockInfoHud;

        public ClientSide(GameHost host) : base(host, "client")
        {
            HostRender = new HostRender(this);
            HostGui = new HostGui(this);
            // These settings start from fixed values in this stub; the game reads them from the
            // player's client settings file.
            HostSettings.Bool["showBlockInfoHud"] = true;
            HostSettings.Bool["showMinimapHud"] = false;
            HostSettings.Bool["developerMode"] = false;
            HostSettings.Int["fieldOfView"] = 90;
        }

        public override EnumAppSide Side => EnumAppSide.Client;
        public IClientWorldAccessor World => HostWorld;
        IClientNetworkAPI ICoreClientAPI.Network => Network;
        IClientEventAPI ICoreClientAPI.Event => Events;
        public IRenderAPI Render => HostRender;
        public IShaderAPI Shader => HostRender;
        public IGuiAPI Gui => HostGui;
        public IInputAPI Input => HostInput;
        public ISettings Settings => HostSettings;
        public long ElapsedMilliseconds => Host.ElapsedMilliseconds;

        /// <summary>Composes the block-info HUD now and each time it is switched on.</summary>
        public void OpenBlockInfoHud()
        {
            BlockInfoHud = new HudElementBlockAndEntityInfo(this);
            BlockInfoHud.ComposeBlockInfoHud();
            HostSettings.Bool.AddWatcher("showBlockInfoHud", on => { if (on) BlockInfoHud.ComposeBlockInfoHud(); });
        }

        /// <summary>The block or entity the player looks at has changed: the shown block-info HUD is composed again.</summary>
        public void LookedAtChanged()
        {
            if (HostSettings.Bool["showBlockInfoHud"]) BlockInfoHud?.ComposeBlockInfoHud();
        }

        /// <summary>A chat line typed by the player: the server runs it as a command or as chat.</summary>
        public void SendChatMessage(string message)
        {
            if (message.StartsWith("/")) Host.RunServerCommand(message.Substring(1));
            else Host.Print($"[chat] {Host.ClientPlayer?.PlayerName}: {message}");
        }

        public void ShowChatMessage(string message) => Host.Print("[chat] " + message);

        public void RegisterEntityRendererClass(string className, Type rendererType) => Host.Registry.EntityRendererClasses[className] = rendererType;
    }
}
