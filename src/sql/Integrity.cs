/*
 * Brings a database's tables and columns in line with the table classes of a schema type T. The
 * constructor reads the database's TABLES and COLUMNS rows once into mDbTables. TotalIntegrity
 * then walks each property of the schema type, resolves it to a table, and either syncs an
 * existing table's columns or creates a missing table. Both paths then reconcile rows against the
 * table's MasterData and MasterByKey sets by primary key, deleting and inserting rows, and
 * updating them for MasterData. Each step is announced to an IntegrityEvents object, whose Before
 * events can cancel table creation or initial data loading.
 */
using System;
using System.Collections.Generic;

using tattva2.logging;



namespace tattva2.sql
{
    [ Serializable() ]
    class Integrity<T> : iIntegrity<T>
    {
        /// <summary>
        /// Executor to work with.
        /// </summary>
        private iExecutor exe = null;

        /// <summary>
        /// Database 
        /// </summary>
        private HashedCollection<string, TABLES> mDbTables = new HashedCollection<string, TABLES>();

        /// <summary>
        /// Schema being checked.
        /// </summary>
        private iSchema mSchema = null;

        /// <summary>
        /// Callback events free.
        /// </summary>
        private IntegrityEvents mEvents = null;

        /// <summary>
        /// The database snapshot is taken here, so tables or columns changed after construction are
        /// not seen by TotalIntegrity. A null pEvents is replaced by a default IntegrityEvents.
        /// </summary>
        public Integrity( iExecutor pExe, IntegrityEvents pEvents )
        {
            exe = pExe;
            mEvents = ( pEvents == null ? new IntegrityEvents() : pEvents );
            mSchema = exe.SchemaMgr.Schema<T>();
            GatherDbData();
        }

        protected virtual void GatherDbData()
        {
            TABLES[] lTAry = GatherDbDataType< TABLES >();
            COLUMNS[] lCAry = GatherDbDataType< COLUMNS >();

            // Tables must be loaded and given their column collection by InitForIntegrity before
            // the column loop, because Columns stays null until then. Keys are table names alone,
            // so two rows with the same table name in different schemas leave only the later one.
            foreach ( TABLES lT in lTAry )
            {
                mDbTables[ lT.TableName ] = lT;
                lT.InitForIntegrity();
            }

            foreach ( COLUMNS lC in lCAry )
            {
                TABLES lTObj = mDbTables[ lC.TableName ];
                lTObj.Columns[ lC.ColumnName ] = lC;
            }
        }

        protected virtual X[] GatherDbDataType<X>() where X : new()
        { 
            iTable lTable = exe.TableMgr.Table<X>();
            iSelect select = exe.RowMgr.Selector<X>();
            // Adds an IsNull condition on the TABLE_SCHEMA column of X's table to the WHERE before
            // the rows are read into an array of X.
            select.Where.Add( new IsNull( lTable.TableColumns[ "TABLE_SCHEMA" ] ) );
            return exe.RowMgr.Select<X>( select );
        }

        public virtual void TotalIntegrity()
        {
            mEvents.DoBeginEvent( exe, mSchema, null, null );
            // Every public property of the schema type is tried as a table. A SqlException with
            // code NotTable means the property's type is not a table, and that property is
            // skipped. Any other SqlException is wrapped in a TattvaException and ends the walk
            // without DoEndEvent.
            foreach ( System.Reflection.PropertyInfo lMem in mSchema.Type.GetProperties() )
            {
                try
                {
                    iTable lObjTable = exe.TableMgr.Table( lMem.PropertyType );
                    TableIntegrity( mDbTables, lObjTable );
                }
                catch ( SqlException se )
                {
                    if ( se.SqlErrorCode != SqlErrorCode.NotTable )
                    {
                        throw new TattvaException( TattvaErrCode.Rethrow, "Rethrow", se );
                    }
                }
            }
            mEvents.DoEndEvent( exe, mSchema, null, null );
        }

