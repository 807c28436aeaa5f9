/*
 * Thrown paint blob whose material colour is its payload: hitting an object tagged Book passes the
 * blob to that book and removes the blob, and hitting anything not tagged Player removes it too,
 * so contact with the player leaves it in flight.
 */
using UnityEngine;

public class ExtractedPaint : MonoBehaviour
{
    private MeshRenderer _mr;

    private void Awake()
    {
        _mr = GetComponent<MeshRenderer>();
    }

    public void SetColor(Color color)
    {
        _mr.material.color = color;
    }

    public Color GetColor()
    {
        return _mr.material.color;
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Book"))
        {
            // Called before Destroy so the book can still read the colour through GetColor.
            other.gameObject.GetComponent<Levels.Book>().BookColoring(this);
            Destroy(gameObject);
        }

        if (!other.gameObject.CompareTag("Player"))
        {
            Destroy(gameObject);
        }
    }
}
