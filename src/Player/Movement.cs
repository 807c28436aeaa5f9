/*
 * Camera-relative player movement polled in FixedUpdate while not paused. The two axes give a
 * target yaw relative to the camera's yaw, ChangeRotation eases _rotation toward it, and the
 * player then moves along its facing at movementSpeed scaled by input strength, capped at 1, which
 * also drives the animator. _rotation is the stored facing, so SetRotation must be used to turn
 * the player from outside or the next step overwrites it.
 */
using GUI;
using UnityEngine;

namespace Player
{
    public class Movement : MonoBehaviour
    {
        public string horizontalMovementAxis = "KBHorizontal";
        public string verticalMovementAxis = "KBVertical";
        public float movementSpeed = 10;
        public float rotationSpeed = 20;
        public float angularSpeed = 180;
        public float animationMovementSpeed = 5;
        public Transform cameraTransform;
        public GamePauseScript pauseScript;

        private float _movementAxisVertical;
        private float _movementAxisHorizontal;
        private Vector3 _rotation;
        public Animator animator;
        private static readonly int PlayerSpeedPercent = Animator.StringToHash("playerSpeedPercent");

        private void Start()
        {
            animator = GetComponent<Animator>();
            // Animation playback scales with movement speed; the colour code keeps this ratio when
            // speed changes.
            animator.speed = movementSpeed / animationMovementSpeed;
        }

        private void FixedUpdate()
        {
            if (pauseScript && !pauseScript.GameIsPaused)
            {
                HandleMovement();
            }
        }

        public void SetRotation(Vector3 rotation)
        {
            _rotation = rotation;
            transform.eulerAngles = rotation;
        }

        private void HandleMovement()
        {
            _movementAxisVertical = Input.GetAxisRaw(verticalMovementAxis);
            _movementAxisHorizontal = Input.GetAxisRaw(horizontalMovementAxis);

            if (_movementAxisHorizontal != 0 && _movementAxisVertical != 0) //two key movement
            {
                if (_movementAxisVertical > 0) //forward
                {
                    // Both axes at 1 give 45 degrees; horizontal -1 with vertical 1 gives -45,
                    // which becomes 315.
                    var newVal = Mathf.Rad2Deg * Mathf.Atan(_movementAxisHorizontal / _movementAxisVertical);
                    if (newVal < 0)
                        //turn into 359 instead of -1 etc.
                        newVal += 360f;
                    ChangeRotation(_rotation.y, newVal + cameraTransform.rotation.eulerAngles.y);
                }
                else //backward
                {
                    // Horizontal 1, vertical -1: atan gives -45, so 135, back-right; both -1 give
                    // 225, back-left.
                    ChangeRotation(_rotation.y,
                        180 + Mathf.Rad2Deg * Mathf.Atan(_movementAxisHorizontal / _movementAxisVertical) +
                        cameraTransform.rotation.eulerAngles.y);
                }
            }
            else //single key movement
            {
                // Horizontal input takes priority; with no input the target is left alone and
                // _rotation keeps its value.
                if (_movementAxisHorizontal < 0)
                {
                    ChangeRotation(_rotation.y, 270 + cameraTransform.rotation.eulerAngles.y);
                }
                else if (_movementAxisHorizontal > 0)
                {
                    ChangeRotation(_rotation.y, 90 + cameraTransform.rotation.eulerAngles.y);
                }
                else if (_movementAxisVertical < 0)
                {
                    ChangeRotation(_rotation.y, 180 + cameraTransform.rotation.eulerAngles.y);
                }
                else if (_movementAxisVertical > 0)
                {
                    ChangeRotation(_rotation.y, 0 + cameraTransform.rotation.eulerAngles.y);
                }
            }

            transform.eulerAngles = _rotation;

            // A diagonal has magnitude about 1.41 and is capped to 1 so it is no faster than one
            // axis.
            var speedPercent = Mathf.Sqrt(Mathf.Pow(_movementAxisHorizontal, 2) + Mathf.Pow(_movementAxisVertical, 2));
            if (speedPercent > 1)
                speedPercent = 1;

            animator.SetFloat(PlayerSpeedPercent, speedPercent);

            // Translate works in local space here, so movement follows the facing just set.
            transform.Translate(Vector3.forward * (speedPercent * Time.deltaTime * movementSpeed));
        }

        private void ChangeRotation(float oldY, float newY)
        {
            //This is needed since when rotating between 359 and 0 degrees the function messes up
            while (oldY - newY > 180)
            {
                oldY -= 360;
            }
            while (oldY - newY < -180)
            {
                oldY += 360;
            }

            var speedPercent = Mathf.Sqrt(Mathf.Pow(_movementAxisHorizontal, 2) + Mathf.Pow(_movementAxisVertical, 2));
            // The step is the remaining difference times input strength, frame time and
            // rotationSpeed: 90 degrees left, full input, 0.02 s and 20 give 36 degrees.
            _rotation.y = oldY + Mathf.Min(angularSpeed, newY - oldY) * speedPercent * Time.deltaTime * rotationSpeed;
        }
    }
}
