using UnityEngine;

namespace GrindstoneSkills
{
    public static class FogLiftView
    {
        // The fraction of the local fog density taken away at full strength.
        public const float Thinner = 0.8f;

        private const float EaseSeconds = 3f;

        private static float strength;
        private static float lastTime;

        // Eases toward whether the local vessel is lifted, moves the mist along and thins
        // the fog.
        public static void Apply()
        {
            // Clamped so a long pause or the first frame, when lastTime is zero, moves the ease by
            // at most 0.5/3 of its range.
            var delta = Mathf.Clamp(Time.time - lastTime, 0f, 0.5f);
            lastTime = Time.time;
            var ship = LiftedShip();
            // A full fade in or out takes 3 seconds, for example 60 frames at 0.05 seconds.
            strength = Mathf.MoveTowards(strength, ship != null ? 1f : 0f, delta / EaseSeconds);
            FogLiftMist.Follow(ship);
            if (strength > 0f)
                RenderSettings.fogDensity *= 1f - Thinner * strength;
        }

        private static Ship LiftedShip()
        {
            if (Player.m_localPlayer == null || !SailingSkill.Active)
                return null;
            var ship = Ship.GetLocalShip();
            return FogLiftState.Lifted(ship) ? ship : null;
        }
    }
}
