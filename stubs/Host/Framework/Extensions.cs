// Stand-in for the main app's extension methods (not the app's code): number and time formats, string and JSON
// conversions, and shortcuts on transforms and texts. They are global types of the app, so every file sees them.
using System.Globalization;
using DummyWorld;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public static class CustomExtensions
{
    public static string FormatThousands(this long number) => Utils.FormatThousands(number);
    public static string FormatThousands(this int number) => Utils.FormatThousands(number);
    public static string FormatThousands(this ulong number) => number.ToString("N0", CultureInfo.InvariantCulture);
    public static string FormatToThousands(this long number) => Utils.FormatThousands(number);
    public static string FormatToThousands(this int number) => Utils.FormatThousands(number);
    public static string FormatBigInt(this long number) => Utils.FormatBigInt(number);
    public static string FormatBigInt(this int number) => Utils.FormatBigInt(number);
    public static string FormatBigInt(this ulong number) => Utils.FormatBigInt(number);

    public static int ToInt(this string s) => StringUtils.ToInt(s);
    public static int ToInt(this string s, int defaultValue) => StringUtils.ToInt(s, defaultValue);
    public static uint ToUint(this string s) => StringUtils.ToUint(s);
    public static uint ToUint(this string s, uint defaultValue) => StringUtils.ToUint(s, defaultValue);
    public static long ToLong(this string s) => StringUtils.ToLong(s);
    public static long ToLong(this string s, long defaultValue) => StringUtils.ToLong(s, defaultValue);
    public static int ToInt(this int n) => n;
    public static int ToInt(this uint n) => n > int.MaxValue ? int.MaxValue : (int)n;
    public static long ToLong(this uint n) => n;

    public static string ConvertTimestampToStr(this long timestamp, string format) => DateTimeUtils.ConvertTimestampToStr(timestamp, format);
    public static bool IsToday(this long timestamp) => DateTimeUtils.IsToday(timestamp);

    public static float LocalPositionX(this Transform t) => t.localPosition.x;
    public static void LocalPositionX(this Transform t, float x) { var p = t.localPosition; t.localPosition = new Vector3(x, p.y, p.z); }
    public static void LocalPositionY(this Transform t, float y) { var p = t.localPosition; t.localPosition = new Vector3(p.x, y, p.z); }
    public static void LocalScaleX(this Transform t, float x) { var s = t.localScale; t.localScale = new Vector3(x, s.y, s.z); }
    public static void AnchoredPositionX(this RectTransform t, float x) { t.anchoredPosition = new Vector2(x, t.anchoredPosition.y); }
    public static void AnchoredPositionY(this RectTransform t, float y) { t.anchoredPosition = new Vector2(t.anchoredPosition.x, y); }

    public static void RemoveAllChildren(this GameObject go)
    {
        foreach (Transform child in go.transform) Object.Destroy(child.gameObject);
    }

    public static void SetText(this Text label, string value) { label.text = value; }

    /// <summary>Sets the text, cut with "..." where it would be wider than the label.</summary>
    public static void SetTextWithEllipsis(this Text label, string value)
    {
        label.text = value ?? "";
        float width = label.rectTransform.rect.width;
        if (width <= 0 || label.preferredWidth <= width) return;
        var full = label.text;
        for (int n = full.Length - 1; n > 0; n--)
        {
            label.text = full.Substring(0, n).TrimEnd() + "...";
            if (label.preferredWidth <= width) return;
        }
        label.text = "...";
    }
}

/// <summary>The app's conversions of JSON values: a null value gives the default.</summary>
public static class JsonDataExtensions
{
    public static string ToString(this JsonData data, string defaultValue) => StringUtils.ToString(data, defaultValue);
    public static int ToInt(this JsonData data) => StringUtils.ToInt(data);
    public static long ToLong(this JsonData data) => StringUtils.ToLong(data);
    public static string GetString(this JsonData data, string key, string defaultValue) => JsonUtils.GetString(data, key, defaultValue);
}
