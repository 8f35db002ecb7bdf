namespace Garvelin.Documents
{
	/// <summary>
	/// A list of standard icon types which represent documents.
	/// </summary>
	public enum DocumentMapIcon
	{
		/// <summary>
		/// Generic document.
		/// </summary>
		Document = 0,

		/// <summary>
		/// NATO format technical drawing.
		/// </summary>
		TechnicalDrawing = 1,

		/// <summary>
		/// Regular picture or image.
		/// </summary>
		Picture = 2,

		/// <summary>
		/// A video.
		/// </summary>
		Video = 3,

		/// <summary>
		/// A potential heliport.
		/// </summary>
		HelicopterLandingSite = 4,

		/// <summary>
		/// A hospital heliport.
		/// </summary>
		HelicopterLandingSiteHospital = 5,

		/// <summary>
		/// No icon.
		/// </summary>
		None = 6
	}
}
