/*
 * Trigger zone beside a coloured door. A player whose body colour equals the door's colour and who
 * enters while the door is closed is carried through: the door swings away from them, their
 * colliders are switched off, they slide flat to the farther of two markers at their own movement
 * speed, and then colliders come back and the door is asked to close.
 */
using System.Collections;
using System.Collections.Generic;
using Player;
using UnityEngine;

namespace Obstacles
{
    
    public class ColoredDoorArea : MonoBehaviour
    {
        [SerializeField] private DoorController doorController;
        [SerializeField] private GameObject position1;
        [SerializeField] private GameObject position2;

        private void OnTriggerEnter(Collider other)
        {
            if (!other.CompareTag("Player")) return;
            var player = other.GetComponent<Movement>();
            if (player == null) return;
            
            var playerColor = player.GetComponentInChildren<SkinnedMeshRenderer>().material.color;
            var doorColor = doorController.DoorColor;

            // Exact colour equality; any other colour leaves the door shut.
            if (!doorController.IsDoorOpen && playerColor == doorColor)
            {
                StartCoroutine(MovePlayerThroughDoor(player));
            }
        }

        IEnumerator MovePlayerThroughDoor(Movement player)
        {
            var playerColliders = player.GetComponents<Collider>();
            var playerTransform = player.transform;
            var playerPosition = playerTransform.position;
            
            var p1distance = Vector3.Distance(playerPosition, position1.transform.position);
            var p2distance = Vector3.Distance(playerPosition, position2.transform.position);
            // The farther marker is the target: at 1 unit from position1 and 3 from position2 the
            // test is false, so the player goes to position2.
            var targetPos = p1distance > p2distance ? position1.transform.position : position2.transform.position;
            // Keeping the current height makes the slide purely horizontal.
            targetPos.y = playerTransform.position.y;

            doorController.OpenDoor(playerTransform);

            // Colliders are disabled so the player can pass through the door geometry.
            foreach (var playerCollider in playerColliders)
            {
                playerCollider.enabled = false;
            }

            var distance = Vector3.Distance(playerPosition, targetPos);
            var minDistance = 0.2f;

            while (distance > minDistance)
            {
                var nextPos = Vector3.MoveTowards(playerTransform.position, targetPos,
                    player.movementSpeed * Time.deltaTime);
                nextPos.y = targetPos.y;
                playerTransform.position = nextPos;
                yield return null;
                // Distance is checked after each yield; within 0.2 units the player is snapped
                // onto the target, colliders are restored and the loop ends.
                distance = Vector3.Distance(nextPos, targetPos);
                if (distance < minDistance)
                {
                    playerTransform.position = targetPos;
                    foreach (var playerCollider in playerColliders)
                    {
                        playerCollider.enabled = true;
                    }

                    doorController.CloseDoor();
                    break;
                }
            }
        }
    }
}
