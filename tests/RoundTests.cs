using System;
using System.Linq;
using System.Reflection;
using SecretIO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Single-player rounds: the player's loop, the end of a round, the cell rules and the AI's return.
public class RoundTests : SceneTest
{
    static readonly string[] Keys = { "UpArrow", "RightArrow", "DownArrow", "LeftArrow" };
    static readonly string[] Buttons = { "UpButton", "RightButton", "DownButton", "LeftButton" };

    public RoundTests()
    {
        UnityEngine.Random.InitState(5);
    }

    static GridManager Grid { get { return GridManager.instance; } }

    static Unit Player { get { return Grid.Units[Values.instance.playerId - 1]; } }

    static bool InGame()
    {
        return Engine.RunUntil(() => UIScreenController.instance.CurrentScreenType == UIScreenType.Game, 5);
    }

    // Heading of a unit as a UnitDirection number, read from how it moves.
    static int Heading(Unit unit)
    {
        Vector3 from = unit.transform.position;
        Engine.Run(0.1f);
        Vector3 m = unit.transform.position - from;
        return Math.Abs(m.y) > Math.Abs(m.x) ? (m.y > 0 ? 0 : 2) : (m.x > 0 ? 1 : 3);
    }

    // Out of the base, two cells aside and back in with the arrow keys; returns the heading after.
    static int Loop(Unit player)
    {
        int d = Heading(player);
        Engine.Run(0.5f);
        Do("key " + Keys[(d + 1) % 4]);
        Engine.Run(0.2f);
        Do("key " + Keys[(d + 2) % 4]);
        Engine.Run(1.5f);
        return (d + 2) % 4;
    }

    // A round whose units all stand still on an empty map: only the cells a test sets change.
    static Unit[] FrozenRound()
    {
        Do("click PlayButton", "click TutorialCloseButton", "click ControllerOkButton");
        Assert.True(InGame());
        foreach (Unit u in Grid.Units)
            if (u != null) u.enabled = false;
        for (int i = 1; i < Values.instance.AreaSize - 1; i++)
            for (int j = 1; j < Values.instance.AreaSize - 1; j++)
            {
                Grid.GridCells[i][j].CellStatus = (int)CellStatus.Free;
                Grid.GridCells[i][j].statusActions.Clear();
            }
        return Grid.Units.Where(u => u != null && u.UnitType == UnitType.AI).ToArray();
    }

    static GridCell Cell(int x, int y, int status, params int[] actions)
    {
        GridCell c = Grid.GridCells[x][y];
        c.CellStatus = status;
        c.statusActions.AddRange(actions);
        return c;
    }

    // A 5x5 land of the unit at rows and columns 10 to 14.
    static void Land(int id)
    {
        for (int x = 10; x < 15; x++)
            for (int y = 10; y < 15; y++) Cell(x, y, 100 + id);
    }

    static int Cells(int status)
    {
        return Grid.GridCells.Sum(row => row.Count(c => c.CellStatus == status));
    }

    [Fact]
    public void PlayerClosesALoopWithTheArrowKeys()
    {
        Assert.Contains("popup: Tutorial", Do("click PlayButton", "show"));
        Assert.Contains("popup: SwichController", Do("click TutorialCloseButton", "show"));
        Do("click ControllerOkButton");
        Assert.True(InGame());
        Assert.Equal(8, Grid.Units.Count(u => u != null && u.UnitType == UnitType.AI));
        Unit player = Player;
        Loop(player);

        // 25 base cells, 8 of trail and the one they enclose.
        string shown = Do("show");
        Assert.Contains("CapturedBlocks: Captured blocks : 34", shown);
        Assert.Contains("PlayerRank: Rank : " + ScoreManager.instance.LastRank, shown);
        Assert.Equal(34, ScoreManager.instance.LastScore);
        Assert.All(Object.FindObjectOfType<ScoreUIController>().ranks, r => Assert.True(r.gameObject.activeSelf));
        Assert.Contains("Rank5Name: ", shown);
        Assert.Equal(34, Cells(100 + player.Id));
        for (int i = 0; i < Grid.GridCells.Length; i++)
            for (int j = 0; j < Grid.GridCells.Length; j++)
                if (Grid.GridCells[i][j].CellStatus == 100 + player.Id)
                    Assert.Equal((Color32)Values.instance.GetColor(player.Id), (Color32)GridMeshHandler.instance.GetGridColor(i, j));
        Vector3 cam = Camera.main.transform.position;
        Assert.Equal(player.transform.position.x, cam.x, 3);
        Assert.Equal(player.transform.position.y, cam.y, 3);
    }

