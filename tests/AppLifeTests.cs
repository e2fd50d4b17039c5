/*
 * Drives the app with text commands through Do, advances engine time with Run and RunUntil, and
 * checks the result through singleton instances, private fields read by reflection and the local
 * server's request log. StartRound seeds Random before pressing Play, so a round is repeatable.
 * Count reads the grid's per-cell status codes, which the AIOV2 test uses to measure a unit's
 * trail and area. The last two tests place components by hand and wire them as the scene would.
 */
using System;
using System.Linq;
using System.Reflection;
using GameAnalyticsSDK;
using SecretIO;
using UnityEngine;
using Xunit;

// Push notifications and the banner queue, scene reload, pause and resume, the FPS label, and the components
// nothing in the scene places (AIOV2, GridMeshManager), placed here as a scene would.
public class AppLifeTests : SceneTest
{
    public override void Dispose()
    {
        // This runs before the base cleanup, so a test that started the server or switched to
        // wall-clock time leaves neither on for the next test.
        StandInServer.Stop();
        Engine.RealTime = false;
        base.Dispose();
    }

    static bool On(UIScreenType screen) { return UIScreenController.instance.CurrentScreenType == screen; }

    static object Field(object target, string name)
    {
        // A misspelt name makes GetField return null, so GetValue throws and the test fails rather
        // than reading nothing.
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    // A second launch (no tutorial), then Play until the round runs.
    static void StartRound(int seed)
    {
        UnityEngine.Random.InitState(seed);
        Do("click PlayButton");
        // A positive playerId marks a live player unit; the game screen must show one within 10 s
        // of engine time.
        Assert.True(Engine.RunUntil(() => On(UIScreenType.Game) && Values.instance.playerId > 0, 10), "no round after Play");
    }

    static int Count(int status)
    {
        // Sums, over every row, the cells whose status equals the given code. The tests add a
        // unit's id to a base code, as their messages show: 100 + id for its area, 200 + id for
        // its trail and 300 + id for its head, so for unit 4, Count(204) counts its trail cells.
        return GridManager.instance.GridCells.Sum(row => row.Count(c => c.CellStatus == status));
    }

    [Fact]
    public void NotificationIsReceivedAndItsOpeningReportedAndBannersQueue()
    {
        // The list is cleared under a lock on itself, so the check below sees only design events
        // raised after this point.
        lock (GameAnalytics.DesignEvents) GameAnalytics.DesignEvents.Clear();
        string output = Do("notify Double points tonight", "notify second");
        Assert.Contains("HandleNotificationReceived: Double points tonight", output);
        Assert.Contains("ApplicationOpenedWithNotification", GameAnalytics.DesignEvents);

        NotificationSystem banner = NotificationSystem.instance;
        // The two banners queue: at 0.5 s the first text shows with the view at y 0, by 2.5 s the
        // second has replaced it, and by 4.5 s the view is back at y 150 with the queue empty.
        Engine.Run(0.5f);
        Assert.Contains("NotificationText: Notification received with text: Double points tonight", Do("show"));
        Assert.Equal(0f, banner.notificationView.anchoredPosition.y);
        Engine.Run(2f);
        Assert.Equal("Notification received with text: second", banner.notificationText.text);
        Engine.Run(2f);
        Assert.Equal(150f, banner.notificationView.anchoredPosition.y);
        Do("notify third");
        Engine.Run(0.5f);
        Assert.Equal("Notification received with text: third", banner.notificationText.text);
    }

