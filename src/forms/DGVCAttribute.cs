/*
 * Describes one DataGridView column as an attribute on a property: which column class to build,
 * plus display settings that DgvUtils copies onto the column it creates. The constructor checks
 * that the column type derives from DataGridViewColumn. It then seeds most settings from a freshly
 * constructed DataGridViewColumn, so values never set in the attribute match the grid's own
 * defaults. Width and input length use -1 to mean "not set", and IsWidthDefined and
 * InputLengthIsDefined let the builder skip them.
 */
using System;
using System.Windows.Forms;

namespace tattva2.forms
{
   /// <summary>
   /// AllowMultiple lets several of these stack on one property, each naming its own TableStyle, so
   /// one property can appear in several column sets.
   /// </summary>
   [System.AttributeUsage(System.AttributeTargets.Property,
                          AllowMultiple = true,
                           Inherited=true)
                          ] // multiuse attribute
   public class DGVCAttribute : FormsAttribute 
   {
      /// <summary>
      /// Cached attribute type, passed to Attribute.GetCustomAttributes when DgvUtils reflects over
      /// a business object type.
      /// </summary>
      internal static readonly System.Type cType = typeof(DGVCAttribute);

      #region Internal constants
      /// <summary>
      /// Reuses the -1 sentinels of DataGridViewColumnAttribute so both attribute kinds read "not
      /// set" the same way.
      /// </summary>
      internal const int UndefinedWidth  = DataGridViewColumnAttribute.UndefinedWidth;
      internal const int UndefinedLength = DataGridViewColumnAttribute.UndefinedLength;
      #endregion

      /// <summary>
      /// Column class to instantiate; fixed by the constructor and has no setter.
      /// </summary>
      private System.Type mColumnType;
      /// <summary>
      /// Names the set this column belongs to; stays null unless assigned, and DGVColData exposes
      /// it as the set name.
      /// </summary>
      private string      mTableStyle;

      // DGVC's props
      private DataGridViewAutoSizeColumnMode mAutoSizeMode    = 
         DataGridViewAutoSizeColumnMode.NotSet;
      private int    mDispIndex;
      private int    mDivWidth; 
      private bool   mFrozen    = false;
      private string mHdrTxt;
      /// <summary>
      /// DefaultProps does not touch this, so it stays -1 until InputLength is assigned.
      /// </summary>
      private int    mInputLength    = UndefinedLength;
      private bool   mReadOnly;
      private DataGridViewColumnSortMode mSortMode;  
      private string mTip;
      private bool   mValidate   = false; // is validated
      private object mInvalidValue = null;
      private bool   mVisible;
      private int    mWidth      = UndefinedWidth;

      #region Constructors 
      public DGVCAttribute() : this(typeof(DataGridViewTextBoxColumn)) {
      }
      
      public DGVCAttribute(System.Type pColumnType) {
         // IsSubclassOf is strict, so typeof(DataGridViewColumn) itself is rejected along with any
         // unrelated type; a null argument fails here with NullReferenceException.
         if(!pColumnType.IsSubclassOf(typeof(DataGridViewColumn))) {
            throw new System.ArgumentException(
                 "Not_DataGridViewColumn", "pColumnType");
         }
         mColumnType = pColumnType;
         // Runs after the field initializers, so the values it copies replace those initial
         // values.
         DefaultProps();
      }

      void DefaultProps() {
         // A plain base DataGridViewColumn, not an instance of mColumnType, so the defaults are
         // the base class's.
         DataGridViewColumn lDgvc = new DataGridViewColumn();
         
         mAutoSizeMode = lDgvc.AutoSizeMode;
         mDispIndex    = lDgvc.DisplayIndex;
         mDivWidth     = lDgvc.DividerWidth;
         mFrozen       = lDgvc.Frozen;
         mHdrTxt       = lDgvc.HeaderText;
         mReadOnly     = lDgvc.ReadOnly;
         mSortMode     = lDgvc.SortMode;
         mTip          = lDgvc.ToolTipText;
         mVisible      = lDgvc.Visible;
         // Overwrites the -1 initial width with the column's default width, so IsWidthDefined is
         // true after construction unless Width is later set to -1.
         mWidth        = lDgvc.Width;
      }
      #endregion

      #region Properties
      public System.Type ColumnType { 
         get {return mColumnType;}
      }

      public string TableStyle {
         get { return mTableStyle;} 
         set { mTableStyle = value;}
      }
      
      public DataGridViewAutoSizeColumnMode AutoSizeMode {
         get { return mAutoSizeMode; }
         set { mAutoSizeMode = value;}
      }

      public int DisplayIndex {
         get { return mDispIndex; }
         set { mDispIndex = value; }
      }

      public int DividerWidth {
         get { return mDivWidth; }
         set { mDivWidth = value; }
      }

      public bool Frozen {
         get { return mFrozen; }
         set { mFrozen = value; }
      }

      public string HeaderText {
         get { return mHdrTxt; }
         set { mHdrTxt = value; }
      }
      
      public int InputLength {
         get { return mInputLength; }
         set { mInputLength = value; }
      }
      
      /// <summary>
      /// For example, InputLength = 20 makes this true, and DgvUtils then sets MaxInputLength to 20
      /// on a text box column.
      /// </summary>
      public bool InputLengthIsDefined { 
         get { return mInputLength != UndefinedLength;}
      }
      
      public bool ReadOnly {
         get { return mReadOnly; }
         set { mReadOnly = value; }
      }
      
      public DataGridViewColumnSortMode SortMode {
         get { return mSortMode ; }
         set { mSortMode  = value; }
      }
      
      public string ToolTipText {
         get { return mTip;}
         set { mTip = value; }
      }

      public bool Validate {
         get { return mValidate; }
         set { mValidate = value; }
      }
      
      public object InvalidValue {
         get { return mInvalidValue; }
         set { mInvalidValue = value; }
      }

      public bool Visible {
         get { return mVisible; }
         set {mVisible = value;}
      }
      
      public int Width {
         get { return mWidth; }
         set { mWidth = value; }
      }
      
      public bool IsWidthDefined {
         get { return mWidth != UndefinedWidth;}
      }
      #endregion
   }
}
