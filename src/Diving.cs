using HarmonyLib;
using UnityEngine;

namespace GrindstoneSkills
{
    /// <summary>
    /// Swimming skill progression: vertical movement beneath the water surface,
    /// which vanilla swimming does not have.
    /// </summary>
    public static class Diving
    {
        /// <summary>
        /// The body counts as under only when its position is this far below the swim level, so
        /// floating at the surface keeps vanilla behaviour.
        /// </summary>
        private const float SurfaceMargin = 0.05f;
        private const float Drift = 0.4f;
        private const float StepGap = 0.25f;
        /// <summary>
        /// Starts at negative infinity so the first Steer call sees a gap and resets the under
        /// flag.
        /// </summary>
        private static float lastStep = float.NegativeInfinity;
        private static bool under;

        /// <summary>True while the local player is clearly below the water surface.</summary>
        public static bool Under => under && Time.time - lastStep < StepGap;

        /// <summary>
        /// Runs alongside Character.UpdateSwimming; swimming is made continuous across frames
        /// and the surface clamp of UpdateSwimming is overridden while the body is below the surface.
        /// </summary>
        private static void Steer(Player player, float dt)
        {
            // A pause longer than StepGap means UpdateSwimming stopped running, for example after
            // leaving the water, so a stale under flag is dropped.
            if (Time.time - lastStep > StepGap)
            {
                under = false;
            }
            lastStep = Time.time;

            var down = Held(player, "Crouch", "JoyCrouch");
            var up = Held(player, "Jump", "JoyJump");
            // Diving starts only from crouch; once under, steering continues without holding
            // anything until the body rises past the margin.
            if (!under && !down || player.IsDead())
            {
                return;
            }

            var vertical = Vertical(player, down, up);
            var level = player.GetLiquidLevel() - player.m_swimDepth;
            // A downward speed keeps the body under even while still above the margin, so a dive
            // can begin at the surface.
            under = player.transform.position.y < level - SurfaceMargin || vertical < 0f;
            if (!under)
            {
                return;
            }

            var velocity = player.m_body.linearVelocity;
            // Subtracting gravity times dt cancels the gravity step Unity adds afterwards; with
            // gravity -9.81 and dt 0.02, 0.196 is added so the net vertical speed stays at the
            // requested value.
            velocity.y = vertical - Physics.gravity.y * dt;
            player.m_body.linearVelocity = velocity;
        }

        /// <summary>Vertical swim speed: crouch goes down, jump goes up; moving forward follows the look direction, otherwise the body drifts up unless it stands on the ground.</summary>
        private static float Vertical(Player player, bool down, bool up)
        {
            var speed = player.m_swimSpeed;
            // Holding both keys or neither falls through to look-based steering.
            if (down != up)
            {
                return down ? -speed : speed;
            }

            var look = player.m_lookDir;
            var horizontal = new Vector3(look.x, 0, look.z).normalized;
            var forward = Vector3.Dot(player.m_moveDir, horizontal);
            // The small threshold ignores sideways or stray input; a forward dot of 1 with look.y
            // -0.5 and speed 2 gives -1 per second.
            if (forward > 0.1f)
            {
                return look.y * speed * forward;
            }
            return player.IsOnGround() ? 0f : Drift;
        }

        /// <summary>Movement input held, with no modal on screen (chat, piece menu).</summary>
        private static bool Held(Player player, string button, string joyButton)
        {
            return player.TakeInput() && !Hud.IsPieceSelectionVisible() && (ZInput.GetButton(button) || ZInput.GetButton(joyButton));
        }

        /// <summary>
        /// Vanilla swimming with vertical movement underwater.
        /// </summary>
        [HarmonyPatch(typeof(Character), nameof(Character.UpdateSwimming))]
        private static class Swim
        {
            [HarmonyPostfix]
            private static void Postfix(Character __instance, float dt)
            {
                if (__instance != Player.m_localPlayer || !GameSkillSettings.Swimming.Value)
                {
                    return;
                }
                PatchGuard.Guard.Run("diving", swim => Steer(swim.player, swim.dt), (player: Player.m_localPlayer, dt));
            }
        }
    }
}
