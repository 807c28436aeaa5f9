using UnityEngine;

namespace Levels
{
  /// <summary>
  /// Should be located in a level and saves progress once both players have crossed it.
  /// </summary>
  public class Checkpoint : MonoBehaviour
  {
    /// <summary>
    /// Each player's crossing is remembered separately; they need not be on the checkpoint
    /// together.
    /// </summary>
    private bool crossedByPlayer1;
    private bool crossedByPlayer2;
    private bool _saved;
    
    public Level Level { private get; set; }
    public Transform spawnPosition1;
    public Transform spawnPosition2;


    private void OnTriggerEnter(Collider other)
    {
      var go = other.gameObject;
      // After saving once the checkpoint ignores further entries, so progress is written only
      // once.
      if (_saved || !go.CompareTag(Constants.Tag.Player)) return;

      // Level is set in Level.Awake, so this needs the checkpoint listed in that Level's
      // checkpoints.
      if (go == Level.player1)
      {
        crossedByPlayer1 = true;
        Debug.Log("Player 1 completed a checkpoint");
      }

      if (go == Level.player2)
      {
        crossedByPlayer2 = true;
        Debug.Log("Player 2 completed a checkpoint");
      }

      if (crossedByPlayer1 && crossedByPlayer2)
      {
        // Both players have crossed the checkpoint
        Level.SaveProgress(this);
        _saved = true;
      }
    }
  }
}
