using System;
using System.Collections.Generic;
using System.IO;

using Zenlebex.Framework.Logging;

namespace OBDATEC.Common
{
    /// <summary>
    /// Shared part of every data table: the file loader all tables read through, and the reload
    /// list by table class name (filled as each table is loaded).
    /// </summary>
    public abstract class BaseData
    {
        private static IFileLoader _loader;
        private static Dictionary<string, Action> _reloaders = new Dictionary<string, Action>();

        public static void RegisterLoader(IFileLoader loader)
        {
            _loader = loader;
        }

        /// <summary>
        /// Loads the table whose class is named tableName again, e.g. "AwakeGroupData". Only a
        /// table loaded before can be reloaded.
        /// </summary>
        public static void ReloadAttribute(string tableName)
        {
            Action reload;
            if (tableName == null || !_reloaders.TryGetValue(tableName, out reload))
            {
                CommonLogger.Warn("[BaseData.ReloadAttribute] no loaded table named " + tableName);
                return;
            }
            reload();
        }

        protected static void RegisterReload(string tableName, Action reload)
        {
            _reloaders[tableName] = reload;
        }

        protected static Stream OpenFile(string filePath)
        {
            if (_loader == null)
            {
                CommonLogger.Error("[BaseData.OpenFile] no loader registered, file: " + filePath);
                return null;
            }
            return _loader.GetStream(filePath);
        }
    }

    /// <summary>
    /// A data table: rows of TSelf keyed by TKey, read from the file FilePath names.
    /// </summary>
    public abstract class BaseData<TKey, TSelf> : BaseData where TSelf : BaseData<TKey, TSelf>
    {
        public static Dictionary<TKey, TSelf> Data = new Dictionary<TKey, TSelf>();

        public static string FilePath;

        public static event Action OnLoaded;

        /// <summary>
        /// Empties Data, reads the file through the registered loader and hands it to the
        /// table's FileParser, then raises OnLoaded.
        /// </summary>
        public static void Load()
        {
            RegisterReload(typeof(TSelf).Name, Load);
            Data.Clear();

            Stream stream = OpenFile(FilePath);
            try
            {
                TSelf parser = (TSelf)Activator.CreateInstance(typeof(TSelf), true);
                parser.FileParser(stream);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }

            if (OnLoaded != null)
            {
                OnLoaded();
            }
        }

        protected virtual void FileParser(Stream streamData)
        {
        }
    }
}
