using BepInEx.Configuration;
using UnityEngine;

namespace GrindstoneSkills.Hotkeys
{
    public static class Hotkey
    {
        // Only the frame the key goes down, so holding it fires once.
        public static bool Pressed(ConfigEntry<KeyCode> setting)
        {
            return Input.GetKeyDown(setting.Value);
        }
    }
}
