/*
 * Runs the play grid of an area-capture round. It builds a square grid of GridCell objects with a
 * border ring, places player and AI units on rectangular bases, and in each LateUpdate turns the
 * status codes that units have posted to cells into ownership changes, deaths, kills and scores.
 * Units push codes into a cell's statusActions list through static Unit events. CellChecker walks
 * the grid in a spiral, and CheckCell settles each cell's pending codes, adding the ids of dead
 * units to DeathList, which DeathListRemover then clears from the grid while recycling those units
 * into a pool. Enclosed areas are claimed by FillPlayerArea, and respawns go through
 * waitingUnitList, which CreateBaseRoutine drains one unit per frame. Awake builds the grid, Start
 * builds the unit pool, and ResetGame needs both to have run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SecretIO
{
    /// <summary>
    /// Single scene-wide instance, reached through the static instance field. The status codes it
    /// handles carry a player id: the id is code % 100 for Base-range codes, code % 200 for
    /// Area-range codes and code % 300 for StatusWithBase-range codes.
    /// </summary>
    public class GridManager : MonoBehaviour
    {
        /// <summary>
        /// Holds the name, type and base size of one unit waiting to be spawned. Entries are queued
        /// in waitingUnitList and read by CreateBaseRoutine.
        /// </summary>
        private class WaitingUnitInfo
        {
            private string name;            
            private UnitType unitType;
            private int baseSizeX;
            private int baseSizeY;

            public WaitingUnitInfo(string name, UnitType unitType,int baseSizeX, int baseSizeY)
            {
                this.name = name;
                this.unitType = unitType;
                this.baseSizeX = baseSizeX;
                this.baseSizeY = baseSizeY;
            }
            public string Name { get => name;  }
            public UnitType UnitType { get => unitType;  }
            public int BaseSizeX { get => baseSizeX;  }
            public int BaseSizeY { get => baseSizeY; }
        }

        /// <summary>
        /// Receives the score list and the local player's kill count from GetScores.
        /// </summary>
        public ScoreUIController scoreUI;

        /// <summary>
        /// Zoomed in by CreatePlayerBase; untargeted and zoomed out when the local player's unit
        /// dies.
        /// </summary>
        public FollowingCamera fCamera;

        /// <summary>
        /// Units waiting for a base. CreateBaseRoutine always takes index 0, so players are
        /// inserted at the front and AI units are appended.
        /// </summary>
        private List<WaitingUnitInfo> waitingUnitList = new List<WaitingUnitInfo>();

        /// <summary>
        /// Indexed [x][y] and square, areaSize by areaSize. Cells on the outer ring hold CellStatus
        /// -1.
        /// </summary>
        private GridCell[][] gridCells;
        
        /// <summary>
        /// Slot i holds the unit whose id is i + 1; a null slot is free for a new unit.
        /// </summary>
        private Unit[] units;

        /// <summary>
        /// Pool of unit objects created in Start. Objects are dequeued on spawn and enqueued again
        /// on death or reset; each one carries both a Player and an AI component, and only the one
        /// matching the spawned type is enabled.
        /// </summary>
        private Queue <Transform> emptyUnits;
        
        private int areaSize;

        /// <summary>
        /// Set when the local player's unit dies, so that CreateBaseRoutine pauses for one second
        /// before its next spawn.
        /// </summary>
        private bool playerDied;

        public static GridManager instance = null;

        /// <summary>
        /// Indexed by player id rather than by slot. FillPlayerArea writes it, and CheckCell reads
        /// it to settle contested base claims.
        /// </summary>
        public int[] SquaresClosedByPlayer;

        /// <summary>
        /// Ids already filled during the current CheckFill scan; cleared at the end of each scan.
        /// </summary>
        private List<int> filledPlayerList  = new List<int>();

        /// <summary>
        /// Ids queued for an area fill by Unit_OnPreviousUnitStatusRemoved. CellUpdate fills and
        /// then clears them. An id can appear more than once.
        /// </summary>
        private List<int> toBeFill  = new List<int>();
        
        /// <summary>
        /// Cached yield instruction, reused by every coroutine here so that no new one is allocated
        /// per frame.
        /// </summary>
        private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
        /// <summary>
        /// Ids to remove this frame. CheckCell and OnApplicationPause add to it, DeathListRemover
        /// consumes it, and CellUpdate clears it.
        /// </summary>
        public List<int> DeathList = new List<int>();
        
        /// <summary>
        /// Off-grid parking spot for units returned to the pool.
        /// </summary>
        private Vector3 unitsStartPos = new Vector3(-100, -100, 0);
        
        private Color colorStandard = new Color(100, 100, 100, 255);

        /// <summary>
        /// Per-slot count of owned cells, rebuilt on each GetScores call.
        /// </summary>
        private int[] userScores;

        public GridMeshHandler gridMeshHandler;

        /// <summary>
        /// Reused by GetScores. The list it returns is this same instance, so it is cleared by the
        /// next call.
        /// </summary>
        private List<ScoreInfo> scores = new List<ScoreInfo>();

        public GridCell[][] GridCells { get { return gridCells; } }

        public Unit[] Units { get { return units; } }

        /// <summary>
        /// The handlers are attached only while the object is enabled. Start deactivates the
        /// GameObject, so no codes are received until something activates it again.
        /// </summary>
        private void OnEnable()
        {
            Unit.OnStatusChanged += Unit_OnUnitStatusChanged;
            Unit.OnPreviousStatusRemoved += Unit_OnPreviousUnitStatusRemoved;
        }

        private void OnDisable()
        {
            Unit.OnStatusChanged -= Unit_OnUnitStatusChanged;
            Unit.OnPreviousStatusRemoved -= Unit_OnPreviousUnitStatusRemoved;
        }

        /// <summary>
        /// Queues the code on the cell; positions outside the grid are dropped. Nothing is applied
        /// here, because CellChecker settles the queued codes in the next LateUpdate. The same code
        /// may be queued more than once.
        /// </summary>
        private void Unit_OnUnitStatusChanged(GridPosition gridPosition, int status)
        {
            if (gridPosition.X < 0 || gridPosition.Y < 0  || gridPosition.X >= areaSize || gridPosition.Y >= areaSize)
            {
                return;
            }

            gridCells[gridPosition.X][gridPosition.Y].statusActions.Add(status);
        }

        /// <summary>
        /// Removes one occurrence of the code. When a unit drops its own StatusWithBase code from a
        /// cell of its own base, this also checks for an area that needs filling.
        /// </summary>
        private void Unit_OnPreviousUnitStatusRemoved(GridPosition gridPosition, int status)
        {
            if (gridPosition.X < 0 || gridPosition.Y < 0 || gridPosition.X >= areaSize || gridPosition.Y >= areaSize)
            {
                return;
            }

            if (gridCells[gridPosition.X][gridPosition.Y].statusActions.Contains(status))
            {
                gridCells[gridPosition.X][gridPosition.Y].statusActions.Remove(status);
            }

            GridCell gc = gridCells[gridPosition.X][gridPosition.Y];

            // For 305 this gives 5, and 305 % 300 also gives 5; both agree while ids stay below
            // 100.
            int playerId = status % 100;


            // Requires the cell to be this player's base (for example 105) and the removed code to
            // be this player's StatusWithBase code (for example 305).
            if (gc.CellStatus % 100 == playerId && status >= (int)CellStatus.StatusWithBase && status % 300 == playerId && gc.CellStatus >= (int)CellStatus.Base && gc.CellStatus < (int)CellStatus.Area)
            {
                GridCell[] neighbourCells = Get4wayOfCell(gc);

                for (int i = 0; i < neighbourCells.Length; i++)
                {
                    // A cell status % 200 equals the id only for this player's Area-range code
                    // (205 % 200 = 5). Its base code does not match (105 % 200 = 105), and neither
                    // does the border (-1).
                    if (neighbourCells[i].CellStatus % 200 == playerId)
                    {
                        // Each matching neighbour adds one entry, so two such neighbours queue the
                        // same id twice, and CellUpdate then fills that area twice.
                        toBeFill.Add(playerId);
                    }
                }
            }


        }

        /// <summary>
        /// On resume, the local player's id is put at the front of DeathList, so its unit is
        /// removed in the next LateUpdate.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                if (Values.instance.playerId > 0)
                {
                    DeathList.Insert(0, Values.instance.playerId);
                }
            }
        }

        /// <summary>
        /// The first instance wins. A later one destroys only this component and returns before
        /// touching the grid.
        /// </summary>
        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this);
                return;
            }

            areaSize = Values.instance.AreaSize;
            // The meshes must exist before CreateNewGrid, which colours the border cells through
            // gridMeshHandler.
            gridMeshHandler.CreateGridMeshes(Values.instance.AreaSize);
            // areaSize is assigned first because CreateNewGrid reads the field for its border
            // test.
            gridCells = CreateNewGrid(areaSize);
        }

        // Use this for initialization
        private void Start()
        {
            // One pooled object per possible unit slot, so a full units array never needs more
            // objects than the pool holds.
            emptyUnits = new Queue<Transform>();

            for (int i = 0; i < Values.instance.MaxPlayerSize; i++)
            {
                emptyUnits.Enqueue(Instantiate(Values.instance.EmptyUnitPrefab, new Vector3(-50, -50, 0), Quaternion.identity, transform));
            }

            units = new Unit[Values.instance.MaxPlayerSize];
            userScores = new int[units.Length];
            SquaresClosedByPlayer = new int[units.Length];
            // Deactivating the object stops LateUpdate and unhooks the Unit events until the
            // object is activated again.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Starts a new round. Live units go back to the pool, the grid, closed-square counts and
        /// waiting list are cleared, starting AI bases are placed directly, and CreateBaseRoutine
        /// is started for later spawns. It does nothing while units is null, which is the case
        /// before Start has run.
        /// </summary>
        public void ResetGame()
        {
            if (units != null)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("New_Map_Creation");

                // Ends the previous CreateBaseRoutine and any pending respawn or menu coroutines,
                // so that none of them act on the new round.
                StopAllCoroutines();

                for (int i = 0; i < units.Length; i++)
                {
                    if (units[i] != null)
                    {
                        units[i].transform.position = unitsStartPos;
                        emptyUnits.Enqueue(units[i].transform);
                        // Both components are disabled because the code does not track which of
                        // the two was in use.
                        units[i].GetComponent<AI>().enabled = false;
                        units[i].GetComponent<Player>().enabled = false;
                        units[i] = null;
                    }
                }

                ResetGridCells();
                
                for (int i = 0; i < units.Length; i++)
                {
                    SquaresClosedByPlayer[i] = 0;
                }

                waitingUnitList.Clear();

                int nameSize = Values.instance.names.Length;

                // Leaves two slots free. With a MaxPlayerSize of 10, eight AI bases are placed.
                for (int i = 0; i < Values.instance.MaxPlayerSize - 2; i++)
                {
                    // The integer Random.Range excludes its maximum, so each side ranges from
                    // BaseSize to MaxAISizeAtStart - 1. The name picked here can still be replaced
                    // inside CreateNewBaseAtStart.
                    CreateNewBaseAtStart(Values.instance.names[UnityEngine.Random.Range(0, nameSize)], UnitType.AI, 
                        UnityEngine.Random.Range(Values.instance.BaseSize, Values.instance.MaxAISizeAtStart),
                        UnityEngine.Random.Range(Values.instance.BaseSize, Values.instance.MaxAISizeAtStart));
                }

                // Anything that could not be placed, and every later spawn, goes through this
                // routine.
                StartCoroutine(CreateBaseRoutine());
            }
        }

        /// <summary>
        /// Builds a new _size by _size grid. The border test reads the areaSize field, so _size has
        /// to equal it.
        /// </summary>
        private GridCell[][] CreateNewGrid(int _size)
        {
            GridCell[][] grid = new GridCell[_size][];
            for (int i = 0; i < _size; i++)
            {
                grid[i] = new GridCell[_size];
                for (int j = 0; j < _size; j++)
                {
                    grid[i][j] = new GridCell();

                    grid[i][j].position.X = i;
                    grid[i][j].position.Y = j;

                    // With an areaSize of 50, the cells with x or y equal to 0 or 49 form the
                    // border.
                    if (i == 0 || j == 0 || i == areaSize - 1 || j == areaSize - 1)
                    {
                        // -1 marks the border. A StatusWithBase code landing on it kills that unit
                        // in CheckCell.
                        grid[i][j].CellStatus = -1;
                        gridMeshHandler.ChangeGridColor(i, j, Values.instance.BorderColor, 0, Time.realtimeSinceStartup);
                    }
                }
            }

            return grid;
        }

        /// <summary>
        /// Reuses the existing cells instead of allocating new ones, then rewrites each cell's
        /// position and border status after ResetCell. Border colours are not touched here.
        /// </summary>
        private void ResetGridCells()
        {
            for (int i = 0; i < gridCells.Length; i++)
            {
                for (int j = 0; j < gridCells.Length; j++)
                {
                    gridCells[i][j].ResetCell();

                    gridCells[i][j].position.X = i;
                    gridCells[i][j].position.Y = j;

                    if (i == 0 || j == 0 || i == areaSize - 1 || j == areaSize - 1)
                    {
                        gridCells[i][j].CellStatus = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the units' Update, so the codes they posted this frame are settled in the
        /// same frame.
        /// </summary>
        void LateUpdate()
        {
            CellUpdate();
        }

        /// <summary>
        /// The player's base is square. Inserting at index 0 makes CreateBaseRoutine spawn the
        /// player ahead of any waiting AI, but only while that routine runs, that is after
        /// ResetGame.
        /// </summary>
        public void CreatePlayerBase(string name,int baseSize)
        {
            fCamera.ZoomIn();
            
            waitingUnitList.Insert(0,new WaitingUnitInfo(name, UnitType.Player, baseSize, baseSize));
        }

        /// <summary>
        /// Returns the lowest null slot, or -1 when every slot is taken. Callers add 1 to the slot
        /// to get the unit id.
        /// </summary>
        private int GetEmptyPlayerIndex()
        {
            for(int i = 0; i < units.Length; i++)
            {
                if(units[i] == null)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Places a base at round start by writing CellStatus directly, so it shows at once, unlike
        /// CreateNewBase, which queues codes. It tries up to ten random spots, each checked with a
        /// one-cell margin around the base. On failure the unit is queued with the default base
        /// size.
        /// </summary>
        private void CreateNewBaseAtStart(string name,UnitType type, int baseSizeX, int baseSizeY)
        {
            // The id is taken before placement. It matches unitIndex + 1 below because no slot is
            // filled in between.
            int playerId = GetEmptyPlayerIndex()+1;
            int x=0, y =0;

            int minDist = Values.instance.MinSpawnDist;
            int counter = 0;

            bool intersects = false;

            // The window checked includes one free cell on every side, so a 4 by 4 base checks a 6
            // by 6 window.
            int sizeX = baseSizeX + 2;
            int sizeY = baseSizeY + 2;

            do
            {
                intersects = false;

                counter++;

                // Random.Range excludes its maximum, so the window stays inside the border. With
                // areaSize 50 and sizeX 6, x falls in 1 to 42 and the window ends at x = 47.
                x = Random.Range(1, areaSize-1 - sizeX);
                y = Random.Range(1, areaSize-1 - sizeY);

                for (int i = 0; i < sizeX; i++)
                {
                    for (int k = 0; k < sizeY; k++)
                    {
                        if (gridCells[x + i][y + k].CellStatus != (int)CellStatus.Free)
                        {
                            intersects = true;
                            break;
                        }
                    }

                    if (intersects)
                    {
                        break;
                    }
                }
            } while (intersects && counter < 10);

            // Moves from the window's corner past the one-cell margin to the base's own corner.
            x++;
            y++;

            if (!intersects && counter < 10)
            {
                for (int i = 0; i < baseSizeX; i++)
                {
                    for (int k = 0; k < baseSizeY; k++)
                    {
                        // playerId is the first free slot + 1, so the base status is 100 + id.
                        gridCells[x + i][y + k].CellStatus = (int)CellStatus.Base + playerId;
                    }
                }

                // The integer Random.Range gives 0 to 3, one value per direction.
                UnitDirection dir = (UnitDirection)Random.Range(0, 4);

                GridPosition pos;

                // The unit starts at the middle of the base edge that faces its direction. For a 5
                // by 5 base at (10, 10), Up gives (14, 12). For an even side the integer division
                // picks the lower middle, so a side of 4 gives an offset of 1.
                if (dir == UnitDirection.Up)
                { 
                    pos = new GridPosition(x + baseSizeX - 1, y + (baseSizeY - 1) / 2);
                }
                else if (dir == UnitDirection.Right)
                {
                    pos = new GridPosition(x + (baseSizeX - 1) / 2, y + baseSizeY - 1);
                }
                else if (dir == UnitDirection.Down)
                {  
                    pos = new GridPosition(x, y + (baseSizeY - 1) / 2);
                }
                else 
                {
                    pos = new GridPosition(x + (baseSizeX- 1) / 2, y); 
                }

                int unitIndex = GetEmptyPlayerIndex();

                if (type == UnitType.Player)
                {
                    // Records the local player's id, which GetScores and the parameterless AddKill
                    // read.
                    Values.instance.playerId = unitIndex + 1;
                    Transform tP = emptyUnits.Dequeue();
                    
                    Player p = tP.GetComponent<Player>();
                    p.enabled = true;
                    p.Initialize(unitIndex + 1, name, pos, dir);
                    units[unitIndex] = p;
                    UIScreenController.instance.OpenGame();
                }
                else if(type == UnitType.AI)
                {
                    // The integer range gives 0, 1 or 2. The given name is kept only on 0 (one
                    // chance in three); otherwise a random name replaces it.
                    float rng = UnityEngine.Random.Range(0, 3);
                    if (rng != 0)
                    {
                        name = Values.instance.names[UnityEngine.Random.Range(0, Values.instance.names.Length)];
                    }

                    Transform tA = emptyUnits.Dequeue();
                    AI ai = tA.GetComponent<AI>();
                    ai.enabled = true;
                    ai.Initialize(unitIndex+1, name, pos, dir);
                    units[unitIndex] = ai;
                }

            }
            else
            {
                // A failed starting base is queued with the default BaseSize, not with the size
                // that was asked for.
                waitingUnitList.Add(new WaitingUnitInfo(name, type, Values.instance.BaseSize, Values.instance.BaseSize));
            }
        }
        /// <summary>
        /// Places a base during play. It works like CreateNewBaseAtStart, but the margin is
        /// MinSpawnDist on every side, and the base is written as pending Base codes, which
        /// CheckCell applies in its Base-range branch. With MinSpawnDist 3, a 4 by 4 base checks a
        /// 10 by 10 window.
        /// </summary>
        private void CreateNewBase(string name, UnitType type, int baseSizeX, int baseSizeY)
        {
            int playerId = GetEmptyPlayerIndex() + 1;
            int x = 0, y = 0;

            int minDist = Values.instance.MinSpawnDist;
            int counter = 0;

            bool intersects = false;

            int sizeX = baseSizeX + minDist * 2;
            int sizeY = baseSizeY + minDist * 2;

            do
            {
                intersects = false;

                counter++;

                x = Random.Range(1, areaSize- 1 -sizeX);
                y = Random.Range(1, areaSize- 1 -sizeY);

               
                for (int i = 0; i < sizeX; i++)
                {
                    for (int k = 0; k < sizeY; k++)
                    {
                        if (gridCells[x + i][y + k].CellStatus != (int)CellStatus.Free)
                        {
                            intersects = true;
                            break;
                        }
                    }

                    if (intersects)
                    {
                        break;
                    }
                }
            } while (intersects && counter < 10);

            // Moves from the window's corner past the margin to the base's corner.
            x += minDist;
            y += minDist;

            if (!intersects && counter < 10)
            {
                for (int i = 0; i < baseSizeX; i++)
                {
                    for (int k = 0; k < baseSizeY; k++)
                    {
                        // Queuing the codes instead of writing CellStatus lets CheckCell settle
                        // them against any unit already standing on these cells; a StatusWithBase
                        // code of another id there dies.
                        gridCells[x + i][y + k].statusActions.Add((int)CellStatus.Base + playerId);
                   }
                }

                UnitDirection dir = (UnitDirection)Random.Range(0, 4);

                GridPosition pos;

                if (dir == UnitDirection.Up)
                {
                    pos = new GridPosition(x + baseSizeX - 1, y + (baseSizeY - 1) / 2);
                }
                else if (dir == UnitDirection.Right)
                {
                    pos = new GridPosition(x + (baseSizeX - 1) / 2, y + baseSizeY - 1);
                }
                else if (dir == UnitDirection.Down)
                {
                    pos = new GridPosition(x, y + (baseSizeY - 1) / 2);
                }
                else
                {
                    pos = new GridPosition(x + (baseSizeX - 1) / 2, y);
                }

                int unitIndex = GetEmptyPlayerIndex();

                if (type == UnitType.Player)
                {
                    Values.instance.playerId = unitIndex + 1;
                    Transform tP = emptyUnits.Dequeue();

                    Player p = tP.GetComponent<Player>();
                    p.enabled = true;
                    p.Initialize(unitIndex + 1, name, pos, dir);
                    units[unitIndex] = p;
                    UIScreenController.instance.OpenGame();
                }
                else if (type == UnitType.AI)
                {
                    float rng = UnityEngine.Random.Range(0, 3);
                    if (rng != 0)
                    {
                        name = Values.instance.names[UnityEngine.Random.Range(0, Values.instance.names.Length)];
                    }

                    Transform tA = emptyUnits.Dequeue();
                    AI ai = tA.GetComponent<AI>();
                    ai.enabled = true;
                    ai.Initialize(unitIndex + 1, name, pos, dir);
                    units[unitIndex] = ai;
                }

            }
            else
            {
                 // On failure an AI unit is appended again at the default size, while a player
                 // goes back to the front with its own size, so the player is retried first on the
                 // next pass.
                 if (type == UnitType.AI)
                {
                    waitingUnitList.Add(new WaitingUnitInfo(name, type, Values.instance.BaseSize, Values.instance.BaseSize));

                } else if (type == UnitType.Player)
                {
                    waitingUnitList.Insert(0,new WaitingUnitInfo(name, type, baseSizeX, baseSizeY));
                }
            }
        }
        
        /// <summary>
        /// Does the same as one step of CreateBaseRoutine for a single unit: it shows the loading
        /// screen for a player, waits one end of frame, and then places the base.
        /// </summary>
        private IEnumerator WaitAndCreateBase(string name,UnitType type, int baseSizeX, int baseSizeY)
        {
            if (type == UnitType.Player)
            {
                UIScreenController.instance.OpenLoading(null);
            }
            yield return waitForEndOfFrame;
           
            CreateNewBase(name, type, baseSizeX, baseSizeY);
        }

        /// <summary>
        /// Runs until StopAllCoroutines is called or the object is disabled. It places one waiting
        /// unit per end of frame, and it pauses for one second first after the local player dies.
        /// </summary>
        private IEnumerator CreateBaseRoutine()
        {
            while (true)
            {
                if (playerDied)
                {
                    yield return new WaitForSeconds(1);
                    playerDied = false;
                }

                if (waitingUnitList.Count > 0)
                {
                    while (waitingUnitList.Count > 0)
                    {
                        WaitingUnitInfo wui = waitingUnitList[0];
                        // The entry is removed before placement because CreateNewBase re-adds the
                        // unit if it fails. A player that does not fit is therefore retried on
                        // every frame.
                        waitingUnitList.RemoveAt(0);

                        if (wui.UnitType == UnitType.Player)
                        {
                            // The loading screen opens one frame before the player's base is
                            // placed.
                            UIScreenController.instance.OpenLoading(null);
                        }
                        yield return waitForEndOfFrame;
                        CreateNewBase(wui.Name, wui.UnitType, wui.BaseSizeX, wui.BaseSizeY);
                    }
                }
                else
                {
                    yield return waitForEndOfFrame;
                }
           }
        }

        /// <summary>
        /// No bounds check is made; row is the x index and column the y index.
        /// </summary>
        public GridCell GetGridCell(int row, int column)
        {
            return gridCells[row][column];
        }

        /// <summary>
        /// Queued fills run first, so the Base codes they queue are settled by the CellChecker pass
        /// in the same frame. Deaths found by CellChecker are removed before the lists are cleared,
        /// and only frames with a death or a fill recompute the scores.
        /// </summary>
        private void CellUpdate()
        {
            if (toBeFill.Count > 0)
            {
                // Duplicate ids in toBeFill make the same area fill again.
                foreach (int i in toBeFill)
                {
                    FillPlayerArea(i);
                }
            }

            CellChecker();
            DeathListRemover();

            // DeathListRemover must run before this clear, or deaths recorded this frame would be
            // lost.
            if (DeathList.Count > 0 || toBeFill.Count > 0 )
            {
                GetScores();
                toBeFill.Clear();
                DeathList.Clear();
            }

            ColorCameraView();

        }

        /// <summary>
        /// Checks the same condition as Unit_OnPreviousUnitStatusRemoved, but against each cell's
        /// first pending code. filledPlayerList is used to skip players already filled in this
        /// scan, and it is emptied afterwards.
        /// </summary>
        private void CheckFill()
        {
            for (int i = 0; i < gridCells.Length; i++)
            {
                for (int k = 0; k < gridCells.Length; k++)
                {
                    GridCell gc = gridCells[i][k];

                    if (gc.statusActions.Count > 0)
                    {
                        // Only statusActions[0] is looked at, so other codes queued on the same
                        // cell do not start a fill.
                        int playerIdInStatus = gc.statusActions[0] % 100;

                        if (gc.CellStatus % 100 == playerIdInStatus && gc.statusActions[0] >= (int)CellStatus.StatusWithBase && gc.statusActions[0] % 300 == playerIdInStatus && gc.CellStatus >= (int)CellStatus.Base && gc.CellStatus < (int)CellStatus.Area && !filledPlayerList.Contains(playerIdInStatus))
                        {

                            GridCell[] neighbourCells = Get4wayOfCell(gc);

                            for (int j = 0; j < neighbourCells.Length; j++)
                            {
                                if (neighbourCells[j].CellStatus % 200 == playerIdInStatus)
                                {
                                    FillPlayerArea(playerIdInStatus);
                                    filledPlayerList.Add(playerIdInStatus);
                                }
                            }

                        }
                    }
                }


            }

            if (filledPlayerList.Count > 0)
            {
                filledPlayerList.Clear();
            }
        }

        /// <summary>
        /// Runs the same scan as CheckFill with the same condition and filledPlayerList handling.
        /// </summary>
        private void CheckFill2()
        {


            for (int i = 0; i < gridCells.Length; i++)
            {
                for (int k = 0; k < gridCells.Length; k++)
                {
                    GridCell gc = gridCells[i][k];

                    if (gc.statusActions.Count > 0)
                    {
                        int playerIdInStatus = gc.statusActions[0] % 100;

                        if (gc.CellStatus % 100 == playerIdInStatus && gc.statusActions[0] >= (int)CellStatus.StatusWithBase && gc.statusActions[0] % 300 == playerIdInStatus && gc.CellStatus >= (int)CellStatus.Base && gc.CellStatus < (int)CellStatus.Area && !filledPlayerList.Contains(playerIdInStatus))
                        {

                            GridCell[] neighbourCells = Get4wayOfCell(gc);

                            for (int j = 0; j < neighbourCells.Length; j++)
                            {
                                if (neighbourCells[j].CellStatus % 200 == playerIdInStatus)
                                {
                                    FillPlayerArea(playerIdInStatus);
                                    filledPlayerList.Add(playerIdInStatus);
                                }
                            }

                        }
                    }
                }


            }

            if (filledPlayerList.Count > 0)
            {
                filledPlayerList.Clear();
            }
        }
       
        /// <summary>
        /// For each dead id, cells whose status carries that id in any range (105, 205 or 305 for
        /// id 5) become Free. The exception is a cell owned by another player, which reverts to
        /// that owner's Base code. The dead id's ownership of other cells and all of its pending
        /// codes are dropped. After that, the unit itself is removed.
        /// </summary>
        private void DeathListRemover()
        {
            foreach (int i in DeathList)
            {
                for (int j = 0; j < areaSize; j++)
                {
                    for (int k = 0; k < areaSize; k++)
                    {
                        GridCell cs = gridCells[j][k];

                        // The border's -1 % 100 is -1, so border cells never match a positive id.
                        if (cs.CellStatus % 100 == i)
                        {
                            if (cs.OwnerId == i || cs.OwnerId == -1)
                            {
                                cs.CellStatus = (int)CellStatus.Free;
                            } else
                            {
                                // Another player's territory that the dead unit had overwritten
                                // goes back to that owner.
                                cs.CellStatus = (int)CellStatus.Base + cs.OwnerId;
                            }
                        }
                        else if (cs.OwnerId == i)
                        {
                            cs.OwnerId = -1;
                        }

                        // Iterating backwards keeps RemoveAt from skipping the next entry.
                        for (int t = cs.statusActions.Count - 1; t >= 0; t--)
                        {
                            if (cs.statusActions[t] % 100 == i)
                            {
                                cs.statusActions.RemoveAt(t);
                            }
                        }
                    }
                }
            }

            // The second pass runs after the grid has been cleaned for every dead id.
            for (int i = 0; i < DeathList.Count; i++)
            {
                // Maps an id to its slot; id 5 becomes slot 4. If an id appears twice, its second
                // entry finds a null slot and is skipped.
                int unitIndex = DeathList[i] % 300 - 1;

                Unit p = units[unitIndex];

                if (p != null)
                {

                    UnitType unitType = p.UnitType;
                    string unitName = p.UnitName;

                    // The ghost is created at the place of death before the unit is moved to the
                    // parking spot.
                    Ghost ghostUnit = Instantiate(Values.instance.GhostUnitPrefab, p.transform.position, Quaternion.identity).GetComponent<Ghost>();
                    ghostUnit.Initialize(p);
                    
                    p.transform.position = unitsStartPos;

                    emptyUnits.Enqueue(p.transform);
                    p.GetComponent<Player>().enabled = false;
                    p.GetComponent<AI>().enabled = false;
                    units[unitIndex] = null;

                    if (unitType == UnitType.AI)
                    {
                        // AI units come back after a delay. The local player instead clears
                        // playerId, releases the camera and returns to the menu.
                        StartCoroutine(CreateNewBaseAfterDead(unitType, unitName));
                    }
                    else
                    {
                        playerDied = true;
                        Values.instance.playerId = -1;
                        fCamera.target = null;
                        fCamera.ZoomOut();

                        StartCoroutine(OpenMenuDelay());
                    }
                }
            }
        }




        /// <summary>
        /// Waits one end of frame so the screenshot shows a rendered frame, then opens the main
        /// menu after ZoomSpeed seconds. The screenshot is taken only when LastRank is 5 or better.
        /// </summary>
        private IEnumerator OpenMenuDelay()
        {
            yield return waitForEndOfFrame;
            if (ScoreManager.instance.LastRank <= 5)
            {
                CaptureScreenshot.instance.TakeScreenshotWithLogo();
            }

            yield return new WaitForSeconds(Values.instance.ZoomSpeed);
            UIScreenController.instance.OpenMainMenu();
        }

        /// <summary>
        /// The float Random.Range gives a delay of 0.5 to 2 seconds. The unit returns under the
        /// same name at the default base size, though the spawn can still replace the name.
        /// </summary>
        private IEnumerator CreateNewBaseAfterDead(UnitType type, string name)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2));
            waitingUnitList.Add(new WaitingUnitInfo(name, type, Values.instance.BaseSize, Values.instance.BaseSize));
        }

        /// <summary>
        /// Visits the grid ring by ring from the border inward, calling CheckCell only on cells
        /// with pending codes. The ring side shrinks by 2 each pass, so a grid of side 5 gives
        /// rings of side 5, 3 and 1 at offsets 0, 1 and 2. The visiting order affects the result,
        /// because each CheckCell can change DeathList before later cells are checked.
        /// </summary>
        void CellChecker()
        {
            int startX = 0;
            int startY = 0;

            for (int i = gridCells.Length; i > 0; i -=2)
            {
                for (int j = startY; j <= startY + i - 1; j++)
                {
                    if (gridCells[startX][j].statusActions.Count > 0)
                    {
                        CheckCell(startX, j);
                    }
                }

                // Starts one cell past the corner, so the corner the previous loop covered is not
                // checked twice.
                for (int j = startX+1; j <= startX + i - 1; j++)
                {
                    if (gridCells[j][startY + i - 1].statusActions.Count > 0)
                    {
                        CheckCell(j, startY + i - 1);
                    }
                }
                for (int j = startY + i - 2; j >= startY ; j--)
                {
                    if (gridCells[startX + i - 1][j].statusActions.Count > 0)
                    {
                        CheckCell(startX + i - 1, j);
                    }
                }
                for (int j = startX + i - 2; j >= startX+1; j--)
                {
                    if (gridCells[j][startY].statusActions.Count > 0)
                    {
                        CheckCell(j, startY);
                    }
                }


                startX++;
                startY++;

            }

        }

        /// <summary>
        /// Scratch lists that CheckCell clears and refills on each call, so no allocation is made
        /// per cell.
        /// </summary>
        List<int> list_100 = new List<int>();
        List<int> list_200 = new List<int>();
        List<int> list_300 = new List<int>();

        /// <summary>
        /// Sorts the cell's pending codes by range, then applies the first rule that fits: a
        /// collision of two or more StatusWithBase codes, such a code on the border, on an Area
        /// cell, or on a Free cell, then an Area-range code, then a Base-range code. Codes that no
        /// rule consumes stay queued for the next frame.
        /// </summary>
        private void CheckCell(int x, int y)
        {
            GridCell gc = gridCells[x][y];

            // Snapshot of the status; no branch changes CellStatus before reading it.
            int gcCS = gc.CellStatus;

            int size = gc.statusActions.Count;

            list_100.Clear();
            list_200.Clear();
            list_300.Clear();

            for (int i = 0; i < size; i++)
            {
                if (gc.statusActions[i] >= (int)CellStatus.Base && gc.statusActions[i] < (int)CellStatus.Area)
                {
                    list_100.Add(gc.statusActions[i]);
                }
                else if (gc.statusActions[i] >= (int)CellStatus.Area && gc.statusActions[i] < (int)CellStatus.StatusWithBase)
                {
                    list_200.Add(gc.statusActions[i]);
                }
                else if (gc.statusActions[i] >= (int)CellStatus.StatusWithBase && gc.statusActions[i] < 400)
                {
                    list_300.Add(gc.statusActions[i]);
                }
            }

            // Every StatusWithBase code whose id differs from the cell status's id dies, and each
            // death is credited to the cell's id. On a cell of 305 with codes 305 and 307, unit 7
            // dies and unit 5 gets the kill.
            if (list_300.Count > 1)
            {
                foreach (int item in list_300)
                {
                    if (gc.CellStatus % 100 != item % 300)
                    {
                        DeathList.Insert(0, item % 300);
                        AddKill(gc.CellStatus % 100);
                    }
                }

                // If the cell holds an Area-range code, its owner dies too and every colliding
                // unit gets a kill. On a cell of 206 with codes 305 and 307, units 5, 7 and 6 all
                // die.
                if (gcCS % 200 > 0 && gcCS < (int)CellStatus.StatusWithBase && gcCS >= (int)CellStatus.Area)
                {
                    DeathList.Insert(0, gcCS % 200);

                    foreach (int item in list_300)
                    {
                        AddKill(item % 300);
                    }
                }


            }
            else if (gcCS == -1 && list_300.Count > 0)
            {
                DeathList.Insert(0, list_300[0] % 300);
            }
            else if (gcCS >= (int)CellStatus.Area && gcCS < (int)CellStatus.StatusWithBase && list_300.Count > 0)
            {
                // A unit on its own Area-range cell (305 on 205) kills itself.
                if (gcCS % 200 == list_300[0] % 300)
                {
                    DeathList.Insert(0, gcCS % 200);

                }
                else
                {
                    // With a pending Base code, that code is dropped and the cell takes the unit's
                    // code. Without one, the Area owner dies, the cell takes the unit's code and
                    // the unit gets the kill.
                    if (list_100.Count > 0)
                    {
                        gc.statusActions.Remove(list_100[0]);
                        gc.CellStatus = list_300[0];
                    }
                    else
                    {
                        DeathList.Insert(0, gcCS % 200);
                        gc.CellStatus = list_300[0];
                        AddKill(list_300[0] % 300);

                    }
                }
            }
            else if (gcCS == (int)CellStatus.Free && list_300.Count > 0)
            {
                // The unit's code stays in statusActions until the unit withdraws it through
                // OnPreviousStatusRemoved.
                gc.CellStatus = list_300[0];
            }
            else if (list_200.Count > 0)
            {
                // An Area code applies to a Free cell, a base of another id, or a StatusWithBase
                // cell of the same id; for example, a cell of 107 with code 205 becomes 205. The
                // code is consumed when it applies.
                if (gcCS == (int)CellStatus.Free || (gcCS >= (int)CellStatus.Base && gcCS < (int)CellStatus.Area && gcCS % 100 != list_200[0] % 200) || (gcCS >= (int)CellStatus.StatusWithBase && gcCS< 400 && gcCS%300 == list_200[0]%200))
                {
                    gc.CellStatus = list_200[0];

                    gc.statusActions.Remove(list_200[0]);
                }
                else if (gcCS >= (int)CellStatus.Base && gcCS < (int)CellStatus.Area && gcCS % 100 == list_200[0] % 200)
                {
                    // On this player's own base, the Area code instead restores the cell to Base
                    // plus OwnerId and is consumed.
                    gc.CellStatus = (int)CellStatus.Base + gc.OwnerId;

                    gc.statusActions.Remove(list_200[0]);

                }
            }
            else if (list_100.Count > 0)
            {

                // The claim with the most closed squares wins, and ties keep the first claim
                // because the comparison is strict. With claims 103 (10 squares) and 105 (25
                // squares), player 5 wins.
                int maxPlayerId = -1;
                int maxClosedSquareNumber = -1;
                foreach (int item in list_100)
                {
                    int playerId = item % 100;

                    if (SquaresClosedByPlayer[playerId] > maxClosedSquareNumber)
                    {
                        maxClosedSquareNumber = SquaresClosedByPlayer[playerId];
                        maxPlayerId = playerId;
                    }
                }

                if (list_300.Count > 0)
                {
                    foreach (int item in list_300)
                    {
                        // Units of any other id standing on the claimed cell die, and the winner
                        // gets each kill.
                        if (item % 300 != maxPlayerId && maxPlayerId != -1)
                        {
                            DeathList.Insert(0, item % 300);
                            AddKill(maxPlayerId);
                        }
                    }
                }

                if (maxPlayerId != -1)
                {
                    gc.CellStatus = (int)CellStatus.Base + maxPlayerId;
                }


                // Every Base-range code is consumed, whether it won or lost.
                foreach (int item in list_100)
                {
                    gc.statusActions.Remove(item);
                }
            }


        }
        
        /// <summary>
        /// Claims the region enclosed by this player's cells. It takes the bounding box of every
        /// cell whose status carries the id, pads it by one cell, marks those cells true in a bool
        /// grid and runs FloodFill.Fill from corner (0, 0), which lies in the padding and so
        /// outside the player's cells. Cells left false are queued as this player's Base code,
        /// counted into SquaresClosedByPlayer, and the unit plays its shine effect.
        /// </summary>
        private void FillPlayerArea(int playerId)
        {
            int minX = int.MaxValue;
            int maxX = int.MinValue;
            int minY = int.MaxValue;
            int maxY = int.MinValue;

            for (int x = 0; x < areaSize; x++)
            {
                for (int y = 0; y < areaSize; y++)
                {
                    // Each matching cell can set both bounds, so a single cell at x = 5 gives
                    // minX = maxX = 5, widened to 4 and 6.
                    if (playerId == gridCells[x][y].CellStatus%100)
                    {
                        if (minX > x)
                        {
                            minX = x;
                        }
                        if (maxX < x)
                        {
                            maxX = x;
                        }

                        if (minY > y)
                        {
                            minY = y;
                        }
                        if (maxY < y)
                        {
                            maxY = y;
                        }
                    }
                }
            }

            // The padding stays inside the array because border cells (-1) never match a positive
            // id, so minX is at least 1 before the decrement. For cells spanning x 10 to 20 and y
            // 8 to 15, the box becomes x 9 to 21 and y 7 to 16, a 13 by 10 grid.
            minX--;
            minY--;
            maxX++;
            maxY++;


            bool[][] grid = new bool[maxX - minX + 1][];
            int sizeI = grid.Length;

            for (int i = 0; i < sizeI; i++)
            {
                grid[i] = new bool[maxY - minY + 1];
            }

            int sizeK = grid[0].Length;

            for (int i = 0; i < sizeI; i++)
            {
                for (int k = 0; k < sizeK; k++)
                {
                    if (playerId == gridCells[minX + i][minY + k].CellStatus % 100)
                    {
                        grid[i][k] = true;
                    }
                }
            }

            FloodFill.Fill(grid, 0, 0);



            for (int i = 0; i < sizeI; i++)
            {
                var xIdx = minX + i;

                for (int k = 0; k < sizeK; k++)
                {
                    var yIdx = minY + k;

                    // This player's cells with a status from Area up to, but not including, Free
                    // are set false again, so they are claimed along with the enclosed cells.
                    if ((playerId == gridCells[xIdx][yIdx].CellStatus % 100) && (gridCells[xIdx][yIdx].CellStatus >= (int)CellStatus.Area && gridCells[xIdx][yIdx].CellStatus < (int)CellStatus.Free))
                    {
                        grid[i][k] = false;
                    }
                }
            }

            int totalSquareCount = 0;
            for (int i = 0; i < sizeI; i++)
            {

                for (int k = 0; k < sizeK; k++)
                {
                    if (!grid[i][k])
                    {
                        // The codes are queued instead of written, so CheckCell's Base-range
                        // branch applies them in this frame's CellChecker pass and settles them
                        // against other claims and units.
                        gridCells[minX + i][minY + k].statusActions.Add((int)CellStatus.Base + playerId);
                        totalSquareCount++;
                    }
                }


            }

            // The count covers every false cell in the box, including cells this player already
            // owned.
            SquaresClosedByPlayer[playerId] = totalSquareCount;


            // Ids map to slots as id - 1.
            units[playerId-1].PlayShining();
        }


        /// <summary>
        /// Recolours every cell not yet coloured: Free, Base-range and Area-range codes get layers
        /// 0, 1 and 2. isColored is set for any other status too, so such cells are skipped
        /// afterwards.
        /// </summary>
        private void ColorAll()
        {
            for (int i = 0; i < gridCells.Length; i++)
            {
                for (int j = 0; j < gridCells.Length; j++)
                {
                    int status = gridCells[i][j].CellStatus;

                    if (!gridCells[i][j].isColored)
                    {
                        if (status == (int)CellStatus.Free)
                        {
                            gridMeshHandler.ChangeGridColor(i, j, colorStandard, 0, gridCells[i][j].timestamp);
                        }
                        else if (status >= (int)CellStatus.Base && status < (int)CellStatus.Area)
                        {
                            
                            gridMeshHandler.ChangeGridColor(i, j, Values.instance.GetColor(status % 100), 1, gridCells[i][j].timestamp);
                        }
                        else if (status >= (int)CellStatus.Area && status < (int)CellStatus.StatusWithBase)
                        {
                           
                            gridMeshHandler.ChangeGridColor(i, j, Values.instance.GetColor_Var(status % 200), 2, gridCells[i][j].timestamp);
                        }

                        gridCells[i][j].isColored = true;
                    }

                }
            }
        }
        
        
        /// <summary>
        /// Does the same as ColorAll, limited to the rectangle the camera sees, widened by up to
        /// three cells on each side.
        /// </summary>
        private void ColorCameraView()
        {
            int minX, minY;
            int margin = 3;
            gridMeshHandler.GetGridIndexes(FollowingCamera.OrthographicBounds(4).min, out minX, out minY);

            // The margin is added only if the widened index still lies inside the border. With
            // minX 2, the value 2 - 3 = -1 fails the test and minX stays 2.
            if (IsCellInsideBorder(minX - margin, minY))
            {
                minX -= margin;
            }
            if (IsCellInsideBorder(minX, minY - margin))
            {
                minY -= margin;
            }

            GridPosition mins = new GridPosition(minX, minY);

            int maxX, maxY;
            
            gridMeshHandler.GetGridIndexes(FollowingCamera.OrthographicBounds(4).max, out maxX, out maxY);
            if (IsCellInsideBorder(maxX + margin, maxY))
            {
                maxX += margin;
            }
            if (IsCellInsideBorder(maxX, maxY + margin))
            {
                maxY += margin;
            }

            GridPosition maxs = new GridPosition(maxX, maxY);

            int status = -1;

            for (int i = mins.X; i <= maxs.X; i++)
            {
                for (int j = mins.Y; j <= maxs.Y; j++)
                {
                    status = gridCells[i][j].CellStatus;

                    if (gridCells[i][j].isColored)
                    {
                        continue;
                    }

                    if (status == (int)CellStatus.Free)
                    {
                        gridMeshHandler.ChangeGridColor(i, j, colorStandard, 0, gridCells[i][j].timestamp);
                    }
                    else if (status >= (int)CellStatus.Base && status < (int)CellStatus.Area)
                    {

                        gridMeshHandler.ChangeGridColor(i, j, Values.instance.GetColor(status % 100), 1, gridCells[i][j].timestamp);
                    }
                    else if (status >= (int)CellStatus.Area && status < (int)CellStatus.StatusWithBase)
                    {

                        gridMeshHandler.ChangeGridColor(i, j, Values.instance.GetColor_Var(status % 200), 2, gridCells[i][j].timestamp);
                    }

                    gridCells[i][j].isColored = true;
                }
            }
        }


        public Vector3 GetGridPosition(int row, int column)
        {
            return gridMeshHandler.GetGridPosition(row, column);
        }

        /// <summary>
        /// Counts cells by OwnerId, where OwnerId 3 adds to userScores[2]. It builds entries for
        /// occupied slots only, sends the list and the local player's kill count to the UI, and
        /// returns the shared scores list.
        /// </summary>
        public List<ScoreInfo> GetScores()
        {
            scores.Clear();

            int i = 0;
            int j = 0;
            
            for (i = 0; i < units.Length; i++)
            {
                userScores[i] = 0;
            }

            for (i = 0; i < areaSize; i++)
            {
                for (j = 0; j < areaSize; j++)
                {
                    if (gridCells[i][j].OwnerId != -1)
                    {
                        userScores[gridCells[i][j].OwnerId - 1]++;
                    }

                }
            }

            for (i = 0; i < userScores.Length; i++)
            {
                if (units[i] != null)
                {
                    scores.Add(new ScoreInfo(i + 1, units[i].UnitName, userScores[i]));
                }
            }

            scoreUI.UpdateScoreList(scores);

            if (Values.instance.playerId > 0)
            {
                if (units[Values.instance.playerId - 1] != null)
                {
                    scoreUI.UpdateKillCount(units[Values.instance.playerId - 1].killCount);
                }
            }

            return scores;

    }


        /// <summary>
        /// Offsets to the four cells sharing an edge with a cell.
        /// </summary>
        GridPosition[] fourWay = { new GridPosition(1,0),
                                   new GridPosition(0,1),
                                   new GridPosition(-1,0),
                                   new GridPosition(0,-1)};

        /// <summary>
        /// The four edge offsets plus the diagonals, listed in turn around the cell starting from
        /// +x.
        /// </summary>
        GridPosition[] eightWay = { new GridPosition(1,0),
                                    new GridPosition(1,1),
                                    new GridPosition(0,1),
                                    new GridPosition(-1,1),
                                    new GridPosition(-1,0),
                                    new GridPosition(-1,-1),
                                    new GridPosition(0,-1),
                                    new GridPosition(1,-1)
        };

        /// <summary>
        /// Shared buffer. ToArray copies it, so a returned array survives the next call.
        /// </summary>
        List<GridCell> wayCells = new List<GridCell>();

        /// <summary>
        /// Only neighbours inside the border are returned, so a cell next to the ring gets fewer
        /// than four and border cells are never among them.
        /// </summary>
        private GridCell[] Get4wayOfCell(GridCell cell)
        {

            wayCells.Clear();

            GridPosition wayPos = cell.position;

            for (int i = 0; i < fourWay.Length; i++)
            {
                wayPos = cell.position + fourWay[i];

                if (IsCellInsideBorder(wayPos.X, wayPos.Y))
                {
                    wayCells.Add(gridCells[wayPos.X][wayPos.Y]);
                }

            }
            return wayCells.ToArray();
        }
        /// <summary>
        /// Works like Get4wayOfCell, but over all eight neighbours.
        /// </summary>
        private GridCell[] Get8wayOfCell(GridCell cell)
        {
            wayCells.Clear();

            GridPosition wayPos = cell.position;

            for (int i = 0; i < eightWay.Length; i++)
            {
                wayPos = cell.position + eightWay[i];

                if (IsCellInsideBorder(wayPos.X, wayPos.Y))
                {
                    wayCells.Add(gridCells[wayPos.X][wayPos.Y]);
                }

            }
            return wayCells.ToArray();
        }

        /// <summary>
        /// True for indexes 1 to areaSize - 2 on both axes; the border ring and anything outside it
        /// are false.
        /// </summary>
        private bool IsCellInsideBorder(int x, int y)
        {
            return (x >= 1 && y >= 1 && x < areaSize - 1 && y < areaSize - 1);
        }

        /// <summary>
        /// Credits a kill to the local player while playerId is set.
        /// </summary>
        private void AddKill()
        {
            if (Values.instance.playerId > 0)
            {
                units[Values.instance.playerId - 1].killCount++;
                GamePhoDebug.Log("Kill : " + units[Values.instance.playerId - 1].killCount);
            }
        }
        /// <summary>
        /// Ids of 0 or below and empty slots are ignored; otherwise the unit's count rises and both
        /// effects play.
        /// </summary>
        private void AddKill(int id)
        {
            if (id - 1 >= 0)
            {
                if (units[id - 1] != null)
                {
                    units[id - 1].killCount++;

                    GamePhoDebug.Log("Kill : " + units[id - 1].killCount);

                    units[id - 1].PlayAddon1(true);
                    units[id - 1].PlayAddon2(true);
                }
            }
        }
    }
}
