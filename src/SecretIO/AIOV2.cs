/*
 * Drives a computer-controlled grid player in Unity: each time the unit's sprite arrives on its
 * next cell, Update scans a 40 by 22 block of cells around it, picks a target cell and steps one
 * cell toward it. ObserveSight walks the block ring by ring. WhoseCellIsThis turns each cell's
 * status number into an owner id and a CellType, and AddPlayerList folds the result into per-owner
 * PlayerInfo records and the nearest free, enemy base and enemy trail cells.
 * ChooseAITargetPosition ranks those candidates by the current AIBehaviour, which the A, S, D, F
 * and G keys switch. GetNextDirection turns the target into one neighbour, Move writes trail and
 * head statuses to the grid, and ResetValues then clears the scan results, so scan, choice, move
 * and reset must run in that order within one step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SecretIO
{
    /// <summary>
    /// Unity adds a SpriteRenderer to the GameObject if one is absent when this component is added.
    /// </summary>
    [RequireComponent(typeof (SpriteRenderer))]
    public class AIOV2 : Unit
    {
        /// <summary>
        /// Sets the order in which ChooseAITargetPosition tries candidate cells; None has no branch
        /// there, so it ends on the (0, 0) default return.
        /// </summary>
        public enum AIBehaviour
        {
            None = 0,
            Safe,
            RiskyExpander,
            MiniExpander,
            EnemyStealer,
            BloodThirst
        }

        /// <summary>
        /// Categories relative to this unit: a cell whose owner id equals this unit's id is My, any
        /// other non-zero owner is Enemy, and None remains when a status fits no range.
        /// </summary>
        private enum CellType{
            None = 0, Empty, 
            EnemyHead, MyHead,
            EnemyTrail, MyTrail, 
            EnemyBase, MyBase
        }

        /// <summary>
        /// playerId is 0 for free cells, so free cells are collected under slot 0 of playerArray.
        /// </summary>
        private class PositionInfo //info about single cell
        {
            public int playerId;
            public GridPosition position;
            public CellType cellType;

            public PositionInfo(int _playerId, GridPosition _position, CellType _cellType)
            {
                playerId = _playerId;
                position = _position;
                cellType = _cellType;
            }
        }
        /// <summary>
        /// Summary of one owner's cells within a single scan. For slot 0, closestBasePos holds the
        /// nearest free cell and baseCount counts free cells, because AddPlayerList files Empty
        /// cells there.
        /// </summary>
        private class PlayerInfo
        {
            public int playerId = -1;
            public GridPosition headPosition;
            public GridPosition closestTailPos;
            public GridPosition closestBasePos;
            public int tailCount;
            public int baseCount;

            /// <summary>
            /// GridPosition.MaxValue marks a position as not found yet.
            /// </summary>
            public PlayerInfo()
            {
                headPosition = GridPosition.MaxValue;
                closestTailPos = GridPosition.MaxValue;
                closestBasePos = GridPosition.MaxValue;
            }
        }

        /// <summary>
        /// This unit's nearest base cell. ResetValues does not clear it, so it keeps the value from
        /// the last scan that saw any of this unit's base cells.
        /// </summary>
        private GridPosition closestBasePos;

        /// <summary>
        /// Per-scan counts of enemy and free cells, held as floats so the ratios in ObserveSight
        /// divide in floating point.
        /// </summary>
        private float totalEnemyHead;
        private float totalEnemyTail;
        private float totalEnemyBase;
        private float totalEmptyCell;

        /// <summary>
        /// Percentages of counted cells that were enemy base, enemy trail and free, in that order;
        /// written by ObserveSight and zeroed by ResetValues.
        /// </summary>
        private float ratio_100;
        private float ratio_200;
        private float ratio_500;

        /// <summary>
        /// Indexed by owner id, with MaxPlayerSize + 1 slots so ids 0 to MaxPlayerSize fit.
        /// ResetValues replaces it each step, and an owner id above MaxPlayerSize throws
        /// IndexOutOfRangeException in AddPlayerList.
        /// </summary>
        private PlayerInfo[] playerArray;
        /// <summary>
        /// Public, so Unity serializes it and it can be set per instance. AddPlayerList takes the
        /// first free cell seen while the nearest free cell found so far lies within this distance.
        /// </summary>
        public int fartherEmptyCellDistance = 5;

        /// <summary>
        /// Owner ids in the order they were first seen during the current scan; cleared by
        /// ResetValues.
        /// </summary>
        private List<int> playerList = new List<int>();

        /// <summary>
        /// Nearest candidates from the current scan, set to GridPosition.MaxValue before each scan
        /// and tested against it in ChooseAITargetPosition.
        /// </summary>
        private GridPosition closestEmptyCell;
        private GridPosition fartherEmptyCell;
        private GridPosition closestEnemyTail;
        private GridPosition closestEnemyBase;

        private int RiskMeter;
        /// <summary>
        /// Set only when a behaviour key is released. It starts as None while curAIBehaviour starts
        /// as MiniExpander, so the two differ until the key for the behaviour already active is
        /// released.
        /// </summary>
        private AIBehaviour prevAIBehaviour;

        /// <summary>
        /// Width and height in cells of the block ObserveSight scans, centred on the unit.
        /// </summary>
        private int viewHorizontal = 40;
        private int viewVertical = 22;

        /// <summary>
        /// Target chosen on the previous step; standing on it switches ChooseAITargetPosition to
        /// choosing by the cell underfoot.
        /// </summary>
        private GridPosition prevTarget = new GridPosition(0, 0);

        /// <summary>
        /// Active behaviour; public so it can be set in the Inspector, and changed at run time by
        /// ChooseAIBehaviour.
        /// </summary>
        public AIBehaviour curAIBehaviour = AIBehaviour.MiniExpander;
        /// <summary>
        /// Runs the base setup first, then marks the unit as AI and shrinks its name label.
        /// ResetValues must run here so playerArray exists before the first scan in Update.
        /// </summary>
        public override void Initialize(int id, string name, GridPosition startPosition, UnitDirection startDirection)
        {
            base.Initialize(id, name, startPosition, startDirection);
            unitType = UnitType.AI;
            nameText.characterSize = 0.07f;

            ResetValues();
        }

        /// <summary>
        /// Called by Unity each frame. Behaviour keys are polled every frame, while the scan,
        /// target choice and move run only on the frame the unit sits exactly on its next cell.
        /// </summary>
        private void Update ()
        {
            ChooseAIBehaviour();

            // Unity compares Vector3 values approximately, and MoveTowards below lands exactly on
            // the goal once it is within one frame's reach, so this is true once per grid step.
            if (transform.position == nextTranformPosition) //if it reaches the desired box
            {
                ObserveSight(viewHorizontal, viewVertical); //Observe the area around it.

                // Must come after ObserveSight and before ResetValues, since it reads the nearest
                // positions the scan just filled in.
                GridPosition targetPosition = ChooseAITargetPosition();
                GetNextDirection(targetPosition);
                // Kept so the next step can tell whether the unit has reached it.
                prevTarget = targetPosition;


                // Must follow GetNextDirection, which sets nextDirection and nextGridPosition for
                // it.
                Move(); //And Move!

                // Next scan then starts from zero counts and MaxValue positions.
                ResetValues();
            }
            // Slides the sprite toward the next cell at PlayerSpeed units per second, independent
            // of frame rate.
            transform.position = Vector3.MoveTowards(transform.position, nextTranformPosition,
                Time.deltaTime * Values.instance.PlayerSpeed);
        }

        private void RefineRiskMeter()
        {
            int max = viewHorizontal / 2;

            if (ratio_500 > 80f)
            {
                RiskMeter = (int) UnityEngine.Random.Range(max * 0.8f, max);
            }
            else if (ratio_500 > 50f)
            {
                if (ratio_100 > 30f)
                {
                    RiskMeter = (int) UnityEngine.Random.Range(max * 0.2f, max * 0.5f);
                }
                else if (ratio_100 > 10f)
                {
                    RiskMeter = (int) UnityEngine.Random.Range(max * 0.5f, max * 0.7f);
                }
                else if (ratio_100 >= 0f)
                {
                    RiskMeter = (int) UnityEngine.Random.Range(max * 0.7f, max);
                }
            }
        }

        /// <summary>
        /// Maps released keys A, S, D, F and G to BloodThirst, EnemyStealer, MiniExpander,
        /// RiskyExpander and Safe. Input.GetKeyUp is true only in the frame of release, so this
        /// must run every frame. If several keys are released in one frame they apply in this
        /// order, the last wins, and prevAIBehaviour ends as the second-to-last value.
        /// </summary>
        private void ChooseAIBehaviour()
        {
            if (Input.GetKeyUp(KeyCode.A))
            {
                prevAIBehaviour = curAIBehaviour;
                curAIBehaviour = AIBehaviour.BloodThirst;
            }
            if (Input.GetKeyUp(KeyCode.S))
            {
                prevAIBehaviour = curAIBehaviour;
                curAIBehaviour = AIBehaviour.EnemyStealer;
            }
            if (Input.GetKeyUp(KeyCode.D))
            {
                prevAIBehaviour = curAIBehaviour;
                curAIBehaviour = AIBehaviour.MiniExpander;
            }
            if (Input.GetKeyUp(KeyCode.F))
            {
                prevAIBehaviour = curAIBehaviour;
                curAIBehaviour = AIBehaviour.RiskyExpander;
            }
            if (Input.GetKeyUp(KeyCode.G))
            {
                prevAIBehaviour = curAIBehaviour;
                curAIBehaviour = AIBehaviour.Safe;
            }
        }

        /// <summary>
        /// Returns the cell the unit should head for. Before the previous target is reached, it
        /// keeps that target unless the behaviour has changed, in which case it ranks the scan's
        /// candidates by behaviour. On the target itself, it classifies the cell underfoot and
        /// ranks candidates by that type and the behaviour. Each branch returns the first candidate
        /// not equal to GridPosition.MaxValue; (100, 100) is the fallback when none was found and
        /// (0, 0) marks the error cases.
        /// </summary>
        private GridPosition ChooseAITargetPosition()
        {
            if (!prevTarget.Equals(gridPosition))
            {
                // Holds the old target only when prevAIBehaviour equals curAIBehaviour; with the
                // start values they differ, so the target is recomputed every step until then.
                if (!prevAIBehaviour.Equals(curAIBehaviour))
                {
                    if (curAIBehaviour == AIBehaviour.BloodThirst)
                    {
                        // BloodThirst: nearest enemy trail, then own base, then nearest free cell.
                        if (!closestEnemyTail.Equals(GridPosition.MaxValue)) return closestEnemyTail;

                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                        
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                        
                        return new GridPosition(100, 100); //me trapped, this is a dirty movement.
                        
                    } else if (curAIBehaviour == AIBehaviour.EnemyStealer)
                    {
                        // EnemyStealer: nearest enemy base, then own base, then nearest free cell.
                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;
                        
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                        
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                        
                        // Fallback when the scan found none of the listed kinds, like every other
                        // (100, 100) return here.
                        return new GridPosition(100, 100);
                        
                    } else if (curAIBehaviour == AIBehaviour.MiniExpander)
                    {
                        // MiniExpander: nearest free cell, then own base.
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;

                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                        
                        return new GridPosition(100, 100);
                        
                    } else if (curAIBehaviour == AIBehaviour.RiskyExpander)
                    {
                        // RiskyExpander: the free cell picked by the fartherEmptyCellDistance rule
                        // first, then nearest free cell, then own base.
                        if (!fartherEmptyCell.Equals(GridPosition.MaxValue)) return fartherEmptyCell;
                        
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;

                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                        
                        return new GridPosition(100, 100);
                        
                    } else if (curAIBehaviour == AIBehaviour.Safe)
                    {
                        // Safe: own base first, then nearest free cell.
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                        
                        return new GridPosition(100, 100);
                    }
                }
                else return prevTarget;
            }
            else //we are on the targeted gridPos. Choose the next target by the cell we are on
            {
          
                // The grid is indexed [X][Y]; gridPosition equals prevTarget here, so the unit is
                // standing on its target.
                GridCell curCell = GridManager.instance.GridCells[gridPosition.X][gridPosition.Y]; //where unit is now
                // Reads PreviousCellStatus rather than the CellStatus that WhoseCellIsThis reads,
                // and classifies it with the same ranges.
                int curCellStatus = curCell.PreviousCellStatus;

                int ownerId; CellType cellType = CellType.None;
                // Free and -1 both mean no owner, giving owner id 0.
                if (curCellStatus == (int)CellStatus.Free || curCellStatus == -1) 
                    ownerId = 0;
                else
                {
                    // Owner id is the status remainder by 100, so a status of 203 gives owner 3.
                    ownerId = curCellStatus % 100;
                    // A non-free status with remainder 0 pauses the editor via Debug.Break, then
                    // goes on with owner 0 and is treated as Empty when this unit's id is not 0.
                    if (ownerId == 0) Debug.Break();
                }
                
                // Ranges: [Base, Area) is base, [Area, StatusWithBase) is trail and
                // [StatusWithBase, 400) is head; any other status leaves CellType.None.
                if (ownerId != id)
                {
                    if (ownerId == 0) cellType = CellType.Empty;
                    else if (curCellStatus >= (int)CellStatus.Base && curCellStatus < (int)CellStatus.Area) cellType = CellType.EnemyBase;
                    else if (curCellStatus >= (int)CellStatus.Area && curCellStatus < (int)CellStatus.StatusWithBase) cellType = CellType.EnemyTrail;
                    else if (curCellStatus >= (int)CellStatus.StatusWithBase && curCellStatus < 400) cellType = CellType.EnemyHead;
                }
                else
                {
                    if (curCellStatus >= (int)CellStatus.Base && curCellStatus < (int)CellStatus.Area) cellType = CellType.MyBase;
                    else if (curCellStatus >= (int)CellStatus.Area && curCellStatus < (int)CellStatus.StatusWithBase) cellType = CellType.MyTrail;
                    else if (curCellStatus >= (int)CellStatus.StatusWithBase && curCellStatus < 400) cellType = CellType.MyHead;
                }
                
                // Standing on a free cell: every behaviour but EnemyStealer tries own base first.
                if (cellType == CellType.Empty)
                {
                    // BloodThirst ignores enemy trails here: own base, then nearest free cell.
                    if (curAIBehaviour == AIBehaviour.BloodThirst)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                    
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                    
                        return new GridPosition(100, 100); //me trapped, this is a dirty movement.
                    
                    } else if (curAIBehaviour == AIBehaviour.EnemyStealer)
                    {
                        // EnemyStealer: enemy base, then free cell, then own base.
                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;
                    
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                    
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                    
                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.MiniExpander)
                    {
                        // MiniExpander and RiskyExpander share one order here: own base, free
                        // cell, enemy base.
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                        
                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;
                    
                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.RiskyExpander)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;

                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;

                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.Safe)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                    
                        return new GridPosition(100, 100);
                    }
                }
                else if (cellType == CellType.EnemyBase)
                {
                    // On an enemy base cell the priorities match the free-cell case branch for
                    // branch.
                    if (curAIBehaviour == AIBehaviour.BloodThirst)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                    
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                    
                        return new GridPosition(100, 100); //me trapped, this is a dirty movement.
                    
                    } else if (curAIBehaviour == AIBehaviour.EnemyStealer)
                    {
                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;
                    
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                    
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                    
                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.MiniExpander)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                        
                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;
                    
                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.RiskyExpander)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;

                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;

                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.Safe)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                    
                        return new GridPosition(100, 100);
                    }
                }
                else if (cellType == CellType.EnemyHead)
                {
                    // Standing on a cell classed as another player's head logs, pauses the editor
                    // and returns (0, 0).
                    GamePhoDebug.Log("You are death. No new target for you");
                    Debug.Break();
                    return new GridPosition(0, 0);
                }
                else if (cellType == CellType.EnemyTrail)
                {
                    // On an enemy trail only BloodThirst differs from the free-cell case, chasing
                    // the nearest enemy trail first.
                    if (curAIBehaviour == AIBehaviour.BloodThirst)
                    {
                        if (!closestEnemyTail.Equals(GridPosition.MaxValue)) return closestEnemyTail;

                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                        
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                        
                        return new GridPosition(100, 100); //me trapped, this is a dirty movement.
                    
                    } else if (curAIBehaviour == AIBehaviour.EnemyStealer)
                    {
                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;
                    
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                    
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                    
                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.MiniExpander)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                        
                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;
                    
                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.RiskyExpander)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;

                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;

                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.Safe)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                    
                        return new GridPosition(100, 100);
                    }
                }
                else if (cellType == CellType.MyBase)
                {
                    //Targetpos is MyBase. So, it's just timing when AI does round trip
                    if (curAIBehaviour == AIBehaviour.BloodThirst)
                    {
                        // BloodThirst from own base: enemy trail, own base, free cell.
                        if (!closestEnemyTail.Equals(GridPosition.MaxValue)) return closestEnemyTail;

                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                        
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                        
                        return new GridPosition(100, 100); //me trapped, this is a dirty movement.
                    
                    } else if (curAIBehaviour == AIBehaviour.EnemyStealer)
                    {
                        // EnemyStealer: enemy base, then free cell, then own base.
                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;
                    
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                    
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                    
                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.MiniExpander)
                    {
                        // MiniExpander leaves home: free cell, then enemy base, with own base
                        // last.
                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                        
                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;

                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;
                        
                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.RiskyExpander)
                    {
                        // RiskyExpander: the far free cell first, then own base, then enemy base.
                        if (!fartherEmptyCell.Equals(GridPosition.MaxValue)) return fartherEmptyCell;

                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEnemyBase.Equals(GridPosition.MaxValue)) return closestEnemyBase;

                        return new GridPosition(100, 100);
                    
                    } else if (curAIBehaviour == AIBehaviour.Safe)
                    {
                        if (!closestBasePos.Equals(GridPosition.MaxValue)) return closestBasePos;

                        if (!closestEmptyCell.Equals(GridPosition.MaxValue)) return closestEmptyCell;
                    
                        return new GridPosition(100, 100);
                    }
                }
                else if (cellType.Equals(CellType.MyHead))
                {
                    // A cell underfoot classed as this unit's own head logs, pauses the editor and
                    // returns (0, 0).
                    GamePhoDebug.Log("This should never happen");
                    Debug.Break();
                    return new GridPosition(0, 0);
                }
                else if (cellType.Equals(CellType.None))
                {
                    // A status outside every range also pauses the editor and returns (0, 0).
                    GamePhoDebug.Log("What is this shit! Debug this");
                    Debug.Break();
                    return new GridPosition(0, 0);
                }
            }

            // Reached when no behaviour branch matches, for example with curAIBehaviour set to
            // None.
            return new GridPosition (0, 0);
        }

        /// <summary>
        /// AIUnit is on update state.
        /// </summary>
        private void Move()
        {
            // Records the direction being taken so GetNextDirection can refuse an immediate
            // reversal on the next step.
            previousDirection = nextDirection;

            // The current cell stops being this unit's head and becomes its trail (Area + id)
            // before the head is written one cell ahead.
            RemovePreviousStatus(gridPosition, (int)CellStatus.StatusWithBase + id);

            ChangeUnitStatus(gridPosition, (int)CellStatus.Area + id);

            ChooseDirection(nextDirection);

            // Advances the world-space goal that Update's MoveTowards slides toward.
            nextTranformPosition += nextTransformPositionDistance;

            // Marks the cell being entered as this unit's head (StatusWithBase + id).
            ChangeUnitStatus(nextGridPosition, (int)CellStatus.StatusWithBase + id);
            
            // gridPosition names the cell being entered from now on, though the sprite reaches it
            // only over the following frames.
            gridPosition = nextGridPosition;
        }

        private GridPosition ChooseTargetPosition()
        {
            int segment = 5;
            int distance = 20;

            while (true) //Temporary AI Algorithm
            {
                segment = UnityEngine.Random.Range(0, distance);
                if (gridPosition.X - (distance - segment) > 1 && gridPosition.Y - segment > 0 &&
                    UnityEngine.Random.Range(0, 2) == 1)
                {
                    return new GridPosition(gridPosition.X - (distance - segment), gridPosition.Y - segment);
                } //upper left.
                if (gridPosition.X + (distance - segment) < (Values.instance.AreaSize - 1) && gridPosition.Y - segment > 1
                    && UnityEngine.Random.Range(0, 2) == 1)
                {
                    return new GridPosition(gridPosition.X + (distance - segment), gridPosition.Y - segment);
                } //upper right
                if (gridPosition.X + (distance - segment) < (Values.instance.AreaSize - 1) &&
                    gridPosition.Y + segment < (Values.instance.AreaSize - 1) && UnityEngine.Random.Range(0, 2) == 1)
                {
                    return new GridPosition(gridPosition.X + (distance - segment), gridPosition.Y + segment);
                } //lower right

                if (gridPosition.X - (distance - segment) > 1 && gridPosition.Y + segment < (Values.instance.AreaSize - 1)
                    && UnityEngine.Random.Range(0, 2) == 1)
                {
                    return new GridPosition(gridPosition.X - (distance - segment), gridPosition.Y + segment);
                } //lower left
            }
        }

        /// <summary>
        /// Scans a sightX by sightY block centred on the unit and fills the per-step fields through
        /// AddPlayerList. The block is walked as concentric rectangular rings, each one cell inside
        /// the last, so every cell of the block is visited exactly once. Cells off the grid or on
        /// row or column 0 are skipped and not counted.
        /// </summary>
        private void ObserveSight(int sightX, int sightY)
        {
            GridCell[][] cells = GridManager.instance.GridCells;

            int size = Values.instance.AreaSize;
            // Corner of the outer ring; with the 40 by 22 view, a unit at (50, 50) starts at (30,
            // 39).
            int startX = gridPosition.X - sightX / 2;
            int startY = gridPosition.Y - sightY / 2;

            int i, j;
            float totalCount = 0;

            // Each ring shrinks both sizes by 2 and moves the corner in by one. With 40 by 22
            // there are 11 rings, the last 20 wide and 2 tall; their perimeters, 2w + 2h - 4, sum
            // to 880, the whole block.
            for (; sightX > 0 && sightY > 0; sightX -= 2, sightY -= 2)
            {
                // Side at X = startX, Y from startY to the far end, both corners included.
                for (i = startY; i <= startY + sightY - 1; i++)
                {
                    // Only coordinates strictly between 0 and AreaSize pass the inner check, so
                    // index 0 is never read.
                    if (i < 0 || i > size) continue;
                    GridPosition pos = new GridPosition(startX, i);

                    if (pos.X > 0 && pos.X < size && pos.Y > 0 && pos.Y < size)
                    {
                        AddPlayerList(WhoseCellIsThis(cells[pos.X][pos.Y]));
                        totalCount++;
                    }
                }

                // Side at the far Y, X from startX + 1, so the corner the first side took is not
                // visited again.
                for (j = startX + 1; j <= startX + sightX - 1; j++)
                {
                    if (j < 0 || j > size) continue;
                    GridPosition pos = new GridPosition(j, startY + sightY - 1);

                    if (pos.X > 0 && pos.X < size && pos.Y > 0 && pos.Y < size)
                    {
                        AddPlayerList(WhoseCellIsThis(cells[pos.X][pos.Y]));
                        totalCount++;
                    }
                }

                // Side at the far X, walking Y back from one before the far end down to startY.
                for (i = startY + sightY - 2; i >= startY; i--)
                {
                    if (i < 0 || i > size) continue;
                    GridPosition pos = new GridPosition(startX + sightX - 1, i);

                    if (pos.X > 0 && pos.X < size && pos.Y > 0 && pos.Y < size)
                    {
                        AddPlayerList(WhoseCellIsThis(cells[pos.X][pos.Y]));
                        totalCount++;
                    }
                }

                // Side at Y = startY, X back to startX + 1, stopping before the corner the first
                // side took.
                for (j = startX + sightX - 2; j >= startX + 1; j--)
                {
                    if (j < 0 || j > size) continue;
                    GridPosition pos = new GridPosition(j, startY);

                    if (pos.X > 0 && pos.X < size && pos.Y > 0 && pos.Y < size)
                    {
                        AddPlayerList(WhoseCellIsThis(cells[pos.X][pos.Y]));
                        totalCount++;
                    }
                }

                // The next ring starts one cell in on both axes.
                startX++;
                startY++;
            }
            //Cell observation completed.

            if (playerArray[id] != null && playerArray[id].baseCount > 0) closestBasePos = playerArray[id].closestBasePos;

            // Percent of counted cells; if no cell was counted both operands are 0 and each ratio
            // becomes NaN in float arithmetic.
            ratio_100 = (totalEnemyBase / totalCount) * 100; //base - negative reward
            ratio_200 = (totalEnemyTail / totalCount) * 100; //tail - positive reward
            ratio_500 = (totalEmptyCell / totalCount) * 100; //empty - positive reward
        }

        /// <summary>
        /// Folds one classified cell into playerArray and the nearest-position fields, measuring
        /// distance from the unit's current gridPosition. It runs once per scanned cell, so the
        /// counts add up over the whole scan.
        /// </summary>
        void AddPlayerList(PositionInfo info)
        {
            int playerId = info.playerId;

            // A slot is created the first time its owner is seen in this scan.
            if (playerArray[playerId] == null)
            {
                playerList.Add(playerId);
                playerArray[playerId] = new PlayerInfo();
            }

            PlayerInfo pInfo = playerArray[playerId];
            int distance = GridPosition.Distance(gridPosition, info.position);

            if (info.cellType == CellType.EnemyBase || info.cellType == CellType.MyBase)
            {
                // Replaced only when strictly nearer, so among equal distances the first cell
                // scanned wins.
                int prevClosestDist = GridPosition.Distance(gridPosition, pInfo.closestBasePos);
                if (distance < prevClosestDist) pInfo.closestBasePos = info.position;
                pInfo.baseCount++;
                
                if (info.cellType == CellType.EnemyBase)
                {
                    // Enemy base cells also feed the scan-wide total and closestEnemyBase, which
                    // ChooseAITargetPosition uses.
                    totalEnemyBase++;
                    int closestEnemyBaseDistance = GridPosition.Distance(gridPosition, closestEnemyBase);
                    if (distance < closestEnemyBaseDistance) closestEnemyBase = info.position;
                }
            }
            else if (info.cellType == CellType.EnemyTrail || info.cellType == CellType.MyTrail)
            {
                // Trail cells are tracked the same way in closestTailPos and tailCount.
                int prevClosestDist = GridPosition.Distance(gridPosition, pInfo.closestTailPos);
                if (distance < prevClosestDist) pInfo.closestTailPos = info.position;
                pInfo.tailCount++;
                
                if (info.cellType == CellType.EnemyTrail)
                {
                    // Enemy trails feed totalEnemyTail and closestEnemyTail, the BloodThirst
                    // target.
                    totalEnemyTail++;
                    int closestEnemyTailDistance = GridPosition.Distance(gridPosition, closestEnemyTail);
                    if (distance < closestEnemyTailDistance) closestEnemyTail = info.position;
                }
            }
            else if (info.cellType == CellType.EnemyHead || info.cellType == CellType.MyHead)
            {
                //only one head per player. No need to find closest head. just assign it
                pInfo.headPosition = info.position;
                // Only enemy heads are counted scan-wide.
                if (info.cellType == CellType.EnemyHead)
                {
                    totalEnemyHead++;
                }
            }
            else if (info.cellType == CellType.Empty)
            {
                // Free cells arrive with playerId 0, so pInfo is slot 0 and its closestBasePos
                // tracks the nearest free cell, mirrored into closestEmptyCell.
                int closestBasePosDistance = GridPosition.Distance(gridPosition, pInfo.closestBasePos);
                if (distance < closestBasePosDistance)
                {
                    pInfo.closestBasePos = info.position;
                    closestEmptyCell = info.position;
                }
                
                // closestBasePosDistance was measured before the update above, so fartherEmptyCell
                // becomes the first free cell met while the nearest free cell found before it lies
                // within fartherEmptyCellDistance; once set, it stays for the scan.
                if (closestBasePosDistance <= fartherEmptyCellDistance && fartherEmptyCell.Equals(GridPosition.MaxValue)) fartherEmptyCell = info.position;
                
                // For slot 0, baseCount counts free cells.
                pInfo.baseCount++;
                totalEmptyCell++;
            }
        }

        /// <summary>
        /// Clears every per-step scan result; closestBasePos, prevTarget and both behaviour fields
        /// are left as they are.
        /// </summary>
        void ResetValues()
        {
            totalEnemyHead = 0;
            totalEnemyTail = 0;
            totalEnemyBase = 0;
            totalEmptyCell = 0;

            ratio_100 = 0f;
            ratio_200 = 0f;
            ratio_500 = 0f;

            closestEmptyCell = GridPosition.MaxValue;
            fartherEmptyCell = GridPosition.MaxValue;
            closestEnemyTail = GridPosition.MaxValue;
            closestEnemyBase = GridPosition.MaxValue;

            playerList.Clear();
            // A fresh array drops all PlayerInfo records from the previous scan.
            playerArray = new PlayerInfo[Values.instance.MaxPlayerSize + 1];
        }

        /// <summary>
        /// Classifies a cell by its live CellStatus into owner id and CellType. Free or -1 gives
        /// owner 0, any other status gives owner status % 100, and the range the status falls in
        /// picks base, trail or head.
        /// </summary>
        private PositionInfo WhoseCellIsThis(GridCell cell)
        {
            int ownerId;
            int curCellStatus = cell.CellStatus;
            if (curCellStatus == (int)CellStatus.Free || curCellStatus == -1) 
                ownerId = 0;
            else
            {
                ownerId = curCellStatus % 100;
                // A non-free status with remainder 0 pauses the editor and is then reported with
                // owner 0.
                if (ownerId == 0) Debug.Break();
            }

            CellType cellType = CellType.None;
            // Enemy versus My depends only on whether the owner id equals this unit's id.
            if (ownerId != id)
            {
                if (ownerId == 0) cellType = CellType.Empty;
                else if (curCellStatus >= (int)CellStatus.Base && curCellStatus < (int)CellStatus.Area) cellType = CellType.EnemyBase;
                else if (curCellStatus >= (int)CellStatus.Area && curCellStatus < (int)CellStatus.StatusWithBase) cellType = CellType.EnemyTrail;
                else if (curCellStatus >= (int)CellStatus.StatusWithBase && curCellStatus < 400) cellType = CellType.EnemyHead;
            }
            else
            {
                if (curCellStatus >= (int)CellStatus.Base && curCellStatus < (int)CellStatus.Area) cellType = CellType.MyBase;
                else if (curCellStatus >= (int)CellStatus.Area && curCellStatus < (int)CellStatus.StatusWithBase) cellType = CellType.MyTrail;
                else if (curCellStatus >= (int)CellStatus.StatusWithBase && curCellStatus < 400) cellType = CellType.MyHead;
            }
            
            // Returns the cell's stored position along with the owner and type.
            return new PositionInfo(ownerId, cell.position, cellType);
        }

        /// <summary>
        /// Turns the target into one step to a neighbouring cell and stores it in nextDirection,
        /// nextTransformPositionDistance and nextGridPosition for Move. Each neighbour gets its
        /// distance to the target if it lies inside the border and passes IsNotOwnTrail, otherwise
        /// int.MaxValue.
        /// </summary>
        private void GetNextDirection(GridPosition targetPosition)
        {
            int[] distance = new int[4];
            GridPosition[] nextPosition = new GridPosition[4];
            List<int> proprityList = new List<int>();

            // w_diff > 0 means the target has a larger X; h_diff > 0 means it has a smaller Y,
            // since h_diff subtracts in the opposite order.
            int w_diff = targetPosition.X - gridPosition.X;
            int h_diff = gridPosition.Y - targetPosition.Y;

            GridPosition nextPos;
            int nextDir = 0;

            // Picks a neighbour for the quadrant the target lies in. The two steps that close the
            // gap go first in the priority list and the two that move away go last. For example,
            // w_diff < 0 and h_diff > 0 gives Left (Y - 1), then Down (X - 1), then Up, then
            // Right.
            if (w_diff < 0 && h_diff > 0)
            {
                GamePhoDebug.Log("D");
                nextPos = gridPosition + new GridPosition(0, -1);
                // Y - 1 is Left, Y + 1 is Right, X + 1 is Up and X - 1 is Down, the same mapping
                // the move block at the end uses.
                distance[(int) UnitDirection.Left] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(-1, 0);
                distance[(int) UnitDirection.Down] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(1, 0);
                distance[(int) UnitDirection.Up] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(0, 1);
                distance[(int) UnitDirection.Right] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                
                proprityList.Add((int) UnitDirection.Left);
                proprityList.Add((int) UnitDirection.Down);
                proprityList.Add((int) UnitDirection.Up);
                proprityList.Add((int) UnitDirection.Right);
            }
            else if (w_diff >= 0 && h_diff > 0)
            {
                // Target at larger or equal X and smaller Y: Left, then Up, then Down, then Right.
                GamePhoDebug.Log("B");
                nextPos = gridPosition + new GridPosition(0, -1);
                distance[(int) UnitDirection.Left] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(1, 0);
                distance[(int) UnitDirection.Up] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(-1, 0);
                distance[(int) UnitDirection.Down] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(0, 1);
                distance[(int) UnitDirection.Right] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                
                proprityList.Add((int) UnitDirection.Left);
                proprityList.Add((int) UnitDirection.Up);
                proprityList.Add((int) UnitDirection.Down);
                proprityList.Add((int) UnitDirection.Right);
            }
            else if (w_diff >= 0 && h_diff < 0)
            {
                // Target at larger or equal X and larger Y: Right, Up, Down, Left.
                GamePhoDebug.Log("A");
                nextPos = gridPosition + new GridPosition(0, 1);
                distance[(int) UnitDirection.Right] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(1, 0);
                distance[(int) UnitDirection.Up] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(-1, 0);
                distance[(int) UnitDirection.Down] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(0, -1);
                distance[(int) UnitDirection.Left] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                
                proprityList.Add((int) UnitDirection.Right);
                proprityList.Add((int) UnitDirection.Up);
                proprityList.Add((int) UnitDirection.Down);
                proprityList.Add((int) UnitDirection.Left);
            }
            else if (w_diff < 0 && h_diff < 0)
            {
                // Target at smaller X and larger Y: Right, Down, Up, Left.
                GamePhoDebug.Log("C");
                nextPos = gridPosition + new GridPosition(0, 1);
                distance[(int) UnitDirection.Right] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(-1, 0);
                distance[(int) UnitDirection.Down] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(1, 0);
                distance[(int) UnitDirection.Up] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(0, -1);
                distance[(int) UnitDirection.Left] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                
                proprityList.Add((int) UnitDirection.Right);
                proprityList.Add((int) UnitDirection.Down);
                proprityList.Add((int) UnitDirection.Up);
                proprityList.Add((int) UnitDirection.Left);
            }
            else if(w_diff < 0 && h_diff == 0)
            {
                // Same Y, smaller X: Down first, then the two sideways steps, then Up.
                GamePhoDebug.Log("Line between C and D");
                nextPos = gridPosition + new GridPosition(-1, 0);
                distance[(int) UnitDirection.Down] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(0, -1);
                distance[(int) UnitDirection.Left] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(0, 1);
                distance[(int) UnitDirection.Right] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(1, 0);
                distance[(int) UnitDirection.Up] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                
                proprityList.Add((int) UnitDirection.Down);
                proprityList.Add((int) UnitDirection.Left);
                proprityList.Add((int) UnitDirection.Right);
                proprityList.Add((int) UnitDirection.Up);
            }
            else if (w_diff > 0 && h_diff == 0)
            {
                // Same Y, larger X: Up first, then the two sideways steps, then Down.
                GamePhoDebug.Log("Line between A and B");
                nextPos = gridPosition + new GridPosition(1, 0);
                distance[(int) UnitDirection.Up] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(0, -1);
                distance[(int) UnitDirection.Left] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(0, 1);
                distance[(int) UnitDirection.Right] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                nextPos = gridPosition + new GridPosition(-1, 0);
                distance[(int) UnitDirection.Down] = IsCellInsideBorder(nextPos) && IsNotOwnTrail(nextPos)
                    ? GridPosition.Distance(nextPos, targetPosition) : int.MaxValue;
                
                proprityList.Add((int) UnitDirection.Up);
                proprityList.Add((int) UnitDirection.Left);
                proprityList.Add((int) UnitDirection.Right);
                proprityList.Add((int) UnitDirection.Down);
            }

            // When the target equals gridPosition no branch above runs, the list stays empty and
            // nextDir stays 0.
            int minDistance = int.MaxValue;
            // minDistance is never lowered, so this takes the first direction in priority order
            // whose neighbour passed the checks, not the nearest; if all four failed, nextDir
            // stays 0.
            for (int i = 0; i < proprityList.Count; i++) 
            {
                if (distance[proprityList[i]] < minDistance)
                {
                    nextDir = proprityList[i];
                    GamePhoDebug.Log(nextDir);
                    break;
                }
            }

            GamePhoDebug.Log("dir : " + (UnitDirection) nextDir + 
                      " -- target pos : " + targetPosition +
                      " -- grid pos : " + gridPosition);

            // The chosen direction is applied only if it does not reverse previousDirection;
            // otherwise no branch runs and the three next fields keep their earlier values.
            UnitDirection direction = (UnitDirection) nextDir;
            if (direction == UnitDirection.Left && previousDirection != UnitDirection.Right)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.left / divider;
                nextGridPosition = gridPosition + new GridPosition(0, -1);
            } else if (direction == UnitDirection.Right && previousDirection != UnitDirection.Left)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.right / divider;
                nextGridPosition = gridPosition + new GridPosition(0, 1);
            } else if (direction == UnitDirection.Up && previousDirection != UnitDirection.Down)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.up / divider;
                nextGridPosition = gridPosition + new GridPosition(1, 0);
            } else if (direction == UnitDirection.Down && previousDirection != UnitDirection.Up)
            {
                nextDirection = direction;
                nextTransformPositionDistance = Vector3.down / divider;
                nextGridPosition = gridPosition + new GridPosition(-1, 0);
            }
        }

        /// <summary>
        /// A cell is inside when both coordinates lie from 1 to AreaSize - 2, so the grid's
        /// outermost ring is never stepped on.
        /// </summary>
        private bool IsCellInsideBorder(GridPosition pos)
        {
            return IsCellInsideBorder(pos.X, pos.Y);
        }

        private bool IsCellInsideBorder(int x, int y)
        {
            return x >= 1 && y >= 1 && x < Values.instance.AreaSize - 1 && y < Values.instance.AreaSize - 1;
        }

        /// <summary>
        /// Rejects a cell when its status remainder by 200 equals this unit's id; any other
        /// remainder passes.
        /// </summary>
        private bool IsNotOwnTrail(GridPosition pos)
        {
            return GridManager.instance.GridCells[pos.X][pos.Y].CellStatus % 200 != id;
        }
    }
}
