using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;


namespace tattva2.csv
{
    /// <summary>
    /// This class is optimized to creation of type T.
    /// </summary>
    public class CsvObject<T> : iCsvObject<T> where T : new()
	{
		/// <summary>
		/// Named column sets, each ordered like mCsvValues; filled once in the constructor and
		/// read-only afterwards.
		/// </summary>
		private IDictionary<String, CsvValue[]> mCsvSets = new Dictionary<String, CsvValue[]>();
		
		private Type mType = null;
        private CsvAttribute mCsvAttr = null;
		/// <summary>
		/// Default-set columns in final order; record position i maps to element i.
		/// </summary>
		private CsvValue[] mCsvValues = new CsvValue[0];

		/// <summary>
		/// Instantiates a CsvObject which is based on attribute info of a type T. 
		/// We look into T for CsvValueAttribute attributes on its members, and 
		/// we set that up into our own set of reflective information.
		/// </summary>
		public CsvObject()
		{
			mType = typeof(T);
			SetupCsvValues();
		}

		/// <summary>
		/// All reflection happens here once, so one CsvObject per T is reused across records.
		/// </summary>
		private void SetupCsvValues()
		{
			// Reflection does not promise declaration order, so unindexed columns follow whatever
			// order GetMembers returns.
			MemberInfo[] lMembers = mType.GetMembers();
			List<CsvValue> lList = new List<CsvValue>(), lIndexList = new List<CsvValue>();
            Dictionary<String, List<CsvValue>> lSetList = new Dictionary<string, List<CsvValue>>();
            Dictionary<String, List<CsvValue>> lSetIndexList = new Dictionary<string, List<CsvValue>>();

			// Setup my metadata types for checking member attributes.
			Type lCsvAttr = typeof(CsvAttribute);
            Type lValAttr = typeof(CsvValueAttribute);
            Type lIgnAttr = typeof(CsvIgnoreAttribute);
            Type lDatAttr = typeof(DataAttribute);

            // Check to see if type T has a CsvAttribute on it. If not, only members marked with CsvValueAttribute are taken as CSV.
            CsvAttribute lCsvAttrMeta = (CsvAttribute)Attribute.GetCustomAttribute(mType, lCsvAttr);
            // Without CsvAttribute the type is opt-in: only members with CsvValue become columns.
            if (lCsvAttrMeta == null)
            {
                this.mCsvAttr = new CsvAttribute();

                // We need to walk the members and look for a Csv Value Attribute
                foreach (MemberInfo lMember in lMembers)
                {
                    // Grab the ValueAttribute from the member if it exists
                    CsvValueAttribute[] lValAttrMeta = ((CsvValueAttribute[])Attribute.GetCustomAttributes(lMember, lValAttr));
                    if (lValAttrMeta != null && lValAttrMeta.Length > 0)
                    {
                        CsvObject<T>.SetupCsvValues(lList, lIndexList, lSetList, lSetIndexList, lDatAttr, lMember, lValAttrMeta);
                    }
                }
            }
            else
            {
                // We need to walk the members and consider all values to be CSV valid
                this.mCsvAttr = lCsvAttrMeta;

                // With CsvAttribute the type is opt-out: every public property and field is a
                // column unless ignored.
                foreach (MemberInfo lMember in lMembers)
                {
                    // Ignore any member with the CsvIgnoreAttribute 
                    CsvIgnoreAttribute lIgnAttrMeta = (CsvIgnoreAttribute)Attribute.GetCustomAttribute(lMember, lIgnAttr);
                    if (lIgnAttrMeta == null)
                    {
                        CsvValueAttribute[] lValAttrMeta = (CsvValueAttribute[])Attribute.GetCustomAttributes(lMember, lValAttr);

                        // If the member is not even marked with CsvValueAttribute, then create a default one in its place and go ahead and use the member.
                        if (lValAttrMeta == null || lValAttrMeta.Length == 0)
                        {
                            lValAttrMeta = new CsvValueAttribute[]{new CsvValueAttribute()};
                        }
                        
                        CsvObject<T>.SetupCsvValues(lList, lIndexList, lSetList, lSetIndexList, lDatAttr, lMember, lValAttrMeta);
                    }
                }
            }

            // The default set is merged first; each named set is then merged from its own
            // unindexed and indexed lists.
            this.mCsvValues = SetupCsvValuesArray(lList, lIndexList);

            foreach (String lSet in lSetList.Keys)
            {
                mCsvSets[lSet] = SetupCsvValuesArray(lSetList[lSet], lSetIndexList[lSet]);
            }
        }

