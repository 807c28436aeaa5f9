// Stand-in for the Unity engine: materials, renderers, bodies, colliders, the animator, input, time,
// saved prefs and the small services that src/ calls. Nothing is drawn and nothing is simulated:
// the host reports contacts and sets input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Material : Object
  {
    public Material(Color color)
    {
      this.color = color;
    }

    public Material(Material source) : this(source.color)
    {
      name = source.name;
    }

    public Color color { get; set; }

    public void Lerp(Material start, Material end, float t)
    {
      t = Math.Clamp(t, 0f, 1f);
      Color a = start.color, b = end.color;
      color = new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
  }

  /// <summary>
  /// Reading material or materials gives instances owned by this renderer, copied from what was
  /// assigned on the first read, so changing them changes no other renderer.
  /// </summary>
  public class Renderer : Component
  {
    private Material[] _assigned = new Material[1];
    private Material[] _instances;

    public Material[] materials
    {
      get => _instances ??= Array.ConvertAll(_assigned, m => m == null ? null : new Material(m));
      set
      {
        _assigned = value;
        _instances = null;
      }
    }

    public Material material
    {
      get => materials[0];
      set => materials = new[] { value };
    }

    internal override Component Copy()
    {
      var copy = (Renderer)base.Copy();
      copy.materials = materials;
      return copy;
    }
  }

  public class MeshRenderer : Renderer
  {
  }

  public class SkinnedMeshRenderer : Renderer
  {
  }

  public enum ForceMode
  {
    Impulse
  }

  /// <summary>
  /// Holds a velocity that forces change; it does not move the object.
  /// </summary>
  public class Rigidbody : Component
  {
    public Vector3 velocity { get; set; }
    public bool useGravity { get; set; } = true;

    /// <summary>
    /// An impulse changes the velocity at once, for a mass of 1.
    /// </summary>
    public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
  }

  public class Collider : Component
  {
    public bool isTrigger { get; set; }
  }

  public class BoxCollider : Collider
  {
  }

  /// <summary>
  /// A contact, as the host reports it to OnCollisionEnter/Exit of the object it hit.
  /// </summary>
  public class Collision
  {
    /// <param name="other">The object that was hit</param>
    /// <param name="thisColliders">The colliders of the receiving object that touch it</param>
    public Collision(GameObject other, params Collider[] thisColliders)
    {
      gameObject = other;
      contacts = Array.ConvertAll(thisColliders, c => new ContactPoint { thisCollider = c });
    }

    public GameObject gameObject { get; }
    public ContactPoint[] contacts { get; }
  }

  public struct ContactPoint
  {
    public Collider thisCollider { get; internal set; }
  }

  /// <summary>
  /// Keeps its parameters; no animation is played, so triggers have no effect.
  /// </summary>
  public class Animator : Behaviour
  {
    private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();

    public float speed { get; set; } = 1f;

    public static int StringToHash(string name) => name.GetHashCode();

    public void SetTrigger(int id)
    {
    }

    public void SetFloat(int id, float value) => _floats[id] = value;

    public float GetFloat(int id) => _floats.TryGetValue(id, out var value) ? value : 0f;
  }

  public enum KeyCode
  {
    Escape
  }

  /// <summary>
  /// Axes and keys as the host sets them.
  /// </summary>
  public static class Input
  {
    private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
    private static readonly Dictionary<KeyCode, int> _keyDownFrames = new Dictionary<KeyCode, int>();

    /// <summary>
    /// Host call: the axis reads this value until it is set again.
    /// </summary>
    public static void SetAxis(string axisName, float value) => _axes[axisName] = value;

    /// <summary>
    /// Host call: the key is down during the next frame.
    /// </summary>
    public static void PressKey(KeyCode key) => _keyDownFrames[key] = Engine.FrameCount + 1;

    public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var value) ? value : 0f;

    public static float GetAxisRaw(string axisName) => GetAxis(axisName);

    public static bool GetKeyDown(KeyCode key) => _keyDownFrames.TryGetValue(key, out var frame) && frame == Engine.FrameCount;

    internal static void Reset()
    {
      _axes.Clear();
      _keyDownFrames.Clear();
    }
  }

  public static class Time
  {
    public static float timeScale { get; set; } = 1f;

    /// <summary>
    /// One fixed step times the time scale.
    /// </summary>
    public static float deltaTime => Engine.FixedDeltaTime * timeScale;
  }

  /// <summary>
  /// Saved values, kept in memory.
  /// </summary>
  public static class PlayerPrefs
  {
    private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

    public static bool HasKey(string key) => _values.ContainsKey(key);

    public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

    public static string GetString(string key, string defaultValue = "") => _values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

    public static void SetInt(string key, int value) => _values[key] = value;

    public static void SetString(string key, string value) => _values[key] = value;

    public static void DeleteAll() => _values.Clear();
  }

  public static class Debug
  {
    public static void Log(object message) => Console.WriteLine(message);
  }

  public static class Cursor
  {
    public static bool visible { get; set; } = true;
  }

  public static class Application
  {
    /// <summary>
    /// Whether the game asked to quit; the host ends its loop.
    /// </summary>
    public static bool QuitRequested { get; internal set; }

    public static void Quit() => QuitRequested = true;
  }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute
  {
  }

  public sealed class WaitForSeconds
  {
    internal readonly float seconds;

    public WaitForSeconds(float seconds)
    {
      this.seconds = seconds;
    }
  }

  public sealed class WaitForEndOfFrame
  {
  }

  public class MissingReferenceException : Exception
  {
    public MissingReferenceException(string message) : base(message)
    {
    }
  }
}
