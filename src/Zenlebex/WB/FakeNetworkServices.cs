/*
 * Component listed under the Zenlebex/Network menu whose Start, Update and connect-result handler
 * all have empty bodies, so it does nothing.
 */
using UnityEngine;

namespace Zenlebex.WB
{
    [AddComponentMenu("Zenlebex/Network/Fake Network Services")]
    public class FakeNetworkServices : MonoBehaviour
    {        

        void Start()
        {                    
        }

        void Update()
        {
        }
        
        void OnConnectResult(bool result)
        {
        }
    }
}
