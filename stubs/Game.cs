// Stand-in for the game's own types: characters, skills, status effects, items, the camera, ships and
// the network view, each with the plain behaviour the mod relies on and no more. Methods that the mod
// patches are real, non-inlined methods, so Harmony reaches every caller.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public enum LiquidType
{
    Water,
}

public static class StringExtensionMethods
{
    // Stable across runs, unlike string.GetHashCode.
    public static int GetStableHashCode(this string text)
    {
        var hash = 5381;
        foreach (var c in text)
        {
            hash = unchecked(hash * 33 ^ c);
        }
        return hash;
    }
}

public static class Utils
{
    public static Camera GetMainCamera() => Camera.main;
}

public static class Hud
{
    public static bool IsPieceSelectionVisible() => false;
}

public static class ZInput
{
    // Buttons held this frame; the host fills it.
    public static readonly HashSet<string> Held = new HashSet<string>();

    public static bool GetButton(string name) => Held.Contains(name);
}

public class Floating : MonoBehaviour
{
    // The sea level of the one body of water the stand-in knows.
    public static float WaterLevel = 30f;

    public static float GetLiquidLevel(Vector3 point, float waveFactor, LiquidType type) => WaterLevel;
}

public class MessageHud
{
    public enum MessageType
    {
        Center,
    }
}

public class EffectList
{
    // Visual and sound effects are not played here.
    public void Create(Vector3 position, Quaternion rotation)
    {
    }
}

public class HitData
{
    public enum HitType
    {
        Drowning,
    }

    public struct DamageTypes
    {
        public float m_damage;
    }

    public DamageTypes m_damage;
    public Vector3 m_point;
    public Vector3 m_dir;
    public HitType m_hitType;
}

public class Skills
{
    public enum SkillType
    {
        Swim,
    }

    public class SkillDef
    {
        public SkillType m_skill;
        public Sprite m_icon;
    }

    public readonly List<SkillDef> m_skills = new List<SkillDef>();
    public readonly Dictionary<SkillType, float> m_levels = new Dictionary<SkillType, float>();

    public SkillDef GetSkillDef(SkillType type) => m_skills.Find(def => def.m_skill == type);

    public float GetSkillLevel(SkillType type) => m_levels.TryGetValue(type, out var level) ? level : 0f;

    public float GetSkillFactor(SkillType type) => Mathf.Clamp01(GetSkillLevel(type) / 100f);
}

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public Sprite m_icon;

    public virtual string GetIconText() => "";

    public int NameHash() => name.GetStableHashCode();

    public StatusEffect Clone() => (StatusEffect)MemberwiseClone();
}

public class SE_Demister : StatusEffect
{
    public GameObject m_ballPrefab;
}

public class Demister : MonoBehaviour
{
}

public class SEMan
{
    public readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    // The character holds a copy of the template, never the template itself.
    public StatusEffect AddStatusEffect(StatusEffect template)
    {
        var copy = template.Clone();
        m_statusEffects.Add(copy);
        return copy;
    }

    public StatusEffect GetStatusEffect(int nameHash) => m_statusEffects.Find(se => se.NameHash() == nameHash);

    public bool HaveStatusEffect(int nameHash) => GetStatusEffect(nameHash) != null;

    public bool RemoveStatusEffect(int nameHash) => m_statusEffects.RemoveAll(se => se.NameHash() == nameHash) > 0;
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<StatusEffect> m_StatusEffects = new List<StatusEffect>();
}

public class PieceTable
{
}

public class ItemDrop : MonoBehaviour
{
    public class ItemData
    {
        public class SharedData
        {
            public string m_name;
            public PieceTable m_buildPieces;
        }

        public SharedData m_shared = new SharedData();
    }
}

public class Character : MonoBehaviour
{
    public Transform m_eye;
    public Rigidbody m_body;
    public Vector3 m_moveDir;
    public Vector3 m_lookDir;
    public float m_swimDepth = 1.5f;
    public float m_swimSpeed = 2f;
    public float m_waterLevel = -10000f;
    public float m_swimTimer = 999f;
    public bool m_groundContact;
    public float m_health = 150f;
    public float m_maxHealth = 150f;
    private readonly Skills skills = new Skills();
    private readonly SEMan seman = new SEMan();

