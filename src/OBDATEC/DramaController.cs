/*
 * A MonoBehaviour whose OnClicked method has an empty body, so calling it does nothing.
 */
using UnityEngine;

namespace OBDATEC
{
    public class DramaController : MonoBehaviour
    {
        public void OnClicked()
        {

        }
    }
}
