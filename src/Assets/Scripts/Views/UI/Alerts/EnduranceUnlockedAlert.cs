/*
 * Declares an alert type that adds no behaviour to the Alert base class.
 */
using IXBERO.AlertSystem;

namespace MELROREN.UI
{
    public class EnduranceUnlockedAlert : Alert
    {
    }
}
