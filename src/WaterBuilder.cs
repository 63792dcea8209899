using HarmonyLib;

namespace GrindstoneSkills
{
    /// <summary>
    /// From Swimming 50, build tools stay usable in the water: while the equipment is
    /// handled, the swim timer is parked so the game does not treat the player as swimming.
    /// </summary>
    public static class WaterBuilder
    {
        public const float Level = 50f;
        /// <summary>
        /// A large timer makes the swim check see the player as long out of water while the
        /// equipment code runs.
        /// </summary>
        private const float DryTimer = 999f;

        /// <summary>Swim timer parked while a build piece is active in the water.</summary>
        private static float Dry(Humanoid humanoid, ItemDrop.ItemData item)
        {
            if (humanoid != Player.m_localPlayer || item?.m_shared.m_buildPieces == null)
            {
                // -1 marks that nothing was changed, so Restore leaves the timer alone.
                return -1;
            }
            if (!GameSkillSettings.Swimming.Value || !humanoid.IsSwimming() || !LocalSkill.Reached(Skills.SkillType.Swim, Level))
            {
                return -1;
            }
            var timer = humanoid.m_swimTimer;
            humanoid.m_swimTimer = DryTimer;
            return timer;
        }

        private static void Restore(Humanoid humanoid, float timer)
        {
            if (timer >= 0)
            {
                humanoid.m_swimTimer = timer;
            }
        }

        /// <summary>A build tool in the right hand is not put away while swimming.</summary>
        [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.UpdateEquipment))]
        private static class KeepInHand
        {
            [HarmonyPrefix]
            private static void Prefix(Humanoid __instance, out float __state) => __state = Dry(__instance, __instance.m_rightItem);
            /// <summary>
            /// A finalizer runs even when the patched method throws, so the parked timer is always
            /// put back.
            /// </summary>
            [HarmonyFinalizer]
            private static void Finalizer(Humanoid __instance, float __state) => Restore(__instance, __state);
        }

        /// <summary>A build tool can be equipped while swimming.</summary>
        [HarmonyPatch(typeof(Humanoid), nameof(Humanoid.EquipItem))]
        private static class Equip
        {
            [HarmonyPrefix]
            private static void Prefix(Humanoid __instance, ItemDrop.ItemData item, out float __state) => __state = Dry(__instance, item);
            [HarmonyFinalizer]
            private static void Finalizer(Humanoid __instance, float __state) => Restore(__instance, __state);
        }
    }
}
