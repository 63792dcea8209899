/*
 * Adds the breath status effect to the player, feeds it the remaining seconds and removes it. The
 * effect instance is cached. Show dresses the template and holds it again when nothing is cached
 * or the player no longer has the effect.
 */
namespace GrindstoneSkills
{
    public static class BreathIcon
    {
        private static readonly StatusTemplates.StatusTemplate<BreathEffect> Template = new StatusTemplates.StatusTemplate<BreathEffect>("grindstone_breath");
        private static BreathEffect shown;


        public static void Show(Player player, float left)
        {
            if (shown == null || !Template.Has(player))
            {
                Dress(player);
                shown = Template.Hold(player);
            }

            // Hold may yield no instance, so Left is set only when one came back.
            if (shown != null)
            {
                shown.Left = left;
            }
        }


        public static void Hide(Player player)
        {
            shown = null;
            Template.Drop(player);
        }


        private static void Dress(Player player)
        {
            var effect = Template.Get();
            effect.m_name = Translations.Lang.Get("gs_swim_breath");
            effect.m_tooltip = Translations.Lang.Get("gs_swim_breath_tooltip");
            // With no swim skill definition, the icon stays null.
            effect.m_icon = player.GetSkills().GetSkillDef(Skills.SkillType.Swim)?.m_icon;
        }
    }
}
