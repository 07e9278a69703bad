/*
 * Log targets for tabtoy: a base whose WriteLog discards messages, a level-to-prefix helper, and a
 * subclass that also discards them.
 */
namespace tabtoy
{
	public class LogTarget
	{
		public virtual void WriteLog(LogLevel level, string msg)
		{
		}

		public static string LevelToString(LogLevel level)
		{
			switch (level)
			{
				case LogLevel.Debug:
					return "tabtoy [Debug] ";
				case LogLevel.Info:
					return "tabtoy [Info] ";
				case LogLevel.Warnning:
					return "tabtoy [Warn] ";
				case LogLevel.Error:
					return "tabtoy [Error] ";
				// Any value outside the four named levels gets the Unknown prefix.
				default:
					return "tabtoy [Unknown] ";
			}
		}
	}

	public class DebuggerTarget : LogTarget
	{
		public override void WriteLog(LogLevel level, string msg)
		{
		}
	}
}