    public Skills GetSkills() => skills;
    public SEMan GetSEMan() => seman;
    public bool IsSwimming() => m_swimTimer < 0.5f;
    public bool IsOnGround() => m_groundContact;
    public bool IsDead() => m_health <= 0f;
    public float GetMaxHealth() => m_maxHealth;
    public Vector3 GetCenterPoint() => transform.position;
    public float GetLiquidLevel() => Floating.GetLiquidLevel(transform.position, 1f, LiquidType.Water);

    public void Damage(HitData hit)
    {
        m_health -= hit.m_damage.m_damage;
    }

    // The game's swimming step: swimming restarts its timer and the body floats toward the swim level.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateSwimming(float dt)
    {
        m_swimTimer = 0f;
        var velocity = m_body.linearVelocity;
        velocity.y = (GetLiquidLevel() - m_swimDepth - transform.position.y) * 10f;
        m_body.linearVelocity = velocity;
    }
}

public class Humanoid : Character
{
    public ItemDrop.ItemData m_rightItem;

    // Nothing can be taken in hand while swimming.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool EquipItem(ItemDrop.ItemData item)
    {
        if (IsSwimming())
        {
            return false;
        }
        m_rightItem = item;
        return true;
    }

    // The item in hand is put away while swimming.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void UpdateEquipment(float dt)
    {
        if (IsSwimming())
        {
            m_rightItem = null;
        }
    }
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    public long m_playerID;
    public string m_playerName = "";
    public EffectList m_drownEffects = new EffectList();
    // Centre messages shown to this player, oldest first.
    public readonly List<string> m_messages = new List<string>();

    public long GetPlayerID() => m_playerID;
    public string GetPlayerName() => m_playerName;
    public bool TakeInput() => true;

    public void Message(MessageHud.MessageType type, string msg)
    {
        m_messages.Add(msg);
    }
}

public class GameCamera : MonoBehaviour
{
    public float m_minWaterDistance = 0.3f;
    // Where the camera sits from the local player's eye.
    public Vector3 m_offset = new Vector3(0f, 1f, -3f);

    // The camera behind the eye, kept at least m_minWaterDistance above the water.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Vector3 GetCameraPosition()
    {
        var position = Player.m_localPlayer.m_eye.position + m_offset;
        position.y = Mathf.Max(position.y, Floating.GetLiquidLevel(position, 1f, LiquidType.Water) + m_minWaterDistance);
        return position;
    }
}

public class ZDO
{
    public bool m_owner = true;
    private readonly Dictionary<int, long> longs = new Dictionary<int, long>();

    public void Set(int hash, long value) => longs[hash] = value;

    public long GetLong(int hash, long defaultValue) => longs.TryGetValue(hash, out var value) ? value : defaultValue;
}

public class ZNet
{
    public static ZNet instance;
    private static readonly DateTime Start = new DateTime(2000, 1, 1);
    private readonly long uid = DateTime.UtcNow.Ticks;

    public long GetUID() => uid;

    // Network time follows the frame clock.
    public DateTime GetTime() => Start.AddSeconds(Time.time);
}

public class ZNetView : MonoBehaviour
{
    public const long Everybody = 0L;
    private ZDO zdo;
    private readonly Dictionary<string, Action<long, object>> handlers = new Dictionary<string, Action<long, object>>();

    private void Awake()
    {
        zdo = new ZDO();
    }

    public ZDO GetZDO() => zdo;
    public bool IsValid() => zdo != null;
    public bool IsOwner() => zdo.m_owner;

    public void Register<T>(string name, Action<long, T> handler)
    {
        handlers[name] = (sender, arg) => handler(sender, (T)arg);
    }

    // One process is the whole network here: the call reaches this view's own handler, and an unknown
    // name is dropped.
    public void InvokeRPC(long target, string method, params object[] parameters)
    {
        if (handlers.TryGetValue(method, out var handler))
        {
            handler(ZNet.instance.GetUID(), parameters[0]);
        }
    }
}

public class Ship : MonoBehaviour
{
    private static readonly List<Ship> ships = new List<Ship>();
    public ZNetView m_nview;
    public readonly List<Player> m_players = new List<Player>();

    private void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        ships.Add(this);
    }

    public static Ship GetLocalShip() => ships.Find(ship => ship.m_players.Contains(Player.m_localPlayer));
}
