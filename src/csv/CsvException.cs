/*
 * Narrows TattvaException so every instance carries TattvaErrCode.CsvError and also a finer
 * CsvErrorCode, which is Unknown unless a constructor sets it. The finer code is stored under its
 * own key next to the base entries when serializing, and it is restored by the protected
 * constructor.
 */
using System;
using System.Runtime.Serialization;
using tattva2;

namespace tattva2.csv {

    [Serializable]
    public class CsvException : TattvaException, ISerializable {
        private const string cCsvErrCode = "CsvErrorCode";
        private CsvErrorCode mCsvErrCode = CsvErrorCode.Unknown;

        public CsvException() : base(TattvaErrCode.CsvError) {
        }

        public CsvException(CsvErrorCode pErrCode) : base(TattvaErrCode.CsvError) {
            mCsvErrCode = pErrCode;
        }

        public CsvException(CsvErrorCode pErrCode, string pMessage) :
            base(TattvaErrCode.CsvError, pMessage) {
            mCsvErrCode = pErrCode;
        }

        public CsvException(CsvErrorCode pErrCode, string pMessage, Exception pInner) :
            base(TattvaErrCode.CsvError, pMessage, pInner) {
            mCsvErrCode = pErrCode;
        }

        protected CsvException(SerializationInfo pInfo, StreamingContext pCtx) :
            base(pInfo, pCtx) {
            mCsvErrCode = (CsvErrorCode)pInfo.GetValue(cCsvErrCode, typeof(CsvErrorCode));
        }

        public CsvErrorCode CsvErrorCode {
            get { return mCsvErrCode; }
        }

        /// <summary>
        /// Calls made through ISerializable reach this method. It first lets TattvaException write
        /// its own entries, then adds the CSV code under its key.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo pInfo, StreamingContext pCtx) {
            base.GetObjectData(pInfo, pCtx);
            pInfo.AddValue(cCsvErrCode, mCsvErrCode);
        }

        public override string Message {
            get {
                // base.Message already carries the Tattva prefix. Example: StreamReader with the
                // message "x" gives "[CsvError:StreamReader][CsvError] x".
                return "[" + ErrorCode + ":" + mCsvErrCode + "]" + base.Message;
            }
        }
    }
}
