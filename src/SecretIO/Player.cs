/*
 * Drives the player-controlled unit. It turns UI button, D-pad, swipe and arrow-key input into
 * direction requests and advances the unit one step at a time. A request only stages the next step
 * through the base class's ChooseDirection, so a turn takes effect when the unit reaches its
 * current target. On arrival, Update commits the direction, reports cell status changes through
 * the base class events and moves the target one step further.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace SecretIO
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class Player : Unit
    {
        public KeyCode up = KeyCode.W;
        public KeyCode down = KeyCode.S;
        public KeyCode left = KeyCode.A;
        public KeyCode right = KeyCode.D;

        private void OnEnable()
        {
            UIEventManager.OnDirectionButtonClick += DirectionHandler;

            // Which input events are joined depends on ControllerType at enable time. OnDisable
            // reads it again, so it leaves the same handlers only if the type has not changed in
            // between.
            if (Values.instance.ControllerType == ControllerType.DPadLeft || Values.instance.ControllerType == ControllerType.DPadRight)
                JoystickDPad.OnDPadDirectionChanged += JoystickDPad_OnDPadDirectionChanged;

            if (Values.instance.ControllerType == ControllerType.Swipe)
                SwipeManager.OnSwipeDetected += SwipeManager_OnSwipeDetected;
        }

        private void OnDisable()
        {
            UIEventManager.OnDirectionButtonClick -= DirectionHandler;

            if (Values.instance.ControllerType == ControllerType.DPadLeft || Values.instance.ControllerType == ControllerType.DPadRight)
                JoystickDPad.OnDPadDirectionChanged -= JoystickDPad_OnDPadDirectionChanged;

            if (Values.instance.ControllerType == ControllerType.Swipe)
                SwipeManager.OnSwipeDetected -= SwipeManager_OnSwipeDetected;
        }

        void JoystickDPad_OnDPadDirectionChanged(DPadDirection direction)
        {
            // None is ignored, so releasing the pad keeps the current heading. Other values pass
            // through by their numeric value.
            if (direction != DPadDirection.None)
                ChooseDirection((int)direction);
        }


        private void DirectionHandler(int direction)
        {
            // Values 0 to 3 are taken directly as UnitDirection values.
            if (direction == 0 || direction == 1 || direction == 2 || direction == 3)
            {
                ChooseDirection(direction);
            }
            else if (direction == 4)
            {
                // These are two staged requests, and the second overrides the first where it is
                // allowed. Because a reverse of previousDirection is refused, a heading of Up
                // yields Right, Right yields Up, Down yields Right and Left yields Up.
                if (previousDirection != UnitDirection.Up)
                {
                    ChooseDirection(UnitDirection.Up);
                }
                if (previousDirection != UnitDirection.Right)
                {
                    ChooseDirection(UnitDirection.Right);
                }
            }
            else if (direction == 5)
            {
                // By the same rule, Down yields Left, Left yields Down, Up yields Left and Right
                // yields Down.
                if (previousDirection != UnitDirection.Down)
                {
                    ChooseDirection(UnitDirection.Down);
                }
                if (previousDirection != UnitDirection.Left)
                {
                    ChooseDirection(UnitDirection.Left);
                }
            }
        }

        private void SwipeManager_OnSwipeDetected(Swipe swipeDirection)
        {
            switch (swipeDirection)
            {
                case Swipe.Up:
                    ChooseDirection(UnitDirection.Up);
                    break;
                case Swipe.Right:
                    ChooseDirection(UnitDirection.Right);
                    break;
                case Swipe.Down:
                    ChooseDirection(UnitDirection.Down);
                    break;
                case Swipe.Left:
                    ChooseDirection(UnitDirection.Left);
                    break;
            }
        }

        public override void Initialize(int id, string name, GridPosition startPosition, UnitDirection startDirection)
        {
            base.Initialize(id, name, startPosition, startDirection);
            unitType = UnitType.Player;


            // An add-on counts as worn when its selected name is not empty.
            hasAddon1 = !string.IsNullOrEmpty(SkinHandler.instance.SelectedAddonOne);
            hasAddon2 = !string.IsNullOrEmpty(SkinHandler.instance.SelectedAddonTwo);

            Sprite bodySprite = SkinHandler.instance.GetPlayerSkin();

            headSpriteRenderer.sprite = bodySprite;
            // Only the default body is tinted with the id's color; other skins reset to white.
            if (headSpriteRenderer.sprite.name.Contains("body_default"))
                headSpriteRenderer.color = Values.instance.GetColor(id);
            else
                headSpriteRenderer.color = Color.white;

            if (hasAddon1)
                PlayAddon1(true);
            if (hasAddon2)
                PlayAddon2(true);

            Camera.main.GetComponent<FollowingCamera>().SetTarget(transform);
            nameText.characterSize = 0.06f;
        }

        private void Update()
        {

            if (Input.GetKeyDown(KeyCode.LeftArrow)) JoystickDPad_OnDPadDirectionChanged(DPadDirection.Left);
            else if (Input.GetKeyDown(KeyCode.RightArrow)) JoystickDPad_OnDPadDirectionChanged(DPadDirection.Right);
            else if (Input.GetKeyDown(KeyCode.UpArrow)) JoystickDPad_OnDPadDirectionChanged(DPadDirection.Up);
            else if (Input.GetKeyDown(KeyCode.DownArrow)) JoystickDPad_OnDPadDirectionChanged(DPadDirection.Down);

            // MoveTowards lands exactly on the target, so equality marks arrival. The reached cell
            // loses its status-with-base and is marked as area, both offset by id. ChooseDirection
            // then re-derives nextGridPosition from that cell. The target moves one step, and the
            // next cell is marked before gridPosition moves to it.
            if (transform.position == nextTranformPosition)
            {
                previousDirection = nextDirection;
                RemovePreviousStatus(gridPosition, (int)CellStatus.StatusWithBase + id);
                ChangeUnitStatus(gridPosition, (int)CellStatus.Area + id);
                ChooseDirection(nextDirection);
                nextTranformPosition += nextTransformPositionDistance;
                ChangeUnitStatus(nextGridPosition, (int)CellStatus.StatusWithBase + id);
                gridPosition = nextGridPosition;
            }

            // With divider 5 a step is 0.2 units, so a PlayerSpeed of 1 gives five steps per
            // second.
            transform.position = Vector3.MoveTowards(transform.position, nextTranformPosition, Time.deltaTime * Values.instance.PlayerSpeed);
        }
    }
}
