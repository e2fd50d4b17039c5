// Socket and lobby messages the client reads (JsonUtility, public fields). Every socket message
// carries the int "type" read through EventTypeEvent (WebSocketCommunication.EventType order).
// Messages read by SecretIO files without "using SecretIO.Data" sit in SecretIO itself.
using System;
using System.Collections.Generic;

namespace SecretIO
{
    [Serializable]
    public class EventTypeEvent
    {
        public int type;
    }

    [Serializable]
    public class InitializeEvent
    {
        public int id;
        public int direction;
        public int x;
        public int y;
        public long clock;
        public PlayerInfo[] players;
    }

    [Serializable]
    public class MoveEvent
    {
        public long clock;
        public List<ViewportPlayerInfo> players;
    }

    [Serializable]
    public class ViewportEvent
    {
        public long clock;
        public ViewportInfo viewport;
    }

    [Serializable]
    public class PlayerInfo
    {
        public int id;
        public string name;
        public string imageData;
        public string[] skinInfo;
    }

    [Serializable]
    public class ViewportPlayerInfo
    {
        public int id;
        public int direction;
        public int x;
        public int y;
    }

    // area: run-length pairs (count, index into map); cell i of the runs is at (x + i / w, y + i % w).
    [Serializable]
    public class ViewportInfo
    {
        public int x;
        public int y;
        public int w;
        public int[] area;
        public int[] map;
    }

    // Lobby answers: data is the AES text (GamePhoSecurity, onlineKey) of the nested Data as JSON.
    [Serializable]
    public class ServerListResponse
    {
        public string data;

        [Serializable]
        public class Data
        {
            public string[] servers;
            public string token;
        }
    }

    [Serializable]
    public class VerifyServerResponse
    {
        public string data;

        [Serializable]
        public class Data
        {
            public string ws;
            public GridPosition position;
        }
    }
}

namespace SecretIO.Data
{
    [Serializable]
    public class ServerInfoEvent
    {
        public int areaSize;
        public int maxPlayerCount;
    }

    [Serializable]
    public class PlayerConnectedEvent
    {
        public PlayerInfo player;
    }

    [Serializable]
    public class PlayerDiedEvent
    {
        public int id;
    }

    [Serializable]
    public class ScoreEvent
    {
        public ScoreInfo[] scores;
    }

    [Serializable]
    public class MurderEvent
    {
        public int murderer;
        public int victim;
    }

    [Serializable]
    public class AreaFillEvent
    {
        public int id;
    }

    [Serializable]
    public class KickedOutEvent
    {
    }
}
