using System.Linq;
using SecretIO;
using UnityEngine;
using Xunit;

// Online play through the stand-in server, started here on this test's ports; frames keep real time.
public class OnlineTests : SceneTest
{
    public OnlineTests()
    {
        Engine.RealTime = true;
    }

    public override void Dispose()
    {
        // The server goes first and the sockets' close events run in this scene, not in the next test's.
        StandInServer.Stop();
        StandInServer.AreaSize = 100;
        Engine.Run(0.5f);
        Engine.RealTime = false;
        base.Dispose();
    }

    static string[] ServerLog() { lock (StandInServer.Log) return StandInServer.Log.ToArray(); }

    static bool On(UIScreenType screen) { return UIScreenController.instance.CurrentScreenType == screen; }

    // A launch with a high score above MinimumScoreForOnline: the OnlineUnlocked popup and the online mode chosen.
    void LaunchUnlocked()
    {
        ScoreManager.instance.LastScore = Values.instance.MinimumScoreForOnline + 1;
        Launch();
        Assert.Equal(PopupType.OnlineUnlocked, PopupController.instance.CurrentPopupType);
        Assert.True(Values.instance.OnlineEnabled);
        Assert.Equal(GameType.Multi, Values.instance.GameType);
    }

    MultiplayerUnit Join()
    {
        Do("click PlayButton");
        Assert.True(Engine.RunUntil(() => On(UIScreenType.Game), 10), "no Game screen after Play");
        MultiplayerUnit me = MultiplayerGridManager.instance.multiplayerUnits[Values.instance.playerId - 1];
        Assert.True(me.gameObject.activeSelf);
        return me;
    }

    // Turns by D-pad or swipe towards the nearer side border; the server then moves the unit along the new axis.
    static void Turn(MultiplayerUnit me, string how)
    {
        bool alongX = me.nextDirection == UnitDirection.Up || me.nextDirection == UnitDirection.Down;
        int across = alongX ? me.gridPosition.Y : me.gridPosition.X;
        string turn = alongX ? (across < 50 ? "left" : "right") : (across < 50 ? "down" : "up");
        int sign = turn == "left" || turn == "down" ? -1 : 1;
        Do(how + " " + turn);
        Assert.True(Engine.RunUntil(() => sign * ((alongX ? me.gridPosition.Y : me.gridPosition.X) - across) >= 2, 3), "the turn did not reach the server");
    }

