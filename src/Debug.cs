using System;

namespace TorvoTro.OFE
{
	/// <summary>
	/// Writes the engine's log to the console, each kind of line marked apart.
	/// </summary>
	public static class Debug
	{
		/// <summary>Logs a plain step.</summary>
		public static void Log(string message) { write("[ .. ] ", message); }
		/// <summary>Logs a step that succeeded.</summary>
		public static void LogSuccess(string message) { write("[ OK ] ", message); }
		/// <summary>Logs a fact worth noting.</summary>
		public static void LogNote(string message) { write("[NOTE] ", message); }
		/// <summary>Logs a failure.</summary>
		public static void LogFailure(string message) { write("[FAIL] ", message); }

		static void write(string mark, string message)
		{
			Console.WriteLine(mark + message);
		}
	}
}
