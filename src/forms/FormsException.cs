/*
 * Defines a forms-level exception that always passes TattvaErrCode.FormsError to its base and
 * carries a FormsErrorCode. It writes that code into serialized data and reads it back, and
 * prefixes it to Message.
 */
using System;
using System.Runtime.Serialization;

namespace tattva2.forms {
   /// <summary>
   /// Unknown is the only member and the default used by the parameterless constructor.
   /// </summary>
   public enum FormsErrorCode {
      Unknown
   }

   /// <summary>
   /// Tattva forms errors
   /// </summary>
   [Serializable()]
   public class FormsException : TattvaException, ISerializable {
      /// <summary>
      /// Key under which the forms code is stored; GetObjectData and the serialization constructor
      /// must use the same key.
      /// </summary>
      private const string cFormsErrCode = "FormsErrorCode";
      private FormsErrorCode mFormsErrCode = FormsErrorCode.Unknown;

      #region Constructors
      public FormsException() : base(TattvaErrCode.FormsError) {}
      public FormsException(FormsErrorCode pErrCode) : base(TattvaErrCode.FormsError) {
         mFormsErrCode = pErrCode;
      }

      public FormsException(FormsErrorCode pErrCode, string pMessage) : base(TattvaErrCode.FormsError, pMessage) {
         mFormsErrCode = pErrCode;
      }
      public FormsException(FormsErrorCode pErrCode, string pMessage, Exception pInner) : base(TattvaErrCode.FormsError, pMessage, pInner) {
         mFormsErrCode = pErrCode;
      }
      /// <summary>
      /// Restores the forms code written by GetObjectData under the same key.
      /// </summary>
      protected FormsException(SerializationInfo pInfo, StreamingContext pCtx) : base(pInfo, pCtx) {
         mFormsErrCode = (FormsErrorCode)pInfo.GetValue(cFormsErrCode, typeof(FormsErrorCode));
      }
      #endregion

      public FormsErrorCode FormsErrorCode { get { return mFormsErrCode; } }
      void ISerializable.GetObjectData(SerializationInfo pInfo, StreamingContext pCtx) {
         base.GetObjectData(pInfo, pCtx);
         pInfo.AddValue(cFormsErrCode, mFormsErrCode);
      }

      public override string Message {
         get {
            // Formatted as "[ErrorCode:FormsErrorCode]" followed by the base message, e.g. a
            // prefix ending in ":Unknown]".
            return "[" + ErrorCode + ":" + mFormsErrCode + "]" + base.Message;
         }
      }
   }
}
