/*
 * Abstraction that returns a Stream for a given file path.
 */
using System.IO;

namespace OBDATEC.Common
{
	public interface IFileLoader
	{
		Stream GetStream(string filepath);
	}
}
