using HarmonyLib;
using UnityEngine;

namespace GrindstoneSkills
{
    // One switch for the fog: an active Sailing ability. Pressed aboard a vessel with the
    // Sailing skill at 75+, the vessel sends the haze off her for 2 minutes, on a 5
    // minute cooldown.
    public static class FogLiftInput
    {
        public const float Level = 75f;
        public const float Duration = 120f;
        public const float Cooldown = 300f;

        private static float readyAt;

        /// <summary>
        /// Zero while no lift has been sent, since readyAt starts at zero and Mathf.Max floors the
        /// difference.
        /// </summary>
        public static float CooldownLeft => Mathf.Max(0f, readyAt - Time.time);

        // Only while Sailing works at all.
        public static bool Unlockable => SailingSkill.Active;

        public static void Tick(Player player)
        {
            // The key check comes first so the guarded call runs only on the frame the key is
            // pressed, and never while the player cannot take input.
            if (!Hotkeys.Hotkey.Pressed(SailingSettings.FogLiftKey)
                || !player.TakeInput())
                return;
            PatchGuard.Guard.Run("fog lift key", TrySend, player);
        }

        private static void TrySend(Player player)
        {
            if (!Unlockable)
                return;
            var ship = Ship.GetLocalShip();
            // A refusal is shown as a centre message and leaves the cooldown untouched.
            var refusal = Refusal(ship);
            if (refusal != null)
            {
                player.Message(MessageHud.MessageType.Center, refusal);
                return;
            }
            // The cooldown starts on this client before the RPC goes out, and it is per client,
            // not per vessel.
            readyAt = Time.time + Cooldown;
            // Everybody: the owner writes the shared timestamp, and every client
            // announces it to its own player.
            ship.m_nview.InvokeRPC(ZNetView.Everybody, "grindstone_FogLift",
                player.GetPlayerID());
        }

        private static string Refusal(Ship ship)
        {
            if (SailingSkill.Local() < Level)
                return Translations.Lang.Format("gs_sail_foglift_needs",
                    Level.ToString("0"));
            // The skill level is checked before being aboard, so a low-level player hears about
            // the level even off a ship.
            if (ship == null || ship.m_nview == null || !ship.m_nview.IsValid())
                return Translations.Lang.Get("gs_sail_foglift_aboard");
            var left = readyAt - Time.time;
            if (left > 0f)
                return Translations.Lang.Format("gs_sail_foglift_wait",
                    Mathf.CeilToInt(left));
            return null;
        }
    }

    // Visual only: a demister field that follows the lifted vessel on this client.
    public static class FogLiftMist
    {
        public const float Radius = 20f;

        private static GameObject field;
        private static Ship on;
        private static ParticleSystemForceField source;
        private static bool looked;

        public static void Follow(Ship ship)
        {
            // Called every frame; the field is rebuilt only when the followed ship changes,
            // including to null.
            if (ship == on)
                return;
            if (field != null)
                UnityEngine.Object.Destroy(field);
            // Stays null when no demister source is found, and the ship is still recorded so the
            // lookup is not repeated for it.
            field = ship != null ? Create(ship) : null;
            on = ship;
        }

        // Copies the fields of SE_Demister.m_ballPrefab's ParticleSystemForceField onto a
        // fresh object parented to the ship, together with a Demister component.
        private static GameObject Create(Ship ship)
        {
            var force = Source();
            if (force == null)
                return null;
            var host = new GameObject("grindstone_foglift");
            // Inactive while the components are added and copied, so they first enable with the
            // final settings.
            host.SetActive(false);
            host.layer = force.gameObject.layer;
            host.transform.SetParent(ship.transform, false);
            var copy = host.AddComponent<ParticleSystemForceField>();
            Copy(force, copy);
            // Only the reach differs from the source; the rest of its settings are copied as they
            // are.
            copy.endRange = Radius;
            host.AddComponent<Demister>();
            host.SetActive(true);
            return host;
        }

