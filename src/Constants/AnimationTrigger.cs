using UnityEngine;

namespace Constants
{
  /// <summary>
  /// Contains the ids for the animator parameters.
  /// </summary>
  public static class AnimationTrigger
  {
    /// <summary>
    /// The id of the flip parameter.
    /// </summary>
    public static readonly int Flip = Animator.StringToHash("flip");
    
    /// <summary>
    /// The id of the flipback parameter.
    /// </summary>
    public static readonly int FlipBack = Animator.StringToHash("flipback");

    /// <summary>
    /// The id of the pressed parameter.
    /// </summary>
    public static readonly int Pressed = Animator.StringToHash("pressed");

    /// <summary>
    /// The id of the unpressed parameter.
    /// </summary>
    public static readonly int Unpressed = Animator.StringToHash("unpressed");
  }
}
