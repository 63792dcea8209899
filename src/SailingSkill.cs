namespace GrindstoneSkills
{
    public static class SailingSkill
    {
        /// <summary>The mod's own skill type, numbered from its name so it stays clear of the game's.</summary>
        public static readonly Skills.SkillType Type = (Skills.SkillType)"grindstone_sailing".GetStableHashCode();

        public static bool Active => GameSkillSettings.Sailing.Value;

        public static float Local()
        {
            return Player.m_localPlayer.GetSkills().GetSkillLevel(Type);
        }
    }
}