        /// <summary>
        /// Unindexed values form the base list, then each indexed value is inserted at its Index in
        /// StableSort order. Example: unindexed A, B with C at 0 and D at 5 gives C, A, B, D.
        /// </summary>
        private CsvValue[] SetupCsvValuesArray(List<CsvValue> lList, List<CsvValue> lIndexList)
        {
            CsvValue[] lIndexedValues = Utils.StableSort<CsvValue>(lIndexList);

            foreach (CsvValue lVal in lIndexedValues)
            {
                Int32 lIndex = lVal.CsvValAttr.Index;
                // An index past the end appends rather than throwing, so gaps between indexes
                // close up.
                if (lIndex <= lList.Count)
                {
                    lList.Insert(lIndex, lVal);
                }
                else
                {
                    lList.Add(lVal);
                }
            }

            return lList.ToArray();
        }

        /// <summary>
        /// One CsvValue per CsvValueAttribute, so a member with several attributes appears once in
        /// each set it names.
        /// </summary>
        private static void SetupCsvValues(List<CsvValue> lList, List<CsvValue> lIndexList, Dictionary<String, List<CsvValue>> lSetList, Dictionary<String, List<CsvValue>> lSetIndexList, Type lDataAttrType, MemberInfo lMember, CsvValueAttribute[] lCsvValueAttrs)
        {
            // A single DataAttribute instance is shared by every set this member joins.
            DataAttribute lDatAttrMeta = (DataAttribute)Attribute.GetCustomAttribute(lMember, lDataAttrType);

            // If the member does not have DataAttribute information, default the value to a given type of string, using a default value of String.Empty
            if (lDatAttrMeta == null)
            {
                // Members without DataAttribute get a default one whose NullValue is the empty
                // string.
                lDatAttrMeta = new DataAttribute();
                lDatAttrMeta.NullValue = String.Empty;
            }

            CsvValue lCsvVal = null;

            // Create a list of CsvValues for each attribute (sets)
            foreach (CsvValueAttribute lCsvValAttrMeta in lCsvValueAttrs)
            {
                // Create a separate CsvValue for each member to value to set
                if (lMember is PropertyInfo)
                {
                    lCsvVal = new CsvPropertyValue(lCsvValAttrMeta, lDatAttrMeta, (PropertyInfo)lMember);
                }
                else if (lMember is FieldInfo)
                {
                    lCsvVal = new CsvFieldValue(lCsvValAttrMeta, lDatAttrMeta, (FieldInfo)lMember);
                }
                else
                {
                    // Methods, events, constructors and nested types returned by GetMembers are
                    // dropped here.
                    continue;
                }

                List<CsvValue> lUseList = null;
                List<CsvValue> lUseIndexList = null;

                // Determine the Set list we should use -- the default workable list or something custom?
                if (lCsvValAttrMeta.Set == null)
                {
                    lUseList = lList;
                    lUseIndexList = lIndexList;
                }
                else
                {
                    string lSet = lCsvValAttrMeta.Set;

                    if (lSetList.TryGetValue(lSet, out lUseList))
                    {
                        lUseIndexList = lSetIndexList[lSet];
                    }
                    else
                    {
                        lUseList = new List<CsvValue>();
                        lUseIndexList = new List<CsvValue>();

                        lSetList[lSet] = lUseList;
                        lSetIndexList[lSet] = lUseIndexList;
                    }
                }

                // Add the value to default lists, or to the Set-specified lists
                if (lCsvValAttrMeta.Index <= CsvValueAttribute.cDefaultIndex)
                {
                    lUseList.Add(lCsvVal);
                }
                else
                {
                    lUseIndexList.Add(lCsvVal);
                }
            }
        }

		/// <summary>
		/// Returns all indexed CsvValues for T (including default set)
		/// </summary>
		public CsvValue[] Values
		{
			// The internal array itself is returned, not a copy.
			get { return mCsvValues; }
		}

		/// <summary>
		/// Create a new type T from a record of string data. We call this a value set. Use the overload
		/// taking a set name to use a custom set of values.
		/// </summary>
		public T NewCsvObject(string[] pRecord, iCsvConfig pConfig)
		{
			return NewCsvObject(pRecord, this.mCsvValues, pConfig);
		}

