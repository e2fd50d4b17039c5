/*
 * Defines the serializable payloads exchanged with the game server during play. JoinRequest and
 * DirectionInfo set their type field to "join" and "turn" in their constructors, so every instance
 * built through a constructor carries that tag, while ScoreInfo holds one player's id, name and
 * score.
 */
using UnityEngine;

namespace SecretIO {
    [System.Serializable]
    struct JoinRequest
    {
        public string type;
        public string name;
        public string imageData;
        public bool isBigger;
        public int vpW;
        public int vpH;
        public string[] skin;
        public GridPosition position;

        public JoinRequest(string name, string imageData, bool isBigger, int vpW, int vpH, string[] skin, GridPosition position)
        {
            type = "join";
            this.name = name;
            this.imageData = imageData;
            this.isBigger = isBigger;
            this.vpW = vpW;
            this.vpH = vpH;
            this.skin = skin;
            this.position = position;
        }
    }

    /// <summary>
    /// JoinRequest and DirectionInfo have no access modifier, so only this assembly can use them.
    /// </summary>
    [System.Serializable]
    struct DirectionInfo
    {
        public string type;
        public int direction;

        public DirectionInfo(int dir)
        {
            this.type = "turn";
            this.direction = dir;
        }
    }

    [System.Serializable]
    public struct ScoreInfo
    {
        public int id;
        public int score;
        public string name;

        public ScoreInfo(int id, string name, int score)
        {
            this.id = id;
            this.name = name;
            this.score = score;
        }
    }
}
