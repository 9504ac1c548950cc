using System;
using System.Text;

namespace tattva2.sql {
	/// <summary>
	/// The keywords and separators the statements append.
	/// </summary>
	[Serializable]
	class Constants {
		public static readonly Constants Value = new Constants();

		public readonly String Space = " ";
		public readonly String CommaSpace = ", ";
		public readonly String Dot = ".";
		public readonly String Underscore = "_";
		public readonly String Star = "*";
		public readonly String Null = "NULL";
		public readonly String OpenParen = "(";
		public readonly String CloseParen = ")";
		public readonly String SpaceEqualToSpace = " = ";
		public readonly String SpaceAndSpace = " AND ";
		public readonly String SpaceIsNull = " IS NULL";
		public readonly String SelectSpace = "SELECT ";
		public readonly String DistinctSpace = "DISTINCT ";
		public readonly String FromSpace = "FROM ";
		public readonly String WhereSpace = "WHERE ";
		public readonly String OrderBySpace = "ORDER BY ";
		public readonly String UpdateSpace = "UPDATE ";
		public readonly String SetSpace = "SET ";
		public readonly String DeleteFromSpace = "DELETE FROM ";
		public readonly String InsertIntoSpace = "INSERT INTO ";
		public readonly String SpaceValuesSpace = " VALUES ";
		public readonly String CreateTableSpace = "CREATE TABLE ";
		public readonly String AlterTableSpace = "ALTER TABLE ";
		public readonly String SpaceAddSpace = " ADD ";
		public readonly String SpaceDropColumnSpace = " DROP COLUMN ";
		public readonly String PrimaryKeySpace = "PRIMARY KEY ";
		public readonly String ConstraintSpace = "CONSTRAINT ";
		public readonly String SpaceUniqueSpace = " UNIQUE ";
		public readonly String SpaceForeignKeySpace = " FOREIGN KEY ";
		public readonly String SpaceReferencesSpace = " REFERENCES ";
		public readonly String SpaceOnUpdateSpace = " ON UPDATE ";
		public readonly String SpaceOnDeleteSpace = " ON DELETE ";
		public readonly String UniquePrefix = "UQ_";
		public readonly String ForeignKeyPrefix = "FK";
		public readonly String ParameterPrefix = "@p";

		/// <summary>
		/// The comparison operators; index 0 is equality.
		/// </summary>
		internal readonly String[] mCndStrArray = { "=", "<>", "<", "<=", ">", ">=" };

		/// <summary>
		/// Referential actions by the value of RefUpdate or RefDelete.
		/// </summary>
		internal readonly String[] mRefActions = { "RESTRICT", "CASCADE", "SET NULL", "NO ACTION" };

		/// <summary>
		/// The sort keyword, with its leading space.
		/// </summary>
		public String this[SortOrder pSort] { get { return pSort == SortOrder.Desc ? " DESC" : " ASC"; } }

		private Constants() {
		}
	}

	/// <summary>
	/// Writes the clauses that statements and functions share.
	/// </summary>
	[Serializable]
	class SqlClauses {
		public static readonly SqlClauses Value = new SqlClauses();

		public void DeleteFromTable(iTable pTable, iSqlBuilder pBuilder) {
			pBuilder.Builder.Append(Constants.Value.DeleteFromSpace);
			pTable.Expression(pBuilder);
		}

		/// <summary>
		/// Writes the name and the parameters in parentheses, e.g. "MAX(a, b)".
		/// </summary>
		public void Function(iFunction pFunction, iSqlBuilder pBuilder) {
			pBuilder.Builder.Append(pFunction.Name);
			List(pFunction.Params, pBuilder);
		}

		/// <summary>
		/// Writes the items in parentheses, separated by a comma and a space.
		/// </summary>
		internal void List(iExpression[] pItems, iSqlBuilder pBuilder) {
			StringBuilder lSB = pBuilder.Builder;
			lSB.Append(Constants.Value.OpenParen);
			for(int i = 0; i < pItems.Length; i++) {
				if(i > 0) {
					lSB.Append(Constants.Value.CommaSpace);
				}
				pItems[i].Expression(pBuilder);
			}
			lSB.Append(Constants.Value.CloseParen);
		}
	}
}
