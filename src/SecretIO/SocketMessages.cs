/*
 * Defines the serializable request payloads for fetching the server list and for verifying a
 * chosen server; each struct only stores its constructor arguments.
 */
using UnityEngine;

namespace SecretIO {
    [System.Serializable]
    public struct ServerListRequest
    {
        public string gameName;
        public string udid;
        public string version;

        public ServerListRequest(string gameName, string udid, string version)
        {
            this.gameName = gameName;
            this.udid = udid;
            this.version = version;
        }
    }

    /// <summary>
    /// Carries a token and the device udid, plus an isBigger flag as JoinRequest also does.
    /// </summary>
    [System.Serializable]
    public struct VerifyServerRequest
    {
        public string token;
        public string udid;
        public bool isBigger;

        public VerifyServerRequest(string token, string udid, bool isBigger)
        {
            this.token = token;
            this.udid = udid;
            this.isBigger = isBigger;
        }
    }
}
