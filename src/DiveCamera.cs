using HarmonyLib;


namespace GrindstoneSkills
{
    // The game pulls the camera in while its eye is in the water. Under the dive that is wrong: the view is meant to go under, so the water is no limit at all while it holds.
    [HarmonyPatch(typeof(GameCamera), "GetCameraPosition")]
    public static class DiveCamera
    {
        private const float NoLimit = -100000f;


        [HarmonyPrefix]
        private static void Prefix(GameCamera __instance, out float __state)
        {
            // NaN marks that the prefix changed nothing, so the finalizer leaves the field alone.
            __state = float.NaN;
            if (!Diving.Under || !GameSkillSettings.Swimming.Value)
            {
                return;
            }

            __state = __instance.m_minWaterDistance;
            __instance.m_minWaterDistance = NoLimit;
        }


        /// <summary>
        /// A finalizer restores the distance even when the original method throws.
        /// </summary>
        [HarmonyFinalizer]
        private static void Finalizer(GameCamera __instance, float __state)
        {
            if (!float.IsNaN(__state))
            {
                __instance.m_minWaterDistance = __state;
            }
        }
    }
}
