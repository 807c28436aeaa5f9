using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GUI
{
  public class SaveSlotScript : MonoBehaviour
  {
    public TextMeshProUGUI slotHeading;
    public TextMeshProUGUI progress;
    public TextMeshProUGUI level;

    private int _slotNumber;
    private bool _isLoadingScreen;

    public GameObject button;
    public TextMeshProUGUI buttonText;
    private Button _btn;

    private System.Collections.Generic.List<string> _resetConditions;

    /// <summary>
    /// Fills in the save slot with the necessary info from the PlayerPrefs.
    /// </summary>
    /// <param name="slotNumber">The designated number of the slot</param>
    /// <param name="isLoadingScreen">Whether the save slot is on a loading screen</param>
    /// <param name="resetConditions">Conditions that reset when a new save file is created</param>
    public void InitiateSlot(int slotNumber, bool isLoadingScreen, System.Collections.Generic.List<string> resetConditions)
    {
      _slotNumber = slotNumber;
      _resetConditions = resetConditions;
      _btn = button.GetComponent<Button>();
      // Cleared first since the slot is re-initialised each time a panel opens and listeners would
      // pile up.
      _btn.onClick.RemoveAllListeners();
      _isLoadingScreen = isLoadingScreen;
      slotHeading.text = "Slot " + _slotNumber;
      // A slot counts as used only if its progress key exists; CreateGameSave always writes it.
      if (PlayerPrefs.HasKey("S" + _slotNumber + "progress"))
      {
        progress.text = PlayerPrefs.GetInt("S" + _slotNumber + "progress", 0) + "%";
        level.text = PlayerPrefs.GetString("S" + _slotNumber + "level", "Game Hub");
        button.SetActive(true);
        if (_isLoadingScreen)
        {
          buttonText.text = "Load";
          _btn.onClick.AddListener(LoadGameSave);
        }
        else
        {
          buttonText.text = "Overwrite";
          _btn.onClick.AddListener(CreateGameSave);
        }
      }
      else
      {
        progress.text = "Empty";
        level.text = "";
        if (_isLoadingScreen)
        {
          // Empty slots cannot be loaded, so the button is hidden.
          button.SetActive(false);
        }
        else
        {
          button.SetActive(true);
          buttonText.text = "Choose";
          _btn.onClick.AddListener(CreateGameSave);
        }
      }
    }

    /// <summary>
    /// Launches the game file at the correct checkpoint.
    /// </summary>
    private void LoadGameSave()
    {
      PlayerPrefs.SetInt("LoadedGameSaveSlot",_slotNumber);
      // Opens the saved level's scene, or the hub for 0, using the same +1 offset as Portal.
      SceneManager.LoadScene(PlayerPrefs.GetInt("S" + _slotNumber + "levelNumber", 0) + 1);
    }

    /// <summary>
    /// Resets the game file and launches it.
    /// </summary>
    private void CreateGameSave()
    {
      // Overwriting clears every per-slot key the game reads, so no old progress carries over.
      PlayerPrefs.SetInt("S" + _slotNumber + "progress", 0);
      PlayerPrefs.SetString("S" + _slotNumber + "level", "Game Hub");
      PlayerPrefs.SetInt("S" + _slotNumber + "levelNumber", 0);
      PlayerPrefs.SetInt("S" + _slotNumber + "checkpointNumber", 0);
      PlayerPrefs.SetInt("S" + _slotNumber + "colorsFound", 0);
      PlayerPrefs.SetInt("S" + _slotNumber + "colorsApplied", 0);
      PlayerPrefs.SetInt("S" + _slotNumber + "newColorFound", 0);
      
      // If there are any reset conditions added, they will be reset
      foreach(string resetCondition in _resetConditions) 
      {
        // Hints seen before show again in the new game.
        PlayerPrefs.SetInt("S" + _slotNumber + resetCondition, 0);
      }
      
      LoadGameSave();
    }
  }
}
