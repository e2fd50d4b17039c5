/*
 * Saves last and best results in PlayerPrefs for offline and online play, with the online keys
 * carrying an "Online" prefix. Setting a Last value updates the matching best when it improves:
 * higher is better for score, kills and survive, lower for rank. Each best setter except rank
 * reports the new value to SocialPlatformsManager, passing true as an extra argument for online
 * values. Maximum scores are derived from the area size.
 */
using UnityEngine;

namespace SecretIO
{
	public class ScoreManager : MonoBehaviour 
	{
		public static ScoreManager instance = null;

		void Awake ()
		{
			if (instance == null)
				instance = this;
			else
				Destroy(gameObject);

			// Values.instance must exist before this Awake runs. For example, AreaSize 12 gives
			// (12 - 2)^2 = 100; the float from Mathf.Pow is truncated by the cast.
			maximumScore = (int)Mathf.Pow(Values.instance.AreaSize -2,2);
		}

		private int maximumScore;
		public int MaximumScore {
			get {
				return maximumScore;
			}
		}

		/// <summary>
		/// The setter is private, so a new highscore is written only through LastScore.
		/// </summary>
		public int Highscore
		{
			get
			{
				return PlayerPrefs.GetInt("HighScore", 0);
			}
			private set
			{
				PlayerPrefs.SetInt("HighScore", value);
				SocialPlatformsManager.instance.SendHighscore(value);
			}
		}
		public int LastScore
		{
			get
			{
				return PlayerPrefs.GetInt("LastScore", 0);
			}
			set
			{
				PlayerPrefs.SetInt("LastScore", value);

				if (value > Highscore)
				{
					Highscore = value;
				}
			}
		}
		public int LastRank
		{
			get
			{
				// The default of int.MaxValue means any first saved rank below it becomes
				// BestRank, since lower is better.
				return PlayerPrefs.GetInt("LastRank", int.MaxValue);
			}
			set
			{
				PlayerPrefs.SetInt("LastRank", value);

				if (value < BestRank)
				{
					BestRank = value;
				}
			}
		}
		/// <summary>
		/// Unlike the other best values, this one is not reported to SocialPlatformsManager.
		/// </summary>
		public int BestRank
		{
			get
			{
				return PlayerPrefs.GetInt("BestRank", int.MaxValue);
			}
			set
			{
				PlayerPrefs.SetInt("BestRank", value);
			}
		}
		public int LastKill
		{
			get
			{
				return PlayerPrefs.GetInt("LastKill", 0);
			}
			set
			{
				PlayerPrefs.SetInt("LastKill", value);

				if (value > BestKill)
				{
					BestKill = value;
				}
			}
		}
		public int BestKill
		{
			get
			{
				return PlayerPrefs.GetInt("BestKill", 0);
			}
			set
			{
				PlayerPrefs.SetInt("BestKill", value);
				SocialPlatformsManager.instance.SendBestKill(value);
			}
		}
		public int LastSurvive
		{
			get
			{
				return PlayerPrefs.GetInt("LastSurvive", 0);
			}
			set
			{
				PlayerPrefs.SetInt("LastSurvive", value);

				if (value > BestSurvive)
				{
					BestSurvive = value;
				}
			}
		}
		public int BestSurvive
		{
			get
			{
				return PlayerPrefs.GetInt("BestSurvive", 0);
			}
			set
			{
				PlayerPrefs.SetInt("BestSurvive", value);
				SocialPlatformsManager.instance.SendBestSurvive(value);
			}
		}

		#region ONLINE
		private int onlineMaximumScore;
		public int OnlineMaximumScore {
			get {
				return onlineMaximumScore;
			}
		}
		public void SetOnlineMaximumScoreFromAreaSize(int areaSize)
		{
			// Uses the same formula as MaximumScore but with a caller-supplied size; for example,
			// 22 gives 400. OnlineMaximumScore stays 0 until this is called.
			onlineMaximumScore = (int)Mathf.Pow(areaSize -2,2);
		}

		public int OnlineHighscore
		{
			get
			{
				return PlayerPrefs.GetInt("OnlineHighScore", 0);
			}
			private set
			{
				PlayerPrefs.SetInt("OnlineHighScore", value);
				SocialPlatformsManager.instance.SendHighscore(value, true);
			}
		}
		public int OnlineLastScore
		{
			get
			{
				return PlayerPrefs.GetInt("OnlineLastScore", 0);
			}
			set
			{
				PlayerPrefs.SetInt("OnlineLastScore", value);

				if (value > OnlineHighscore)
				{
					OnlineHighscore = value;
				}
			}
		}
		public int OnlineLastRank
		{
			get
			{
				return PlayerPrefs.GetInt("OnlineLastRank", int.MaxValue);
			}
			set
			{
				PlayerPrefs.SetInt("OnlineLastRank", value);

				if (value < OnlineBestRank)
				{
					OnlineBestRank = value;
				}
			}
		}
		public int OnlineBestRank
		{
			get
			{
				return PlayerPrefs.GetInt("OnlineBestRank", int.MaxValue);
			}
			set
			{
				PlayerPrefs.SetInt("OnlineBestRank", value);
			}
		}
		public int OnlineLastKill
		{
			get
			{
				return PlayerPrefs.GetInt("OnlineLastKill", 0);
			}
			set
			{
				PlayerPrefs.SetInt("OnlineLastKill", value);

				if (value > OnlineBestKill)
				{
					OnlineBestKill = value;
				}
			}
		}
		public int OnlineBestKill
		{
			get
			{
				return PlayerPrefs.GetInt("OnlineBestKill", 0);
			}
			set
			{
				PlayerPrefs.SetInt("OnlineBestKill", value);
				SocialPlatformsManager.instance.SendBestKill(value, true);
			}
		}
		public int OnlineLastSurvive
		{
			get
			{
				return PlayerPrefs.GetInt("OnlineLastSurvive", 0);
			}
			set
			{
				PlayerPrefs.SetInt("OnlineLastSurvive", value);

				if (value > OnlineBestSurvive)
				{
					OnlineBestSurvive = value;
				}
			}
		}
		public int OnlineBestSurvive
		{
			get
			{
				return PlayerPrefs.GetInt("OnlineBestSurvive", 0);
			}
			set
			{
				PlayerPrefs.SetInt("OnlineBestSurvive", value);
				SocialPlatformsManager.instance.SendBestSurvive(value, true);
			}
		}
		#endregion
	}
}
