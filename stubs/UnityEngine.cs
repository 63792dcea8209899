// Stand-in for the Unity engine: the plain values, objects and globals that the mod and its host call,
// with no rendering, physics or input devices. The host sets time, keys down and fog as the engine would.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 down => new Vector3(0f, -1f, 0f);

        public Vector3 normalized
        {
            get
            {
                var length = MathF.Sqrt(x * x + y * y + z * z);
                return length > 1e-5f ? this * (1f / length) : default;
            }
        }

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
    }

    public struct Quaternion
    {
    }

    /// <summary>
    /// Unity's Color also has an alpha channel, which this stub leaves out, and it prints as RGBA.
    /// </summary>
    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }

        public float grayscale => 0.299f * r + 0.587f * g + 0.114f * b;

        public static Color operator *(Color c, float f) => new Color(c.r * f, c.g * f, c.b * f);

        public override string ToString() => $"RGB({r:0.000}, {g:0.000}, {b:0.000})";
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Ceil(float f) => MathF.Ceiling(f);
        public static int CeilToInt(float f) => (int)MathF.Ceiling(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return MathF.Abs(target - current) <= maxDelta ? target : current + MathF.Sign(target - current) * maxDelta;
        }
    }

    public static class Time
    {
        /// <summary>
        /// These are plain fields that the host and tests set, whereas in Unity Time.time and
        /// Time.deltaTime are read-only and advanced by the engine.
        /// </summary>
        public static float time;
        public static float deltaTime;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
    }

    public enum KeyCode
    {
        G,
    }

    public static class Input
    {
        // Keys that went down this frame; the host fills and clears it.
        public static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
    }

    public static class RenderSettings
    {
        public static Color fogColor;
        public static float fogDensity;
    }

    public static class Shader
    {
        public static int PropertyToID(string name) => name.GetHashCode();

        // Nothing renders here.
        public static void SetGlobalColor(int id, Color color)
        {
        }
    }

    /// <summary>
    /// Unlike Unity's Object, this one has no equality override, so a destroyed object does not
    /// compare equal to null here.
    /// </summary>
    public class Object
    {
        public string name;

        // Detaches the object at once, where the engine would at the end of the frame.
        public static void Destroy(Object obj)
        {
            (obj as GameObject)?.transform.SetParent(null, false);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => Activator.CreateInstance<T>();
    }

    public class Sprite : Object
    {
    }

    public class GameObject : Object
    {
        public readonly Transform transform;
        public int layer;
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform(this);
        }

        // Nothing runs or draws here, so being active changes nothing.
        public void SetActive(bool value)
        {
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // As the engine does, the new component's Awake runs at once.
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            component.SendMessage("Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);

        public T GetComponentInChildren<T>(bool includeInactive) where T : Component
        {
            var found = GetComponent<T>();
            foreach (var child in transform.children)
            {
                found ??= child.gameObject.GetComponentInChildren<T>(includeInactive);
            }
            return found;
        }
    }

    public class Transform
    {
        public readonly GameObject gameObject;
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion rotation;
        public readonly List<Transform> children = new List<Transform>();

        public Transform(GameObject gameObject) => this.gameObject = gameObject;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        // The stand-in has no rotation or scale, so only the local position is kept.
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        // Calls the named message (Awake, Update, LateUpdate) on this component, as the engine's loop does.
        public void SendMessage(string methodName)
        {
            // Only this component's method is called, and a missing one is silently skipped.
            // Unity's SendMessage calls every MonoBehaviour on the GameObject and by default logs
            // an error when none receives it.
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Camera : Component
    {
        /// <summary>
        /// This is a plain settable field here; in Unity, Camera.main is a read-only lookup of the
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main;
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity;
    }

    public enum ParticleSystemForceFieldShape
    {
        Sphere,
    }

    // The engine's curves are plain numbers here.
    public class ParticleSystemForceField : Component
    {
        public ParticleSystemForceFieldShape shape;
        public float startRange, endRange, length;
        public float directionX, directionY, directionZ;
        public float gravity, gravityFocus, rotationSpeed, rotationAttraction, drag;
        public bool multiplyDragByParticleSize, multiplyDragByParticleVelocity;
    }
}
