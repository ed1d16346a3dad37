/*
 * Supplies a file as a stream by taking it from the resource manager's permanent store as a
 * TextAsset and wrapping its bytes in a MemoryStream; the asset must already be in that store.
 */
using System.IO;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;

namespace Zenlebex.Framework
{
    public class ClientFileLoader : IFileLoader
    {
        public Stream GetStream(string fileName)
        {
            Debug.Log("[ClientFileLoader.GetStream] fileName: " + fileName);

            TextAsset textAsset = Singleton<ResourceManager>.Instance.GetAsset( ResourceStoreType.StoreForPermanent, fileName ) as TextAsset;

            MemoryStream fs = new MemoryStream(textAsset.bytes);

            return fs;
        }
    }
}
