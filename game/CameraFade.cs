using UnityEngine;

/// <summary>
/// One fader object in the scene. After the delay its overlay alpha goes from 0 to 1 over the
/// duration when fading out to the colour, or from 1 to 0 when fading in. Die removes it.
/// </summary>
public class CameraFade : MonoBehaviour
{
    private static CameraFade instance;

    public Color FadeColor;
    public float Alpha;

    private float fromAlpha;
    private float toAlpha;
    private float duration;
    private float delay;
    private float timer;

    public static void StartAlphaFade(Color color, bool isFadeIn, float duration, float delay)
    {
        if (instance == null)
        {
            instance = new GameObject("CameraFade").AddComponent<CameraFade>();
        }

        instance.FadeColor = color;
        instance.fromAlpha = isFadeIn ? 1 : 0;
        instance.toAlpha = isFadeIn ? 0 : 1;
        instance.Alpha = instance.fromAlpha;
        instance.duration = duration;
        instance.delay = delay;
        instance.timer = 0;
    }

    public static void Die()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
        }
    }

    void Update()
    {
        if (delay > 0)
        {
            delay -= Time.deltaTime;
            return;
        }

        timer += Time.deltaTime;
        Alpha = duration > 0 ? Mathf.Lerp(fromAlpha, toAlpha, timer / duration) : toAlpha;
    }
}
