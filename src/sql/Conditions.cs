using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace tattva2.sql {
	/// <summary>
	/// Conditions of a WHERE clause, joined by AND.
	/// </summary>
	[Serializable]
	class Conditions : List<iExpression>, iConditions {
		public void Expression(iSqlBuilder pBuilder) {
			for(int i = 0; i < Count; i++) {
				if(i > 0) {
					pBuilder.Builder.Append(Constants.Value.SpaceAndSpace);
				}
				this[i].Expression(pBuilder);
			}
		}
	}

	/// <summary>
	/// "expression IS NULL".
	/// </summary>
	[Serializable]
	public class IsNull : iExpression {
		private iExpression mExpr = null;
		public IsNull(iExpression pExpr) {
			Utils.NullArg(pExpr, "pExpr");
			mExpr = pExpr;
		}
		public void Expression(iSqlBuilder pBuilder) {
			mExpr.Expression(pBuilder);
			pBuilder.Builder.Append(Constants.Value.SpaceIsNull);
		}
	}

	/// <summary>
	/// "left operator right", with an operator from SqlUtils.Compare().
	/// </summary>
	[Serializable]
	public class Comparison : iExpression {
		private iExpression mLeft = null;
		private String mOperator = null;
		private iExpression mRight = null;
		public Comparison(iExpression pLeft, String pOperator, iExpression pRight) {
			mLeft = pLeft;
			mOperator = pOperator;
			mRight = pRight;
		}
		public void Expression(iSqlBuilder pBuilder) {
			Constants lConst = Constants.Value;
			mLeft.Expression(pBuilder);
			pBuilder.Builder.Append(lConst.Space);
			pBuilder.Builder.Append(mOperator);
			pBuilder.Builder.Append(lConst.Space);
			mRight.Expression(pBuilder);
		}
	}

	/// <summary>
	/// Builds SQL text whose values are all parameters, named @p0, @p1 and so on.
	/// </summary>
	public class SqlBuilder : iSqlBuilder {
		private StringBuilder mBuilder = new StringBuilder();
		private List<object> mParams = new List<object>();

		public StringBuilder Builder { get { return mBuilder; } }

		public void AddParameter(object pValue) {
			mBuilder.Append(Constants.Value.ParameterPrefix + mParams.Count);
			mParams.Add(pValue);
		}

		public object[] Parameters { get { return mParams.ToArray(); } }

		/// <summary>
		/// Puts the text and the parameters into the command.
		/// </summary>
		public void Prepare(IDbCommand pCmd) {
			pCmd.CommandText = mBuilder.ToString();
			pCmd.Parameters.Clear();
			for(int i = 0; i < mParams.Count; i++) {
				IDbDataParameter lParam = pCmd.CreateParameter();
				lParam.ParameterName = Constants.Value.ParameterPrefix + i;
				lParam.Value = mParams[i];
				pCmd.Parameters.Add(lParam);
			}
		}
	}

	/// <summary>
	/// INSERT INTO the table, its columns and their values.
	/// </summary>
	[Serializable]
	class Insert : iInsUpdDel {
		private iTable mTable = null;
		private iSetValues mValues = new SetValues();

		public Insert(iTable pTable) {
			mTable = pTable;
		}

		public iTable Table { get { return mTable; } }
		public iSetValues Values { get { return mValues; } }

		public void Expression(iSqlBuilder pBuilder) {
			Constants lConst = Constants.Value;
			List<iExpression> lCols = new List<iExpression>();
			List<iExpression> lVals = new List<iExpression>();
			foreach(iSetValue lSet in mValues) {
				lCols.Add(lSet.Column);
				lVals.Add(lSet.Value);
			}
			pBuilder.Builder.Append(lConst.InsertIntoSpace);
			mTable.Expression(pBuilder);
			pBuilder.Builder.Append(lConst.Space);
			SqlClauses.Value.List(lCols.ToArray(), pBuilder);
			pBuilder.Builder.Append(lConst.SpaceValuesSpace);
			SqlClauses.Value.List(lVals.ToArray(), pBuilder);
		}
	}
}
