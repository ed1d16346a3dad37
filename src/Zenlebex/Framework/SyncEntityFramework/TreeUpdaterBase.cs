/*
 * Keeps a tree of updaters in which a node marked out of date joins its parent's pending list and
 * marks the parent in turn. UpdateTree on a node clears its flag, runs OnBeforeTreeUpdated,
 * updates each pending branch that is still attached, then runs OnAfterTreeUpdated.
 */
using System.Collections.Generic;

namespace Zenlebex.Framework.SyncEntityFramework
{
    public abstract class TreeUpdaterBase
    {
        public TreeUpdaterBase()
            : this(null, 0)
        {
        }

        public TreeUpdaterBase(int capacity)
            : this(null, capacity)
        {
        }

        public TreeUpdaterBase(TreeUpdaterBase root)
            : this(root, 0)
        {
        }

        public TreeUpdaterBase(TreeUpdaterBase root, int capacity)
        {
            Root = null;
            AttachToRoot(root);
        }

        private TreeUpdaterBase[] _updateArray = new TreeUpdaterBase[0];
        private readonly List<TreeUpdaterBase> _outOfDateBranchList = new List<TreeUpdaterBase>();
        protected TreeUpdaterBase Root { get; private set; }
        protected bool OutOfDate { get; private set; }

        protected virtual bool OnBeforeTreeUpdated()
        {
            return true;
        }

        protected void UpdateTree()
        {
            if (!OutOfDate)
                return;

            // The flag is cleared before the hook runs, so a false return leaves the node marked
            // as updated while its pending list is kept.
            OutOfDate = false;
            if (!OnBeforeTreeUpdated())
                return;
            
            if (_updateArray.Length < _outOfDateBranchList.Count)
                _updateArray = new TreeUpdaterBase[_outOfDateBranchList.Count];

            // Copying to the reused array and clearing the list first means branches marked during
            // this pass go into a fresh list instead of the one being walked.
            var enumerate = 0;
            foreach (var item in _outOfDateBranchList)
                _updateArray[enumerate++] = item;
            _outOfDateBranchList.Clear();

            // Newest entry first: if A then B were registered, B updates before A. A branch whose
            // Root was cleared after copying is skipped.
            for (enumerate--; enumerate >= 0; enumerate--)
            {
                var item = _updateArray[enumerate];
                _updateArray[enumerate] = null;
                if (item.Root != null)
                    item.UpdateTree();
            }

            OnAfterTreeUpdated();
        }

        protected virtual void OnAfterTreeUpdated()
        {
        }

        protected void SetOutOfDate()
        {
            // Returning early keeps the node from joining its parent's list twice and stops the
            // upward walk at the first ancestor already marked.
            if (OutOfDate)
                return;
            OutOfDate = true;

            if (Root == null)
                return;
            Root._outOfDateBranchList.Add(this);
            Root.SetOutOfDate();
        }

        protected bool AttachBranch(TreeUpdaterBase branch)
        {
            return branch.AttachToRoot(this);
        }

        protected bool AttachToRoot(TreeUpdaterBase destRoot) 
        {
            if (destRoot == null)
                return false;
            if (Root != null)
                return false;

            // Rejects destRoot when this node is among destRoot's ancestors.
            for (var iter = destRoot.Root; iter != null; iter = iter.Root)
            {
                if (iter == this)
                    return false;
            }

            Root = destRoot;
            if (OutOfDate)
            {
                destRoot._outOfDateBranchList.Add(this);
                destRoot.SetOutOfDate();
            }
            return true;
        }

        protected bool DetachFromRoot()
        {
            if (Root == null)
                return false;
            if (OutOfDate)
                Root._outOfDateBranchList.Remove(this);
            Root = null;
            return true;
        }

        protected void DestroyTree()
        {
            // Clears the link without leaving the parent's pending list; the parent's UpdateTree
            // then skips this node because Root is null.
            Root = null;
        }
    }
}
