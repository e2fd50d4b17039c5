// Stand-in for the HSV colour picker asset (ColorPicker, ColorValues, ColorChangedEvent): keeps RGB and HSV
// consistent, AssignColor changes one channel and raises onValueChanged with the new colour.
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Hue, saturation and value are kept in 0 to 1: FromRgb divides the 0 to 6 hue sector by 6, and
/// FromHsv wraps any hue, negative too, into 0 to 1 before scaling it by 6; alpha stays 1, as
/// nothing here sets it.
/// </summary>
public enum ColorValues { R, G, B, Hue, Saturation, Value }

[Serializable]
public class ColorChangedEvent : UnityEvent<Color> { }

public class ColorPicker : MonoBehaviour
{
    float r = 1f, g, b, a = 1f, h, s = 1f, v = 1f;
    public ColorChangedEvent onValueChanged = new ColorChangedEvent();

    // Announces its starting colour, so listeners added in Awake begin with it.
    void Start() { Changed(); }

    public Color CurrentColor { get { return new Color(r, g, b, a); } }

    public float S { get { return s; } }
    public float V { get { return v; } }

    public void AssignColor(ColorValues type, float value)
    {
        switch (type)
        {
            case ColorValues.R: r = value; FromRgb(); break;
            case ColorValues.G: g = value; FromRgb(); break;
            case ColorValues.B: b = value; FromRgb(); break;
            case ColorValues.Hue: h = value; FromHsv(); break;
            case ColorValues.Saturation: s = value; FromHsv(); break;
            case ColorValues.Value: v = value; FromHsv(); break;
        }
        Changed();
    }

    void Changed() { onValueChanged.Invoke(CurrentColor); }

    void FromRgb()
    {
        float max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b)), d = max - min;
        v = max;
        s = max <= 0f ? 0f : d / max;
        if (d <= 0f) { h = 0f; return; }
        float hh = max == r ? (g - b) / d : max == g ? 2f + (b - r) / d : 4f + (r - g) / d;
        hh /= 6f;
        h = hh < 0f ? hh + 1f : hh;
    }

    void FromHsv()
    {
        float hh = (h % 1f + 1f) % 1f * 6f;
        int i = (int)Math.Floor(hh);
        float f = hh - i, p = v * (1f - s), q = v * (1f - s * f), t = v * (1f - s * (1f - f));
        switch (i % 6)
        {
            case 0: r = v; g = t; b = p; break;
            case 1: r = q; g = v; b = p; break;
            case 2: r = p; g = v; b = t; break;
            case 3: r = p; g = q; b = v; break;
            case 4: r = t; g = p; b = v; break;
            default: r = v; g = p; b = q; break;
        }
    }
}
