/*
 * One selectable hero card on the hero choice screen. _t goes toward 0 when the card is focused
 * and toward 1 when it is not, moving at MatLerpSpeed per second in FixedUpdate. That value drives
 * the material effect amount, alpha, scale and position together. Focusing also sets the idle
 * animator to this card's choice number and facing, and restarts the smoke. StartingSelection
 * starts the card fully focused, with no transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseHeroOption : MonoBehaviour
{
    public Animator IdleAnimator;

    public string HeroChoiceAnimParam = "hero_choice";

    public int HeroChoiceNum;

    public Animator SmokeAnimator;

    public Image OptionRenderer;

    public HeroSkinData HeroSkin;

    public bool StartingSelection;

    public int HeroDir = 1;

    public string MatPropertyName = "_EffectAmount";

    public float MatLerpSpeed = 3f;

    public float AlphaLeeway = 0.2f;

    public float ScaleLeeway = 0.25f;

    public Vector2 FocusedAnchoredPosition;

    public Vector2 UnfocusedAnchoredPosition;

    public Easing.Function ScaleFunction;

    public Easing.Flow ScaleFlow;

    private float _t;

    private bool _focused;

    private Easing.EasingDelegate _scaleDelegate;

    private RectTransform _rectTransform;

    /// <summary>
    /// Keeps the sign of the authored X scale, so a mirrored card stays mirrored when FixedUpdate
    /// rewrites the scale.
    /// </summary>
    private float _scaleSign;

    private void Start()
    {
        _rectTransform = base.transform as RectTransform;
        _scaleSign = Mathf.Sign(base.transform.localScale.x);
        _t = (StartingSelection ? 0f : 1f);
        _rectTransform.anchoredPosition = (StartingSelection ? FocusedAnchoredPosition : UnfocusedAnchoredPosition);
        updateMat();
        if (StartingSelection)
        {
            IdleAnimator.SetInteger(HeroChoiceAnimParam, HeroChoiceNum);
        }
        _scaleDelegate = Easing.GetFunction(ScaleFunction, ScaleFlow);
    }

    public void OnFocused()
    {
        IdleAnimator.SetInteger(HeroChoiceAnimParam, HeroChoiceNum);
        IdleAnimator.transform.SetScaleX(HeroDir);
        SmokeAnimator.Reset();
        SmokeAnimator.gameObject.SetActive(value: true);
        _focused = true;
    }

    public void OnUnfocused()
    {
        MenuAudioSfxHelper.PlayChangeHeroChoice();
        _focused = false;
    }

    private void FixedUpdate()
    {
        // The step per physics tick is MatLerpSpeed * fixedDeltaTime, for example 3 * 0.02 = 0.06,
        // so a full transition takes about 17 ticks.
        _t = MathExtensions.Approach(_t, _focused ? 0f : 1f, MatLerpSpeed * Time.fixedDeltaTime);
        updateMat();
        Color color = OptionRenderer.color;
        // An unfocused card (_t of 1) has alpha 1 - AlphaLeeway, which is 0.8 with the defaults; a
        // focused card is fully opaque.
        color.a = 1f - AlphaLeeway * _t;
        OptionRenderer.color = color;
        // The easing delegate takes (time, start, change, duration). Scale is 1 minus the eased
        // shrink, so it runs from 1 when focused down to 1 - ScaleLeeway when unfocused, 0.75 by
        // default.
        float num = 1f - _scaleDelegate(_t, 0f, ScaleLeeway, 1f);
        base.transform.SetScale2D(_scaleSign * num, num);
        _rectTransform.anchoredPosition = Vector2.Lerp(FocusedAnchoredPosition, UnfocusedAnchoredPosition, _t);
    }

    private void updateMat()
    {
        OptionRenderer.material.SetFloat(MatPropertyName, _t);
    }
}
