/*
 * Plays the game from outside through the stub engine: it registers and loads the scenes, then
 * acts only by invoking button listeners, setting input axes, pressing keys and sending trigger
 * messages, and prints what it reads back after each step. Every frame advance goes through
 * Frames, which prints a line the first time a different scene index is active, tracked in
 * _shownScene. Each scene build replaces the objects held in Scenes, so the code re-reads
 * Scenes.Menu, Book, Level and Pause after every load rather than keeping old references.
 */
using System;
using System.Linq;
using GUI;
using Levels;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads the main menu and plays through the hub into level 1 and back,
/// through buttons, input axes and keys and reported contacts only, printing what a player sees.
/// </summary>
public static class Program
{
  /// <summary>
  /// Starts at -1, the build index the stub reports before any scene is loaded, so nothing prints
  /// until a real scene is active.
  /// </summary>
  private static int _shownScene = -1;

  public static void Main()
  {
    Scenes.Register();
    // Only queues the load; the scene is built at the end of the next frame and its scripts wake
    // in the frame after, hence two frames.
    SceneManager.LoadScene(0);
    Frames(2);

    Console.WriteLine("1. New game, slot 1");
    Click(Scenes.Menu.mainMenuPanel, "NewGame");
    Frames(1);
    ShowSlots(Scenes.Menu.newGamePanel);
    // Slot index 0 is the "Slot1" object; the two frames leave room for a scene load and for the
    // new scene's scripts to wake, as after the first load.
    Click(Scenes.Menu.newGamePanel.GetComponent<GameLoaderScript>().slots[0].gameObject, "Button");
    Frames(2);

    Console.WriteLine("2. Both players walk into the level 1 portal");
    var portal = Scenes.Book.portals[0].gameObject;
    WalkInto(Scenes.Player1, portal);
    // Reads the portal's overlay while only one of the two players has entered.
    Show(Scenes.Book.portals[0].overlay);
    WalkInto(Scenes.Player2, portal);
    Frames(2);
    // Scenes.Level now refers to the freshly built Level1, whose first checkpoint has spawns at x
    // = -1 and x = 1 on z = 0.
    var spawn = Scenes.Level.checkpoints[0];
    Console.WriteLine($"   player 1 at {Scenes.Player1.transform.position} (spawn {spawn.spawnPosition1.position}), " +
                      $"player 2 at {Scenes.Player2.transform.position} (spawn {spawn.spawnPosition2.position})");

    Console.WriteLine("3. Both players cross each checkpoint");
    // The first checkpoint is skipped because it is the starting point, so only the checkpoints at
    // z = 10 and z = 20 are walked into.
    foreach (var checkpoint in Scenes.Level.checkpoints.Skip(1))
    {
      WalkInto(Scenes.Player1, checkpoint.gameObject);
      WalkInto(Scenes.Player2, checkpoint.gameObject);
      Console.WriteLine($"   {checkpoint.gameObject.name}: progress {PlayerPrefs.GetInt("S1progress")}%, {PlayerPrefs.GetString("S1level")}");
    }
    Show(Scenes.Level.levelFinishedOverlay);
    Engine.Wait(Scenes.Level.timeUntilPortToGameHub);
    // A scene load queued in the last waited frame is built at that frame's end, so one more frame
    // wakes its scripts before Book is read.
    Frames(1);
    Console.WriteLine("   pedestals shown: " + Scenes.Book.colorChangers.Count(p => p.activeSelf) +
                      ", portals open: " + Scenes.Book.portals.Count(p => p.gameObject.activeSelf));
    Show(Scenes.Book.newColorOverlay);

    Console.WriteLine("4. Escape, then back to the main menu");
    Input.PressKey(KeyCode.Escape);
    Frames(1);
    Console.WriteLine($"   paused: {Scenes.Pause.GameIsPaused}, time scale {Time.timeScale}, pause menu shown: {Scenes.Pause.pauseMenu.activeSelf}");
    // Scenes.Pause is rebuilt with each scene, so this is the level's pause menu, not the hub's.
    Click(Scenes.Pause.pauseMenu, "MainMenu");
    Frames(2);
    Click(Scenes.Menu.mainMenuPanel, "LoadGame");
    Frames(1);
    ShowSlots(Scenes.Menu.loadGamePanel);
  }

  /// <summary>
  /// Runs frames and tells when another scene has loaded.
  /// </summary>
  private static void Frames(int count)
  {
    Engine.Step(count);
    var scene = SceneManager.GetActiveScene();
    // A scene counts as new only when its build index differs from the last one printed.
    if (scene.buildIndex != _shownScene)
      Console.WriteLine($"== scene {scene.buildIndex} ({scene.name}) loaded");
    _shownScene = scene.buildIndex;
  }

  private static void Click(GameObject parent, string button)
  {
    var target = parent.transform.Find(button).GetComponent<Button>();
    Console.WriteLine($"   click {button}");
    // Calls the listeners wired in Scenes directly; nothing here checks whether the panel is
    // active.
    target.onClick.Invoke();
  }

  /// <summary>
  /// Holds the player's forward axis until it reaches the target, then reports the contact.
  /// </summary>
  private static void WalkInto(Player.ColorChangeHandler player, GameObject target)
  {
    var axis = player.movementScript.verticalMovementAxis;
    Input.SetAxis(axis, 1);
    // Stops within 1.5 units of the target, or after 500 frames, whichever comes first.
    for (var frame = 0; frame < 500 && Vector3.Distance(player.transform.position, target.transform.position) > 1.5f; frame++)
      Frames(1);
    Input.SetAxis(axis, 0);
    Console.WriteLine($"   {player.gameObject.name} enters {target.name}");
    // Sends OnTriggerEnter to every script on the target, with the player's collider as the
    // argument, in place of a physics contact.
    target.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
  }

  private static void Show(Overlay overlay)
  {
    var text = overlay.GetComponentInChildren<TextMeshProUGUI>();
    // An overlay counts as shown only when its text is enabled, since Scenes.Overlay builds it
    // with the text disabled.
    Console.WriteLine(text.enabled ? $"   [overlay] {text.text}" : $"   ({overlay.name} hidden)");
  }

  private static void ShowSlots(GameObject panel)
  {
    foreach (var slot in panel.GetComponent<GameLoaderScript>().slots)
      Console.WriteLine($"   {slot.slotHeading.text}: {slot.progress.text} {slot.level.text}" +
                        (slot.button.activeSelf ? $" [{slot.buttonText.text}]" : ""));
  }
}
