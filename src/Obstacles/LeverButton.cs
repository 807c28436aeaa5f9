/*
 * Wall lever that toggles its door. Start paints the handle and the door with leverMaterial when
 * one is set. While a player stands in the trigger, pressing their use axis flips the lever if
 * their colour matches or no material is set, and the door opens or closes accordingly.
 * _usingLever latches the press so holding the axis flips only once until it is released.
 */
using Player;
using UnityEngine;

namespace Obstacles
{
    public class LeverButton : MonoBehaviour
    {
        [SerializeField] private DoorController doorController;
        [SerializeField] public Material leverMaterial;
        [SerializeField] public GameObject leverHandle;
        private Animator _animator;
        private bool _isOn;
        private bool _isActive;
        private SkinnedMeshRenderer _smrPlayer;
        private string _playerUseAxis;
        private bool _usingLever; //for use button should stay toggled when pressed

        private void Start()
        {
            _isOn = false;
            _isActive = false;
            // The Animator is looked up on a parent object.
            _animator = GetComponentInParent<Animator>();

            if (leverMaterial)
            {
                leverHandle.GetComponent<Renderer>().material = leverMaterial;
                doorController.SetMaterial(leverMaterial);
            }
        }

        private void Update()
        {
            // _smrPlayer and _playerUseAxis belong to the last player to enter and are read only
            // while _isActive.
            if (_isActive)
            {
                var playerColor = _smrPlayer.material.color;
                if (Input.GetAxisRaw(_playerUseAxis) > 0)
                {
                    if (!_usingLever && (leverMaterial == null || leverMaterial.color == playerColor))
                    {
                        LeverPulled();
                        _usingLever = true;
                    }
                }
                else
                {
                    _usingLever = false;
                }
            }
        }

        private void LeverPulled()
        {
            _isOn = !_isOn;
            if (_isOn)
            {
                _animator.SetTrigger(Constants.AnimationTrigger.Flip);
                // Always opens in direction -1 and registers no button, so a push button still
                // holding the door blocks the lever's close.
                doorController.OpenDoor(null, -1);
            }
            else
            {
                _animator.SetTrigger(Constants.AnimationTrigger.FlipBack);
                doorController.CloseDoor();
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                _isActive = true;
                _smrPlayer = other.GetComponentInChildren<SkinnedMeshRenderer>();
                _playerUseAxis = other.GetComponent<ColorChangeHandler>().useButtonAxis;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.CompareTag("Player"))
            {
                // Any player leaving deactivates the lever, even if another is still inside.
                _isActive = false;
            }
        }
        
    }
}
