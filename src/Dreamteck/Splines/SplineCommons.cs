/*
 * Declares two parameterless void delegate types for spline event callbacks.
 */
namespace Dreamteck.Splines
{
    public delegate void EmptySplineHandler();

    public delegate void SplineReachHandler();
}
