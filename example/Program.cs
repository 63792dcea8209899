/*
 * Plays a scripted scene against the plugin. Three optional numbers set Swim level, Sailing level
 * and dive seconds, Host loads the plugin and builds the world, and then held buttons, frames and
 * key presses drive the player. Watch runs after every frame: it is handed to Host.Run, or called
 * after Host.Frame and Press. It keeps its progress in the static fields, so start and health are
 * taken from the new world before the first frame.
 */
using System;
using System.Globalization;
using GrindstoneSkills;
using UnityEngine;

namespace Example
{
    // Plays one scene as the player would: a dive, surfacing, a build tool in the water, then the fog lift.
    // Arguments: Swim level, Sailing level, seconds under water.
    public static class Program
    {
        private static Player player;
        private static Ship ship;
        /// <summary>
        /// Time.time when the scene began; every printed time is relative to it.
        /// </summary>
        private static float start;
        private static int messagesShown;
        /// <summary>
        /// Lowest health seen so far, since a rise is never stored; after healing, a drop is
        /// reported only once health falls below this value.
        /// </summary>
        private static float health;
        /// <summary>
        /// Elapsed second at which the next full report is due; it starts at zero, so the first
        /// Watch prints one.
        /// </summary>
        private static float nextReport;

        public static void Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            // A missing argument falls back, so no arguments give Swim 100, Sailing 80 and 30
            // seconds; one that is not a number makes float.Parse throw.
            float Arg(int i, float otherwise) => args.Length > i ? float.Parse(args[i], CultureInfo.InvariantCulture) : otherwise;
            var swim = Arg(0, 100f);
            var sailing = Arg(1, 80f);
            var seconds = Arg(2, 30f);

            Host.Load();
            Console.WriteLine($"Loaded {Plugin.Guid}: Swimming {GameSkillSettings.Swimming.Value}, Sailing {SailingSkill.Active}, fog lift key {SailingSettings.FogLiftKey.Value}");
            player = Host.World(swim, sailing);
            health = player.m_health;
            start = Time.time;
            Console.WriteLine($"Swim {swim}, Sailing {sailing}: swimming at the surface, the sea floor {Host.FloorDepth} m down");

            Event($"holds crouch for {seconds} s");
            ZInput.Held.Add("Crouch");
            Host.Run(seconds, Watch);
            ZInput.Held.Clear();
            Event("lets go of crouch and holds jump to surface");
            ZInput.Held.Add("Jump");
            // Surfacing is capped at 60 seconds of frames, so the loop ends even if the player
            // never gets out.
            for (var t = 0f; Diving.Under && t < 60f; t += Host.Step)
            {
                Host.Frame();
                Watch();
            }
            ZInput.Held.Clear();
            Event("surfaced");
            Host.Run(4f, Watch);

            var hammer = new ItemDrop.ItemData();
            hammer.m_shared.m_name = "Hammer";
            hammer.m_shared.m_buildPieces = new PieceTable();
            Event("equips the Hammer while swimming: " + (player.EquipItem(hammer) ? "taken in hand" : "refused"));
            Host.Run(1f, Watch);

            Press("presses the fog lift key off any ship");
            ship = Host.Ship();
            ship.m_players.Add(player);
            Press("boards the Karve and presses the fog lift key");
            Press("presses it again at once");
            Host.Run(4f, Watch);
        }

        private static void Press(string what)
        {
            Event(what);
            Host.Press();
            Watch();
        }

        private static void Event(string what)
        {
            Console.WriteLine($"{Time.time - start,6:0.00}s > {what}");
        }

        // Prints what happened this frame, and the whole view once a second.
        private static void Watch()
        {
            while (messagesShown < player.m_messages.Count)
            {
                Event("centre message: " + player.m_messages[messagesShown++]);
            }
            if (player.m_health < health)
            {
                Event($"drowning hit {health - player.m_health:0}, health {player.m_health:0}/{player.GetMaxHealth():0}");
                health = player.m_health;
            }
            // nextReport steps by one second per report, so after a long gap without Watch the
            // missed seconds are reported on successive calls.
            if (Time.time - start < nextReport)
            {
                return;
            }
            nextReport += 1f;
            var breath = player.GetSEMan().GetStatusEffect("grindstone_breath".GetStableHashCode());
            var mist = ship == null ? null : Host.Mist(ship);
            // Depth is water level minus eye height, so it is positive under water; the camera
            // figure is the reverse and goes negative below the surface.
            Console.WriteLine($"{Time.time - start,6:0.00}s | depth {Floating.WaterLevel - player.m_eye.position.y,5:0.0} m"
                + $" | breath {(breath == null ? "-" : breath.m_name + " " + breath.GetIconText())}"
                + $" | health {player.m_health:0}/{player.GetMaxHealth():0}"
                + $" | camera {Camera.main.transform.position.y - Floating.WaterLevel,5:0.0} m over water"
                + $" | fog {RenderSettings.fogColor} density {RenderSettings.fogDensity:0.0000}"
                + $" | hand {player.m_rightItem?.m_shared.m_name ?? "-"}"
                + $" | mist {(mist == null ? "-" : $"radius {mist.endRange:0} on {mist.transform.parent.gameObject.name}")}");
        }
    }
}
