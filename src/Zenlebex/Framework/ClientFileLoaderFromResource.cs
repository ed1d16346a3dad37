/*
 * Supplies a file as a stream by loading it as a TextAsset from Resources under
 * ResourcesAB/TextAsset/Attribute/, returning a MemoryStream over its bytes, or null when no such
 * asset exists.
 */
using System;
using System.IO;
using UnityEngine;
using OBDATEC;
using OBDATEC.Common;

namespace Zenlebex.Framework
{
    public class ClientFileLoaderFromResource : IFileLoader
    {
        private static string _resPath = "ResourcesAB/TextAsset/Attribute/";

        public Stream GetStream(string fileName)
        {
            TextAsset textAsset = Resources.Load(_resPath + fileName) as TextAsset;

            if (textAsset == null)
            {
                return null;
            }
            MemoryStream fs = new MemoryStream(textAsset.bytes);
            return fs;
        }
    }

}
