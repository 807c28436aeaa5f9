/*
 * Colour-keyed pressure plate that solidifies a list of see-through blocks while held. A player
 * whose colour matches and who holds at least minNeededColors presses it, as does a cube of the
 * matching colour, or any of either when there is no material. Only the object recorded in
 * activators can release it, by leaving the trigger or, for a nearby player, by extracting to a
 * different colour. Release waits timeToReset seconds, zero without a timer, then unpresses and
 * dissolves every block.
 */
using System.Collections;
using System.Collections.Generic;
using Player;
using UnityEngine;

namespace Obstacles
{
    public class BlockButton : PushButton
    {
        /// <summary>
        /// Zeroed in Start and again on release whenever hasTimer is false, so the reset then runs
        /// with no delay.
        /// </summary>
        [SerializeField] private float timeToReset = 3f;
        [SerializeField] protected List<SeeThroughBlock> blocks;
        [SerializeField] private bool hasTimer;

        private void Start()
        {
            IsPressed = false;
            _animator = GetComponent<Animator>();
            activators = new HashSet<GameObject>();

            if (!hasTimer)
            {
                timeToReset = 0;
            }

            if (buttonMaterial)
            {
                button.GetComponent<Renderer>().material = buttonMaterial;
                // Blocks are given the same delay only when a material is set.
                blocks.ForEach(block => block.SetTimeToReset(timeToReset));
            }
            AdaptButtonSize();
        }

        protected void ButtonPressed()
        {
            if (IsPressed) return;
            IsPressed = true;
            _animator.SetTrigger(Constants.AnimationTrigger.Pressed);
            if (buttonMaterial != null)
            {
                // Without a material the button still animates and counts as pressed, but no block
                // is solidified.
                foreach (var block in blocks)
                {
                    block.Solidify(buttonMaterial);
                }
            }
        }

        protected void ButtonReleased()
        {
            if (!IsPressed) return;
            if (!hasTimer)
            {
                timeToReset = 0;
            }

            // IsPressed stays true until the coroutine finishes, so during the delay no object can
            // press the button again.
            StartCoroutine(ResetTimer());
        }

        private IEnumerator ResetTimer()
        {
            yield return new WaitForSeconds(timeToReset);
            // Because OnTriggerEnter ignores entries while IsPressed is true, stepping back on
            // during the delay does not cancel this reset.
            IsPressed = false;
            _animator.SetTrigger(Constants.AnimationTrigger.Unpressed);
            blocks.ForEach(block => block.Dissolve());
        }

        private void OnTriggerEnter(Collider other)
        {
            // While pressed, newcomers are neither accepted nor added to activators, so the object
            // that pressed it remains the only one that can release it.
            if (IsPressed) return;
            if (other.CompareTag("Player"))
            {
                PlayerSmr = other.GetComponentInChildren<SkinnedMeshRenderer>();
                var playerChh = other.GetComponent<ColorChangeHandler>();
                var playerColor = PlayerSmr.material.color;

                // The player must match the colour and hold at least minNeededColors; a button without a
                // material takes any player.
                if (buttonMaterial == null || (buttonMaterial.color == playerColor && playerChh.NumAbsorbedColors >= minNeededColors))
                {
                    activators.Add(other.gameObject);
                    ButtonPressed();
                }
            }
            else if (other.CompareTag("Cube"))
            {
                // A cube presses the button on an exact colour match alone, or any cube without a
                // material.
                var cubeColor = other.GetComponent<MeshRenderer>().material.color;

                if (buttonMaterial == null || buttonMaterial.color == cubeColor)
                {
                    activators.Add(other.gameObject);
                    ButtonPressed();
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!IsPressed) return;

            // Only the object that pressed the button releases it.
            if ((other.CompareTag("Player") || other.CompareTag("Cube")) && activators.Remove(other.gameObject))
            {
                ButtonReleased();
            }
        }

        private void OnEnable()
        { 
            Actions.OnExtractedColor += OnExtractedColor;
        }

        private void OnDisable()
        {
            Actions.OnExtractedColor -= OnExtractedColor;
        }

        private void OnExtractedColor(ColorChangeHandler player)
        {
            // Reacts only while pressed with a material and with the player within 2.5 units.
            if (!IsPressed || buttonMaterial == null || Vector3.Distance(player.transform.position, transform.position) > 2.5)
            {
                return;
            }

            // The event is raised once the player's colour change has finished, so this is the
            // colour after extraction.
            var playerColor = player.CurrentMaterial.color;
            // Extracting to a different colour while pressing the button counts as stepping off.
            if (buttonMaterial.color != playerColor && activators.Remove(player.gameObject))
            {
                ButtonReleased();
            }
        }
    }
}
