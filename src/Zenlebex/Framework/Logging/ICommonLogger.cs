/*
 * Receives the messages CommonLogger forwards, one method per severity, as plain objects.
 */
namespace Zenlebex.Framework.Logging
{
	public interface ICommonLogger
	{
		void Debug(object message);

		void Error(object message);

		void Warn(object message);
	}
}
