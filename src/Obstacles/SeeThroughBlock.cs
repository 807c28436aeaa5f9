using System.Collections;
using UnityEngine;

namespace Obstacles
{
  /// <summary>
  /// A block that players pass through until paint of the same colour makes it solid, optionally
  /// reverting after a delay.
  /// </summary>
  public class SeeThroughBlock : MonoBehaviour
  {
    /// <summary>
    /// Whether this block can change color with paint.
    /// </summary>
    [SerializeField]
    private bool solidifyableWithPaint = true;

    /// <summary>
    /// Whether this block changes back to being see-through after a certain time.
    /// </summary>
    [SerializeField]
    private bool hasTimer;

    /// <summary>
    /// The time it takes for a colored block to turn back into a see-through block.
    /// </summary>
    [SerializeField]
    private float timeToReset = 3f;

    /// <summary>
    /// Whether the block is colored.
    /// </summary>
    private bool _isSolid;

    /// <summary>
    /// The block's initial material.
    /// </summary>
    private Material _originalMaterial;

    /// <summary>
    /// The block's mesh renderer.
    /// </summary>
    private MeshRenderer _mr;

    /// <summary>
    /// The block's collider.
    /// </summary>
    private Collider _collider;

    private void Awake()
    {
      _isSolid = false;
      _mr = GetComponent<MeshRenderer>();
      // Saved so Dissolve can restore the see-through look after paint replaces it.
      _originalMaterial = _mr.material;
      _collider   = GetComponent<Collider>();

      // Zeroed so a later call to SetTimeToReset is the only way to give an untimed block a delay.
      if (!hasTimer)
        timeToReset = 0f;

    }

    /// <summary>
    /// Colors in the block with the given material, making it solid.
    /// </summary>
    /// <param name="material">Color</param>
    public void Solidify(Material material)
    {
      // Repeat paint does nothing, which also stops a second reset timer from being started.
      if (_isSolid) return;
      _isSolid = true;
      _mr.material = material;
      // A non-trigger collider is what makes the block solid to players.
      _collider.isTrigger = false;
      if (hasTimer) StartCoroutine(ResetTimer());
    }

    /// <summary>
    /// Changes the block back to being see-through when there's no color left in it.
    /// </summary>
    public void Dissolve()
    {
      if (!_isSolid) return;
      _isSolid = false;
      _mr.material = _originalMaterial;
      // Back to a trigger so players pass through again.
      _collider.isTrigger = true;
    }

    /// <summary>
    /// Colors in the block when given paint.
    /// </summary>
    /// <param name="other">Extracted paint</param>
    private void OnTriggerEnter(Collider other)
    {
      if (_isSolid) return;

      if (solidifyableWithPaint && other.CompareTag(Constants.Tag.ExtractedPaint))
      {  
        var extractedPaintMaterial = other.GetComponentInChildren<MeshRenderer>().material;
        var otherColor = extractedPaintMaterial.color;
        var thisColor = _mr.material.color;
        // The block is translucent and the paint is not, so alpha is copied over to match on RGB
        // alone.
        thisColor.a = otherColor.a; // Only compare the colors rgb, not alpha
        if (otherColor == thisColor)
        {
          Solidify(extractedPaintMaterial);
          // Only blocks tagged as cubes get gravity, and it stays on after Dissolve.
          if (CompareTag(Constants.Tag.Cube)) {
            // Small hack to make floating cubes fall when turning them into a solid see-through block
            GetComponent<Rigidbody>().useGravity = true;
          }
        }
      }
    }

    /// <summary>
    /// Resets the block to a see-through block after a given amount of time.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ResetTimer()
    {
      yield return new WaitForSeconds(timeToReset);
      Dissolve();
    }

    /// <summary>
    /// Sets how long until the block changes back to see-through.
    /// </summary>
    /// <param name="time">The desired time until reset</param>
    public void SetTimeToReset(float time)
    {
      // Takes effect on the next Solidify; a running timer keeps the delay it started with.
      timeToReset = time;
    }
  }
}
