/*
 * Raises integrity events around a schema check: begin and end, table creation, and initial data
 * loading. Each internal Do method builds an argument from the executor, schema, table and column,
 * and raises the event only when a handler is attached. The Before methods return their cancelable
 * argument even when there is no handler, so the caller can read Cancel, which then stays false.
 */
using System;
using System.ComponentModel;
using tattva2;

namespace tattva2.sql {
	[Serializable]
	public class IntegrityEvents {
		public event IntegrityCancelEventHandler Begin;
		/// <summary>
		/// If no handler is attached, no argument object is built. This method returns nothing, so
		/// a Cancel set by a handler is not passed back to the caller.
		/// </summary>
		internal void DoBeginEvent(iExecutor exe, iSchema pSchema, iTable pTable, iColumn pColumn) {
			if(Begin != null) {
				Begin(new IntegrityCancelEventArgs(exe, pSchema, pTable, pColumn));
			}
		}

		public event IntegrityEventHandler End;
		internal void DoEndEvent(iExecutor exe, iSchema pSchema, iTable pTable, iColumn pColumn) {
			if(End != null) {
				End(new IntegrityEventArgs(exe, pSchema, pTable, pColumn));
			}
		}

		public event IntegrityCancelEventHandler TableCreateBefore;
		/// <summary>
		/// The argument is created before the null check, so the caller always gets an object whose
		/// Cancel it can test after any handlers have run.
		/// </summary>
		internal IntegrityCancelEventArgs DoTableCreateBefore(iExecutor exe, iSchema pSchema, iTable pTable, iColumn pColumn) {
			IntegrityCancelEventArgs e = new IntegrityCancelEventArgs(exe, pSchema, pTable, pColumn);
			if(TableCreateBefore != null) {
				TableCreateBefore(e);
			}
			return e;
		}

		public event IntegrityEventHandler TableCreateAFter;
		internal void DoTableCreateAfter(iExecutor exe, iSchema pSchema, iTable pTable, iColumn pColumn) {
			if(TableCreateAFter != null) {
				TableCreateAFter(new IntegrityEventArgs(exe, pSchema, pTable, pColumn));
			}
		}

		public event IntegrityCancelEventHandler InitialDataBefore;
		internal IntegrityCancelEventArgs DoInitialDataBefore(iExecutor exe, iSchema pSchema, iTable pTable, iColumn pColumn) {
			IntegrityCancelEventArgs e = new IntegrityCancelEventArgs(exe, pSchema, pTable, pColumn);
			if(InitialDataBefore != null) {
				InitialDataBefore(e);
			}
			return e;
		}

		public event IntegrityEventHandler InitialDataAfter;
		internal void DoInitialDataAfter(iExecutor exe, iSchema pSchema, iTable pTable, iColumn pColumn) {
			if(InitialDataAfter != null) {
				InitialDataAfter(new IntegrityEventArgs(exe, pSchema, pTable, pColumn));
			}
		}
	}
	/// <summary>
	/// Read-only carrier of the four objects an event concerns. Any of them may be null, because
	/// the constructor stores whatever it is given.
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
	/// Holds the same four values on CancelEventArgs, whose writable Cancel lets a handler tell the
	/// caller to skip the step.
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
	public delegate void IntegrityEventHandler(IntegrityEventArgs e);
	public delegate void IntegrityCancelEventHandler(IntegrityCancelEventArgs e);
}
