using System.Collections.Generic;
using UnityEngine;

// kleine globale Helfer: allow only one click processing per Unity-frame per 'channel'
public static class InputClickGate
{
    /// <summary>
    /// Maps each channel to the last frame it was claimed; entries are never removed.
    /// </summary>
    static readonly Dictionary<string, int> _channelFrames = new Dictionary<string, int>();

    // returns true only the first time per frame for that channel
    public static bool TryLockThisFrame(string channel = "default")
    {
        // Frame numbers only compare equal within one frame, so the lock releases automatically on
        // the next frame.
        int f = Time.frameCount;
        if (_channelFrames.TryGetValue(channel, out int last))
        {
            if (last == f) return false;
            _channelFrames[channel] = f;
            return true;
        }
        _channelFrames[channel] = f;
        return true;
    }
}
