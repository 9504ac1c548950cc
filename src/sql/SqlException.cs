/*
 * Defines the exception the sql layer raises. Every constructor passes TattvaErrCode.SqlError to
 * the base, and an SqlErrorCode is kept beside it. That extra code survives serialization through
 * GetObjectData and the protected deserializing constructor, and Message puts it in front of the
 * base text.
 */
using System;
using System.Runtime.Serialization;
using tattva2;

namespace tattva2.sql {

    /// <summary>
    /// Unknown is the value kept when a constructor takes no code.
    /// </summary>
    public enum SqlErrorCode {
        Unknown,
        NotSchema,
        NotTable,
        NoRefColumn,
        Database
    }

    [Serializable]
    public class SqlException : TattvaException, ISerializable {
        /// <summary>
        /// The key the code is stored under in SerializationInfo; both serialization paths must use
        /// the same string.
        /// </summary>
        private const string cSqlErrCode = "SqlErrorCode";
        private SqlErrorCode mSqlErrCode = SqlErrorCode.Unknown;

        public SqlException() : base(TattvaErrCode.SqlError) {
        }

        public SqlException(SqlErrorCode pErrCode) : base(TattvaErrCode.SqlError) {
            mSqlErrCode = pErrCode;
        }

        public SqlException(SqlErrorCode pErrCode, string pMessage) :
            base(TattvaErrCode.SqlError, pMessage) {
            mSqlErrCode = pErrCode;
        }

        public SqlException(SqlErrorCode pErrCode, string pMessage, Exception pInner) :
            base(TattvaErrCode.SqlError, pMessage, pInner) {
            mSqlErrCode = pErrCode;
        }

        /// <summary>
        /// Reads back the value that GetObjectData stored under cSqlErrCode, so the two must stay
        /// paired.
        /// </summary>
        protected SqlException(SerializationInfo pInfo, StreamingContext pCtx) :
            base(pInfo, pCtx) {
            mSqlErrCode = (SqlErrorCode)pInfo.GetValue(cSqlErrCode, typeof(SqlErrorCode));
        }

        public SqlErrorCode SqlErrorCode {
            get { return mSqlErrCode; }
        }

        /// <summary>
        /// Writes the base data first, then the SQL code.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo pInfo, StreamingContext pCtx) {
            base.GetObjectData(pInfo, pCtx);
            pInfo.AddValue(cSqlErrCode, mSqlErrCode);
        }

        /// <summary>
        /// With code Database the text becomes "[" + ErrorCode + ":Database]" followed by the base
        /// message.
        /// </summary>
        public override string Message {
            get {
                return "[" + ErrorCode + ":" + mSqlErrCode + "]" + base.Message;
            }
        }
    }
}