    [Fact]
    public void RunningIntoTheBorderEndsTheRound()
    {
        Launch();
        Social.BestScores.Clear();
        LandixScene.Set(Values.instance, "maxPlayerSize", 2);
        // A later session goes straight in; the player is alone on the map.
        Do("click PlayButton");
        Assert.False(PopupController.instance.IsPopupOpen);
        Assert.True(InGame());
        Unit player = Player;
        int heading = Loop(player);

        // Then towards the nearest border, by the direction buttons.
        int row = (int)(player.transform.position.y / Values.instance.GridSize), col = (int)(player.transform.position.x / Values.instance.GridSize);
        int[] away = { Values.instance.AreaSize - row, Values.instance.AreaSize - col, row, col };
        Do("click " + Buttons[Enumerable.Range(0, 4).Where(k => k != (heading + 2) % 4).OrderBy(k => away[k]).First()]);
        Assert.True(Engine.RunUntil(() => Values.instance.playerId == -1, 12));
        Assert.Single(Object.FindObjectsOfType<Ghost>());
        Engine.Run(1.5f);

        Assert.Empty(Object.FindObjectsOfType<Ghost>());
        Assert.Equal(Values.instance.MaximumCameraSize, Camera.main.orthographicSize, 3);
        string shown = Do("show");
        Assert.Contains("screen: Main", shown);
        Assert.Contains("popup: ShareScreenshot", shown);
        Assert.Contains("HighscoreText: 34", shown);
        Assert.Contains("LastRankText: 1", shown);
        ScoreManager s = ScoreManager.instance;
        Assert.Equal(new[] { 34, 34, 0, 1, 1 }, new[] { s.LastScore, s.Highscore, s.LastKill, s.LastRank, s.BestRank });
        Assert.True(s.LastSurvive > 2 && s.BestSurvive == s.LastSurvive);
        Assert.Equal(34, Social.BestScores["landix_highscore"]);
        Assert.Equal(s.LastSurvive, Social.BestScores["landix_best_survive"]);
        // Rank 1: the screenshot carries the logo at its padding.
        Texture2D shot = CaptureScreenshot.instance.screenshotWithLogoTexture;
        Assert.Equal((Color32)Camera.main.backgroundColor, (Color32)shot.GetPixel(0, 0));
        Assert.NotEqual((Color32)shot.GetPixel(0, 0), (Color32)shot.GetPixel(40, 40));

        // Loading left for the menu and opened again: one new map and one player base.
        GameAnalyticsSDK.GameAnalytics.DesignEvents.Clear();
        UIScreenController.instance.OpenLoading();
        UIScreenController.instance.OpenMainMenu();
        UIScreenController.instance.OpenLoading();
        Assert.True(Engine.RunUntil(() => UIScreenController.instance.CurrentScreenType == UIScreenType.Game, 5));
        Engine.Run(2f);
        Assert.Single(GameAnalyticsSDK.GameAnalytics.DesignEvents, e => e == "New_Map_Creation");
        Assert.Single(Grid.Units, u => u != null && u.UnitType == UnitType.Player);
    }

    [Fact]
    public void CheckCellSettlesHeadOnTrailCutAndBorder()
    {
        Unit[] ai = FrozenRound();
        int[] id = ai.Select(u => u.Id).ToArray();
        Cell(30, 30, (int)CellStatus.Free, 300 + id[0], 300 + id[1]);        // head-on on free land: both die
        Cell(40, 40, 100 + id[2], 300 + id[2], 300 + id[3]); // head-on in 2's land: 3 dies, 2 kills
        GridCell cut = Cell(50, 50, 200 + id[4], 300 + id[5]); // 5 crosses 4's trail
        Cell(60, 60, 200 + id[6], 300 + id[6]);              // 6 on its own trail
        Cell(0, 70, -1, 300 + id[7]);                        // 7 on the border
        Engine.Frame();

        Assert.Equal(new[] { 2, 5 }, Enumerable.Range(0, 8).Where(i => Grid.Units[id[i] - 1] != null));
        Assert.Equal(1, ai[2].killCount);
        Assert.Equal(1, ai[5].killCount);
        Assert.Equal(300 + id[5], cut.CellStatus);
        Assert.Equal(6, Object.FindObjectsOfType<Ghost>().Length);
    }

