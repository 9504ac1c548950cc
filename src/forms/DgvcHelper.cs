/*
 * Reflects once over T's public properties in the constructor and groups each
 * DataGridViewColumnAttribute by table style into lists of DgvcData sorted by Order.
 * CreateGridViewColumns builds new columns for one style on every call, optionally turning some
 * into combo columns from caller-supplied lists. ValidateGridViewData filters items using only
 * that style's attributes marked Validate, comparing each property value with the attribute's
 * InvalidValue.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace tattva2.forms
{
   /// <summary>
   /// Creates and stores DataGridViewColumn objects for easy databinding
   /// based on DataGridViewColumnAttribute attributes in a provided type
   /// </summary>
   /// <typeparam name="T">Type with prop containing DataGridViewColumnAttribute</typeparam>
   public class DgvcHelper<T>
   {      
      private System.Type mObjType  = typeof(T);
      private static System.Type  typTbxCol = typeof(DataGridViewTextBoxColumn);
      private static System.Type  typCmbCol = typeof(DataGridViewComboBoxColumn);

      /// <summary>
      /// Table style name to its columns, kept sorted by Order after construction.
      /// </summary>
      Dictionary<string, List<DgvcData>> mData = 
            new Dictionary<string,List<DgvcData>>();
      
      public DgvcHelper() {
         PropertyInfo[] lProps = mObjType.GetProperties();
         
         foreach(PropertyInfo lProp in lProps) {
            object[] lCAs = System.Attribute.GetCustomAttributes(
                            lProp, DataGridViewColumnAttribute.sType );
            if (null != lCAs && lCAs.Length > 0) { 
               foreach(DataGridViewColumnAttribute lCA in lCAs) {
                  string lTblStl = lCA.TableStyle;
                  List<DgvcData> lCaList = null;

                  // The first attribute seen for a style creates that style's list.
                  if(mData.ContainsKey(lTblStl)) {
                     lCaList = mData[lTblStl];
                  } else {
                     lCaList = new List<DgvcData>();
                     mData[lTblStl] = lCaList;
                  }

                  lCaList.Add(new DgvcData(lProp, lCA)); 
               }
            }
         }
         // Sorting runs after all properties are collected, e.g. Orders 2, 0, 1 become 0, 1, 2.
         foreach(List<DgvcData> lCaList in mData.Values) {
            lCaList.Sort();
         }
      }

      public DataGridViewColumn[] CreateGridViewColumns(string pTableStyle) {
         // An empty combo dictionary means no property has a list, so every column comes out as a
         // text box.
         return CreateGridViewColumns(pTableStyle, new Dictionary<string, object>(), null, null);
      }
      public DataGridViewColumn[] CreateGridViewColumns(string pTableStyle, Dictionary<string,object> dicCmbList, string pDisplayProp, string pValueProp) {
         Utils.NullArg(pTableStyle, "pTableStyle");
         List<DataGridViewColumn> lRetVal = new List<DataGridViewColumn>();
         // An unknown style throws KeyNotFoundException from the dictionary indexer.
         List<DgvcData> lTableCols = mData[pTableStyle];
         foreach(DgvcData lCol in lTableCols) {
            lRetVal.Add(lCol.CreateColumn(dicCmbList, pDisplayProp, pValueProp));
         }
         return lRetVal.ToArray();
      }

      #region Validation methods
      /// <summary>
      /// pCheckAnd true keeps items where every validated property differs from its InvalidValue;
      /// false keeps items where at least one does. With no validated columns, And keeps every item
      /// and Or keeps none.
      /// </summary>
      public  T[] ValidateGridViewData(IEnumerable<T> pItems, string pTableStyle, bool pCheckAnd) {
         List<DgvcData> lTableCols = mData[pTableStyle];
         List<DgvcData> lPropsList = new List<DgvcData>();

         foreach(DgvcData lCol in lTableCols) {
            if(lCol.mDgvcAttr.Validate) {
               lPropsList.Add(lCol);
            }
         }
         return pCheckAnd ?ValidateGridViewDataAnd(pItems, lPropsList) 
                          :ValidateGridViewDataOr (pItems, lPropsList);
      }

      private T[] ValidateGridViewDataAnd(IEnumerable<T> pItems, List<DgvcData> lPropsList) {
         List<T> lRetVal = new List<T>();
         
         foreach(T lItem in pItems) {
            bool lAdd = true;
            foreach(DgvcData lCol in lPropsList) {
               object lVal = lCol.mDgvProp.GetValue(lItem, null);
               // Object.Equals treats two nulls as equal, so a null InvalidValue rejects items
               // whose property is null.
               if(Object.Equals(lVal, lCol.mDgvcAttr.InvalidValue)) {
                  lAdd = false;
                  break;
               }
            }
            if(lAdd) {
               lRetVal.Add(lItem);
            }
         }
         return lRetVal.ToArray();
      }
      
      private static T[] ValidateGridViewDataOr(IEnumerable<T> pItems, List<DgvcData> lPropsList) {
         List<T> lRetVal = new List<T>();
         
         foreach(T lItem in pItems) {
            bool lAdd = false;
            foreach(DgvcData lCol in lPropsList) {
               object lVal = lCol.mDgvProp.GetValue(lItem, null);
               // Example with two validated properties whose InvalidValue is 0: an item with
               // values 0 and 5 is rejected by the And path but kept here.
               if(!Object.Equals(lVal, lCol.mDgvcAttr.InvalidValue)) {
                  lAdd = true;
                  break;
               }
            }
            if(lAdd) {
               lRetVal.Add(lItem);
            }
         }
         return lRetVal.ToArray();
      }
      #endregion
   }
}
