/*
 * Keeps the shop's preview of the player's current skin, with the selected glasses and necklace
 * drawn over it, and opens the skin list centred on the selection. Awake combines the two addon
 * textures once, builds the first preview and wires the share button. Every skin update rebuilds
 * the preview texture and sprite, and entering the Shop screen logs an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;


namespace SecretIO
{
    /// <summary>
    /// Shop screen.
    /// </summary>
    public class ShopScreen : MonoBehaviour
    {
        public SkinListView skinListView;
        public Button shareYourSkinButton;
        public Image currentSkinImage;
        public Text shareText;

        public Texture2D glasses;
        public Texture2D necklace;

        /// <summary>
        /// Static, so the built preview texture is shared across instances. Its null state tells
        /// the updater whether there is an old one to destroy.
        /// </summary>
        public static Texture2D currentSkinConfTex;
        public static Texture2D glassesAndNecklace;
        Rect rect;

        protected virtual void OnEnable()
        {
            UIScreenController.OnScreenChanged += Handle_OnScreenChange;
            SkinHandler.OnSkinUpdated += SkinHandler_OnSkinUpdated;
        }

        protected virtual void OnDisable()
        {
            UIScreenController.OnScreenChanged -= Handle_OnScreenChange;
            SkinHandler.OnSkinUpdated -= SkinHandler_OnSkinUpdated;
        }

        void Awake()
        {
            // Built in Awake before the first preview, which may need it when both addons are
            // selected.
            glassesAndNecklace = TextureCombiner.Combine(glasses, necklace);
            shareText.text = LanguageHandler.language.skins.shareCurrentSkin;
            SkinHandler_OnSkinUpdated();

            shareYourSkinButton.onClick.AddListener(() => { PopupController.instance.OpenPopup(PopupType.ShareCurrentSkin); });
        } 

        public virtual void Handle_OnScreenChange(UIScreenType current, UIScreenType previous)
        {
            if (current == UIScreenType.Shop)
            {
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("SkinsOpened");
                skinListView.MakeSelectedCenter();
            }

        }

        void SkinHandler_OnSkinUpdated()
        {
            // Destroys the previous sprite and its texture, so repeated skin changes do not pile
            // them up.
            if (currentSkinConfTex != null)
            {
                DestroyImmediate(currentSkinImage.sprite);
                DestroyImmediate(currentSkinConfTex);
            }

            // Works on a copy scaled to 256 by 256, and both intermediates are destroyed once the
            // final texture is made.
            Texture2D currentSkinDup = TextureCombiner.Dublicate(SkinHandler.instance.GetPlayerSkin());
            Texture2D currentScaled = (TextureCombiner.ScaledTexture(currentSkinDup, 256, 256, FilterMode.Trilinear));

            // Addon one pairs with glasses and addon two with necklace. With neither selected, the
            // scaled texture is copied so it can be destroyed below.
            if (!string.IsNullOrEmpty(SkinHandler.instance.SelectedAddonOne) && !string.IsNullOrEmpty(SkinHandler.instance.SelectedAddonTwo))
            {
                currentSkinConfTex = TextureCombiner.Combine(currentScaled, glassesAndNecklace);

            }
            else if (!string.IsNullOrEmpty(SkinHandler.instance.SelectedAddonOne))
            {
                currentSkinConfTex = TextureCombiner.Combine(currentScaled, glasses);
            }
            else if (!string.IsNullOrEmpty(SkinHandler.instance.SelectedAddonTwo))
            {
                currentSkinConfTex = TextureCombiner.Combine(currentScaled, necklace);
            }
            else
            {
                currentSkinConfTex = TextureCombiner.Dublicate(currentScaled);
            }

            DestroyImmediate(currentSkinDup);
            DestroyImmediate(currentScaled);

            rect = new Rect(0, 0, currentSkinConfTex.width, currentSkinConfTex.height);
            currentSkinImage.sprite = Sprite.Create(currentSkinConfTex, rect, Vector2.one * 0.5f);
        }
    }  
}
