using UnityEngine;

namespace GrindstoneSkills.StatusTemplates
{
    /// <summary>
    /// One status effect template; the player holds a copy of it, found again by the template's name.
    /// </summary>
    public class StatusTemplate<T> where T : StatusEffect
    {
        private readonly string name;
        private T template;

        public StatusTemplate(string name)
        {
            this.name = name;
        }

        // Made on first use, when the engine is up.
        public T Get()
        {
            if (template == null)
            {
                template = ScriptableObject.CreateInstance<T>();
                template.name = name;
            }
            return template;
        }

        public bool Has(Player player)
        {
            return player.GetSEMan().HaveStatusEffect(name.GetStableHashCode());
        }

        public T Hold(Player player)
        {
            return player.GetSEMan().AddStatusEffect(Get()) as T;
        }

        public void Drop(Player player)
        {
            player.GetSEMan().RemoveStatusEffect(name.GetStableHashCode());
        }
    }
}
