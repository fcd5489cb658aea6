/*
 * Base for listeners that act on a single serialized Graphic target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    public abstract class ChangeGraphicOnInteractable : OnInteractableChangedListener
    {
        [SerializeField] protected Graphic target;
    }
}
