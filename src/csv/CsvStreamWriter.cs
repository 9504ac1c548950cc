/*
 * Writes fields and records to a stream as CSV text, using the configured separators and encloser.
 * mPrependSeparator records whether a field was already written in the current record, so
 * WriteField puts the field separator before every field except the first, and WriteRecord ends
 * the line and resets the flag. Every write flushes the writer.
 */
using System;
using System.Text;
using System.IO;

namespace tattva2.csv {
    public class CsvStreamWriter : iCsvStreamWriter {
        private iCsvConfig mCsvConfig = null;
        private Stream mCsvStream = null;
        private bool mPrependSeparator = false;
        private StreamWriter mWriter = null;

        public CsvStreamWriter(iCsvConfig pConfig, Stream pStream) {
            Utils.NullArg(pConfig, "pConfig");
            Utils.NullArg(pStream, "pStream");
            mCsvConfig = pConfig;
            mCsvStream = pStream;
            mWriter = new StreamWriter(mCsvStream);
        }

        public iCsvConfig CsvConfig {
            get { return mCsvConfig; }
        }

        public Stream CsvStream {
            get { return mCsvStream; }
        }

        public void WriteField(string pField) {
            if (mPrependSeparator)
                mWriter.Write(mCsvConfig.FieldSeparator);

            // A field is enclosed when it contains either separator or starts with the encloser.
            if (pField.IndexOf(mCsvConfig.FieldSeparator) >= 0 ||
                pField.IndexOf(mCsvConfig.RecordSeparator) >= 0 ||
                pField.StartsWith(mCsvConfig.FieldEncloser))
            {
                StringBuilder lSb = new StringBuilder();
                lSb.Append(pField);
                // With an empty encloser, the field is written unchanged, separators included.
                // Example: with " and a comma, a,"b" becomes "a,""b""".
                if (!string.Empty.Equals(mCsvConfig.FieldEncloser)) {
                    lSb.Replace(mCsvConfig.FieldEncloser, mCsvConfig.FieldEncloser + mCsvConfig.FieldEncloser);
                    lSb.Insert(0, mCsvConfig.FieldEncloser);
                    lSb.Append(mCsvConfig.FieldEncloser);
                }
                pField = lSb.ToString();
            }

            mWriter.Write(pField);
            mPrependSeparator = true;

            mWriter.Flush();
        }

        public void WriteRecord(string[] pRecord) {
            foreach(string lField in pRecord)
                WriteField(lField);
            mWriter.Write(mCsvConfig.RecordSeparator);
            // Reset so that the next record's first field gets no leading separator.
            mPrependSeparator = false;

            mWriter.Flush();
        }
    }
}
