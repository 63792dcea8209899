/*
 * Recolors the scene fog for a submerged local player, using the existing fog's brightness and the
 * camera's depth below the water surface, and gives the sun fog shader color the same value.
 */
using UnityEngine;

namespace GrindstoneSkills
{
    /// <summary>
    /// Sight underwater: the fog takes on the water color, and the deeper the camera,
    /// the darker that color.
    /// </summary>
    public static class UnderwaterView
    {
        private const float Density = 0.07f;
        private const float DarkestDepth = 40f;
        private static readonly Color Water = new Color(0.07f, 0.24f, 0.27f);
        private static readonly int SunFogColor = Shader.PropertyToID("_SunFogColor");

        public static void Apply()
        {
            if (!Diving.Under || !GameSkillSettings.Swimming.Value)
            {
                return;
            }
            var point = Utils.GetMainCamera().transform.position;
            var depth = Floating.GetLiquidLevel(point, 1, LiquidType.Water) - point.y;
            // The camera can still be above water while Diving.Under holds, and then the fog is
            // left as it is.
            if (depth <= 0)
            {
                return;
            }

            // Fog grayscale 0.3 doubles to 0.6, so brightness is 0.25 + 0.75 × 0.6 = 0.7.
            var brightness = Mathf.Lerp(0.25f, 1, Mathf.Clamp01(RenderSettings.fogColor.grayscale * 2));
            // Depth 20 gives 0.5, so darken is 0.7; from 40 down it stays at 0.4.
            var darken = Mathf.Lerp(1, 0.4f, Mathf.Clamp01(depth / DarkestDepth));
            var color = Water * (brightness * darken);
            RenderSettings.fogColor = color;
            RenderSettings.fogDensity = Density;
            Shader.SetGlobalColor(SunFogColor, color);
        }
    }
}
