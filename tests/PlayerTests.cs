using UnityEngine;
using Xunit;

public class PlayerTests : EngineTest
{
  private readonly Player.ColorChangeHandler _player;
  private readonly Rigidbody _body;

  public PlayerTests()
  {
    Scenes.PauseMenu(null);
    _player = Scenes.Player("Player1", "KB", Vector3.zero);
    _body = _player.GetComponent<Rigidbody>();
    Engine.Step();
  }

  private void Jump()
  {
    Input.SetAxis("KBJump", 1);
    Engine.Step();
    Input.SetAxis("KBJump", 0);
    Engine.Step();
  }

  [Fact]
  public void EachPressJumpsOnceWhileJumpsRemain()
  {
    _body.velocity = new Vector3(0, -3, 0);
    Input.SetAxis("KBJump", 1);
    Engine.Step(3);
    Assert.Equal(10f, _body.velocity.y);
    Input.SetAxis("KBJump", 0);
    Engine.Step();
    Jump();
    Jump();
    Assert.Equal(20f, _body.velocity.y);
  }
}
