/*
 * Drives a second slider and a ColorPicker from one handle slider. The middle 90% of the handle's
 * travel forces full saturation and value and rescales into the target slider, while the two 5%
 * ends set the colour to black or white.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorSliderHandler : MonoBehaviour
{
    public Slider handleSlider;
    public Slider targetSlider;
    public ColorPicker colorPicker;

    void Awake()
    {
        handleSlider.onValueChanged.AddListener(val => 
        {
            if (val >= 0.05f && val <= 0.95f)
            {
                if (colorPicker.S != 1 || colorPicker.V != 1)
                {
                    colorPicker.AssignColor(ColorValues.Saturation, 1);
                    colorPicker.AssignColor(ColorValues.Value, 1);
                }
                // Rescales 0.05–0.95 onto 0–1. For example, 0.5 gives 0.45 × 10 / 9 = 0.5, and
                // 0.95 gives 1.
                targetSlider.value = ((val - 0.05f) * 10 / 9);
            }
            else if (val < 0.95)
            {
                colorPicker.AssignColor(ColorValues.R, 0);
                colorPicker.AssignColor(ColorValues.G, 0);
                colorPicker.AssignColor(ColorValues.B, 0);
            }
            else
            {
                colorPicker.AssignColor(ColorValues.R, 1);
                colorPicker.AssignColor(ColorValues.G, 1);
                colorPicker.AssignColor(ColorValues.B, 1);
            }
        });
    }
}
