using GUI;
using UnityEngine;

namespace Levels
{
  /// <summary>
  /// Activates overlay from collider, used for level explanations
  /// </summary>
  public class OverlayActivator : MonoBehaviour
  {
    public Overlay overlay;
    /// <summary>
    /// A non-empty condition makes this a once-per-slot hint, stored as a 0/1 flag.
    /// </summary>
    public string condition;

    private bool _activated;

    /// <summary>
    ///  Called from the overlay once it has been deactivated.
    /// </summary>
    public void Deactivated()
    {
      _activated = false;
    }

    private void OnTriggerEnter(Collider other)
    {
      if (_activated) return;

      try
      {
        if (!other.gameObject.CompareTag(Constants.Tag.Player)) return;

        if (condition.Length > 0)
        {
          var slotNumber = PlayerPrefs.GetInt("LoadedGameSaveSlot", 0);
          if (PlayerPrefs.GetInt("S" + slotNumber + condition, 0) == 1) return;
          // Set before showing, so the hint never shows again in this slot even if cut short.
          PlayerPrefs.SetInt("S" + slotNumber + condition, 1);
        }
        
        overlay.Activate(this); // Turns on overlay
        _activated = true;
        // The coroutine runs on this activator, so destroying the overlay does not stop it.
        StartCoroutine(overlay.Fade()); // Goes off in x amount of time
      }
      catch (MissingReferenceException)
      {
        // The overlay has gone, so this activator has nothing left to show and removes itself.
        Destroy(gameObject);
      }
    }
  }
}
