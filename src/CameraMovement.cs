/*
 * Keeps the camera circling the player at an offset taken from the scene in Start and always
 * looking at a point above the player. Each frame the horizontal axis rotates the offset about
 * world up, the vertical axis raises or lowers it within limits scaled by the player's height, and
 * the camera is then placed at player position plus offset.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    public Transform playerTransform;
    public Vector3 positionOffset;
    public string horizontalCameraAxis = "KBHorizontalCamera";
    public string verticalCameraAxis = "KBVerticalCamera";
    /// <summary>
    /// Degrees per second of orbit; with axis 1, a 0.02 s frame and 1500 the offset turns 30
    /// degrees in that frame.
    /// </summary>
    public float rotationSpeed = 1500f;
    public float yOffsetSpeed = 50f;
    public float lowerBound;
    public float upperBound = 5.5f;
    private Quaternion _camTurnAngleX;
    private Quaternion _camTurnAngleY;

    private void Start()
    {
        positionOffset = transform.position - playerTransform.position;
    }

    private void Update()
    {
        //horizontal controls
        _camTurnAngleX = Quaternion.AngleAxis(Input.GetAxis(horizontalCameraAxis) * Time.deltaTime * rotationSpeed, Vector3.up);
        positionOffset = _camTurnAngleX * positionOffset;

        //vertical controls
        var yOff = Input.GetAxis(verticalCameraAxis) * -1f * Time.deltaTime * yOffsetSpeed;

        // A step is applied only if the result stays inside the scaled range; with bounds 0 and
        // 5.5 and scale 2 the range is 0 to 11, so from y 10.9 a step of 0.3 is dropped rather
        // than clamped to 11.
        if (positionOffset.y + yOff >= lowerBound*playerTransform.localScale.y && positionOffset.y + yOff <= upperBound*playerTransform.localScale.y)
        {
            positionOffset.y += yOff;
        }
        else if (positionOffset.y < lowerBound*playerTransform.localScale.y)
        {
            positionOffset.y = lowerBound*playerTransform.localScale.y;
        }
        else if (positionOffset.y > upperBound*playerTransform.localScale.y)
        {
            positionOffset.y = upperBound*playerTransform.localScale.y;
        }

        var playerPosition = playerTransform.position;
        //Set Camera Position at end of player update function so bounds work
        transform.position = playerPosition + positionOffset;

        //Point camera at player
        transform.LookAt(playerPosition + new Vector3(0, 2 * playerTransform.localScale.y, 0));
    }
}
