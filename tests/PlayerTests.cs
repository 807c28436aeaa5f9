/*
 * Player tests drive the keyboard input axes and step the engine, then check the player's heading,
 * movement, jump count, colour absorbing and extracting, thrown paint and the orbiting camera. The
 * constructor builds one player, and the fields cache its body and camera for the tests. Jump
 * tests read the count from vertical velocity, which climbs by ten for each jump that fires.
 */
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

public class PlayerTests : EngineTest
{
  private readonly ColorChangeHandler _player;
  private readonly Rigidbody _body;
  private readonly Transform _camera;

  public PlayerTests()
  {
    Scenes.PauseMenu(null);
    // The "KB" argument matches the prefix of every axis these tests set.
    _player = Scenes.Player("Player1", "KB", Vector3.zero);
    _body = _player.GetComponent<Rigidbody>();
    _camera = _player.movementScript.cameraTransform;
    Engine.Step();
  }

  /// <summary>
  /// Holds the camera axis for the given frames, then zeroes it so later steps stop turning the
  /// camera.
  /// </summary>
  private void TurnCamera(float axis, int frames)
  {
    Input.SetAxis("KBHorizontalCamera", axis);
    Engine.Step(frames);
    Input.SetAxis("KBHorizontalCamera", 0);
  }

  [Fact]
  public void WalkingTurnsTowardTheInputRelativeToTheCameraAndMovesForward()
  {
    // Three frames leave the camera on the -x side facing +x (see the camera test), so forward
    // plus right relative to it means +x and -z, a heading of 135.
    TurnCamera(1, 3);
    Input.SetAxis("KBVertical", 1);
    Input.SetAxis("KBHorizontal", 1);
    Engine.Step(40);
    Assert.Equal(135f, _player.transform.eulerAngles.y, 1);
    Assert.Equal(1f, _player.movementScript.animator.GetFloat(Animator.StringToHash("playerSpeedPercent")));
    var before = _player.transform.position;
    Engine.Step();
    var step = _player.transform.position - before;
    // Full speed of 10 units per second times one fixed step gives the expected distance.
    Assert.Equal(10 * Engine.FixedDeltaTime, Vector3.Magnitude(step), 4);
    Assert.Equal(135f, Vector3.Angle(Vector3.forward, step), 1);
  }

  /// <summary>
  /// With the camera unturned, forward-left is 315, right-back 135, pure left 270 and pure back
  /// 180.
  /// </summary>
  [Theory]
  [InlineData(-1, 1, 315)]
  [InlineData(1, -1, 135)]
  [InlineData(-1, 0, 270)]
  [InlineData(0, -1, 180)]
  public void TheHeadingFollowsEachKindOfInput(float horizontal, float vertical, float heading)
  {
    Input.SetAxis("KBHorizontal", horizontal);
    Input.SetAxis("KBVertical", vertical);
    Engine.Step(40);
    Assert.Equal(heading, _player.transform.eulerAngles.y, 1);
  }

  [Fact]
  public void APlayerTurnsTheShortWayRoundPastAFullCircle()
  {
    // At the quarter turn per three frames seen elsewhere, nine frames put the camera's forward at
    // 270, so forward-left is 225. From heading 0 the short way passes down through 360, so after
    // one step the heading lies in 225 to 360, not 0 to 225.
    TurnCamera(1, 9);
    Input.SetAxis("KBHorizontal", -1);
    Input.SetAxis("KBVertical", 1);
    Engine.Step();
    Assert.InRange(_player.transform.eulerAngles.y, 225f, 360f);
  }

  [Fact]
  public void EachPressJumpsOnceWhileJumpsRemain()
  {
    _body.velocity = new Vector3(0, -3, 0);
    Input.SetAxis("KBJump", 1);
    // Holding the axis for three frames still jumps once, and the earlier -3 fall does not lower
    // the resulting 10.
    Engine.Step(3);
    Assert.Equal(10f, _body.velocity.y);
    Input.SetAxis("KBJump", 0);
    Engine.Step();
    Press("KBJump");
    Press("KBJump");
    // Two jumps start the player, and the held jump used one, so only one of these presses fires:
    // 20, not 30.
    Assert.Equal(20f, _body.velocity.y);
  }

  [Fact]
  public void LandingRestoresTheJumpsAndWalkingOffLosesOne()
  {
    var floor = new GameObject("Floor") { tag = Constants.Tag.Floor };
    Press("KBJump");
    Press("KBJump");
    Collide(_player, floor);
    Press("KBJump");
    Press("KBJump");
    Assert.Equal(40f, _body.velocity.y);
    // Leaving the floor costs one of the two restored jumps, so two presses add only ten more.
    Collide(_player, floor, "OnCollisionExit");
    Press("KBJump");
    Press("KBJump");
    Assert.Equal(50f, _body.velocity.y);
  }

