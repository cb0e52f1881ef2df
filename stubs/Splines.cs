// Stand-in for the Dreamteck.Splines spline package: a closed loop through the points that the
// scene sets, and a follower that drives its object round it at its speed.
using UnityEngine;

namespace Dreamteck.Splines
{
    public struct SplinePoint
    {
        public Vector3 position;

        public SplinePoint(Vector3 position) => this.position = position;
    }

    public class SplineComputer : MonoBehaviour
    {
        public enum Space
        {
            World,
            Local
        }

        SplinePoint[] points = new SplinePoint[0];

        /// <summary>Set by the scene: the loop's points, local to this object.</summary>
        public void SetPoints(SplinePoint[] newPoints) => points = (SplinePoint[])newPoints.Clone();

        public SplinePoint[] GetPoints(Space space = Space.World)
        {
            var result = (SplinePoint[])points.Clone();
            for (int i = 0; space == Space.World && i < result.Length; i++)
            {
                result[i].position = transform.TransformPoint(result[i].position);
            }
            return result;
        }

        /// <summary>The closed loop's length in world units.</summary>
        internal float Length()
        {
            SplinePoint[] world = GetPoints();
            float length = 0;
            for (int i = 0; i < world.Length; i++)
            {
                length += Vector3.Distance(world[i].position, world[(i + 1) % world.Length].position);
            }
            return length;
        }

        /// <summary>The world position at a fraction of the closed loop's length, by straight segments.</summary>
        internal Vector3 Evaluate(double percent)
        {
            SplinePoint[] world = GetPoints();
            float distance = (float)(percent * Length());
            for (int i = 0; i < world.Length; i++)
            {
                Vector3 from = world[i].position, to = world[(i + 1) % world.Length].position;
                float segment = Vector3.Distance(from, to);
                if (distance <= segment || i == world.Length - 1)
                {
                    return Vector3.Lerp(from, to, segment > 0 ? distance / segment : 0);
                }
                distance -= segment;
            }
            return transform.position;
        }
    }

    public class SplineFollower : MonoBehaviour
    {
        public SplineComputer computer;
        /// <summary>World units a second.</summary>
        public float followSpeed;
        double percent;

        public void SetPercent(double newPercent)
        {
            percent = newPercent;
            if (computer != null)
            {
                transform.position = computer.Evaluate(percent);
            }
        }

        void Update()
        {
            if (computer == null)
            {
                return;
            }
            percent = (percent + followSpeed * Time.deltaTime / computer.Length()) % 1;
            transform.position = computer.Evaluate(percent);
        }
    }
}