    [Fact]
    public void AnOnlineRoundJoinsTurnsShowsScoresAndEndsAtTheBorder()
    {
        StandInServer.Start(LobbyPort, PromoPort);
        LaunchUnlocked();
        MultiplayerUnit me = Join();
        string[] log = ServerLog();
        Assert.Contains(log, l => l.StartsWith("lobby: game=Landix"));
        Assert.Contains(log, l => l.StartsWith("verify: "));
        Assert.Contains(log, l => l.StartsWith("join: id=" + me.id + " landix.io"));

        // Scores and the viewport: the own 3x3 base in the rank list and painted in the player's colour.
        Assert.True(Engine.RunUntil(() => Do("show").Contains("Rank1Name: landix.io"), 3));
        Assert.Contains("CapturedBlocks: Captured blocks : 9", Do("show"));
        GridPosition start = me.gridPosition;
        int x0 = start.X, y0 = start.Y;
        GridMeshHandler mesh = Object.FindObjectOfType<GridMeshHandler>();
        Assert.Equal(100 + me.id, MultiplayerGridManager.instance.gridCells[x0][y0].CellStatus);
        Color32 mine = Values.instance.GetColor(me.id);
        Assert.True(Engine.RunUntil(() => ((Color32)mesh.GetGridColor(x0, y0)).Equals(mine), 2), "the base is not painted");

        // Heading out: the trail is shown in the viewport. The socket's kill and area messages as the server words
        // them: the kill count (only the player's own kills) and the shining.
        Assert.True(Engine.RunUntil(() => MultiplayerGridManager.instance.gridCells[me.gridPosition.X][me.gridPosition.Y].CellStatus == 200 + me.id, 2));
        WebSocketCommunication socket = MultiplayerGridManager.instance.webSocketCommunication;
        socket.HandleMessage("{\"type\":8,\"murderer\":" + me.id + ",\"victim\":" + (me.id + 1) + "}");
        socket.HandleMessage("{\"type\":8,\"murderer\":" + (me.id + 1) + ",\"victim\":" + (me.id + 2) + "}");
        Assert.Contains("KillCount: Kills : 1", Do("show"));
        socket.HandleMessage("{\"type\":4,\"id\":" + me.id + "}");
        Assert.Equal("Shining", me.animator.GetPlayedState(0));

        Turn(me, "dpad");
        // Straight on into the border: closed with 3001, then the menu with the online results.
        Assert.True(Engine.RunUntil(() => On(UIScreenType.Main), 12), "no death at the border");
        Assert.Contains(ServerLog(), l => l == "died: id=" + me.id + " landix.io hit the border");
        Assert.False(me.gameObject.activeSelf);
        MainMenuController menu = Object.FindObjectOfType<MainMenuController>();
        Assert.Equal(9, ScoreManager.instance.OnlineLastScore);
        Assert.Equal(1, ScoreManager.instance.OnlineLastKill);
        Assert.Equal(1, ScoreManager.instance.OnlineLastRank);
        Assert.Equal("9", menu.lastScoreText.text);
        Assert.Equal("1", menu.lastRankText.text);
        Assert.Equal("1", menu.lastKillText.text);
        Assert.True(ScoreManager.instance.OnlineLastSurvive > 0);
        Assert.Equal(PopupType.ShareScreenshot, PopupController.instance.CurrentPopupType);
    }

    [Fact]
    public void OnlineStaysLockedUpToTheMinimumScore()
    {
        ScoreManager.instance.LastScore = Values.instance.MinimumScoreForOnline;
        Launch();
        MainMenuController menu = Object.FindObjectOfType<MainMenuController>();
        Do("toggle MultiplayerToggle on");
        Assert.Equal(PopupType.WaitForOnline, PopupController.instance.CurrentPopupType);
        Assert.False(menu.multiplayerToggle.isOn);
        Assert.True(menu.multiplayerToggle.interactable);
        Assert.Equal(GameType.Single, Values.instance.GameType);
    }

    [Fact]
    public void ConnectionErrorsReachTheConnectionLostPopup()
    {
        // The server down: the lobby cannot be reached.
        LaunchUnlocked();
        Do("click PlayButton");
        Assert.True(Engine.RunUntil(() => PopupController.instance.CurrentPopupType == PopupType.ConnectionLost, 10));
        Assert.Contains("ConnectionLostText: " + LanguageHandler.language.connectionLost.checkConnection, Do("show"));
        Assert.True(On(UIScreenType.Main));

        // No room on the map: each join is closed with 3002, which asks for the list again until the tries run out.
        StandInServer.AreaSize = 6;
        StandInServer.Start(LobbyPort, PromoPort);
        Launch();
        Do("click PlayButton");
        Assert.True(Engine.RunUntil(() => PopupController.instance.CurrentPopupType == PopupType.ConnectionLost, 15));
        Assert.Contains("ConnectionLostText: " + LanguageHandler.language.connectionLost.noAvailableRoom, Do("show"));
        Assert.Equal(Values.instance.MaxConnectionTry + 1, ServerLog().Count(l => l.StartsWith("lobby: ")));
        Assert.Equal(Values.instance.MaxConnectionTry + 1, ServerLog().Count(l => l == "join refused: no space"));
        Assert.True(On(UIScreenType.Main));

        // The server going away in a round: any other close code gives the default text and the menu.
        StandInServer.AreaSize = 100;
        StandInServer.Start(LobbyPort, PromoPort);
        Launch();
        Join();
        StandInServer.Stop();
        Assert.True(Engine.RunUntil(() => PopupController.instance.CurrentPopupType == PopupType.ConnectionLost, 5));
        Assert.Contains("ConnectionLostText: " + LanguageHandler.language.connectionLost.defaultMessage, Do("show"));
        Assert.True(On(UIScreenType.Main));
    }

