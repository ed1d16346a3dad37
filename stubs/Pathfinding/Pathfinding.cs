// Stand-in for the A* Pathfinding Project (Seeker, RichAI, Path, PathCompleteState). There is no
// navigation graph here; like the NavMesh stand-in, the ground is walkable everywhere, so a path
// search always completes with the straight line from start to end. RichAI searches a path to its
// target (again every repathRate seconds while repeatedlySearchPaths is on) and hands it to the
// Seeker's pathCallback; it moves nothing itself.
using System.Collections.Generic;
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
        // The character controller that the game hands to the mover; kept, not driven.
        public object Nav;

        private Seeker mSeeker;
        private float mLastRepath = float.NegativeInfinity;
        private bool mSearched;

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
            bool due = !mSearched || (repeatedlySearchPaths && Time.time - mLastRepath >= repathRate);
            if (due)
            {
                mSearched = true;
                mLastRepath = Time.time;
                mSeeker.StartPath(transform.position, target.position);
            }
        }
    }
}
