/*
 * Attributes that tie a data object's properties to Windows Forms controls. ControlAttribute holds
 * prefix, name and suffix strings, the control property to bind, the update mode for each
 * direction, help file and keyword, and whether the changed event is handled. Its virtual
 * PropertyName and SetDataProperties let subclasses choose the bound property and adjust the
 * control. CheckBoxAttribute and ComboBoxAttribute preset a prefix and a property,
 * RadioGroupAttribute adds nothing to ControlAttribute, and DGVAttribute marks a class.
 */
using System;
using System.Windows.Forms;
using tattva2;

namespace tattva2.forms {
    public class FormsAttribute : TattvaAttribute {
        public FormsAttribute() : base() {
        }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ControlAttribute : FormsAttribute {
        private string mPrefix = null;
        private string mName = null;
        private string mSuffix = null;
        /// <summary>
        /// Both update directions default to OnPropertyChanged unless set through the properties.
        /// </summary>
        private DataSourceUpdateMode mDataUpdate = DataSourceUpdateMode.OnPropertyChanged;
        private ControlUpdateMode mCtrlUpdate = ControlUpdateMode.OnPropertyChanged;
        private string mControlProperty = null;
        private string mHelpFile = null;
        private string mKeyword = null;
        /// <summary>
        /// Defaults to true.
        /// </summary>
        private bool mHandleChangedEvent = true;

        /// <summary>
        /// Any of the strings may be null; CheckBoxAttribute and ComboBoxAttribute pass null for
        /// the name and the suffix.
        /// </summary>
        public ControlAttribute(string pPrefix, string pName, string pSuffix, string pControlProp) {
            mPrefix = pPrefix;
            mName = pName;
            mSuffix = pSuffix;
            mControlProperty = pControlProp;
        }

        /// <summary>
        /// Leaves every string null. RadioGroupAttribute, which declares no constructor, reaches
        /// this one, so its Prefix and ControlProperty stay null unless set as named arguments.
        /// </summary>
        protected ControlAttribute() : base() {
        }

        // ---- Exposed Properties -----------------------------
        public string Prefix {
            get {
                return mPrefix;
            }
            set {
                mPrefix = value;
            }
        }

        public string Name {
            get {
                return mName;
            }
            set {
                mName = value;
            }
        }

        public string Suffix {
            get {
                return mSuffix;
            }
            set {
                mSuffix = value;
            }
        }

        public string ControlProperty {
            get {
                return mControlProperty;
            }
            set {
                mControlProperty = value;
            }
        }

        public DataSourceUpdateMode DataUpdate {
            get {
                return mDataUpdate;
            }
            set {
                mDataUpdate = value;
            }
        }

        public ControlUpdateMode ControlUpdate {
            get {
                return mCtrlUpdate;
            }
            set {
                mCtrlUpdate = value;
            }
        }

        public string HelpFile {
            get {
                return mHelpFile;
            }
            set {
                mHelpFile = value;
            }
        }

        public string HelpKeyword {
            get {
                return mKeyword;
            }
            set {
                mKeyword = value;
            }
        }

        public bool HandleChangedEvent {
            get {
                return mHandleChangedEvent;
            }
            set {
                mHandleChangedEvent = value;
            }
        }

        // ---- extension points ----
        /// <summary>
        /// A text box bound to a property whose DataAttribute has a Length gets that MaxLength.
        /// </summary>
        internal virtual void SetDataProperties(Control pCtrl, FormControl pFrmCtrl) {
            TextBox lTextBox = pCtrl as TextBox;
            // MaxLength is set only for a TextBox whose DataAttribute has a positive Length; other
            // controls are left unchanged.
            if (lTextBox != null && pFrmCtrl.DataAttr != null && pFrmCtrl.DataAttr.Length > 0) {
                lTextBox.MaxLength = pFrmCtrl.DataAttr.Length;
            }
        }

        /// <summary>
        /// The base version ignores the control and returns ControlProperty as it is.
        /// </summary>
        internal virtual string PropertyName(Control pCtrl) {
            return ControlProperty;
        }
    }

    // ---------------------------------------------------------------------
    // CheckBoxAttribute
    // ---------------------------------------------------------------------

    /// <summary>
    /// Indicates that a property should be associated with a CheckBox. 
    /// This attribute is defaulted to the prefix of cbx and appropriate data bindings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class CheckBoxAttribute : ControlAttribute {
        internal const string cCbxPrefix = "cbx";
        internal const string cCbxProperty = "Checked";

        /// <summary>
        /// Initializes a new instance of the CheckBoxAttribute class. 
        /// This uses the prefix of cbx and appropriate data bindings.
        /// </summary>
        public CheckBoxAttribute()
            : base(cCbxPrefix, null, null, cCbxProperty) {
        }
    }

    // ---------------------------------------------------------------------
    // ComboBoxAttribute
    // ---------------------------------------------------------------------
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ComboBoxAttribute : ControlAttribute {
        internal const string cCmbPrefix = "cmb";
        internal const string cCmbProperty = "SelectedValue";
        /// <summary>
        /// A marker kept in ControlProperty; PropertyName replaces it with a property chosen from
        /// the ComboBox's DropDownStyle.
        /// </summary>
        internal const string cCmbDefProp = "CMB-DEF-PROP";
        private const string cPropText = "Text";

        public ComboBoxAttribute() : 
            base(cCmbPrefix, null, null, cCmbDefProp) {
        }

        internal override string PropertyName(Control pCtrl) {
            string lCtrlProperty = null;
            // A ControlProperty set to anything other than the marker is returned through the base
            // version.
            switch (ControlProperty) {
                case cCmbDefProp:
                    // The cast throws InvalidCastException when the marker is in place but the
                    // control is not a ComboBox.
                    ComboBox lComboBox = (ComboBox)pCtrl;
                    switch (lComboBox.DropDownStyle) {
                        // Example: a DropDown or Simple ComboBox binds Text, while a DropDownList,
                        // or any other style, binds SelectedValue.
                        case ComboBoxStyle.Simple:
                        case ComboBoxStyle.DropDown:
                            lCtrlProperty = cPropText;
                            break;
                        case ComboBoxStyle.DropDownList:
                            lCtrlProperty = cCmbProperty;
                            break;
                        default:
                            lCtrlProperty = cCmbProperty;
                            break;
                    }
                    break;
                default:
                    lCtrlProperty = base.PropertyName(pCtrl);
                    break;
            }

            return lCtrlProperty;
        }
    }

    /// <summary>
    /// Marks a property bound to a group of radio buttons; RadioFormControl takes it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class RadioGroupAttribute : ControlAttribute {
    }

    /// <summary>
    /// Marks a class; it has no members and takes no arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DGVAttribute : FormsAttribute {
        public DGVAttribute() : base() {
        }
    }
}
