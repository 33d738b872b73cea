// Stand-in of the game's API (Vintagestory.API.Client), written from this project's calls.
using System;
using System.Collections.Generic;
using Vintagestory.API.Common;

namespace Vintagestory.API.Client
{
    public partial interface ICoreClientAPI : ICoreAPI
    {
        new IClientWorldAccessor World { get; }
        new IClientNetworkAPI Network { get; }
        new IClientEventAPI Event { get; }
        IRenderAPI Render { get; }
        IShaderAPI Shader { get; }
        IGuiAPI Gui { get; }
        IInputAPI Input { get; }
        ISettings Settings { get; }
        long ElapsedMilliseconds { get; }

        void SendChatMessage(string message);
        void ShowChatMessage(string message);
        void RegisterEntityRendererClass(string className, Type rendererType);
    }

    public partial interface IClientWorldAccessor : IWorldAccessor
    {
        IClientPlayer Player { get; }
    }

    public interface IClientPlayer : IPlayer
    {
        float CameraYaw { get; set; }
        void ShowChatNotification(string message);
    }

    public enum EnumRenderStage { Before, Opaque, OIT, AfterOIT, ShadowFar, ShadowNear, AfterPostProcessing, AfterBlit, Ortho, AfterFinalComposition, Done }

    public interface IRenderer : IDisposable
    {
        double RenderOrder { get; }
        int RenderRange { get; }
        void OnRenderFrame(float deltaTime, EnumRenderStage stage);
    }

    public interface IClientEventAPI : IEventAPI
    {
        event ActionBoolReturn ReloadShader;
        event Action LevelFinalize;
        void RegisterRenderer(IRenderer renderer, EnumRenderStage renderStage, string profilingName = null);
        void UnregisterRenderer(IRenderer renderer, EnumRenderStage renderStage);
    }

    public delegate void NetworkServerMessageHandler<T>(T packet);

    public interface IClientNetworkChannel : INetworkChannel
    {
        new IClientNetworkChannel RegisterMessageType(Type type);
        new IClientNetworkChannel RegisterMessageType<T>();
        IClientNetworkChannel SetMessageHandler<T>(NetworkServerMessageHandler<T> handler);
        void SendPacket<T>(T message);
    }

    public partial interface IClientNetworkAPI : INetworkAPI
    {
        new IClientNetworkChannel RegisterChannel(string channelName);
        IClientNetworkChannel GetChannel(string channelName);
    }

    /// <summary>One kind of client setting (Bool, Int, ...), read and written by name.</summary>
    public interface ISettingsClass<T>
    {
        T this[string key] { get; set; }
        bool Exists(string key);
        void AddWatcher(string key, Action<T> onChanged);
    }

    public interface ISettings
    {
        ISettingsClass<bool> Bool { get; }
        ISettingsClass<int> Int { get; }
        ISettingsClass<float> Float { get; }
        ISettingsClass<string> String { get; }
    }

    /// <summary>
    /// Only a handful of keys exist here, whereas the game's enum covers the whole keyboard.
    /// </summary>
    public enum GlKeys { Unknown = 0, R = 44, W, A, S, D, Space, ShiftLeft, ControlLeft, Q, E, F, LShift = ShiftLeft, LControl = ControlLeft }

    public enum HotkeyType { MovementControls, CharacterControls, GUIOrOtherControls, HelpAndOverlays, CreativeTool, CreativeOrSpectatorTool, DevTool, MouseModifiers, MouseControls }

    public class KeyCombination
    {
        public int KeyCode;
        public bool Ctrl, Alt, Shift;
    }

    public class HotKey
    {
        public string Code;
        public string Name;
        public KeyCombination CurrentMapping;
        public HotkeyType KeyCombinationType;
        public ActionConsumable<KeyCombination> Handler;
    }

    public interface IInputAPI
    {
        Dictionary<string, HotKey> HotKeys { get; }
        bool[] KeyboardKeyState { get; }
        void RegisterHotKey(string hotkeyCode, string name, GlKeys key, HotkeyType type = HotkeyType.CharacterControls, bool altPressed = false, bool ctrlPressed = false, bool shiftPressed = false);
        void SetHotKeyHandler(string hotkeyCode, ActionConsumable<KeyCombination> handler);
    }
}
