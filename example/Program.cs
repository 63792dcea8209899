using System;
using System.Globalization;
using GrindstoneSkills;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Plays one scene as the player would: a dive, surfacing, a build tool in the water, then the fog lift.
    /// Arguments: Swim level, Sailing level, seconds under water.
    /// </summary>
    public static class Program
    {
        private static Player player;
        private static Ship ship;
        private static int messagesShown;
        private static float health;
        private static float nextReport;

        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            var swim = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 100f;
            var sailing = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 80f;
            var seconds = args.Length > 2 ? float.Parse(args[2], CultureInfo.InvariantCulture) : 30f;

            Host.Load();
            Console.WriteLine($"Loaded {Plugin.Guid}: Swimming {GameSkillSettings.Swimming.Value}, Sailing {GameSkillSettings.Sailing.Value}, fog lift key {SailingSettings.FogLiftKey.Value}");
            player = Host.World(swim, sailing);
            health = player.m_health;
            var start = Time.time;
            Console.WriteLine($"Swim {swim}, Sailing {sailing}; swimming at the surface, sea floor {Host.FloorDepth} m down");

            Event(start, $"holds crouch for {seconds} s");
            ZInput.Held.Add("Crouch");
            Host.Run(seconds, () => Watch(start));
            ZInput.Held.Remove("Crouch");

            Event(start, "lets go of crouch and holds jump to surface");
            ZInput.Held.Add("Jump");
            for (var t = 0f; Diving.Under && t < 60f; t += Host.Step)
            {
                Host.Frame();
                Watch(start);
            }
            ZInput.Held.Remove("Jump");
            Event(start, "surfaced");
            Host.Run(4f, () => Watch(start));

            var hammer = new ItemDrop.ItemData();
            hammer.m_shared.m_name = "Hammer";
            hammer.m_shared.m_buildPieces = new PieceTable();
            Event(start, "equips the Hammer while swimming: " + (player.EquipItem(hammer) ? "taken in hand" : "refused"));
            Host.Run(1f, () => Watch(start));

            Event(start, "presses the fog lift key off any ship");
            Host.Press();
            Watch(start);
            ship = Host.Ship();
            ship.m_players.Add(player);
            Event(start, "boards the Karve and presses the fog lift key");
            Host.Press();
            Watch(start);
            Event(start, "presses it again at once");
            Host.Press();
            Watch(start);
            Host.Run(4f, () => Watch(start));
            return 0;
        }

        private static void Event(float start, string what)
        {
            Console.WriteLine($"{Time.time - start,6:0.00}s > {what}");
        }

        // Prints what changed this frame, and the whole view once a second.
        private static void Watch(float start)
        {
            while (messagesShown < player.m_messages.Count)
            {
                Event(start, "centre message: " + player.m_messages[messagesShown++]);
            }
            if (player.m_health < health)
            {
                Event(start, $"drowning hit {health - player.m_health:0}, health {player.m_health:0}/{player.GetMaxHealth():0}");
                health = player.m_health;
            }
            if (Time.time - start < nextReport)
            {
                return;
            }
            nextReport += 1f;

            var breath = player.GetSEMan().GetStatusEffect("grindstone_breath".GetStableHashCode());
            var camera = Camera.main.transform.position.y - Floating.WaterLevel;
            var mist = ship?.transform.children.Find(child => child.gameObject.name == "grindstone_foglift");
            var force = mist?.gameObject.GetComponent<ParticleSystemForceField>();
            Console.WriteLine($"{Time.time - start,6:0.00}s | depth {Floating.WaterLevel - player.m_eye.position.y,5:0.0} m"
                + $" | breath {(breath == null ? "-" : $"{breath.m_name} {breath.GetIconText()}")}"
                + $" | health {player.m_health:0}/{player.GetMaxHealth():0}"
                + $" | camera {camera,5:0.0} m over water"
                + $" | fog {RenderSettings.fogColor} density {RenderSettings.fogDensity:0.0000}"
                + $" | hand {player.m_rightItem?.m_shared.m_name ?? "-"}"
                + $" | mist {(force == null ? "-" : $"radius {force.endRange:0} on {mist.parent.gameObject.name}")}");
        }
    }
}
