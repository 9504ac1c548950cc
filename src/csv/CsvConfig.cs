/*
 * Holds the separator, encloser, header and trimming settings that CsvSerializer passes to its
 * reader, writer and CsvObject. The three-argument constructor is where the separators are
 * validated: both separators must be non-empty, no two of the three strings may be equal, and none
 * may be a prefix of another, so a tokenizer can tell them apart. The property setters assign
 * directly and do not repeat these checks. Equals and GetHashCode both use the same four settings
 * and leave Trimming out.
 */
using System;
using System.Xml.Serialization;

namespace tattva2.csv
{
    /// <summary>
    /// Implements iCsvConfig as an XmlSerialize-able class. 
    /// Encapsulates all settings necessary for CsvSerializer
    /// and CSV-compatible data formats. 
    /// </summary>
    public class CsvConfig : iCsvConfig
    {

        /// <summary>
        /// Separates fields within a record.
        /// </summary>
        public const String DefaultFieldSeparator = ",";

        /// <summary>
        ///  Encloses a field value that may include the field separator.
        /// </summary>
        public const String DefaultFieldEncloser = "\"";

        /// <summary>
        /// Whether or not to include a record with field names, as the first record.
        /// </summary>
        public const bool DefaultHeaderRow = false;

        /// <summary>
        /// Uses comma, double quote and Environment.NewLine; DefaultRecordSeparator is static, so
        /// it is already set when this constructor runs even though it is declared below.
        /// </summary>
        public CsvConfig()
            : this(DefaultFieldSeparator, DefaultFieldEncloser, DefaultRecordSeparator)
        {
        }

        public static readonly String DefaultRecordSeparator = Environment.NewLine;

        private String mSeparator = null;
        private String mRecordSep = null;
        private String mFieldEncl = null;
        private bool mHeaderRow = DefaultHeaderRow;
        private Trimming mTrim = Trimming.WhiteSpace;

        public CsvConfig(String pFieldSep, String pFieldEncl, String pRecSep)
        {
            if (!UtilsString.StringNotEmpty(pFieldSep))
            {
                throw new ArgumentException(CsvResources.Err_StrCantBeEmpty, "pFieldSep");
            }

            if (!UtilsString.StringNotEmpty(pRecSep))
            {
                throw new ArgumentException(CsvResources.Err_StrCantBeEmpty, "pRecSep");
            }

            // The required value separators cannot be the same.
            if (pRecSep.Equals(pFieldEncl) || pRecSep.Equals(pFieldSep) || pFieldSep.Equals(pFieldEncl))
            {
                throw new ArgumentException(CsvResources.Err_DistinctConfigValues, "pFieldSep / pFieldEncl / pRecSep");
            }

            // The separators cannot be substrings of each other
            mSeparator = pFieldSep;
            mRecordSep = pRecSep;
            // A null encloser becomes String.Empty, which switches off the encloser checks below;
            // the equality checks above already treat a null encloser as different from both
            // separators.
            mFieldEncl = pFieldEncl == null ? string.Empty : pFieldEncl ;
            // Example: field separator "," with record separator ",\n" is rejected because the
            // record separator starts with the field separator, while ",", "\n" and "\"" pass.
            if (
                mSeparator.StartsWith(mRecordSep) || mRecordSep.StartsWith(mSeparator) || 
                (!(string.Empty).Equals(mFieldEncl) && (
                    mRecordSep.StartsWith(mFieldEncl) ||
                    mSeparator.StartsWith(mFieldEncl) ||

                    // A start side match may be OK, but inner substring matches are still a problem
                    mFieldEncl.StartsWith(mSeparator) ||
                    mFieldEncl.StartsWith(mRecordSep)
                    )
                )
                )
            {
                throw new ArgumentException(CsvResources.Err_ConfigValuesSubstrings, "pFieldSep / pFieldEncl / pRecSep");
            }
        }

        public String FieldSeparator
        {
            get { return mSeparator; }
            set { mSeparator = value; }
        }

        public String RecordSeparator
        {
            get { return mRecordSep; }
            set { mRecordSep = value; }
        }

        public String FieldEncloser
        {
            get { return mFieldEncl; }
            set { mFieldEncl = value; }
        }

        public bool HeaderRow
        {
            get { return mHeaderRow; }
            set { mHeaderRow = value; }
        }

        private bool mTrimStrs;

        /// <summary>
        /// Marked obsolete with the error flag set, so any use fails to compile; Trimming replaces
        /// it.
        /// </summary>
        [Obsolete("Use Trimming Property", true)]
        public bool TrimStrings
        {
            get { return mTrimStrs; }
            set { mTrimStrs = value; }
        }

        public Trimming Trimming
        {
            get { return mTrim; }
            set { mTrim = value; }
        }

        /// <summary>
        /// Accepts any iCsvConfig, not only CsvConfig; the strings are compared by value through
        /// static Object.Equals, which also copes with nulls, and Trimming is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool lRes = obj is iCsvConfig;
            if (lRes)
            {
                iCsvConfig lToComp = (iCsvConfig) obj;
                lRes = Equals(this.mFieldEncl, lToComp.FieldEncloser) && 
                Equals(this.mSeparator, lToComp.FieldSeparator) &&
                Equals(this.mRecordSep, lToComp.RecordSeparator) &&
                Equals(this.mHeaderRow, lToComp.HeaderRow);
            }

            return lRes;
        }

        public override int GetHashCode()
        {
            // Joins field separator, encloser, record separator and header flag with commas and
            // hashes that string; with the defaults and a "\r\n" newline this is
            // ",,\",\r\n,False".
            System.Text.StringBuilder lHash = new System.Text.StringBuilder();

            char lSep = ',';
            lHash.Append(this.mSeparator);
            lHash.Append(lSep);
            lHash.Append(this.mFieldEncl);
            lHash.Append(lSep);
            lHash.Append(this.mRecordSep);
            lHash.Append(lSep);
            lHash.Append(this.mHeaderRow);

            return lHash.ToString().GetHashCode();
        }        
    }
}
