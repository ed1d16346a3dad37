/*
 * Component with no members; attaching it adds no behaviour.
 */
using UnityEngine;

namespace Zenlebex.Framework
{
    public class Spawner : MonoBehaviour
    {
    }
}
