// Stand-in for the parts of Unity's UnityEngine that AutoNosh calls. The host sets the clock and
// the key held in a frame; no engine runs behind them.
namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public static class Time
    {
        /// <summary>Seconds since the game started; the host moves it on each frame.</summary>
        public static float time { get; set; }
    }

    public enum KeyCode
    {
        None,
        Backspace, Tab, Return, Escape, Space, Insert, Delete, Home, End, PageUp, PageDown,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        /// <summary>The key that went down this frame, None for a frame without input; set by the host.</summary>
        public static KeyCode KeyDownThisFrame { get; set; }

        public static bool anyKey => KeyDownThisFrame != KeyCode.None;

        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == KeyDownThisFrame;
    }
}
