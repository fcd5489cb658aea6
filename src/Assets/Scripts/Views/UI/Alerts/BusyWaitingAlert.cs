using IXBERO.AlertSystem;

namespace MELROREN.UI
{
    /// <summary>
    /// Shown while the game waits for an answer (e.g. the store's, during a purchase).
    /// </summary>
    public class BusyWaitingAlert : Alert
    {
    }
}
