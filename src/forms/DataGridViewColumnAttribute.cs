/*
 * Defines the attribute that DgvcHelper reads to build grid columns for each table style. Table
 * style and header text are fixed by the constructor; the other settings come from named
 * arguments. Order ranks columns within a style through CompareTo. Width and InputLength use -1 to
 * mean "not set", so the column keeps its own default for them.
 */
using System;
using System.Windows.Forms;

namespace tattva2.forms {
   /// <summary>
   /// Several may sit on one property, one per table style; DgvcHelper gives the property a column
   /// in each of those styles.
   /// </summary>
   [AttributeUsage(AttributeTargets.Property, AllowMultiple = true) ] // multiuse attribute
   public class DataGridViewColumnAttribute : FormsAttribute, IComparable {
   
      /// <summary>
      /// Cached attribute type, used by DgvcHelper's constructor for Attribute.GetCustomAttributes.
      /// </summary>
      internal static readonly Type sType = typeof(DataGridViewColumnAttribute);

      #region Internal constants
      /// <summary>
      /// -1 sentinels, also shared by DGVCAttribute; the *IsDefined properties compare against
      /// them.
      /// </summary>
      internal const int UndefinedWidth = -1;
      internal const int UndefinedLength= -1;
      #endregion

      #region Data members
      private string      mTableStyle   = string.Empty;
      private string      mHeaderText   = string.Empty;
      private bool        mFrozen       = false;
      private int         mWidth        = UndefinedWidth;
      private bool        mReadOnly     = false;
      /// <summary>
      /// Columns are visible unless the attribute says otherwise.
      /// </summary>
      private bool        mVisible      = true;
      private string      mToolTip      = string.Empty;
      private bool        mValidate     = false; // is validated
      private object      mInvalidValue = null;
      /// <summary>
      /// Defaults to 0, so unordered attributes tie; List.Sort is not stable, so tied columns have
      /// no guaranteed relative order.
      /// </summary>
      private int         mOrder        = 0;
      private int         mInputLength  = UndefinedLength;
      /// <summary>
      /// DgvcData builds a combo column only when this is exactly DataGridViewComboBoxColumn; any
      /// other type produces a text box column.
      /// </summary>
      private Type        mColType      = typeof(DataGridViewTextBoxColumn);

      public DataGridViewColumnAttribute(string pTableStyle, string pHeaderText) {
         mTableStyle = pTableStyle;
         mHeaderText = pHeaderText;
      }
      #endregion

      #region Properties
      public string TableStyle { get { return mTableStyle; } }
      public string HeaderText { get {return mHeaderText;} }
      public bool   Frozen     { get {return mFrozen;} set {mFrozen = value;} }
      public int    Width      { get {return mWidth;} set {mWidth = value;} }
      public bool   WidthIsDefined {get {return mWidth != UndefinedWidth;}}
      public bool   ReadOnly   { get {return mReadOnly;}   set {mReadOnly = value;} }
      public bool   Visible    { get {return mVisible;}    set {mVisible = value;} }
      public string ToolTip    { get {return mToolTip;}    set {mToolTip = value;} }
      /// <summary>
      /// Validate marks the property for DgvcHelper.ValidateGridViewData, which compares its value
      /// with InvalidValue using Object.Equals.
      /// </summary>
      public bool   Validate   { get {return mValidate;}   set {mValidate = value;} }
      public object InvalidValue { get {return mInvalidValue;} set {mInvalidValue = value;} }
      public int    Order      { get {return mOrder;}      set {mOrder = value;} }
      public int    InputLength{ get {return mInputLength;} set {mInputLength = value;} }
      public bool   InputLengthIsDefined { get {return mInputLength != UndefinedLength;} }
      public Type   ColType    { get {return mColType;}    set {mColType = value;} }
      #endregion
      #region IComparable
      /// <summary>
      /// Ascending by Order, so Order 1 sorts before Order 3; a non-attribute argument throws
      /// InvalidCastException and null throws NullReferenceException.
      /// </summary>
      public int CompareTo(object obj) {
         DataGridViewColumnAttribute lAttr = (DataGridViewColumnAttribute)obj;
         return this.Order.CompareTo(lAttr.Order);
      }
      #endregion
   }
}
