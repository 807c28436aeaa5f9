/*
 * Builds doors, push, timed and block buttons, levers, see-through and destructible blocks by hand
 * around one keyboard player, and checks how each reacts to contacts, colours and time. Each
 * helper creates GameObjects and components directly and fills private serialized fields with
 * Engine.SetField; a test then calls Engine.Step so the new components wake before any contact is
 * sent. The player takes a colour with Absorb and throws paint with Throw from the base class. A
 * door's state is read through IsDoorOpen, and a block's solidity through whether its collider is
 * a trigger.
 */
using System.Collections.Generic;
using System.Linq;
using Obstacles;
using Player;
using UnityEngine;
using Xunit;

public class ObstacleTests : EngineTest
{
  /// <summary>
  /// Grey is the colour of plain doors and cubes that have no colour to match.
  /// </summary>
  private static readonly Color Grey = new Color(0.5f, 0.5f, 0.5f);
  private readonly ColorChangeHandler _player;

  public ObstacleTests()
  {
    Scenes.PauseMenu(null);
    _player = Scenes.Player("Player1", "KB", Vector3.zero);
    // Wakes the player before any test builds obstacles or sends contacts.
    Engine.Step();
  }

  /// <summary>
  /// A door hung on a hinge at the origin.
  /// </summary>
  private static DoorController Door(Color? color = null)
  {
    var hinge = new GameObject("Hinge");
    var door = Scenes.Child<MeshRenderer>(hinge, "Door");
    // The panel sits 1 unit along x from the hinge at the origin, so a 90° swing moves it to (0,
    // 0, 1), as the door test checks.
    door.transform.position = new Vector3(1, 0, 0);
    door.material = new Material(color ?? Grey);
    var controller = hinge.AddComponent<DoorController>();
    Engine.SetField(controller, "door", door.gameObject);
    return controller;
  }

  private static T Button<T>(Color? color, int minNeededColors, params DoorController[] doors) where T : PushButton, new()
  {
    var go = new GameObject("Button");
    go.AddComponent<Animator>();
    go.AddComponent<BoxCollider>().isTrigger = true;
    var button = go.AddComponent<T>();
    button.button = Scenes.Child<MeshRenderer>(go, "Top").gameObject;
    // A null colour leaves buttonMaterial unset; with zero needed colours, such a button is
    // pressed by an uncoloured player and by a grey cube in the tests below.
    button.buttonMaterial = color is Color c ? new Material(c) : null;
    Engine.SetField(button, "minNeededColors", minNeededColors);
    Engine.SetField(button, "doorControllers", doors.ToList());
    return button;
  }

  private static Collider Cube(Color color)
  {
    // The Cube tag is what lets the box press buttons like a player.
    var cube = new GameObject("Cube") { tag = Constants.Tag.Cube };
    cube.AddComponent<MeshRenderer>().material = new Material(color);
    return cube.AddComponent<BoxCollider>();
  }

  private static SeeThroughBlock Block(Color color, bool hasTimer, string tag = "Untagged")
  {
    var go = new GameObject("Block") { tag = tag };
    go.AddComponent<MeshRenderer>().material = new Material(color);
    // A block starts as a trigger, so it can be passed; Solid reports whether it has turned into a
    // blocking collider.
    go.AddComponent<BoxCollider>().isTrigger = true;
    // Gravity starts off so the paint test can see it switched on.
    go.AddComponent<Rigidbody>().useGravity = false;
    var block = go.AddComponent<SeeThroughBlock>();
    Engine.SetField(block, "hasTimer", hasTimer);
    return block;
  }

  private static bool Solid(SeeThroughBlock block) => !block.GetComponent<Collider>().isTrigger;

  [Fact]
  public void APlayerOfTheButtonsColourOrACubePressesItAndOpensItsDoors()
  {
    var door = Door();
    var button = Button<PushButton>(Scenes.Red, 1, door);
    Engine.Step();
    Assert.Equal(Scenes.Red, button.button.GetComponent<Renderer>().material.color);
    // The button's top and its door both take the button's colour; one needed colour gives a scale
    // of 1.5, and two give 2 in the next test.
    Assert.Equal(Scenes.Red, door.DoorColor);
    Assert.Equal(1.5f, button.transform.localScale.x);
    Enter(button, _player);
    // A player without the button's colour does not press it; after absorbing red they do, and
    // leaving releases it.
    Assert.False(door.IsDoorOpen);
    Absorb(_player, Scenes.Red);
    Enter(button, _player);
    Assert.True(door.IsDoorOpen);
    Exit(button, _player);
    Assert.False(door.IsDoorOpen);
    var cube = Cube(Scenes.Red);
    Enter(button, cube);
    Assert.True(door.IsDoorOpen);
  }