    [Fact]
    public void FillPlayerAreaTakesTheEnclosedLandAndKillsTheUnitInside()
    {
        Unit[] ai = FrozenRound();
        int a = ai[0].Id, b = ai[1].Id;
        Land(a);
        // a's trail: up from its land at column 10, across row 20, down to it at column 14; inside: b's land and b.
        for (int x = 15; x <= 20; x++) { Cell(x, 10, 200 + a); Cell(x, 14, 200 + a); }
        for (int y = 11; y < 14; y++) Cell(20, y, 200 + a);
        Cell(16, 12, 100 + b); Cell(17, 12, 100 + b);
        Cell(18, 12, 300 + b, 300 + b);
        ai[0].RemovePreviousStatus(new GridPosition(14, 14), 300 + a); // a leaves its land beside its trail
        // c's land has a notch open to the outside at (31,32), which touches the enclosed cells only diagonally,
        // at (32,33); c's trail closes the bottom at row 34.
        int c = ai[2].Id;
        foreach (int[] p in new[] { new[] { 31, 31 }, new[] { 31, 33 }, new[] { 31, 34 }, new[] { 31, 35 }, new[] { 32, 31 }, new[] { 32, 32 },
            new[] { 32, 35 }, new[] { 33, 31 }, new[] { 33, 35 }, new[] { 34, 31 }, new[] { 34, 35 } })
            Cell(p[0], p[1], 100 + c);
        for (int y = 32; y < 35; y++) Cell(34, y, 200 + c);
        ai[2].RemovePreviousStatus(new GridPosition(34, 35), 300 + c);
        Engine.Frame();

        Assert.Equal(25 + 15 + 15, Cells(100 + a));
        Assert.Equal(15 + 15, Grid.SquaresClosedByPlayer[a]); // the claimed cells: trail and inside
        Assert.Equal(0, Cells(100 + b));
        Assert.Null(Grid.Units[b - 1]);
        Assert.Equal(1, ai[0].killCount);
        Assert.Equal(14 + 5, Cells(100 + c)); // its land and trail, and the five enclosed cells
    }

    [Fact]
    public void CameraStaysZoomedOutAboveTheLastStep()
    {
        Unit[] ai = FrozenRound();
        // Scores are counted when a unit dies: the player's land, above the last step, is counted with that.
        for (int x = 1; x < 61; x++)
            for (int y = 1; y < 61; y++) Cell(x, y, 100 + Values.instance.playerId);
        Grid.DeathList.Insert(0, ai[0].Id);
        Engine.Run(2f);
        Assert.Equal(3600, ScoreManager.instance.LastScore);
        Assert.Equal(Values.instance.MaximumCameraSize, Camera.main.orthographicSize, 3);
    }

    [Fact]
    public void AIFindsThePlayersTrailOnEachCellOfItsRings()
    {
        Unit ai = FrozenRound()[0];
        const BindingFlags hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        GridPosition at = (GridPosition)typeof(Unit).GetField("gridPosition", hidden).GetValue(ai);
        MethodInfo checkAround = typeof(AI).GetMethod("CheckAround", hidden);
        LandixScene.Set(ai, "actionRange", 2);
        foreach (GridPosition offset in new[] { new GridPosition(-1, 1), new GridPosition(2, -2), new GridPosition(0, -2) })
        {
            GridCell trail = Cell(at.X + offset.X, at.Y + offset.Y, 200 + Values.instance.playerId);
            object[] found = { null };
            Assert.True((bool)checkAround.Invoke(ai, found), "missed " + offset.X + "," + offset.Y);
            Assert.Equal(trail.position, (GridPosition)found[0]);
            trail.CellStatus = (int)CellStatus.Free;
        }
        // Beyond actionRange: not found.
        Cell(at.X + 2, at.Y - 4, 200 + Values.instance.playerId);
        Assert.False((bool)checkAround.Invoke(ai, new object[] { null }));
    }

    [Fact]
    public void DeadAIComesBackWithANewBase()
    {
        Unit[] ai = FrozenRound();
        int id = ai[0].Id;
        Land(id);
        Grid.DeathList.Insert(0, id);
        Engine.Frame();
        Assert.Null(Grid.Units[id - 1]);
        Assert.Equal(0, Cells(100 + id));

        Assert.True(Engine.RunUntil(() => Grid.Units[id - 1] != null, 2.5f));
        Engine.Run(0.1f);
        Unit back = Grid.Units[id - 1];
        Assert.True(back.UnitType == UnitType.AI && back.enabled);
        Assert.Equal(Values.instance.BaseSize * Values.instance.BaseSize, Cells(100 + id));
    }
}
