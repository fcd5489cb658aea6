/*
 * Builds a map from product id to default price out of the "default" list of the pricepoints
 * group, parsing every entry again on each read.
 */
namespace MELROREN.Properties
{
    using System.Collections.Generic;
    using System.Globalization;
    using UnityEngine;

    [BalancePropertyClass("pricepoints", true)]
    public class PricepointsProperties : BaseProperties
    {
        private const string DefaultKey = "default";

        public PricepointsProperties() : base("pricepoints")
        {
        }

        /// <summary>The in-app products and the price each has until the store tells its own: "productId:price" items.</summary>
        [BalanceProperty("default", ParseType = typeof(List<string>))]
        public Dictionary<string, double> DefaultPricepoints
        {
            get
            {
                var result = new Dictionary<string, double>();
                foreach (string item in GetProperty(DefaultKey, new List<string>()))
                {
                    // LastIndexOf splits at the final colon, so an id may contain colons itself:
                    // "pack:gold:4.99" gives id "pack:gold" and price 4.99.
                    int separator = item.LastIndexOf(':');
                    double price;
                    // The invariant culture makes "4.99" parse the same way on devices whose
                    // locale uses a decimal comma. An entry with no colon or an unparsable price
                    // is logged and skipped.
                    if (separator < 0 || !double.TryParse(item.Substring(separator + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out price))
                    {
                        Debug.LogErrorFormat("Found an invalid pricepoint {0} at {1}.{2}.", item, BaseKey, DefaultKey);
                        continue;
                    }

                    // Assigning through the indexer lets a later entry with the same id overwrite
                    // an earlier one instead of throwing.
                    result[item.Substring(0, separator)] = price;
                }

                return result;
            }
        }
    }
}
