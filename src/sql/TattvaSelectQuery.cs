/*
 * Builds SELECT statements as text. SqlSelect starts from a table, preselects all its columns and
 * adds the table to FROM. Expression then writes the clauses into the shared builder in order:
 * select list, FROM, WHERE, ORDER BY. Order pairs a value expression with a direction, and
 * SortOrders creates these pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace tattva2.sql {
	[Serializable]
	class SqlSelect : iSelect {
		private iTable mReturnTable = null;
		private iValueExprs mSelect = new ValueExprs();
		private iRelations mFrom = new Relations();
		private iConditions mWhere = new Conditions();
		private iSortOrders mOrderBy = new SortOrders();
		private bool mDistinct = false;


		/// <summary>
		/// A null table leaves the select and from lists empty. ReturnType needs a table, and
		/// Expression needs at least one relation added before it is called.
		/// </summary>
		public SqlSelect(iTable pTable) {
			mReturnTable = pTable;

			if(mReturnTable != null) {
				foreach(iColumn c in mReturnTable.TableColumns) {
					mSelect.Add(c);
				}
				mFrom.Add(mReturnTable);
			}
		}

		public Type ReturnType { get { return mReturnTable.Type; } }
		public iValueExprs Select { get { return mSelect; } }
		public iRelations From { get { return mFrom; } }
		public iConditions Where { get { return mWhere; } }
		public iSortOrders OrderBy { get { return mOrderBy; } }
		public Boolean Distinct { get { return mDistinct; } set { mDistinct = value; } }

		public void Expression(iSqlBuilder pBuilder) {
			StringBuilder lSB = pBuilder.Builder;
			Constants lConstants = Constants.Value;

			lSB.Append(lConstants.SelectSpace);

			if(mDistinct) {
				lSB.Append(lConstants.DistinctSpace);
			}

			int lCtr = mSelect.Count;
			int i;
			// An empty select list writes the star constant, selecting every column.
			if(lCtr == 0) {
				lSB.Append(lConstants.Star);
			}else {
				mSelect[0].Expression(pBuilder);
				for(i = 1; i < lCtr; i++) {
					lSB.Append(lConstants.CommaSpace);
					mSelect[i].Expression(pBuilder);
				}
			}
			lSB.Append(lConstants.Space);
			lSB.Append(lConstants.FromSpace);

			lCtr = mFrom.Count;
			// The first relation is written without a check, so FROM must hold at least one. The
			// others follow, each after the comma constant.
			mFrom[0].Expression(pBuilder);
			for(i = 1; i < lCtr; i++) {
				lSB.Append(lConstants.CommaSpace);
				mFrom[i].Expression(pBuilder);
			}
			lSB.Append(lConstants.Space);

			lCtr = mWhere.Count;
			// Only the count decides whether WHERE appears; the conditions write their own text.
			if(lCtr > 0) {
				lSB.Append(lConstants.WhereSpace);
				mWhere.Expression(pBuilder);
			}
	
			// order by the primary key when a return table is present and no order was specified
			iSortOrders lOrderBy = mOrderBy;
			lCtr = lOrderBy.Count;
			// The primary-key order goes into a list of this call only, so mOrderBy stays as the
			// caller left it.
			if(lCtr == 0 && mReturnTable != null) {
				lOrderBy = new SortOrders();
				iColumn[] lPK = mReturnTable.TableColumns.PrimaryKey;
				// Example: with key columns Id and Line and no explicit order, the statement ends
				// with ORDER BY Id, Line, both ascending. A table with no key gets no ORDER BY at
				// all.
				if(lPK != null && lPK.Length > 0) {
					foreach(iColumn lCol in lPK) {
						lOrderBy.Add(new Order(lCol));
					}
				}
				lCtr = lOrderBy.Count;
			}
			if(lCtr > 0) {
				lSB.Append(lConstants.Space);
				lSB.Append(lConstants.OrderBySpace);
				lOrderBy[0].Expression(pBuilder);
				for(i = 1; i < lCtr; i++) {
					lSB.Append(lConstants.CommaSpace);
					lOrderBy[i].Expression(pBuilder);
				}
			}
		}
	}
	[Serializable]
	class Relations : List<iRelation>, iRelations {
		public Relations() : base() { }
		void iRelations.AddRange(IEnumerable<iRelation> c) { this.AddRange(c);}
	}
	[Serializable]
	class Order : iOrder {
		public Order(iValueExpr pExpr) : this(pExpr, SortOrder.Asc) { }

		private iValueExpr mExpr = null;
		private SortOrder mSort = SortOrder.Asc;

		public Order(iValueExpr pExpr, SortOrder pSort) : base() {
			Utils.NullArg(pExpr, "pExpr");

			mExpr = pExpr;
			mSort = pSort;
		}
		public iValueExpr Column { get { return mExpr; } }
		public SortOrder SortOrder { get { return mSort; } }
		public void Expression(iSqlBuilder pBuilder) {
			mExpr.Expression(pBuilder);
			// The direction text comes from the constants, indexed by the SortOrder value, and is
			// appended directly after the expression.
			pBuilder.Builder.Append(Constants.Value[mSort]);
		}
	}
	[Serializable]
	class SortOrders : List<iOrder>, iSortOrders {
		public iOrder Add(iValueExpr pColumn, SortOrder pOrder) {
			Order o = new Order(pColumn, pOrder);
			Add(o);
			return o;
		}
		public iOrder Add(iValueExpr pColumn) { return Add(pColumn, SortOrder.Asc); }
		/// <summary>
		/// Every item is added ascending, in array order.
		/// </summary>
		public void AddRange<T>(T[] pItems) where T : iValueExpr {
			foreach(T lItem in pItems) {
				Add(lItem, SortOrder.Asc);
			}
		}
	}
}
