using System.Xml.Serialization;

namespace Garvelin.RoutePlan
{
    /// <summary>
    /// Enumeration of the choice between using a name or a registration.
    /// </summary>
    [XmlType(IncludeInSchema = false)]
    public enum RegNameChoiceType
    {
        /// <summary>
        /// Use the name.
        /// </summary>
        Name,
        /// <summary>
        /// Use the registration.
        /// </summary>
        Registration
    }
}
