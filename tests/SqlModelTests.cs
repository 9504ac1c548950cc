/*
 * Tests the tattva2.sql mapping by attaching Schema, Table, Column, Unique and Reference
 * attributes to the nested fixture types below. Each fixture is read through SqlUtils.Table, and
 * statements or constraints built from it are rendered into a SqlBuilder, then compared with the
 * expected SQL text and parameter list. The helpers Col, Cmp and Text all work on the one Ord
 * table held in mOrd. The error tests compare the SqlErrorCode carried by the thrown SqlException.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using tattva2.sql;
using Xunit;

namespace tattva2.Tests {
   public class SqlModelTests {
      /// <summary>
      /// The Name given here becomes the schema prefix, so Cust renders as shop.Cust.
      /// </summary>
      [Schema(Name = "shop")]
      public interface Shop {
      }

      /// <summary>
      /// With no Name, the test expects the interface name, rendering P as Plain.P.
      /// </summary>
      [Schema]
      public interface Plain {
      }

      /// <summary>
      /// Has no Schema attribute, so Orphan, whose table points here, fails with NotSchema.
      /// </summary>
      public interface NoSchema {
      }

      [Table(typeof(Shop))]
      public class Cust {
         [Column(PrimaryKey = true)]
         public int Id { get; set; }
         /// <summary>
         /// The mapped column is called cname, so looking it up as "Name" returns null.
         /// </summary>
         [Column(Name = "cname"), Unique]
         public string Name { get; set; }
         /// <summary>
         /// Has no Column attribute, so it is left out of the columns and ignored by AreEqual.
         /// </summary>
         public int Free { get; set; }
         /// <summary>
         /// A belongs to set "ab" alone and also to the unnamed set it shares with cname.
         /// </summary>
         [Column, Unique("ab"), Unique]
         public string A { get; set; }
         /// <summary>
         /// Builds a new array on every read, holding one row with Id 1.
         /// </summary>
         [MasterData]
         public static Cust[] Masters { get { return new[] { new Cust { Id = 1 } }; } }
      }

      [Table(typeof(Shop))]
      public class Ord {
         /// <summary>
         /// No and Line together form a composite key, which sets the default ORDER BY.
         /// </summary>
         [Column(PrimaryKey = true)]
         public int No { get; set; }
         [Column(PrimaryKey = true)]
         public int Line { get; set; }
         [Column, Reference(typeof(Cust), "Id", Update = RefUpdate.Cascade)]
         public int CustId { get; set; }
         /// <summary>
         /// The shared RefId "b" joins Id and Who into one reference, FK_Ord_1, whose parent
         /// columns are Id and cname.
         /// </summary>
         [Column, Reference(typeof(Cust), RefId = "b")]
         public int Id { get; set; }
         /// <summary>
         /// Names the parent column by its column name cname, not by the property name Name.
         /// </summary>
         [Column, Reference(typeof(Cust), "cname", RefId = "b")]
         public string Who { get; set; }
      }

      [Table(typeof(Plain))]
      public class P {
         [Column]
         public int X { get; set; }
      }

      [Table(typeof(Plain))]
      public class BadRef {
         /// <summary>
         /// Cust has no column called Nope, so building references fails with NoRefColumn.
         /// </summary>
         [Column, Reference(typeof(Cust), "Nope")]
         public int X { get; set; }
      }

      [Table(typeof(NoSchema))]
      public class Orphan {
      }

      public class NoTable {
      }

      // Used by one test only, so its first lookups happen there, on several threads at once.
      [Schema]
      public interface Threaded {
      }

      [Table(typeof(Threaded))]
      public class Shared {
         [Column(PrimaryKey = true)]
         public int X { get; set; }
      }

      /// <summary>
      /// Read once when the class is first used and shared by every test.
      /// </summary>
      private static iTable mOrd = SqlUtils.Table<Ord>();

      private static iColumn Col(String pName) {
         return mOrd.TableColumns[pName];
      }

      /// <summary>
      /// pOp indexes SqlUtils.Compare(); in these tests 0 renders =, 1 renders &lt;&gt; and 4
      /// renders &gt;.
      /// </summary>
      private static Comparison Cmp(String pName, int pOp, object pValue) {
         return new Comparison(Col(pName), SqlUtils.Compare()[pOp], new Literal(pValue));
      }

      /// <summary>Renders pExpr and checks the parameters it kept.</summary>
      private static String Text(iExpression pExpr, params object[] pParams) {
         var lBuilder = new SqlBuilder();
         pExpr.Expression(lBuilder);
         // Literal values become @p0, @p1 and so on in the order they are written, and a null
         // value is written as NULL and not kept as a parameter.
         Assert.Equal(pParams, lBuilder.Parameters);
         return lBuilder.Builder.ToString();
      }

      private static SqlErrorCode Code(Action pAction) {
         // Assert.Throws needs exactly SqlException, not a derived type.
         return Assert.Throws<SqlException>(() => pAction()).SqlErrorCode;
      }

      [Fact]
      public void TableMapsClassToSchemaColumnsAndData() {
         var lTable = SqlUtils.Table<Cust>();
         var lCols = lTable.TableColumns;
         Assert.Same(lTable, SqlUtils.Table(typeof(Cust)));
         Assert.Equal("shop.Cust", Text(lTable));
         Assert.Equal("Plain.P", Text(SqlUtils.Table<P>()));
         Assert.Equal(new[] { "Id", "cname", "A" }, lCols.Select(lCol => lCol.Name));
         Assert.Equal("Id", lCols.PrimaryKey.Single().Name);
         Assert.Equal(new[] { lCols["cname"], lCols["A"] }, lCols.NonKeyColumns);
         Assert.Null(lCols["Name"]);
         Assert.Equal(1, ((Cust)lTable.MasterData.GetValue(0)).Id);
         Assert.Null(lTable.InitialData);
         Assert.True(lTable.AreEqual(new Cust { Id = 1, A = "x" }, new Cust { Id = 1, A = "x", Free = 2 }));
         Assert.False(lTable.AreEqual(new Cust { Id = 1, A = "x" }, new Cust { Id = 1, A = "y" }));
      }

      [Fact]
      public void SchemaTableAndFillAreBuiltOnceAcrossThreads() {
         // Holds all eight tasks until each has arrived, so their first lookups of Threaded and
         // Shared race.
         var lGo = new Barrier(8);
         // LongRunning gives each task its own thread, so the barrier is not left waiting on a
         // busy thread pool.
         var lTasks = Enumerable.Range(0, 8).Select(i => Task.Factory.StartNew(() => {
            lGo.SignalAndWait();
            return new object[] { Schema.GetSchema(typeof(Threaded)), SqlFillBuilder.Value[SqlUtils.Table<Shared>()] };
         }, TaskCreationOptions.LongRunning)).ToArray();
         // A single distinct value means every thread got an equal result.
         Assert.Single(lTasks.Select(lTask => lTask.Result[0]).Distinct());
         Assert.Single(lTasks.Select(lTask => lTask.Result[1]).Distinct());
      }

      [Fact]
      public void SelectWritesWhereAndOrdersByKey() {
         var lSelect = new SqlSelect(mOrd);
         lSelect.Where.Add(Cmp("CustId", 4, 7));
         lSelect.Where.Add(new IsNull(Col("Who")));
         // By default every mapped column is listed in declaration order, and the rows are ordered
         // by the key ascending.
         Assert.Equal("SELECT No, Line, CustId, Id, Who FROM shop.Ord WHERE CustId > @p0 AND Who IS NULL"
            + " ORDER BY No ASC, Line ASC", Text(lSelect, 7));

         lSelect = new SqlSelect(mOrd);
         lSelect.Distinct = true;
         // Clears the default column list before naming only Id.
         lSelect.Select.Clear();
         lSelect.Select.Add(Col("Id"));
         lSelect.Where.Add(Cmp("No", 1, 2));
         // With an explicit order, the key ordering is no longer added.
         lSelect.OrderBy.Add(Col("Line"), SortOrder.Desc);
         Assert.Equal("SELECT DISTINCT Id FROM shop.Ord WHERE No <> @p0 ORDER BY Line DESC", Text(lSelect, 2));
      }

      [Fact]
      public void UpdateSetsValuesWhereKey() {
         var lUpdate = new Update(mOrd);
         lUpdate.Set.Add(Col("CustId"), 3);
         lUpdate.Set.Add(Col("Who"), (object)null);
         lUpdate.Conditions.Add(Cmp("No", 0, 1));
         // Because the NULL takes no parameter, the value 1 becomes @p1.
         Assert.Equal("UPDATE shop.Ord SET CustId = @p0, Who = NULL WHERE No = @p1", Text(lUpdate, 3, 1));
      }

      [Fact]
      public void DeleteWhereKey() {
         var lDelete = new Delete(mOrd);
         lDelete.Where.Add(Cmp("No", 0, 1));
         lDelete.Where.Add(Cmp("Line", 0, 2));
         Assert.Equal("DELETE FROM shop.Ord WHERE No = @p0 AND Line = @p1", Text(lDelete, 1, 2));
      }

      [Fact]
      public void InsertListsColumnsAndValues() {
         var lInsert = new Insert(mOrd);
         lInsert.Values.Add(Col("No"), 5);
         lInsert.Values.Add(Col("Who"), (object)null);
         lInsert.Values.Add(Col("Id"), 6);
         // Columns appear in the order they were added, not in the order they are declared.
         Assert.Equal("INSERT INTO shop.Ord (No, Who, Id) VALUES (@p0, NULL, @p1)", Text(lInsert, 5, 6));
      }

      [Fact]
      public void ConstraintsAreNamedBySetAndReference() {
         var lUniques = Unique.Uniques(SqlUtils.Table<Cust>());
         Assert.Equal(new[] { "UQ_Cust", "UQ_Cust_ab" }, lUniques.Select(lUq => Text(lUq)));
         Assert.Equal(new[] { "cname", "A" }, lUniques[0].Columns.Select(lCol => lCol.Column.Name));

         var lRefs = Reference.References(mOrd);
         // References are numbered by position, with no suffix taken from RefId.
         Assert.Equal(new[] { "FK_Ord_0", "FK_Ord_1" }, lRefs.Select(lRef => Text(lRef)));
         Assert.Equal(RefUpdate.Cascade, lRefs[0].OnUpdate);
         Assert.Equal("Id", lRefs[0].RefCols.Single().ParentColumn.Name);
         Assert.Equal(new[] { "Id", "Who" }, lRefs[1].RefCols.Select(lCol => lCol.Column.Name));
         Assert.Equal(new[] { "Id", "cname" }, lRefs[1].RefCols.Select(lCol => lCol.ParentColumn.Name));
      }

      [Fact]
      public void RefusesNonTableNonSchemaAndMissingRefColumn() {
         Assert.Equal(SqlErrorCode.NotTable, Code(() => SqlUtils.Table<NoTable>()));
         Assert.Equal(SqlErrorCode.NotSchema, Code(() => SqlUtils.Table<Orphan>()));
         Assert.Equal(SqlErrorCode.NoRefColumn, Code(() => Reference.References(SqlUtils.Table<BadRef>())));
      }
   }
}
