namespace Garvelin.Components.Common
{

    /// <summary>
    /// Pairs an image path with its plate data; both are fixed at construction.
    /// </summary>
    public class ApproachPlateInfoToFile
    {
        /// <summary>
        /// The approach plate file path.
        /// </summary>
        private readonly string _approachPlateFilePath;

        /// <summary>
        /// The approach plate info.
        /// </summary>
        private readonly ApproachPlateInfo _approachPlateInfo;

        /// <summary>
        /// Holds an approach plate image file and information about it ApproachPlateInfo.
        /// </summary>
        /// <param name="approachPlateFilePath">Approach plate file path.</param>
        /// <param name="approachPlateInfo">Approach plate info.</param>
        public ApproachPlateInfoToFile(string approachPlateFilePath, ApproachPlateInfo approachPlateInfo)
        {
            _approachPlateFilePath = approachPlateFilePath;
            // Stores a copy of the struct, so later changes to the caller's value are not seen
            // here.
            _approachPlateInfo = approachPlateInfo;
        }

        /// <summary>
        /// Gets the path to the approach plate image file.
        /// </summary>
        /// <value>The approach plate file path.</value>
        public string ApproachPlateFilePath
        {
            get
            {
                return _approachPlateFilePath;
            }
        }

        /// <summary>
        /// Gets the approach plate info associated with this ApproachPlateInfoToFile instance.
        /// </summary>
        /// <value>The approach plate info.</value>
        public ApproachPlateInfo ApproachPlateInfo
        {
            get
            {
                return _approachPlateInfo;
            }
        }

        public override string ToString()
        {
            return string.Format("[ApproachPlateInfoToFile: ApproachPlateFilePath={0}, ApproachPlateInfo={1}]", ApproachPlateFilePath, ApproachPlateInfo);
        }
    }
}
