/*
 * Holds the game's tuning values as a scene singleton: read-only properties over serialized
 * fields, plus settings persisted in PlayerPrefs. Awake sets the singleton and the custom-skin
 * folder. Start builds the gamma-converted palette and loads the name list. If online play was
 * unlocked but never reported, Start also sends that event. Color lookups cycle through the
 * palette and darken each repeat. Other scripts read everything through Values.instance, so this
 * object must wake before they use it.
 */
using System;
using UnityEngine;

namespace SecretIO
{
    public class Values : MonoBehaviour
    {
        public bool debugEnabled;

        #region Cross-Promotion
        [SerializeField]
        private float crossPromotionTimeOut;
        /// <summary>
        /// This timeout is passed to every cross-promotion server call made here and in
        /// CrossPromotionButton.
        /// </summary>
        public float CrossPromotionTimeOut { get { return crossPromotionTimeOut; } }
        #endregion

        #region Online
        [Header("Online Settings")]
        public int MinimumScoreForOnline;

        [SerializeField]
        public GameType GameType
        {
            // Stored as an int under Game_Type, and 0 when nothing has been saved.
            get { return (GameType)PlayerPrefs.GetInt("Game_Type", 0); }
            set { PlayerPrefs.SetInt("Game_Type", (int)value); }
        }

