/*
 * Draws one segment of an energy bar with two images. SetFill sets the pre-fill to any fraction,
 * while the main fill is either full or empty. Disappear spawns a one-off effect under the
 * segment.
 */
using MELROREN.Properties;
using UnityEngine.UI;

public class EnergyBarSegment : UnityEngine.MonoBehaviour
{
    private const string DisappearTrigger = "Disappear";
    private const string IdleStateName = "Idle";
    private const float DisappearAnimationDuration = 1.0f;

    [UnityEngine.SerializeField]
    private Image preFill;

    [UnityEngine.SerializeField]
    private Image fill;

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject disappearAnimationPrefab;

    public void SetFill(bool filled, float preFillProgress)
    {
        // Unity clamps fillAmount to the range 0 to 1.
        preFill.fillAmount = preFillProgress;
        fill.fillAmount = filled ? 1.0f : 0.0f;
    }

    public void Disappear()
    {
        var anim = Instantiate(disappearAnimationPrefab);
        anim.transform.SetParent(transform, false);
        // The effect instance removes itself one second after it is spawned.
        Destroy(anim, DisappearAnimationDuration);
    }
}
