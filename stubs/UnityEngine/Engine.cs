// Stand-in for the Unity engine: the host's side. A host (the tests, the example) registers scenes,
// builds objects, runs frames, sets input and reports contacts; this class runs the scripts'
// messages, coroutines, destroys and scene loads as the engine would. No rendering, no physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
  public static class Engine
  {
    /// <summary>
    /// Seconds of one frame at time scale 1.
    /// </summary>
    public const float FixedDeltaTime = 0.02f;

    private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static readonly List<GameObject> objects = new List<GameObject>();
    /// <summary>
    /// Scripts waiting for Awake and OnEnable.
    /// </summary>
    internal static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
    private static readonly List<MonoBehaviour> _unstarted = new List<MonoBehaviour>();
    private static readonly List<Routine> _routines = new List<Routine>();
    private static readonly List<(Object target, double due)> _destroys = new List<(Object, double)>();
    private static readonly List<(string name, Action build)> _scenes = new List<(string, Action)>();
    private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
    private static int? _sceneToLoad;
    private static double _time;

    internal static int FrameCount { get; private set; }
    internal static Scene ActiveScene { get; private set; } = new Scene("", -1);

    /// <summary>
    /// Registers the next scene in build order with the code that builds its objects.
    /// </summary>
    public static void AddScene(string name, Action build) => _scenes.Add((name, build));

    /// <summary>
    /// A prefab: an object kept out of the scene, for Instantiate.
    /// </summary>
    public static GameObject Asset(string name)
    {
      var prefab = new GameObject(name) { isAsset = true };
      objects.Remove(prefab);
      return prefab;
    }

    /// <summary>
    /// Sets a field as the editor's inspector would, private serialized ones included.
    /// </summary>
    public static void SetField(Object target, string field, object value)
    {
      for (var t = target.GetType(); t != null; t = t.BaseType)
      {
        var f = t.GetField(field, Declared);
        if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
        {
          f.SetValue(target, value);
          return;
        }
      }
      throw new ArgumentException("No serialized field " + field + " on " + target.GetType().Name);
    }

    /// <summary>
    /// Runs frames: pending Awake/OnEnable, then Start; FixedUpdate while time runs; Update;
    /// coroutines whose wait is over; destroys; a pending scene load.
    /// </summary>
    public static void Step(int frames = 1)
    {
      for (var i = 0; i < frames; i++)
      {
        FrameCount++;
        _time += Time.deltaTime;
        foreach (var m in pending.Where(m => m.gameObject.activeInHierarchy).ToList())
          Wake(m);
        foreach (var m in _unstarted.Where(m => m.enabled && m.gameObject.activeInHierarchy).ToList())
        {
          _unstarted.Remove(m);
          m.started = true;
          Send(m, "Start");
        }
        if (Time.timeScale > 0)
          Broadcast("FixedUpdate");
        Broadcast("Update");
        ResumeRoutines();
        foreach (var d in _destroys.Where(d => d.due <= _time + 1e-5).ToList())
        {
          _destroys.Remove(d);
          DestroyNow(d.target);
        }
        LoadPendingScene();
      }
    }

    /// <summary>
    /// Runs the frames that the given seconds of scaled time take.
    /// </summary>
    public static void Wait(float seconds) => Step((int)Math.Ceiling(seconds / Time.deltaTime - 1e-3));

    /// <summary>
    /// Destroys every object and forgets scenes, saved prefs, input and time, for a fresh start.
    /// </summary>
    public static void Reset()
    {
      foreach (var go in objects.ToList())
        DestroyNow(go);
      _scenes.Clear();
      _destroys.Clear();
      _routines.Clear();
      pending.Clear();
      _unstarted.Clear();
      _sceneToLoad = null;
      ActiveScene = new Scene("", -1);
      FrameCount = 0;
      _time = 0;
      Time.timeScale = 1f;
      Cursor.visible = true;
      Application.QuitRequested = false;
      PlayerPrefs.DeleteAll();
      Input.Reset();
    }

    internal static void Wake(MonoBehaviour m)
    {
      pending.Remove(m);
      m.awoken = true;
      Send(m, "Awake");
      if (m.enabled)
        Send(m, "OnEnable");
      _unstarted.Add(m);
    }

    /// <summary>
    /// Calls a message found by name on the script's own class first, private ones included, then
    /// up its base classes; only the first found is called.
    /// </summary>
    internal static void Send(MonoBehaviour m, string name, object arg = null)
    {
      if (m.destroyed)
        return;
      var key = (m.GetType(), name);
      if (!_messages.TryGetValue(key, out var method))
      {
        for (var t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
          method = t.GetMethod(name, Declared);
        _messages[key] = method;
      }
      method?.Invoke(m, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { arg }, null);
    }

    private static void Broadcast(string name)
    {
      foreach (var go in objects.Where(go => go.activeInHierarchy).ToList())
        foreach (var m in go.components.OfType<MonoBehaviour>().Where(m => m.started && m.enabled).ToList())
          Send(m, name);
    }

    /// <summary>
    /// Gives a new script's null strings and lists an empty value, as the editor's serializer does.
    /// </summary>
    internal static void InitSerializedFields(Component component)
    {
      for (var t = component.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
        foreach (var f in t.GetFields(Declared).Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))))
        {
          if (f.GetValue(component) != null)
            continue;
          if (f.FieldType == typeof(string))
            f.SetValue(component, "");
          else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
            f.SetValue(component, Activator.CreateInstance(f.FieldType));
        }
    }

    internal static GameObject Clone(GameObject source, Dictionary<Object, Object> copies)
    {
      var copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
      copies[source] = copy;
      copies[source.transform] = copy.transform;
      copy.transform.localScale = source.transform.localScale;
      foreach (var c in source.components.Where(c => !(c is Transform)))
      {
        var k = c.Copy();
        copies[c] = k;
        copy.Attach(k);
      }
      foreach (var child in source.transform.children)
        Clone(child.gameObject, copies).transform.parent = copy.transform;
      // References into the copied object point at the copies, as the engine's do.
      foreach (var k in copy.components.Where(k => !(k is Transform)))
        for (var t = k.GetType(); t != typeof(Component); t = t.BaseType)
          foreach (var f in t.GetFields(Declared))
            if (f.GetValue(k) is Object o && copies.TryGetValue(o, out var mapped))
              f.SetValue(k, mapped);
      return copy;
    }

    internal static void Destroy(Object target, float t) => _destroys.Add((target, _time + t));

    private static void DestroyNow(Object target)
    {
      if (target is null || target.destroyed)
        return;
      if (target is GameObject go)
      {
        foreach (var child in go.transform.children.ToList())
          DestroyNow(child.gameObject);
        go.transform.parent = null;
        foreach (var c in go.components.ToList())
          DestroyNow(c);
        objects.Remove(go);
      }
      else if (target is Component c)
      {
        if (c is MonoBehaviour m)
        {
          if (m.awoken && m.enabled && m.gameObject.activeInHierarchy)
            Send(m, "OnDisable");
          pending.Remove(m);
          _unstarted.Remove(m);
          _routines.RemoveAll(r => r.owner == m);
        }
        c.gameObject.components.Remove(c);
      }
      target.destroyed = true;
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
    {
      var routine = new Routine { owner = owner, body = body };
      _routines.Add(routine);
      Advance(routine);
    }

    internal static void StopCoroutine(IEnumerator body) => _routines.RemoveAll(r => r.body == body);

    private static void Advance(Routine routine)
    {
      if (!routine.body.MoveNext())
      {
        _routines.Remove(routine);
        return;
      }
      routine.frame = FrameCount;
      routine.due = routine.body.Current is WaitForSeconds w ? _time + w.seconds : 0;
    }

    /// <summary>
    /// Resumes, once a frame has passed, the routines whose wait is over; routines end with their
    /// owner or when its object goes inactive.
    /// </summary>
    private static void ResumeRoutines()
    {
      foreach (var r in _routines.ToList())
      {
        if (!_routines.Contains(r))
          continue;
        if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy)
          _routines.Remove(r);
        else if (FrameCount > r.frame && r.due <= _time + 1e-5)
          Advance(r);
      }
    }

    internal static void LoadScene(int index)
    {
      if (index < 0 || index >= _scenes.Count)
        throw new ArgumentException("Scene " + index + " is not in the build settings");
      _sceneToLoad = index;
    }

    internal static void LoadScene(string name) => LoadScene(_scenes.FindIndex(s => s.name == name));

    /// <summary>
    /// Destroys the old scene's objects and builds the new one; its scripts wake on the next frame.
    /// </summary>
    private static void LoadPendingScene()
    {
      if (!(_sceneToLoad is int index))
        return;
      _sceneToLoad = null;
      foreach (var go in objects.Where(go => go.transform.parent == null).ToList())
        DestroyNow(go);
      _destroys.Clear();
      ActiveScene = new Scene(_scenes[index].name, index);
      _scenes[index].build();
    }

    private sealed class Routine
    {
      public MonoBehaviour owner;
      public IEnumerator body;
      public int frame;
      public double due;
    }
  }
}