    [Fact]
    public void KickedOutJoinsAgain()
    {
        StandInServer.Start(LobbyPort, PromoPort);
        LaunchUnlocked();
        Values.instance.ControllerType = ControllerType.Swipe;
        Join();
        lock (GameAnalyticsSDK.GameAnalytics.DesignEvents) GameAnalyticsSDK.GameAnalytics.DesignEvents.Clear();
        Assert.True(StandInServer.KickOut(Values.instance.playerId));
        Assert.True(Engine.RunUntil(() => ServerLog().Count(l => l.StartsWith("join: ")) == 2 && On(UIScreenType.Game), 10), "no second join");
        // The closed socket of the kick-out is no lost connection.
        Assert.DoesNotContain("ConnectionLost", GameAnalyticsSDK.GameAnalytics.DesignEvents);
        Assert.NotEqual(PopupType.ConnectionLost, PopupController.instance.CurrentPopupType);
        MultiplayerUnit me = MultiplayerGridManager.instance.multiplayerUnits[Values.instance.playerId - 1];
        Assert.True(me.gameObject.activeSelf);
        Turn(me, "swipe");

        // Back under its id, the player's unit keeps the clock at the server's step (133 ms) while no message sets it.
        StandInServer.Stop();
        Assert.True(Engine.RunUntil(() => On(UIScreenType.Main), 5));
        long clock = Values.instance.ClockTime;
        Engine.Run(1f);
        Assert.InRange(Values.instance.ClockTime - clock, 3, 9);
    }

    [Fact]
    public void TheBotJoinsBesideThePlayerAndIsAnnounced()
    {
        StandInServer.Start(LobbyPort, PromoPort);
        Assert.Contains("play an online round first", Do("bot"));
        LaunchUnlocked();
        MultiplayerUnit me = Join();

        Assert.Contains("bot added", Do("bot"));
        MultiplayerAI bot = Object.FindObjectOfType<MultiplayerAI>();
        // The bot's Init and the player's PlayerConnected come over two sockets, in either order.
        Assert.True(Engine.RunUntil(() => bot.id > 0 && !string.IsNullOrEmpty(MultiplayerGridManager.instance.multiplayerUnits[bot.id - 1].nameText.text), 10), "the bot did not join");
        MultiplayerUnit other = MultiplayerGridManager.instance.multiplayerUnits[bot.id - 1];
        string name = other.nameText.text;
        Assert.Contains(ServerLog(), l => l.StartsWith("join: id=" + bot.id + " " + name + " "));
        Assert.Contains(name, Values.instance.names);
        Assert.True(Engine.RunUntil(() => Do("show").Contains(": " + name), 3), "the bot is not in the rank list");

        // It plays: its unit moves on the player's screen as the server reports it.
        Assert.True(Engine.RunUntil(() => other.gameObject.activeSelf, 3), "the bot is not in view");
        GridPosition at = bot.gridPosition;
        Assert.True(Engine.RunUntil(() => !bot.gridPosition.Equals(at), 3));

        // An Init places the bot and its first target lies around the spawn cell, not where it stood.
        GridPosition spawn = new GridPosition(bot.gridPosition.X < 50 ? 80 : 20, bot.gridPosition.Y < 50 ? 80 : 20);
        bot.HandleMessage("{\"type\":1,\"id\":" + bot.id + ",\"x\":" + spawn.X + ",\"y\":" + spawn.Y + ",\"direction\":0}");
        Assert.True(GridPosition.Distance(bot.targetPosition, spawn) <= Values.instance.MaxTargetRange);
    }
}