        public bool OnlineEnabled
        {
            get { return PlayerPrefs.GetInt("Online_Enabled", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("Online_Enabled", value ? 1 : 0);
                // The event is sent when online becomes enabled, has not been reported
                // successfully before, and no send is in progress. The in-flight flag blocks
                // duplicate sends until the callback runs. The stored result means a success is
                // not repeated in later sessions.
                if (!OnlineOpenSended && OnlineEnabled && !onlineUnlockedSending)
                {
                    onlineUnlockedSending = true;
                    StartCoroutine(CrossPromotionHandler.SendEventToServer("ONLINE_UNLOCKED", Application.version, instance.CrossPromotionTimeOut, (sended) =>
                    {
                        OnlineOpenSended = sended;
                        onlineUnlockedSending = false;
                    }));
                }
            }
        }

        /// <summary>
        /// Persisted success flag for the online-unlocked report. A failed send leaves it 0, so
        /// Start retries at the next launch.
        /// </summary>
        private bool OnlineOpenSended
        {
            get { return PlayerPrefs.GetInt("OnlineOpenSended", 0) == 1; }
            set { PlayerPrefs.SetInt("OnlineOpenSended", value ? 1 : 0); }
        }
        private bool onlineUnlockedSending;

        [SerializeField]
        private int maxConnectionTry;
        public int MaxConnectionTry
        {
            get
            {
                return maxConnectionTry;
            }
        }

        private long clockTime;
        public long ClockTime
        {
            get { return clockTime; }
            set { clockTime = value; }
        }
        #endregion

        #region Area Settings
        [SerializeField]
        [Header("Area Settings")]
        //It's gonna make a x x x area.
        private int areaSize;
        /// <summary>
        /// Side length of the area in cells. GridMeshHandler needs a divisor between 2 and 15 to
        /// split it.
        /// </summary>
        public int AreaSize { get { return areaSize; } }

        [SerializeField]
        private Color borderColor;
        public Color BorderColor { get { return borderColor; } }

        [SerializeField]
        private int baseSize;
        public int BaseSize { get { return baseSize; } }

        [SerializeField]
        private float gridSize;
        /// <summary>
        /// World units per cell.
        /// </summary>
        public float GridSize { get { return gridSize; } }

        [SerializeField]
        private int maxAISizeAtStart;
        public int MaxAISizeAtStart { get { return maxAISizeAtStart; } }
        #endregion

        #region Unit Settings
        [Header("Unit Settings")]

        [SerializeField]
        /// <summary>
        /// It represent how much times it occur to position in a second.
        /// For example if it is 5. Unit will be at 1 next position 5x time in a second.
        /// </summary>
        private float playerSpeed;
        /// <summary>
        /// Player multiplies this by Time.deltaTime and uses it as units per second in MoveTowards.
        /// </summary>
        public float PlayerSpeed { get { return playerSpeed; } }

        [SerializeField]
        private int maxPlayerSize;
        public int MaxPlayerSize { get { return maxPlayerSize; } }

        [SerializeField]
        private int minSpawnDist;
        public int MinSpawnDist { get { return minSpawnDist; } }

        [Header("Player Settings")]
        [HideInInspector]
        public int playerId = -1;

        [HideInInspector]
        public int playerBaseSize;

        [SerializeField]
        private Transform playerPrefab;
        public Transform PlayerPrefab
        {
            get
            {
                return playerPrefab;
            }
        }

        [SerializeField]
        private Transform aiPrefab;
        public Transform AiPrefab
        {
            get
            {
                return aiPrefab;
            }
        }

        [SerializeField]
        private Transform emptyUnitPrefab;
        public Transform EmptyUnitPrefab
        {
            get
            {
                return emptyUnitPrefab;
            }
        }

        [SerializeField]
        private Transform ghostUnitPrefab;
        public Transform GhostUnitPrefab
        {
            get
            {
                return ghostUnitPrefab;
            }
        }

        [SerializeField]
        private float fadeOutTime;
        public float FadeOutTime
        {
            get
            {
                return fadeOutTime;
            }
        }


        [HideInInspector]
        public string PlayerName
        {
            get
            {
                // Falls back to a fixed default name when none was saved.
                return PlayerPrefs.GetString("PlayerName", "landix.io");
            }
            set
            {
                PlayerPrefs.SetString("PlayerName", value);
            }
        }
        #endregion

        #region AI Settings
        [Header("AI Settings")]

        [SerializeField]
        private int maxTargetRange;
        public int MaxTargetRange { get { return maxTargetRange; } }

        [SerializeField]
        private int minTargetRange;
        public int MinTargetRange { get { return minTargetRange; } }

        [SerializeField]
        private int maxActionRange;
        public int MaxActionRange { get { return maxActionRange; } }

        [SerializeField]
        private int minActionRange;
        public int MinActionRange { get { return minActionRange; } }
        #endregion

        #region Camera Settings
        [Header("Camera Settings")]

        [SerializeField]
        private float minimumCameraSize;
        public float MinimumCameraSize { get { return minimumCameraSize; } }

        [SerializeField]
        private float maximumCameraSize;
        public float MaximumCameraSize { get { return maximumCameraSize; } }

        [SerializeField]
        private float[] cameraResizeValues;
        public float[] CameraResizeValues { get { return cameraResizeValues; } }

        [SerializeField]
        private float zoomSpeed;
        public float ZoomSpeed { get { return zoomSpeed; } }
        #endregion

        #region Controller

        /// <summary>
        /// Neither serialized nor persisted. Player reads it in OnEnable to pick its input events,
        /// so it must be set before the player is enabled.
        /// </summary>
        private ControllerType controllerType;
        public ControllerType ControllerType
        {
            get { return controllerType; }
            set { controllerType = value; }
        }
        #endregion

        #region Color Settings
        [Header("Color Settings")]
        public Color[] colors;
        [HideInInspector]
        public Color[] colors_var;
        #endregion

        #region Name Settings
        [HideInInspector]
        public string[] names;
        #endregion

        #region IncentivizedAds Settings
        [SerializeField]
        [Header("Incentivized Settings")]
        private int incentivizedSize;
        public int IncentivizedSize { get { return incentivizedSize; } }


        public int[] incentivizedShowGaps;
        #endregion

        #region RatePopup Settings

        [Header("Wanna Rate Popup Settings")]
        public RatePopupValues rate;

        [Header("Later Rate Settings")]
        public RatePopupValues laterRate;

        #endregion

        #region Custom Skins Settings
        private string customSkinsRootPath;
        /// <summary>
        /// Set in Awake to a CustomSkins folder under the persistent data path, with a trailing
        /// slash.
        /// </summary>
        public string CUSTOM_SKINS_ROOT_PATH { get { return customSkinsRootPath; } }
        #endregion

        /// <summary>
        /// Set by the first Awake, and null before that.
        /// </summary>
        public static Values instance = null;
        void Awake()
        {
            // A second copy destroys its own GameObject. Destroy is deferred to the end of the
            // frame, so the lines below still run for it.
            if (instance == null)
                instance = this;
            else
                Destroy(gameObject);

            GamePhoDebug.enabled = debugEnabled;

            customSkinsRootPath = Application.persistentDataPath + "/CustomSkins/";
        }

        void Start()
        {
            // Sized to match colors so the indexes line up one to one.
            colors_var = new Color[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                colors_var[i] = colors[i];
                // Color.gamma converts each color from linear to gamma space.
                colors_var[i] = colors_var[i].gamma;

                ReadNames();
            }

            // Sends the same report as the OnlineEnabled setter, retried here at launch when an
            // earlier send did not succeed.
            if (OnlineEnabled && !OnlineOpenSended)
            {
                onlineUnlockedSending = true;
                StartCoroutine(CrossPromotionHandler.SendEventToServer("ONLINE_UNLOCKED", Application.version, instance.CrossPromotionTimeOut, (sended) =>
                {
                    OnlineOpenSended = sended;
                    onlineUnlockedSending = false;
                }));
            }
        }

        void ReadNames()
        {
            TextAsset namesAsset = Resources.Load("name-list") as TextAsset;
            names = namesAsset.text.Split('\n');
        }

        public Color GetColor(int index)
        {
            // An index past the palette wraps around and darkens. With 8 colors, index 10 uses
            // colors[2] with 0.1 taken from red and blue once, and index 18 takes it twice.
            int colorIndex = index % colors.Length;
            int loopCount = index / colors.Length;

            // Color addition does not clamp, so many wraps can drive red and blue below zero.
            Color designatedColor = colors[colorIndex] + new Color(-0.1f, 0, -0.1f) * loopCount;
            return designatedColor;
        }

        public Color GetColor_Var(int index)
        {
            int colorIndex = index % colors.Length;
            int loopCount = index / colors.Length;

            // Applies the same wrap and darkening to the gamma-space palette, so it is valid only
            // after Start has filled colors_var.
            Color designatedColor = colors_var[colorIndex] + new Color(-0.1f, 0, -0.1f) * loopCount;
            return designatedColor;
        }
    }

    /// <summary>
    /// Inspector-set thresholds for a rate popup. Values holds one set under each of two inspector
    /// headers.
    /// </summary>
    [System.Serializable]
    public class RatePopupValues
    {
        [SerializeField]
        private int afterSession;
        public int AfterSession { get { return afterSession; } }

        [SerializeField]
        private int minScore;
        public int MinScore { get { return minScore; } }

        [SerializeField]
        private int minGameTime;
        public int MinGameTime { get { return minGameTime; } }
    }
}
