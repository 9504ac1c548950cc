using System;

namespace tattva2.sql
{
	/// <summary>
	/// Schema Description
	/// </summary>
	[ Serializable() ]
	[ Table( typeof( InfoSchema ) ) ]
	public class SCHEMATA : IComparable<SCHEMATA>
	{
        /// <summary>
        /// Schema Name
        /// </summary>
	    private string mSchemaName;

        public SCHEMATA()
        {
        }
		
		/// <summary>
		/// Schema Name
		/// </summary>
		[ Column( Name = "SCHEMA_NAME" ) ]
		public String SchemaName
		{
			get
			{
				return mSchemaName;
			}
			set
			{
				mSchemaName = value;
			}
		}

        /// <summary>
        /// Compares the schema names.
        /// </summary>
        public int CompareTo( SCHEMATA other )
        {
            // Ordinal string comparison is not used; string.CompareTo is culture-sensitive. A null
            // SchemaName on this instance throws NullReferenceException.
            return mSchemaName.CompareTo( other.mSchemaName );
        }
    }

    /// <summary>
    /// Table Description
    /// </summary>
    [ Serializable() ]
    [ Table( typeof( InfoSchema ) ) ]
    public class TABLES: IComparable<TABLES>
    {
        /// <summary>
        /// Schema name.
        /// </summary>
        private string mTableSchema = string.Empty;

        /// <summary>
        /// Schema name.
        /// </summary>
        [ Column( Name = "TABLE_SCHEMA" ) ]
        [ Data( 64 ) ]
        public string TableSchema
        {
            get
            {
                return mTableSchema;
            }
            set
            {
                mTableSchema = value;
            }
        }

        /// <summary>
        /// Table name.
        /// </summary>
        private string mTableName = string.Empty;

        /// <summary>
        /// Table name.
        /// </summary>
        [ Column( Name = "TABLE_NAME" ) ]
        [ Data( 64 ) ]
        public string TableName
        {
            get
            {
                return mTableName;
            }
            set
            {
                mTableName = value;
            }
        }

        /// <summary>
        /// Compares the schema names.
        /// </summary>
        public int CompareTo( TABLES other )
        {
            // Orders by schema name first, then by table name.
            int ret = mTableSchema.CompareTo( other.mTableSchema );

            if ( ret == 0 )
            {
                ret = mTableName.CompareTo( other.mTableName );
            }

            return ret;
        }

        /// <summary>
        /// Create and Initialize the columns array.
        /// </summary>
        internal void InitForIntegrity()
        {
            // Columns stays null until this is called; Integrity calls it before attaching any
            // columns.
            mColumns = new HashedCollection<string, COLUMNS>();
        }

        /// <summary>
        /// The columns for the table.
        /// </summary>
        private HashedCollection<string, COLUMNS> mColumns = null;

        /// <summary>
        /// The columns for the table.
        /// </summary>
        internal HashedCollection<string,COLUMNS> Columns
        {
            get
            {
                return mColumns;
            }
        }
    }

    /// <summary>
    /// Column Description
    /// </summary>
    [ Serializable() ]
    [ Table( typeof( InfoSchema ) ) ]
    public class COLUMNS : IComparable
    {
        /// <summary>
        /// Various states of nullability.
        /// </summary>
        internal const string IS_NULLABLE_YES = "YES";     // Nullable
        internal const string IS_NULLABLE_NO = "NO";       // Not Null

        /// <summary>
        /// Schema name.
        /// </summary>
        private string mTableSchema = string.Empty;

        /// <summary>
        /// Schema name.
        /// </summary>
        [ Column( Name = "TABLE_SCHEMA" ) ]
        [ Data( 64 ) ]
        public string TableSchema
        {
            get
            {
                return mTableSchema;
            }
            set
            {
                mTableSchema = value;
            }
        }

        /// <summary>
        /// Table name.
        /// </summary>
        private string mTableName = string.Empty;

        /// <summary>
        /// Table name.
        /// </summary>
        [ Column( Name = "TABLE_NAME" ) ]
        [ Data( 64 ) ]
        public string TableName
        {
            get
            {
                return mTableName;
            }
            set
            {
                mTableName = value;
            }
        }

        /// <summary>
        /// Column name.
        /// </summary>
        private string mColumnName = string.Empty;

        /// <summary>
        /// Column name.
        /// </summary>
        [ Column( Name = "COLUMN_NAME" ) ]
        [ Data( 64 ) ]
        public string ColumnName
        {
            get
            {
                return mColumnName;
            }
            set
            {
                mColumnName = value;
            }
        }

