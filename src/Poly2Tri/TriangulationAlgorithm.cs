/*
 * Names the triangulation algorithms, and DTSweep is the only one.
 */
namespace Poly2Tri
{
	public enum TriangulationAlgorithm
	{
		DTSweep
	}
}
