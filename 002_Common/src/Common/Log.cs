/*
 * Forwards log calls through static methods to one ILogger installed with Setup. Until Setup runs,
 * or after Setup(null), every call is dropped silently. The three Error overloads are also skipped
 * when IsErrorEnabled is false.
 */
using System;

namespace Common
{
	public class Log
	{
		public static bool IsErrorEnabled = true;
		public static bool IsInfoEnabled = true;
		public static bool IsDebugEnabled = true;

		/// <summary>
		/// Shared by every static method; GetRootLogger hands it back as is, so it may be null.
		/// </summary>
		private static ILogger logger = null;

		public static void Setup( ILogger handle )
		{
			logger = handle;
		}

		public static ILogger GetRootLogger() {
			return logger;
		}

		public static void Error(Exception e)
		{
			if (logger != null && IsErrorEnabled)
				logger.Error(e);
		}

		public static void Error(String title, Exception e)
		{
			if (logger != null && IsErrorEnabled)
				logger.Error(title, e);
		}

		public static void Error(String message)
		{
			if (logger != null && IsErrorEnabled)
				logger.Error(message);
		}

		public static void Debug(String message)
		{
			if (logger != null)
				logger.Debug(message);
		}

		public static void Info(String message)
		{
			if (logger != null)
				logger.Info(message);
		}

		public static void Warn(String message)
		{
			if (logger != null && IsErrorEnabled)
				logger.Warn(message);
		}
	}
}
