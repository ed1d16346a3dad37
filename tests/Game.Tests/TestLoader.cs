using System.Collections.Generic;
using System.IO;
using System.Text;
using OBDATEC.Common;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Serves table files from text held in memory; tests that load tables share one collection
    /// so they never race on the registered loader.
    /// </summary>
    public class TextLoader : IFileLoader
    {
        public Dictionary<string, string> Files = new Dictionary<string, string>();

        public Stream GetStream(string filepath)
        {
            string text;
            return Files.TryGetValue(filepath, out text) ? new MemoryStream(Encoding.UTF8.GetBytes(text)) : null;
        }
    }

    [CollectionDefinition("Tables")]
    public class TablesCollection
    {
    }
}
