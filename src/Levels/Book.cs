using System.Collections.Generic;
using UnityEngine;

namespace Levels
{
  /// <summary>
  /// Hub book whose paper colour and open portals follow how many colours are found and applied in
  /// the loaded slot.
  /// </summary>
  public class Book : MonoBehaviour
  {
    public List<Material> materials;
    public MeshRenderer paperRenderer;
    public List<Portal> portals;

    /// <summary>
    /// List of pedestals with colored spheres on them.
    /// </summary>
    public List<GameObject> colorChangers;
    
    public GameObject player1;
    public GameObject player2;
    
    /// <summary>
    /// Index of the loaded save slot.
    /// </summary>
    private int _slotNumber;
    private int _colorsFound;
    private int _colorsApplied;
    public Overlay newColorOverlay;

  
    void Start()
    {
      Cursor.visible = false;
      _slotNumber = PlayerPrefs.GetInt("LoadedGameSaveSlot", 0);
      _colorsFound = PlayerPrefs.GetInt("S" + _slotNumber + "colorsFound", 0);
      _colorsApplied = PlayerPrefs.GetInt("S" + _slotNumber + "colorsApplied", 0);
      // materials needs one entry per applied count, from zero up to the highest reachable count.
      paperRenderer.material = materials[_colorsApplied];
      // Pedestals from index colorsFound onward are hidden, so only found colours are shown.
      for (int i = _colorsFound; i < colorChangers.Count; i++)
        colorChangers[i].SetActive(false);

      foreach (var portal in portals)
      {
        portal.Book = this;
      }

      // Portal 0 and portals up to colorsApplied stay open; later ones unlock as colours are
      // applied.
      for (int i = _colorsApplied+1; i < portals.Count; i++)
        portals[i].gameObject.SetActive(false);
        
    }

    void Update()
    {
      // Level.SaveProgress sets this flag; it is cleared straight away so the overlay shows once.
      if (PlayerPrefs.GetInt("S" + _slotNumber + "newColorFound", 0) == 1) // 0 is off, 1 is on
      {
        newColorOverlay.Activate(null);
        PlayerPrefs.SetInt("S" + _slotNumber + "newColorFound", 0);
        StartCoroutine(newColorOverlay.Fade());
      }
    }

    /// <summary>
    /// Applies an extracted color onto the book's paper if it is the next required color, and unlocks the next portal.
    /// </summary>
    public void BookColoring(ExtractedPaint extractedPaint)
    {
      var extractedPaintColor = extractedPaint.GetColor();
      // Colours must be applied in pedestal order, and at most three, so portal and material
      // indices stay in range.
      if (_colorsApplied < 3 && extractedPaintColor == colorChangers[_colorsApplied].GetComponent<MeshRenderer>().material.color)
      {
        _colorsApplied++;
        PlayerPrefs.SetInt("S" + _slotNumber + "colorsApplied", _colorsApplied);

        // unlock new level
        portals[_colorsApplied].gameObject.SetActive(true);

        paperRenderer.material = materials[_colorsApplied];
      }
    }
  }
}
