/*
 * Drives the mod only through the host and the stubs. Each test builds a fresh world, holds
 * buttons or presses the key over a span of simulated time, then checks what the mod left in the
 * player, the ship, the camera and RenderSettings. Every hold empties ZInput.Held when it ends.
 * Tests that switch off a setting, the network or the error writer put it back before asserting,
 * so a failing assert cannot leave that change for the next test.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using GrindstoneSkills;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The plugin is loaded once as the loader does; each test plays a new world through the host's
    // frame. One class, so the tests run one at a time over the mod's static state.
    public class JobTests
    {
        /// <summary>
        /// Invoked straight on a ship's net view, with a player ID as argument, to play a fog lift
        /// arriving from any sender.
        /// </summary>
        private const string Rpc = "grindstone_FogLift";
        private static readonly int BreathHash = "grindstone_breath".GetStableHashCode();

        /// <summary>
        /// Clear empties every held button, including ones held before the call.
        /// </summary>
        private static void Hold(float seconds, params string[] buttons)
        {
            ZInput.Held.UnionWith(buttons);
            Host.Run(seconds);
            ZInput.Held.Clear();
        }

        /// <summary>
        /// A build piece table is what makes the item a build tool; null makes it an ordinary one.
        /// </summary>
        private static ItemDrop.ItemData Tool(bool builds)
        {
            var item = new ItemDrop.ItemData();
            item.m_shared.m_buildPieces = builds ? new PieceTable() : null;
            return item;
        }

        private static Ship Aboard(Player player)
        {
            var ship = Host.Ship();
            ship.m_players.Add(player);
            return ship;
        }

        /// <summary>
        /// The latest centre message, or null when none was shown.
        /// </summary>
        private static string Last(Player player) => player.m_messages.LastOrDefault();

        [Fact]
        public void Start_BindsTheSettingsAndAppliesEveryPatch()
        {
            Host.Load();
            Assert.True(GameSkillSettings.Swimming.Value && SailingSkill.Active);
            Assert.Equal(KeyCode.G, SailingSettings.FogLiftKey.Value);
            // The names are sorted, so the order in which patches were applied does not matter,
            // while any extra or missing patch fails.
            var patched = Harmony.GetAllPatchedMethods().Select(m => m.DeclaringType.Name + "." + m.Name).OrderBy(n => n);
            Assert.Equal(new[] { "Character.UpdateSwimming", "GameCamera.GetCameraPosition", "Humanoid.EquipItem", "Humanoid.UpdateEquipment", "Ship.Awake" }, patched);
        }

        [Fact]
        public void Dive_CrouchDownsJumpUpsLookLeadsElseDriftOrRestAndAGapEndsIt()
        {
            var player = Host.World(0, 0);
            Hold(1f, "Crouch");
            Assert.True(Diving.Under);
            // One second of crouching with Swim 0 puts the body 2 m below the usual swim depth, to
            // one decimal.
            Assert.Equal(2f, Floating.WaterLevel - player.m_swimDepth - player.transform.position.y, 1);
            float Vertical(params string[] buttons)
            {
                ZInput.Held.UnionWith(buttons);
                player.UpdateSwimming(Host.Step);
                ZInput.Held.Clear();
                // Less the gravity step the engine adds afterwards.
                return player.m_body.linearVelocity.y + Physics.gravity.y * Host.Step;
            }

            // With Swim 0, jump rises at 2, and no button drifts up at 0.4.
            Assert.Equal(2f, Vertical("Jump"), 3);
            Assert.Equal(0.4f, Vertical(), 3);
            player.m_moveDir = new Vector3(0f, 0f, 1f);
            player.m_lookDir = new Vector3(0f, -0.5f, 0.866f);
            // Moving forward while looking 30 degrees down follows the look at -1, overriding both
            // crouch and jump.
            Assert.Equal(-1f, Vertical("Crouch", "Jump"), 3);
            player.m_moveDir = default;
            player.m_groundContact = true;
            Assert.Equal(0f, Vertical(), 3);
            // Time passes with no swim update, so the dive has lapsed, and the following update
            // without crouch does not start it again.
            Time.time += 0.3f;
            Assert.False(Diving.Under);
            Vertical();
            Assert.False(Diving.Under);
        }

        [Fact]
        public void Breath_RunsOutThenDrowningHitsOnceASecondAndItRefillsAboveWater()
        {
            var player = Host.World(0, 0);
            Hold(20f, "Crouch");
            var icon = player.GetSEMan().GetStatusEffect(BreathHash);
            // After 20 s of crouching with Swim 0, one second of breath is left.
            Assert.Equal(("1s", "Breath", "SwimIcon"), (icon.GetIconText(), icon.m_name, icon.m_icon.name));
            Assert.Equal(150f, player.m_health);
            // 5% of 150 is 7.5, rounded up.
            Hold(1.1f, "Crouch");
            // Hits land once a second, so each 1.1 s hold gives exactly one: 150, 142, 134.
            Assert.Equal(142f, player.m_health);
            Hold(1.1f, "Crouch");
            Assert.Equal(134f, player.m_health);

            ZInput.Held.Add("Jump");
            while (Diving.Under)
            {
                Host.Frame();
            }
            ZInput.Held.Clear();
            Host.Run(3.1f);
            Assert.False(player.GetSEMan().HaveStatusEffect(BreathHash));
            player.GetSkills().m_levels[Skills.SkillType.Swim] = 50f;
            Hold(0.1f, "Crouch");
            // At Swim 50, a new dive starts with 40 s of breath.
            Assert.Equal("40s", player.GetSEMan().GetStatusEffect(BreathHash).GetIconText());
        }

        [Fact]
        public void DiveCamera_GoesUnderWhileDivingAndTheLimitIsPutBackEvenOnAThrow()
        {
            var player = Host.World(100, 0);
            Hold(2f, "Crouch");
            // With Swim 100, two seconds of diving take the camera below the surface.
            Assert.True(Camera.main.transform.position.y < Floating.WaterLevel);
            var camera = new GameObject("camera").AddComponent<GameCamera>();
            // A null eye makes the patched GetCameraPosition throw, yet the water distance limit
            // must still read 0.3 afterwards.
            player.m_eye = null;
            Assert.Throws<NullReferenceException>(() => camera.GetCameraPosition());
            Assert.Equal(0.3f, camera.m_minWaterDistance);
        }

        [Fact]
        public void UnderwaterView_FogTakesTheWaterColourDarkerWithDepthAndAtNight()
        {
            Host.World(100, 0);
            float Green(float brightness)
            {
                var depth = Floating.WaterLevel - Camera.main.transform.position.y;
                // Expected green is 0.24 × brightness × (1 − 0.6 × depth / 40); at 10 m and full
                // brightness that is 0.24 × 0.85 = 0.204.
                return 0.24f * brightness * (1f - 0.6f * depth / 40f);
            }

            // Under, with the camera still above the water.
            Hold(Host.Step, "Crouch");
            Assert.True(Diving.Under);
            // Density stays the game's while the camera is above the water; three seconds later it
            // is 0.07.
            Assert.Equal(Host.GameFogDensity, RenderSettings.fogDensity);
            Hold(3f, "Crouch");
            Assert.Equal(0.07f, RenderSettings.fogDensity);
            Assert.Equal(Green(1f), RenderSettings.fogColor.g, 4);
            var day = Host.GameFog;
            // A black game fog stands for night; the expected colour then uses brightness 0.25, so
            // the water fog darkens to a quarter rather than to black.
            Host.GameFog = new Color(0f, 0f, 0f);
            Hold(Host.Step, "Crouch");
            Host.GameFog = day;
            Assert.Equal(Green(0.25f), RenderSettings.fogColor.g, 4);
        }

        [Fact]
        public void WaterBuilder_FromSwim50ABuildToolIsTakenAndKeptWhileSwimming()
        {
            var player = Host.World(50, 0);
            var hammer = Tool(true);
            // At Swim 50, an item without build pieces is refused and the hammer is taken while
            // swimming.
            Assert.False(player.EquipItem(Tool(false)));
            Assert.True(player.EquipItem(hammer));
            Assert.True(player.IsSwimming());
            Host.Run(1f);
            Assert.Same(hammer, player.m_rightItem);
            // Dropping to Swim 49 takes the hammer out of hand on the next frame, and it can no
            // longer be equipped.
            player.GetSkills().m_levels[Skills.SkillType.Swim] = 49f;
            Host.Frame();
            Assert.Null(player.m_rightItem);
            Assert.False(player.EquipItem(hammer));
        }

        [Fact]
        public void FogLift_RefusesForLevelThenAboardThenCooldownAndLastsTwoMinutes()
        {
            // Sailing 74 is one short of the 75 that the refusal names.
            var player = Host.World(0, 74);
            var ship = Host.Ship();
            Host.Press();
            Assert.Equal("Lifting the fog needs Sailing 75", Last(player));
            player.GetSkills().m_levels[SailingSkill.Type] = FogLiftInput.Level;
            Host.Press();
            Assert.Equal("Stand aboard a ship to lift the fog", Last(player));
            ship.m_players.Add(player);
            Host.Press();
            Assert.Equal("You lift the fog off the ship for 2m", Last(player));
            // The lift shows for 2 minutes, and a second press at once is refused with the full
            // 300 s cooldown.
            Assert.True(FogLiftState.Lifted(ship));
            Host.Press();
            Assert.Equal("The fog can be lifted again in 300s", Last(player));
            // Advancing time by the duration ends the lift without running a frame.
            Time.time += FogLiftInput.Duration;
            Assert.False(FogLiftState.Lifted(ship));
        }

        [Fact]
        public void FogLift_OnlyTheOwnerWritesAndTheCallerIsNamedWhileAboard()
        {
            var player = Host.World(0, 80);
            var ship = Aboard(player);
            var other = new GameObject("other").AddComponent<Player>();
            other.m_playerID = 2;
            other.m_playerName = "Bjorn";
            ship.m_players.Add(other);
            // As a non-owner of the ship's data, the player sees the named sender's message, but
            // the lift is not written.
            ship.m_nview.GetZDO().m_owner = false;
            ship.m_nview.InvokeRPC(ZNetView.Everybody, Rpc, 2L);
            Assert.Equal("Bjorn lifts the fog off the ship for 2m", Last(player));
            Assert.False(FogLiftState.Lifted(ship));

            ship.m_nview.GetZDO().m_owner = true;
            // ID 3 matches nobody aboard, so the nameless text is used; as owner, the lift is now
            // written.
            ship.m_nview.InvokeRPC(ZNetView.Everybody, Rpc, 3L);
            Assert.Equal("The fog lifts off the ship for 2m", Last(player));
            Assert.True(FogLiftState.Lifted(ship));
            // Once the player is off the ship, a lift on it shows no message, so the count stays
            // 2.
            ship.m_players.Remove(player);
            ship.m_nview.InvokeRPC(ZNetView.Everybody, Rpc, 2L);
            Assert.Equal(2, player.m_messages.Count);
        }

        [Fact]
        public void FogLiftView_ThinsTheFogOver3SecondsWithAMistFieldThatFollowsTheLiftedShip()
        {
            var player = Host.World(0, 80);
            var ship = Aboard(player);
            Host.Press();
            Host.Run(1.5f);
            // Density falls from the game's value to a fifth of it over 3 s, reaching 0.6 of it at
            // halfway.
            Assert.Equal(Host.GameFogDensity * 0.6f, RenderSettings.fogDensity, 4);
            Host.Run(1.5f);
            Assert.Equal(Host.GameFogDensity * 0.2f, RenderSettings.fogDensity, 5);
            var mist = Host.Mist(ship);
            // The mist field has radius 20 and gravity 0.5 and carries a Demister.
            Assert.Equal((20f, 0.5f), (mist.endRange, mist.gravity));
            Assert.NotNull(mist.GetComponent<Demister>());
            Host.Run(1f);
            Assert.Same(mist, Host.Mist(ship));

            var next = Host.Ship();
            ship.m_players.Remove(player);
            next.m_players.Add(player);
            // A lift on the next ship moves the mist there and removes it from the first, whose
            // own lift has not yet run out.
            next.m_nview.InvokeRPC(ZNetView.Everybody, Rpc, 2L);
            Host.Frame();
            Assert.Null(Host.Mist(ship));
            Assert.NotNull(Host.Mist(next));
            Time.time += FogLiftInput.Duration;
            Host.Frame();
            Assert.Null(Host.Mist(next));
        }

        [Fact]
        public void SwimmingOff_TheCameraAndFogStayTheGamesAndNothingDivesOrBuilds()
        {
            var player = Host.World(100, 0);
            Hold(2f, "Crouch");
            GameSkillSettings.Swimming.Value = false;
            // Still under for a moment: the camera and the fog are the game's already.
            Hold(Host.Step, "Crouch");
            var camera = Camera.main.transform.position.y;
            var density = RenderSettings.fogDensity;
            Hold(1f, "Crouch");
            var dived = Diving.Under;
            var built = player.EquipItem(Tool(true));
            GameSkillSettings.Swimming.Value = true;
            // The camera stays at least the game's 0.3 m above water, within float rounding.
            Assert.True(camera >= Floating.WaterLevel + 0.299f);
            Assert.Equal(Host.GameFogDensity, density);
            Assert.False(dived || built);
        }

        [Fact]
        public void SailingOff_TheFogLiftIsNeitherSentNorReceivedNorShown()
        {
            var player = Host.World(0, 80);
            var ship = Aboard(player);
            // With Sailing off, a key press, an incoming call and even a lift written straight
            // into the ship's data produce no message, no state, no thinner fog and no mist.
            GameSkillSettings.Sailing.Value = false;
            Host.Press();
            ship.m_nview.InvokeRPC(ZNetView.Everybody, Rpc, 2L);
            var lifted = FogLiftState.Lifted(ship);
            FogLiftState.Write(ship.m_nview.GetZDO(), FogLiftInput.Duration);
            Host.Run(1f);
            GameSkillSettings.Sailing.Value = true;
            Assert.Empty(player.m_messages);
            Assert.False(lifted);
            Assert.Equal(Host.GameFogDensity, RenderSettings.fogDensity);
            Assert.Null(Host.Mist(ship));
        }

        [Fact]
        public void Guard_AFaultInAHookIsLoggedByNameAndTheFrameGoesOn()
        {
            var player = Host.World(0, 80);
            Aboard(player);
            // Console.Error and ZNet.instance are swapped only around the press and restored
            // before any assert.
            var error = Console.Error;
            var log = new StringWriter();
            var net = ZNet.instance;
            // With the network gone, sending the fog lift throws inside the key's hook.
            Console.SetError(log);
            ZNet.instance = null;
            Host.Press();
            ZNet.instance = net;
            Console.SetError(error);
            // The log names the hook and the exception type, and the frame still leaves the fog as
            // the game's.
            Assert.Contains("fog lift key failed: System.NullReferenceException", log.ToString());
            Assert.Equal(Host.GameFogDensity, RenderSettings.fogDensity);
        }
    }
}
