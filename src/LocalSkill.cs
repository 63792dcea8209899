/*
 * Reads the local player's skills: Factor passes on the skill factor, and Reached is true when the
 * level equals or exceeds the given one.
 */
namespace GrindstoneSkills
{
    /// <summary>The local player's skills.</summary>
    public static class LocalSkill
    {
        public static float Factor(Skills.SkillType type)
        {
            return Player.m_localPlayer.GetSkills().GetSkillFactor(type);
        }

        public static bool Reached(Skills.SkillType type, float level)
        {
            return Player.m_localPlayer.GetSkills().GetSkillLevel(type) >= level;
        }
    }
}
