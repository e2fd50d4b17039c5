// Numbers that are stored or sent keep fixed values: UnitDirection/DPadDirection go on the wire and
// through (int) casts, GameType is saved in PlayerPrefs, CellStatus is the base of the grid statuses.

public enum DPadDirection
{
    Up = 0,
    Right = 1,
    Down = 2,
    Left = 3,
    None = 4
}

namespace SecretIO
{
    public enum UIScreenType
    {
        Main,
        Game,
        Pause,
        Loading,
        GameOver,
        Shop,
        Settings,
        Item,
        CustomSkin
    }

    public enum GameType
    {
        Single = 0,
        Multi = 1
    }

    public enum ControllerType
    {
        DPadLeft,
        DPadRight,
        Swipe
    }

    public enum UnitType
    {
        Player,
        AI
    }

    public enum CellStatus
    {
        Base = 100,
        Area = 200,
        StatusWithBase = 300,
        Free = 500
    }

    public enum UnitDirection
    {
        Up = 0,
        Right = 1,
        Down = 2,
        Left = 3
    }

    public enum Swipe
    {
        Up,
        Right,
        Down,
        Left
    }

    public enum AudioClipType
    {
        Coin,
        EarnCoin,
        Score,
        GameOver
    }

    public enum PopupType
    {
        Congrats,
        ConnectionLost,
        OnlineUnlocked,
        ShareCurrentSkin,
        ShareScreenshot,
        SwichController,
        Tutorial,
        WaitForOnline
    }
}
