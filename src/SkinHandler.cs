/*
 * Keeps the player's skin and three addon selections in PlayerPrefs and the lists of opened ones
 * as JSON, and serves skin sprites by index or name. Awake loads the sprite sheets from Resources,
 * puts any custom sprites from CustomSkinScreen in front of the built-in ones, and fills a
 * shuffled queue of indexes into CustomSkinsForAI. Selections arrive through
 * SkinListView.OnSkinSelected and sprite edits through CustomSkinScreen.OnSkinUpdated, and each
 * selection change or edit raises OnSkinUpdated. One instance survives scene loads; a later one
 * destroys its own object.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinHandler : MonoBehaviour
{
	public static SkinHandler instance = null;
	public delegate void SkinUpdatedEvent();
	public static event SkinUpdatedEvent    OnSkinUpdated;

	private void SkinUpdated()
	{
		if (OnSkinUpdated != null) OnSkinUpdated.Invoke();
	}

    /// <summary>
    /// Read from PlayerPrefs on every access, defaulting to body_default; the setter is private, so
    /// OpenSkin is the way to change it, and each set raises OnSkinUpdated.
    /// </summary>
    public string SelectedSkin { get { return PlayerPrefs.GetString("SelectedSkin", "body_default"); } private set { PlayerPrefs.SetString("SelectedSkin", value); SkinUpdated(); } }

    /// <summary>
    /// Addon selections default to an empty string and raise OnSkinUpdated on every set.
    /// </summary>
    public string SelectedAddonOne { get { return PlayerPrefs.GetString("SelectedAddonOne", string.Empty); } set { PlayerPrefs.SetString("SelectedAddonOne", value); SkinUpdated(); } }

    public string SelectedAddonTwo { get { return PlayerPrefs.GetString("SelectedAddonTwo", string.Empty); } set { PlayerPrefs.SetString("SelectedAddonTwo", value); SkinUpdated(); } }

    public string SelectedAddonThree { get { return PlayerPrefs.GetString("SelectedAddonThree", string.Empty); } set { PlayerPrefs.SetString("SelectedAddonThree", value); SkinUpdated(); } }
    public List<string> OpenedAddonOnes;
    public List<string> OpenedAddonTwos;
    public List<string> OpenedAddonThrees;

    public List<string> OpenedSkins;

	public SkinListView listView;
	public Texture2D texture;
	public Texture2D customSkinsForAITexture;
	public Sprite emptyCustomSkin;

    private Sprite[] customSkinsForAI;
	public Sprite[] CustomSkinsForAI { get { return customSkinsForAI; } }

	private Sprite[] skins;
	public Sprite[] Skins { get { return skins; } }

	/// <summary>
	/// Shuffled indexes into CustomSkinsForAI, each handed out once unless pushed back.
	/// </summary>
	private Queue<int> randomCustomSkin;
	
	private void OnEnable()
	{
		// List selections open the chosen skin and custom skin edits replace its sprite; both
		// handlers are removed in OnDisable.
		SkinListView.OnSkinSelected += SkinListView_OnSkinSelected;
		CustomSkinScreen.OnSkinUpdated += UpdateSkin;
	}

	private void OnDisable()
	{
		SkinListView.OnSkinSelected -= SkinListView_OnSkinSelected;
		CustomSkinScreen.OnSkinUpdated -= UpdateSkin;
	}

    private void SkinListView_OnSkinSelected(int id, string skinName)
    {
        OpenSkin(skinName);
    }

    private void Awake()	
	{		
		if (instance == null)		
		{			
			instance = this;		
		}		
		else		
		{			
			Destroy(gameObject);		
		}		
		DontDestroyOnLoad(gameObject);
        
        // A missing key falls back to JSON with an empty list, so each list starts empty on a
        // first run.
        OpenedSkins  = JsonHelper.GetList<string>(PlayerPrefs.GetString("OpenedSkins", "{ \"list\": []}"));
        OpenedAddonOnes  = JsonHelper.GetList<string>(PlayerPrefs.GetString("OpenedAddonOnes", "{ \"list\": []}"));
        OpenedAddonTwos  = JsonHelper.GetList<string>(PlayerPrefs.GetString("OpenedAddonTwos", "{ \"list\": []}"));
        OpenedAddonThrees  = JsonHelper.GetList<string>(PlayerPrefs.GetString("OpenedAddonThrees", "{ \"list\": []}"));

        // Loads every sprite stored under Resources/Skins with the texture's name, so the textures
        // here supply only that name.
        customSkinsForAI = Resources.LoadAll<Sprite>("Skins/" + customSkinsForAITexture.name);
        skins = Resources.LoadAll<Sprite>("Skins/" + texture.name);

		Sprite[] customSprites = CustomSkinScreen.instance.GetCustomSkinSprites();

		if (customSprites != null)
		{
			// Custom sprites go first: with 3 custom and 40 built-in, custom take 0 to 2 and
			// built-in 3 to 42, and every skin index and list item follows this order.
			Sprite[] newSkins = new Sprite[skins.Length + customSprites.Length];
			skins.CopyTo(newSkins, customSprites.Length);
			customSprites.CopyTo(newSkins, 0);
			skins = newSkins;
		}

		randomCustomSkin = new Queue<int>();
        
		int[] indexes = new int[customSkinsForAI.Length];
		for(int i = 0; i < indexes.Length; i++)
		{
			indexes[i] = i;
		}

        // Swaps each position with a random position anywhere in the array before queueing.
        for (int i = 0; i < indexes.Length; i++)
        {
            int tmp = indexes[i];
            int randomIndex = Random.Range(0, indexes.Length);
            indexes[i] = indexes[randomIndex];
            indexes[randomIndex] = tmp;
        }

        for (int i = 0; i < customSkinsForAI.Length; i++)
        {
            randomCustomSkin.Enqueue(indexes[i]);
        }
    }

	/// <summary>
	/// Returns -1 once the queue is empty.
	/// </summary>
	public int GetRandomCustomSkinIndex()
	{
		if(randomCustomSkin.Count > 0)
		{
			return randomCustomSkin.Dequeue();
		}

		return -1;
	}

	/// <summary>
	/// Puts an index back at the end so it can be handed out again; no duplicate check is made.
	/// </summary>
	public void PushBackCustomSkinIndex(int index)
	{
		randomCustomSkin.Enqueue(index);
	}

	/// <summary>
	/// Picks a flag skin from fixed inclusive ranges that widen toward the top, e.g. 0 to 14 each
	/// get their own skin while 83 to 100 share one; values above 100 or below 0 give body_default.
	/// </summary>
	public Sprite GetRandomSkin(int percentage)
	{
		if (percentage >= 000 && percentage <= 000) return GetSkin("body_flag_china");
		if (percentage >= 001 && percentage <= 001) return GetSkin("body_flag_portugal");
		if (percentage >= 002 && percentage <= 002) return GetSkin("body_flag_denmark");
		if (percentage >= 003 && percentage <= 003) return GetSkin("body_flag_ecuador");
		if (percentage >= 004 && percentage <= 004) return GetSkin("body_flag_australia");
		if (percentage >= 005 && percentage <= 005) return GetSkin("body_flag_slovakia");
		if (percentage >= 006 && percentage <= 006) return GetSkin("body_flag_finland");
		if (percentage >= 007 && percentage <= 007) return GetSkin("body_flag_peru");
		if (percentage >= 008 && percentage <= 008) return GetSkin("body_flag_colombia");
		if (percentage >= 009 && percentage <= 009) return GetSkin("body_flag_italy");
		if (percentage >= 010 && percentage <= 010) return GetSkin("body_flag_canada");
		if (percentage >= 011 && percentage <= 011) return GetSkin("body_flag_romania");
		if (percentage >= 012 && percentage <= 012) return GetSkin("body_flag_taiwan");
		if (percentage >= 013 && percentage <= 013) return GetSkin("body_flag_japan");
		if (percentage >= 014 && percentage <= 014) return GetSkin("body_flag_belgium");
		if (percentage >= 015 && percentage <= 016) return GetSkin("body_flag_chile");
		if (percentage >= 017 && percentage <= 018) return GetSkin("body_flag_thailand");
		if (percentage >= 019 && percentage <= 020) return GetSkin("body_flag_ukraine");
		if (percentage >= 021 && percentage <= 022) return GetSkin("body_flag_argentina");
		if (percentage >= 023 && percentage <= 025) return GetSkin("body_flag_brazil");
		if (percentage >= 026 && percentage <= 028) return GetSkin("body_flag_poland");
		if (percentage >= 029 && percentage <= 031) return GetSkin("body_flag_netherlands");
		if (percentage >= 032 && percentage <= 034) return GetSkin("body_flag_turkey");
		if (percentage >= 035 && percentage <= 038) return GetSkin("body_flag_unitedkingdom");
		if (percentage >= 039 && percentage <= 042) return GetSkin("body_flag_czech");
		if (percentage >= 043 && percentage <= 046) return GetSkin("body_flag_spain");
		if (percentage >= 047 && percentage <= 051) return GetSkin("body_flag_germany");
		if (percentage >= 052 && percentage <= 057) return GetSkin("body_flag_russia");
		if (percentage >= 058 && percentage <= 063) return GetSkin("body_flag_southkorea");
		if (percentage >= 064 && percentage <= 069) return GetSkin("body_flag_mexico");
		if (percentage >= 070 && percentage <= 082) return GetSkin("body_flag_france");
		if (percentage >= 083 && percentage <= 100) return GetSkin("body_flag_unitedstates");
		if (percentage >= 101) return GetSkin("body_default");

		return GetSkin("body_default");
	}

	public Sprite GetSkin(int index)
	{
		return skins[index];
	}

	/// <summary>
	/// Linear search by sprite name; an unknown name falls back to the body_default sprite.
	/// </summary>
	public Sprite GetSkin(string name)
	{
		for (int i = 0; i < skins.Length; i++)
		{
			if (skins[i].name == name)
			{
				return skins[i];
			}
		}

		return GetSkin("body_default");
	}

	public Sprite GetPlayerSkin()
	{
		return GetSkin(SelectedSkin);
	}

	public int GetPlayerSkinIndex()
	{
		return GetSkinIndex(SelectedSkin);
	}

	/// <summary>
	/// Returns -1 when no sprite has that name, which the callers here check before indexing.
	/// </summary>
	public int GetSkinIndex(string skinName)
	{
		for (int i = 0; i < skins.Length; i++)
		{
			if (skins[i].name.Equals(skinName))
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Sends an analytics design event, selects the skin (raising OnSkinUpdated), and adds it to
	/// the opened list once, saving the whole list as JSON.
	/// </summary>
	public void OpenSkin(string skinName)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SelectedSkin-" + skinName);
        SelectedSkin = skinName;

		if (!OpenedSkins.Contains(skinName))
		{
			OpenedSkins.Add(skinName);
			PlayerPrefs.SetString("OpenedSkins", JsonHelper.ToJson<string>(OpenedSkins));

            GamePhoDebug.Log("OpenedSkins : " + skinName);
        }
	}

    /// <summary>
    /// Same steps as OpenSkin for the first addon slot; the next two methods repeat them with their
    /// own keys.
    /// </summary>
    public void OpenAddonOne(string addon1Name)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("OpenedAddonOne-" + addon1Name);
        SelectedAddonOne = addon1Name;

        if (!OpenedAddonOnes.Contains(addon1Name))
        {
            OpenedAddonOnes.Add(addon1Name);
            PlayerPrefs.SetString("OpenedAddonOnes", JsonHelper.ToJson<string>(OpenedAddonOnes));

            GamePhoDebug.Log("OpenedAddonOnes : " + addon1Name);
        }
    }

    public void OpenAddonTwo(string addon2Name)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("OpenedAddonTwo-" + addon2Name);
        SelectedAddonTwo = addon2Name;

        if (!OpenedAddonTwos.Contains(addon2Name))
        {
            OpenedAddonTwos.Add(addon2Name);
            PlayerPrefs.SetString("OpenedAddonTwos", JsonHelper.ToJson<string>(OpenedAddonTwos));

            GamePhoDebug.Log("OpenedAddonTwos : " + addon2Name);
        }
    }

    public void OpenAddonThree(string addon3Name)
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("OpenedAddonThree-" + addon3Name);
        SelectedAddonThree = addon3Name;

        if (!OpenedAddonThrees.Contains(addon3Name))
        {
            OpenedAddonThrees.Add(addon3Name);
            PlayerPrefs.SetString("OpenedAddonThrees", JsonHelper.ToJson<string>(OpenedAddonThrees));

            GamePhoDebug.Log("OpenAddonThrees : " + addon3Name);
        }
    }

    /// <summary>
    /// Replaces the sprite at the skin's index and the image of the list item at that same index,
    /// which match because SkinListView builds one item per sprite in order; OnSkinUpdated fires
    /// even when the name is unknown.
    /// </summary>
    public void UpdateSkin(string name, Sprite sprite)
	{
		int index = GetSkinIndex(name);
		if(index > -1)
		{
			skins[index] = sprite;
			listView.skinItemViewList[index].skinImage.sprite = sprite;
		}

		SkinUpdated();
	}
}
