using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;

namespace tattva2.decorator {
    public class DecoratorRepository {
        /// <summary>
        /// Returns an object of the emitted type, which implements D around pChild.
        /// </summary>
        public static D Create<D, M>(D pChild, M pDecoMethods) where D : class where M : class {
            return new CreateDecorator<D, M>(pChild, pDecoMethods).Decorator;
        }
    }

    /// <summary>
    /// Builds a runtime type that implements interface D around pChild, using the PreCall and
    /// PostCall methods found on M.
    /// </summary>
    internal class CreateDecorator<D,M> where D : class where M : class {
        /// <summary>
        /// Runs once per closed D,M pair, so each pair gets its own dynamic assembly and module.
        /// Run access keeps them in memory only.
        /// </summary>
        static CreateDecorator() {
            AssemblyName lName = new AssemblyName("AssemblyDecorators");
            sAssemblyBldr = Thread.GetDomain().DefineDynamicAssembly(lName, AssemblyBuilderAccess.Run);
            sModuleBldr = sAssemblyBldr.DefineDynamicModule("ModuleDecorators");
        }

        public CreateDecorator(D pChild, M pDecoMethods) {
            mChild = pChild;
            mDecoMethodsInstance = pDecoMethods;
            Init();
            // The type name is fixed per pair, so the type is built once and kept for later calls;
            // the lock keeps two threads from defining it twice.
            lock (sModuleBldr) {
                if (sDecoratorType == null)
                    sDecoratorType = CreateDecoratorType();
            }
        }

        /// <summary>
        /// A new instance of the emitted type, holding the child and the hooks object.
        /// </summary>
        public D Decorator {
            get { return (D)Activator.CreateInstance(sDecoratorType, mChild, mDecoMethodsInstance); }
        }

        // ---- Locals ---------------------------------------
        private D mChild = null;
        private Type mTypeOfD = typeof(D);
        private FieldBuilder mChildFld = null;
        private FieldBuilder mDecoFld = null;
        private M mDecoMethodsInstance = null;
        private Type mTypeOfM = typeof(M);
        private MethodInfo mPreMethod = null;
        private MethodInfo mPostMethod = null;

        static private AssemblyBuilder sAssemblyBldr = null;
        static private ModuleBuilder sModuleBldr = null;
        static private Type sDecoratorType = null;

        /// <summary>
        /// D must be an interface. Only public methods of M count, the attribute type must match
        /// exactly, and the method must return void. The first match for each role wins, and at
        /// least one role must be found.
        /// </summary>
        private void Init() {
            if (!mTypeOfD.IsInterface)
                throw new DecoratorException(DecoratorErrorCode.NotAnInterface);

            // Check the decoMethod methods
            Type lTypePreCallAttr = typeof(PreCallAttribute);
            Type lTypePostCallAttr = typeof(PostCallAttribute);
            foreach (MethodInfo lMethod in mTypeOfM.GetMethods()) {
                TattvaAttribute[] lAttributes =
                    (TattvaAttribute[])lMethod.GetCustomAttributes(typeof(TattvaAttribute), true);

                foreach (Attribute lAttr in lAttributes) {              // NOTE: ASSERT 1
                    if (mPreMethod == null && lTypePreCallAttr.Equals(lAttr.GetType()) &&
                        lMethod.ReturnType.Equals(typeof(void))) {
                        mPreMethod = lMethod;
                    } else 
                        if (mPostMethod == null && lTypePostCallAttr.Equals(lAttr.GetType()) &&
                            lMethod.ReturnType.Equals(typeof(void)))
                            mPostMethod = lMethod;
                        else {
                            // Invalid method ... not important
                        }
                }
            }

            // ASSERT 1: if (mPreMethod != null) then it is an pre call method
            // ASSERT 2: if (mPostMethod != null) then it is an post call method
            if (mPreMethod == null && mPostMethod == null)
                throw new DecoratorException(DecoratorErrorCode.NoPreOrPostMethod);
        }

        private Type CreateDecoratorType() {

            // D named IOrder and M named Hooks give the type name "IOrder_Hooks".
            TypeBuilder lTypeBldr = sModuleBldr.DefineType(mTypeOfD.Name + "_" + mTypeOfM.Name, TypeAttributes.AutoClass);

            lTypeBldr.AddInterfaceImplementation(mTypeOfD);

            CreateConstructor(lTypeBldr);
            foreach (MethodInfo lMethod in mTypeOfD.GetMethods()) {
                CreateDecoratorMethod(lTypeBldr, lMethod);
            }
            return lTypeBldr.CreateType();
        }

