/*
 * Collects log messages in a MemoryLogger created with 500 and writes them to a file only when
 * StoreToFile runs. Every method carries Conditional("LOG"), so without that symbol the calls, and
 * the evaluation of their arguments, are dropped from calling code.
 */
using System.ComponentModel;
using System.Diagnostics;
using BitFactory.Logging;

namespace WeldaVo.Guncraft
{
	/// <summary>
	/// Central location to log using these calls.
	/// </summary>
	[Localizable(false)]
	class Logger
	{
		private readonly BitFactory.Logging.Logger _logger;
		private readonly string _filename;

		internal Logger(string path)
		{
			_filename = path;
			_logger = new MemoryLogger(500);
		}

		[Conditional("LOG")]
		internal void LogWarning(object message)
		{
			_logger.LogWarning(message);
		}

		[Conditional("LOG")]
		internal void LogStatus(object message)
		{
			_logger.LogStatus(message);
		}

		[Conditional("LOG")]
		internal void LogInfo(object message)
		{
			_logger.LogInfo(message);
		}

		[Conditional("LOG")]
		internal void LogFatal(object message)
		{
			_logger.LogFatal(message);
		}

		[Conditional("LOG")]
		internal void LogError(object message)
		{
			_logger.LogError(message);
		}

		[Conditional("LOG")]
		internal void StoreToFile()
		{
			// A new FileLogger is made on each call; the cast holds because the constructor always
			// creates a MemoryLogger.
			FileLogger file = new FileLogger(_filename);
			((MemoryLogger)_logger).TransferTo((BitFactory.Logging.Logger)file);
		}
	}
}
