/*
 * Shows a native rate-this-app dialog with localized texts and saves the player's choice in
 * PlayerPrefs. RateStatus, RemindDate and RateSessionCount hold that choice for callers deciding
 * when to show it again. ShowPopup itself always shows the dialog.
 */
using UnityEngine;
using GameAnalyticsSDK;
using System;
using SecretIO;

public class RatePopup : MonoBehaviour
{

	public enum RatePopupStatus
	{
		None,
		Showed,
		Remind,
		Ignore
	};

	public static RatePopup instance = null;

	/// <summary>
	/// Keeps the first instance as the singleton and destroys any later duplicate object.
	/// </summary>
	void Awake()
	{
		if (instance == null)
			instance = this;
		else if (instance != this)
			Destroy(gameObject);
	}

	public int RateSessionCount
	{
		get
		{
			return PlayerPrefs.GetInt("RateSessionCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("RateSessionCount", value);
		}
	}
	public RatePopupStatus RateStatus
	{
		get
		{
			// Enum.Parse throws if the stored string is not one of the enum names. With no stored
			// value it yields None.
			return (RatePopupStatus)Enum.Parse(typeof(RatePopupStatus), PlayerPrefs.GetString("RateStatus", "None"));
		}
		private set
		{
			PlayerPrefs.SetString("RateStatus", value.ToString());
		}
	}

	public string RemindDate
	{
		get
		{
			// With no stored date, this returns today's date in the same M/d/yyyy format that the
			// DECLINED branch writes.
			return PlayerPrefs.GetString("RemindDate", System.DateTime.Now.ToString("M/d/yyyy"));
		}
		set
		{
			PlayerPrefs.SetString("RemindDate", value);
		}
	}

	public void ShowPopup()
	{
		GamePhoDebug.Log("Rate popup : " + RateStatus);
		ShowRatePopup();
	}
	void ShowRatePopup()
	{
		GameAnalytics.NewDesignEvent("RateMyApp_PopupRate");

		// LanguageHandler.InitializeLanguage must have run first, because every text comes from
		// its language entry.
		MobileNativeRateUs rate = new MobileNativeRateUs(LanguageHandler.language.ratePopup.title, LanguageHandler.language.ratePopup.message, LanguageHandler.language.ratePopup.ok, LanguageHandler.language.ratePopup.no, LanguageHandler.language.ratePopup.later);
		rate.SetAppleId("YOUR_APPLE_APP_ID");
		rate.SetAndroidAppUrl(UIScreenController.instance.storePageURLRate);
		rate.OnComplete += OnRatePopUpClose;
		rate.Start();
	}

	void OnRatePopUpClose(MNDialogResult result)
	{
		//parsing result
		switch (result)
		{
		case MNDialogResult.RATED:
			RateStatus = RatePopupStatus.Showed;
			GameAnalytics.NewDesignEvent("RateMyApp_PopupRate_Yes");
			GamePhoDebug.Log("OpenStore");
			Application.OpenURL(UIScreenController.instance.storePageURLRate);
			break;
		case MNDialogResult.REMIND:
			RateStatus = RatePopupStatus.Ignore;
			GameAnalytics.NewDesignEvent("RateMyApp_PopupRate_No");
			GamePhoDebug.Log("No,Thanks");
			break;
		case MNDialogResult.DECLINED:
			// Records the current session count and today's date so a later check can compare
			// against them.
			RateStatus = RatePopupStatus.Remind;
			GameAnalytics.NewDesignEvent("RateMyApp_PopupRate_Later");
			RateSessionCount = UIScreenController.instance.SessionCount;
			RemindDate = System.DateTime.Now.ToString("M/d/yyyy");
			GamePhoDebug.Log("Remind Me Later");
			break;
		}
		
	}
}
