/*
 * Shows on the attached Image the sprite paired by index with a matching string key, or hides the
 * Image entirely.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MELROREN.UI
{
    [RequireComponent(typeof(Image))]
    public class ImageBasedOnKey : MonoBehaviour
    {
        [SerializeField] private string[] keys;
        [SerializeField] private Sprite[] sprites;

        private Image _image;

        public void SetKey(string key)
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }
            
            // The image is re-enabled first, so an earlier SetEmpty is undone even when the key
            // matches nothing. An unknown key keeps the previous sprite.
            _image.enabled = true;
            
            // Keys and sprites pair by index, so arrays of different lengths abort without
            // changing the sprite.
            if (keys.Length != sprites.Length)
            {
                Debug.LogError("The key and sprite arrays don't have the samen lengths.");
                return;
            }
            
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i].Equals(key))
                {
                    _image.sprite = sprites[i];
                    break;
                }
            }
        }

        public void SetEmpty()
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }
            _image.enabled = false;
        }
    }
}
