using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;

namespace tattva2.copy
{
	#region Compile-time Attributes

	/// <summary>
	/// Marks a newer type N as copyable from one older type; GetCopyType builds a copier only when
	/// this type matches O exactly.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited = false)]
	public class CopyAttribute : TattvaAttribute
	{
		private Type mPrevType = null;

		public CopyAttribute(Type pPrevType)
		{
			mPrevType = pPrevType;
		}

		public Type OldType
		{
			get { return mPrevType; }
		}
	}

	/// <summary>
	/// Names the property on the old type to read from when it differs from this property's name; a
	/// name without content per UtilsString.StringHasContent falls back to the property's own name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
	public class CopyValueAttribute : TattvaAttribute
	{
		private string mPrevProp = null;
		
		public CopyValueAttribute(string pPrevProp)
		{
			mPrevProp = pPrevProp;
		}

        public string OldPropName
        {
            get { return mPrevProp; }
        }
	}

	/// <summary>
	/// Excludes a property of N from the generated copy; CreateMethod only scans properties, so on
	/// a field it has no effect.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
	public class CopyIgnoreAttribute : TattvaAttribute
	{
		public CopyIgnoreAttribute()
		{
		}
	}
	#endregion

	#region Copier types

	/// <summary>
	/// Called by a copier with the source and the new object once every property is copied.
	/// </summary>
	public delegate void CopyCallback<O, N>(O pOld, N pNew);

	/// <summary>
	/// Implemented by the copier that CopyBuilder emits from O to N.
	/// </summary>
	public interface ICopyType<O, N>
	{
		N Copy(O pOld, CopyCallback<O, N> pCallback);
	}

	#endregion

	#region CopyBuilder

	/// <summary>
	/// Singleton that emits one copier type per target type N into a single dynamic module and
	/// caches its instance.
	/// </summary>
	public class CopyBuilder
	{
        /// <summary>
        /// Keyed by ICopyType&lt;O, N&gt;, so another old type X never finds the copier from O.
        /// </summary>
        private Dictionary<Type, object> dicCopys = new Dictionary<Type, object>();

		private static CopyBuilder sValue = new CopyBuilder();

		private static AssemblyBuilder sAssemblyBldr = null;
		private static ModuleBuilder sModuleBldr = null;

		/// <summary>
		/// One Run-only dynamic assembly and module hold every emitted copier for the life of the
		/// application domain.
		/// </summary>
		static CopyBuilder()
		{
			var asmCopyName = new AssemblyName("AssemblyCopy");
			sAssemblyBldr = Thread.GetDomain().DefineDynamicAssembly(asmCopyName, AssemblyBuilderAccess.Run);
			sModuleBldr = sAssemblyBldr.DefineDynamicModule("ModuleCopy");
		}

		private CopyBuilder()
		{
		}

		public static CopyBuilder Value
		{
			get { return sValue; }
		}

		/// <summary>
		/// Returns the cached or newly built copier from O to N, or null when N lacks CopyAttribute
		/// or names another old type. A null result is not cached, so the attribute is read again
		/// on every such call.
		/// </summary>
		public ICopyType<O, N> GetCopyType<O, N>()
            where N : new()
		{
			Type ltype = typeof(N);

			object lCopy = null;

			// One lock for the lookup and the build, so threads sharing the builder neither corrupt
			// the dictionary nor define one copier type twice.
			lock (dicCopys)
			{
				if (!dicCopys.TryGetValue(typeof(ICopyType<O, N>), out lCopy))
				{
					CopyAttribute latr = (CopyAttribute) Attribute.GetCustomAttribute(ltype, typeof(CopyAttribute));

					if (latr != null)
					{
                        // Exact type match only; a base or derived class of the named old type gets
                        // no copier.
                        if (latr.OldType.Equals(typeof(O)))
						{
							lCopy = BuildNewMigrType<O, N>();
                            dicCopys[typeof(ICopyType<O, N>)] = lCopy;
						}
					}
				}
			}

			return (ICopyType<O, N>) lCopy;
		}

		private ICopyType<O, N> BuildNewMigrType<O, N>()
            where N : new()
		{
			Type ltypeMigr = typeof(ICopyType<O, N>);
			Type ltype = typeof(N);

			// NotPublic, because the copier is only reached through the ICopyType interface it
			// implements; named after N's full name, so versions of one class in other namespaces
			// each get their own.
			TypeBuilder ltypeMigrBldr = sModuleBldr.DefineType("ICopy_" + ltype.FullName, TypeAttributes.NotPublic);

			ltypeMigrBldr.AddInterfaceImplementation(ltypeMigr);

			CreateMethod<O, N>(ltypeMigr, ltypeMigrBldr);

			// CreateType must come after all IL is emitted; Activator then uses the default
			// parameterless constructor TypeBuilder supplies.
			Type lutypeMigr = ltypeMigrBldr.CreateType();

			return (ICopyType<O, N>) Activator.CreateInstance(lutypeMigr);

		}