  [Fact]
  public void APlayerNeedsTheButtonsNumberOfColours()
  {
    var door = Door();
    var button = Button<PushButton>(Scenes.Red, 2, door);
    Engine.Step();
    Assert.Equal(2f, button.transform.localScale.x);
    Absorb(_player, Scenes.Red);
    Enter(button, _player);
    // One absorbed colour is not enough for a button that needs two.
    Assert.False(door.IsDoorOpen);
  }

  [Fact]
  public void TheButtonStaysDownWhileACubeHoldsItAfterThePlayerExtractsAnotherColour()
  {
    var door = Door();
    var button = Button<PushButton>(Scenes.Red, 1, door);
    Engine.Step();
    Absorb(_player, Scenes.Red);
    var cube = Cube(Scenes.Red);
    Enter(button, _player);
    Enter(button, cube);
    Press(_player.removeButtonAxis);
    Engine.Wait(_player.changeTime);
    // The player has extracted red, yet the red cube still holds the button, so the door stays
    // open until the cube leaves.
    Assert.True(door.IsDoorOpen);
    Exit(button, cube);
    Assert.False(door.IsDoorOpen);
  }

  [Fact]
  public void ADoorStaysOpenWhileAnyButtonHoldsItAndSwingsBackWhenClosed()
  {
    var door = Door();
    var first = Button<PushButton>(null, 0, door);
    var second = Button<PushButton>(null, 0, door);
    Engine.Step();
    var cube = Cube(Grey);
    Enter(first, _player);
    Enter(second, cube);
    Engine.Wait(1.5f);
    var doorPanel = door.transform.Find("Door");
    // After 1.5 s the panel has swung a quarter turn about the hinge to within 0.03 of (0, 0, 1).
    AssertNear(new Vector3(0, 0, 1), doorPanel.position, 0.03f);
    Exit(first, _player);
    // The second button still holds the door; only when both are released does it close and swing
    // back to (1, 0, 0).
    Assert.True(door.IsDoorOpen);
    Exit(second, cube);
    Engine.Wait(1.5f);
    Assert.False(door.IsDoorOpen);
    AssertNear(new Vector3(1, 0, 0), doorPanel.position);
  }

  [Fact]
  public void ATimedButtonReleasesItsTimeAfterLeavingUnlessThePlayerStepsBack()
  {
    var door = Door();
    var button = Button<TimedButton>(null, 0, door);
    Engine.Step();
    Enter(button, Cube(Grey));
    // A cube does not press a timed button.
    Assert.False(door.IsDoorOpen);
    Enter(button, _player);
    Exit(button, _player);
    Engine.Wait(2);
    Enter(button, _player);
    Engine.Wait(2);
    // Re-entering 2 s after leaving cancels the first countdown, so 4 s after the first exit the
    // door is still open.
    Assert.True(door.IsDoorOpen);
    Exit(button, _player);
    // The door closes 3 s after the player leaves: still open at 2.9 s, closed at 3.0 s.
    Engine.Wait(2.9f);
    Assert.True(door.IsDoorOpen);
    Engine.Wait(0.1f);
    Assert.False(door.IsDoorOpen);

    var second = Scenes.Player("Player2", "Pad", Vector3.zero);
    Engine.Step();
    Enter(button, _player);
    Enter(button, second);
    Exit(button, _player);
    Engine.Wait(1);
    Exit(button, second);
    Engine.Wait(3);
    // With two players, 3 s after the last of them leaves (4 s after the first) the door is
    // closed.
    Assert.False(door.IsDoorOpen);
  }

  private static (BlockButton, SeeThroughBlock) BlockButton(bool hasTimer)
  {
    // A translucent red block (alpha 0.3) for a red button with no doors.
    var block = Block(new Color(1, 0, 0, 0.3f), false);
    var button = Button<BlockButton>(Scenes.Red, 0);
    Engine.SetField(button, "blocks", new List<SeeThroughBlock> { block });
    Engine.SetField(button, "hasTimer", hasTimer);
    Engine.Step();
    return (button, block);
  }

  [Fact]
  public void ABlockButtonSolidifiesItsBlocksAndDissolvesThemAfterItsTimer()
  {
    var (button, block) = BlockButton(true);
    var cube = Cube(Scenes.Red);
    Enter(button, cube);
    Assert.True(Solid(block));
    Assert.Equal(Scenes.Red, block.GetComponent<MeshRenderer>().material.color);
    Enter(button, _player);
    Exit(button, _player);
    // The player leaving starts no dissolve while the cube still holds the button.
    Engine.Wait(3);
    Assert.True(Solid(block));
    Exit(button, cube);
    Engine.Wait(2.9f);
    Assert.True(Solid(block));
    Engine.Wait(0.1f);
    Assert.False(Solid(block));
    // Once the cube leaves, the block is solid at 2.9 s and dissolves at 3.0 s, going back to its
    // translucent colour.
    Assert.Equal(new Color(1, 0, 0, 0.3f), block.GetComponent<MeshRenderer>().material.color);
  }

