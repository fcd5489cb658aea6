/*
 * Wraps a material and writes shader properties on it: main texture, vertical slice range,
 * progress, inverted and darken flags, and wetness. The property IDs are looked up once per type
 * and reused for every write. It is a plain class, not a component: the material comes in through
 * the constructor and is changed in place.
 */
using UnityEngine;

namespace MELROREN.UI
{
    public class GrayscaleShader
    {
        static readonly int MainTexProperty = Shader.PropertyToID("_MainTex");
        static readonly int VStartProperty = Shader.PropertyToID("_vStart");
        static readonly int VEndProperty = Shader.PropertyToID("_vEnd");
        static readonly int ProgressProperty = Shader.PropertyToID("_Progress");
        static readonly int InvertedProperty = Shader.PropertyToID("_Inverted");
        static readonly int DarkenProperty = Shader.PropertyToID("_Darken");
        static readonly int WetProperty = Shader.PropertyToID("_Wet");

        Material _shader;

        public GrayscaleShader(Material shader)
        {
            _shader = shader;
        }

        public void SetOffsets(Rect spriteSlice)
        {
            Rect cardSpriteRect = Constants.CardSpriteRect;

            // The slice is normalized by the full card sprite height. Example: a height of 200
            // with slice y 50 and height 100 gives start 0.25 and end 0.75.
            float offsetStart = spriteSlice.y / cardSpriteRect.height;
            float offsetEnd = (spriteSlice.y + spriteSlice.height) / cardSpriteRect.height;

            _shader.SetFloat(VStartProperty, offsetStart);
            _shader.SetFloat(VEndProperty, offsetEnd);
        }

        public void SetTexture(Texture texture)
        {
            _shader.SetTexture(MainTexProperty, texture);
        }

        public void SetProgress(float progress)
        {
            _shader.SetFloat(ProgressProperty, progress);
        }

        public void SetInverted(bool inverted)
        {
            // The flags are passed to the shader as the ints 1 and 0.
            _shader.SetInt(InvertedProperty, inverted ? 1 : 0);
        }

        public void SetDarken(bool darken)
        {
            _shader.SetInt(DarkenProperty, darken ? 1 : 0);
        }

        public void SetWetness(float wetness)
        {
            _shader.SetFloat(WetProperty, wetness);
        }
    }
}
