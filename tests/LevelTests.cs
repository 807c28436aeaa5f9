/*
 * Exercises the hub's book, its portals, a level's checkpoints, player spawning and hint overlays
 * against save slot 1, and reads the results back from PlayerPrefs. The constructor marks slot 1
 * as loaded with zero progress but loads no scene, so each test chooses the hub (1) or the level
 * (2) itself, often after seeding the prefs that the scene reads when it wakes. Contacts are sent
 * by hand with Enter and Exit, and timed effects are advanced with Engine.Wait.
 */
using System.Linq;
using Levels;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests : EngineTest
{
  public LevelTests()
  {
    Scenes.Register();
    // With slot 1 loaded, the scripts are expected to read and write the "S1" keys that Saved
    // returns.
    PlayerPrefs.SetInt("LoadedGameSaveSlot", 1);
    PlayerPrefs.SetInt("S1progress", 0);
  }

  /// <summary>
  /// Many objects wait for both players to be inside, so this sends Player1 first and then Player2.
  /// </summary>
  private static void BothEnter(Component target)
  {
    Enter(target, Scenes.Player1);
    Enter(target, Scenes.Player2);
  }

  /// <summary>
  /// An overlay only counts as shown when both its text and its image are enabled.
  /// </summary>
  private static bool Shown(Overlay overlay) =>
    overlay.GetComponentInChildren<TextMeshProUGUI>().enabled && overlay.GetComponent<Image>().enabled;

  /// <summary>
  /// In the order progress, level name, level number, checkpoint number.
  /// </summary>
  private static (int, string, int, int) Saved() => (PlayerPrefs.GetInt("S1progress"), PlayerPrefs.GetString("S1level"),
    PlayerPrefs.GetInt("S1levelNumber"), PlayerPrefs.GetInt("S1checkpointNumber"));

  [Fact]
  public void TheBookFollowsTheSlotAndTakesPaintOfTheNextPedestal()
  {
    PlayerPrefs.SetInt("S1colorsFound", 2);
    PlayerPrefs.SetInt("S1newColorFound", 1);
    Load(1);
    var book = Scenes.Book;
    // Two colours found activates the first two colour changers and one portal; newColorFound 1
    // shows the new-colour overlay on load.
    Assert.Equal(new[] { true, true, false }, book.colorChangers.Select(p => p.activeSelf));
    Assert.Equal(new[] { true, false }, book.portals.Select(p => p.gameObject.activeSelf));
    Assert.Equal(book.materials[0].color, book.paperRenderer.material.color);
    Assert.True(Shown(book.newColorOverlay));
    Engine.Wait(book.newColorOverlay.timeToReset);
    Assert.False(Shown(book.newColorOverlay));

    // A yellow ball is not the next pedestal's paint and counts for nothing; red raises
    // colorsApplied to 1, opens the second portal and switches the paper to the second material.
    Collide(Throw(Scenes.Player1, Scenes.Yellow), book.gameObject);
    Assert.Equal(0, PlayerPrefs.GetInt("S1colorsApplied"));
    Collide(Throw(Scenes.Player1, Scenes.Red), book.gameObject);
    Assert.Equal(1, PlayerPrefs.GetInt("S1colorsApplied"));
    Assert.True(book.portals[1].gameObject.activeSelf);
    Assert.Equal(book.materials[1].color, book.paperRenderer.material.color);
  }

  [Fact]
  public void APortalShowsItsOverlayAndTakesBothPlayersInsideToItsLevel()
  {
    PlayerPrefs.SetInt("S1checkpointNumber", 2);
    Load(1);
    var portal = Scenes.Book.portals[0];
    Enter(portal, Scenes.Player1);
    Assert.True(Shown(portal.overlay));
    Exit(portal, Scenes.Player1);
    Assert.False(Shown(portal.overlay));
    Enter(portal, Scenes.Player2);
    // One player inside only shows the overlay, so after a frame the hub is still active.
    Engine.Step();
    Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    Enter(portal, Scenes.Player1);
    // Both players inside save "Level 1" at level number 1 and reset the checkpoint from 2 to 0
    // before build index 2 loads.
    Assert.Equal((0, "Level 1", 1, 0), Saved());
    Engine.Step();
    Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
  }

  [Fact]
  public void CheckpointsSaveOnceBothHaveCrossedAndTheLastFinishesTheLevel()
  {
    Load(2);
    var checkpoints = Scenes.Level.checkpoints;
    Enter(checkpoints[1], Scenes.Player1);
    // One player crossing saves nothing; both crossing save 12%, "Level 1", level 1 and checkpoint
    // 1.
    Assert.Equal((0, "", 0, 0), Saved());
    Enter(checkpoints[1], Scenes.Player2);
    Assert.Equal((12, "Level 1", 1, 1), Saved());
    // Re-crossing the same checkpoint after zeroing the pref leaves it at 0, so a checkpoint saves
    // once.
    PlayerPrefs.SetInt("S1checkpointNumber", 0);
    BothEnter(checkpoints[1]);
    Assert.Equal(0, PlayerPrefs.GetInt("S1checkpointNumber"));

    BothEnter(checkpoints[2]);
    Assert.True(Shown(Scenes.Level.levelFinishedOverlay));
    // The last checkpoint saves 25%, names the hub with level number 0, keeps checkpoint 2 and
    // marks one new colour found.
    Assert.Equal((25, "Game Hub", 0, 2), Saved());
    Assert.Equal((1, 1), (PlayerPrefs.GetInt("S1colorsFound"), PlayerPrefs.GetInt("S1newColorFound")));
    // The port to the hub happens between 0.1 s before and 0.1 s after timeUntilPortToGameHub.
    Engine.Wait(Scenes.Level.timeUntilPortToGameHub - 0.1f);
    Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    Engine.Wait(0.2f);
    Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
  }

  [Fact]
  public void ProgressOnlyRisesAndTheLastLevelRaisesNoNewColour()
  {
    PlayerPrefs.SetInt("S1progress", 90);
    Load(2);
    Scenes.Level.levelNumber = 4;
    BothEnter(Scenes.Level.checkpoints[1]);
    // Progress never falls: 90 stays 90 at the first checkpoint, and finishing level 4 gives 100
    // with four colours found and no new one.
    Assert.Equal(90, PlayerPrefs.GetInt("S1progress"));
    BothEnter(Scenes.Level.checkpoints[2]);
    Assert.Equal(100, PlayerPrefs.GetInt("S1progress"));
    Assert.Equal((4, 0), (PlayerPrefs.GetInt("S1colorsFound"), PlayerPrefs.GetInt("S1newColorFound")));
  }

  [Fact]
  public void PlayersSpawnAtTheSavedCheckpointFacingItsRotation()
  {
    PlayerPrefs.SetInt("S1checkpointNumber", 1);
    SceneManager.LoadScene(2);
    // One frame loads the scene; the spawn point is turned before the next two frames, in which
    // the players take their places, so the 90° has to come from the spawn point.
    Engine.Step();
    var checkpoint = Scenes.Level.checkpoints[1];
    checkpoint.spawnPosition1.eulerAngles = new Vector3(0, 90, 0);
    Engine.Step(2);
    AssertNear(checkpoint.spawnPosition1.position, Scenes.Player1.transform.position);
    AssertNear(checkpoint.spawnPosition2.position, Scenes.Player2.transform.position);
    Assert.Equal(90f, Scenes.Player1.transform.eulerAngles.y, 2);
  }

  private static OverlayActivator Hint(bool oneTimeOnly, string condition = "")
  {
    Load(2);
    var hint = new GameObject("Hint").AddComponent<OverlayActivator>();
    // The third argument decides whether the overlay is one-time; the step wakes the new
    // activator.
    hint.overlay = Scenes.Overlay("HintOverlay", "Jump with the jump key", oneTimeOnly);
    hint.condition = condition;
    Engine.Step();
    return hint;
  }

  [Fact]
  public void ARepeatableHintShowsOnEachEntryAndHidesAfterItsTime()
  {
    var hint = Hint(false);
    Enter(hint, Scenes.Player1);
    Assert.True(Shown(hint.overlay));
    Engine.Wait(hint.overlay.timeToReset);
    Assert.False(Shown(hint.overlay));
    Enter(hint, Scenes.Player1);
    Assert.True(Shown(hint.overlay));
  }

  [Fact]
  public void AOneTimeHintGoesAndItsActivatorThenRemovesItself()
  {
    var hint = Hint(true);
    Enter(hint, Scenes.Player1);
    Engine.Wait(hint.overlay.timeToReset + 1);
    // The destroyed overlay converts to false, while its activator still exists until a player
    // enters again and a frame passes.
    Assert.False(hint.overlay);
    Assert.True(hint);
    Enter(hint, Scenes.Player1);
    Engine.Step();
    Assert.False(hint);
  }

  [Fact]
  public void AHintWithAConditionShowsOncePerSlot()
  {
    var hint = Hint(false, "hintJump");
    Enter(hint, Scenes.Player1);
    Engine.Wait(hint.overlay.timeToReset);
    Enter(hint, Scenes.Player1);
    // The condition is tracked per slot: a second entry in slot 1 shows nothing, while slot 2
    // still gets the hint.
    Assert.False(Shown(hint.overlay));
    PlayerPrefs.SetInt("LoadedGameSaveSlot", 2);
    Enter(hint, Scenes.Player1);
    Assert.True(Shown(hint.overlay));
  }
}
