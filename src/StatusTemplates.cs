using UnityEngine;

namespace GrindstoneSkills.StatusTemplates
{
    /// <summary>
    /// One status effect template; the player holds a copy of it, found again by the template's name.
    /// </summary>
    public class StatusTemplate<T> where T : StatusEffect
    {
        private readonly string name;
        // Hashed once: Has runs every frame while the icon shows.
        private readonly int hash;
        private T template;

        public StatusTemplate(string name)
        {
            this.name = name;
            hash = name.GetStableHashCode();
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
            return player.GetSEMan().HaveStatusEffect(hash);
        }

        public T Hold(Player player)
        {
            return player.GetSEMan().AddStatusEffect(Get()) as T;
        }

        public void Drop(Player player)
        {
            player.GetSEMan().RemoveStatusEffect(hash);
        }
    }
}
