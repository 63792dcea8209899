using BepInEx.Configuration;
using UnityEngine;

namespace GrindstoneSkills
{
    /// <summary>Each skill's on/off switch, bound by the plugin.</summary>
    public static class GameSkillSettings
    {
        public static ConfigEntry<bool> Swimming;
        public static ConfigEntry<bool> Sailing;
    }

    public static class SailingSettings
    {
        public static ConfigEntry<KeyCode> FogLiftKey;
    }
}
