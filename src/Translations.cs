/*
 * Maps text keys to English strings. Get returns the key itself when no text exists, and Format
 * fills the numbered placeholders; Format("gs_sail_foglift_needs", 75) gives "Lifting the fog
 * needs Sailing 75".
 */
using System.Collections.Generic;

namespace GrindstoneSkills.Translations
{
    /// <summary>The player-facing texts by key; a key with no text shows as itself.</summary>
    public static class Lang
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            ["gs_swim_breath"] = "Breath",
            ["gs_swim_breath_tooltip"] = "Air left under water. When it runs out you drown, a hit every second.",
            ["gs_sail_foglift_needs"] = "Lifting the fog needs Sailing {0}",
            ["gs_sail_foglift_aboard"] = "Stand aboard a ship to lift the fog",
            ["gs_sail_foglift_wait"] = "The fog can be lifted again in {0}s",
            ["gs_sail_foglift_you"] = "You lift the fog off the ship for {0}",
            ["gs_sail_foglift_other"] = "{0} lifts the fog off the ship for {1}",
            ["gs_sail_foglift_nobody"] = "The fog lifts off the ship for {0}",
        };

        public static string Get(string key)
        {
            return Texts.TryGetValue(key, out var text) ? text : key;
        }

        public static string Format(string key, params object[] args)
        {
            // A text with more placeholders than arguments makes string.Format throw a
            // FormatException.
            return string.Format(Get(key), args);
        }
    }
}
