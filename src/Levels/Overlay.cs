using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Levels
{
  public class Overlay : MonoBehaviour
  {
    /// <summary>
    /// Time until overlay is reset and turned off again (can be used for one time only overlays)
    /// </summary>
    public float timeToReset = 5f;
    /// <summary>
    /// A one-time overlay destroys itself after its first fade.
    /// </summary>
    public bool oneTimeOnly = true;
    private TextMeshProUGUI overlayText;
    private OverlayActivator _oa;
    private Image _backdrop;

    // Start is called before the first frame update
    void Start()
    {
      _backdrop = GetComponent<Image>();
      // Found in Start, so Activate before this runs would hit a null.
      overlayText = GetComponentInChildren<TextMeshProUGUI>();
    }

    /// <summary>
    /// Activates overlay by turning it on with components enabled
    /// </summary>
    /// <param name="oa">Linked clue</param>
    public void Activate(OverlayActivator oa = null)
    {
      _oa = oa;
      overlayText.enabled = true;
      _backdrop.enabled = true;
    }

    /// <summary>
    /// Deactivates overlay, by turning of its components
    /// </summary>
    public void Deactivate()
    {
      // Tells the activator it may fire again; overlays started without one skip this.
      if (_oa)
      {
        _oa.Deactivated(); // Do stuff back in clue
      }
      overlayText.enabled = false;
      _backdrop.enabled = false;
    }

    /// <summary>
    /// Coroutine
    /// Turns off overlay after timeToReset seconds
    /// </summary>
    /// <returns></returns>
    public IEnumerator Fade()
    {
      yield return new WaitForSeconds(timeToReset);

      // Guards against the overlay being destroyed while waiting.
      if (gameObject != null)
      {
        Deactivate();
        // Destroyed one second after hiding, leaving any other fade coroutine nothing to act on.
        if (oneTimeOnly) 
          Destroy(gameObject, 1);
      }
    }
  }
}
