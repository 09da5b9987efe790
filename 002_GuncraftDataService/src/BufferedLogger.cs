/*
 * Collects log messages in a BitFactory MemoryLogger and copies them to a file at logPath only
 * when flushed. Every method carries Conditional("LOG"), so calls to it are dropped at compile
 * time unless the LOG symbol is defined. The short alias methods at the end forward to the Buffer
 * and flush methods.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using System.Diagnostics;
using BitFactory.Logging;

internal sealed class BufferedLogger
{
	private readonly Logger logger;

	private readonly string logPath;

	internal BufferedLogger(string path)
	{
		this.logPath = path;
		// FlushToFile casts this field back to MemoryLogger, so it must stay a MemoryLogger.
		this.logger = new MemoryLogger(500);
	}

	[Conditional("LOG")]
	internal void BufferWarning(object message)
	{
		this.logger.LogWarning(message);
	}

	[Conditional("LOG")]
	internal void BufferStatus(object message)
	{
		this.logger.LogStatus(message);
	}

	[Conditional("LOG")]
	internal void BufferInfo(object message)
	{
		this.logger.LogInfo(message);
	}

	[Conditional("LOG")]
	internal void BufferFatal(object message)
	{
		this.logger.LogFatal(message);
	}

	[Conditional("LOG")]
	internal void BufferError(object message)
	{
		this.logger.LogError(message);
	}

	[Conditional("LOG")]
	internal void FlushToFile()
	{
		// A new FileLogger is built on each flush, aimed at the path given to the constructor.
		FileLogger target = new FileLogger(this.logPath);
		((MemoryLogger)this.logger).TransferTo(target);
	}

	[Conditional("LOG")] internal void Write(object message) { this.BufferInfo(message); }
	[Conditional("LOG")] internal void Info(object message) { this.BufferInfo(message); }
	[Conditional("LOG")] internal void Debug(object message) { this.BufferInfo(message); }
	[Conditional("LOG")] internal void Error(object message) { this.BufferError(message); }
	[Conditional("LOG")] internal void LogError(object message) { this.BufferError(message); }
	[Conditional("LOG")] internal void LogException(object message) { this.BufferError(message); }
	[Conditional("LOG")] internal void Flush() { this.FlushToFile(); }
}
