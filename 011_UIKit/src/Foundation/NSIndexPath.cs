namespace Foundation
{
	/// <summary>
	/// ns index path.
	/// HACK: we are just a wrapper around int.
	/// </summary>
	public class NSIndexPath
	{
		/// <summary>
		/// Only Item and Section are set, and Row stays 0.
		/// </summary>
		public static NSIndexPath FromItemSection (int item, int section)
		{
			return new NSIndexPath () { Item = item, Section = section };
		}

        /// <summary>
        /// Only Row and Section are set, and Item stays 0. Length is never set by this class.
        /// </summary>
        public static NSIndexPath FromRowSection(int row, int section)
        {
            return new NSIndexPath() { Row = row, Section = section };
        }

        public virtual int Item { get; private set; }

		public virtual int Length { get; private set; }

        public int Row { get; private set; }

		public int Section { get; private set; }
	}
}