        public T NewCsvObject(string[] pRecord, string pSet, iCsvConfig pConfig)
        {
            // Null selects the default set; an unknown set name throws KeyNotFoundException.
            return NewCsvObject(pRecord, pSet == null ? mCsvValues : mCsvSets[pSet], pConfig);
        }

        protected T NewCsvObject(string[] pRecord, CsvValue[] pValues, iCsvConfig pConfig)
        {
            T lNewObj = default(T);
            int lRecPrsd = 0;

            NewCsvObject(pRecord, pValues, pConfig, out lNewObj, ref lRecPrsd);

            return lNewObj;
        }

        public void NewCsvObject(string[] pRecord, string pSet, iCsvConfig pConfig, out T pObj, ref int pRecsParsed)
        {
            NewCsvObject(pRecord, pSet == null ? mCsvValues : mCsvSets[pSet], pConfig, out pObj, ref pRecsParsed);
        }
        
        /// <summary>
        /// Create a new object of type T with matched data values. Throws an exception
        /// if we cannot match a CsvValue to its associative type correctly.
        /// </summary>
        protected void NewCsvObject(string[] pRecord, CsvValue[] pValues, iCsvConfig pConfig, out T pObj, ref int pRecsParsed)
		{
            // Created before any field is parsed, so after a failure the caller's out variable
            // holds the partly filled object.
            pObj = new T();

            // Any record field that does not have an attribute catered to it is simply ignored.
            Int32 lLimit = Math.Min(pRecord.Length, pValues.Length);
			for (int i = 0; i < lLimit; i++)
			{
                CsvValue lVal = pValues[i];

                // Simply look at the input for each record field value and make the input value match the text at least for things like truncation.
                // Do not do this in the actual CsvValue assignment because this needs to act on the original data for repeatability.

                String lRValOrg = pRecord[i];

                // Independent flags: trimming runs before truncation, so "  abc  " with Length 2
                // becomes "ab", not two spaces.
                Boolean lIsTrim = (pConfig.Trimming & Trimming.WhiteSpace) == Trimming.WhiteSpace;
                Boolean lIsTrunc = (pConfig.Trimming & Trimming.MaxLength) == Trimming.MaxLength;

                if (lIsTrim) lRValOrg = lRValOrg.Trim();
                if (lIsTrunc && lVal.DataAttr.Length > 0 && lRValOrg.Length > lVal.DataAttr.Length) 
                    lRValOrg = lRValOrg.Substring(0, lVal.DataAttr.Length);

                // Mutate the record.
                pRecord[i] = lRValOrg;

                // Conversion happens in the CsvValue indexer; if it throws, pRecsParsed still
                // names the previous field.
                pValues[i][pObj] = pRecord[i];
                
                // Last assigned index, not a count: after three good fields it is 2.
                pRecsParsed = i;
			}
		}

        /// <summary>
        /// Create a new string record according to the CsvAttribute attributes on the members of type T.
        /// </summary>
        public string[] NewCsvRecord(T pObj)
		{
			return NewCsvRecord(pObj, this.mCsvValues);
		}

        public string[] NewCsvRecord(T pObj, string pSet)
        {
            return NewCsvRecord(pObj, pSet == null ? mCsvValues : mCsvSets[pSet]);
        }
        
		/// <summary>
		/// Always yields exactly one string per column in the set.
		/// </summary>
		protected string[] NewCsvRecord(T pObj, CsvValue[] pValues)
		{
			string[] lRec = new string[pValues.Length];

			for(int i=0;i<pValues.Length;i++)
			{
                lRec[i] = pValues[i][pObj];
			}

			return lRec;
		}

        /// <summary>
        /// Returns a string[] of header names for a set of reflective values.
        /// </summary>
        public String[] Headers()
        {
            return Headers((String)null);
        }

        public String[] Headers(String pSet)
        {
            return Headers(pSet == null ? mCsvValues : mCsvSets[pSet]);
        }

        /// <summary>
        /// Header positions match NewCsvRecord output for the same set.
        /// </summary>
        protected String[] Headers(CsvValue[] pCsvValues)
        {
            String[] lHeaders = new string[pCsvValues.Length];

            for(int i=0;i<pCsvValues.Length;i++)
            {
                lHeaders[i] = pCsvValues[i].Header;
            }

            return lHeaders;
        }
    }
}
