/*
 * Impulse jump polled in FixedUpdate while the game is not paused, spending JumpsAvailable, which
 * the collision and colour code refill or set. The jump axis must be released between jumps,
 * because _jumpButtonEnabled is cleared on each jump and set again only in the else branch.
 */
using GUI;
using UnityEngine;

namespace Player
{
    public class Jumping : MonoBehaviour
    {
        public int JumpsAvailable { private get; set; } = 2;
        public float jumpHeight = 10;
        public string jumpButtonAxis = "KBJump";

        private Rigidbody _rb;

        public GamePauseScript pauseScript;
    
        private bool _jumpButtonEnabled = true;

        // Start is called before the first frame update
        void Start()
        {
            _rb = GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            if (pauseScript && !pauseScript.GameIsPaused)
            {
                HandleJumping();
            }
        }

        private void HandleJumping()
        {
            if (Input.GetAxisRaw(jumpButtonAxis) > 0 && JumpsAvailable > 0)
            {
                if (!_jumpButtonEnabled) return;
                var vectorJump = Vector3.up*jumpHeight;
                // Falling velocity, including its horizontal part, is cleared so a mid-air jump
                // gets the full impulse.
                if (_rb.velocity.y < 0) _rb.velocity = Vector3.zero;
                _rb.AddForce(vectorJump, ForceMode.Impulse);
                JumpsAvailable--;
                _jumpButtonEnabled = false;
            }
            else
            {
                // Also reached while the axis is held with no jumps left, so holding jump through
                // a landing jumps again once the count is refilled.
                _jumpButtonEnabled = true;
            }
        }
        
    }
}
