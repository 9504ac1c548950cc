/*
 * Generates, at run time, one class per table type that implements SqlFill and copies property
 * values between a table object and an object array. The static constructor looks up the six
 * SqlFill methods by name and creates one in-memory dynamic assembly and module to hold every
 * generated type. The indexer on the shared Value instance returns a cached fill for the table's
 * Type, building it on first use. Each generated method reads or writes the columns in the order
 * of the column array it was built from, so array index i matches column i.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;

namespace tattva2.sql
{
    [ Serializable() ]
    class SqlFillBuilder
    {
        // Invariants.
        static AssemblyBuilder sAssemblyBldr = null;
        static ModuleBuilder sModuleBldr = null;
        static Type sTypeSqlFill = null;
        static MethodInfo smGetAllColumns = null;
        static MethodInfo smGetKeyColumns = null;
        static MethodInfo smGetNonKeyColumns = null;
        static MethodInfo smSetAllColumns = null;
        static MethodInfo smSetKeyColumns = null;
        static MethodInfo smSetNonKeyColumns = null;
        static SqlFillBuilder sValue = new SqlFillBuilder();
        
        /// <summary>
        /// Invariants.
        /// </summary>
        static SqlFillBuilder()
        {
            sTypeSqlFill = typeof( SqlFill );
            smGetAllColumns = sTypeSqlFill.GetMethod( "GetAllColumns" );
            smGetKeyColumns = sTypeSqlFill.GetMethod( "GetKeyColumns" );
            smGetNonKeyColumns = sTypeSqlFill.GetMethod( "GetNonKeyColumns" );
            smSetAllColumns = sTypeSqlFill.GetMethod( "SetAllColumns" );
            smSetKeyColumns = sTypeSqlFill.GetMethod( "SetKeyColumns" );
            smSetNonKeyColumns = sTypeSqlFill.GetMethod( "SetNonKeyColumns" );
            
            AssemblyName assmName = new AssemblyName( "AssemblySqlFill" );
            // AssemblyBuilderAccess.Run keeps the assembly in memory only; it cannot be saved, and
            // it is not collected while the application domain lives.
            sAssemblyBldr = Thread.GetDomain().DefineDynamicAssembly( assmName, AssemblyBuilderAccess.Run );
            sModuleBldr = sAssemblyBldr.DefineDynamicModule( "ModuleSqlFill" );
        }

        public static SqlFillBuilder Value
        {
            get
            {
                return sValue;
            }
        }

        /// <summary>
        /// All the type extenders for quickly Filling.
        /// </summary>
        private Dictionary<Type, SqlFill> mDicSqlFills = new Dictionary<Type, SqlFill>();

        public SqlFillBuilder()
        {
        }

        public SqlFill this[ iTable pTable ]
        {
            get
            {
                SqlFill retVal = null;
                // One lock for the lookup and the build, so threads sharing the builder neither
                // corrupt the dictionary nor define one type twice.
                lock ( mDicSqlFills )
                {
                    // The cache key is the table's Type, so two iTable objects describing the same
                    // class share one fill, built from whichever was asked for first.
                    if ( !mDicSqlFills.TryGetValue( pTable.Type, out retVal ) )
                    {
                        retVal = CreateNewSqlFill( pTable );
                        mDicSqlFills[ pTable.Type ] = retVal;
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Create a new typed fill for the table.
        /// </summary>
        /// <param name="pTable"></param>
        private SqlFill CreateNewSqlFill( iTable pTable )
        {
            // The generated type name is "SqlFill" followed by the full name of the table type, so
            // two table classes of the same name get their own fill types.
            TypeBuilder bldrSqlFill = sModuleBldr.DefineType( "SqlFill" + pTable.Type.FullName, TypeAttributes.Public );
            bldrSqlFill.AddInterfaceImplementation( sTypeSqlFill );

            MethodAttributes methodAttrs = 
                MethodAttributes.Public | MethodAttributes.Virtual;
            Type returnType = typeof( void );
            // Each generated method has the signature (object, object[]) returning void.
            Type[] methodParams = new Type [ 2 ] { typeof( object ), typeof( object[] ) };

            // All, key and non-key variants are built for both directions; the key getter is what
            // Integrity uses to extract primary key values for matching rows.
            BuildColumnsGetMethod( pTable, pTable.TableColumns.ToArray(), bldrSqlFill, smGetAllColumns, methodAttrs, returnType, methodParams );
            BuildColumnsGetMethod( pTable, pTable.TableColumns.PrimaryKey, bldrSqlFill, smGetKeyColumns, methodAttrs, returnType, methodParams );
            BuildColumnsGetMethod( pTable, pTable.TableColumns.NonKeyColumns, bldrSqlFill, smGetNonKeyColumns, methodAttrs, returnType, methodParams );
            BuildColumnsSetMethod( pTable, pTable.TableColumns.ToArray(), bldrSqlFill, smSetAllColumns, methodAttrs, returnType, methodParams );
            BuildColumnsSetMethod( pTable, pTable.TableColumns.PrimaryKey, bldrSqlFill, smSetKeyColumns, methodAttrs, returnType, methodParams );
            BuildColumnsSetMethod( pTable, pTable.TableColumns.NonKeyColumns, bldrSqlFill, smSetNonKeyColumns, methodAttrs, returnType, methodParams );
            
            // CreateType finalises the type, after which a single instance is created and cached;
            // the generated type defines no fields, so the instance holds no state.
            Type retType = bldrSqlFill.CreateType();
            return (SqlFill)Activator.CreateInstance( retType );
        }


        private void BuildColumnsSetMethod( 
            iTable pTable, iColumn[] pColumns, TypeBuilder bldrSqlFill, MethodInfo pBaseMethod, MethodAttributes pMethodAttrs, Type pReturnType, Type[] pMethodParams )
        {
            MethodBuilder bldrMeth = bldrSqlFill.DefineMethod( pBaseMethod.Name, pMethodAttrs, pReturnType, pMethodParams );
            ILGenerator iLGen = bldrMeth.GetILGenerator();
            // Declaring this local reserves slot 0, which the Stloc_0 and Ldloc_0 opcodes use to
            // hold the target cast to the table type; an object of another type makes Castclass
            // throw InvalidCastException.
            LocalBuilder cast = iLGen.DeclareLocal( pTable.Type );

            iLGen.Emit( OpCodes.Nop );
            iLGen.Emit( OpCodes.Ldarg_1 );
            iLGen.Emit( OpCodes.Castclass, pTable.Type );
            iLGen.Emit( OpCodes.Stloc_0 );

            int lc = pColumns.Length;
            for ( int i = 0; i < lc; i++ )
            {
                PropertyInfo tPropInfo = pColumns[ i ].PropertyInfo;
                Type tT = tPropInfo.PropertyType;

                // Source.
                iLGen.Emit( OpCodes.Ldloc_0 );

                // Value to assign.
                iLGen.Emit( OpCodes.Ldarg_2 );
                // Loads pValues[i]; the array must hold at least as many elements as there are
                // columns. A value-type property needs a boxed value of that type, and a null
                // element for it makes Unbox_Any throw, while reference-type properties accept
                // null.
                iLGen.Emit( OpCodes.Ldc_I4, i );
                iLGen.Emit( OpCodes.Ldelem_Ref );
                if ( tT.IsValueType )
                {
                    iLGen.Emit( OpCodes.Unbox_Any, tT );
                }
                else
                {
                    iLGen.Emit( OpCodes.Castclass, tT );
                }
                 
                // The setter is called on the local with the converted value, leaving the stack
                // empty for the next column.
                iLGen.Emit( OpCodes.Callvirt, tPropInfo.GetSetMethod() );    // Set the value.
                iLGen.Emit( OpCodes.Nop );
            }

            iLGen.Emit( OpCodes.Ret );

            // DefineMethodOverride binds this method to the SqlFill interface method of the same
            // name.
            bldrSqlFill.DefineMethodOverride( bldrMeth, pBaseMethod );
        }

        private void BuildColumnsGetMethod( 
            iTable pTable, iColumn[] pColumns, TypeBuilder bldrSqlFill, MethodInfo pBaseMethod, MethodAttributes pMethodAttrs, Type pReturnType, Type[] pMethodParams )
        {
            MethodBuilder bldrMeth = bldrSqlFill.DefineMethod( pBaseMethod.Name, pMethodAttrs, pReturnType, pMethodParams );
            ILGenerator iLGen = bldrMeth.GetILGenerator();
            LocalBuilder cast = iLGen.DeclareLocal( pTable.Type );

            iLGen.Emit( OpCodes.Nop );
            iLGen.Emit( OpCodes.Ldarg_1 );
            iLGen.Emit( OpCodes.Castclass, pTable.Type );
            iLGen.Emit( OpCodes.Stloc_0 );

            int lc = pColumns.Length;
            for ( int i = 0; i < lc; i++ )
            {
                PropertyInfo tPropInfo = pColumns[ i ].PropertyInfo;
                
                // Destination
                iLGen.Emit( OpCodes.Ldarg_2 );      // [ arr ]
                iLGen.Emit( OpCodes.Ldc_I4, i );    // [ arr, i ]
                
                // Source.
                iLGen.Emit( OpCodes.Ldloc_0 );      // [ arr, i, obj ]
                // For column 2 the generated code amounts to arr[2] = (object)target.Prop using
                // column 2's property getter; an array shorter than the column count makes
                // Stelem_Ref throw IndexOutOfRangeException.
                iLGen.Emit( OpCodes.Callvirt, tPropInfo.GetGetMethod() );   // [ arr, i, val ]
                Type lTVal = tPropInfo.PropertyType;
                if ( lTVal.IsValueType )
                {
                    iLGen.Emit( OpCodes.Box, lTVal );   // [ arr, i, box ]
                }
                iLGen.Emit( OpCodes.Stelem_Ref );       // arr[ i ] = val
            }

            iLGen.Emit( OpCodes.Ret );
            
            bldrSqlFill.DefineMethodOverride( bldrMeth, pBaseMethod );
        }
    }
}
