/*
 * Keeps the client's copy of the online arena and the pool of player avatars in step with server
 * messages. InitializeServerInfo sizes the grid and the avatar pool, ColorAll and ColorCell
 * repaint cells through the mesh handler, and Move, InstantMove and KillPlayer place, show or hide
 * avatars. Player ids are one-based and index the pool as multiplayerUnits[id - 1], while
 * playersInView tracks which ids are currently shown. Values.instance.playerId marks the local
 * player: InitializeMainPlayer sets it, StartGame resets it to -1, and KillPlayer compares against
 * it to end the round and open the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SecretIO {

    public class MultiplayerGridManager : MonoBehaviour {

        /// <summary>
        /// Singleton reference set in Awake; the units reach the grid and score UI through it.
        /// </summary>
        public static MultiplayerGridManager instance;

        /// <summary>
        /// Jagged array indexed [x][y], rebuilt by CreateNewGrid whenever the server reports a new
        /// area size.
        /// </summary>
        public GridCell[][] gridCells;

        /// <summary>
        /// Avatar pool that only grows; slot id - 1 belongs to the player with that id.
        /// </summary>
        public List<MultiplayerUnit> multiplayerUnits;

        public Transform unitContainer;
        public MultiplayerUnit unitPrefab;

        public GridMeshHandler gridMeshHandler;
        public WebSocketCommunication webSocketCommunication;
        public FollowingCamera followingCamera;
        public ScoreUIController scoreUI;

        /// <summary>
        /// Ids of the players currently shown; Move and StartGame keep it matching the active
        /// avatars.
        /// </summary>
        public List<int> playersInView;

        private Color colorStandard = Color.white;

        private int killCount;
        private int areaSize;

        private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                // A second manager removes only this component and leaves its GameObject in place,
                // so the first instance stays the one in use.
                Destroy(this);
            }
        }

        public void StartGame()
        {
            // Re-enables each avatar left in view, whose component KillPlayer may have disabled,
            // then hides it so the next round starts with no visible players.
            for (int i = 0; i < playersInView.Count; i++)
            {
                multiplayerUnits[playersInView[i] - 1].enabled = true;
                multiplayerUnits[playersInView[i] - 1].gameObject.SetActive(false);
            }
            playersInView.Clear();
            // Clearing the local id before the socket starts means no unit matches the previous
            // player until InitializeMainPlayer sets a new id.
            Values.instance.playerId = -1;
            webSocketCommunication.StartGame();
        }

        public void InitializeServerInfo(int areaSize, int maxPlayerSize)
        {
            // The grid and meshes are rebuilt only when the size changes, so reconnecting to a
            // server with the same area keeps the existing cells.
            if (this.areaSize != areaSize)
            {
                this.areaSize = areaSize;
                gridMeshHandler.CreateGridMeshes(areaSize);
                CreateNewGrid(areaSize);
                ScoreManager.instance.SetOnlineMaximumScoreFromAreaSize(areaSize);
            }

            if (multiplayerUnits.Count < maxPlayerSize)
            {
                Vector3 pos = Vector3.one * -50;
                // count is captured before the loop so adding to the list does not move the bound:
                // with 3 units and maxPlayerSize 8, the loop spawns 5, all parked off-screen at
                // (-50, -50, -50).
                for (int i = 0, count = multiplayerUnits.Count; i < maxPlayerSize - count; i++)
                {
                    multiplayerUnits.Add(Instantiate(unitPrefab, pos, Quaternion.identity, unitContainer));
                }
            }
        }

        public void ColorAll(ViewportInfo vpi)
        {
            int i = 0;
            int curX, curY;
            int gridProp;
            GridCell gc;
            // area holds run-length pairs: area[j] is how many consecutive viewport cells share a
            // value, and area[j + 1] is an index into map that gives that value; i counts cells
            // across all runs.
            for (int j = 0; j < vpi.area.Length; j+=2)
            {
                for (int k = 0; k < vpi.area[j]; k++)
                {
                    // Cells are laid out row by row with w cells per row, so with w = 4, cell i =
                    // 5 maps to (x + 1, y + 1).
                    curX = vpi.x + (i / vpi.w);
                    curY = vpi.y + (i % vpi.w);
                    gridProp = vpi.map[vpi.area[j + 1]];
                    gc = gridCells[curX][curY];
                    // A cell is touched only when its status differs, and it is repainted only
                    // while isColored is still false; after the first paint the flag stays set and
                    // later changes update CellStatus alone.
                    if (gc.CellStatus != gridProp)
                    {
                        gc.CellStatus = gridProp;
                        if (!gc.isColored)
                        {
                            // Free cells get the standard white, base cells the player color at
                            // gridProp % 100, and area cells the variant color at gridProp % 200;
                            // a status outside these ranges is marked colored without a repaint.
                            if (gridProp == (int)CellStatus.Free)
                            {
                                gridMeshHandler.ChangeGridColor(curX, curY, colorStandard, 0, gc.timestamp);
                            }
                            else if (gridProp >= (int)CellStatus.Base && gridProp < (int)CellStatus.Area)
                            {
                                gridMeshHandler.ChangeGridColor(curX, curY, Values.instance.GetColor(gridProp % 100), 1, gc.timestamp);
                            }
                            else if (gridProp >= (int)CellStatus.Area && gridProp < (int)CellStatus.StatusWithBase)
                            {
                                gridMeshHandler.ChangeGridColor(curX, curY, Values.instance.GetColor_Var(gridProp % 200), 2, gc.timestamp);
                            }
                            gc.isColored = true;
                        }
                    }
                    i++;
                }

            }
        }

        /// <summary>
        /// Reconciles the shown avatars with the server's viewport list. Matched entries are
        /// removed from vpi, so the caller's list is changed and ends up holding only newcomers,
        /// which the second loop places with SetStartDirection and shows.
        /// </summary>
        public void Move(List<ViewportPlayerInfo> vpi)
        {
            bool playerFoundInViewport = false;
            for (int i = 0; i < playersInView.Count; i++)
            {
                playerFoundInViewport = false;
                for (int j = 0; j < vpi.Count; j++)
                {
                    if (playersInView[i] == vpi[j].id)
                    {
                        playerFoundInViewport = true;
                        multiplayerUnits[vpi[j].id - 1].SetDirection((UnitDirection)vpi[j].direction, new GridPosition(vpi[j].x, vpi[j].y));
                        vpi.RemoveAt(j);
                        j--;
                        break;
                    }
                }
                // An id missing from the update has left the view, so its avatar is hidden and i
                // is stepped back so the element shifted into slot i is not skipped.
                if (!playerFoundInViewport)
                {
                    multiplayerUnits[playersInView[i] - 1].gameObject.SetActive(false);
                    playersInView.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i < vpi.Count; i++)
            {
                playersInView.Add(vpi[i].id);
                multiplayerUnits[vpi[i].id - 1].SetStartDirection((UnitDirection)vpi[i].direction, new GridPosition(vpi[i].x, vpi[i].y));
                multiplayerUnits[vpi[i].id - 1].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Applies one server update to a single avatar without touching playersInView.
        /// </summary>
        public void InstantMove(ViewportPlayerInfo vpi)
        {
            multiplayerUnits[vpi.id - 1].SetDirection((UnitDirection)vpi.direction, new GridPosition(vpi.x, vpi.y));
        }

        /// <summary>
        /// Always paints with the variant color and the same mode as area cells in ColorAll,
        /// whatever range status falls in.
        /// </summary>
        public void ColorCell(int x, int y, int status)
        {
            gridMeshHandler.ChangeGridColor(x, y, Values.instance.GetColor_Var(status % 200), 2, gridCells[x][y].timestamp);
        }

        private void CreateNewGrid(int _size)
        {
            gridCells = new GridCell[_size][];
            
            for (int i = 0; i < _size; ++i)
            {
                gridCells[i] = new GridCell[_size];
                for (int j = 0; j < _size; ++j)
                {
                    gridCells[i][j] = new GridCell();
                    gridCells[i][j].position.X = i;
                    gridCells[i][j].position.Y = j;

                    // The outer ring is marked -1 and drawn in the border color;
                    // IsCellInsideBorder treats the same ring as off-limits.
                    if (i == 0 || j == 0 || i == _size - 1 || j == _size - 1)
                    {
                        gridCells[i][j].CellStatus = -1;
                        gridMeshHandler.ChangeGridColor(i, j, Values.instance.BorderColor, 0, Time.realtimeSinceStartup);
                    }
                    else
                    {
                        gridMeshHandler.ChangeGridColor(i, j, new Color(100, 100, 100, 255), 3, Time.realtimeSinceStartup);
                    }
                }
            }
        }
        public Vector3 GetGridPosition(int row, int column)
        {
            return gridMeshHandler.GetGridPosition(row, column);
        }

        /// <summary>
        /// Valid cells run from 1 to areaSize - 2 on both axes; for areaSize 10 that is 1 to 8.
        /// </summary>
        public bool IsCellInsideBorder(int x, int y)
        {
            return x >= 1 && y >= 1 && x < areaSize - 1 && y < areaSize - 1;
        }

        public void KillPlayer(int playerId)
        {
            // Only avatars shown in the viewport get a ghost; ids of 0 or less and hidden units
            // are ignored.
            if (playerId > 0 && multiplayerUnits[playerId - 1].gameObject.activeSelf) //player is in the viewport
            {
                MultiplayerUnit mu = multiplayerUnits[playerId - 1];
                Transform go = Instantiate(Values.instance.GhostUnitPrefab, mu.transform.position, Quaternion.identity);
                Ghost ghost = go.GetComponent<Ghost>();
                // The ghost copies the name, the sprite and the three addon flags, so it looks
                // like the avatar it replaces.
                ghost.Initialize(playerId, mu.nameText.text, mu.image.sprite, new bool[] { mu.hasAddon1, mu.hasAddon2, mu.hasAddon3 });
                mu.gameObject.SetActive(false);
                // When the local player dies, every in-view avatar component is disabled, which
                // stops their Update movement, and the camera is detached before the menu opens.
                if (playerId == Values.instance.playerId)
                {
                    for (int i = 0; i < playersInView.Count; i++)
                    {
                        multiplayerUnits[playersInView[i] - 1].enabled = false;
                    }
                    followingCamera.SetTarget(null);
                    followingCamera.ZoomOut();
                    StartCoroutine(OpenMenuDelay());
                }
                // Parks the hidden avatar off-screen at the same spot where new pool units spawn.
                mu.transform.position = Vector3.one * -50;
            }
        }

        /// <summary>
        /// Only copies data into existing pool slots, so InitializeServerInfo must have grown the
        /// pool to cover every id first.
        /// </summary>
        public void CreateOtherPlayers(params PlayerInfo[] playerInfos)
        {
            for (int i = 0; i < playerInfos.Length; i++)
            {
                multiplayerUnits[playerInfos[i].id - 1].Initialize(playerInfos[i]);
            }
        }

        public void InitializeMainPlayer(int id, UnitDirection direction, int posX, int posY)
        {
            // Set before the avatar is activated, so its OnEnable compares its id against the new
            // value and subscribes to turn input.
            Values.instance.playerId = id;
            killCount = 0;
            MultiplayerUnit mu = multiplayerUnits[id - 1];
            mu.SetStartDirection(direction, new GridPosition(posX, posY));
            mu.gameObject.SetActive(true);
            followingCamera.SetTarget(mu.transform);
            scoreUI.UpdateOnlineKillCount(killCount);
            followingCamera.ZoomIn();
        }

        public void Murder(int murderer, int victim)
        {
            // Only the local player's kills are counted; the counter resets in
            // InitializeMainPlayer.
            if (murderer == Values.instance.playerId)
            {
                killCount++;
                scoreUI.UpdateOnlineKillCount(killCount);
            }
            // The addon animations play only when the killer is visible, and PlayAddon1 and
            // PlayAddon2 do nothing for units without those addons.
            if (multiplayerUnits[murderer - 1].gameObject.activeSelf)
            {
                multiplayerUnits[murderer - 1].PlayAddon1(true);
                multiplayerUnits[murderer - 1].PlayAddon2(true);
            }
        }

        public void AreaFill(int playerId)
        {
            if (multiplayerUnits[playerId - 1].gameObject.activeSelf)
            {
                multiplayerUnits[playerId - 1].PlayShining();
            }
        }

        /// <summary>
        /// Waits for the end of the frame before the screenshot, which is taken only for a last
        /// rank of 5 or better, then waits ZoomSpeed seconds before opening the main menu.
        /// </summary>
        IEnumerator OpenMenuDelay()
        {
            yield return waitForEndOfFrame;
            if (ScoreManager.instance.OnlineLastRank <= 5)
            {
                CaptureScreenshot.instance.TakeScreenshotWithLogo();
            }
            yield return new WaitForSeconds(Values.instance.ZoomSpeed);
            UIScreenController.instance.OpenMainMenu();
        }
    }
}
