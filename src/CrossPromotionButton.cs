/*
 * Slides a cross-promotion button into view when a promotion result arrives, and parks it
 * off-screen when the session count changes. Both triggers are static events, subscribed in
 * OnEnable and removed in OnDisable. While the button is shown, a coroutine pulses the icon every
 * ten seconds, and a click reports the current result's URL and bundle id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SecretIO;
using DG.Tweening;

public class CrossPromotionButton : MonoBehaviour
{
    public Button button;
    public Image appIcon;
    public Text appName;

    private RectTransform buttonRect;

    private CrossPromotionResult crossPromotionResult;

    private WaitForSeconds wfs = new WaitForSeconds(10);

    void Awake()
    {
        buttonRect = (RectTransform)button.transform;

        button.onClick.AddListener(() =>
        {
            StartCoroutine(CrossPromotionHandler.SendClickToServer(crossPromotionResult.appUrl, crossPromotionResult.appBundleId, Values.instance.CrossPromotionTimeOut));
        });
    }

    private void OnEnable()
    {
        CrossPromotionHandler.OnCrossPromotionSuccess += CrossPromotionHandler_OnCrossPromotionSuccess;
        UIScreenController.OnSessionCountChanged += UIScreenController_OnSessionCountChanged;
    }

    private void OnDisable()
    {
        CrossPromotionHandler.OnCrossPromotionSuccess -= CrossPromotionHandler_OnCrossPromotionSuccess;
        UIScreenController.OnSessionCountChanged -= UIScreenController_OnSessionCountChanged;
    }

    private void CrossPromotionHandler_OnCrossPromotionSuccess(CrossPromotionResult result)
    {
        crossPromotionResult = result;
        // Frees the previous promotion's texture so that repeated results don't pile up textures.
        if (appIcon.sprite != null && appIcon.sprite.texture != null)
            Destroy(appIcon.sprite.texture);

        // The pivot sits at the texture's bottom-left corner.
        appIcon.sprite = Sprite.Create(crossPromotionResult.texture, new Rect(0f, 0f, crossPromotionResult.texture.width, crossPromotionResult.texture.height), Vector2.zero);
        appName.text = crossPromotionResult.appName;

        buttonRect.DOAnchorPosX(0, 0.5f);

        StartCoroutine(ScaleUpDown());
    }

    private void UIScreenController_OnSessionCountChanged()
    {
        // Parks the button its own width plus 20 units left of x = 0, and StopAllCoroutines ends
        // the icon pulse.
        buttonRect.anchoredPosition = new Vector2(-buttonRect.sizeDelta.x - 20, buttonRect.anchoredPosition.y);
        StopAllCoroutines();
    }

    IEnumerator ScaleUpDown()
    {
        while (true)
        {
            yield return wfs;
            // The scale is absolute, going to 1.1 and back at 0.6 s per pulse, so pulses never
            // compound.
            appIcon.transform.DOScale(1.1f, 0.3f).SetLoops(2, LoopType.Yoyo);
        }
    }
}
