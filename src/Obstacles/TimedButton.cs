using Player;
using System.Collections;
using UnityEngine;

namespace Obstacles
{
  /// <summary>
  /// Script for timed pressure plates that open and close one or many doors. If given a material, the button is only pushable with the player in a matching color, and will change color when using the extracted paint.
  /// </summary>
  public class TimedButton : PushButton
  {
    /// <summary>
    /// Seconds a player may be off the plate before it releases.
    /// </summary>
    [SerializeField]
    private float timeToReset = 3f;

    /// <summary>
    /// Each player's pending release, kept so their return or a new exit can stop it.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<GameObject, IEnumerator> _timerResetCoroutines = new System.Collections.Generic.Dictionary<GameObject, IEnumerator>();


    private void Start()
    {
      IsPressed = false;
      _animator = GetComponent<Animator>();
      activators = new System.Collections.Generic.HashSet<GameObject>();
      AdaptButtonMaterial();
      AdaptButtonSize();
    }

    /// <summary>
    /// Button is pressed by a player. When a player triggers the button, their pending release is shut down. 
    /// </summary>
    /// <param name="other">The game object that collided</param>
    private void OnTriggerEnter(Collider other)
    {
      
      // Unlike PushButton, cubes never press or hold a timed plate.
      if (!other.CompareTag(Constants.Tag.Player))
      {
        return;
      }

      // A player stepping back on cancels their pending release even if their colour does not match.
      if (_timerResetCoroutines.TryGetValue(other.gameObject, out var timer))
      {
        StopCoroutine(timer);
      }

      //For players located on the button
      PlayerSmr = other.GetComponentInChildren<SkinnedMeshRenderer>();
      var playerChh = other.GetComponent<ColorChangeHandler>();
      var playerColor = PlayerSmr.material.color;
      //Push button with player of the same colour as the button, or without colour requirement when the button has no material.
      if (buttonMaterial == null || (buttonMaterial.color == playerColor && playerChh.NumAbsorbedColors >= minNeededColors))
      {
        ButtonPressed(other.gameObject);
      }
    }

    /// <summary>
    /// If it exits a collider we can start a timer. If the same collider enters again, destroy the timer. 
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerExit(Collider other)
    {
      
      if (!other.CompareTag(Constants.Tag.Player))
      {
        return;
      }

      if (_timerResetCoroutines.TryGetValue(other.gameObject, out var timer))
      {
        StopCoroutine(timer);
      }

      //For players leaving the button
      _timerResetCoroutines[other.gameObject] = StartResetTimer(other.gameObject);
      // Release is delayed rather than immediate, so the doors stay open for timeToReset seconds
      // after leaving.
      StartCoroutine(_timerResetCoroutines[other.gameObject]);
    }

    /// <summary>
    /// After the wait it removes only this releaser; another player still on the plate keeps it
    /// pressed.
    /// </summary>
    private IEnumerator StartResetTimer(GameObject releaser = null)
    {
      yield return new WaitForSeconds(timeToReset);
      ButtonReleased(releaser);
    }

    private void OnEnable()
    {
      Actions.OnExtractedColor += OnExtractedColor;
    }

    private void OnDisable()
    {
      Actions.OnExtractedColor -= OnExtractedColor;
    }

    private void OnExtractedColor(ColorChangeHandler player)
    {
      if (IsPressed && buttonMaterial != null && Vector3.Distance(player.transform.position, transform.position) <= 2.5f)
      {
        var otherColor = player.CurrentMaterial.color;
        if (buttonMaterial.color != otherColor)
        {
          if (_timerResetCoroutines.TryGetValue(player.gameObject, out var timer))
          {
            StopCoroutine(timer);
          }

          // A colour change starts the same delayed release as stepping off, replacing the player's
          // pending one.
          _timerResetCoroutines[player.gameObject] = StartResetTimer(player.gameObject);
          StartCoroutine(_timerResetCoroutines[player.gameObject]);
        }
      }
    }
  }
}
