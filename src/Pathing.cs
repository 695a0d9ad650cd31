using System;
using UnityEngine;

/// <summary>
/// Shared types of the pathers that move objects along a PathObject.
/// </summary>
public static class Pathing
{
    public interface IPather
    {
        void Run(Transform obj, PathCompleteDelegate done);
        void Halt();
        void Pause();
        void Resume();
    }

    public delegate void PathCompleteDelegate(IPather pather);

    [Flags]
    public enum Axis
    {
        X = 1,
        Y = 2
    }

    /// <summary>
    /// Relative follows the path's shape from the object's own start, World uses the path's world
    /// points as they are, ApproachWorld bends the path's start onto the object's start.
    /// </summary>
    public enum PathDestinationType
    {
        Relative,
        World,
        ApproachWorld
    }

    /// <summary>
    /// Position setters that write only the axes a pather affects.
    /// </summary>
    public static class PathingHelpers
    {
        public static void setX(Transform obj, float x, float y)
        {
            obj.SetX(x);
        }

        public static void setY(Transform obj, float x, float y)
        {
            obj.SetY(y);
        }

        public static void setXY(Transform obj, float x, float y)
        {
            obj.SetPosition2D(x, y);
        }
    }

    public static bool contains(this Axis axes, Axis axis)
    {
        return (axes & axis) == axis;
    }
}
