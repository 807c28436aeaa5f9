using Levels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GUI
{
  public class GamePauseScript : MonoBehaviour
  {
    public GameObject pauseMenu;
    public Level level;
    public Button checkpointButton;
    public bool GameIsPaused { get; private set; }

    /// <summary>
    /// If a Level is not found, it's because this a game hub or cutscene, in which case the checkpoint button is disabled
    /// </summary>
    private void Awake()
    {
      if (level == null)
      {
        // Without a Level the button stays disabled; restarting reloads the scene to the saved
        // checkpoint.
        checkpointButton.interactable = false;
      }
    }
    

    private void Update()
    {
      if (Input.GetKeyDown(KeyCode.Escape))
      {
        if (GameIsPaused)
          Unpause();
        else
          Pause();
      }
    }

    /// <summary>
    /// Brings up pause menu and stops game time.
    /// </summary>
    private void Pause()
    {
      Cursor.visible = true;
      // Scaled time stops, which also freezes the WaitForSeconds delays in overlays, buttons and
      // blocks.
      Time.timeScale = 0f;
      pauseMenu.SetActive(true);
      GameIsPaused = true;
    }

    /// <summary>
    /// Hides pause menu and resumes game time.
    /// </summary>
    public void Unpause()
    {
      Cursor.visible = false;
      Time.timeScale = 1f;
      pauseMenu.SetActive(false);
      GameIsPaused = false;
    }

    /// <summary>
    /// Brings you to the main menu.
    /// </summary>
    public void GoToMainMenu()
    {
      // Restores time first, otherwise the next scene would load frozen.
      Time.timeScale = 1f;
      SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Returns you to the scene you are in.
    /// </summary>
    public void RestartFromCheckpoint()
    {
      Scene scene = SceneManager.GetActiveScene();
      Time.timeScale = 1f;
      // Reloading makes Level.LoadProgress put the players back at the last saved checkpoint.
      SceneManager.LoadScene(scene.name);
    }
  }
}
