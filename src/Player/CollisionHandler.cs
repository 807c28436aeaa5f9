/*
 * Keeps the player's jump count in step with what they touch: floor, other players, buttons and
 * cubes refill it to the current MaxJumps, platforms only through a BoxCollider contact, and
 * leaving any of these drops it to one or zero. Touching a Color object offers its material as the
 * colour to absorb, and leaving clears it.
 */
using UnityEngine;

namespace Player
{
    public class CollisionHandler : MonoBehaviour
    {
        public Jumping jumpingScript;
        public ColorChangeHandler cchScript;

        private void OnCollisionEnter(Collision other)
        {
            if (other.gameObject.CompareTag("Floor") || other.gameObject.CompareTag("Player") ||
                other.gameObject.CompareTag("Button") || other.gameObject.CompareTag("Cube"))
            {
                jumpingScript.JumpsAvailable = cchScript.MaxJumps;
            }
            else if (other.gameObject.CompareTag("Platform"))
            {
                foreach (var contact in other.contacts)
                {
                    // Only contacts on a BoxCollider of this object refill from a platform; other
                    // collider types do not.
                    if (contact.thisCollider.GetType() == typeof(BoxCollider))
                    {
                        jumpingScript.JumpsAvailable = cchScript.MaxJumps;
                        break;
                    }
                }
            }
            else if (other.gameObject.CompareTag("Color"))
            {
                cchScript.AvailableColor = other.gameObject.GetComponent<Renderer>().material;
            }
        }

        private void OnCollisionExit(Collision other)
        {
            if (other.gameObject.CompareTag("Floor") || other.gameObject.CompareTag("Platform") ||
                other.gameObject.CompareTag("Player") || other.gameObject.CompareTag("Button") ||
                other.gameObject.CompareTag("Cube"))
            {
                //if you walk off a platform, you lose one jump
                jumpingScript.JumpsAvailable = cchScript.MaxJumps == 2 ? 1 : 0;

                //jumping on a player does not make you lose a jump
                //bug where if you're to the side of the target it really can't tell if it's above or next to
                if (other.gameObject.CompareTag("Player"))
                {
                    var yPos = transform.position.y;
                    var oYPos = other.gameObject.transform.position.y;
                    var eps = 0.2f;
                    // Refills when roughly level within 0.2 or clearly below the other player: at
                    // y 1.0 against 1.5, 1.0 is below 1.3, so jumps are restored.
                    if (Mathf.Abs(yPos - oYPos) < eps || yPos < oYPos - eps)
                    {
                        jumpingScript.JumpsAvailable = cchScript.MaxJumps;
                    }
                }
            }
            else if (other.gameObject.CompareTag("Color"))
            {
                // Absorbing is possible only while the player touches the source.
                cchScript.AvailableColor = null;
            }
        }
    }
}   
