/*
 * Enumerates the two queue modes, Flush (0) and Add (1).
 */
namespace Prime31
{
	public enum TTSQueueMode
	{
		Flush,
		Add
	}
}
