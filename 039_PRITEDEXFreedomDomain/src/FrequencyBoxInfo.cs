/*
 * Immutable record pairing a Frequency with a name and a distance value; all three are set once in
 * the constructor and exposed read-only.
 */
using Garvelin.Components.Common;

namespace PRITEDEX.Freedom.Domain
{
    public class FrequencyBoxInfo
    {
        private Frequency _frequency;
        private string _name;
        private double _distance;

        public FrequencyBoxInfo(Frequency freq, string name, double distance)
        {
            _frequency = freq;
            _name = name;
            _distance = distance;
        }
        public Frequency Frequency { get { return _frequency; } }
        public string Name { get { return _name; } }
        public double Distance { get { return _distance; } }
    }
}
