/*
 * Pairs one DGVCAttribute with the property it decorates, and exposes the attribute's TableStyle
 * through iSet's Set so the pairs can be grouped by set name.
 */
using System.Reflection;
using System.Windows.Forms;
 
namespace tattva2.forms
{
   public class DGVColData : iSet
   {
      public DGVCAttribute    Attr = null;
      public PropertyInfo     Prop = null;

      public DGVColData(DGVCAttribute pAttr, PropertyInfo pProp) {
         Attr = pAttr;
         Prop = pProp;
      }

      public string Set { 
         get {return Attr.TableStyle;} 
      }// iSet
   }
}
