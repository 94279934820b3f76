/*
 * Selects unconstrained, constrained or polygon input for triangulation.
 */
namespace Poly2Tri
{
	public enum TriangulationMode
	{
		Unconstrained,
		Constrained,
		Polygon
	}
}