    [Fact]
    public void ReloadRebuildsTheSceneKeepsSkinHandlerAndLeavesAWorkingMenu()
    {
        UIScreenController oldScreens = UIScreenController.instance;
        PopupController oldPopups = PopupController.instance;
        Values oldValues = Values.instance;
        SkinHandler skins = SkinHandler.instance;
        Do("click SettingsButton", "click ReloadButton");
        Engine.Run(0.5f);

        // Unity's overloaded equality makes a destroyed object equal null, so all three being null
        // means the old scene was torn down.
        Assert.True(oldScreens == null && oldPopups == null && oldValues == null, "the old scene is not gone");
        Assert.Same(UnityEngine.Object.FindObjectOfType<UIScreenController>(), UIScreenController.instance);
        Assert.Same(UnityEngine.Object.FindObjectOfType<PopupController>(), PopupController.instance);
        Assert.Same(UnityEngine.Object.FindObjectOfType<Values>(), Values.instance);
        // The reload keeps the same skin handler and adds no second object carrying one.
        Assert.Same(skins, SkinHandler.instance);
        Assert.Single(Engine.AllObjects, go => go.GetComponent<SkinHandler>() != null);
        Assert.Equal(2, UIScreenController.instance.SessionCount);

        string shown = Do("show");
        Assert.Contains("screen: Main", shown);
        Assert.Matches(@"gui: [\d.]+ ms \(\d+ fps\)", shown);
        StartRound(1);
    }

    [Fact]
    public void ResumeDuringARoundKillsThePlayerAndEndsTheRound()
    {
        Launch();
        StartRound(2);
        int sessions = UIScreenController.instance.SessionCount;
        Do("pause");
        // Pausing for a second leaves the unit alive; the resume then kills it (playerId -1)
        // within half a second.
        Engine.Run(1f);
        Assert.True(Values.instance.playerId > 0, "the unit died while away");
        Do("resume");
        Assert.True(Engine.RunUntil(() => Values.instance.playerId == -1, 0.5f), "the unit lives on after resume");
        Assert.True(Engine.RunUntil(() => On(UIScreenType.Main), 5), "the round did not end");
        // A short absence does not count as a new session.
        Assert.Equal(sessions, UIScreenController.instance.SessionCount);
    }

    [Fact]
    public void AMinuteAwayCountsASessionRefetchesThePromotionAndResetsTheAdCooldown()
    {
        StandInServer.Start(LobbyPort, PromoPort);
        Engine.RealTime = true;
        MainMenuController menu = UnityEngine.Object.FindObjectOfType<MainMenuController>();
        Do("click WatchAdButton");
        // Watching an ad starts a nonzero cooldown, which the long absence must reset.
        Assert.NotEqual(0, (int)Field(menu, "countDownForIncentivizedAd"));
        int sessions = UIScreenController.instance.SessionCount;
        // The log is emptied so that only requests made after the resume can satisfy the wait
        // below.
        lock (StandInServer.Log) StandInServer.Log.Clear();

        Do("pause");
        // The time away is measured with the wall clock: the pause is moved a minute back rather than waited.
        LandixScene.Set(UIScreenController.instance, "pauseTime", DateTime.Now.AddSeconds(-60));
        Do("resume");

        Assert.Equal(sessions + 1, UIScreenController.instance.SessionCount);
        Assert.Equal(0, (int)Field(menu, "countDownForIncentivizedAd"));
        Assert.Equal(0, (int)Field(menu, "watchAdClickCount"));
        // The refetch carries the new session number: if sessions was 1, a log line starting
        // "promo ads:" and ending "session=2" must appear within 5 s.
        Assert.True(Engine.RunUntil(() => { lock (StandInServer.Log) return StandInServer.Log.Any(l => l.StartsWith("promo ads:") && l.EndsWith("session=" + (sessions + 1))); }, 5),
            "no cross-promotion refetch");
    }

