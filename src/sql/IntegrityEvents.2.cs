using System;
using tattva2;
using tattva2.sql;
using System.ComponentModel;

namespace tattva2.sql {
	/// <summary>
	/// Carries the executor and the schema, table and column being processed. The constructor
	/// checks none of them, so any may be null.
	/// </summary>
	[Serializable]
	public class IntegrityEventArgs : EventArgs {
		private iExecutor exe = null;
		private iSchema mSchema = null;
		private iTable mTable = null;
		private iColumn mColumn = null;

		public IntegrityEventArgs(iExecutor pExe, iSchema pSchema, iTable pTable, iColumn pColumn) {
			this.exe = pExe;
			this.mSchema = pSchema;
			this.mTable = pTable;
			this.mColumn = pColumn;
		}
		public iExecutor Exe { get { return exe; } }
		public iSchema Schema { get { return mSchema; } }
		public iTable Table { get { return mTable; } }
		public iColumn Column { get { return mColumn; } }
	}
	/// <summary>
	/// Same payload as IntegrityEventArgs, plus Cancel inherited from CancelEventArgs, which a
	/// "before" handler sets to stop the step.
	/// </summary>
	[Serializable]
	public class IntegrityCancelEventArgs : CancelEventArgs {
		private iExecutor exe = null;
		private iSchema mSchema = null;
		private iTable mTable = null;
		private iColumn mColumn = null;

		public IntegrityCancelEventArgs(iExecutor pExe, iSchema pSchema, iTable pTable, iColumn pColumn) {
			this.exe = pExe;
			this.mSchema = pSchema;
			this.mTable = pTable;
			this.mColumn = pColumn;
		}
		public iExecutor Exe { get { return exe; } }
		public iSchema Schema { get { return mSchema; } }
		public iTable Table { get { return mTable; } }
		public iColumn Column { get { return mColumn; } }
	}
}
