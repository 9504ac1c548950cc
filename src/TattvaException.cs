/*
 * Carries a TattvaErrCode alongside the usual message and inner exception, and the code is Unknown
 * when no constructor sets it. The code survives serialization under one fixed key: GetObjectData
 * writes it and the protected constructor reads it back. Message puts the code in brackets in
 * front of the base text.
 */
using System;
using System.Runtime.Serialization;

namespace tattva2 {
    [Serializable]
    public class TattvaException : ApplicationException, ISerializable {
        /// <summary>
        /// The serialization key; GetObjectData and the serialization constructor must use the same
        /// string, or the code cannot be read back.
        /// </summary>
        private const string cTattvaErrCode = "TattvaErrorCode";
        private TattvaErrCode mTattvaErrCode = TattvaErrCode.Unknown;

        public TattvaException() : base() {
        }

        public TattvaException(TattvaErrCode pErrCode) :
            base() {
            mTattvaErrCode = pErrCode;
        }

        public TattvaException(TattvaErrCode pErrCode, string pMessage) :
            base(pMessage) {
            mTattvaErrCode = pErrCode;
        }

        public TattvaException(TattvaErrCode pErrCode, string pMessage, Exception pInner) :
            base(pMessage, pInner) {
            mTattvaErrCode = pErrCode;
        }

        protected TattvaException(SerializationInfo pInfo, StreamingContext pCtx) :
            base(pInfo, pCtx) {
            mTattvaErrCode = (TattvaErrCode)pInfo.GetValue(cTattvaErrCode, typeof(TattvaErrCode));
        }

        public TattvaErrCode ErrorCode {
            get { return mTattvaErrCode; }
        }

        public override void GetObjectData(SerializationInfo pInfo, StreamingContext pCtx) {
            base.GetObjectData(pInfo, pCtx);
            pInfo.AddValue(cTattvaErrCode, mTattvaErrCode);
        }

        public override string Message {
            get {
                // Example: code CsvError with the base message "bad row" gives "[CsvError] bad
                // row".
                return "[" + mTattvaErrCode + "] " + base.Message;
            }
        }
    }
}
