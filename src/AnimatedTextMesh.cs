/*
 * Counts a TextMeshProUGUI label's integer toward a new value with LeanTween, with options to
 * restart the count from 0 or 1. Cancel stops the tween and shows the last target at once.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AnimatedTextMesh : MonoBehaviour {

    [SerializeField]
    private TextMeshProUGUI animatedText;

    private int targetValue;

    [SerializeField]
    private bool IsFromZero;

    [SerializeField]
    private bool IsFromOne;

    [SerializeField]
    private float animDuration = 1f;//animasyonun gerçekleşmesi gereken süre.

    //sayı değeri verilerek animasyonlu sayı değiştirir.
    public void SetInt(int value)
    {
        if(IsFromZero)
        {
            animatedText.text = "0";
        }
        // This is checked after IsFromZero, so when both flags are set the count starts from 1.
        if (IsFromOne)
        {
            animatedText.text = "1";
        }
        targetValue = value;
        // The label is parsed as the start value. A non-integer label makes int.Parse throw before
        // any tween starts.
        LeanTween.value(gameObject, int.Parse(animatedText.text), value, animDuration).
        setEase(LeanTweenType.easeInOutQuad).
        setOnUpdate(
            (float val) => {
                // The lambda captures value but reads the targetValue field. A newer SetInt call
                // can stop an older tween from writing once the label is no longer short of the
                // new target in the older tween's direction.
                if (value >= int.Parse(animatedText.text) &&
                    targetValue > int.Parse(animatedText.text))
                {
                    animatedText.text = ((int)val).ToString();
                }
                else if (value <= int.Parse(animatedText.text) &&
                    targetValue < int.Parse(animatedText.text))
                {
                    animatedText.text = ((int)val).ToString();
                }
            }
        );
    }

    public void Cancel()
    {
        // This stops every LeanTween on this GameObject, not only the count, before the final
        // number is shown.
        LeanTween.cancel(gameObject);
        animatedText.text = targetValue.ToString();
    }

}
