using BepInEx;
using HarmonyLib;
using UnityEngine;

namespace GrindstoneSkills
{
    /// <summary>
    /// The class the loader creates: binds the settings, applies the patches and runs the per-frame steps.
    /// </summary>
    [BepInPlugin(Guid, "Grindstone Skills", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "grindstone.skills";

        private void Awake()
        {
            GameSkillSettings.Swimming = Config.Bind("Swimming", "Enabled", true, "Diving, breath and drowning, the underwater view and camera, building in water.");
            GameSkillSettings.Sailing = Config.Bind("Sailing", "Enabled", true, "The fog lift ability.");
            SailingSettings.FogLiftKey = Config.Bind("Sailing", "FogLiftKey", KeyCode.G, "Lifts the fog off the ship you stand on, from Sailing 75.");
            new Harmony(Guid).PatchAll(typeof(Plugin).Assembly);
        }

        private void Update()
        {
            var player = Player.m_localPlayer;
            if (player == null)
            {
                return;
            }

            Breath.Tick(player, Time.deltaTime);
            FogLiftInput.Tick(player);
        }

        // Runs after the game has set the frame's fog; the underwater fog comes last so it wins below the surface.
        private void LateUpdate()
        {
            FogLiftView.Apply();
            UnderwaterView.Apply();
        }
    }
}
