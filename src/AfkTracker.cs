/*
 * Reports the seconds elapsed since NoteActivity last stamped Unity's Time.time, or since the
 * class was initialized.
 */
using UnityEngine;

namespace AutoNosh
{
    internal static class AfkTracker
    {
        private static float _lastActiveTime = Time.time;

        internal static float IdleSeconds => Time.time - _lastActiveTime;

        internal static void NoteActivity() => _lastActiveTime = Time.time;
    }
}
