using System.Collections.Generic;

namespace MELROREN.IAP
{
    /// <summary>
    /// Product of a store (Facebook iTunes app store, Amazon app store, Google Play Store)
    /// </summary>
    public class StoreProduct
    {
        /// <summary>
        /// Identifier key
        /// </summary>
        public const string IdentifierKey = "ProductIdentifier";

        /// <summary>
        /// Title key
        /// </summary>
        public const string TitleKey = "ProductTitle";

        /// <summary>
        /// Description key
        /// </summary>
        public const string DescriptionKey = "ProductDescription";

        /// <summary>
        /// Price key
        /// </summary>
        public const string PriceKey = "ProductPrice";

        /// <summary>
        /// Currency code key
        /// </summary>
        public const string CurrencyCodeKey = "ProductCurrencyCode";

        /// <summary>
        /// Formatted price key
        /// </summary>
        public const string FormattedPriceKey = "ProductFormattedPrice";

        /// <summary>
        /// Custom property key
        /// </summary>
        public const string CustomPropertiesKey = "CustomProperties";

        protected Dictionary<string, object> properties;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="props">Properties</param>
        public StoreProduct(Dictionary<string, object> props)
        {
            if (props == null)
            {
                properties = new Dictionary<string, object>();
                return;
            }

            properties = props;
        }

        /// <summary>
        /// Identifier property
        /// </summary>
        public string Identifier
        {
            get
            {
                object val;
                properties.TryGetValue(IdentifierKey, out val);
                return (string)val;
            }
        }

        /// <summary>
        /// Title property
        /// </summary>
        public string Title
        {
            get
            {
                object val;
                properties.TryGetValue(TitleKey, out val);
                return (string)val;
            }
        }

        /// <summary>
        /// Description property
        /// </summary>
        public string Description
        {
            get
            {
                object val;
                properties.TryGetValue(DescriptionKey, out val);
                return (string)val;
            }
        }

        /// <summary>
        /// Price property
        /// </summary>
        public double Price
        {
            get
            {
                object val;
                if (properties.TryGetValue(PriceKey, out val))
                {
                    return (double)val;
                }
                return 0d;
            }
        }

        /// <summary>
        /// Currency code property
        /// </summary>
        public string CurrencyCode
        {
            get
            {
                object val;
                properties.TryGetValue(CurrencyCodeKey, out val);
                return (string)val;
            }
        }

        /// <summary>
        /// Formatted price property
        /// </summary>
        public string FormattedPrice
        {
            get
            {
                object val;
                properties.TryGetValue(FormattedPriceKey, out val);
                return (string)val;
            }
        }

        /// <summary>
        /// Customized properties
        /// </summary>
        public Dictionary<string, string> CustomProperties
        {
            get
            {
                object val;
                if (properties.TryGetValue(CustomPropertiesKey, out val))
                {
                    return (Dictionary<string, string>)val;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets property from key
        /// </summary>
        public object GetValue(string key)
        {
            object val;

            if (properties.TryGetValue(key, out val))
            {
                return val;
            }

            return null;
        }

        public override string ToString()
        {
            return string.Format("[StoreProduct:{0}]", Identifier);
        }
    }
}
