using System;
using System.Collections;
using System.IO;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.UI
{
    /// <summary>
    /// The <see cref="GameObjectToFileRenderer"/> class is used to render
    /// a GameObject to a png file on disk <br/>
    /// This is useful for sharing images
    /// taken from GameObjects (such as Sprite or Text components)
    /// which cannot be directly shared between mobile applications on Android/iOS.<br/>
    /// Before usage, a prefab of this class should be instantiated in your scene.<br/>
    /// <br/>
    /// This class should never be instantiated directly, it is meant to be derived from
    /// </summary>
    public class GameObjectToFileRenderer : MonoBehaviour
    {
        #region VARS
        /// <summary>
        /// A location in the world that is standard for this game object
        /// </summary>
        [SerializeField, Tooltip("A world location that is not visible on any camera (i.e., where it will never show on your screen)")] private Vector3 safeWorldPosition;

        /// <summary>
        /// The desired size of the image to be produced.
        /// </summary>
        [SerializeField] private Vector2 imageSize;
        
        /// <summary>
        /// The camera to use to use for the render texture.
        /// </summary>
        [SerializeField] private Camera cam;
        #endregion

        #region METHODS
        /// <summary>
        /// Initializes the safe world position at awake (i.e., when the parent gameobject is awakened)
        /// </summary>
        private void Awake()
        {
            transform.position = safeWorldPosition;
        }

        /// <summary>
        /// Takes a screenshot of this object using the camera assigned,
        /// and saves it with a specific filename in the temporary file cache location. <br/>
        /// This function is asynchronous and does not return anything. The expectation
        /// is that you can use Path.Combine with the desired path to obtain the path
        /// afterwards, or do something with the image in true async fashion using the callback.
        /// </summary>
        /// <param name="filename">The filename that the file should be given.</param>
        /// <param name="doWithImage">The callback receiving the file path, or null on failure.</param>
        protected void RenderToFile(string filename, Action<string> doWithImage)
        {
            StartCoroutine(RenderToFileRoutine(filename, doWithImage));
        }

        /// <summary>
        /// Routine that creates a <see cref="RenderTexture"/> and renders the supplied <see cref="cam"/>, then saves the image to a file.
        /// </summary>
        /// <param name="filename">The desired file name.</param>
        /// <param name="callbackForPath">What to do with the path once the file has been written.</param>
        /// <returns>The routine, finishing once the callback has been invoked.</returns>
        private IEnumerator RenderToFileRoutine(string filename, Action<string> callbackForPath)
        {
            int w = Mathf.RoundToInt(imageSize.x);
            int h = Mathf.RoundToInt(imageSize.y);

            cam.aspect = (float)w / h;
            
            var renderTexture = new RenderTexture(w, h, 24);
            cam.targetTexture = renderTexture;
            yield return null;

            cam.Render();
            RenderTexture.active = renderTexture;
            var image = new Texture2D(w, h, TextureFormat.RGB24, false);
            image.ReadPixels(new Rect(0, 0, w, h), 0, 0);

            byte[] bytes = image.EncodeToPNG();

            RenderTexture.active = null;
            cam.targetTexture = null;
            
            renderTexture.Release();
            Destroy(renderTexture);
            Destroy(image);

            string filepath = Path.Combine(Application.temporaryCachePath,filename);

            if (File.Exists(filepath))
            {
                File.Delete(filepath);
            }

            float start = Time.time;
            File.WriteAllBytes(filepath, bytes);

            while (!File.Exists(filepath) && Time.time - start < 10f)
            { // time out after ten seconds
                yield return null;
            }

            if (!File.Exists(filepath))
            {
                Debug.LogError("Couldn't find render of GameObject at path: " + filepath);
                Finally(callbackForPath, null);
                yield break;
            }

            yield return new WaitForSeconds(0.5f);

            Finally(callbackForPath, filepath);
        }

        /// <summary>
        /// Do a finish routine.
        /// </summary>
        /// <param name="callbackForPath">What to do with the "path" (or lack of such) when the routine has finished.</param>
        /// <param name="filepath">
        /// The file path to send to <paramref name="callbackForPath"/>.
        /// </param>
        private void Finally(Action<string> callbackForPath, string filepath)
        {
            callbackForPath.Fire(filepath);
            Destroy(gameObject);
        }
        #endregion
    }
}
