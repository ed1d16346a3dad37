// Stand-in for NJG MiniMap's NJGMapItem: marks a GameObject for the mini map with an item type.
// The map itself is not drawn.
using UnityEngine;

public class NJGMapItem : MonoBehaviour
{
    public int type;
}
