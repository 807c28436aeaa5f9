/*
 * Absorbs and extracts colours on the player. Touching a source sets AvailableColor; the use axis
 * then absorbs, up to two colours, each costing a jump, dividing speed and growing the body to
 * scaleChange to the power of the count while it blends toward the new material. The remove axis
 * undoes one step and throws a paint ball. A second absorb must match an entry in
 * colorCombinations or is reverted. _scaling blocks new changes until the change coroutine ends,
 * and finishing a shrink raises Actions.OnExtractedColor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GUI;
using UnityEngine;


namespace Player
{
    public class ColorChangeHandler : MonoBehaviour
    {
        public string useButtonAxis = "KBUse";
        public string removeButtonAxis = "KBRemove";
        public Jumping jumpingScript;
        public Movement movementScript;
        public GamePauseScript pauseScript;
        public float movementSpeedChange = 2f;
        public Material transparentMaterial;
        public float scaleChange = 1.3f;
        public float changeTime = 1f;
        public List<GameObject> colorCombinations;
    
        /// <summary>
        /// Runs from 2 with no colours down to 0 with two, one per absorbed colour.
        /// </summary>
        public int MaxJumps { get; private set; } = 2;
        [SerializeField] private ExtractedPaint paintPrefab;
        public Material CurrentMaterial => _mr.material;

        public int NumAbsorbedColors => _colorsAbsorbed;

        /// <summary>
        /// Written by the collision code; read only here.
        /// </summary>
        public Material AvailableColor
        {
            private get;
            set;
        }
        private int _colorsAbsorbed;
        private bool _scaling;
        private SkinnedMeshRenderer _mr;


        private void Start()
        {
            _mr = GetComponentInChildren<SkinnedMeshRenderer>();
        }

        private void FixedUpdate()
        {
            if (pauseScript && !pauseScript.GameIsPaused)
            {
                HandleColorChange();
            }
        }

        private void HandleColorChange()
        {
            if (Input.GetAxisRaw(useButtonAxis) > 0 && AvailableColor && _colorsAbsorbed < 2 && !_scaling)
            {
                _scaling = true;
                _colorsAbsorbed += 1;
                MaxJumps -= 1;
                jumpingScript.JumpsAvailable = MaxJumps;
                // With speed 10 and change 2, one colour gives 5 and two give 2.5; the animator
                // speed follows as speed over animationMovementSpeed.
                movementScript.movementSpeed /= movementSpeedChange;
                movementScript.animator.speed = movementScript.movementSpeed / movementScript.animationMovementSpeed;
                
                // With 1.3, one colour scales to 1.3 and two to 1.69.
                var scale = (float)Math.Pow(scaleChange, _colorsAbsorbed);
                var goalSize = new Vector3(scale,scale,scale);
                
                var materialGoal = AvailableColor;

                StartCoroutine(ChangeSizeAndColor(goalSize ,materialGoal ,changeTime));
                
            }
            else if (Input.GetAxisRaw(removeButtonAxis) > 0 && _colorsAbsorbed > 0 && !_scaling)
            {
            
                _scaling = true;
                _colorsAbsorbed -= 1;
                MaxJumps += 1;
                jumpingScript.JumpsAvailable = MaxJumps;
                movementScript.movementSpeed *= movementSpeedChange;
                movementScript.animator.speed = movementScript.movementSpeed / movementScript.animationMovementSpeed;
                
                var scale = _colorsAbsorbed == 0 ? 1 : (float)Math.Pow(scaleChange, _colorsAbsorbed);
                var goalSize = new Vector3(scale, scale, scale);

                // Going from two colours to one keeps the current mixed colour as the goal; only
                // the last extraction fades to the transparent material.
                var goalMaterial = _colorsAbsorbed == 0 ? transparentMaterial : new Material(_mr.material);

                StartCoroutine(ChangeSizeAndColor(goalSize, goalMaterial, changeTime));

                //Throws Colored Ball
                ThrowColorBall();
            }
        }

        private void ThrowColorBall()
        {
            var tr = transform; //Gets transform of the player once
            
            var ballScale = _colorsAbsorbed == 0 ? 1.0f : (float)Math.Pow(scaleChange, _colorsAbsorbed);
            // At one colour the ball spawns 1.3 ahead and 1.95 up, keeping clear of the larger
            // body.
            var pos = tr.position + tr.forward * ballScale + tr.up * (ballScale * 1.5f);

            var ball = Instantiate(paintPrefab, pos, Quaternion.identity);
            ball.SetColor(_mr.material.color);

            var force = _colorsAbsorbed == 0 ? 3.5f : 5f;
            // The impulse points along forward plus up, 45 degrees upward for a level player, and
            // is weaker when returning to no colour.
            ball.GetComponent<Rigidbody>().AddForce((transform.forward + Vector3.up) * force, ForceMode.Impulse);
        }
        
        private IEnumerator ChangeSizeAndColor(Vector3 goalSize, Material goalMaterial, float seconds)
        {
            var elapsedTime = 0f;

            var startingSize = this.transform.localScale;
            // A copied snapshot keeps a fixed start for the blend while _mr.material is changed.
            var startingMaterial = new Material(_mr.material);

            if(_colorsAbsorbed == 2)
            {
                var foundColor = false;

                foreach(var colorCombination in colorCombinations)
                {
                    var combinationRenderer = colorCombination.GetComponent<MeshRenderer>();
                    // Either order matches; each combination object needs three materials: two
                    // inputs and the result at index 2.
                    if((combinationRenderer.materials[0].color == startingMaterial.color && combinationRenderer.materials[1].color == goalMaterial.color) ||
                        (combinationRenderer.materials[1].color == startingMaterial.color && combinationRenderer.materials[0].color == goalMaterial.color))
                    {
                        foundColor = true;
                        goalMaterial = combinationRenderer.materials[2];
                        break;
                    }
                }

                if(!foundColor)
                {
                    // With no combination found, the absorb is reverted.
                    _colorsAbsorbed -= 1;
                    MaxJumps += 1;
                    jumpingScript.JumpsAvailable = MaxJumps;
                    movementScript.movementSpeed *= movementSpeedChange;
                    movementScript.animator.speed = movementScript.movementSpeed / movementScript.animationMovementSpeed;
                    _scaling = false;
                    yield break;
                }
            }

            while (elapsedTime < seconds)
            {
                // The blend fraction rises from 0 toward 1; the exact goal is set after the loop.
                this.transform.localScale = Vector3.Lerp(startingSize, goalSize, (elapsedTime / seconds));
                _mr.material.Lerp(startingMaterial, goalMaterial, (elapsedTime / seconds));
                elapsedTime += Time.deltaTime;

                yield return new WaitForEndOfFrame();
            }

            this.transform.localScale = goalSize;
            _mr.material = goalMaterial;

            _scaling = false;

            // Only a shrink, that is an extraction, raises the event: 1.3 back to 1 does, 1 to 1.3
            // does not.
            if(Vector3.Magnitude(goalSize) < Vector3.Magnitude(startingSize))
                Actions.OnExtractedColor?.Invoke(this);
        }
    
    }
}
