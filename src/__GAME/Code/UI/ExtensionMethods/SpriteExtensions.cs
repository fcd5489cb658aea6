using UnityEngine;

namespace MELROREN.UI.ExtensionMethods {
    
    /// <summary>
    /// This class adds parameter-less functioning to <see cref="Sprite"/>.
    /// </summary>
    
    public static class SpriteExtensions
    {
        #region VARS
        /// <summary>
        /// The factor by which sprite bounds are converted into points.
        /// </summary>
        public const float PointsPerInch = 72f;
        #endregion

        #region METHODS
        /// <summary>
        /// Returns this sprite's dimensions in points.
        /// </summary>
        /// <param name="sprite">The <see cref="Sprite"/> that will return a <see cref="Vector2"/>.</param>
        /// <returns>A Vector<see cref="Vector2"/>, i.e. width and height.</returns>
        public static Vector2 GetSizeInPoints(this Sprite sprite)
        {
            var bounds = sprite.bounds;
            return new Vector2(bounds.size.x * PointsPerInch, bounds.size.y * PointsPerInch);
        }
        #endregion
    }
}
