/*
 * Places both players at the saved checkpoint when the level starts, and writes progress to
 * PlayerPrefs when a checkpoint reports completion. Awake links every checkpoint back to this
 * level, and Start reads the loaded slot's checkpoint index to choose the spawn points. Reaching
 * the last checkpoint marks the level finished, raises the found-colors count, and returns to
 * scene 1 after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Levels
{
  public class Level : MonoBehaviour
  {
    public List<Checkpoint> checkpoints;
    public int levelNumber;
    public int totalLevelCount;
    public float timeUntilPortToGameHub = 5f;

    public Overlay levelFinishedOverlay;

    public GameObject player1;
    public GameObject player2;

    private void Awake()
    {
      Cursor.visible = false;
      foreach (var c in checkpoints)
      {
        c.Level = this;
      }
    }

    private void Start()
    {
      LoadProgress();
    }

    /// <summary>
    /// Saves progress of where both players actually were.
    /// </summary>
    /// <param name="c"></param>
    public void SaveProgress(Checkpoint c)
    {
      var checkpointNumber = checkpoints.IndexOf(c);
      Debug.Log("Checkpoint " + checkpointNumber + " completed");
      
      // Calculations for total main game completion rate
        // subLevel progress calculation
      var subLevelPercentageCompletion = (float) checkpointNumber / (checkpoints.Count - 1);
      // Each level is an equal share of the game. For example, with totalLevelCount 4, levelNumber
      // 2 and checkpoint index 1 of 4, the sub-level value is 1/3, so the total is 0.25 + 0.083 =
      // 0.333, stored as 33.
      var totalPercentageCompletion = (float) (levelNumber - 1) / totalLevelCount + subLevelPercentageCompletion / totalLevelCount;
      
      var slotNumber = PlayerPrefs.GetInt("LoadedGameSaveSlot", 0);
      var roundedTotalPercentageCompletion = (int) Mathf.Round(totalPercentageCompletion * 100);
      // Stored progress only rises. When the key is missing, the default equals the new value, so
      // nothing is written here.
      if (roundedTotalPercentageCompletion > PlayerPrefs.GetInt("S" + slotNumber + "progress", roundedTotalPercentageCompletion))
      {
        PlayerPrefs.SetInt("S" + slotNumber + "progress", roundedTotalPercentageCompletion);
      }
      PlayerPrefs.SetString("S" + slotNumber + "level", "Level " + levelNumber);
      PlayerPrefs.SetInt("S" + slotNumber + "levelNumber", levelNumber);
      PlayerPrefs.SetInt("S" + slotNumber + "checkpointNumber", checkpointNumber);
      
      /*
       * If level complete, return to game hub, and save progress there
       */
      if (checkpointNumber == checkpoints.Count - 1)
      {
        levelFinishedOverlay.Activate(null);
        PlayerPrefs.SetString("S" + slotNumber + "level", "Game Hub");
        PlayerPrefs.SetInt("S" + slotNumber + "levelNumber", 0);
        // The count only grows, so finishing an earlier level again changes nothing.
        if (PlayerPrefs.GetInt("S" + slotNumber + "colorsFound", 0) < levelNumber)
        {
          PlayerPrefs.SetInt("S" + slotNumber + "colorsFound", levelNumber);
          if (levelNumber != 4)
          {
            PlayerPrefs.SetInt("S" + slotNumber + "newColorFound", 1);
          }
        }
          
        StartCoroutine(PortBackToGameHub());
      }
    }

    private IEnumerator PortBackToGameHub()
    {
      yield return new WaitForSeconds(timeUntilPortToGameHub);
      // Portal loads scene loadLevelNo + 1, so index 1 is level number 0, the game hub.
      SceneManager.LoadScene(1);
    }

    /// <summary>
    /// loads player position based on loaded checkpoint
    /// </summary>
    private void LoadProgress()
    {
      var slotNumber = PlayerPrefs.GetInt("LoadedGameSaveSlot", 0);
      // Defaults to 0, the first checkpoint; Portal also resets this key to 0 when entering a
      // level.
      var checkpointNumber = PlayerPrefs.GetInt("S" + slotNumber + "checkpointNumber", 0);

      //Player 1
      player1.transform.position = checkpoints[checkpointNumber].spawnPosition1.position;
      player1.GetComponentInChildren<Player.Movement>().SetRotation(checkpoints[checkpointNumber].spawnPosition1.eulerAngles);

      //Player 2
      player2.transform.position = checkpoints[checkpointNumber].spawnPosition2.position;
      player2.GetComponentInChildren<Player.Movement>().SetRotation(checkpoints[checkpointNumber].spawnPosition2.eulerAngles);
    }
  }
}
