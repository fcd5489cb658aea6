/*
 * Posts form data to endpoints under serverUrl and hands each response to a callback. Each public
 * method builds its form with CreateForm, adds its own fields and passes the form to Post. Post
 * starts a coroutine that waits for the request and then gives the callback a WWWResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MELROREN.Properties;
using MELROREN.Utilities;
using UnityEngine;

namespace MELROREN.Webservice
{
    /// <summary>
    /// The client of the studio's web service: posts the player's data, crash reports and newsletter subscriptions, and
    /// downloads the user's properties. Every request carries the user key.
    /// </summary>
    public class WebClient : MonoBehaviourSingleton<WebClient>
    {
        // The studio's server no longer exists: the setting points at this machine, where its stand-in answers.
        [SerializeField]
        private string serverUrl = "http://localhost/webservice/";

        public string UserKey
        {
            // The key is the device's unique ID, so it is the same on every request from one
            // device.
            get { return DeviceInfo.UniqueID; }
        }

        public void SendPlayerData(Dictionary<string, string> playerData, Action<WWWResult> callback)
        {
            WWWForm form = CreateForm();
            foreach (KeyValuePair<string, string> field in playerData)
            {
                form.AddField(field.Key, field.Value);
            }
            Post("player_data", form, callback);
        }

        /// <summary>
        /// The callback always gets a dictionary: empty when the request failed, otherwise one
        /// entry for each key parsed from the response.
        /// </summary>
        public void DownloadUserProps(Action<WWWResult, Dictionary<string, string>> callback)
        {
            Post("user_props", CreateForm(), result =>
            {
                var props = new Dictionary<string, string>();
                if (result.Success)
                {
                    var parsed = new CachedPropertiesManager(result.Response);
                    parsed.Load();
                    foreach (string key in parsed.Keys)
                    {
                        string value;
                        parsed.TryGetValue(key, out value);
                        props[key] = value;
                    }
                }
                callback.Fire(result, props);
            });
        }

        public void SubscribeNewsletter(string name, string email, Action<WWWResult> callback)
        {
            WWWForm form = CreateForm();
            form.AddField("name", name);
            form.AddField("email", email);
            Post("newsletter", form, callback);
        }

        public void SendCrashReport(string logString, string stackTrace, bool isCrashing, Action<WWWResult> callback)
        {
            WWWForm form = CreateForm();
            form.AddField("log", logString);
            form.AddField("stacktrace", stackTrace);
            // bool.ToString sends "True" or "False".
            form.AddField("crashing", isCrashing.ToString());
            Post("crash_report", form, callback);
        }

        private WWWForm CreateForm()
        {
            var form = new WWWForm();
            form.AddField("key", UserKey);
            return form;
        }

        private void Post(string path, WWWForm form, Action<WWWResult> callback)
        {
            // The URL is serverUrl with the path appended, so serverUrl needs its trailing slash:
            // a base ending in "webservice/" plus "newsletter" gives ".../webservice/newsletter".
            StartCoroutine(PostRoutine(new WWW(serverUrl + path, form), callback));
        }

        private IEnumerator PostRoutine(WWW www, Action<WWWResult> callback)
        {
            // Yielding the WWW suspends the coroutine until the request completes or fails, so the
            // result reads error and text only once they are final.
            yield return www;
            callback.Fire(new WWWResult(www));
        }
    }
}
