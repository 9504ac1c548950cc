/*
 * Pairs a property with one DataGridViewColumnAttribute and builds the grid column it describes.
 * DgvcHelper keeps these in per-style lists sorted through CompareTo on the attribute's Order.
 * Each CreateColumn call returns a new column.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
 
namespace tattva2.forms {
   internal class DgvcData : IComparable {
      internal PropertyInfo mDgvProp     = null;
      internal DataGridViewColumnAttribute mDgvcAttr  = null;

      public DgvcData(PropertyInfo pDgvProp, DataGridViewColumnAttribute pAttr) {
         mDgvProp = pDgvProp;
         mDgvcAttr  = pAttr;
      }
      
      public DataGridViewColumn CreateColumn(Dictionary<string,object> dicCmbList, string pDisplayProp, string pValueProp) {

         DataGridViewTextBoxColumn lTbxc = null;
         DataGridViewComboBoxColumn lCbxc = null;
         DataGridViewColumn lDgvc = null;

         PropertyInfo lProp = this.mDgvProp;
         DataGridViewColumnAttribute lAttr = this.mDgvcAttr;

         // The && short-circuits, so dicCmbList is read only for combo attributes; a combo
         // attribute with no list entry for the property falls back to a text box.
         if(  typeof(DataGridViewComboBoxColumn).Equals(this.mDgvcAttr.ColType)
            &&dicCmbList.ContainsKey(this.mDgvProp.Name))
         {
            lCbxc = new DataGridViewComboBoxColumn();
            lDgvc = lCbxc;
            
            // The list registered under the property name becomes the data source, and
            // pDisplayProp and pValueProp name members on its items.
            lCbxc.DataSource    = dicCmbList[this.mDgvProp.Name];
            lCbxc.DisplayMember = pDisplayProp;
            lCbxc.ValueMember   = pValueProp;
         } else {
            lTbxc = new DataGridViewTextBoxColumn();
            if(lAttr.InputLengthIsDefined) {
               lTbxc.MaxInputLength = lAttr.InputLength;
            } 
            lDgvc = lTbxc;
         }

         // Name is "dgvc" plus the property name, e.g. property Price gives column dgvcPrice.
         lDgvc.Name           = "dgvc" + lProp.Name;
         lDgvc.DataPropertyName = lProp.Name; // MUST set binding to BO
         lDgvc.HeaderText     = lAttr.HeaderText;
         lDgvc.Frozen         = lAttr.Frozen;
         lDgvc.ReadOnly       = lAttr.ReadOnly;
         lDgvc.ToolTipText    = lAttr.ToolTip;
         lDgvc.Visible        = lAttr.Visible;
         if(lAttr.WidthIsDefined) {
            lDgvc.Width          = lAttr.Width;
         }

         return lDgvc;
      }
      #region IComparable
      /// <summary>
      /// Orders by the wrapped attributes' Order; the argument must be a DgvcData or the cast
      /// throws.
      /// </summary>
      public int CompareTo(object obj) {
         DataGridViewColumnAttribute lAttr = ((DgvcData)obj).mDgvcAttr;
         return this.mDgvcAttr.Order.CompareTo(lAttr.Order);
      }
      #endregion

   }
}
