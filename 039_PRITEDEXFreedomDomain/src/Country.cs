/*
 * Two read-only records: Country, whose equality and hash code come from its id alone, and
 * CountryCode, which just holds an id, a name and the strings A2 and A3.
 */
namespace PRITEDEX.Freedom.Domain
{
    /// <summary>
    /// A country of origin.
    /// </summary>
    public class Country
    {
        public Country(int id, string code, string description)
        {
            _id = id;
            _code = code;
            Description = description;
        }

        private readonly int _id;
        private readonly string _code;

        public int Id { get { return _id; } }
        public string Code { get { return _code; } }
        /// <summary>
        /// The setter is private, and within this class only the constructor assigns it.
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Two Country objects with the same id are equal even if their code and description
        /// differ. GetHashCode returns the id, so hashing agrees with this rule.
        /// </summary>
        public bool Equals(Country other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return other._id == _id;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires the exact runtime type Country, so instances of a derived type compare
            // unequal through this overload.
            if (obj.GetType() != typeof(Country))
            {
                return false;
            }
            return Equals((Country)obj);
        }

        public override int GetHashCode()
        {
            return _id;
        }

    }

    public class CountryCode
    {
        private readonly int _id;
        private readonly string _name;
        private readonly string _a2;
        private readonly string _a3;

        public CountryCode(int id, string name, string a2, string a3)
        {
            _id = id;
            _name = name;
            _a2 = a2;
            _a3 = a3;
        }
        public int Id
        {
            get { return _id; }
        }

        public string CountryName
        {
            get { return _name; }
        }

        public string A2
        {
            get { return _a2; }
        }

        public string A3
        {
            get { return _a3; }
        }

    }

}
