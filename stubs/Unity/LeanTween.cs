// Stand-in of the LeanTween tweening library, which no package registry serves: alpha and scale,
// interpolated to the given value over the given time through the engine stand-in's frames.
using UnityEngine;
using UnityEngine.UI;

public static class LeanTween
{
    public static void alpha(RectTransform rectTrans, float to, float time)
    {
        var image = rectTrans.GetComponent<Image>();
        var from = image.color.a;
        Engine.Tween(time, done => image.color.a = from + (to - from) * done);
    }

    public static void scale(GameObject gameObject, Vector3 to, float time)
    {
        var transform = gameObject.transform;
        var from = transform.localScale;
        Engine.Tween(time, done => transform.localScale = from + (to - from) * done);
    }
}
