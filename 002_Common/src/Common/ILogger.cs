/*
 * Defines the sink that Log forwards to: a name plus error, debug, info and warn outputs.
 */
using System;

namespace Common
{
	public interface ILogger
	{
		string Name
		{
			get;
		}

		void Error(Exception e);

		void Error(String title, Exception e);

		void Error(String message);

		void Debug(String message);

		void Info(String message);

		void Warn(String message);
	}
}
