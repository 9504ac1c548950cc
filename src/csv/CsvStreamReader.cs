/*
 * Splits a seekable, readable stream into CSV fields and records, using the separators and the
 * encloser from the iCsvConfig. Characters go from a StreamReader into a StringBuilder buffer,
 * which is topped up toward 10000 characters before each match, so separators of several
 * characters can be tested at the head of the buffer with BufferStartsWith. ReadField consumes one
 * field and the separator after it, and raises mRecordSeparatorParsed when that separator ended
 * the record. ReadRecord calls ReadField until that flag is set or the data runs out, then clears
 * the flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using tattva2;

namespace tattva2.csv {
    public class CsvStreamReader : iCsvStreamReader {
        private iCsvConfig mConfig = null;
        private Stream mCsvStream = null;
        private StreamReader mCharReader = null;
        private StringBuilder mCharBuffer = new StringBuilder();
        /// <summary>
        /// The buffer size PopulateBufferFromStream aims for; it bounds how far ahead the separator
        /// and encloser matching can look.
        /// </summary>
        private int mBufferSize = 10000;
        /// <summary>
        /// Set by ReadField when it has just consumed a record separator; only ReadRecord (or the
        /// protected setter) clears it.
        /// </summary>
        private bool mRecordSeparatorParsed = false;

        public CsvStreamReader(Stream pStream, iCsvConfig pConfig) {
            Utils.NullArg(pStream, "pStream");
            Utils.NullArg(pConfig, "pConfig");
            // Streams that can't seek or can't read are rejected with CsvErrorCode.StreamReader.
            if (!pStream.CanSeek || !pStream.CanRead)
                throw new CsvException(CsvErrorCode.StreamReader);
            mConfig = pConfig;
            mCsvStream = pStream;
            mCharReader = new StreamReader(new BufferedStream(mCsvStream));
        }

        protected iCsvConfig Config {
            get { return mConfig; }
        }

        protected Stream CsvStream {
            get { return mCsvStream; }
        }

        protected StreamReader CharReader {
            get { return mCharReader; }
        }

        protected StringBuilder CharBuffer {
            get { return mCharBuffer; }
        }

        protected bool RecordSeparatorParsed {
            get { return mRecordSeparatorParsed; }
            set { mRecordSeparatorParsed = value; }
        }

        // ---- General internal parse routines -----------------------------
        private void PopulateBufferFromStream() {
            // Reads only when the buffer is below its target size and data remains. Example: with
            // 9,990 characters buffered, it asks for 10 more.
            if (mCharBuffer.Length < mBufferSize && !mCharReader.EndOfStream) {
                PopulateBufferFromStream(mBufferSize - mCharBuffer.Length);
            }
        }

        private void PopulateBufferFromStream(int pCharCount) {
            if (pCharCount > 0) {
                char[] lBuffer = new char[pCharCount];
                // Read may return fewer characters than asked for, so only lCharsRead characters
                // are appended.
                int lCharsRead = mCharReader.Read(lBuffer, 0, pCharCount);
                mCharBuffer.Append(lBuffer, 0, lCharsRead);
            }
        }

        private bool BufferStartsWith(string pStr, bool pRemoveIfFound) {
            // ASSERT: pStr.Length > 0
            bool lResult = true;
            // When the buffer is shorter than pStr the result is false without any comparison, so
            // a separator longer than the data left at the end is not matched.
            if (mCharBuffer.Length >= pStr.Length) {
                char[] lStr = pStr.ToCharArray();
                int lLength = lStr.Length;

                for (int lIndex = 0; lIndex < lLength; lIndex++) {
                    if (lStr[lIndex] != mCharBuffer[lIndex]) {
                        lResult = false;
                        break;
                    }
                }

                if (lResult && pRemoveIfFound) {
                    mCharBuffer.Remove(0, lLength);
                }
            } else
                lResult = false;

            return lResult;
        }

        /// <summary>
        /// Moves the first pCharCount characters from the front of src to the end of dst;
        /// pCharCount must not exceed src.Length.
        /// </summary>
        private void MoveChars(StringBuilder src, StringBuilder dst, int pCharCount) {
            char[] lBuffer = new char[pCharCount];
            src.CopyTo(0, lBuffer, 0, pCharCount);
            src.Remove(0, pCharCount);
            dst.Append(lBuffer);
        }

        // ---- CSV Reader interface impl. ----------------------------------
        public string ReadField() {
            StringBuilder lResult = null;
            // Once both the buffer and the reader are empty, the result is null; ReadRecord stops
            // on that null.
            if (MoreRecords) {
                PopulateBufferFromStream();
                lResult = new StringBuilder();
                // A field is read as enclosed only when an encloser is configured and the buffer
                // starts with it; the opening encloser is removed here.
                if (mConfig.FieldEncloser.Length > 0 && BufferStartsWith(mConfig.FieldEncloser, true)) {
                    bool lDone = false;
                    while (!lDone) {
                        PopulateBufferFromStream();

                        // NOTE: order of checking is important here! the doubled FieldEncloser must be checked before the single one
                        if (BufferStartsWith(Config.FieldEncloser + Config.FieldEncloser, true)) {
                            // A doubled encloser inside an enclosed field becomes one literal
                            // encloser character.
                            lResult.Append(Config.FieldEncloser);

                        } else if (BufferStartsWith(Config.FieldEncloser, true)) {
                            lDone = true;
                            // After the closing encloser, a record separator or a field separator
                            // right behind it is consumed; any other text stays in the buffer and
                            // begins the next field. Example: with " as encloser and a comma as
                            // separator, "a""b",c gives a"b, then c.
                            if (mCharBuffer.Length > 0) {
                                if (BufferStartsWith(mConfig.RecordSeparator, true)) {
                                    mRecordSeparatorParsed = true;
                                } else if (BufferStartsWith(mConfig.FieldSeparator, true)) {
                                    // Ignore this character and go to next
                                }
                            }

                        } else if (mCharBuffer.Length > 0) {
                            // Copies one character per pass, so the buffer is topped up before
                            // each separator test.
                            MoveChars(mCharBuffer, lResult, 1);
                        } else {
                            // End of data without a closing encloser ends the field.
                            lDone = true;
                        }
                    }
                } else {
                    bool lDone = false;
                    while (!lDone) {
                        PopulateBufferFromStream();
                        if (mCharBuffer.Length > 0) {
                            // The record separator is tested before the field separator; this
                            // order matters when one of them is a prefix of the other.
                            if (BufferStartsWith(mConfig.RecordSeparator, true)) {
                                mRecordSeparatorParsed = true;
                                lDone = true;
                            } else if (BufferStartsWith(mConfig.FieldSeparator, true)) {
                                lDone = true;  
                            } else {
                                MoveChars(mCharBuffer, lResult, 1);
                            }
                        } else {
                            // When the data ends, the field ends too, and the text gathered so far
                            // is returned, which may be empty.
                            lDone = true;  
                        }
                    }
                }
            }
            return lResult == null ? null : lResult.ToString();
        }

        public bool MoreRecords {
            // True while characters remain in the buffer or unread in the stream.
            get { return mCharBuffer.Length > 0 || !mCharReader.EndOfStream; }
        }

        public string[] ReadRecord() {
            List<string> lRec = new List<string>();

            // A record ends when a record separator was consumed or when ReadField returns null.
            // Example: with a comma and a newline as separators, "a,b" followed by a newline gives
            // ["a", "b"].
            while (!mRecordSeparatorParsed) {
                string lField = ReadField();
                if (lField != null)
                    lRec.Add(lField);
                else
                    break;
            }
            // Clears the flag so the next call starts a new record; a call made after all data is
            // read returns an empty array.
            mRecordSeparatorParsed = false;
            return lRec.ToArray();
        }
    }
}