  [Fact]
  public void PlatformsRefillOnlyThroughTheBoxColliderAndALeftColourIsNotTaken()
  {
    var platform = new GameObject("Platform") { tag = Constants.Tag.Platform };
    Press("KBJump");
    Press("KBJump");
    // A hand-built collision carrying a plain Collider must not refill the jumps, unlike the
    // collision from the Collide helper below.
    _player.gameObject.SendMessage("OnCollisionEnter", new Collision(platform, _player.gameObject.AddComponent<Collider>()));
    Press("KBJump");
    Assert.Equal(20f, _body.velocity.y);
    Collide(_player, platform);
    Press("KBJump");
    Assert.Equal(30f, _body.velocity.y);

    var source = new GameObject("Source") { tag = Constants.Tag.Color };
    source.AddComponent<MeshRenderer>().material = new Material(Scenes.Red);
    Collide(_player, source);
    // The player has left the source before pressing use, so nothing is absorbed.
    Collide(_player, source, "OnCollisionExit");
    Press(_player.useButtonAxis);
    Assert.Equal(0, _player.NumAbsorbedColors);
  }

  [Fact]
  public void AbsorbingGrowsSlowsTakesAJumpAndMixesAPair()
  {
    Absorb(_player, Scenes.Red);
    Assert.Equal(1.3f, _player.transform.localScale.y, 4);
    Assert.Equal(Scenes.Red, _player.CurrentMaterial.color);
    // Each absorb multiplies scale by 1.3 (1.69 after two), halves speed from 10 and takes one of
    // the two jumps.
    Assert.Equal(5f, _player.movementScript.movementSpeed);
    Assert.Equal(1, _player.MaxJumps);
    Absorb(_player, Scenes.Yellow);
    Assert.Equal(1.69f, _player.transform.localScale.y, 4);
    Assert.Equal(new Color(1, 0.5f, 0), _player.CurrentMaterial.color);
    Assert.Equal(2, _player.NumAbsorbedColors);
    Assert.Equal(0, _player.MaxJumps);
  }

  [Fact]
  public void APairMatchesInEitherOrder()
  {
    Absorb(_player, Scenes.Yellow);
    Absorb(_player, Scenes.Red);
    Assert.Equal(new Color(1, 0.5f, 0), _player.CurrentMaterial.color);
  }

  [Fact]
  public void AColourWithoutAPairIsUndoneAndTheJumpsComeBack()
  {
    Absorb(_player, Scenes.Red);
    // A second red has no pair, so the state returns to one red and one jump remains.
    Absorb(_player, Scenes.Red);
    Assert.Equal(1.3f, _player.transform.localScale.y, 4);
    Assert.Equal(Scenes.Red, _player.CurrentMaterial.color);
    Assert.Equal(5f, _player.movementScript.movementSpeed);
    Assert.Equal(1, _player.MaxJumps);
    Press("KBJump");
    Assert.Equal(10f, _body.velocity.y);
  }

  [Fact]
  public void ExtractingShrinksThrowsThePaintAndTellsListenersWhenDone()
  {
    Absorb(_player, Scenes.Red);
    ColorChangeHandler told = null;
    Action<ColorChangeHandler> listener = p => told = p;
    // The event is static, so the listener is removed in finally to keep later tests unaffected.
    Actions.OnExtractedColor += listener;
    try
    {
      Press(_player.removeButtonAxis);
      var ball = UnityEngine.Object.FindObjectsOfType<ExtractedPaint>().Single();
      Assert.Equal(Scenes.Red, ball.GetColor());
      Assert.True(ball.transform.position.z > 0);
      AssertNear(new Vector3(0, 3.5f, 3.5f), ball.GetComponent<Rigidbody>().velocity);
      // Listeners are told only after changeTime has passed, not when the ball is thrown.
      Assert.Null(told);
      Engine.Wait(_player.changeTime);
      Assert.Same(_player, told);
      Assert.Equal(1f, _player.transform.localScale.y, 4);
      Assert.Equal(_player.transparentMaterial.color, _player.CurrentMaterial.color);
      Assert.Equal(10f, _player.movementScript.movementSpeed);
      Assert.Equal(2, _player.MaxJumps);
    }
    finally
    {
      Actions.OnExtractedColor -= listener;
    }
  }

  [Fact]
  public void APaintBallBreaksOnAnythingButThePlayer()
  {
    var ball = Throw(_player, Scenes.Blue);
    Collide(ball, _player.gameObject);
    // A step follows each collision because Unity destroys objects at the end of a frame. A
    // destroyed object then tests false.
    Engine.Step();
    Assert.True(ball);
    Collide(ball, new GameObject("Wall"));
    Engine.Step();
    Assert.False(ball);
  }

  [Fact]
  public void TheCameraOrbitsLooksAtThePlayerAndKeepsWithinBoundsScaledByItsSize()
  {
    TurnCamera(1, 3);
    AssertNear(new Vector3(-6, 3, 0), _camera.position);
    Assert.Equal(0f, Vector3.Angle(_camera.forward, new Vector3(0, 2, 0) - _camera.position), 2);
    Input.SetAxis("KBVerticalCamera", -1);
    Engine.Step(10);
    // The asserted heights are the bound reached with the axis held, the bound after growing, and
    // the height once shrunk with the axis released.
    Assert.Equal(5f, _camera.position.y, 3);
    Absorb(_player, Scenes.Red);
    Assert.Equal(7f, _camera.position.y, 3);
    Input.SetAxis("KBVerticalCamera", 0);
    Press(_player.removeButtonAxis);
    Engine.Wait(_player.changeTime);
    Assert.Equal(5.5f, _camera.position.y, 3);
  }
}
