using Player;
using System.Collections.Generic;
using UnityEngine;
using static Constants.AnimationTrigger;

namespace Obstacles
{
  /// <summary>
  /// Script for simple pushable buttons that open and close one or many doors. If given a material, the button is only pushable with the player in a matching color, and will change color when using the extracted paint.
  /// </summary>
  public class PushButton : MonoBehaviour
  {
    /// <summary>
    /// Doors connected to the button by a common material.
    /// </summary>
    [SerializeField]
    protected List<DoorController> doorControllers;

    /// <summary>
    /// Material that the button will adopt. Remember to also add this material to all doors and their children.
    /// </summary>
    [SerializeField]
    public Material buttonMaterial;

    /// <summary>
    /// Reference to the button in the prefab.
    /// </summary>
    [SerializeField]
    public GameObject button;

    /// <summary>
    /// Adjusts the button size depending on the number of colors it requires to be opened.
    /// </summary>
    [SerializeField]
    protected int minNeededColors;

    /// <summary>
    /// Check if button is down.
    /// </summary>
    protected bool IsPressed;

    /// <summary>
    /// Animator component, used to press button down. 
    /// </summary>
    protected Animator _animator;

    /// <summary>
    /// Renderer of colliders Player, used to compare material color. 
    /// </summary>
    protected SkinnedMeshRenderer PlayerSmr;

    /// <summary>
    /// Set of objects that are activating the button.
    /// </summary>
    protected HashSet<GameObject> activators;


    /// <summary>
    /// Unity calls only the most derived private Start, so TimedButton repeats this setup in its
    /// own Start instead of inheriting it.
    /// </summary>
    private void Start()
    {
      IsPressed = false;
      _animator = GetComponent<Animator>();
      activators = new HashSet<GameObject>();
      AdaptButtonMaterial();
      AdaptButtonSize();
    }

    /// <summary>
    /// Apply a certain material to the base and ignore changes. 
    /// </summary>
    protected void AdaptButtonMaterial()
    {
      // With no material the button keeps its look and accepts any player or cube.
      if (buttonMaterial)
      {
        button.GetComponent<Renderer>().material = buttonMaterial;
        // Doors take the button's material so their colour always matches the button that opens
        // them.
        doorControllers.ForEach(doorController => { doorController.SetMaterial(buttonMaterial); });
      }
    }

    /// <summary>
    /// Resize the button to fit the specified requirements. 
    /// </summary>
    protected void AdaptButtonSize()
    {
      // A zero or negative requirement leaves the prefab scale alone.
      if (minNeededColors > 0)
      {
        // Scale grows half a unit per required colour above a base of one: 1 colour gives 1.5, 3
        // colours give 2.5.
        var s = 0.5f * System.Math.Max(1, minNeededColors) + 1;
        transform.localScale = new Vector3(s, s, s);
      }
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
      // Only a pressed, coloured button within 2.5 units reacts to a player giving up paint.
      if (IsPressed && buttonMaterial != null && Vector3.Distance(player.transform.position, transform.position) <= 2.5f)
      {
        var otherColor = player.CurrentMaterial.color;
        if (buttonMaterial.color != otherColor)
        {
          // Once the player's colour no longer matches, it counts as leaving the button, though
          // cubes or other activators may keep it down.
          ButtonReleased(player.gameObject);
        }
      }
    }

    /// <summary>
    /// Press the button down and open the related doors.
    /// </summary>
    /// <param name="pusher"></param>
    protected void ButtonPressed(GameObject pusher = null)
    {
      // The set holds each activator once, so a repeated enter never inflates the count.
      if (pusher != null && !activators.Contains(pusher))
      {
        activators.Add(pusher);
      }

      if (IsPressed)
      {
        //The button is already pressed, no need to do it again. 
        return;
      }

      IsPressed = true;
      _animator.SetTrigger(Pressed);

      doorControllers.ForEach(doorController => { doorController.OpenDoor(this); });
    }

    /// <summary>
    /// Release the button and close open doors.
    /// </summary>
    /// <param name="releaser"></param>
    protected void ButtonReleased(GameObject releaser = null)
    {
      // Releasing something that never pressed is ignored, so unmatched colours leaving do not
      // release the button.
      if (releaser != null && activators.Contains(releaser))
      {
        activators.Remove(releaser);
      }

      // Doors close only when the last activator has gone.
      if (activators.Count > 0)
      {
        //Another activator is still on the button, keep it pressed. 
        return;
      }

      if (!IsPressed)
      {
        //The button is already released, no need to do it again. 
        return;
      }

      IsPressed = false;
      _animator.SetTrigger(Unpressed);

      // Each door gets this button as the caller, so a door with several buttons can track which
      // are still down.
      doorControllers.ForEach(doorController => { doorController.CloseDoor(this); });
    }

    /// <summary>
    /// Check for collision with Player or Cube in order to activate a button.
    /// </summary>
    /// <param name="other">The game object that collided</param>
    private void OnTriggerEnter(Collider other)
    {
      if (other.CompareTag(Constants.Tag.Player))
      {
        //For players located on the button
        PlayerSmr = other.GetComponentInChildren<SkinnedMeshRenderer>();
        var playerChh = other.GetComponent<ColorChangeHandler>();
        // This reads the renderer's material instance, which carries the player's current colour.
        var playerColor = PlayerSmr.material.color;
        //Push button with player of the same colour as the button, or without colour requirement when the button has no material.

        if (buttonMaterial == null || (buttonMaterial.color == playerColor && playerChh.NumAbsorbedColors >= minNeededColors))
        {
          ButtonPressed(other.gameObject);
        }
      }
      else if (other.CompareTag(Constants.Tag.Cube))
      {
        //For cubes
        var cubeColor = other.GetComponent<MeshRenderer>().material.color;

        // Cubes need only a colour match; the absorbed colour count applies to players alone.
        if (buttonMaterial == null || buttonMaterial.color == cubeColor)
        {
          ButtonPressed(other.gameObject);
        }
      }
    }

    /// <summary>
    /// Release the button when a player or cube exits the collider.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
      if (other.CompareTag(Constants.Tag.Player) || other.CompareTag(Constants.Tag.Cube))
      {
        ButtonReleased(other.gameObject);
      }
    }
  }
}
