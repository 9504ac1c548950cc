/*
 * Writes sequences of T to a stream as CSV records and reads them back into an array, handing
 * field mapping to an iCsvObject<T> and text layout to the configured reader and writer. Each
 * record, and the header row when HeaderRow is set, is handled inside its own try block; a failure
 * raises BadRecord with the exception and whatever record or object was built so far. The handler
 * decides through StopParsing whether the remaining records are processed. An optional set name
 * picks which group of mapped members is used.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

namespace tattva2.csv
{
	/// <summary>
	/// Class used for working with generic CSV serialization and deserialization, using attributes
	/// on simple types to define strongly-typed classes mapped to CSV values.
    /// Use Serialize(IEnumerable&lt;T>) and (T[] DeSerialize).
	/// </summary>
    public class CsvSerializer<T> where T : new()
	{
        public delegate void BadRecordHandler(object pSender, CsvBadRecordArgs<T> pArgs);

        private event BadRecordHandler mBadRecord;

        /// <summary>
        /// Add and remove lock on this serializer so concurrent subscribers do not lose each
        /// other's handlers.
        /// </summary>
        public event BadRecordHandler BadRecord
        {
            add { lock (this) { mBadRecord += value; } }
            remove { lock (this) { mBadRecord -= value; } }
        }

        /// <summary>
        /// With no subscriber nothing happens, so StopParsing stays false and the failed record is
        /// simply skipped.
        /// </summary>
        protected void RaiseEventIfHandled(CsvBadRecordArgs<T> pArgs)
        {
            if (this.mBadRecord != null)
            {
                mBadRecord(this, pArgs);
            }
        }
        
        private iCsvObject<T> mCsvObj = null;
        private iCsvConfig mConfig = null;

        /// <summary>
        /// Default constructing CsvSerializer creates a default config and CsvObject, which uses normal reflection.
        /// </summary>
        public CsvSerializer()
            : this(new CsvConfig())
		{
		}

        /// <summary>
        /// Pairs the config with a CsvObject&lt;T&gt; built from T's attributes.
        /// </summary>
        public CsvSerializer(iCsvConfig pConfig)
            : this(pConfig, new CsvObject<T>())
        {
        }

        /// <summary>
        /// Provides Dependency Injection support to enable CsvObject, such as an IL-emitted version.
        /// </summary>
        protected CsvSerializer(iCsvConfig pConfig, iCsvObject<T> pCsvObj)
        {            
            this.mConfig = pConfig;
            this.mCsvObj = pCsvObj;
        }
        
        public void Serialize(IEnumerable<T> pItems, Stream pStream)
        {
            Serialize(pItems, null, pStream);
        }

        public void Serialize(IEnumerable<T> pItems, String pSet, Stream pStream)
        {
            iCsvStreamWriter lWriter = new CsvStreamWriter(mConfig, pStream);

            String[] lRec = null;
            T lObj = default(T);

            Boolean lBreak = false;

            // If the header fails, lRec is still null when Headers itself threw, or holds the
            // header names when writing them threw.
            if (mConfig.HeaderRow)
            {
                try
                {
                    lRec = mCsvObj.Headers(pSet);
                    lWriter.WriteRecord(lRec);
                }
                catch (Exception e)
                {
                    CsvBadRecordArgs<T> lArgs = new CsvBadRecordArgs<T>(e, lRec);
                    RaiseEventIfHandled(lArgs);

                    lBreak = lArgs.StopParsing;
                }
            }

            if (!lBreak)
            {
                foreach (T lObjOn in pItems)
                {
                    // Reset on each pass so the event arguments never carry the previous item's
                    // object or record.
                    lRec = null;
                    lObj = default(T);

                    try
                    {
                        lObj = lObjOn;
                        lRec = mCsvObj.NewCsvRecord(lObjOn, pSet);
                        lWriter.WriteRecord(lRec);
                    }
                    catch (Exception e)
                    {
                        CsvBadRecordArgs<T> lArgs = new CsvBadRecordArgs<T>(e, lObj, lRec);
                        RaiseEventIfHandled(lArgs);

                        if (lArgs.StopParsing) break;
                    }
                }
            }
        }

        public T[] DeSerialize(Stream pStream)
        {
            return DeSerialize(pStream, null);
        }

		/// <summary>
		/// EFFECTS: Deserializes reflection-enabled objects from the records in a given Stream, using the
        /// CsvObject given to this serializer.
		/// </summary>
        public T[] DeSerialize(Stream pStream, String pSet)
        {
            List<T> lList = new List<T>();

            CsvStreamReader lReader = new CsvStreamReader(pStream, mConfig);

            String[] lRec = null;
            Boolean lBreak = false;

            if (mConfig.HeaderRow)
            {
                try
                {
                    // The header record is read and discarded; this method makes no use of its
                    // contents.
                    lRec = lReader.ReadRecord();
                }
                catch (Exception e)
                {
                    CsvBadRecordArgs<T> lArgs = new CsvBadRecordArgs<T>(e, lRec);
                    RaiseEventIfHandled(lArgs);

                    lBreak = lArgs.StopParsing;
                }
            }

            if (!lBreak)
            {
                while (lReader.MoreRecords)
                {
                    T lObj = default(T);
                    // lFlds receives the mapping progress and becomes RecordsParsed; CsvObject
                    // sets it to the index of the last field assigned, so it stays 0 when the
                    // first field fails.
                    Int32 lFlds = 0;

                    lRec = null;
                    
                    try
                    {
                        lRec = lReader.ReadRecord();
                        // CsvObject creates the new object before assigning fields, so when a
                        // field fails lObj already holds the partly filled object and the handler
                        // gets it as BadObject; fields of lRec up to the failing one may already
                        // be trimmed or truncated in place.
                        mCsvObj.NewCsvObject(lRec, pSet, mConfig, out lObj, ref lFlds);
                        lList.Add(lObj);
                    }
                    catch (Exception e)
                    {
                        CsvBadRecordArgs<T> lArgs = new CsvBadRecordArgs<T>(e, lObj, lRec, lFlds);
                        RaiseEventIfHandled(lArgs);

                        if (lArgs.StopParsing) break;
                    }
                }
            }

            // Only records that mapped without an exception are returned, in stream order.
            return lList.ToArray();
        }
	}
}
