/*
 * Builds one SkinItemView per sprite in SkinHandler.Skins at Start, taking the custom prefab for
 * names containing custom, and gives each an id equal to its position so ids match skin indexes.
 * It relays an item's selection: it hides the current skin's marker before SkinHandler changes the
 * selection, then raises its own OnSkinSelected, which SkinHandler answers by opening the new
 * skin.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinListView : MonoBehaviour
{
	public delegate void SelectSkinEvent(int id, string skinName);
	public static event SelectSkinEvent OnSkinSelected;

	public SkinItemView         itemView;
	public SkinItemView         customItemView;
	public List<SkinItemView>   skinItemViewList;
	public GridLayoutGroup      grid;

	private RectTransform rectTransorm;
	private CanvasScaler canvasScaler;
	
	private void OnEnable()
	{
		SkinItemView.OnSkinSelected += SkinItemView_OnSkinSelected;
	}

	private void OnDisable()
	{
		SkinItemView.OnSkinSelected -= SkinItemView_OnSkinSelected;
	}

    private void SkinItemView_OnSkinSelected(int id, string skinName)
    {
        SelectSkin(id, skinName);
    }

    private void Start ()
	{
		rectTransorm = (RectTransform)transform;
		canvasScaler = transform.root.GetComponent<CanvasScaler>();

		skinItemViewList = new List<SkinItemView>();

		foreach (Sprite sprite in SkinHandler.instance.Skins)
		{
			SkinItemView item;
			if (sprite.name.Contains("custom"))
			{
				item = Instantiate(customItemView);
			}
			else
			{
				item = Instantiate(itemView);
			}

			item.transform.SetParent(transform, false);

			item.Initialize(skinItemViewList.Count, this);
			skinItemViewList.Add(item);
		}

		// Runs the same selection chain as a tap, so the saved skin's marker shows on start.
		if (SkinHandler.instance.GetPlayerSkinIndex() != -1)
			skinItemViewList[SkinHandler.instance.GetPlayerSkinIndex()].SelectSkin();
	}

	public void SelectSkin(int id, string skinName)
	{
		if (SkinHandler.instance.GetPlayerSkinIndex() != -1)
			skinItemViewList[SkinHandler.instance.GetPlayerSkinIndex()].Deselect();

		if (OnSkinSelected != null) 
            OnSkinSelected(id, skinName);       
    }

	/// <summary>
	/// Scrolls the list so the selected item sits centered on the reference width; e.g. item x 600,
	/// width 1080 and cell 200 give -600 + 540 - 100 = -160.
	/// </summary>
	public void MakeSelectedCenter()
	{
		if (SkinHandler.instance.GetPlayerSkinIndex() != -1)
		{
			RectTransform rect = (RectTransform)skinItemViewList[SkinHandler.instance.GetPlayerSkinIndex()].transform;
			rectTransorm.anchoredPosition = new Vector2(-rect.anchoredPosition.x + canvasScaler.referenceResolution.x / 2 - grid.cellSize.x / 2, rectTransorm.anchoredPosition.y);
		}
	}
}