		/// <summary>
		/// Emits Copy(O source, CopyCallback&lt;O, N&gt; callback): it creates an N, copies values
		/// between matching properties, runs the callback if one is given, and returns the N.
		/// </summary>
		private void CreateMethod<O, N>(Type pParent, TypeBuilder pMigrTypeBldr)
		{
            Type lO = typeof(O);
            Type lN = typeof(N);
			
            List<PropertyInfo> lNs = new List<PropertyInfo>();
            Dictionary<String, PropertyInfo> lOs = new Dictionary<string, PropertyInfo>();

            // Public properties with a getter; a later property with the same name replaces an
            // earlier one in the dictionary.
            foreach (PropertyInfo lProp in lO.GetProperties())
			{
                if (lProp.GetGetMethod() != null)
                {
                    lOs[lProp.Name] = lProp;
                }
			}

            foreach (PropertyInfo lProp in lN.GetProperties())
            {
                // Targets need a public setter and no CopyIgnore attribute.
                if (lProp.GetSetMethod() != null && Attribute.GetCustomAttribute(lProp, typeof(CopyIgnoreAttribute)) == null)
                {
                    lNs.Add(lProp);
                }
            }

			// MethodInfo for ICopyType<O, N> interface.
			MethodInfo lMethMigrParent = pParent.GetMethod("Copy");

			// MethodBuilder for ICopyType_<N> type.
            MethodBuilder lMethMigr = pMigrTypeBldr.DefineMethod(lMethMigrParent.Name, MethodAttributes.Public | MethodAttributes.Virtual, lN, new Type[] { lO, typeof(CopyCallback<O, N>) });
			ILGenerator lMethMigrILGen = lMethMigr.GetILGenerator();

			// Foreach string field, expands on UtilsString.CopyTruncate
			MethodInfo lUtilsStringCopy = typeof(UtilsString).GetMethod("CopyTruncate");

            // Save new Type instantiation for return
            LocalBuilder lResult = lMethMigrILGen.DeclareLocal(lN);

            // return = new N();
            lMethMigrILGen.Emit(OpCodes.Newobj, lN.GetConstructor(Type.EmptyTypes));
            // Local 0 holds the new N for the whole method; every Ldloc_0 below depends on it
            // being the only local.
            lMethMigrILGen.Emit(OpCodes.Stloc_0);

            // Copy each property from the previous type object to the next.
			foreach (PropertyInfo lNProp in lNs)
			{
                String lNPropName = lNProp.Name;

                CopyValueAttribute lCpyValAttr = (CopyValueAttribute) Attribute.GetCustomAttribute(lNProp, typeof(CopyValueAttribute));

                // Check the CopyValue attribute on the new property for a custom old property name
                if (lCpyValAttr != null)
                {
                    if (UtilsString.StringHasContent(lCpyValAttr.OldPropName))
                    {
                        lNPropName = lCpyValAttr.OldPropName;
                    }
                }

                // If source does not have this property at all, don't attempt copy
                PropertyInfo lOProp = null;
                // A target with no source property of that name, or with a differing property
                // type, keeps the value N's constructor gave it; no conversion is attempted.
                if (lOs.TryGetValue(lNPropName, out lOProp))
                {
                    // Copy between matching property types
					if (lNProp.PropertyType.Equals(lOProp.PropertyType))
					{
                        // Load the LocalBuilder, load the source object, and load the value with GetValue, 
                        lMethMigrILGen.Emit(OpCodes.Ldloc_0);
                        // Argument 0 is the copier itself, argument 1 the source O, argument 2 the
                        // callback.
                        lMethMigrILGen.Emit(OpCodes.Ldarg_1);
                        lMethMigrILGen.Emit(OpCodes.Callvirt, lOProp.GetGetMethod());

                        // Do special string truncation if necessary
                        if (typeof(String).Equals(lNProp.PropertyType))
						{
                            // A positive DataAttribute.Length on the target passes the value
                            // through UtilsString.CopyTruncate(value, length); zero or no
                            // attribute copies the string as is.
                            DataAttribute lStrAtt = (DataAttribute)Attribute.GetCustomAttribute(lNProp, typeof(DataAttribute));
                            if (lStrAtt != null && lStrAtt.Length > 0)
                            {
                                lMethMigrILGen.Emit(OpCodes.Ldc_I4, lStrAtt.Length);
                                lMethMigrILGen.Emit(OpCodes.Call, lUtilsStringCopy);
                            }
                        }

                        // Call the setter on the new object
                        lMethMigrILGen.Emit(OpCodes.Callvirt, lNProp.GetSetMethod());
					}
				}
			}

            // If a callback was given, perform it with the source and the new object
            lMethMigrILGen.Emit(OpCodes.Ldarg_2);
            Label lblMigrAction = lMethMigrILGen.DefineLabel();
            // A null callback jumps straight to the return; otherwise the callback sees the source
            // and the fully copied N.
            lMethMigrILGen.Emit(OpCodes.Brfalse_S, lblMigrAction);

            lMethMigrILGen.Emit(OpCodes.Ldarg_2);
            lMethMigrILGen.Emit(OpCodes.Ldarg_1);
            lMethMigrILGen.Emit(OpCodes.Ldloc_0);
            lMethMigrILGen.Emit(OpCodes.Callvirt, typeof(CopyCallback<O, N>).GetMethod("Invoke"));

            // Return the newly migrated object
            lMethMigrILGen.MarkLabel(lblMigrAction);
            lMethMigrILGen.Emit(OpCodes.Ldloc_0);
            lMethMigrILGen.Emit(OpCodes.Ret);

			// Bind the method implementation to the interface method.
			pMigrTypeBldr.DefineMethodOverride(lMethMigr, lMethMigrParent);
		}
	}

	#endregion

}
