/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Zenlebex.WB
{
    public class KatuyakuUIWarningInfo : MonoBehaviour
    {

    }
}