        protected virtual void TableIntegrity( HashedCollection<string, TABLES> pDbTables, iTable pObjTable )
        {
            TABLES lDbTab = null;
            // An existing table is matched by pObjTable.Name against the database table name.
            if ( pDbTables.TryGetValue( pObjTable.Name, out lDbTab ) )
            {
                ColumnIntegrity( lDbTab, pObjTable );
                MasterDataIntegrity( pObjTable );
                MasterByKeyIntegrity( pObjTable );

            }
            else if ( !mEvents.DoTableCreateBefore( exe, mSchema, pObjTable, null ).Cancel )
            {
                // Reached only when the Before event did not cancel; a cancelled creation leaves
                // the table absent and skips initial and master data.
                exe.TableMgr.Create( pObjTable.Type );
                mEvents.DoTableCreateAfter( exe, mSchema, pObjTable, null );
                // InitialData is inserted only for a table created in this pass, never for one
                // that already existed.
                if ( pObjTable.InitialData != null )
                {
                    if ( !mEvents.DoInitialDataBefore( exe, mSchema, pObjTable, null ).Cancel )
                    {
                        exe.RowMgr.InsertObjects( pObjTable.InitialData );
                        mEvents.DoInitialDataAfter( exe, mSchema, pObjTable, null );
                    }
                }

                MasterDataIntegrity( pObjTable );
                MasterByKeyIntegrity( pObjTable );
            }
        }

        protected virtual void MasterDataIntegrity( iTable pObjTable )
        {
            if ( pObjTable.MasterData != null )
            {
                SqlFill fill = tattva2.sql.SqlFillBuilder.Value[ pObjTable ];

                // Reads every current row and computes each row's primary key values into an
                // object array of PrimaryKey.Length entries, then does the same for the MasterData
                // objects.
                System.Array selArray = exe.RowMgr.Select( pObjTable.Type );
                System.Collections.ArrayList SelectData = new System.Collections.ArrayList( selArray );
                System.Array selKeys = Array.CreateInstance( typeof( object[] ), selArray.Length );
                int componentLen = pObjTable.TableColumns.PrimaryKey.Length;
                
                for ( int i = 0; i < selArray.Length; i++ )
                {
                    object[] Keys = new object[ componentLen ];
                    fill.GetKeyColumns( selArray.GetValue( i ), Keys );
                    selKeys.SetValue( Keys, i );
                }

                System.Array objArray = pObjTable.MasterData;
                System.Collections.ArrayList ObjectData = new System.Collections.ArrayList( objArray );
                System.Array objKeys = Array.CreateInstance( typeof( object[] ), objArray.Length );
                for ( int i = 0; i < objArray.Length; i++ )
                {
                    object[] Keys = new object[ componentLen ];
                    fill.GetKeyColumns( objArray.GetValue( i ), Keys );
                    objKeys.SetValue( Keys, i );
                }

                // Compares every master object with every database row by key. Each match is
                // struck from both remaining lists, and if AreEqual says the contents differ, the
                // row is updated to the master object. Example: database keys 1 and 2 with master
                // keys 2 and 3 give one comparison on key 2, a delete of key 1 and an insert of
                // key 3.
                int currObjData = 0;
                while ( currObjData < objArray.Length )
                {
                    int currSelData = 0;
                    while ( currSelData < selArray.Length )
                    {
                        object currSelObj = selArray.GetValue( currSelData );
                        object[] currSelKeys = (object[])selKeys.GetValue( currSelData );                    
                        object currObjObj = objArray.GetValue( currObjData );
                        object[] currObjKeys = (object[])objKeys.GetValue( currObjData );

                        if ( Utils.ArrayEquality( currObjKeys, currSelKeys ) )
                        {
                            SelectData.Remove( currSelObj );
                            ObjectData.Remove( currObjObj );
                            if ( !pObjTable.AreEqual( currSelObj, currObjObj ) )
                            {
                                exe.RowMgr.Update( currSelObj, currObjObj );
                            }
                        }

                        currSelData++;                            
                    }
                    currObjData++;
                }

                // What is left in SelectData exists only in the database and is deleted; what is
                // left in ObjectData exists only in MasterData and is inserted.
                exe.RowMgr.DeleteObjects( SelectData.ToArray() );
                exe.RowMgr.InsertObjects( ObjectData.ToArray() );                              
            }
        }

