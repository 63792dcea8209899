/*
 * Keeps a breath budget while swimming is enabled, a dive is under way, the player is alive and
 * the water level is above the eye. Underwater ticks spend it; in air it refills. Once it is
 * empty, each full second held costs 5% of max health as drowning damage. A shared static holds
 * the budget, with -1 meaning idle, and each step passes it to BreathIcon.
 */
using UnityEngine;


namespace GrindstoneSkills
{
    public static class Breath
    {
        private const float UntrainedSeconds = 20f;
        private const float MoreAt100 = 40f;
        private static float left = -1f;
        public const float DrownShare = 0.05f;
        private static float drownTimer;


        private const float RefillSeconds = 3f;


        /// <summary>
        /// Factor 0.5 gives 20 + 40 × 0.5 = 40 seconds.
        /// </summary>
        public static float Seconds(float factor)
        {
            return UntrainedSeconds + MoreAt100 * factor;
        }


        public static void Tick(Player player, float dt)
        {
            var underwater = GameSkillSettings.Swimming.Value && Diving.Under && !player.IsDead() && player.m_waterLevel > player.m_eye.position.y;
            // Idle and above water means there is nothing to spend or refill.
            if (!underwater && left < 0f)
            {
                return;
            }

            PatchGuard.Guard.Run("breath", tick => Step(tick.player, tick.dt, tick.underwater), (player, dt, underwater));
        }


        private static void Step(Player player, float dt, bool under)
        {
            var seconds = Seconds(LocalSkill.Factor(Skills.SkillType.Swim));
            // The first step after idle starts from a full budget sized by the current skill.
            if (left < 0f)
            {
                left = seconds;
            }

            if (under)
            {
                Hold(player, dt);
            }
            else
            {
                // The rate scales with the budget, so an empty one refills in 3 seconds: a 40 s
                // budget gains about 13.3 per second.
                left += seconds / RefillSeconds * dt;
            }

            if (!under && left >= seconds)
            {
                // Going back to idle stops later ticks and discards any overshoot past full.
                left = -1f;
                BreathIcon.Hide(player);
                return;
            }

            BreathIcon.Show(player, left);
        }


        private static void Hold(Player player, float dt)
        {
            left = Mathf.Max(0f, left - dt);
            if (left > 0f)
            {
                // Damage starts only after a full second at zero.
                drownTimer = 0f;
                return;
            }

            drownTimer += dt;
            if (drownTimer < 1f)
            {
                return;
            }

            drownTimer = 0f;
            Drown(player);
        }


        private static void Drown(Player player)
        {
            var hit = new HitData();
            // A max health of 25 gives Ceil(1.25) = 2 damage.
            hit.m_damage.m_damage = Mathf.Ceil(player.GetMaxHealth() * DrownShare);
            hit.m_point = player.GetCenterPoint();
            hit.m_dir = Vector3.down;
            hit.m_hitType = HitData.HitType.Drowning;
            player.Damage(hit);

            player.m_drownEffects.Create(player.GetCenterPoint(), player.transform.rotation);
        }
    }
}
