/*
 * Animates a UI Text label's integer from its current displayed value to a new one with LeanTween.
 * Cancel snaps the label straight to the last target.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedText : MonoBehaviour {

    [SerializeField]
    private Text animatedText;

    private int targetValue;

    [SerializeField]
    private bool IsFromZero;

    [SerializeField]
    private float animDuration = 1f;//animasyonun gerçekleşmesi gereken süre.

    //sayı değeri verilerek animasyonlu sayı değiştirir.
    public void SetInt(int value)
    {
        if(IsFromZero)
        {
            animatedText.text = "0";
        }
        targetValue = value;
        // The start value is parsed from the label, so it must hold a plain integer. For example,
        // "5" followed by SetInt(10) tweens 5 to 10, and each eased float step is written as a
        // truncated int.
        LeanTween.value(gameObject, int.Parse(animatedText.text), value, animDuration).
        setEase(LeanTweenType.easeInOutQuad).
        setOnUpdate(
            (float val) => {
                // targetValue is a field that a later SetInt call overwrites. Each tween therefore
                // writes only while the label is still short of the newest target in its own
                // direction, and stops once it reaches it.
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
        LeanTween.cancel(gameObject);
        animatedText.text = targetValue.ToString();
    }

}
