/*
 * Builds DataGridViewColumn arrays from DGVCAttribute annotations on a business object type, one
 * named set at a time. GetSet<T> reflects over the type's public instance properties only on the
 * first request for that type. It wraps each attribute and property pair in DGVColData and hands
 * them to a SetManager cached under the type, and later calls reuse that manager. The private
 * GetSet picks a factory by each attribute's ColumnType, then copies the shared settings and binds
 * the column to its property by name.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace tattva2.forms
{
   public class DgvUtils
   {
      // Singleton
      public static DgvUtils Instance {get {return SingletonHolder.cUtils;} }
      
      /// <summary>
      /// The nested holder's static field is created when the holder is first touched, so the
      /// shared instance is built on first use of Instance.
      /// </summary>
      private class SingletonHolder {
         internal static DgvUtils cUtils = new DgvUtils();
      }


      /// <summary>
      /// One SetManager per business object type, filled once and reused for every set name
      /// requested later.
      /// </summary>
      Dictionary<System.Type, SetManager<DGVColData>> mCache = 
         new Dictionary<System.Type,SetManager<DGVColData>>();

      public DataGridViewColumn[] GetSet<T>(string pSetName) {
         
         SetManager<DGVColData> lMgr = null; 
         System.Type lBoType = typeof(T);
         // Only a cache miss reflects; the manager is stored in the cache before being filled.
         if(!mCache.TryGetValue(lBoType, out lMgr)) {
            lMgr  = new SetManager<DGVColData>();
            mCache[lBoType] = lMgr;
            
            PropertyInfo[] lProps = lBoType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            List<DGVColData> lColProps= new List<DGVColData>();
            
            foreach(PropertyInfo lProp in lProps) {
               
               // Asking for a specific attribute type returns an array of that type, which makes
               // the cast valid; inherited attributes are included.
               DGVCAttribute[] lDGVCAttrs = (DGVCAttribute[])
                  System.Attribute.GetCustomAttributes(lProp, DGVCAttribute.cType);
               
               foreach (DGVCAttribute lDGVCAttr in lDGVCAttrs) {
                  lColProps.Add(new DGVColData(lDGVCAttr, lProp));
               }
            }
            // All pairs for the type go to the manager together; it is then indexed by set name.
            lMgr.classify(lColProps.ToArray());
         }
         return GetSet(lMgr[pSetName]);
      }

      /// <summary>
      /// Output order follows the manager's array; where each column appears in the grid is left to
      /// its DisplayIndex.
      /// </summary>
      private DataGridViewColumn[] GetSet(DGVColData[] pAttrs) {
         
         System.Type typTbxCol = typeof(DataGridViewTextBoxColumn);
         System.Type typCmbCol = typeof(DataGridViewComboBoxColumn);
         System.Type typBtnCol = typeof(DataGridViewButtonColumn);
         System.Type typChkCol = typeof(DataGridViewCheckBoxColumn);
         System.Type typImgCol = typeof(DataGridViewImageColumn);
         System.Type typLnkCol = typeof(DataGridViewLinkColumn);

         List<DataGridViewColumn> lCols = new List<DataGridViewColumn>();
         
         foreach(DGVColData lCol in pAttrs) {
            System.Type typ = lCol.Attr.ColumnType;
            DataGridViewColumn lDgvc = null;
            
            // Matching uses exact type equality, so a subclass of one of these column types
            // matches none of them.
            if(typ.Equals(typTbxCol)) {
               lDgvc = TextBoxColumn(lCol);
            } else if (typ.Equals(typCmbCol)) {
               lDgvc = ComboBoxColumn(lCol);
            } else if (typ.Equals(typBtnCol)) {
               lDgvc = ButtonColumn(lCol);
            } else if (typ.Equals(typChkCol)) {
               lDgvc = CheckBoxColumn(lCol);
            } else if (typ.Equals(typImgCol)) {
               lDgvc = ImageColumn(lCol);
            } else if (typ.Equals(typLnkCol)) {
                  lDgvc = LinkColumn(lCol);
            } else {
               // An unmatched column type produces no column and is silently dropped from the
               // result.
               continue;
            }

            SetCommonProps(lCol, lDgvc);

            lCols.Add(lDgvc);
         }
         return lCols.ToArray();
      }
      
      void SetCommonProps(DGVColData lCol, DataGridViewColumn dgvc) {
         // Width is applied only when it is not the -1 sentinel; otherwise the new column keeps
         // its own default.
         if(lCol.Attr.IsWidthDefined) {
            dgvc.Width = lCol.Attr.Width;
         }
         dgvc.AutoSizeMode    = lCol.Attr.AutoSizeMode;
         // DataPropertyName ties the column to the property of that name once the grid's
         // DataSource is set.
         dgvc.DataPropertyName= lCol.Prop.Name; // MUST set binding to BO
         dgvc.DisplayIndex    = lCol.Attr.DisplayIndex;
         dgvc.HeaderText      = lCol.Attr.HeaderText;
         dgvc.Frozen          = lCol.Attr.Frozen;
         dgvc.ReadOnly        = lCol.Attr.ReadOnly;
         dgvc.SortMode        = lCol.Attr.SortMode;
         dgvc.ToolTipText     = lCol.Attr.ToolTipText;
         dgvc.Visible         = lCol.Attr.Visible;
         dgvc.DividerWidth    = lCol.Attr.DividerWidth;
      }

      /// <summary>
      /// Only the text box factory reads attribute data; the other factories return default
      /// instances that SetCommonProps then configures.
      /// </summary>
      DataGridViewColumn TextBoxColumn(DGVColData lCol) {
         DataGridViewTextBoxColumn lTbxc = new DataGridViewTextBoxColumn();
         if(lCol.Attr.InputLengthIsDefined) {
            lTbxc.MaxInputLength = lCol.Attr.InputLength;
         }
         return lTbxc;
      }
      DataGridViewComboBoxColumn ComboBoxColumn(DGVColData lCol) {
         DataGridViewComboBoxColumn lCbxc = new DataGridViewComboBoxColumn();
         return lCbxc;
      }
      DataGridViewButtonColumn ButtonColumn(DGVColData lCol) {
         DataGridViewButtonColumn lBtnc = new DataGridViewButtonColumn();
         return lBtnc;
      }
      DataGridViewCheckBoxColumn CheckBoxColumn(DGVColData lCol) {
         DataGridViewCheckBoxColumn lChkc = new DataGridViewCheckBoxColumn();
         return lChkc;
      }
      DataGridViewImageColumn ImageColumn(DGVColData lCol) {
         DataGridViewImageColumn lImgc = new DataGridViewImageColumn();
         return lImgc;
      }
      DataGridViewLinkColumn LinkColumn(DGVColData lCol) {
         DataGridViewLinkColumn lLnkc = new DataGridViewLinkColumn();
         return lLnkc;
      }
   }
}
