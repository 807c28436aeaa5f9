// Stand-in for the Unity engine: objects, components and their hierarchy. Only what src/ calls,
// plus what a host needs; the frame loop that drives them is in Engine.cs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
  public class Object
  {
    internal bool destroyed;

    public string name { get; set; }

    /// <summary>
    /// A destroyed object counts as null, as in the engine.
    /// </summary>
    public static implicit operator bool(Object o) => !IsNull(o);

    public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);

    public static bool operator !=(Object a, Object b) => !(a == b);

    public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

    public override int GetHashCode() => base.GetHashCode();

    private static bool IsNull(Object o) => o is null || o.destroyed;

    /// <summary>
    /// Destroys the object at the end of the frame, or once t seconds of scaled time have passed.
    /// </summary>
    public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

    /// <summary>
    /// The scripts or components of a type on the scene's objects.
    /// </summary>
    public static T[] FindObjectsOfType<T>() where T : Object =>
      Engine.objects.SelectMany(go => go.components.OfType<T>()).ToArray();

    /// <summary>
    /// Copies the original's object with its components and children; the copies get Awake and
    /// OnEnable at once.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
      var source = original as GameObject ?? ((Component)(Object)original).gameObject;
      var copies = new Dictionary<Object, Object>();
      var copy = Engine.Clone(source, copies);
      copy.transform.position = position;
      copy.transform.rotation = rotation;
      foreach (var m in copies.Values.OfType<MonoBehaviour>().Where(m => m.gameObject.activeInHierarchy))
        Engine.Wake(m);
      return (T)copies[original];
    }
  }

  public class GameObject : Object
  {
    internal readonly List<Component> components = new List<Component>();
    /// <summary>
    /// A prefab, kept out of the scene (see Engine.Asset).
    /// </summary>
    internal bool isAsset;

    public GameObject(string name = "GameObject")
    {
      this.name = name;
      transform = new Transform();
      Attach(transform);
      Engine.objects.Add(this);
    }

    public string tag { get; set; } = "Untagged";
    public Transform transform { get; }
    public bool activeSelf { get; internal set; } = true;
    public bool activeInHierarchy => !isAsset && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public T AddComponent<T>() where T : Component, new()
    {
      var component = new T();
      Engine.InitSerializedFields(component);
      Attach(component);
      return component;
    }

    internal void Attach(Component component)
    {
      component.gameObject = this;
      components.Add(component);
      if (component is MonoBehaviour m && !isAsset)
        Engine.pending.Add(m);
    }

    /// <summary>
    /// Sends OnEnable or OnDisable to the scripts of this object and its children whose activity
    /// changes; scripts that never woke wait for the next frame.
    /// </summary>
    public void SetActive(bool value)
    {
      var before = Subtree().Select(go => (go, was: go.activeInHierarchy)).ToList();
      activeSelf = value;
      foreach (var (go, was) in before.Where(b => b.was != b.go.activeInHierarchy))
        foreach (var m in go.components.OfType<MonoBehaviour>().Where(m => m.awoken && m.enabled).ToList())
          Engine.Send(m, was ? "OnDisable" : "OnEnable");
    }

    internal IEnumerable<GameObject> Subtree() =>
      new[] { this }.Concat(transform.children.ToList().SelectMany(c => c.gameObject.Subtree()));

    public bool CompareTag(string tag) => this.tag == tag;

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() =>
      Subtree().Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);

    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    /// <summary>
    /// Calls the named message on every script of this object; how a host reports
    /// OnTriggerEnter/Exit(Collider) and OnCollisionEnter/Exit(Collision).
    /// </summary>
    public void SendMessage(string methodName, object value)
    {
      foreach (var m in components.OfType<MonoBehaviour>().ToList())
        Engine.Send(m, methodName, value);
    }
  }

  public class Component : Object
  {
    private bool _enabled = true;

    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public bool enabled
    {
      get => _enabled;
      set
      {
        if (destroyed)
          throw new MissingReferenceException("The " + GetType().Name + " has been destroyed.");
        _enabled = value;
      }
    }

    public bool CompareTag(string tag) => gameObject.CompareTag(tag);

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

    public T GetComponentInParent<T>()
    {
      for (var t = transform; t != null; t = t.parent)
      {
        var found = t.gameObject.GetComponent<T>();
        if (found != null)
          return found;
      }
      return default;
    }

    public T[] GetComponents<T>() => gameObject.GetComponents<T>();

    /// <summary>
    /// A copy for Instantiate, with its fields as they are.
    /// </summary>
    internal virtual Component Copy() => (Component)MemberwiseClone();
  }

  public class Behaviour : Component
  {
  }

  public class MonoBehaviour : Behaviour
  {
    internal bool awoken;
    internal bool started;

    /// <summary>
    /// Runs the routine to its first yield at once; the frames resume it.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

    public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(routine);

    internal override Component Copy()
    {
      var copy = (MonoBehaviour)base.Copy();
      copy.awoken = copy.started = false;
      return copy;
    }
  }

  /// <summary>
  /// Position, rotation and scale in world space; children need not follow their parent's moves.
  /// </summary>
  public class Transform : Component
  {
    private Transform _parent;
    internal readonly List<Transform> children = new List<Transform>();

    public Vector3 position { get; set; }
    public Quaternion rotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

    public Vector3 eulerAngles
    {
      get => rotation.eulerAngles;
      set => rotation = Quaternion.Euler(value.x, value.y, value.z);
    }

    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 up => rotation * Vector3.up;

    public Transform parent
    {
      get => _parent;
      set
      {
        _parent?.children.Remove(this);
        _parent = value;
        value?.children.Add(this);
      }
    }

    /// <summary>
    /// Host call: the child of that name.
    /// </summary>
    public Transform Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

    /// <summary>
    /// Moves in local space.
    /// </summary>
    public void Translate(Vector3 translation) => position += rotation * translation;

    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
      var turn = Quaternion.AngleAxis(angle, axis);
      position = point + turn * (position - point);
      rotation = turn * rotation;
    }

    /// <summary>
    /// Turns forward toward the point, keeping world up.
    /// </summary>
    public void LookAt(Vector3 worldPosition)
    {
      var d = worldPosition - position;
      var flat = Mathf.Sqrt(d.x * d.x + d.z * d.z);
      rotation = Quaternion.Euler(-Mathf.Rad2Deg * Mathf.Atan2(d.y, flat), Mathf.Rad2Deg * Mathf.Atan2(d.x, d.z), 0);
    }
  }
}
