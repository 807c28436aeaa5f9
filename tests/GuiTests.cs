/*
 * Drives the main menu, the two save-slot panels and the pause menu through their public methods
 * and button clicks, then checks panel visibility, slot texts, saved prefs and the active scene.
 * The constructor registers the scenes and loads build index 0, so each test starts in the menu. A
 * scene change requested by a click or a menu call only shows after an Engine.Step, because a load
 * happens at the end of the frame. Slot keys are "S", the one-based slot number and a field name,
 * so the second slot reads "S2progress".
 */
using System.Linq;
using GUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class GuiTests : EngineTest
{
  public GuiTests()
  {
    // Registration has to come first: Load(0) looks the scene up by build index and then steps two
    // frames so the menu objects wake.
    Scenes.Register();
    Load(0);
  }

  /// <summary>
  /// Index 0 is slot 1, so the slot reading "S2" keys is at index 1.
  /// </summary>
  private static SaveSlotScript[] Slots(GameObject panel) => panel.GetComponent<GameLoaderScript>().slots.ToArray();

  /// <summary>
  /// Runs the listeners directly, as the host does, whether or not the button is interactable.
  /// </summary>
  private static void Click(GameObject button) => button.GetComponent<Button>().onClick.Invoke();

  /// <summary>
  /// The order is main, new game, load game, matching the expected arrays below.
  /// </summary>
  private static bool[] Panels() =>
    new[] { Scenes.Menu.mainMenuPanel, Scenes.Menu.newGamePanel, Scenes.Menu.loadGamePanel }.Select(p => p.activeSelf).ToArray();

  [Fact]
  public void OnlyTheChosenPanelShowsAndASlotPanelRefreshesItsSlots()
  {
    Assert.Equal(new[] { true, false, false }, Panels());
    // The pref is set before the panel opens, so the refresh on opening is what puts "40%" into
    // the second slot.
    PlayerPrefs.SetInt("S2progress", 40);
    Scenes.Menu.OpenLoadGamePanel();
    Assert.Equal(new[] { false, false, true }, Panels());
    Assert.Equal("40%", Slots(Scenes.Menu.loadGamePanel)[1].progress.text);
    Scenes.Menu.OpenNewGamePanel();
    Assert.Equal(new[] { false, true, false }, Panels());
    Scenes.Menu.OpenMainMenuPanel();
    Assert.Equal(new[] { true, false, false }, Panels());
    Scenes.Menu.QuitGame();
    Assert.True(Application.QuitRequested);
  }

  [Fact]
  public void SlotsShowTheirSaveAndTheButtonThatTheScreenOffers()
  {
    PlayerPrefs.SetInt("S1progress", 25);
    PlayerPrefs.SetString("S1level", "Level 2");
    Scenes.Menu.OpenNewGamePanel();
    var newGame = Slots(Scenes.Menu.newGamePanel);
    Assert.Equal(new[] { "Slot 1", "Slot 2", "Slot 3" }, newGame.Select(s => s.slotHeading.text));
    // A slot with a save shows its percentage, its level name and "Overwrite"; an empty slot shows
    // "Empty", a blank level and "Choose".
    Assert.Equal(("25%", "Level 2", "Overwrite"), (newGame[0].progress.text, newGame[0].level.text, newGame[0].buttonText.text));
    Assert.Equal(("Empty", "", "Choose"), (newGame[1].progress.text, newGame[1].level.text, newGame[1].buttonText.text));
    Scenes.Menu.OpenLoadGamePanel();
    var load = Slots(Scenes.Menu.loadGamePanel);
    Assert.Equal("Load", load[0].buttonText.text);
    Assert.False(load[1].button.activeSelf);
  }

  [Fact]
  public void ANewGameZeroesTheSlotAndLoadsTheHub()
  {
    // Every key starts at 3 so a reset is visible; "hintJump" is only expected to be zeroed
    // because it is added to resetConditions.
    var keys = new[] { "progress", "levelNumber", "checkpointNumber", "colorsFound", "colorsApplied", "hintJump" };
    foreach (var key in keys)
      PlayerPrefs.SetInt("S1" + key, 3);
    PlayerPrefs.SetString("S1level", "Level 3");
    Scenes.Menu.newGamePanel.GetComponent<GameLoaderScript>().resetConditions.Add("hintJump");
    Scenes.Menu.OpenNewGamePanel();
    Click(Slots(Scenes.Menu.newGamePanel)[0].button);
    Assert.All(keys, key => Assert.Equal(0, PlayerPrefs.GetInt("S1" + key)));
    Assert.Equal("Game Hub", PlayerPrefs.GetString("S1level"));
    Assert.Equal(1, PlayerPrefs.GetInt("LoadedGameSaveSlot"));
    // The hub is build index 1 and only becomes active after this frame ends.
    Engine.Step();
    Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
  }

  [Fact]
  public void LoadingASlotOpensItsLevel()
  {
    PlayerPrefs.SetInt("S2progress", 10);
    // A slot at level number 1 is expected to open build index 2.
    PlayerPrefs.SetInt("S2levelNumber", 1);
    Scenes.Menu.OpenLoadGamePanel();
    Click(Slots(Scenes.Menu.loadGamePanel)[1].button);
    Assert.Equal(2, PlayerPrefs.GetInt("LoadedGameSaveSlot"));
    Engine.Step();
    Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
  }

  [Fact]
  public void EscapePausesAndResumesAndThePauseMenuLeavesOrRestarts()
  {
    Load(2);
    var player = Scenes.Player1.transform;
    Input.PressKey(KeyCode.Escape);
    Engine.Step();
    // The key counts as down in the next frame only, so one step pauses; the forward axis is then
    // held for three paused frames.
    Input.SetAxis("KBVertical", 1);
    Engine.Step(3);
    Assert.Equal((0f, true, true), (Time.timeScale, Scenes.Pause.pauseMenu.activeSelf, Cursor.visible));
    // With timeScale 0, Time.deltaTime is FixedDeltaTime times 0, so the held axis moves the
    // player nothing.
    Assert.Equal(0f, player.position.z);
    Assert.True(Scenes.Pause.checkpointButton.interactable);
    Input.PressKey(KeyCode.Escape);
    Engine.Step(2);
    Assert.Equal((1f, false, false), (Time.timeScale, Scenes.Pause.pauseMenu.activeSelf, Cursor.visible));
    // The axis is still held after resuming, so with a time scale of 1 the player moves forward.
    Assert.True(player.position.z > 0);

    Scenes.Pause.RestartFromCheckpoint();
    Engine.Step(2);
    Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
    // The restart reloads scene 2, so the player is a new object.
    Assert.NotSame(player, Scenes.Player1.transform);
    Input.PressKey(KeyCode.Escape);
    Engine.Step();
    Scenes.Pause.GoToMainMenu();
    Engine.Step();
    // Leaving from a pause must also put the time scale back from 0 to 1.
    Assert.Equal((0, 1f), (SceneManager.GetActiveScene().buildIndex, Time.timeScale));
  }

  [Fact]
  public void WithoutALevelRestartingIsNotOffered()
  {
    // In the hub (scene 1) there is no level to restart, so the checkpoint button is off.
    Load(1);
    Assert.False(Scenes.Pause.checkpointButton.interactable);
  }
}
