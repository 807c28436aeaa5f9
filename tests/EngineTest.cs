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

  protected static void Enter(Component target, Component other) =>
    target.gameObject.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());

  protected static void Exit(Component target, Component other) =>
    target.gameObject.SendMessage("OnTriggerExit", other.GetComponent<Collider>());

  protected static void Collide(Component target, GameObject other, string message = "OnCollisionEnter") =>
    target.gameObject.SendMessage(message, new Collision(other, target.GetComponent<Collider>()));
}
