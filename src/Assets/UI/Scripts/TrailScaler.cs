/*
 * Keeps trail renderers and the trail camera in step with the canvas scale. OnEnable records each
 * trail's start and end widths. Whenever the canvas x-scale changes, Update sets the orthographic
 * size to half the scaled canvas height and multiplies each recorded width by the scale.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
public class TrailScaler : MonoBehaviour
{
    [SerializeField]
    CanvasScaler canvasScaler;

    [SerializeField]
    Camera trailCam;

    [SerializeField]
    TrailRenderer[] trailRenderers = new TrailRenderer[0];

    RectTransform _transform;
    /// <summary>
    /// Starts at 0, so the first Update with a nonzero scale always applies. For example, a height
    /// of 1920 at scale 0.5 gives an orthographic size of 480.
    /// </summary>
    float _currentScale;
    Vector2[] _baseWidths = new Vector2[0];

    void Awake()
    {
        _transform = canvasScaler.GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        int numTrailRenderers = trailRenderers.Length;
        _baseWidths = new Vector2[numTrailRenderers];

        for (int i = 0; i < numTrailRenderers; ++i )
        {
            TrailRenderer renderer = trailRenderers[i];
            _baseWidths[i] = new Vector2(renderer.startWidth, renderer.endWidth);
        }
    }

    void Update()
    {
        float newScale = _transform.localScale.x;

        if (newScale != _currentScale)
        {
            _currentScale = newScale;
            trailCam.orthographicSize = _transform.sizeDelta.y * _currentScale / 2f;


            for (int i = 0, numTrailRenderers = trailRenderers.Length; i < numTrailRenderers; ++i)
            {
                TrailRenderer renderer = trailRenderers[i];
                Vector2 baseWidth = _baseWidths[i];

                renderer.startWidth = baseWidth.x * _currentScale;
                renderer.endWidth = baseWidth.y * _currentScale;
            }
        }
    }
}
}
