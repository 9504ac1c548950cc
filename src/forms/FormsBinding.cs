using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace tattva2.forms
{
   public class FormBinding<T> {
      internal FormControls mFrmCtrls = null;

      /// <summary>
      /// Control discovery happens only here, so controls added to the host later are never
      /// matched.
      /// </summary>
      public FormBinding(Control pHostControl) {
         mFrmCtrls = new FormControls(typeof(T), pHostControl);
      }

      public Control HostControl {get {return mFrmCtrls.HostControl;} }
      public Type ObjectType {get {return mFrmCtrls.Type;} }

      /// <summary>
      /// A null object is ignored and leaves the existing bindings in place.
      /// </summary>
      public void Bind(T pObject) {
         if(null != pObject) {
            mFrmCtrls.Bind(pObject);
         }
      }

      /// <summary>
      /// Null handlers are ignored. Others are attached to every matched control that opts in
      /// through HandleChangedEvent.
      /// </summary>
      public event EventHandler Changed {
         add {
            if(null != value) {
               mFrmCtrls.Changed += value; }
         }
         remove {
            if(null != value) {
               mFrmCtrls.Changed -= value; }
         }
      }

      public void SetDataAttributes() {
         mFrmCtrls.SetDataAttributes();
      }

      public void WriteValue(T pBoundObj) {
         Utils.NullArg(pBoundObj, "pBoundObj");
         mFrmCtrls.WriteValue(pBoundObj);
      }

      public void ReadValue(T pBoundObj) {
         Utils.NullArg(pBoundObj, "pBoundObj");
         mFrmCtrls.ReadValue(pBoundObj);
      }

      public void Unbind() {
         mFrmCtrls.Unbind();
      }
   }
   /// <summary>
   /// Represents a collection of the all the controls annotated with ControlAttributes
   /// in a given .NET type.
   /// </summary>
   internal class FormControls : List<FormControl> {
      private Dictionary<string, FormControl> dicFormControls = new Dictionary<string,FormControl>();
      private Dictionary<string, Control>     dicControls     = new Dictionary<string,Control>();
      private Type    mType         = null;
      private Control mHostControl  = null;
      private List<FormControls> mContainedItems = new List<FormControls>();
      private PropertyInfo mCntProperty = null;

      /// <summary>
      /// Constructor an instance of FormControls composing the child collection of items annotated 
      /// with the ControlAttribute. Also discovers which form controls reference the
      /// annotated values in a .NET type.
      /// </summary>
      /// <param name="pType">.NET type to discover annotated ControlAttribute items</param>
      /// <param name="pHostControl">Control which contains the controls referenced in the type</param>
      public FormControls(Type pType, Control pHostControl) {
         // mType and mHostControl are set before parsing because contained collections read
         // mHostControl during ParseType.
         mType = pType;
         mHostControl = pHostControl;
         System.Type   lCtrlType = typeof(ControlAttribute);
         // ParseType must run before ParseControls, which matches control names against the
         // entries ParseType registers.
         ParseType(mType, lCtrlType);
         ParseControls(mHostControl);
      }
      /// <summary>
      /// The nested collection searches the same host control, so its control names must be unique
      /// across the whole form. mCntProperty is set after the chained constructor finishes; nothing
      /// during parsing reads it.
      /// </summary>
      protected FormControls(PropertyInfo pInfo, Control pHostControl) : this(pInfo.PropertyType, pHostControl) {
         mCntProperty = pInfo;
      }

      private void ParseType(Type pObjType, Type pCtrlAttrType) {
         foreach (PropertyInfo lPInfo in pObjType.GetProperties()) {
            // GetCustomAttribute throws AmbiguousMatchException when a property has more than one
            // matching attribute.
            ControlAttribute lControl = (ControlAttribute)Attribute.GetCustomAttribute(lPInfo, pCtrlAttrType);
            if (null != lControl) { // Annotated w/ a ControlAttribute-Derived class
               DataAttribute lDAttr = (DataAttribute)Attribute.GetCustomAttribute(lPInfo, DataAttribute.Type);
               FormControl lFc = new FormControl(lPInfo, lControl, lDAttr);
               
               // If two properties resolve to the same control name, both stay in the list, but
               // the dictionary keeps only the later one, so only that one receives the control.
               Add(lFc);
               dicFormControls[lFc.ControlName] = lFc;
            }else { // is it a contained type?
               ContainsAttribute lCntAttr = (ContainsAttribute)Attribute.GetCustomAttribute(lPInfo, ContainsAttribute.Type);
               if(null != lCntAttr) {
                  mContainedItems.Add(new FormControls(lPInfo, mHostControl));
               }
            }
         }
      }
      /// <summary>
      /// Iterate control hierarchy finding controls that are annotated by 
      /// ControlAttributes in a .NET type. Assign the appropriate control
      /// to any matching lControlAttribute discovered in the hiearchy.
      /// </summary>
      /// <param name="pHostControl">Hierarchy of Control objects</param>
      private void ParseControls(Control pHostControl) {
         // The host itself is matched too, then every descendant depth-first. If names repeat, the
         // last control visited wins.
         string lName = pHostControl.Name;
         // Match control names with ControlAttribute names
         FormControl lFormCntrl = null;
         if (dicFormControls.TryGetValue(lName, out lFormCntrl)) {
            lFormCntrl.Control = pHostControl;
         }
         
         foreach (Control lCntrl in pHostControl.Controls) {
            ParseControls(lCntrl);
         }
      }

      public Type Type { get { return mType; } }
      public Control HostControl { get { return mHostControl; } }
      
      /// <summary>
      /// Binds all contained items to the business object provided
      /// </summary>
      /// <param name="pObject"></param>
      public void Bind(Object pObject) {
         // A failing field is skipped so the rest still bind; its error is discarded.
         foreach (FormControl lFc in this) {
            try {
               lFc.Bind(pObject);
            } catch (Exception) {
               // Do not die if a field is not configured correctly.
            }
         }
         // contained items
         foreach (FormControls lIhf in mContainedItems) {
            // The sub-object is read from the parent through the containing property. A null
            // sub-object leaves that group's existing bindings untouched.
            Object lSubObj = lIhf.mCntProperty.GetValue(pObject, null);
            if(null != lSubObj) {
               lIhf.Bind(lSubObj);
            }
         }
      }

      /// <summary>
      /// Changed event handler for all controls. 
      /// </summary>
      public event EventHandler Changed {
         add {
            foreach (FormControl li in this) {
               // Only controls whose attribute sets HandleChangedEvent raise this. Entries never
               // matched to a control are skipped inside FormControl.
               if (li.ControlAttr.HandleChangedEvent) {  
                  li.Changed += value;
               }
            }
            foreach (FormControls lIhf in mContainedItems) {
               lIhf.Changed += value;
            }
         }
         remove {
            foreach (FormControl li in this) {
               if (li.ControlAttr.HandleChangedEvent) {  
                  li.Changed -= value;
               }
            }
            foreach (FormControls lIhf in mContainedItems) {
               lIhf.Changed -= value;
            }
         }
      }

      /// <summary>
      /// Unbind all controls from their Bindings
      /// </summary>
      public void Unbind() {
         foreach (FormControl lFc in this) {
            lFc.Unbind();
         }
         foreach(FormControls lIhf in mContainedItems ) {
            lIhf.Unbind();
         }
      }

      internal void SetDataAttributes() {
         foreach(FormControl li in this) {
            li.SetDataAttributes();
         }
         foreach(FormControls lIhs in mContainedItems) {
            lIhs.SetDataAttributes();
         }
      }

      /// <summary>
      /// Update the value (object state) from the control (for data validation)
      /// </summary>
      internal void WriteValue(Object pBoundObj) {
         // BindingContext yields the manager for pBoundObj on this host; its Bindings are the ones
         // created in Bind.
         BindingManagerBase lBm = mHostControl.BindingContext[pBoundObj];
         if (null != lBm) {
            Dictionary<Binding, ControlUpdateMode> lBctl = new Dictionary<Binding, ControlUpdateMode>();
            Dictionary<Binding, DataSourceUpdateMode> lBdm = new Dictionary<Binding, DataSourceUpdateMode>();
            // All bindings are switched to Never before any is written, so a property change
            // raised by one write cannot push object values back into controls whose edits are not
            // yet written. An explicit WriteValue still writes while DataSourceUpdateMode is
            // Never.
            foreach (Binding lB in lBm.Bindings) {
               lBctl[lB] = lB.ControlUpdateMode;
               lB.ControlUpdateMode = ControlUpdateMode.Never;
               lBdm[lB] = lB.DataSourceUpdateMode;
               lB.DataSourceUpdateMode = DataSourceUpdateMode.Never;
            }
            foreach (Binding lB in lBm.Bindings) {
               lB.WriteValue();
            }
            // Restores each binding's modes from the values saved above.
            foreach (Binding lB in lBm.Bindings) {
               lB.ControlUpdateMode = lBctl[lB];
               lB.DataSourceUpdateMode = lBdm[lB];
            }
         }// Populate any child items
         // Contained objects are written through their own collections, which look up their own
         // binding manager for the sub-object.
         foreach (FormControls lIhf in mContainedItems) {
            Object lSubObj = lIhf.mCntProperty.GetValue(pBoundObj, null);
            if (null != lSubObj) {
               lIhf.WriteValue(lSubObj);
            }
         }
      }

      /// <summary>
      /// Update the value (controls) from the object state (reset bound data)
      /// </summary>
      internal void ReadValue(Object pBoundObj) {
         BindingManagerBase lBm = mHostControl.BindingContext[pBoundObj];
         if (null != lBm) {
            // Pulls values from the object into the controls, replacing any control edits not yet
            // written.
            foreach (Binding lB in lBm.Bindings) {
               lB.ReadValue();
            }
         } // Populate any child items
         foreach (FormControls lIhf in mContainedItems) {
            Object lSubObj = lIhf.mCntProperty.GetValue(pBoundObj, null);
            if (null != lSubObj) {
               lIhf.ReadValue(lSubObj);
            }
         }
      }
   }

/// <summary>
/// Contains config information about each control bound to a value in representing
/// an object's state e.g. NumberControlAttribute
/// </summary>
   internal class FormControl : IDisposable {
      private EventInfo mEvent;
      private HelpEventClass mHelpEventHandler = null;
      private Control mCtrl     = null;
      private PropertyInfo mProp  = null;
      private ControlAttribute mCtrlAttr = null;
      private DataAttribute mDataAttr = null;
      private string mControlName = null;
      
      /// <summary>
      /// Create an instance of a winforms control based on the config passed.
      /// </summary>
      /// <param name="pProp"></param>
      /// <param name="pAttr"></param>
      /// <param name="pDataAttr"></param>
      public FormControl(PropertyInfo pProp, ControlAttribute pAttr, DataAttribute pDataAttr) {
         Utils.NullArg(pProp, "pProp");
         Utils.NullArg(pAttr, "pAttr");
         mProp      = pProp;
         mCtrlAttr  = pAttr;
         mDataAttr  = pDataAttr;
         InitControlName();
      }

      /// <summary>
      /// The name is Prefix, then Name (or the property name when Name is empty), then Suffix, e.g.
      /// prefix txt and property City give txtCity. It must equal the control's Name on the form.
      /// </summary>
      private void InitControlName() {
         StringBuilder lBldr = new StringBuilder();
         
         if (UtilsString.StringNotEmpty(mCtrlAttr.Prefix)) {
            lBldr.Append(mCtrlAttr.Prefix);
         }
         if (UtilsString.StringNotEmpty(mCtrlAttr.Name)) {
            lBldr.Append(mCtrlAttr.Name);
         } else {
            lBldr.Append(mProp.Name);
         }
         if (UtilsString.StringNotEmpty(mCtrlAttr.Suffix)) {
            lBldr.Append(mCtrlAttr.Suffix);
         }
         mControlName = lBldr.ToString();
      }
      /// <summary>
      /// Get or set the control bound to a value.
      /// </summary>
      public virtual Control Control {
         get { return mCtrl; }
         internal set {
            mCtrl = value;
            // The event name is the bound control property plus "Changed", e.g. Text gives
            // TextChanged. GetEvent returns null when the control has no such event.
            mEvent = mCtrl.GetType().GetEvent(mCtrlAttr.PropertyName(mCtrl) + "Changed");
            // Help is wired only when a help file is configured; Dispose removes the handler.
            if (null != mCtrlAttr.HelpFile) {
               mHelpEventHandler = new HelpEventClass(mCtrlAttr.HelpFile, this.HelpKeyword);
               mCtrl.HelpRequested += new HelpEventHandler(mHelpEventHandler.HelpRequested);
            }

         }
      }
      /// <summary>
      /// Get the property info for the property in a class representing an object's state
      /// that is bound to a control. 
      /// </summary>
      public PropertyInfo Property {
         get { return mProp; }
      }
      /// <summary>
      /// Get the configuration object for the control
      /// </summary>
      public ControlAttribute ControlAttr {
         get { return mCtrlAttr; }
      }

      public DataAttribute DataAttr {
         get { return mDataAttr; }
      }

      public string ControlName { get { return mControlName; } }
      public string HelpKeyword {
         get {
            // The default keyword is the declaring type's name, a dot and the property name, e.g.
            // Customer.City.
            return (null != mCtrlAttr.HelpKeyword) 
                   ? mCtrlAttr.HelpKeyword 
                   : mProp.DeclaringType.Name + Type.Delimiter + mProp.Name;
         }
      }

      /// <summary>
      /// In case you need to access the changed event from the control. Most of the work is done by clr binding.
      /// The event name is the bound property's name followed by "Changed",
      /// e.g. TextChanged for the Text property of a TextBox control.
      /// </summary>
      public event EventHandler Changed { 
         add      { if(null != mCtrl && null != mEvent) {mEvent.AddEventHandler(mCtrl, value); } } 
         remove   { if(null != mCtrl && null != mEvent) {mEvent.RemoveEventHandler(mCtrl, value); } }
      }

      internal void SetDataAttributes() {
         if(null != mCtrl) {
            mCtrlAttr.SetDataProperties(mCtrl, this);
         }
      }

      /// <summary>
      /// Bind the control to the object containing bound state using the config in 
      /// the control's config attribute object
      /// </summary>
      /// <param name="pObject"></param>
      internal void Bind(Object pObject) {
         // Unbind runs first because DataBindings.Add throws when the control property already has
         // a binding; this lets repeated Bind calls switch objects.
         Unbind();
         if (null != mCtrl) {
            Binding lBinding = mCtrl.DataBindings.Add(mCtrlAttr.PropertyName(mCtrl), pObject, mProp.Name);
            lBinding.ControlUpdateMode = mCtrlAttr.ControlUpdate;
            lBinding.DataSourceUpdateMode = mCtrlAttr.DataUpdate;
            if (null != mDataAttr) {
               // NullValue is what the control shows when the property holds null or DBNull.
               lBinding.NullValue = mDataAttr.NullValue;
            }
         }
      }
      /// <summary>
      /// Unbind the control from the bound object containing the bound state.
      /// If all controls are unbound after editing BusinessObject then any changes to a control
      /// after the unbind operation will not affect the BusinessObject.
      /// </summary>
      public void Unbind() {
         if (null != mCtrl) {
            // Looks up by the control property name, so only the binding this class manages is
            // removed.
            Binding lExisting = mCtrl.DataBindings[mCtrlAttr.PropertyName(mCtrl)];
            if (null != lExisting) {
               mCtrl.DataBindings.Remove(lExisting);
            }
         }
      }

      public void Dispose() {
         if (null != mHelpEventHandler) {
            // A new delegate for the same target and method compares equal to the one added, so
            // this removes the original subscription.
            mCtrl.HelpRequested -= new HelpEventHandler(mHelpEventHandler.HelpRequested);
         }
      }
   }

   /// <summary>
   /// The BusinessForm Framework current handles a radio group in the manner
   /// described by the 'Extensions' code. So this is not currently being used.
   /// </summary>
   internal class RadioFormControl : FormControl {
      public RadioFormControl(PropertyInfo pProp, RadioGroupAttribute pAttr, DataAttribute pDataAttr): base(pProp,pAttr,pDataAttr) {
      }
      public override Control Control {
         get {
            return base.Control;
         }
         internal set {
            base.Control = value;
         }
      }
   }
}
