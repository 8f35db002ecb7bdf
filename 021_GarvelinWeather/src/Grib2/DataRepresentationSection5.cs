/*
 * Plain containers for decoded GRIB2 data representation (section 5) values, kept by the reader so
 * that a later data section can be unpacked with them.
 */
namespace Garvelin.Weather.Grib2
{
    public struct DataRepresentationSection5
    {
        /// <summary>
        /// The raw section whose payload was parsed; its Bytes exclude the 5-byte length and id
        /// header.
        /// </summary>
        public Grib2Section Section;
        public uint NumberOfDataPoints;
        public ushort DataRepresentationTemplateNumber;
        public byte[] DataRepresentationTemplate;
        /// <summary>
        /// Boxed DataRepresentationTemplate5_3 or DataRepresentationTemplate5_40 when the template
        /// number is 3 or 40, otherwise left null.
        /// </summary>
        public object Template;

        public override string ToString()
        {
            return string.Format("[DataRepresentationSection5] Template number: {0}, Points: {1}",
                                 DataRepresentationTemplateNumber, NumberOfDataPoints);
        }
    }
}
