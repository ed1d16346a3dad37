// Stand-in for the A* Pathfinding Project (Seeker, RichAI, Path, PathCompleteState). There is no
// navigation graph here; like the NavMesh stand-in, the ground is walkable everywhere, so a path
// search always completes with the straight line from start to end. RichAI searches a path to its
// target (again every repathRate seconds while repeatedlySearchPaths is on), hands it to the Seeker's
// pathCallback and steers the game's movement controller (Nav) to the path's end through its
// SetDestination(Vector3); it does not move the object itself.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum PathCompleteState
{
    NotCalculated,
    Error,
    Complete,
    Partial,
}

public delegate void OnPathDelegate(Pathfinding.Path p);

public class Seeker : MonoBehaviour
{
    public OnPathDelegate pathCallback;

    public Pathfinding.Path StartPath(Vector3 start, Vector3 end)
    {
        Pathfinding.Path path = new Pathfinding.Path();
        path.vectorPath.Add(start);
        path.vectorPath.Add(end);
        path.CompleteState = PathCompleteState.Complete;
        if (pathCallback != null)
        {
            pathCallback(path);
        }
        return path;
    }
}

namespace Pathfinding
{
    public class Path
    {
        public PathCompleteState CompleteState = PathCompleteState.NotCalculated;
        public List<Vector3> vectorPath = new List<Vector3>();
    }

    [RequireComponent(typeof(Seeker))]
    public class RichAI : MonoBehaviour
    {
        public Transform target;
        public bool repeatedlySearchPaths;
        public float repathRate = 0.5f;
        public float endReachedDistance = 0.01f;
        public float centerOffset = 1f;
        public float maxSpeed = 1f;
        public Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        // The game's movement controller that the AI steers.
        public object Nav;

        private Seeker mSeeker;
        private float mLastRepath = float.NegativeInfinity;
        private bool mSearched;
        private Transform mSearchedTarget;

        private void Awake()
        {
            mSeeker = GetComponent<Seeker>();
            if (mSeeker == null)
            {
                mSeeker = gameObject.AddComponent<Seeker>();
            }
        }

        private void Update()
        {
            if (target == null)
            {
                mSearched = false;
                return;
            }
            bool due = !mSearched || target != mSearchedTarget || (repeatedlySearchPaths && Time.time - mLastRepath >= repathRate);
            if (due)
            {
                mSearched = true;
                mSearchedTarget = target;
                mLastRepath = Time.time;
                Path path = mSeeker.StartPath(transform.position, target.position);
                Steer(path.vectorPath[path.vectorPath.Count - 1]);
            }
        }

        private void Steer(Vector3 destination)
        {
            if (Nav == null)
            {
                return;
            }
            MethodInfo setDestination = Nav.GetType().GetMethod("SetDestination", new[] { typeof(Vector3) });
            if (setDestination != null)
            {
                setDestination.Invoke(Nav, new object[] { destination });
            }
        }
    }
}
