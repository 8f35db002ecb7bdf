/*
 * Lists a fill's hatch pattern: none, straight lines, diagonals or grids.
 */
namespace Garvelin.OSX.Graphics
{
	public enum FillHatchStyle
	{
		None,
		Horizontal,
		Vertical,
		ForwardDiagonal,
		BackwardDiagonal,
		LargeGrid,
		DiagonalCross
	}
}