        private static ParticleSystemForceField Source()
        {
            // Once looked is set, a null source stays null for the session.
            if (looked || ObjectDB.instance == null || ObjectDB.instance.m_StatusEffects.Count == 0)
                return source;
            // Only once the status effects exist; until then the lookup is tried again.
            looked = true;
            foreach (var effect in ObjectDB.instance.m_StatusEffects)
            {
                var demister = effect as SE_Demister;
                if (demister != null && demister.m_ballPrefab != null)
                {
                    source = demister.m_ballPrefab
                        .GetComponentInChildren<ParticleSystemForceField>(true);
                    if (source != null)
                        break;
                }
            }
            return source;
        }

        private static void Copy(ParticleSystemForceField from, ParticleSystemForceField to)
        {
            to.shape = from.shape;
            to.startRange = from.startRange;
            to.length = from.length;
            to.directionX = from.directionX;
            to.directionY = from.directionY;
            to.directionZ = from.directionZ;
            to.gravity = from.gravity;
            to.gravityFocus = from.gravityFocus;
            to.rotationSpeed = from.rotationSpeed;
            to.rotationAttraction = from.rotationAttraction;
            to.drag = from.drag;
            to.multiplyDragByParticleSize = from.multiplyDragByParticleSize;
            to.multiplyDragByParticleVelocity = from.multiplyDragByParticleVelocity;
        }
    }

    // The caller's player id is carried only for the words the message uses.
    public static class FogLiftReceive
    {
        private static void Receive(Ship ship, long caller)
        {
            // Clients without the Sailing skill active ignore the RPC, so they neither write the
            // timestamp nor announce.
            if (ship == null || !ship.m_nview.IsValid() || !SailingSkill.Active)
                return;
            // Only the owner writes the shared timestamp; every client then reads the
            // same value.
            if (ship.m_nview.IsOwner())
                FogLiftState.Write(ship.m_nview.GetZDO(), FogLiftInput.Duration);
            // The announcement is for a local player standing on the lifted vessel.
            var local = Player.m_localPlayer;
            // Clients not aboard this ship still register and receive the RPC but stay silent.
            if (local == null || Ship.GetLocalShip() != ship)
                return;
            local.Message(MessageHud.MessageType.Center,
                Announcement(ship, local, caller, SkillPage.Duration(
                    FogLiftInput.Duration)));
        }

        private static string Announcement(Ship ship, Player local, long caller,
            string time)
        {
            if (caller == local.GetPlayerID())
                return Translations.Lang.Format("gs_sail_foglift_you", time);
            // The caller is looked up among players on this ship; one who has left gets the
            // nameless message.
            var skipper = ship.m_players.Find(player =>
                player != null && player.GetPlayerID() == caller);
            if (skipper != null)
                return Translations.Lang.Format("gs_sail_foglift_other",
                    skipper.GetPlayerName(), time);
            return Translations.Lang.Format("gs_sail_foglift_nobody", time);
        }

        [HarmonyPatch(typeof(Ship), "Awake")]
        private static class Register
        {
            [HarmonyPostfix]
            private static void Postfix(Ship __instance)
            {
                var nview = __instance.m_nview;
                // Only where the view has a zdo.
                if (nview != null && nview.GetZDO() != null)
                    nview.Register<long>("grindstone_FogLift", (sender, caller) =>
                        PatchGuard.Guard.Run("fog lift", () =>
                            Receive(__instance, caller)));
            }
        }
    }

    // The switch travels with the vessel as a synced timestamp, so all clients read the
    // same value.
    public static class FogLiftState
    {
        private static readonly int UntilHash =
            "grindstone_foglift_until".GetStableHashCode();

        public static void Write(ZDO zdo, float seconds)
        {
            // Uses network time, not Time.time, so every client compares against the same clock.
            var until = ZNet.instance.GetTime().AddSeconds(seconds);
            zdo.Set(UntilHash, until.Ticks);
        }

        public static bool Lifted(Ship ship)
        {
            var zdo = ship != null && ship.m_nview != null && ship.m_nview.IsValid()
                ? ship.m_nview.GetZDO() : null;
            // A missing key reads as 0, which is never later than the current ticks, so an
            // unwritten ship counts as not lifted.
            return zdo != null && ZNet.instance != null
                && zdo.GetLong(UntilHash, 0L) > ZNet.instance.GetTime().Ticks;
        }
    }
}
