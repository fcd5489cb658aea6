/*
 * Serializable entries that pair a UI target with what to apply when it is interactable and when
 * it is not: colors for graphics and shadows, font materials for TextMeshPro texts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    [System.Serializable]
    public class GraphicToTint
    {
        public Graphic target;
        /// <summary>
        /// Both colors default to white, which applies no tint in either state.
        /// </summary>
        public Color interactableColor = Color.white;
        public Color nonInteractableColor = Color.white;
    }
    
    [System.Serializable]
    public class ShadowToTint
    {
        public Shadow target;
        public Color interactableColor = Color.white;
        public Color nonInteractableColor = Color.white;
    }

    [System.Serializable]
    public class TmpMaterialToTint
    {
        public TextMeshProUGUI target;
        public Material interactableMaterial;
        public Material nonInteractableMaterial;
    }
}
