/*
 * Content panel for one tab. Its shown state is simply its GameObject's own active flag, which
 * ShowContent sets and subclasses may override.
 */
using UnityEngine;

namespace MELROREN.UI.TabSystem
{
    public class TabContentView : MonoBehaviour
    {
        public bool IsShown
        {
            get
            {
                return gameObject.activeSelf;
            }
        }

        public virtual void ShowContent(bool show)
        {
            gameObject.SetActive(show);
        }
    }
}
