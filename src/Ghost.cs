/*
 * Plays a fading ghost of a defeated unit. It copies the unit's sprite, tint and name, fades the
 * sprite and the name to transparent over the configured fade time, and destroys itself when the
 * name fade ends. Either overload can set it up, from a live Unit or from raw values. Both play
 * the disappearing animation of each worn add-on on that add-on's own animator layer.
 */
using DG.Tweening;
using SecretIO;
using UnityEngine;

public class Ghost : MonoBehaviour
{
    public SpriteRenderer icon;
    public TextMesh nameText;
    public Animator anim;

    public void Initialize(Unit unit)
    {
        icon.sprite = unit.HeadSprite;
        if (unit.HeadSprite.name.Contains("body_default"))
            icon.color = Values.instance.GetColor(unit.Id);

        nameText.text = unit.UnitName;
        Die();

        if(unit.hasAddon1)
            anim.Play("ThugLifeDisappearing", 1, 0f);
        if(unit.hasAddon2)
            anim.Play("NecklaceDisappearing", 2, 0f);
        if(unit.hasAddon3)
            anim.Play("CrownDisappearing", 3, 0f);
    }

    public void Initialize(int id, string unitName, Sprite bodySprite, bool[] addons)
    {
        icon.sprite = bodySprite;
        try
        {
            if (bodySprite.name.Contains("body_default"))
                icon.color = Values.instance.GetColor(id);
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
            Debug.Break();
        }
            

        nameText.text = unitName;
        Die();
       
        // addons must hold at least three entries, one for each add-on layer from 1 to 3.
        if (addons[0])
            anim.Play("ThugLifeDisappearing", 1, 0f);
        if (addons[1])
            anim.Play("NecklaceDisappearing", 2, 0f);
        if (addons[2])
            anim.Play("CrownDisappearing", 3, 0f);
    }
    private void Die()
    {
        DOTween.ToAlpha(() => icon.color, x => icon.color = x, 0f, Values.instance.FadeOutTime);
        DOTween.ToAlpha(() => nameText.color, x => nameText.color = x, 0f, Values.instance.FadeOutTime).OnComplete(() =>
        {
            Destroy(gameObject);
        });


    }
}
