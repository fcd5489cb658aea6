/*
 * A Graphic that builds an empty mesh, so it draws nothing but still takes part in UI raycasts.
 */
using UnityEngine.UI;

namespace MELROREN.UI
{
    public class GraphicsRaycastTarget : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            base.OnPopulateMesh(vh);
            vh.Clear();
        }
    }
}
