using System.Collections.Generic;

namespace MELROREN.Controller
{
    /// <summary>
    /// What the studio's web service last told about the player: the user props downloaded after the player data was sent.
    /// </summary>
    public class WebController : IController
    {
        public WebController()
        {
            LastUserPropsResponse = new Dictionary<string, string>();
        }

        public Dictionary<string, string> LastUserPropsResponse { get; set; }

        public void Delete() { }
    }
}