        /// <summary>
        /// Works like MasterDataIntegrity but only on key presence: a row whose key matches a
        /// MasterByKey object is kept as it is, with no content comparison or update.
        /// </summary>
        protected virtual void MasterByKeyIntegrity( iTable pObjTable )
        {
            if ( pObjTable.MasterByKey != null )
            {
                SqlFill fill = tattva2.sql.SqlFillBuilder.Value[ pObjTable ];

                System.Array selArray = exe.RowMgr.Select( pObjTable.Type );
                System.Collections.ArrayList SelectData = new System.Collections.ArrayList( selArray );
                System.Array selKeys = Array.CreateInstance( typeof( object[] ), selArray.Length );
                for ( int i = 0; i < selArray.Length; i++ )
                {
                    object[] Keys = new object[ pObjTable.TableColumns.PrimaryKey.Length ];
                    fill.GetKeyColumns( selArray.GetValue( i ), Keys );
                    selKeys.SetValue( Keys, i );
                }

                System.Array objArray = pObjTable.MasterByKey;
                System.Collections.ArrayList ObjectData = new System.Collections.ArrayList( objArray );
                System.Array objKeys = Array.CreateInstance( typeof( object[] ), objArray.Length );
                for ( int i = 0; i < objArray.Length; i++ )
                {
                    object[] Keys = new object[ pObjTable.TableColumns.PrimaryKey.Length ];
                    fill.GetKeyColumns( objArray.GetValue( i ), Keys );
                    objKeys.SetValue( Keys, i );
                }

                int currObjData = 0;
                while ( currObjData < objArray.Length )
                {
                    int currSelData = 0;
                    while ( currSelData < selArray.Length )
                    {
                        object currSelObj = selArray.GetValue( currSelData );
                        object[] currSelKeys = (object[])selKeys.GetValue( currSelData );
                        object currObjObj = objArray.GetValue( currObjData );
                        object[ ] currObjKeys = (object[])objKeys.GetValue( currObjData );

                        if ( Utils.ArrayEquality( currObjKeys, currSelKeys ) )
                        {
                            SelectData.Remove( currSelObj );
                            ObjectData.Remove( currObjObj );
                        }

                        currSelData++;
                    }
                    currObjData++;
                }

                // Rows with keys absent from MasterByKey are deleted, and MasterByKey objects
                // without a database row are inserted.
                exe.RowMgr.DeleteObjects( SelectData.ToArray() );
                exe.RowMgr.InsertObjects( ObjectData.ToArray() );
            }
        }

        /// <summary>
        /// Matches columns by name only; the type, size and nullability of an existing column are
        /// not compared.
        /// </summary>
        protected virtual void ColumnIntegrity( TABLES pDbTable, iTable pObjTable )
        {
            HashedCollection<string, COLUMNS> lDbCols = new HashedCollection<string,COLUMNS>();
            foreach ( COLUMNS lColumn in pDbTable.Columns )
            {
                lDbCols[ lColumn.ColumnName ] = lColumn;
            }

            HashedCollection<string,iColumn> lObjCols = new HashedCollection<string,iColumn>();
            foreach ( iColumn lColumn in pObjTable.TableColumns )
            {
                lObjCols[ lColumn.Name ] = lColumn;
            }

            // Add things that are missing.
            foreach ( iColumn lColumn in lObjCols.ToArray() )
            {
                // The loop runs over a copy from ToArray, so removing entries from lObjCols inside
                // it does not disturb the enumeration. A name found in both sets is removed from
                // lDbCols, leaving only database-only columns there.
                COLUMNS lDbColumn = null;
                if ( !lDbCols.TryGetValue( lColumn.Name, out lDbColumn ) )
                {
                    exe.ColMgr.AlterAdd( lColumn );
                }
                else 
                {
                    lDbCols.Remove( lColumn.Name );
                }

                lObjCols.Remove( lColumn.Name );
            }

            // Drop things that are not.
            foreach ( COLUMNS lDColumn in lDbCols )
            {
                // Each remaining database column has no counterpart in the table class and is
                // dropped.
                exe.ColMgr.AlterDrop( pObjTable, lDColumn.ColumnName );
            }
        }        
    }
}