        private void CreateConstructor(TypeBuilder lTypeBldr) {
            mChildFld = lTypeBldr.DefineField("m" + mTypeOfD.Name, mTypeOfD,
                FieldAttributes.Private);
            mDecoFld = lTypeBldr.DefineField("m" + mTypeOfM.Name, mTypeOfM,
                FieldAttributes.Private);

            // A public constructor that takes the child and the hooks object.
            ConstructorBuilder lConBldr = lTypeBldr.DefineConstructor(
                MethodAttributes.Public | MethodAttributes.HideBySig |
                MethodAttributes.SpecialName | MethodAttributes.RTSpecialName,
                CallingConventions.Standard, new Type[] { mTypeOfD, mTypeOfM });

            ILGenerator lConCode = lConBldr.GetILGenerator();
            lConCode.Emit(OpCodes.Ldarg_0);
            lConCode.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
            lConCode.Emit(OpCodes.Ldarg_0);
            lConCode.Emit(OpCodes.Ldarg_1);
            lConCode.Emit(OpCodes.Stfld, mChildFld);
            lConCode.Emit(OpCodes.Ldarg_0);
            lConCode.Emit(OpCodes.Ldarg_2);
            lConCode.Emit(OpCodes.Stfld, mDecoFld);
            lConCode.Emit(OpCodes.Ret);
        }

        private void CreateDecoratorMethod(TypeBuilder lTypeBldr, MethodInfo lMethod) {
            // Public as above. Virtual with Final lets the method implement the interface member
            // without being overridable.
            MethodBuilder lDecoMthd = lTypeBldr.DefineMethod(lMethod.Name,
                MethodAttributes.Public | MethodAttributes.Final |
                        MethodAttributes.Virtual | MethodAttributes.HideBySig |
                MethodAttributes.NewSlot,
                lMethod.ReturnType, GetParameterTypes(lMethod.GetParameters()));

            ILGenerator lMthdCode = lDecoMthd.GetILGenerator();
            bool lHasNoReturnType = lMethod.ReturnType.Equals(typeof(void));
            LocalBuilder lLocalVar = null;

            if (!lHasNoReturnType) {
                lLocalVar = lMthdCode.DeclareLocal(lMethod.ReturnType);
            }

            // Call before method
            HelperMethodCall(lMethod, lDecoMthd, lMthdCode, mPreMethod);

            // Call the child's method with all the arguments, keeping its result
            lMthdCode.Emit(OpCodes.Ldarg_0);
            lMthdCode.Emit(OpCodes.Ldfld, mChildFld);
            for (short lArgPos = 1; lArgPos <= lMethod.GetParameters().Length; lArgPos++)
                lMthdCode.Emit(OpCodes.Ldarg, lArgPos);
            lMthdCode.Emit(OpCodes.Callvirt, lMethod);
            if (!lHasNoReturnType)
                lMthdCode.Emit(OpCodes.Stloc, lLocalVar);

            // Call after method
            HelperMethodCall(lMethod, lDecoMthd, lMthdCode, mPostMethod);

            if (!lHasNoReturnType)
                lMthdCode.Emit(OpCodes.Ldloc, lLocalVar);
            lMthdCode.Emit(OpCodes.Ret);

            lTypeBldr.DefineMethodOverride(lDecoMthd, lMethod);
        }

        private void HelperMethodCall(MethodInfo pParentMethod, MethodBuilder pCurrMthd,
            ILGenerator pCurrMthdCode, MethodInfo pHelperMethod) {
            if (pHelperMethod != null) {
                // Instance helpers are called on the hooks object held by the emitted type.
                if (!pHelperMethod.IsStatic) {
                    pCurrMthdCode.Emit(OpCodes.Ldarg_0);
                    pCurrMthdCode.Emit(OpCodes.Ldfld, mDecoFld);
                }
                #region build parameter list
                // Each helper parameter receives the first wrapped-method parameter whose type is
                // assignable to it, or null when none matches (a value type gets its default).
                foreach (var lArg in pHelperMethod.GetParameters()) {
                    Type lTypeDemanded = lArg.ParameterType;
                    bool lArgFound = false;
                    // Argument 0 is this, so the wrapped method's parameters start at 1.
                    short lArgPos = 1;
                    foreach (var lSrc in pParentMethod.GetParameters()) {
                        if (lTypeDemanded.IsAssignableFrom(lSrc.ParameterType)) {
                            lArgFound = true;
                            pCurrMthdCode.Emit(OpCodes.Ldarg, lArgPos);
                            // A value type passed to an object parameter is boxed.
                            if (lSrc.ParameterType.IsValueType && !lTypeDemanded.IsValueType)
                                pCurrMthdCode.Emit(OpCodes.Box, lSrc.ParameterType);
                            break;
                        }
                        lArgPos++;
                    }

                    if (!lArgFound && lTypeDemanded.IsValueType)
                        pCurrMthdCode.Emit(OpCodes.Ldloc, pCurrMthdCode.DeclareLocal(lTypeDemanded));
                    else if (!lArgFound)
                        pCurrMthdCode.Emit(OpCodes.Ldnull);
                }
                #endregion build parameter list
                pCurrMthdCode.Emit(pHelperMethod.IsStatic ? OpCodes.Call : OpCodes.Callvirt, pHelperMethod);
            }
        }

        /// <summary>
        /// Returns the parameter types in declaration order, as DefineMethod takes them.
        /// </summary>
        private Type[] GetParameterTypes(ParameterInfo[] parameterInfo) {
            Type[] lResult = new Type[parameterInfo.Length];
            for (int lIdx = 0; lIdx < lResult.Length; lIdx++)
                lResult[lIdx] = parameterInfo[lIdx].ParameterType;
            return lResult;
        }
    }
}
