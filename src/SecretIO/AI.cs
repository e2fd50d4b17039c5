/*
 * Drives a computer-controlled unit on the shared grid: Initialize rolls its look, ranges and
 * temperament, then Update makes decisions once each time the sprite reaches the cell it was
 * moving toward. On each arrival the unit may switch to chasing a nearby player trail cell found
 * by CheckAround. It heads for a random cell of its own base once it reaches its target, and picks
 * a fresh outward target through ChooseTargetPosition once it is back on that base. Every step
 * writes statuses into the GridManager cells, and GetNextDirection later reads them so the unit
 * avoids cells whose status modulo 200 equals its own id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SecretIO
{
    /// <summary>
    /// Unit for a computer opponent; its state lives in the fields below and is rebuilt on every
    /// Initialize.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class AI : Unit
    {
        /// <summary>
        /// Cell the unit is currently steering toward; it can be an outward target, an enemy trail
        /// cell or a base point.
        /// </summary>
        public GridPosition targetPosition = new GridPosition(0, 0);
        /// <summary>
        /// Serves both as the diagonal size of new outward targets and as the radius within which
        /// an enemy may be chased.
        /// </summary>
        int targetRange;
        /// <summary>
        /// Custom skin slot held by this unit, or -1 when none is held.
        /// </summary>
        private int customSkinIndex = -1;

        /// <summary>
        /// Reused buffer for GetRandomPlayerBasePoint, cleared on each call.
        /// </summary>
        List<GridPosition> basePointPositions = new List<GridPosition>();

        /// <summary>
        /// Percent chance per step of moving in a random direction instead of toward the target.
        /// </summary>
        int stupidity;
        /// <summary>
        /// Radius of the square rings scanned by CheckAround.
        /// </summary>
        int actionRange;

        /// <summary>
        /// What the current targetPosition means, which decides how a found enemy's distance is
        /// measured in Update.
        /// </summary>
        enum TargetType
        {
            Enemy, Base, OutOfBase
        }

        TargetType locked;
        /// <summary>
        /// Base cell the unit returns to; Update compares it with gridPosition to detect arrival
        /// home.
        /// </summary>
        public GridPosition returnPosition;

        bool isAggressive;

        public override void Initialize(int id, string name, GridPosition startPosition, UnitDirection startDirection)
        {

            base.Initialize(id, name, startPosition, startDirection);

            // On a repeat Initialize the previously held custom skin index is handed back to
            // SkinHandler before a new one is drawn.
            if (this.customSkinIndex > -1)
            {
                SkinHandler.instance.PushBackCustomSkinIndex(this.customSkinIndex);
            }

            this.targetPosition = new GridPosition(0, 0);
            this.unitType = UnitType.AI;

            // random lies in 0..249, because the int overload of Random.Range excludes its upper
            // bound, and it feeds both addons and the skin choice; hasAddon2 needs 247..249, three
            // chances in 250.
            int random = Random.Range(0, 250);
            hasAddon2 = ((random) > 246 ? true : false);

            Sprite headSkin;

            // Random.Range(0, 3) yields 0, 1 or 2, so only 2 passes and a custom skin is tried one
            // time in three.
            if (Random.Range(0, 3) > 1)
            {
                // In this branch addon1 needs 241..249, much rarer than the 151..249 of the other
                // branch.
                hasAddon1 = (random > 240 ? true : false);
                customSkinIndex = SkinHandler.instance.GetRandomCustomSkinIndex();

                // A result of -1 means no custom skin was obtained, so the regular random skin is
                // used instead.
                if (customSkinIndex > -1)
                {
                    headSkin = SkinHandler.instance.CustomSkinsForAI[customSkinIndex];
                }
                else
                {
                    // Values 150..249 are shifted down by 100, so GetRandomSkin always receives
                    // 0..149; for example, random 200 passes 100.
                    headSkin = SkinHandler.instance.GetRandomSkin(random >= 150 ? random - 100 : random);
                }
            }
            else
            {
                hasAddon1 = (random > 150 ? true : false);
                customSkinIndex = -1;
                headSkin = SkinHandler.instance.GetRandomSkin(random >= 150 ? random - 100 : random);
            }

            headSpriteRenderer.sprite = headSkin;

            // Only the default body sprite is tinted with the per-id color; every other skin keeps
            // its own colors under white.
            if (headSpriteRenderer.sprite.name.Contains("body_default"))
            {
                headSpriteRenderer.color = Values.instance.GetColor(id);
            }
            else
            {
                headSpriteRenderer.color = Color.white;
            }

            if (hasAddon1)
            {
                PlayAddon1(true);
            }
            if (hasAddon2)
            {
                PlayAddon2(true);
            }
            // Both ranges are drawn from [Min, Max); targetRange is drawn again inside
            // ChooseTargetPosition right after.
            targetRange = Random.Range(Values.instance.MinTargetRange, Values.instance.MaxTargetRange);
            // With stupidity 0 the random-direction branch in Update never fires.
            stupidity = 0;
            actionRange = Random.Range(Values.instance.MinActionRange, Values.instance.MaxActionRange);

            // ChooseTargetPosition uses gridPosition, so it depends on base.Initialize having set
            // the start position first.
            ChooseTargetPosition();
            // OutOfBase makes Update measure a found enemy's distance from the unit's current
            // cell.
            locked = TargetType.OutOfBase;

            nameText.characterSize = 0.05f;

            // 0..4 out of 0..9, so about half the units chase enemies.
            isAggressive = Random.Range(0, 10) < 5;
        }

        void Update()
        {
            // MoveTowards lands exactly on the target position, so this block runs once per cell,
            // on the frame the unit arrives.
            if (transform.position == nextTranformPosition)
            {
                GridPosition enemyPos;
                // A unit already chasing an enemy does not retarget; CheckAround runs before
                // isAggressive is tested, so the scan happens for passive units too.
                if (locked != TargetType.Enemy && CheckAround(out enemyPos) && isAggressive)
                {
                    if (locked == TargetType.Base)
                    {
                        // While heading home, distance is measured from the base point, so the
                        // unit only diverts for enemies near its base.
                        int enemyDist = GridPosition.Distance(returnPosition, enemyPos);

                        // Example: returnPosition (10,10), enemy at (13,12) and targetRange 8 give
                        // a chase if GridPosition.Distance returns at most 8.
                        if (enemyDist <= targetRange)//custom range for can eliminate lockdown
                        {
                            targetPosition = enemyPos;
                            locked = TargetType.Enemy;
                        }
                    }
                    else if (locked == TargetType.OutOfBase)
                    {
                        int enemyDist = GridPosition.Distance(gridPosition, enemyPos);
                        if (enemyDist <= targetRange)//custom range for can eliminate lockdown
                        {
                            targetPosition = enemyPos;
                            locked = TargetType.Enemy;
                        }
                    }
                }

                // Arriving at the return point: if that cell still carries this unit's base
                // status, the unit sets out again; otherwise the point was lost and another base
                // point is chosen.
                if (gridPosition.Equals(returnPosition))
                {
                    if (GridManager.instance.GridCells[gridPosition.X][gridPosition.Y].CellStatus == (int)CellStatus.Base + id)
                    {
                        ChooseTargetPosition();
                        locked = TargetType.OutOfBase;
                    }
                    else
                    {
                        returnPosition = GetRandomPlayerBasePoint();
                        targetPosition = returnPosition;
                        locked = TargetType.Base;
                    }
                }
                else if (gridPosition.Equals(targetPosition))
                {
                    returnPosition = GetRandomPlayerBasePoint();
                    targetPosition = returnPosition;
                    locked = TargetType.Base;
                }
                // Random.Range(0, 100) yields 0..99, so stupidity works as a percentage and 0
                // disables it.
                if (Random.Range(0, 100) < stupidity)
                {
                    ChooseDirection((UnitDirection)Random.Range(0, 4));
                }
                else
                {
                    ChooseDirection(GetNextDirection(targetPosition));
                }
                // The cell being left loses this unit's occupied status and becomes its Area
                // status, which IsNotOwnTrail and CheckEnemy later read.
                previousDirection = nextDirection;
                RemovePreviousStatus(gridPosition, (int)CellStatus.StatusWithBase + this.id);
                ChangeUnitStatus(gridPosition, (int)CellStatus.Area + id);
                ChooseDirection(nextDirection);

                // The world-space goal advances one step; the new grid cell is stamped as occupied
                // before gridPosition moves onto it.
                nextTranformPosition += nextTransformPositionDistance;
                ChangeUnitStatus(nextGridPosition, (int)CellStatus.StatusWithBase + this.id);
                gridPosition = nextGridPosition;

            }
            // Runs every frame, so movement continues between decision points.
            transform.position = Vector3.MoveTowards(transform.position, nextTranformPosition, Time.deltaTime * Values.instance.PlayerSpeed);
        }

        /// <summary>
        /// Picks an outward target diagonally offset from the current cell: MinTargetRange along Y
        /// and targetRange minus MinTargetRange along X. For example, with MinTargetRange 5, a
        /// drawn targetRange 8 and the unit at (20,20), direction 1 gives (23,15). A candidate is
        /// accepted only if it passes that direction's bounds check and its cell is Free.
        /// </summary>
        void ChooseTargetPosition()
        {
            int generalOffset;
            int counter = 0;

            int diffX;
            int diffY;

            // At most 20 attempts; if none succeeds, targetPosition keeps the last candidate
            // written even if it is not Free, or stays unchanged if no direction passed its bounds
            // check.
            do
            {
                // Redrawing here also changes the chase radius that Update uses.
                targetRange = Random.Range(Values.instance.MinTargetRange, Values.instance.MaxTargetRange);

                int direction = Random.Range(0, 4);

                generalOffset = Values.instance.MinTargetRange;
                if (direction == 0 && (gridPosition.X - (targetRange - generalOffset)) > 1 && (gridPosition.Y - generalOffset) > 0)
                {
                    diffX = targetRange - generalOffset;
                    diffY = generalOffset;
                    targetPosition.X = gridPosition.X - diffX;
                    targetPosition.Y = gridPosition.Y - diffY;

                    if (GridManager.instance.GridCells[targetPosition.X][targetPosition.Y].CellStatus == (int)CellStatus.Free)
                    {
                        break;
                    }
                }
                else if (direction == 1 && (gridPosition.X + (targetRange - generalOffset) < Values.instance.AreaSize - 1) && (gridPosition.Y - generalOffset) > 1)
                {
                    diffX = targetRange - generalOffset;
                    diffY = generalOffset;
                    targetPosition.X = gridPosition.X + diffX;
                    targetPosition.Y = gridPosition.Y - diffY;

                    if (GridManager.instance.GridCells[targetPosition.X][targetPosition.Y].CellStatus == (int)CellStatus.Free)
                    {
                        break;
                    }
                }
                else if (direction == 2 && (gridPosition.X + (targetRange - generalOffset) < Values.instance.AreaSize - 1) && (gridPosition.Y + generalOffset) < Values.instance.AreaSize - 1)
                {
                    diffX = targetRange - generalOffset;
                    diffY = generalOffset;
                    targetPosition.X = gridPosition.X + diffX;
                    targetPosition.Y = gridPosition.Y + diffY;
                    if (GridManager.instance.GridCells[targetPosition.X][targetPosition.Y].CellStatus == (int)CellStatus.Free)
                    {
                        break;
                    }
                }
                else if (direction == 3 && (gridPosition.X - (targetRange - generalOffset)) > 1 && (gridPosition.Y + generalOffset) < Values.instance.AreaSize - 1)
                {
                    diffX = targetRange - generalOffset;
                    diffY = generalOffset;
                    targetPosition.X = gridPosition.X - diffX;
                    targetPosition.Y = gridPosition.Y + diffY;
                    if (GridManager.instance.GridCells[targetPosition.X][targetPosition.Y].CellStatus == (int)CellStatus.Free)
                    {
                        break;
                    }
                }

                ++counter;
            }
            while (counter < 20);

        }

        /// <summary>
        /// Chooses one step toward targetPosition by filling a distance for each neighbour and a
        /// preference order that depends on the signs of xd and yd. Y moves (Right is +Y, Left is
        /// -Y) come first whenever yd is not zero, and X moves (Up is +X, Down is -X) come first
        /// when only X differs. A neighbour outside the border or on this unit's own trail gets
        /// int.MaxValue, so the final loop skips it.
        /// </summary>
        UnitDirection GetNextDirection(GridPosition targetPosition)
        {
            int[] distances = new int[4];
            List<int> enumIndexes = new List<int>();
            int xd = targetPosition.X - gridPosition.X;
            int yd = targetPosition.Y - gridPosition.Y;
            GridPosition tmpGridPosition;

            int result = 0;

            // Example: unit at (10,10) and target at (7,14) give xd -3 and yd 4, so Right to
            // (10,11) is tried first, then Down, Up and Left.
            if (xd < 0 && yd > 0)
            {
                tmpGridPosition = gridPosition + new GridPosition(0, 1);
                distances[(int)UnitDirection.Right] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(-1, 0);
                distances[(int)UnitDirection.Down] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(1, 0);
                distances[(int)UnitDirection.Up] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(0, -1);
                distances[(int)UnitDirection.Left] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                enumIndexes.Add((int)UnitDirection.Right);
                enumIndexes.Add((int)UnitDirection.Down);
                enumIndexes.Add((int)UnitDirection.Up);
                enumIndexes.Add((int)UnitDirection.Left);
            }
            else if (xd >= 0 && yd > 0)
            {
                tmpGridPosition = gridPosition + new GridPosition(0, 1);
                distances[(int)UnitDirection.Right] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(1, 0);
                distances[(int)UnitDirection.Up] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(-1, 0);
                distances[(int)UnitDirection.Down] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(0, -1);
                distances[(int)UnitDirection.Left] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                enumIndexes.Add((int)UnitDirection.Right);
                enumIndexes.Add((int)UnitDirection.Up);
                enumIndexes.Add((int)UnitDirection.Down);
                enumIndexes.Add((int)UnitDirection.Left);
            }
            else if (xd >= 0 && yd < 0)
            {
                tmpGridPosition = gridPosition + new GridPosition(0, -1);
                distances[(int)UnitDirection.Left] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(1, 0);
                distances[(int)UnitDirection.Up] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(-1, 0);
                distances[(int)UnitDirection.Down] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(0, 1);
                distances[(int)UnitDirection.Right] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                enumIndexes.Add((int)UnitDirection.Left);
                enumIndexes.Add((int)UnitDirection.Up);
                enumIndexes.Add((int)UnitDirection.Down);
                enumIndexes.Add((int)UnitDirection.Right);
            }
            else if (xd < 0 && yd < 0)
            {
                tmpGridPosition = gridPosition + new GridPosition(0, -1);
                distances[(int)UnitDirection.Left] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(-1, 0);
                distances[(int)UnitDirection.Down] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(1, 0);
                distances[(int)UnitDirection.Up] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(0, 1);
                distances[(int)UnitDirection.Right] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                enumIndexes.Add((int)UnitDirection.Left);
                enumIndexes.Add((int)UnitDirection.Down);
                enumIndexes.Add((int)UnitDirection.Up);
                enumIndexes.Add((int)UnitDirection.Right);
            }
            else if (xd < 0 && yd == 0)
            {
                tmpGridPosition = gridPosition + new GridPosition(-1, 0);
                distances[(int)UnitDirection.Down] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(0, 1);
                distances[(int)UnitDirection.Right] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(0, -1);
                distances[(int)UnitDirection.Left] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(1, 0);
                distances[(int)UnitDirection.Up] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                enumIndexes.Add((int)UnitDirection.Down);
                enumIndexes.Add((int)UnitDirection.Right);
                enumIndexes.Add((int)UnitDirection.Left);
                enumIndexes.Add((int)UnitDirection.Up);
            }
            else if (xd > 0 && yd == 0)
            {
                tmpGridPosition = gridPosition + new GridPosition(1, 0);
                distances[(int)UnitDirection.Up] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(0, 1);
                distances[(int)UnitDirection.Right] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(0, -1);
                distances[(int)UnitDirection.Left] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                tmpGridPosition = gridPosition + new GridPosition(-1, 0);
                distances[(int)UnitDirection.Down] = (IsCellInsideBorder(tmpGridPosition)) && (IsNotOwnTrail(tmpGridPosition)) ? GridPosition.Distance(tmpGridPosition, targetPosition) : int.MaxValue;

                enumIndexes.Add((int)UnitDirection.Up);
                enumIndexes.Add((int)UnitDirection.Right);
                enumIndexes.Add((int)UnitDirection.Left);
                enumIndexes.Add((int)UnitDirection.Down);
            }


            // This returns the first passable direction in preference order, not the one with the
            // smallest distance. If every neighbour is blocked, or the unit is already on the
            // target (no branch matches), result stays 0, which is UnitDirection.Up.
            int minVal = int.MaxValue;

            for (int i = 0; i < enumIndexes.Count; i++)
            {
                if (distances[enumIndexes[i]] < minVal)
                {
                    result = enumIndexes[i];
                    break;
                }
            }

            return (UnitDirection)result;
        }

        private bool IsCellInsideBorder(GridPosition pos)
        {
            return IsCellInsideBorder(pos.X, pos.Y);
        }

        /// <summary>
        /// Valid cells run from 1 to AreaSize - 2 on both axes, so the outermost ring is excluded;
        /// with AreaSize 50 that is 1..48. This check also keeps the array reads in CheckEnemy and
        /// GetNextDirection within bounds.
        /// </summary>
        private bool IsCellInsideBorder(int x, int y)
        {
            return x >= 1 && y >= 1 && x < Values.instance.AreaSize - 1 && y < Values.instance.AreaSize - 1;
        }

        /// <summary>
        /// A cell whose status modulo 200 equals this id counts as the unit's own and is treated as
        /// blocked.
        /// </summary>
        private bool IsNotOwnTrail(GridPosition pos)
        {
            return !(GridManager.instance.GridCells[pos.X][pos.Y].CellStatus % 200 == this.id);
        }

        /// <summary>
        /// Scans all AreaSize × AreaSize cells for statuses in [Base, Area) whose value modulo 100
        /// equals this id, and returns one of them at random.
        /// </summary>
        public GridPosition GetRandomPlayerBasePoint()
        {
            GridCell[][] gridCells = GridManager.instance.GridCells;

            basePointPositions.Clear();

            int areaSize = Values.instance.AreaSize;
            for (int i = 0; i < areaSize; i++)
            {
                for (int j = 0; j < areaSize; j++)
                {
                    GridCell tmpGridCell = gridCells[i][j];
                    if (tmpGridCell.CellStatus >= (int)CellStatus.Base && tmpGridCell.CellStatus < (int)CellStatus.Area)
                    {
                        if (tmpGridCell.CellStatus % 100 == this.id)
                        {
                            basePointPositions.Add(tmpGridCell.position);
                        }
                    }
                }
            }

            // Random.Range(0, Count) excludes Count, so any collected index can be returned.
            if (basePointPositions.Count > 0)
            {
                return basePointPositions[Random.Range(0, basePointPositions.Count)];
            }
            else
            {
                // No base cells are left, so the id is put at the front of DeathList; the (0,0)
                // returned lies on the outer ring that IsCellInsideBorder rejects.
                GridManager.instance.DeathList.Insert(0, this.id);//mark you as dead for GridManager whoWin function
                return new GridPosition(0, 0);
            }
        }

        /// <summary>
        /// Scans square rings of radius 1..actionRange around gridPosition, nearest ring first, and
        /// returns the first enemy trail cell found. Each ring visits 8 × i cells: the four loops
        /// walk the top row, the right column, the bottom row and the left column without
        /// revisiting corners.
        /// </summary>
        bool CheckAround(out GridPosition pos)
        {
            GridCell[][] gridCells = GridManager.instance.GridCells;

            for (int i = 1; i <= actionRange; i++)
            {
                // Each ring starts at its corner, offset by -i on both axes; the first loop adds
                // nothing on j == 0, so that corner is checked too.
                GridPosition movingPos = gridPosition - new GridPosition(i, i);

                // Example for i = 1 at (5,5): (4,4), (4,5), (4,6), (5,6), (6,6), (6,5), (6,4) and
                // (5,4), eight cells in total.
                for (int j = 0; j < 2 * i + 1; ++j)
                {
                    movingPos = movingPos + new GridPosition(0, j == 0 ? 0 : 1);//right
                    if (CheckEnemy(gridCells, movingPos, out pos))
                    {
                        return true;
                    }
                }

                for (int j = 0; j < 2 * i; ++j)
                {
                    movingPos = movingPos + new GridPosition(1, 0);//down
                    if (CheckEnemy(gridCells, movingPos, out pos))
                    {
                        return true;
                    }
                }

                for (int j = 0; j < 2 * i; ++j)
                {
                    movingPos = movingPos + new GridPosition(0, -1);//left
                    if (CheckEnemy(gridCells, movingPos, out pos))
                    {
                        return true;
                    }
                }

                for (int j = 0; j < 2 * i - 1; ++j)
                {
                    movingPos = movingPos + new GridPosition(-1, 0);//up
                    if (CheckEnemy(gridCells, movingPos, out pos))
                    {
                        return true;
                    }
                }
            }

            // (-1,-1) is returned when no ring holds a match, and callers must check the bool
            // first.
            pos = new GridPosition(-1, -1);
            return false;
        }


        /// <summary>
        /// Tests one cell, skipping positions outside the border so that rings reaching past the
        /// grid edge are read safely.
        /// </summary>
        bool CheckEnemy(GridCell[][] gridCells, GridPosition movingPos, out GridPosition pos)
        {
            if (IsCellInsideBorder(movingPos.X, movingPos.Y))
            {
                GridCell checkCell = gridCells[movingPos.X][movingPos.Y];

                // Only cells in the [Area, StatusWithBase) range whose owner, taken modulo 200, is
                // Values.instance.playerId count; trails of other AI units are ignored.
                if (checkCell.CellStatus >= (int)CellStatus.Area && checkCell.CellStatus < (int)CellStatus.StatusWithBase && checkCell.CellStatus % 200 != this.id && checkCell.CellStatus % 200 == Values.instance.playerId)
                {
                    pos = movingPos;
                    return true;
                }
            }

            pos = new GridPosition(-1, -1);
            return false;
        }
    }
}