  [Fact]
  public void WithoutATimerABlockButtonDissolvesAtOnce()
  {
    var (button, block) = BlockButton(false);
    Enter(button, _player);
    // An uncoloured player does not solidify the red block; once red, they do, and without a timer
    // leaving dissolves it after one frame.
    Assert.False(Solid(block));
    Absorb(_player, Scenes.Red);
    Enter(button, _player);
    Assert.True(Solid(block));
    Exit(button, _player);
    Engine.Step();
    Assert.False(Solid(block));
  }

  [Fact]
  public void PaintOfTheBlocksColourMakesItSolidForItsTimeAndACubeFalls()
  {
    var block = Block(new Color(0, 0, 1, 0.3f), true, Constants.Tag.Cube);
    Engine.Step();
    // The block is blue and tagged Cube: a red ball leaves it passable, a blue one makes it solid,
    // turns on gravity so it falls, and it dissolves after 3 s.
    Enter(block, Throw(_player, Scenes.Red));
    Assert.False(Solid(block));
    Enter(block, Throw(_player, Scenes.Blue));
    Assert.True(Solid(block));
    Assert.True(block.GetComponent<Rigidbody>().useGravity);
    Engine.Wait(3);
    Assert.False(Solid(block));
  }

  private static LeverButton Lever(Color? color, DoorController door)
  {
    var go = new GameObject("Lever");
    go.AddComponent<Animator>();
    var lever = Scenes.Child<LeverButton>(go, "Switch");
    lever.leverHandle = Scenes.Child<MeshRenderer>(lever.gameObject, "Handle").gameObject;
    lever.leverMaterial = color is Color c ? new Material(c) : null;
    // The lever's door is set privately; a null colour makes a lever any player can use.
    Engine.SetField(lever, "doorController", door);
    return lever;
  }

  [Fact]
  public void APlayerOfTheLeversColourTogglesTheDoorOncePerPress()
  {
    var anyDoor = Door();
    var anyLever = Lever(null, anyDoor);
    var door = Door();
    var lever = Lever(Scenes.Red, door);
    Engine.Step();
    Assert.Equal(Scenes.Red, door.DoorColor);
    Enter(anyLever, _player);
    Enter(lever, _player);
    Input.SetAxis(_player.useButtonAxis, 1);
    // Holding the use axis for three frames toggles the uncoloured lever's door once; the red
    // lever ignores the uncoloured player.
    Engine.Step(3);
    Input.SetAxis(_player.useButtonAxis, 0);
    Engine.Step();
    Assert.Equal((true, false), (anyDoor.IsDoorOpen, door.IsDoorOpen));
    Press(_player.useButtonAxis);
    // A second press toggles the door closed again.
    Assert.False(anyDoor.IsDoorOpen);

    Exit(anyLever, _player);
    Exit(lever, _player);
    Absorb(_player, Scenes.Red);
    Enter(lever, _player);
    Press(_player.useButtonAxis);
    // After absorbing red, the red lever opens its own door.
    Assert.True(door.IsDoorOpen);
  }

  [Fact]
  public void APlayerOfTheDoorsColourIsWalkedThroughTheClosedDoor()
  {
    var door = Door(Scenes.Red);
    var area = new GameObject("DoorArea").AddComponent<ColoredDoorArea>();
    Engine.SetField(area, "doorController", door);
    Engine.SetField(area, "position1", new GameObject("Near") { transform = { position = new Vector3(1, 0, -2) } });
    Engine.SetField(area, "position2", new GameObject("Far") { transform = { position = new Vector3(1, 0, 2) } });
    // The player starts half a unit behind the near point on the same line through the door.
    _player.transform.position = new Vector3(1, 0, -2.5f);
    Engine.Step();
    Enter(area, _player);
    Assert.False(door.IsDoorOpen);
    Absorb(_player, Scenes.Red);
    Enter(area, _player);
    Assert.True(door.IsDoorOpen);
    // A red player opens the door, loses their collider and is walked through; after 1 s they
    // stand at the far point with the collider back and the door closed.
    Assert.False(_player.GetComponent<Collider>().enabled);
    Engine.Wait(1);
    AssertNear(new Vector3(1, 0, 2), _player.transform.position);
    Assert.True(_player.GetComponent<Collider>().enabled);
    Assert.False(door.IsDoorOpen);
  }

  [Fact]
  public void PaintOfTheBlocksColourDestroysBlockAndBall()
  {
    var block = new GameObject("Block");
    block.AddComponent<MeshRenderer>().material = new Material(Scenes.Blue);
    block.AddComponent<DestructibleBlock>();
    Engine.Step();
    var red = Throw(_player, Scenes.Red);
    Collide(block.transform, red.gameObject);
    Engine.Step();
    // A red ball leaves the blue block and itself in place; a blue ball destroys both, which then
    // convert to false.
    Assert.True(block && red);
    var blue = Throw(_player, Scenes.Blue);
    Collide(block.transform, blue.gameObject);
    Engine.Step();
    Assert.False(block || blue);
  }
}
