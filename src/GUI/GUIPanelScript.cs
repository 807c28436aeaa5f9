/*
 * Switches the main menu between its three panels so only one is shown at a time. Each Open method
 * first hides all of them and then activates one. Before the new-game or load panel is shown, its
 * GameLoaderScript refreshes the save slots.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GUI
{
  public class GUIPanelScript : MonoBehaviour
  {
    public GameObject mainMenuPanel;
    public GameObject newGamePanel;
    public GameObject loadGamePanel;

    private void Start()
    {
      OpenMainMenuPanel();
    }
    
    private void DisableAll()
    {
      mainMenuPanel.SetActive(false);
      newGamePanel.SetActive(false);
      loadGamePanel.SetActive(false);
    }

    public void OpenMainMenuPanel()
    {
      DisableAll();
      mainMenuPanel.SetActive(true);
    }

    public void OpenNewGamePanel()
    {
      DisableAll();
      // The slots are refreshed before the panel becomes visible, so they already show current
      // save data.
      newGamePanel.GetComponent<GameLoaderScript>().TriggerStatusUpdate();
      newGamePanel.SetActive(true);
    }

    public void OpenLoadGamePanel()
    {
      DisableAll();
      loadGamePanel.GetComponent<GameLoaderScript>().TriggerStatusUpdate();
      loadGamePanel.SetActive(true);
    }

    public void QuitGame()
    {
      Application.Quit();
    }
  }
}
