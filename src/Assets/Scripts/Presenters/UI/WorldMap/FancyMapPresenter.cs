/*
 * Drives the world map image's material: it sets a cloud mask, sets a shadow texture chosen by the
 * highest territory index, and scrolls a blend texture every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI.WorldMap
{
    public class FancyMapPresenter : MonoBehaviour
    {
        [SerializeField]
        private Image image;

        [SerializeField]
        private Texture2D cloudMask;
        [SerializeField]
        private Texture[] shadowMasks;

        [SerializeField]
        private Vector2 scrollSpeed = new Vector2(0.001f, 0.001f);

        private void Awake()
        {
            // Copies the material, so texture changes apply only to this image and not to other
            // users of the shared material.
            image.material = new Material(image.material);
        }

        private void Start()
        {
            image.material.SetTexture("_Mask", cloudMask);
        }

        public void SetHighestTerritory(int index)
        {
            // An index outside the array leaves the current shadow texture unchanged.
            if (shadowMasks != null && shadowMasks.Length > index)
            {
                image.material.SetTexture("_Shadow", shadowMasks[index]);
            }
        }

        protected void Update()
        {
            AnimateClouds();
        }

        private void AnimateClouds()
        {
            // The offset grows with elapsed time; at the default speed, after 10 seconds it is
            // (0.01, 0.01).
            image.material.SetTextureOffset("_BlendTexture", Time.time * scrollSpeed);
        }
    }
}
