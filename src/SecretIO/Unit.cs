/*
 * Holds the grid movement and presentation shared by the player and other units. A unit keeps a
 * committed heading (previousDirection) and a staged one (nextDirection), along with the staged
 * step's next cell and world offset. ChooseDirection stages a turn, and Player's Update commits it
 * on reaching the current target. Cell changes are published through two static events shared by
 * all units. Add-ons play on animator layers 1 to 3, while layer 0 carries the body.
 */
using UnityEngine;

namespace SecretIO
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class Unit : MonoBehaviour
    {
        /// <summary>
        /// Listeners receive the cell and a status value. The callers here pass a CellStatus value
        /// offset by the unit's id.
        /// </summary>
        public delegate void UnitStatusChangeEvent(GridPosition gridPosition, int status);
        public static event UnitStatusChangeEvent OnStatusChanged;

        public TextMesh nameText;
        public SpriteRenderer headSpriteRenderer;
        public Animator animator;

        /// <summary>
        /// The world step length is one unit divided by this value. Initialize sets it to 5, which
        /// gives a step of 0.2.
        /// </summary>
        public int divider;

        protected Vector3 nextTranformPosition;
        protected Vector3 nextTransformPositionDistance;
        protected GridPosition gridPosition;
        protected GridPosition nextGridPosition;
        protected UnitDirection nextDirection;
        protected UnitDirection previousDirection;

        public int killCount;

        protected string unitName;
        /// <summary>
        /// Stays -1 until Initialize assigns an id.
        /// </summary>
        protected int id = -1;
        protected UnitType unitType;

        [HideInInspector]
        public bool hasAddon1;
        [HideInInspector]
        public bool hasAddon2;
        [HideInInspector]
        public bool hasAddon3;

        public static event UnitStatusChangeEvent OnPreviousStatusRemoved;

        public void ChangeUnitStatus(GridPosition gridPosition, int status)
        {
            // Each raiser checks for subscribers first, so firing with no listeners does nothing.
            if (OnStatusChanged != null)
                OnStatusChanged(gridPosition, status);
        }

        public void RemovePreviousStatus(GridPosition gridPosition, int status)
        {
            if (OnPreviousStatusRemoved != null)
                OnPreviousStatusRemoved(gridPosition, status);
        }

        public int Id
        {
            get
            {
                return id;
            }
        }

        public string UnitName
        {
            get
            {
                return unitName;
            }
        }

        public Sprite HeadSprite
        {
            get
            {
                return headSpriteRenderer.sprite;
            }
        }

        public UnitType UnitType
        {
            get
            {
                return unitType;
            }
        }

        public void PlayShining()
        {
            animator.Play("Shining", 0, 0f);
        }

        public virtual void PlayAddon1(bool appear)
        {
            if (hasAddon1)
            {
                if (appear)
                    animator.Play("ThugLifeAppearing", 1, 0f);
                else
                    animator.Play("ThugLifeDisappearing", 1, 0f);
            }
        }

        public virtual void PlayAddon2(bool appear)
        {
            if (hasAddon2)
            {
                if (appear)
                    animator.Play("NecklaceAppearing", 2, 0f);
                else
                    animator.Play("NecklaceDisappearing", 2, 0f);
            }
        }

        public virtual void PlayAddon3(bool appear)
        {
            // Unlike add-ons 1 and 2, this one plays without checking a flag and sets hasAddon3
            // itself, so Ghost can later see whether the crown was on.
            if (appear)
            {
                animator.Play("CrownAppearing", 3, 0f);
                hasAddon3 = true;
            }
            else
            {
                animator.Play("CrownDisappearing", 3, 0f);
                hasAddon3 = false;
            }
                
        }

        public virtual void Initialize(int id, string name, GridPosition startPosition, UnitDirection startDirection)
        {
            // gridPosition must be set before StartPosition, which derives nextGridPosition from
            // it.
            gridPosition = startPosition;
            this.id = id;
            unitName = name;

            StartPosition(startDirection);

            // The name label is taken from the first child, so the prefab must keep it there.
            nameText = transform.GetChild(0).GetComponent<TextMesh>();
            nameText.text = unitName;

            divider = 5;
            killCount = 0;
            transform.position = GridManager.instance.GetGridPosition(gridPosition.X, gridPosition.Y);
            // The target equals the current position, so Player's first arrival check fires at
            // once and starts the first step.
            nextTranformPosition = transform.position;

            hasAddon3 = false;
            
            // Resets all four layers: the body layer, then add-on layers 1 to 3.
            animator.Play("Idle", 0, 0f);
            animator.Play("Idle", 1, 0f);
            animator.Play("Idle", 2, 0f);
            animator.Play("Idle", 3, 0f);
        }

        protected void ChooseDirection(int directionVal)
        {
            NextPosition((UnitDirection)directionVal);
        }

        protected void ChooseDirection(UnitDirection direction)
        {
            NextPosition(direction);
        }

        protected void NextPosition(UnitDirection direction)
        {
            // A request for the reverse of previousDirection is ignored and leaves the staged step
            // unchanged. Checking the committed heading rather than the staged one stops a quick
            // pair of turns from reversing within one step. Up adds 1 to the first GridPosition
            // component, and Right adds 1 to the second.
            if (direction == UnitDirection.Left && previousDirection != UnitDirection.Right)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.left / divider;
                nextGridPosition = gridPosition + new GridPosition(0, -1);
            }
            else if (direction == UnitDirection.Right && previousDirection != UnitDirection.Left)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.right / divider;
                nextGridPosition = gridPosition + new GridPosition(0, 1);
            }
            else if (direction == UnitDirection.Up && previousDirection != UnitDirection.Down)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.up / divider;
                nextGridPosition = gridPosition + new GridPosition(1, 0);
            }
            else if (direction == UnitDirection.Down && previousDirection != UnitDirection.Up)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.down / divider;
                nextGridPosition = gridPosition + new GridPosition(-1, 0);
            }
        }

        protected void StartPosition(UnitDirection direction)
        {
            // Sets the committed heading first, then applies the start direction without the
            // reverse check.
            previousDirection = direction;

            if (direction == UnitDirection.Left)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.left / divider;
                nextGridPosition = gridPosition + new GridPosition(0, -1);
            }
            else if (direction == UnitDirection.Right)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.right / divider;
                nextGridPosition = gridPosition + new GridPosition(0, 1);
            }
            else if (direction == UnitDirection.Up)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.up / divider;
                nextGridPosition = gridPosition + new GridPosition(1, 0);
            }
            else if (direction == UnitDirection.Down)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.down / divider;
                nextGridPosition = gridPosition + new GridPosition(-1, 0);
            }
        }
    }
}
