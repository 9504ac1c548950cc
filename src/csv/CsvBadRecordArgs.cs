using System;

namespace tattva2.csv
{
    /// <summary>
    /// Arguments for a CsvSerializer BadRecord event.
    /// </summary>
    public class CsvBadRecordArgs<T>
    {
        /// <summary>
        /// One instance per failure; handlers read the error and record, and may set StopParsing to
        /// end the loop.
        /// </summary>
        private Exception mError = null;
        private string[] mRecord = null;
        /// <summary>
        /// Stays default(T) when the failure came before an object existed, such as header errors
        /// or a failed ReadRecord.
        /// </summary>
        private T mBadObj = default(T);
        /// <summary>
        /// False by default, so a handler that leaves it alone lets processing continue with the
        /// next record.
        /// </summary>
        private bool mStopParsing = false;
        /// <summary>
        /// Holds the index of the last field assigned, not a count; 0 when none was assigned.
        /// </summary>
        private int mRecsParsed = 0;

        public CsvBadRecordArgs(Exception pExc, string[] pRecord) : this(pExc, default(T), pRecord, 0)
        {
        }

        public CsvBadRecordArgs(Exception pExc, T pBadObj, string[] pRecord) : this(pExc, pBadObj, pRecord, 0)
        {
        }

        public CsvBadRecordArgs(Exception pExc, T pBadObj, string[] pRecord, int pRecsParsed)
        {
            mError = pExc;
            mBadObj = pBadObj;
            mRecord = pRecord;
            mRecsParsed = pRecsParsed;
        }

        /// <summary>
        /// An Exception that occurred trying to parse a record.
        /// </summary>
        public Exception Error
        {
            get { return mError; }
        }

        /// <summary>
        /// Unparsed text of a bad record.
        /// </summary>
        public string[] BadRecord
        {
            get { return mRecord; }
        }

        /// <summary>
        /// Object that was parsed out for the record that caused an error.
        /// </summary>
        public T BadObject
        {
            get { return mBadObj; }
        }

        /// <summary>
        /// Stop parsing if text is malformed at all. Can be set either way by client.
        /// </summary>
        public bool StopParsing
        {
            get { return mStopParsing; }
            set { mStopParsing = value; }
        }


        /// <summary>
        /// (Bad)Record fields parsed correctly, before error was thrown.
        /// </summary>
        public int RecordsParsed
        {
            get { return mRecsParsed; }
        }
    }    
}
