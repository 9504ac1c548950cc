using System;
using System.Diagnostics;

namespace tattva2.logging {
	/// <summary>
	/// Writes warnings and errors of one named source.
	/// </summary>
	public interface iLogger {
		void Warn(string pMessage, Exception pExc);
		void Error(string pMessage, Exception pExc);
	}

	/// <summary>
	/// Makes the loggers, which write through System.Diagnostics.Trace.
	/// </summary>
	public class LogFactory {
		public static LogFactory mLogFactory = new LogFactory();

		public virtual iLogger NewLogger(string pName) {
			return new TraceLogger(pName);
		}

		private class TraceLogger : iLogger {
			private string mName = null;

			public TraceLogger(string pName) {
				mName = pName;
			}

			public void Warn(string pMessage, Exception pExc) {
				Trace.TraceWarning("{0}: {1} {2}", mName, pMessage, pExc);
			}

			public void Error(string pMessage, Exception pExc) {
				Trace.TraceError("{0}: {1} {2}", mName, pMessage, pExc);
			}
		}
	}
}
