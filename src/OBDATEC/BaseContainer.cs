using System.Collections.Generic;
using OBDATEC.Protocol;

namespace OBDATEC
{
    /// <summary>
    /// A named container of items (backpack, warehouse), one item per numbered slot, as the
    /// server places them.
    /// </summary>
    public class BaseContainer
    {
        protected SortedDictionary<int, ItemBase> _items = new SortedDictionary<int, ItemBase>();

        public string ContainerName { get; private set; }

        /// <summary>
        /// The number of slots; ContainerMediator keeps it in step with the server's BaggageNum.
        /// </summary>
        public int MaxSize { get; set; }

        public int CurItemCount
        {
            get { return _items.Count; }
        }

        public void Init(string containerName)
        {
            ContainerName = containerName;
            _items.Clear();
        }

        /// <summary>
        /// Puts the item in the slot, replacing what lay there, and tells the item where it lies.
        /// </summary>
        public void Add(ItemBase item, int itemPos)
        {
            item.Container.ContainerName = ContainerName;
            item.Container.ContainerPos = itemPos;
            _items[itemPos] = item;
        }

        public void Remove(int itemPos)
        {
            _items.Remove(itemPos);
        }

        /// <summary>
        /// The item in the slot, or null when the slot is empty.
        /// </summary>
        public ItemBase GetItem(int itemPos)
        {
            ItemBase item;
            return _items.TryGetValue(itemPos, out item) ? item : null;
        }

        public bool HasEmptySpace()
        {
            return _items.Count < MaxSize;
        }
    }
}
