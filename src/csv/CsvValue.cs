/*
 * Maps one field or property of an object to a CSV column and converts between its value and text.
 * CsvValue holds the column's CsvValueAttribute (header, format, index) and its DataAttribute
 * (default and null values) and does the conversion. CsvFieldValue and CsvPropertyValue supply the
 * member through reflection and expose it through an indexer keyed by the object. CompareTo orders
 * columns by attribute Index and puts the default index last.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using tattva2;

namespace tattva2.csv {
    public abstract class CsvValue : IComparable {
        private CsvValueAttribute mCsvValAttr = null;
        private DataAttribute mDataAttr = null;

        protected CsvValue(CsvValueAttribute pAttr, DataAttribute pDataAttr) {
            Utils.NullArg(pAttr, "pAttr");
            Utils.NullArg(pDataAttr, "pDataAttr");
            mCsvValAttr = pAttr;
            mDataAttr = pDataAttr;
        }

        public CsvValueAttribute CsvValAttr {
            get { return mCsvValAttr; }
        }

        public DataAttribute DataAttr {
            get { return mDataAttr; }
        }

        /// <summary>
        /// The getter reads the member from pObj and formats it as text; the setter parses the text
        /// and stores the result on pObj.
        /// </summary>
        public abstract String this[object pObj] {
            get ;
            set ;
        }

        public string Header {
            get {
                // Falls back to the member's name when the attribute's header has no content, as
                // UtilsString judges it.
                return UtilsString.StringHasContent(mCsvValAttr.Header)
                    ? mCsvValAttr.Header
                    : Member.Name;
            }
        }

        public abstract MemberInfo Member {
            get;
        }

        public abstract Type MemberType {
            get;
        }

        protected string GetStringValue(object pObject) {
            string lResult = null;

            // A null value is replaced first by the default value, then by the null value; when
            // both are null, the text is empty.
            if (pObject == null) {
                pObject = mDataAttr.DefaultValue;  // Prefer the Default Value
                if (pObject == null) {
                    pObject = mDataAttr.NullValue;     // Fall back to the Null Value
                    if (pObject == null)  // if both default and null value are null then
                        lResult = string.Empty;
                }
            }

            if (pObject != null)
                if (pObject is string) {
                    lResult = (string)pObject;

                } else {
                    if (pObject is DateTime) {
                        // DateTime.MinValue and MaxValue are written as empty text; GetObjectValue
                        // reads empty text back as MinValue for DateTime members.
                        if (DateTime.MaxValue.Equals(pObject) || DateTime.MinValue.Equals(pObject))
                            lResult = string.Empty;
                        else
                            lResult = ((IFormattable)pObject).ToString(mCsvValAttr.Format, null);
                    } else if (pObject is IFormattable) {
                        // Formattable values use the attribute's Format string; with a null
                        // provider, the current culture applies.
                        lResult = ((IFormattable)pObject).ToString(mCsvValAttr.Format, null);
                    } else {
                        // Other types go through their TypeConverter when it can produce a string,
                        // and through ToString otherwise.
                        TypeConverter lTypeConv = TypeDescriptor.GetConverter(pObject.GetType());
                        if (lTypeConv.CanConvertTo(typeof(string)))
                            lResult = lTypeConv.ConvertToString(pObject);
                        else
                            lResult = pObject.ToString();
                    }
                }

            return lResult;
        }

        protected object GetObjectValue(Type pType, string pValue) {
            Utils.NullArg(pType, "pType");
            object lResult = null;
            // For non-empty text, string members take it as it is. Other types try a parser
            // registered in CsvFormatting.Parsers for the exact type, then a TypeConverter; when
            // neither applies, the result stays null.
            if (pValue != null && !string.Empty.Equals(pValue)) {
                if (pType.Equals(typeof(string)))
                    lResult = pValue;
                else
                    if (CsvFormatting.Parsers.ContainsKey(pType)) {
                        lResult = CsvFormatting.Parsers[pType](pValue, mCsvValAttr.Format);
                    } else {
                        TypeConverter lTypeConv = TypeDescriptor.GetConverter(pType);
                        if (lTypeConv.CanConvertFrom(typeof(string)))
                            lResult = lTypeConv.ConvertFromString(pValue);
                    }
            } else {
                // For null or empty text, string members keep that text, DateTime members get
                // MinValue, and any other type gets the default value, then the null value, either
                // of which may be null.
                if (pType.Equals(typeof(string)))
                    lResult = pValue;
                else if (pType.Equals(typeof(DateTime)))
                    lResult = DateTime.MinValue;
                else {
                    lResult = mDataAttr.DefaultValue;  // Prefer the Default Value
                    if (lResult == null)
                        lResult = mDataAttr.NullValue;     // Fall back to the Null Value
                }
            }

            return lResult;
        }

        // IComparable support ------------------------------------------------
        public int CompareTo(object obj) {
            // Anything that is not a CsvValue gives -1, so this column sorts before it.
            int lResult = obj is CsvValue ? 0 : -1;
            if (lResult == 0) {
                // When both indexes are the default or neither is, the result is the plain
                // difference. Example: 2 and 5 give -3.
                int lMyIndex = mCsvValAttr.Index;
                int lOtherIndex = ((CsvValue)obj).mCsvValAttr.Index;
                // Example: indexes -1 and 3 give 3 - (-1) = 4, so -1 sorts after. Indexes 3 and -1
                // give -1 - 3 = -4.
                // Make sure an index of -1 always sorts last
                if ((lMyIndex == CsvValueAttribute.cDefaultIndex) ^ (lOtherIndex == CsvValueAttribute.cDefaultIndex))
                    lResult = lOtherIndex - lMyIndex;
                else
                    lResult = lMyIndex - lOtherIndex;
            }
            return lResult;
        }
    }

    /// <summary>
    /// Column backed by a field; its value is read and written through FieldInfo.
    /// </summary>
    public class CsvFieldValue : CsvValue {
        private FieldInfo mField = null;

        public CsvFieldValue(CsvValueAttribute pAttr, DataAttribute pDataAttr, FieldInfo pField) :
            base(pAttr, pDataAttr) {
            Utils.NullArg(pField, "pField");
            mField = pField;
        }

        public override string this[object pObj] {
            get {
                Utils.NullArg(pObj, "pObj");
                // A null pObj is rejected before the field is read.
                return GetStringValue(mField.GetValue(pObj));
            }
            set {
                Utils.NullArg(pObj, "pObj");
                mField.SetValue(pObj, GetObjectValue(mField.FieldType, value));
            }
        }

        public override Type MemberType {
            get {
                return mField.FieldType;
            }
        }

        public override MemberInfo Member {
            get { 
                return mField;
            }
        }
    }

    /// <summary>
    /// Column backed by a property; a null index array is passed, so only non-indexed properties
    /// fit.
    /// </summary>
    public class CsvPropertyValue : CsvValue {
        private PropertyInfo mProp = null;

        public CsvPropertyValue(CsvValueAttribute pAttr, DataAttribute pDataAttr,
            PropertyInfo pProp) : base(pAttr, pDataAttr) {
            Utils.NullArg(pProp, "pProp");
            mProp = pProp;
        }
 
        public override string this[object pObj] {
            get {
                Utils.NullArg(pObj, "pObj");
                return GetStringValue(mProp.GetValue(pObj, null));
            }
            set {
                Utils.NullArg(pObj, "pObj");
                mProp.SetValue(pObj, GetObjectValue(mProp.PropertyType, value), null);
            }
        }

        public override MemberInfo Member {
            get {
                return mProp;
            }
        }

        public override Type MemberType {
            get {
                return mProp.PropertyType;
            }
        }
    }
}
