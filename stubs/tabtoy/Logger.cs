// Stand-in for the tabtoy runtime's Logger: formats a line and hands it, with its level, to
// every LogTarget added to it (none at first, so an unwatched logger drops its lines).
using System.Collections.Generic;

namespace tabtoy
{
	public enum LogLevel
	{
		Debug,
		Info,
		Warnning,
		Error,
	}

	public class Logger
	{
		List<LogTarget> targets = new List<LogTarget>();

		public void AddTarget(LogTarget target)
		{
			targets.Add(target);
		}

		public void ErrorLine(string format, params object[] args)
		{
			string msg = string.Format(format, args);
			foreach (LogTarget target in targets)
			{
				target.WriteLog(LogLevel.Error, msg);
			}
		}
	}
}
