/*
 * Runs a network bot that finds a game server, joins it over a WebSocket and steers itself around
 * the shared grid. OnEnable builds the join request and starts discovery: GetServerList fetches an
 * encrypted server list, GetOptimalServer pings the hosts, VerifyServer trades a token for a
 * socket URL and Connect opens it. Socket events are queued onto the main thread into
 * HandleMessage, where Init places the bot and Move events correct its cell and direction. While
 * started, Update makes one decision per cell crossed, reading MultiplayerGridManager's cells to
 * choose targets, avoid its own trail and spot enemies, then sends the chosen direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WebSocketSharp;

namespace SecretIO
{

[RequireComponent (typeof (SpriteRenderer))]
public class MultiplayerAI : MonoBehaviour {

	public int id;

	/// <summary>
	/// previousDirection is the last direction actually taken; SetNextDirection refuses its
	/// opposite.
	/// </summary>
	public UnitDirection previousDirection;
	public UnitDirection currentDirection;
	public UnitDirection nextDirection;

	public GridPosition previousGridPosition;
	public GridPosition gridPosition;
	public GridPosition nextGridPosition;

	protected Vector3 nextTransformPosition;


	public int areaSize;
	/// <summary>
	/// Cell the bot steers toward: a roaming point, an enemy cell or a base point, as recorded in
	/// locked.
	/// </summary>
	public GridPosition targetPosition = new GridPosition(0, 0);
	public GridPosition returnPosition;

	private int customSkinIndex = -1;

	/// <summary>
	/// Maximum distance at which an enemy is chased; ChooseTargetPosition rerolls it.
	/// </summary>
	private int targetRange;
	private int stupidity;
	private int actionRange;
	private List<GridPosition> basePointPositions = new List<GridPosition>();

	private enum TargetType
	{
		Enemy,
		Base,
		OutOfBase,
	}

	/// <summary>
	/// Defaults to Enemy, the enum's first value, so enemy scanning in Update stays off until a
	/// target or return point is reached and locked is reassigned.
	/// </summary>
	private TargetType locked;
	private bool isAggressive;

	private ViewportInfo viewport;


	private WebSocket ws;
	private JoinRequest userInfo;
	/// <summary>
	/// Set by Initialize or the socket opening, cleared by the first error or close; it gates
	/// Update and keeps discovery from restarting twice.
	/// </summary>
	private bool started;

	private WebSocketCommunication.EventType type;
	private InitializeEvent initializeEvent;
	private MoveEvent moveEvent;
	private ViewportEvent viewportEvent;

	private DirectionInfo directionInfo;
	private string directionData;

	private float stepProgress = 0;


	private ServerListResponse serverListResponse;
	private ServerListResponse.Data serverListResponseData;

	private VerifyServerResponse verifyServerResponse;
	private VerifyServerResponse.Data verifyServerResponseData;

	public void OnEnable()
	{
		// Discovery waits on a web request first, so it reads userInfo only after the join request
		// below has been built.
		StartCoroutine(GetServerList());

        string testSkin;

        // Integer Random.Range excludes its upper bound, so the skin index runs from 0 to 119.
        Sprite s = SkinHandler.instance.GetRandomSkin(UnityEngine.Random.Range(0, 10 * 12));
        byte[] imageBytes = TextureCombiner.Dublicate(s).EncodeToPNG();
        testSkin = System.Convert.ToBase64String(imageBytes);

        Bounds bounds = FollowingCamera.OrthographicBounds(4);

        // The cast binds before the multiplication, so a bounds width of 7.8 becomes 7 * 5 = 35.
        // VerifyServer later replaces the position with the server-assigned one.
        userInfo = new JoinRequest(Values.instance.names[UnityEngine.Random.Range(0, 50)], 
                                   testSkin, Values.instance.playerBaseSize > Values.instance.BaseSize, 
                                   (int)bounds.size.x * 5, 
                                   (int)bounds.size.y * 5, 
                                   new string[] { s.name, string.Empty, string.Empty, string.Empty },
                                   new GridPosition(0, 0));
	}

    private void Connect(string address)
	{
		ws = new WebSocket (address);

		// websocket-sharp raises events off Unity's main thread, so messages are queued onto the
		// dispatcher before touching game state.
		ws.OnMessage += (sender, e) =>
		{
			UnityMainThreadDispatcher.Instance ().Enqueue (() => {
				HandleMessage (e.Data);
			});
			
		};

		ws.OnOpen += (sender, e) => {
			started = true;
		};

		ws.OnError += (sender, e) =>
		{
			Debug.LogError ("Error : " + e.Message);
			// Error and close can both fire for one failure; checking and clearing started on the
			// main thread lets only the first restart discovery.
			UnityMainThreadDispatcher.Instance ().Enqueue (() => { 
				if (started) {
					started = false;

					StartCoroutine(GetServerList());
				}
			});
		};

		ws.OnClose += (sender, e) =>
		{
			Debug.Log ("AI Closed -> Reason : " + e.Reason + " - Code : " + e.Code);
			UnityMainThreadDispatcher.Instance ().Enqueue (() => { 
				if (started) {
					started = false;

					StartCoroutine(GetServerList());
				}
			});
		};

		ws.ConnectAsync ();
	}

	public void Initialize()
	{
		targetRange = Random.Range (5, 10);
		stupidity = 0;
		actionRange = Random.Range(Values.instance.MinActionRange, Values.instance.MaxActionRange);
		ChooseTargetPosition();
		// Values 0 to 4 out of 0 to 9, so half of the bots chase enemies.
		isAggressive = Random.Range(0, 10) < 5;

        started = true;
	}

	public void HandleMessage(string message)
	{
		type = (WebSocketCommunication.EventType)JsonUtility.FromJson<EventTypeEvent>(message).type;

		if (type == WebSocketCommunication.EventType.Init)
        {
            initializeEvent = JsonUtility.FromJson<InitializeEvent>(message);

			// SetStartDirection must run before Initialize so the first target is chosen around the
			// spawn cell.
			SetStartDirection((UnitDirection)initializeEvent.direction, new GridPosition(initializeEvent.x, initializeEvent.y));
			Initialize();
            // Assigned after Initialize, which does not read it; Update and the trail checks use
            // it afterwards.
            id = initializeEvent.id;
		}
        else if (type == WebSocketCommunication.EventType.Move)
        {
            moveEvent = JsonUtility.FromJson<MoveEvent>(message);

            // Move events list every player; only the entry with this bot's id is applied.
            for (int x = 0; x < moveEvent.players.Count; x++)
            {
                if (id == moveEvent.players[x].id)
                {
                    SetDirection((UnitDirection)moveEvent.players[x].direction, new GridPosition(moveEvent.players[x].x, moveEvent.players[x].y));
                }
            }
        }
        else if (type == WebSocketCommunication.EventType.Viewport)
        {
            // Only stored here; ColorAll is the method that writes such data into the grid.
            viewportEvent = JsonUtility.FromJson<ViewportEvent>(message);
        }
		else if(type == WebSocketCommunication.EventType.Ping)
		{
			ws.Send (JsonUtility.ToJson(userInfo));
		}
	}

	void Update () {
		if (started) {
			// Decisions run once per cell crossed: stepProgress climbs to GridSize at PlayerSpeed and is
			// reset after each step.
			if (stepProgress == Values.instance.GridSize) {
				GridPosition enemyPos;

				// Scanning runs only while heading home or roaming; an enemy lock holds until that
				// cell is reached.
				if (locked != TargetType.Enemy) {
					if (CheckAround (out enemyPos) && isAggressive) {
                        if (locked == TargetType.Base)
                        {
							// Heading home, distance is measured from the base point, so only
							// enemies near home are chased; roaming, it is measured from the bot's
							// own cell.
							int distance = GridPosition.Distance (returnPosition, enemyPos);
							if (distance <= targetRange) {
								targetPosition = enemyPos;
								locked = TargetType.Enemy;
							}
						} else if (locked == TargetType.OutOfBase) {
							int distance = GridPosition.Distance (gridPosition, enemyPos);
							if (distance <= targetRange) {
								targetPosition = enemyPos;
								locked = TargetType.Enemy;
							}
						}
					}
				}

				// Tested before targetPosition because on the way home both are equal. On arrival,
				// if the cell still has status Base + id the bot sets out to a new target;
				// otherwise it picks another base cell.
				if (gridPosition.Equals (returnPosition)) {
                    if (MultiplayerGridManager.instance.gridCells[gridPosition.X][gridPosition.Y].CellStatus == ((int)CellStatus.Base + id))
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
				} else if (gridPosition.Equals (targetPosition)) {
					returnPosition = GetRandomPlayerBasePoint();

					targetPosition = returnPosition;
					locked = TargetType.Base;
				}
                

				Move();

                // SEND : Send BOT Direction
                directionInfo = new DirectionInfo((int)nextDirection);
				directionData = JsonUtility.ToJson (directionInfo);
                ws.SendAsync(directionData, null);

				stepProgress = 0;
			}

			// MoveTowards stops exactly at GridSize, keeping the equality test reachable; GridSize
			// 1 and PlayerSpeed 5 give one decision every 0.2 seconds.
			stepProgress = Mathf.MoveTowards (stepProgress, Values.instance.GridSize, Time.deltaTime * Values.instance.PlayerSpeed);
		}
	}

	public void Move()
	{
		SetNextDirection (GetNextDirection (targetPosition));

		// nextGridPosition is not computed here; it holds whatever SetDirection or SetNextPosition
		// last stored, and the bot advances only when that cell is off the outer ring.
		if (MultiplayerGridManager.instance.IsCellInsideBorder (nextGridPosition.X, nextGridPosition.Y)) {
			previousDirection = nextDirection;

			previousGridPosition = gridPosition;

			gridPosition = nextGridPosition;
		} else {
			
		}
	}

	/// <summary>
	/// Offsets the target by (targetRange - MinTargetRange) along X and MinTargetRange along Y in a
	/// random diagonal quadrant, up to 20 tries until a Free cell. Example: MinTargetRange 5,
	/// targetRange 8, direction 2 from (40,40) gives (43,45). After 20 misses the last in-bounds
	/// candidate stays even if not Free.
	/// </summary>
	private void ChooseTargetPosition()
	{
		int distance = 5;

		int randomDir;

		int tries = 0;

		do {
			targetRange = UnityEngine.Random.Range (Values.instance.MinTargetRange, Values.instance.MaxTargetRange);

			randomDir = UnityEngine.Random.Range (0, 4);

			distance = Values.instance.MinTargetRange;


			if (randomDir == 0 && (gridPosition.X - (targetRange - distance) > 1 && gridPosition.Y - distance > 0)) {
				targetPosition.X = gridPosition.X - (targetRange - distance);
				targetPosition.Y = gridPosition.Y - distance;

				if (MultiplayerGridManager.instance.gridCells [targetPosition.X] [targetPosition.Y].CellStatus == (int)CellStatus.Free) {
					break;
				}
			} else if (randomDir == 1 && (gridPosition.X + (targetRange - distance) < Values.instance.AreaSize - 1 && gridPosition.Y - distance > 1)) {
				targetPosition.X = gridPosition.X + (targetRange - distance);
				targetPosition.Y = gridPosition.Y - distance;
				
				if (MultiplayerGridManager.instance.gridCells [targetPosition.X] [targetPosition.Y].CellStatus == (int)CellStatus.Free) {
					break;
				}
			} else if (randomDir == 2 && (gridPosition.X + (targetRange - distance) < Values.instance.AreaSize - 1 && gridPosition.Y + distance < Values.instance.AreaSize - 1)) {
				targetPosition.X = gridPosition.X + (targetRange - distance);
				targetPosition.Y = gridPosition.Y + distance;
				
				if (MultiplayerGridManager.instance.gridCells [targetPosition.X] [targetPosition.Y].CellStatus == (int)CellStatus.Free) {
					break;
				}
			} else if (randomDir == 3 && (gridPosition.X - (targetRange - distance) > 1 && gridPosition.Y + distance < Values.instance.AreaSize - 1)) {
				targetPosition.X = gridPosition.X - (targetRange - distance);
				targetPosition.Y = gridPosition.Y + distance;
				
				if (MultiplayerGridManager.instance.gridCells [targetPosition.X] [targetPosition.Y].CellStatus == (int)CellStatus.Free) {
					break;
				}
			}

			tries++;
		} while (tries < 20);
	}

	/// <summary>
	/// X+1 is Up, X-1 Down, Y+1 Right, Y-1 Left, as in SetNextPosition. Each branch marks
	/// neighbours outside the border or on the bot's own trail as int.MaxValue and lists directions
	/// in a preference order for the target's quadrant.
	/// </summary>
	private UnitDirection GetNextDirection (GridPosition targetPosition)
	{
		int[] distance = new int[4]; // up, right, down, left
		List<int> order = new List<int> ();
		
		int distanceX = targetPosition.X - gridPosition.X;
		int distanceY = targetPosition.Y - gridPosition.Y;
		
		GridPosition nextPos;

		int nextKey = 0;

		// Example: at (10,10) with target (7,15), distanceX is -3 and distanceY 5, so Right is
		// tried first, then Down, Up and Left.
		if (distanceX < 0 && distanceY > 0) {
			nextPos = gridPosition + new GridPosition (0, 1);
			distance [(int)UnitDirection.Right] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (-1, 0);
			distance [(int)UnitDirection.Down] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (1, 0);
			distance [(int)UnitDirection.Up] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (0, -1);
			distance [(int)UnitDirection.Left] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			order.Add((int)UnitDirection.Right);
			order.Add((int)UnitDirection.Down);
			order.Add((int)UnitDirection.Up);
			order.Add((int)UnitDirection.Left);
		} else if (distanceX >= 0 && distanceY > 0) {
			nextPos = gridPosition + new GridPosition (0, 1);
			distance [(int)UnitDirection.Right] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (1, 0);
			distance [(int)UnitDirection.Up] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (-1, 0);
			distance [(int)UnitDirection.Down] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (0, -1);
			distance [(int)UnitDirection.Left] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			order.Add((int)UnitDirection.Right);
			order.Add((int)UnitDirection.Up);
			order.Add((int)UnitDirection.Down);
			order.Add((int)UnitDirection.Left);
		} else if (distanceX >= 0 && distanceY < 0) {
			nextPos = gridPosition + new GridPosition (0, -1);
			distance [(int)UnitDirection.Left] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (1, 0);
			distance [(int)UnitDirection.Up] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (-1, 0);
			distance [(int)UnitDirection.Down] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (0, 1);
			distance [(int)UnitDirection.Right] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			order.Add((int)UnitDirection.Left);
			order.Add((int)UnitDirection.Up);
			order.Add((int)UnitDirection.Down);
			order.Add((int)UnitDirection.Right);
		} else if (distanceX < 0 && distanceY < 0) {
			nextPos = gridPosition + new GridPosition (0, -1);
			distance [(int)UnitDirection.Left] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (-1, 0);
			distance [(int)UnitDirection.Down] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (1, 0);
			distance [(int)UnitDirection.Up] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (0, 1);
			distance [(int)UnitDirection.Right] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			order.Add((int)UnitDirection.Left);
			order.Add((int)UnitDirection.Down);
			order.Add((int)UnitDirection.Up);
			order.Add((int)UnitDirection.Right);
		} else if (distanceX < 0 && distanceY == 0) {
			nextPos = gridPosition + new GridPosition (-1, 0);
			distance [(int)UnitDirection.Down] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (0, 1);
			distance [(int)UnitDirection.Right] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (0, -1);
			distance [(int)UnitDirection.Left] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (1, 0);
			distance [(int)UnitDirection.Up] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			order.Add((int)UnitDirection.Down);
			order.Add((int)UnitDirection.Right);
			order.Add((int)UnitDirection.Left);
			order.Add((int)UnitDirection.Up);
		} else if (distanceX > 0 && distanceY == 0) {
			nextPos = gridPosition + new GridPosition (1, 0);
			distance [(int)UnitDirection.Up] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (0, 1);
			distance [(int)UnitDirection.Right] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (0, -1);
			distance [(int)UnitDirection.Left] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			nextPos = gridPosition + new GridPosition (-1, 0);
			distance [(int)UnitDirection.Down] = IsCellInsideBorder (nextPos) && IsNotOwnTrail(nextPos) ? GridPosition.Distance (nextPos, targetPosition) : int.MaxValue;

			order.Add((int)UnitDirection.Up);
			order.Add((int)UnitDirection.Right);
			order.Add((int)UnitDirection.Left);
			order.Add((int)UnitDirection.Down);
		}

		// The loop takes the first direction in preference order whose cell is not blocked;
		// distances only separate blocked from open. When all four are blocked, or the bot stands
		// on its target so no branch filled order, it returns UnitDirection value 0.
		int min = int.MaxValue;

		for (int x = 0; x < order.Count; x++) {
			if (distance [order [x]] < min) {
				nextKey = order [x];
				break;
			}
		}

		return (UnitDirection)nextKey;
	}

	private bool IsCellInsideBorder(GridPosition pos)
	{
		return IsCellInsideBorder (pos.X, pos.Y);
	}

	private bool IsCellInsideBorder(int x, int y)
	{
		// Excludes the outermost ring: with AreaSize 100, valid coordinates run from 1 to 98.
		return x >= 1 && y >= 1 && x < Values.instance.AreaSize - 1 && y < Values.instance.AreaSize - 1;
	}

	/// <summary>
	/// Compares the status modulo 200 with id: for id 7, a status of 207 counts as own trail.
	/// </summary>
	private bool IsNotOwnTrail(GridPosition pos)
	{
        // Returns true when the cell is not this bot's own trail.
        return (MultiplayerGridManager.instance.gridCells[pos.X][pos.Y].CellStatus % 200) != id;
	}

    /// <summary>
    /// Scans all AreaSize squared cells on each call, collecting those with status in [Base, Area)
    /// and remainder modulo 100 equal to id, then returns one at random, or (0,0) when none match.
    /// </summary>
    public GridPosition GetRandomPlayerBasePoint()
    {
        GridCell[][] gridCells = MultiplayerGridManager.instance.gridCells;

        int areaSize = Values.instance.AreaSize;

        basePointPositions.Clear();

        for (int x = 0; x < areaSize; x++)
        {
            for (int y = 0; y < areaSize; y++)
            {
                GridCell cell = gridCells[x][y];

                if(cell.CellStatus >= (int)CellStatus.Base && cell.CellStatus < (int)CellStatus.Area && cell.CellStatus % 100 == id)
                {
                    basePointPositions.Add(cell.position);
                }
            }
        }

        if(basePointPositions.Count > 0)
        {
			return basePointPositions[UnityEngine.Random.Range(0, basePointPositions.Count)];
        }

		return new GridPosition(0, 0);
    }

	/// <summary>
	/// Walks square rings of radius 1 up to actionRange and returns the first enemy found, so
	/// nearer rings win. Each ring starts at corner (-r,-r) and legs of 2r+1, 2r, 2r and 2r-1 steps
	/// cover its 8r cells once. An actionRange below 1 scans nothing.
	/// </summary>
	private bool CheckAround(out GridPosition pos)
	{
		GridCell[][] gridCells = MultiplayerGridManager.instance.gridCells;

		int radius = 1;
		while (radius <= actionRange) {
			GridPosition movingPosition = gridPosition - new GridPosition (radius, radius);

			for (int m = 0; m < (radius * 2) + 1; m++) {
				movingPosition += new GridPosition (0, m == 0 ? 0 : 1);

				if (CheckEnemy (gridCells, movingPosition, out pos)) {
					return true;
				}
			}

			for (int m = 0; m < (radius * 2); m++) {
				movingPosition += new GridPosition (1, 0);

				if (CheckEnemy (gridCells, movingPosition, out pos)) {
					return true;
				}
			}

			for (int m = 0; m < (radius * 2); m++) {
				movingPosition += new GridPosition (0, -1);

				if (CheckEnemy (gridCells, movingPosition, out pos)) {
					return true;
				}
			}

			for (int m = 0; m < (radius * 2) - 1; m++) {
				movingPosition += new GridPosition (-1, 0);

				if (CheckEnemy (gridCells, movingPosition, out pos)) {
					return true;
				}
			}

			radius++;
		}

		pos = new GridPosition (-1, -1);

		return false;
	}

	private bool CheckEnemy(GridCell[][] gridCells, GridPosition movingPos, out GridPosition pos)
	{
		if (IsCellInsideBorder (movingPos.X, movingPos.Y)) {
			GridCell otherCell = gridCells [movingPos.X] [movingPos.Y];

            // Counts only statuses in [Area, StatusWithBase) whose remainder modulo 200 differs
            // from this bot's id and equals Values.instance.playerId.
            if (otherCell.CellStatus >= (int)CellStatus.Area && otherCell.CellStatus < (int)CellStatus.StatusWithBase && otherCell.CellStatus % 200 != id && otherCell.CellStatus % 200 == Values.instance.playerId) {
				pos = movingPos;
				return true;
			}
		}

        pos = new GridPosition(-1, -1);

		return false;
	}

	/// <summary>
	/// Handles Init: places the bot and seeds both direction fields; a value other than the four
	/// listed leaves nextDirection unchanged, and nextGridPosition is not set.
	/// </summary>
	public void SetStartDirection(UnitDirection dir, GridPosition pos)
	{
		gridPosition = pos;

		previousDirection = dir;

		if (dir == UnitDirection.Left) {
			nextDirection = dir;
		} else if (dir == UnitDirection.Right) {
			nextDirection = dir;
		} else if (dir == UnitDirection.Up) {
			nextDirection = dir;
		} else if (dir == UnitDirection.Down) {
			nextDirection = dir;
		}
	}

	/// <summary>
	/// Takes the direction only when it differs from both the current next and the previous
	/// direction. When the reported cell is neither the current nor the previous cell, the bot
	/// shifts one step: with gridPosition A, nextGridPosition B and report C, it ends with B and C.
	/// </summary>
	public void SetDirection(UnitDirection nextDirection, GridPosition nextPosition)
	{if (this.nextDirection != nextDirection && previousDirection != nextDirection) {
			this.nextDirection = nextDirection;
		}
		
		if (!gridPosition.Equals(nextPosition) && !previousGridPosition.Equals(nextPosition)) {
			gridPosition = nextGridPosition;
			nextGridPosition = nextPosition;
		}
	}

	/// <summary>
	/// With previousDirection Up, a request for Down leaves nextDirection as it was.
	/// </summary>
	public void SetNextDirection(UnitDirection dir)
	{
		if (dir == UnitDirection.Left && previousDirection != UnitDirection.Right) {
			nextDirection = dir;
		} else if (dir == UnitDirection.Right && previousDirection != UnitDirection.Left) {
			nextDirection = dir;
		} else if (dir == UnitDirection.Up && previousDirection != UnitDirection.Down) {
			nextDirection = dir;
		} else if (dir == UnitDirection.Down && previousDirection != UnitDirection.Up) {
			nextDirection = dir;
		}
	}

	public void SetNextPosition(UnitDirection dir)
	{
		if (dir == UnitDirection.Left) {
			nextGridPosition = gridPosition + new GridPosition (0, -1);
		} else if (dir == UnitDirection.Right) {
			nextGridPosition = gridPosition + new GridPosition (0, 1);
		} else if (dir == UnitDirection.Up) {
			nextGridPosition = gridPosition + new GridPosition (1, 0);
		} else if (dir == UnitDirection.Down) {
			nextGridPosition = gridPosition + new GridPosition (-1, 0);
		}
	}

    /// <summary>
    /// Posts an AES-encrypted request, decrypts the returned data into a server list and token,
    /// pings the servers and hands the fastest to VerifyServer. A network error is only logged;
    /// this method does not retry.
    /// </summary>
    IEnumerator GetServerList()
    {
        WWWForm form = new WWWForm();
        form.AddField("data", GamePhoSecurity.EncryptStringAES(JsonUtility.ToJson(new ServerListRequest("Landix",
                                                                                                              SystemInfo.deviceUniqueIdentifier,
                                                                                                              Application.version)),
                                                               GamePhoSecurity.onlineKey));
        form.headers["Content-Type"] = "application/json";

        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post("http://203.0.113.10:9000/connection", form);
        float time = Time.realtimeSinceStartup;
        yield return www.Send();

        if (www.isError)
        {
            Debug.Log("Server List Error : " + www.error);
        }
        else
        {
            Debug.Log("Server List Text : " + www.downloadHandler.text);

            serverListResponse = JsonUtility.FromJson<ServerListResponse>(www.downloadHandler.text);
            serverListResponseData = JsonUtility.FromJson<ServerListResponse.Data>(GamePhoSecurity.DecryptStringAES(serverListResponse.data, GamePhoSecurity.onlineKey));

			yield return StartCoroutine (GetOptimalServer (serverListResponseData.servers, (string url) => {
				Debug.Log (url);
				StartCoroutine (VerifyServer (url, serverListResponseData.token));
			}));
        }
    }
    /// <summary>
    /// The random flag is true only when Range(0, 10) returns 9. An error or 403 Forbidden restarts
    /// from GetServerList; success copies the assigned position into the join request, which is
    /// resent on every ping, before Connect.
    /// </summary>
    IEnumerator VerifyServer(string url, string token)
    {
        WWWForm form = new WWWForm();
        form.AddField("data", GamePhoSecurity.EncryptStringAES(JsonUtility.ToJson(new VerifyServerRequest(token,
                                                               SystemInfo.deviceUniqueIdentifier,
                                                               UnityEngine.Random.Range(0, 10) > 8)),
                                                               GamePhoSecurity.onlineKey));
        form.headers["Content-Type"] = "application/json";
		
        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post(url + "/connection", form);
        yield return www.Send();

		Debug.LogError ("Verify Code : " + www.responseCode);

		if (www.isError || www.responseCode == (long)GamePho.HandleRequest.HTTPStatusCodes.Forbidden) {
			Debug.Log ("Verify Error : " + www.error);
			StartCoroutine (GetServerList ());
		} else {
			verifyServerResponse = JsonUtility.FromJson<VerifyServerResponse> (www.downloadHandler.text);
			verifyServerResponseData = JsonUtility.FromJson<VerifyServerResponse.Data> (GamePhoSecurity.DecryptStringAES (verifyServerResponse.data, GamePhoSecurity.onlineKey));
			Debug.LogError ("Verify URL : " + url);
			Debug.LogError ("Verify Text : " + GamePhoSecurity.DecryptStringAES (verifyServerResponse.data, GamePhoSecurity.onlineKey));

			Debug.Log (verifyServerResponseData.ws);

			userInfo.position = verifyServerResponseData.position;

			Connect (verifyServerResponseData.ws);
		}
    }

	/// <summary>
	/// Pings hosts in turn and keeps the fastest reply under 5000 ms; negative times count as
	/// failures and ties keep the earlier host. Replies of 80, -1 and 45 ms choose index 2.
	/// </summary>
	IEnumerator GetOptimalServer(string[] serverList, System.Action<string> callback)
	{
		int index = -1;
		int min = 5000;

		for (int x = 0; x < serverList.Length; x++) {
			System.Uri uri = new System.Uri (serverList [x]);

			yield return StartCoroutine (GetPing (uri.Host, (int ping) => {
				if (ping > -1 && ping < (min)) {
					min = ping;
					index = x;
				}
			}));
		}

		if (index > -1) {
			callback (serverList [index]);
		} else {
			callback (null);
		}
	}

	/// <summary>
	/// Waits for the ping to complete and reports ping.time, which callers treat as failed when
	/// negative.
	/// </summary>
	IEnumerator GetPing (string address, System.Action<int> callback)
	{
		UnityEngine.Ping ping = new UnityEngine.Ping (address);

		yield return new WaitUntil (() => ping.isDone);

		callback (ping.time);

		Debug.Log (string.Format ("{0} : {1}", address, ping.time));
	}

    /// <summary>
    /// Decodes run-length data: area holds pairs of run length and palette index, and map turns the
    /// index into a cell status, filled row by row of width w from (x, y). Example: w 4, origin
    /// (10,20), area [3,0,2,1], map [0,5] set (10,20) to (10,22) to 0, then (10,23) and (11,20) to
    /// 5.
    /// </summary>
    public void ColorAll(ViewportInfo vpi)
    {
        int index = 0;
        for (int x = 0; x < vpi.area.Length; x += 2)
        {
            for (int o = 0; o < vpi.area[x]; o++)
            {
                int xPos = vpi.x + index / vpi.w;
                int yPos = vpi.y + index % vpi.w;

                int key = vpi.map[vpi.area[x + 1]];

                GridCell cell = MultiplayerGridManager.instance.gridCells[xPos][yPos];

                if (cell.CellStatus != key)
                {
                    cell.CellStatus = key;
                }

                index++;
            }
        }
    }
}
}
