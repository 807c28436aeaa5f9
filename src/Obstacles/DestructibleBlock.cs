/*
 * Block that is removed together with the paint that hits it, but only when an object tagged
 * ExtractedPaint has a renderer colour exactly equal to the block's own.
 */
using UnityEngine;

namespace Obstacles
{
    public class DestructibleBlock : MonoBehaviour
    {
        private MeshRenderer _mr;

        private void Awake()
        {
            _mr = GetComponent<MeshRenderer>();
        }

        private void OnCollisionEnter(Collision other)
        {
            if (!other.gameObject.CompareTag("ExtractedPaint")) return;
            var extractedPaintColor = other.gameObject.GetComponentInChildren<MeshRenderer>().material.color;
            var blockColor = _mr.material.color;

            if (extractedPaintColor == blockColor)
            {
                Destroy(gameObject);
                Destroy(other.gameObject);
            }
        }
    }
}
