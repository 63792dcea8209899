using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using GrindstoneSkills;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host's part around the mod: the loader that loads the plugin, a world set up as the game would,
    /// and the engine's frame at a fixed step.
    /// </summary>
    public static class Host
    {
        // A power of two, so the float clock and the mod's timers add it up exactly.
        public const float Step = 1f / 64f;
        // The sea floor lies this far below the water level.
        public const float FloorDepth = 10f;
        public static Color GameFog = new Color(0.5f, 0.55f, 0.6f);
        public const float GameFogDensity = 0.01f;
        public static Component Plugin;
        private static GameCamera gameCamera;

        // As the loader does: the class marked as a plugin is put on an object of its own, which runs its Awake.
        public static void Load()
        {
            if (Plugin == null)
            {
                var type = typeof(GrindstoneSkills.Plugin).Assembly.GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
                Plugin = new GameObject("BepInEx_Manager").AddComponent(type);
            }
        }

        /// <summary>
        /// A new world with the local player swimming at the surface, settled for a few seconds. Time goes
        /// on from the last world, past any cooldown.
        /// </summary>
        public static Player World(float swim, float sailing)
        {
            Load();
            Time.time += 1000f;
            var player = new GameObject("player").AddComponent<Player>();
            player.m_body = player.gameObject.AddComponent<Rigidbody>();
            var eye = new GameObject("eye");
            eye.transform.SetParent(player.transform, false);
            eye.transform.localPosition = new Vector3(0f, 1.6f, 0f);
            player.m_eye = eye.transform;
            player.transform.position = new Vector3(0f, Floating.WaterLevel - player.m_swimDepth, 0f);
            player.m_lookDir = new Vector3(0f, 0f, 1f);
            player.m_playerID = 1;
            player.m_playerName = "Astrid";
            var skills = player.GetSkills();
            skills.m_levels[Skills.SkillType.Swim] = swim;
            skills.m_levels[SailingSkill.Type] = sailing;
            skills.m_skills.Add(new Skills.SkillDef { m_skill = Skills.SkillType.Swim, m_icon = new Sprite { name = "SwimIcon" } });
            Player.m_localPlayer = player;

            Camera.main = new GameObject("Main Camera").AddComponent<Camera>();
            gameCamera = new GameObject("GameCamera").AddComponent<GameCamera>();
            ZNet.instance = new ZNet();
            var ball = new GameObject("demister_ball");
            var force = ball.AddComponent<ParticleSystemForceField>();
            force.endRange = 6f;
            force.gravity = 0.5f;
            force.drag = 1f;
            var demister = ScriptableObject.CreateInstance<SE_Demister>();
            demister.name = "Demister";
            demister.m_ballPrefab = ball;
            ObjectDB.instance = new GameObject("ObjectDB").AddComponent<ObjectDB>();
            ObjectDB.instance.m_StatusEffects.Add(demister);
            Run(3.5f);
            return player;
        }

        // A ship with its network view, as the game spawns one.
        public static Ship Ship()
        {
            var ship = new GameObject("Karve");
            ship.AddComponent<ZNetView>();
            return ship.AddComponent<Ship>();
        }

        public static void Run(float seconds, Action each = null)
        {
            for (var t = 0f; t < seconds - Step / 2; t += Step)
            {
                Frame();
                each?.Invoke();
            }
        }

        // The demister field the fog lift put on the ship, if any.
        public static ParticleSystemForceField Mist(Ship ship)
        {
            return ship.transform.children.SingleOrDefault(child => child.gameObject.name == "grindstone_foglift")?.gameObject.GetComponent<ParticleSystemForceField>();
        }

        // One frame with the fog lift key going down in it.
        public static void Press()
        {
            Input.Down.Add(SailingSettings.FogLiftKey.Value);
            Frame();
        }

        public static void Frame()
        {
            var player = Player.m_localPlayer;
            Time.time += Step;
            Time.deltaTime = Step;

            // Physics: the game's swimming step while in the water, then gravity, the move and the sea floor.
            player.m_waterLevel = Floating.WaterLevel;
            player.m_swimTimer += Step;
            if (player.transform.position.y < Floating.WaterLevel)
            {
                player.UpdateSwimming(Step);
            }
            var body = player.m_body;
            body.linearVelocity += Physics.gravity * Step;
            var position = player.transform.position + body.linearVelocity * Step;
            var floor = Floating.WaterLevel - FloorDepth;
            player.m_groundContact = position.y <= floor;
            if (player.m_groundContact)
            {
                position.y = floor;
                body.linearVelocity.y = Mathf.Max(0f, body.linearVelocity.y);
            }
            player.transform.position = position;

            // Update: the game's equipment step, then the plugin's.
            player.UpdateEquipment(Step);
            Plugin.SendMessage("Update");
            Input.Down.Clear();

            // LateUpdate: the camera and the game's fog, then the plugin's.
            Camera.main.transform.position = gameCamera.GetCameraPosition();
            RenderSettings.fogColor = GameFog;
            RenderSettings.fogDensity = GameFogDensity;
            Plugin.SendMessage("LateUpdate");
        }
    }
}
