using MELROREN.CardPacks;
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    /// <summary>
    /// Shows the card packs one of which a reward can be: an image for each possible pack type.
    /// </summary>
    public class MultipleCardPackPresenter : MonoBehaviour
    {
        #region VARS

        /// <summary>
        /// The images of the packs, one for each possible reward; those beyond the rewards are hidden.
        /// </summary>
        [SerializeField] private Image[] packImages;

        /// <summary>
        /// The sprites of the card pack types.
        /// </summary>
        [SerializeField] private CardPackImages cardPackImages;

        /// <summary>
        /// The animation played when the packs are awarded.
        /// </summary>
        [SerializeField] private Tweening.Tweener tweener;
        #endregion

        #region PROPERTIES

        public Tweening.Tweener Tweener { get { return tweener; } }
        #endregion

        #region METHODS

        public void SetPossibleRewards(CardPackType[] possibleRewards)
        {
            for (int i = 0; i < packImages.Length; i++)
            {
                bool shown = i < possibleRewards.Length;
                packImages[i].gameObject.SetActive(shown);
                if (shown)
                {
                    packImages[i].sprite = cardPackImages.GetSmallSprite(possibleRewards[i]);
                }
            }
        }

        public void SetMaterials(Material material)
        {
            foreach (var image in packImages)
            {
                image.material = material;
            }
        }
        #endregion
    }
}
