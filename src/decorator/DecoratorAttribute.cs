/*
 * Marker attributes for a hooks class: CreateDecorator picks a void method with PreCall to run
 * before each wrapped interface call and a void method with PostCall to run after it. It matches
 * the exact attribute type, and each attribute is allowed once per method.
 */
using System;
using tattva2;

namespace tattva2.decorator {
    // ---- Mark calls before is invoked ----
    public abstract class DecoratorAttribute : TattvaAttribute {
        protected DecoratorAttribute() {
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
    public class PreCallAttribute : DecoratorAttribute {
        public PreCallAttribute() : base() {
        }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
    public class PostCallAttribute : DecoratorAttribute {
        public PostCallAttribute() : base() {
        }
    }
}
