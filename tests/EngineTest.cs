using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a fresh engine; the example's Scenes build objects as the editor would, and
/// these calls report contacts as the engine would.
/// </summary>
public abstract class EngineTest
{
  protected EngineTest()
  {
    Engine.Reset();
  }

  /// <summary>
  /// Loads a registered scene and wakes its objects.
  /// </summary>
  protected static void Load(int scene)
  {
    UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
    Engine.Step(2);
  }

  protected static void Enter(Component target, Component other) =>
    target.gameObject.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());

  protected static void Exit(Component target, Component other) =>
    target.gameObject.SendMessage("OnTriggerExit", other.GetComponent<Collider>());

  /// <summary>
  /// Touches a colour source, holds the use axis for a frame and waits for the change to end.
  /// </summary>
  protected static void Absorb(Player.ColorChangeHandler player, Color color)
  {
    var source = new GameObject("Source") { tag = Constants.Tag.Color };
    source.AddComponent<MeshRenderer>().material = new Material(color);
    Collide(player, source);
    Press(player.useButtonAxis);
    Engine.Wait(player.changeTime + 0.1f);
    Collide(player, source, "OnCollisionExit");
  }

  /// <summary>
  /// Takes the colour, extracts it and gives back the paint ball that the player threw.
  /// </summary>
  protected static ExtractedPaint Throw(Player.ColorChangeHandler player, Color color)
  {
    Absorb(player, color);
    Press(player.removeButtonAxis);
    Engine.Wait(player.changeTime);
    return Object.FindObjectsOfType<ExtractedPaint>().Last();
  }

  /// <summary>
  /// Holds an axis for one frame, then releases it for one.
  /// </summary>
  protected static void Press(string axis)
  {
    Input.SetAxis(axis, 1);
    Engine.Step();
    Input.SetAxis(axis, 0);
    Engine.Step();
  }

  protected static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
    Assert.True(Vector3.Distance(expected, actual) < tolerance, $"Expected {expected}, got {actual}");

  protected static void Collide(Component target, GameObject other, string message = "OnCollisionEnter") =>
    target.gameObject.SendMessage(message, new Collision(other, target.GetComponent<Collider>()));
}
