/*
 * Fills each save slot on a panel, passing whether the panel loads or creates saves and the keys
 * to reset.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GUI
{
  public class GameLoaderScript : MonoBehaviour
  {
    public bool isLoadingScreen;
    public List<SaveSlotScript> slots;
    public List<string> resetConditions;

    private void Start()
    {
      TriggerStatusUpdate();
    }

    /// <summary>
    /// Loops through the slots and updates their portrayal.
    /// </summary>
    public void TriggerStatusUpdate()
    {
      // Numbering starts at 1, so the first slot in the list reads the S1 keys.
      int i = 1;
      foreach (var slot in slots)
      {
        slot.InitiateSlot(i, isLoadingScreen, resetConditions);
        i += 1;
      }  
    }
  }
}