    [Fact]
    public void AIOV2OnARoundsUnitMovesClaimsCellsAndKeysSwitchItsBehaviour()
    {
        Launch();
        StartRound(5);
        // An AI unit of the round, on the cell its head marks, takes AIOV2 in place of its AI.
        Unit[] units = GridManager.instance.Units;
        GridCell[] cells = GridManager.instance.GridCells.SelectMany(row => row).ToArray();
        // This finds an AI unit whose head code, 300 + id, is on the grid; null entries in units
        // are skipped.
        int k = Array.FindIndex(units, u => u != null && u.UnitType == UnitType.AI && cells.Any(c => c.CellStatus == 300 + u.Id));
        Unit ai = units[k];
        int id = ai.Id, area = Count(100 + id);
        // The old AI is disabled so that only AIOV2 moves the unit from here on.
        ai.enabled = false;
        AIOV2 v2 = ai.gameObject.AddComponent<AIOV2>();
        v2.headSpriteRenderer = ai.headSpriteRenderer;
        v2.animator = ai.animator;
        v2.Initialize(id, ai.UnitName, cells.First(c => c.CellStatus == 300 + id).position, UnitDirection.Up);
        // Putting it into the units array at index k lets the grid's unit list reach AIOV2, which
        // the final assert confirms.
        units[k] = v2;
        Vector3 start = v2.transform.position;

        Engine.Run(1.5f);
        Assert.NotEqual(start, v2.transform.position);
        Assert.True(Count(200 + id) > 0, "AIOV2 left no trail");
        Assert.Equal(AIOV2.AIBehaviour.MiniExpander, v2.curAIBehaviour);
        Do("key A");
        Assert.Equal(AIOV2.AIBehaviour.BloodThirst, v2.curAIBehaviour);
        // Safe heads for its own base: the trail closes and the enclosed cells become its area.
        Do("key G");
        Assert.Equal(AIOV2.AIBehaviour.Safe, v2.curAIBehaviour);
        Assert.True(Engine.RunUntil(() => Count(100 + id) > area, 8), "AIOV2 claimed no cells");
        Assert.Same(v2, units[k]);
    }

    [Fact]
    public void GridMeshManagerRoutesACellToItsTile()
    {
        GameObject go = new GameObject("GridMeshManager");
        // The object stays inactive while the tiles are added, because Unity wakes a component on
        // an inactive object only when the object is activated.
        go.SetActive(false);
        GridMeshManager manager = go.AddComponent<GridMeshManager>();
        manager.meshes = new GridMesh[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject tile = new GameObject("Tile" + i);
            tile.transform.SetParent(go.transform, false);
            manager.meshes[i] = tile.AddComponent<GridMesh>();
            manager.meshes[i].DefaultColor = new Color32(235, 235, 235, 255);
        }
        go.SetActive(true);
        Engine.Frame();

        // The tiles split the grid at half the area size: if AreaSize were 100 and GridSize 1,
        // edge would be 50, tile 2 would sit at (0, 50) and tile 1 at (50, 0).
        int half = Values.instance.AreaSize / 2;
        float edge = half * Values.instance.GridSize;
        Assert.Equal(new Vector3(0, edge, 0), manager.meshes[2].transform.position);
        Assert.Equal(new Vector3(edge, 0, 0), manager.meshes[1].transform.position);

        // Index half + 7 lies past the split, so the colour lands in tile 2 at local (7, 3); with
        // half 50 that is index 57. The other tiles stay uncoloured.
        manager.ChangeGridColor(half + 7, 3, Color.red, 2, Time.realtimeSinceStartup);
        Assert.Equal(Color.red, manager.meshes[2].GetGridColor(7, 3));
        Assert.Equal(Color.red, manager.GetGridColor(half + 7, 3));
        foreach (int i in new[] { 0, 1, 3 }) Assert.NotEqual(Color.red, manager.meshes[i].GetGridColor(7, 3));

        int row, column;
        manager.GetGridIndexes(manager.GetGridPosition(3, half + 7), out row, out column);
        Assert.Equal(new[] { 3, half + 7 }, new[] { row, column });

        // A second manager that awakes leaves the first one in place.
        GameObject second = new GameObject("GridMeshManager2");
        second.AddComponent<GridMeshManager>();
        Engine.Frame();
        // The duplicate removes its own component, which then compares equal to null, while
        // instance still points to the first manager.
        Assert.True(GridMeshManager.instance != null && GridMeshManager.instance == manager);
        Assert.True(second.GetComponent<GridMeshManager>() == null);
    }
}
