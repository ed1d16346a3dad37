/*
 * Forwards Debug, Error and Warn messages to one logger installed by SetLogger; until one is set,
 * calls are silently dropped.
 */
namespace Zenlebex.Framework.Logging
{
	public static class CommonLogger
	{
		private static ICommonLogger _customLogger;

		public static void SetLogger(ICommonLogger customLogger)
		{
			// Replaces any earlier logger; passing null turns logging off again.
			_customLogger = customLogger;
		}

		public static void Debug(object message)
		{
			if (_customLogger == null)
			{
				return;
			}
			_customLogger.Debug(message);
		}

		public static void Error(object message)
		{
			if (_customLogger == null)
			{
				return;
			}
			_customLogger.Error(message);
		}

		public static void Warn(object message)
		{
			if (_customLogger == null)
			{
				return;
			}
			_customLogger.Warn(message);
		}
	}
}
