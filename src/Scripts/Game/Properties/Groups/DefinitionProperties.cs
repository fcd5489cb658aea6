/*
 * Exposes the lastmodified value of the definition group as a version string, with "0" passed as
 * the default. The value is returned as text and not parsed into a date or number.
 */
namespace MELROREN.Properties
{
    using JetBrains.Annotations;

    [BalancePropertyClass("definition", true)]
    public class DefinitionProperties : BaseProperties
    {
        private const string LastModifiedKey = "lastmodified";

        public DefinitionProperties() : base("definition")
        {
        }

        [BalanceProperty("lastmodified")]
        public string BalanceVersion
        {
            get { return GetProperty(LastModifiedKey, "0"); }
        }
    }
}
