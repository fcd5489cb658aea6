using MELROREN.Properties;
using MELROREN.Controller;

namespace MELROREN.Model
{
    /// <summary>
    /// A card object, which allows to get access to the properties and the game specific active/passive objects of the card.
    /// </summary>
    public interface ICard
    {
        /// <summary>
        /// Returns a Property manager object with all the global properties of the object
        /// </summary>
        /// <value>The properties.</value>
        CardProperties Properties{ get; }

    }
}
