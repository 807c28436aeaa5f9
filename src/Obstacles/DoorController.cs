/*
 * Swings a door about its parent's position by up to maxOpenAngle over doorAnimDuration, for
 * buttons, a lever and the door area. Only one animation coroutine runs at a time; starting
 * another stops the current one, and the new one continues from the signed angle in _currentAngle.
 * Buttons that ask to open are remembered, and a close request is ignored until every one of them
 * has withdrawn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Obstacles
{
    public class DoorController : MonoBehaviour
    {
        [SerializeField] private GameObject door;
        [SerializeField] private float maxOpenAngle = 90f;
        [SerializeField] private float doorAnimDuration = 1.5f;
        private MeshRenderer _doorMr;
        private IEnumerator _doorCoroutine = null;
        /// <summary>
        /// Signed rotation from the closed pose; its sign records which way the door opened.
        /// </summary>
        private float _currentAngle;
        private List<PushButton> _activeButtons;

        public bool IsDoorOpen { get; private set; }

        public Color DoorColor => _doorMr.material.color;

        private void Awake()
        {
            _doorMr = door.GetComponentInChildren<MeshRenderer>();
            _doorCoroutine = null;
            _currentAngle = 0f;
            _activeButtons = new List<PushButton>();
            IsDoorOpen = false;
        }

        public void OpenDoor(PushButton btn = null, int direction = -1)
        {
            // Recorded even when the door is already open, so each button must later call
            // CloseDoor with itself; duplicates stay until removed one by one.
            if (btn)
                _activeButtons.Add(btn);

            // IsDoorOpen turns true as opening starts, so repeat requests return here, while a
            // request during closing stops that and reopens from the current angle.
            if (IsDoorOpen)
                return;

            if(_doorCoroutine != null)
                StopCoroutine(_doorCoroutine);

            _doorCoroutine = OpenDoorCoroutine(direction);
            StartCoroutine(_doorCoroutine);
        }

        public void OpenDoor(Transform player)
        {
            var dirToDoor = player.position - door.transform.position;
            var forward = door.transform.forward;
            var directionAngle = Vector3.Angle(forward, dirToDoor);
            // An angle over 90 means the player is behind the door's forward side, giving -1; a
            // player straight in front gives +1.
            OpenDoor(null, directionAngle > 90 ? -1 : 1);
        }

        public void CloseDoor(PushButton btn = null)
        {
            if (btn != null)
                _activeButtons.Remove(btn);

            if (!IsDoorOpen)
                return;

            // Any remaining button keeps the door open, even against a lever or the door area,
            // which pass no button.
            if (_activeButtons.Count > 0)
                return;
            
            if(_doorCoroutine != null)
                StopCoroutine(_doorCoroutine);

            _doorCoroutine = CloseDoorCoroutine();
            StartCoroutine(_doorCoroutine);
        }

        private IEnumerator OpenDoorCoroutine(int direction)
        {
            IsDoorOpen = true;
            var pivot = door.transform.parent.position;
            while (Math.Abs(_currentAngle) < maxOpenAngle)
            {
                // With a 0.02 s frame, 1.5 s and 90 degrees each step turns 1.2 degrees, about 75
                // frames in all.
                var deltaAngle = Time.deltaTime / doorAnimDuration * maxOpenAngle * direction;
                _currentAngle += deltaAngle;
                door.transform.RotateAround(pivot, Vector3.up, deltaAngle);
                yield return null;
            }
        }

        private IEnumerator CloseDoorCoroutine()
        {
            IsDoorOpen = false;
            // Turns opposite to the opening sign until the angle reaches or crosses zero.
            var direction = _currentAngle < 0f ? 1 : -1;
            var pivot = door.transform.parent.position;
            while (direction * _currentAngle < 0)
            {
                var deltaAngle = Time.deltaTime / doorAnimDuration * maxOpenAngle * direction;
                _currentAngle += deltaAngle;
                door.transform.RotateAround(pivot, Vector3.up, deltaAngle);
                yield return null;
            }
        }

        public void SetMaterial(Material buttonMaterial)
        {
            _doorMr.material = buttonMaterial;
        }
    }
}
