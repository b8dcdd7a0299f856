/*
 * Read-only rules for grid distance, distance units, rotation step and diagonal cost.
 */
namespace DraleVik
{
	public interface IRules
	{
		bool DiagonalMovementCostsExtra { get; }
		int DistancePerSquare { get; }
		string DistanceUnits { get; }
		int RotationIncrementDegrees { get; }
	}
}
