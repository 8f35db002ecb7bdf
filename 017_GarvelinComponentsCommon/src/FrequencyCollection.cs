using System;
using System.Collections.Generic;

namespace Garvelin.Components.Common
{
    /// <summary>
    /// Represents an ordered collection of frequcnies. Not guarenteed to contain only one frequency type. Also may contain more than one
    /// frequency of the same type. Best way to tell is to inspect type - if easiest if you test for equality by type.
    /// </summary>
    public class FrequencyCollection : List<Frequency>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrequencyCollection"/> class.
        /// </summary>
        public FrequencyCollection()
        {
        }

        /// <summary>
        /// Finds the first frequency of the given type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public Frequency FindFirst(FrequencyType type)
        {
            // Returns null when no frequency of the type is present. When several match, the first
            // in list order wins.
            Frequency frequency = null;
            foreach (var f in this)
            {
                if (f.Type == type)
                {
                    frequency = f;
                    break;
                }
            }

            return frequency;
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each value uses the current culture's default format, unlike
            // Frequency.ValueAsShortString, so separators and precision vary by culture.
            string str = string.Empty;

            foreach (var f in this)
            {
                str += f.Value.ToString() + ", ";
            }

            if (str.Length > 0)
            {
                // Drops the trailing ", " left by the loop. An empty collection yields an empty
                // string.
                str = str.Substring(0, str.Length - 2);
            }

            return str;
        }

    }
}
