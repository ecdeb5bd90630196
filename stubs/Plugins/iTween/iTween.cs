// Stand-in for the iTween plug-in: FadeTo moves the alpha of an object's renderers to a value over a time.
using UnityEngine;

public class iTween : MonoBehaviour
{
    float from, to, duration, elapsed;

    public static void FadeTo(GameObject target, float alpha, float time)
    {
        iTween t = target.AddComponent<iTween>();
        t.from = Alpha(target);
        t.to = alpha;
        t.duration = time;
    }

    static float Alpha(GameObject go)
    {
        SpriteRenderer sr = go.GetComponentInChildren<SpriteRenderer>();
        return sr != null ? sr.color.a : 1f;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float a = Mathf.Lerp(from, to, duration > 0 ? elapsed / duration : 1f);
        foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
            sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, a);
        if (elapsed >= duration) Destroy(this);
    }
}
