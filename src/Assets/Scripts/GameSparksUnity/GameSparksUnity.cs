/*
 * Adds a DefaultPlatform component to this game object at start and, while
 * GameSparksSettings.PreviewBuild is set, draws a preview-mode label at the screen's bottom-left
 * on every GUI pass.
 */
using UnityEngine;
using GameSparks.Platforms;

public class GameSparksUnity : MonoBehaviour
{

    public GameSparksSettings settings = null;

    // Use this for initialization
    void Start()
    {
        gameObject.AddComponent<DefaultPlatform>();
    }

    void OnGUI()
    {
        if (GameSparksSettings.PreviewBuild)
        {
            GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
            GUILayout.BeginVertical();
            // Flexible space above the row pushes the label to the bottom of the full-screen area,
            // and the 10-pixel space indents it from the left edge.
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.Space(10f);
            GUILayout.Label("GameSparks Preview mode", GUILayout.Width(200f), GUILayout.Height(25f));
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
    }
}