        /// <summary>
        /// Ordinal position.
        /// </summary>
        private long mOrdinalPosition = -1;

        /// <summary>
        /// Ordinal position.
        /// </summary>
        [Column]
        [Data(SqlSrvType.BigInt)]
        public long ORDINAL_POSITION
        {
            get
            {
                return mOrdinalPosition;
            }
            set
            {
                mOrdinalPosition = value;
            }
        }

        /// <summary>
        /// Column default.
        /// </summary>
        private string mColumnDefault = string.Empty;

        /// <summary>
        /// Column default.
        /// </summary>
        [ Column( Name = "COLUMN_DEFAULT" ) ]
        [ Data( 64 ) ]
        public string ColumnDefault
        {
            get
            {
                return mColumnDefault;
            }
            set
            {
                mColumnDefault = value;
            }
        }

        /// <summary>
        /// Nullability.
        /// </summary>
        private string mIsNullable = string.Empty;

        /// <summary>
        /// Nullability.
        /// </summary>
        [ Column( Name = "IS_NULLABLE" ) ]
        [ Data( 3 ) ]
        public string IsNullable
        {
            get
            {
                return mIsNullable;
            }
            set
            {
                mIsNullable = value;
            }
        }

        /// <summary>
        /// Set from the IsNullable string.
        /// </summary>
        public bool IsNull
        {
            get
            {
                // Matches "YES" case-sensitively. Any other value, including an empty string,
                // reads as not nullable.
                return IS_NULLABLE_YES.Equals( mIsNullable );
            }
        }

        /// <summary>
        /// Data type of the column.
        /// </summary>
        private string mDataType = string.Empty;
        
        /// <summary>
        /// Data type of the column.
        /// </summary>
        [ Column( Name = "DATA_TYPE" ) ]
        [ Data( 64 ) ]
        public string DATA_TYPE
        {
            get
            {
                return mDataType;
            }
            set
            {
                mDataType = value;
            }
        }

        /// <summary>
        /// Size of a character unicode string.
        /// </summary>
        private long mCharMaxLen = 0;     

        /// <summary>
        /// Size of a character unicode string.
        /// </summary>
        [ Column( Name = "CHARACTER_MAXIMUM_LENGTH" ) ]
        [ Data( SqlSrvType.BigInt, NullValue=0L ) ]
        public long CharMaxLen
        {
            get
            {
                return mCharMaxLen;
            }
            set
            {
                mCharMaxLen = value;
            }
        }

        /// <summary>
        /// Numeric precision.
        /// </summary>
        private long mNumericPrecision = 0;

        /// <summary>
        /// Numeric precision.
        /// </summary>
        [ Column( Name = "NUMERIC_PRECISION" ) ]
        [Data(SqlSrvType.BigInt, NullValue = 0L)]
        public long Precision
        {
            get
            {
                return mNumericPrecision;
            }
            set
            {
                mNumericPrecision = value;
            }
        }

        /// <summary>
        /// Numeric scale.
        /// </summary>
        private long mNumericScale = 0;

        /// <summary>
        /// Numeric scale.
        /// </summary>
        [ Column( Name = "NUMERIC_SCALE" ) ]
        [Data(SqlSrvType.BigInt, NullValue = 0L)]
        public long Scale
        {
            get
            {
                return mNumericScale;
            }
            set
            {
                mNumericScale = value;
            }
        }

        public int CompareTo( object obj )
        {
            // Anything that is not COLUMNS, including null, compares as 1, so this instance sorts
            // after it.
            return ( obj is COLUMNS ? CompareTo( (COLUMNS) obj ) : 1 );
        }

        public int CompareTo( COLUMNS lColumn )
        {

            // Orders by schema, then table, then ordinal position. For example, ("", "A", 2) sorts
            // after ("", "A", 1) and before ("", "B", 1).
            int retVal = this.TableSchema.CompareTo( lColumn.TableSchema );

            if ( retVal == 0 )
            {
                retVal = this.TableName.CompareTo( lColumn.TableName );
                
                if ( retVal == 0 )
                {
                    retVal = this.ORDINAL_POSITION.CompareTo( lColumn.ORDINAL_POSITION );                
                }
            }
            
            return retVal;
        }
    }

    /// <summary>
    /// Key column usage.
    /// </summary>
    [Serializable()]
    public class KEY_COLUMN_USAGE
    {
    }
}
