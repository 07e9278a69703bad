// Stand-in for the tabtoy runtime's Logger. The game gives its table loggers no LogTarget, so a
// line has nowhere to go: ErrorLine drops it.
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
		public void ErrorLine(string format, params object[] args)
		{
		}
	}
}
