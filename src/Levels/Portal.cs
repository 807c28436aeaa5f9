using UnityEngine;
using UnityEngine.SceneManagement;

namespace Levels
{
  /// <summary>
  /// <para>for portal script in full game</para>
  /// <para>same as PortalScript.cs but it only changes scenes when both players are inside the trigger</para>
  /// <para>should be attached to a GameObject with a collider that is used as a trigger</para>
  /// <para> </para>
  /// <para>in-game portal script</para>
  /// <para>can be used locally within one level to load another at the end of a level, or level selections from the game hub</para>
  /// <para> </para>
  /// <para>should be attached to a GameObject with a collider that is used as a trigger</para>
  /// <para>script makes sure that when a player enters the trigger, the next level is loaded</para>
  /// </summary>
  public class Portal : MonoBehaviour
  {
    public Level level;
    /// <summary>
    /// Set by Book in the hub; inside a level, level is used instead.
    /// </summary>
    public Book Book { private get; set; }

    public int loadLevelNo;
    private bool crossedByPlayer1;
    private bool crossedByPlayer2;
    public Overlay overlay;

    private void OnTriggerEnter(Collider other)
    {
      var go = other.gameObject;
      if (!go.CompareTag(Constants.Tag.Player))
        return;

      // && binds tighter than ||, so each side checks one owner: Book or Level.
      if (Book != null && go == Book.player1 || (level != null && go == level.player1))
      {
        crossedByPlayer1 = true;
        // Either player entering shows the overlay; both are needed to travel.
        overlay.Activate();
      }

      if (Book != null && go == Book.player2 || (level != null && go == level.player2))
      {
        crossedByPlayer2 = true;
        overlay.Activate();
      }

      // Both must stand inside at once because exits clear the flags.
      if (crossedByPlayer1 && crossedByPlayer2)
      {
        var slotNumber = PlayerPrefs.GetInt("LoadedGameSaveSlot", 0);
        if (loadLevelNo == 0)
        {
          PlayerPrefs.SetString("S" + slotNumber + "level", "Game Hub");
        }
        else
        {
          PlayerPrefs.SetString("S" + slotNumber + "level", "Level " + loadLevelNo);
        }
        PlayerPrefs.SetInt("S" + slotNumber + "levelNumber", loadLevelNo);
        // Arriving in a level always starts at its first checkpoint.
        PlayerPrefs.SetInt("S" + slotNumber + "checkpointNumber", 0);
        // Scene build index is level number plus one, since the main menu is index 0.
        SceneManager.LoadScene(loadLevelNo + 1);
      }
    }

    private void OnTriggerExit(Collider other)
    {
      var go = other.gameObject;
      if (!go.CompareTag(Constants.Tag.Player))
        return;

      if (Book != null && go == Book.player1 || (level != null && go == level.player1))
      {
        crossedByPlayer1 = false;
        // One player leaving hides the overlay even if the other is still inside.
        overlay.Deactivate();
      }

      if (Book != null && go == Book.player2 || (level != null && go == level.player2))
      {
        crossedByPlayer2 = false;
        overlay.Deactivate();
      }
    }
  }
}
