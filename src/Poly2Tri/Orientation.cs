/*
 * Lists the orientation results: clockwise, counterclockwise or collinear.
 */
namespace Poly2Tri
{
	public enum Orientation
	{
		CW,
		CCW,
		Collinear
	}
}
