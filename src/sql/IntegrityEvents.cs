using System;
using tattva2;

namespace tattva2.sql {
	/// <summary>
	/// Raises the events around integrity work on a schema. Handlers receive only the event args
	/// and no sender.
	/// </summary>
	[Serializable]
	public class IntegrityEvents {
		public event IntegrityCancelEventHandler Begin;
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
		/// Returns the args even when no handler is attached, so the caller can always read Cancel.
		/// Cancel stays false unless a handler sets it.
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
		/// <summary>
		/// Same contract as DoTableCreateBefore: the args object is always returned to the caller.
		/// </summary>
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
}
