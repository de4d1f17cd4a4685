// Stand-in for the Unity engine: logging, the application, the cursor, inspector attributes,
// scenes, the keyboard and the pointer handler interfaces.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine($"[log] {message}");
        public static void LogWarning(object message) => Console.WriteLine($"[warning] {message}");
        public static void LogError(object message) => Console.WriteLine($"[error] {message}");
    }

    public static class Application
    {
        public static bool isPlaying => true;

        /// <summary>Ends the player's run after the current frame or command.</summary>
        public static void Quit() => World.quitRequested = true;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        /// <summary>
        /// Starts Locked here, unlike Unity, where the cursor starts unlocked with
        /// CursorLockMode.None.
        /// </summary>
        public static CursorLockMode lockState { get; set; } = CursorLockMode.Locked;
        public static bool visible { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Carried out at the start of the next frame; an unregistered name changes nothing.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!World.scenes.ContainsKey(sceneName))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            World.pendingScene = sceneName;
        }

        public static Scene GetActiveScene() => new Scene { name = World.activeScene };
    }
}

namespace UnityEngine.InputSystem
{
    using System.Collections.Generic;

    public class KeyControl
    {
        internal bool held;
        internal int pressFrame = -1;

        public bool isPressed => held;
        public bool wasPressedThisFrame => held && pressFrame == World.frameCount;
    }

    /// <summary>Keys held and released by the player's `key` command.</summary>
    public class Keyboard
    {
        /// <summary>
        /// Never null in this stub and holds only six keys, unlike the Input System, where current
        /// is null without a keyboard and every key exists.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();

        public KeyControl dKey { get; } = new KeyControl();
        public KeyControl aKey { get; } = new KeyControl();
        public KeyControl leftArrowKey { get; } = new KeyControl();
        public KeyControl rightArrowKey { get; } = new KeyControl();
        public KeyControl rKey { get; } = new KeyControl();
        public KeyControl spaceKey { get; } = new KeyControl();

        internal Dictionary<string, KeyControl> ByName => new Dictionary<string, KeyControl>
        {
            { "d", dKey }, { "a", aKey }, { "leftArrow", leftArrowKey }, { "rightArrow", rightArrowKey }, { "r", rKey }, { "space", spaceKey }
        };

        internal void ReleaseAll()
        {
            foreach (KeyControl key in ByName.Values) key.held = false;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}
