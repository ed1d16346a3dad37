/*
 * Static helpers for resource paths: an MD5 digest of a file, asset loading with a Resources
 * fallback, and conversion of Resources-relative paths to Assets paths.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Zenlebex.Framework
{
	public static class ResourceUtility
    {
		private static readonly string _assetsPath = "Assets/";
		private static readonly string _resourcesPath = "Resources/";

    	public static string GetMD5(string path)
		{
			if (File.Exists(path))
	        {
	            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
	            {
	                MD5 md5 = new MD5CryptoServiceProvider();
	                var hashInBytes = md5.ComputeHash(fs);
	                // Gives 32 uppercase hex digits, since BitConverter joins the 16 bytes as
	                // dash-separated pairs.
	                return BitConverter.ToString(hashInBytes).Replace("-", string.Empty);
	            }
	        }

			return null;

		}

        public static T LoadAssetAtPath<T>(string assetPath, string ext) where T : UnityEngine.Object
		{
			var asset = UnityEngine.Resources.LoadAssetAtPath<T>(assetPath+"."+ext);

			if (!asset)
			{
				var index = assetPath.IndexOf(_resourcesPath, StringComparison.OrdinalIgnoreCase);
				if (index != -1)
				{
					// The match ignores case. For example, "Assets/Resources/UI/Icon" loads
					// "UI/Icon"; the extension is dropped in this fallback.
					asset = UnityEngine.Resources.Load<T>(assetPath.Substring(_resourcesPath.Length + index));
				}
				else
				{
					asset = UnityEngine.Resources.Load<T>(assetPath);
				}
			}

			return asset;
		}


		/// <summary>
		/// 资源路径转换为Asset路径
		/// </summary>
		/// <param Name="path">资源路径</param>
		public static string ResourceToAssetPath(string path)
		{
			var index = path.IndexOf(_assetsPath, StringComparison.OrdinalIgnoreCase);
			if (index == -1)
			{
				// For example, "UI/Icon" becomes "Assets/Resources/UI/Icon"; a path that already
				// contains Assets/ is trimmed to start there.
				return _assetsPath + _resourcesPath + path;
			}
			else
			{
				return path.Substring(index);
			}
		}
	}

}
