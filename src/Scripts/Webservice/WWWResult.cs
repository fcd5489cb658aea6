using UnityEngine;

namespace MELROREN.Webservice
{
    /// <summary>
    /// The outcome of a request to the web service: whether it succeeded, and the server's answer (or the error).
    /// </summary>
    public class WWWResult
    {
        public WWWResult(WWW www)
        {
            Success = string.IsNullOrEmpty(www.error);
            Response = Success ? www.text : www.error;
        }

        public bool Success { get; private set; }

        public string Response { get; private set; }
    }
}
