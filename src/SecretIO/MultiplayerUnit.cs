/*
 * Drives one player avatar: it shows the skin and addons, turns and steps on the grid, and smooths
 * its transform toward the target cell. Positions arrive from the server through SetDirection, and
 * between messages Update predicts the next cell with Move, so avatars keep moving. While enabled,
 * the local player's avatar also listens to WebSocketCommunication.OnTurn and runs a clock
 * coroutine that advances Values.instance.ClockTime. Initialize must run before the GameObject is
 * activated, because OnEnable calls Visualize, which reads imageData and skinInfo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SecretIO
{
    public class MultiplayerUnit : MonoBehaviour
    {
        public int id;
        public TextMesh nameText;
        public string imageData;
        public SpriteRenderer image;
        /// <summary>
        /// previousDirection is the direction of the last committed step; SetNextDirection checks
        /// reversals against it.
        /// </summary>
        public UnitDirection previousDirection;
        public UnitDirection currentDirection;
        public UnitDirection nextDirection;
        /// <summary>
        /// previousGridPosition lets SetDirection ignore a server position the avatar has just
        /// left.
        /// </summary>
        public GridPosition previousGridPosition;
        public GridPosition gridPosition;
        public GridPosition nextGridPosition;

        protected Vector3 nextTransformPosition;
        protected string[] skinInfo;
        protected float cellSize = 0.2f;

        public Animator animator;

        [HideInInspector]
        public bool hasAddon1, hasAddon2, hasAddon3;

        protected UnitType unitType;

        /// <summary>
        /// Set by the first accepted server position and cleared on disable; Update moves nothing
        /// while it is false.
        /// </summary>
        bool playing;
        bool moving;

        /// <summary>
        /// Real time of the last accepted server position; the local avatar stops predicting 3
        /// seconds after it.
        /// </summary>
        float lastMessageTime;

        float distance;

        public virtual void Initialize(PlayerInfo playerInfo)
        {
            id = playerInfo.id;
            nameText.text = playerInfo.name;
            imageData = playerInfo.imageData;
            skinInfo = playerInfo.skinInfo;
            unitType = UnitType.Player;

            // Only the local player's avatar runs the clock.
            if (id == Values.instance.playerId)
            {
                StartCoroutine(IncreaseClock());
            }
        }

        public void PlayShining()
        {
            animator.Play("Shining", 0, 0);
        }

        /// <summary>
        /// Animator layer 1 shows addon 1 and layer 2 shows addon 2; both methods do nothing when
        /// the unit lacks that addon.
        /// </summary>
        public virtual void PlayAddon1(bool appear)
        {
            if (hasAddon1)
            {
                if (appear)
                {
                    animator.Play("ThugLifeAppearing", 1, 0);
                }
                else
                {
                    animator.Play("ThugLifeDisappearing", 1, 0);
                }
            }
        }

        public virtual void PlayAddon2(bool appear)
        {
            if (hasAddon2)
            {
                if (appear)
                {
                    animator.Play("NecklaceAppearing", 2, 0);
                }
                else
                {
                    animator.Play("NecklaceDisappearing", 2, 0);
                }
            }
        }

        /// <summary>
        /// Unlike the other addons, the crown plays whatever the flags say, and it sets hasAddon3
        /// to match.
        /// </summary>
        public virtual void PlayAddon3(bool appear)
        {
            if (appear)
            {
                animator.Play("CrownAppearing", 3, 0);
                hasAddon3 = true;
            }
            else
            {
                animator.Play("CrownDisappearing", 3, 0);
                hasAddon3 = false;
            }
        }

        public void OnEnable()
        {
            Visualize();
            if (id == Values.instance.playerId)
            {
                WebSocketCommunication.OnTurn += WebSocketCommunication_OnTurn;
            }
        }

        public void OnDisable()
        {
            // Turning playing off freezes the avatar until SetDirection receives a new position.
            playing = false;
            if (id == Values.instance.playerId)
            {
                WebSocketCommunication.OnTurn -= WebSocketCommunication_OnTurn;
                // Also stops the clock coroutine started in Initialize.
                StopAllCoroutines();
            }
        }

        private void WebSocketCommunication_OnTurn(UnitDirection direction)
        {
            SetNextDirection(direction);
        }

        void JoystickDPad_OnDPadDirectionChanged(DPadDirection direction)
        {
            // None is ignored so that releasing the pad keeps the current heading; other values
            // are cast directly to UnitDirection.
            if (direction != DPadDirection.None)
            {
                SetNextDirection((UnitDirection)direction);
            }
        }

        void SwipeManager_OnSwipeDetected(Swipe swipeDirection)
        {
            switch (swipeDirection)
            {
                case Swipe.Up:
                    JoystickDPad_OnDPadDirectionChanged(DPadDirection.Up);
                    break;
                case Swipe.Right:
                    JoystickDPad_OnDPadDirectionChanged(DPadDirection.Right);
                    break;
                case Swipe.Down:
                    JoystickDPad_OnDPadDirectionChanged(DPadDirection.Down);
                    break;
                case Swipe.Left:
                    JoystickDPad_OnDPadDirectionChanged(DPadDirection.Left);
                    break;
                default:
                    break;
            }
        }

        public void Visualize()
        {
            // The previous sprite is destroyed so that re-enabling an avatar does not leave its
            // old sprite behind.
            if (image.sprite != null)
            {
                DestroyImmediate(image.sprite, true);
            }

            // LoadImage replaces the 2x2 placeholder with the decoded image size; imageData must
            // be valid base64, or FromBase64String throws.
            Texture2D t2d = new Texture2D(2, 2);
            t2d.LoadImage(System.Convert.FromBase64String(imageData));
            t2d.name = skinInfo[0];
            image.sprite = Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), Vector2.one * 0.5f);
            image.sprite.name = skinInfo[0];

            // Only the default body is tinted with the player's color; other skins keep their own
            // colors.
            if (skinInfo[0].Contains("body_default"))
            {
                image.color = Values.instance.GetColor(id);
            }
            else
            {
                image.color = Color.white;
            }

            // All four animator layers are reset to Idle, so addons from an earlier use of this
            // pooled unit are cleared before the flags are read again.
            animator.Play("Idle", 0, 0);
            animator.Play("Idle", 1, 0);
            animator.Play("Idle", 2, 0);
            animator.Play("Idle", 3, 0);

            // skinInfo needs at least four entries; an empty entry at index 1 to 3 means that
            // addon is absent.
            hasAddon1 = !string.IsNullOrEmpty(skinInfo[1]);
            hasAddon2 = !string.IsNullOrEmpty(skinInfo[2]);
            hasAddon3 = !string.IsNullOrEmpty(skinInfo[3]);

            if (hasAddon1)
            {
                PlayAddon1(true);
            }
            if (hasAddon2)
            {
                PlayAddon2(true);
            }
            // CurrentLeaderIndex is zero-based and ids are one-based, so the leader at index 0 is
            // the unit with id 1.
            if (MultiplayerGridManager.instance.scoreUI.CurrentLeaderIndex + 1 == id)
            {
                PlayAddon3(true);
            }
        }

        /// <summary>
        /// Snaps the avatar to a cell without starting movement; playing stays as it was, so a
        /// fresh avatar waits for SetDirection.
        /// </summary>
        public virtual void SetStartDirection(UnitDirection dir, GridPosition pos)
        {
            gridPosition = pos;
            previousDirection = dir;
            nextDirection = dir;
            transform.position = GetPosition(gridPosition);
        }

        public virtual void SetDirection(UnitDirection nextDirection, GridPosition nextPosition)
        {
            // A turn is taken only if it differs from both the pending and the last direction, and
            // the old pending direction becomes previousDirection.
            if (this.nextDirection != nextDirection && previousDirection != nextDirection)
            {
                previousDirection = this.nextDirection;
                this.nextDirection = nextDirection;
            }
            // Repeats of the current cell or of the one just left are ignored; otherwise the
            // server position replaces the predicted one at once and becomes the transform target.
            if (!gridPosition.Equals(nextPosition) && !previousGridPosition.Equals(nextPosition))
            {
                lastMessageTime = Time.realtimeSinceStartup;
                previousGridPosition = gridPosition;
                nextGridPosition = nextPosition;
                gridPosition = nextGridPosition;
                nextTransformPosition = GetPosition(nextGridPosition);
                if (!playing)
                {
                    playing = true;
                }
            }
        }

        public virtual void SetNextDirection(UnitDirection dir)
        {
            // Direct reversals are refused: with previousDirection Right, a Left input is ignored,
            // while Up or Down is accepted.
            if (dir == UnitDirection.Left && previousDirection != UnitDirection.Right)
            {
                nextDirection = dir;
            }
            else if (dir == UnitDirection.Right && previousDirection != UnitDirection.Left)
            {
                nextDirection = dir;
            }
            else if (dir == UnitDirection.Up && previousDirection != UnitDirection.Down)
            {
                nextDirection = dir;
            }
            else if (dir == UnitDirection.Down && previousDirection != UnitDirection.Up)
            {
                nextDirection = dir;
            }
        }

        /// <summary>
        /// Up and Down change X and Left and Right change Y, so from (5, 5) Up gives (6, 5) and
        /// Left gives (5, 4).
        /// </summary>
        public virtual void SetNextPosition(UnitDirection dir)
        {
            if (dir == UnitDirection.Left)
            {
                nextGridPosition = gridPosition + new GridPosition(0, -1);
            }
            else if (dir == UnitDirection.Right)
            {
                nextGridPosition = gridPosition + new GridPosition(0, 1);
            }
            else if (dir == UnitDirection.Up)
            {
                nextGridPosition = gridPosition + new GridPosition(1, 0);
            }
            else if (dir == UnitDirection.Down)
            {
                nextGridPosition = gridPosition + new GridPosition(-1, 0);
            }
        }

        public virtual void Move()
        {
            SetNextPosition(nextDirection);
            // A step outside the border is not committed, so nextTransformPosition stays put and
            // the avatar halts at the edge while keeping its heading.
            if (MultiplayerGridManager.instance.IsCellInsideBorder(nextGridPosition.X, nextGridPosition.Y))
            {
                previousDirection = nextDirection;
                previousGridPosition = gridPosition;
                gridPosition = nextGridPosition;
                nextTransformPosition = GetPosition(nextGridPosition);
            }
        }

        public Vector3 GetPosition(GridPosition pos)
        {
            return MultiplayerGridManager.instance.GetGridPosition(pos.X, pos.Y);
        }

        public virtual void Update()
        {
            if (playing)
            {
                // Exact equality works here because MoveTowards lands exactly on the target once
                // it is within one step.
                if (transform.position.Equals(nextTransformPosition))
                {
                    // Remote avatars always predict; the local one stops 3 seconds after its last
                    // server position, so it does not run ahead of a silent server.
                    if (id != Values.instance.playerId || (id == Values.instance.playerId && Time.realtimeSinceStartup - lastMessageTime < 3))
                    {
                        Move();
                    }
                }
                // Speed depends on the gap: with a GridSize of 0.2, a gap under 0.3 moves at
                // PlayerSpeed, from 0.3 up to 1.4 at double speed, and 1.4 or more jumps straight
                // to the target.
                distance = Vector3.Distance(nextTransformPosition, transform.position);
                if (distance < Values.instance.GridSize * 1.5f)
                {
                    transform.position = Vector3.MoveTowards(transform.position, nextTransformPosition, Values.instance.PlayerSpeed * Time.deltaTime);
                }
                else if ( distance < Values.instance.GridSize * 7 && distance >= Values.instance.GridSize * 1.5f)
                {
                    transform.position = Vector3.MoveTowards(transform.position, nextTransformPosition, (Values.instance.PlayerSpeed * 2) * Time.deltaTime);
                }
                else
                {
                    transform.position = nextTransformPosition;
                }
            }
        }

        IEnumerator IncreaseClock()
        {
            while (true)
            {
                // One tick every 0.13333333 real seconds, about 7.5 per second, unaffected by
                // Time.timeScale.
                yield return new WaitForSecondsRealtime(0.13333333f);
                Values.instance.ClockTime++;
            }
        }
    }
}
