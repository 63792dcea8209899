using UnityEngine;

namespace GrindstoneSkills
{
    public static class SkillPage
    {
        /// <summary>A duration as the player reads it: 120 gives "2m", 90 gives "1m 30s", 45 gives "45s".</summary>
        public static string Duration(float seconds)
        {
            var whole = Mathf.CeilToInt(seconds);
            var minutes = whole / 60;
            var rest = whole % 60;
            if (minutes == 0)
            {
                return rest + "s";
            }
            return rest == 0 ? minutes + "m" : minutes + "m " + rest + "s";
        }
    }
}
