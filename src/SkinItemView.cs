/*
 * One entry in the skin list: Initialize binds it to the sprite at position id in SkinHandler's
 * skins and wires its buttons. Selecting raises OnSkinSelected, which SkinListView relays, before
 * showing the selected marker, so the list can first hide the old marker. The edit button opens
 * the custom skin screen for this sprite's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinItemView : MonoBehaviour
{
	public delegate void SelectSkinEvent(int id, string skinName);
	public static event SelectSkinEvent     OnSkinSelected;

	public Image skinImage;
	public Button selectButton;
	public Button editButton;
	public Text editButtonText;
	public GameObject selected;

	protected RectTransform rectTransform;
	protected SkinListView  skinList;
	protected int           id;

	public void Initialize(int id, SkinListView skinList)
	{		
		this.skinList = skinList;
		this.id = id;
		skinImage.sprite = SkinHandler.instance.GetSkin(id);
		selectButton.onClick.AddListener(SelectSkin);
		
		if (editButton != null)
		{
			editButton.onClick.AddListener(EditSkin);
			editButtonText.text = LanguageHandler.language.skins.draw;
		}
		
		rectTransform = (RectTransform)transform;
		rectTransform.pivot = new Vector2(0, 0.5f);
	}

	public void SelectSkin()
	{
		if (OnSkinSelected != null) 
            OnSkinSelected.Invoke(id, SkinHandler.instance.GetSkin(id).name);
		selected.SetActive(true);
        
    }

	public void Deselect()
	{
		selected.SetActive(false);
	}

	private void EditSkin()
	{
		SecretIO.UIScreenController.instance.ChangeScreen(SecretIO.UIScreenType.CustomSkin);
		CustomSkinScreen.instance.OpenSkinTool(skinImage.sprite.name);
	}
}
