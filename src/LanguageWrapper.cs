// Texts of every language in Resources/languages.json; LanguageHandler picks one by name (SystemLanguage).
using System;

/// <summary>
/// Unity's serializer fills only [Serializable] classes and their public fields, so each nested
/// text class needs both. The field names are the keys the data must use.
/// </summary>
[Serializable]
public class LanguageWrapper
{
	/// <summary>
	/// Each element holds a complete set of texts for one language, grouped by screen in the
	/// classes below.
	/// </summary>
	public Language[] languages;

	[Serializable]
	public class Language
	{
		public string name;
		public MenuTexts menu;
		public LoadingTexts loading;
		public ScoreUITexts scoreUI;
		public SettingsTexts settings;
		public SkinsTexts skins;
		public CustomSkinTexts customSkin;
		public ShareTexts share;
		public ShareLoadingTexts shareLoading;
		public RatePopupTexts ratePopup;
		public ConnectionLostTexts connectionLost;
	}

	[Serializable]
	public class MenuTexts
	{
		public string skins, watchAdNotifier, nickPlaceholder, best, highscore, bestKill, bestRank, last, lastScore, lastKill, lastRank, single, online;
	}

	[Serializable]
	public class LoadingTexts
	{
		public string searching, locating, joining;
	}

	[Serializable]
	public class ScoreUITexts
	{
		public string capturedBlocks, playerRank, killCount;
	}

	[Serializable]
	public class SettingsTexts
	{
		public string swipe, leftDPad, rightDPad, ok;
	}

	[Serializable]
	public class SkinsTexts
	{
		public string share, shareCurrentSkin, concure, draw;
	}

	[Serializable]
	public class CustomSkinTexts
	{
		public string save, dismiss;
	}

	[Serializable]
	public class ShareTexts
	{
		public string caption, game, lastScore, bestScore;
	}

	[Serializable]
	public class ShareLoadingTexts
	{
		public string title, message;
	}

	[Serializable]
	public class RatePopupTexts
	{
		public string title, message, ok, no, later;
	}

	[Serializable]
	public class ConnectionLostTexts
	{
		public string defaultMessage, noAvailableRoom, fullServers, checkConnection, needConnection;
	}
}
