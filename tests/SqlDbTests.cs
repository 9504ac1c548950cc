/*
 * Integration tests of the sql layer against a live MySQL database. The V1 and V2 namespaces hold
 * two versions of the same Currency and Country schema, and TotalIntegrity is checked to create
 * the tables, then alter them and their rows from one version to the next. The constructor drops
 * both tables so every test starts without them. The class is its own iGetExe and
 * iExecutionCallback: GetExe gives each execution a new Executor, and the callbacks record the
 * state before and after. Other tests cover cancelling a table create, commit and rollback, and
 * select, update and delete through one executor.
 */
using System;
using System.Linq;
using MySqlConnector;
using tattva2.sql;
using Xunit;

namespace tattva2.Tests.V1 {
   [Schema(Name = "tattva")]
   public interface Db {
      Currency Currency { get; }
      Country Country { get; }
   }

   [Table(typeof(Db))]
   public class Currency {
      [Column(PrimaryKey = true), Data(3)] public string Code { get; set; }
      [Column, Data(20)] public string Name { get; set; }
      [Column] public double Rate { get; set; }
      /// <summary>
      /// Integrity keeps the table equal to this list; the V2 run shows GBP deleted when it leaves
      /// the list, and USD renamed.
      /// </summary>
      [MasterData] public static Currency[] Master {
         get { return new[] { new Currency { Code = "USD", Name = "Dollar", Rate = 1 }, new Currency { Code = "EUR", Name = "Euro", Rate = 0.9 }, new Currency { Code = "GBP", Name = "Pound", Rate = 0.8 } }; }
      }
   }

   [Table(typeof(Db))]
   public class Country {
      [Column(PrimaryKey = true), Data(2)] public string Code { get; set; }
      [Column, Data(20)] public string Name { get; set; }
      [Column, Data(3), Reference(typeof(Currency), "Code")] public string Currency { get; set; }
      /// <summary>
      /// US is written as USA, and the test expects it to stay USA even though ByKey lists US as
      /// States.
      /// </summary>
      [InitialData] public static Country[] Initial {
         get { return new[] { new Country { Code = "US", Name = "USA", Currency = "USD" } }; }
      }
      /// <summary>
      /// FR from this list is added to the table.
      /// </summary>
      [MasterByKey] public static Country[] ByKey {
         get { return new[] { new Country { Code = "US", Name = "States", Currency = "USD" }, new Country { Code = "FR", Name = "France", Currency = "EUR" } }; }
      }
   }
}

namespace tattva2.Tests.V2 {
   [Schema(Name = "tattva")]
   public interface Db {
      Currency Currency { get; }
      Country Country { get; }
   }

   [Table(typeof(Db))]
   public class Currency {
      [Column(PrimaryKey = true), Data(3)] public string Code { get; set; }
      [Column, Data(20)] public string Name { get; set; }
      /// <summary>
      /// V2 drops Rate and adds Symbol, so integrity must alter the existing Currency table.
      /// </summary>
      [Column, Data(3)] public string Symbol { get; set; }
      [MasterData] public static Currency[] Master {
         // JPY replaces GBP and USD gets a new name; EUR has no symbol, so it prints empty.
         get { return new[] { new Currency { Code = "USD", Name = "US Dollar", Symbol = "$" }, new Currency { Code = "EUR", Name = "Euro" }, new Currency { Code = "JPY", Name = "Yen" } }; }
      }
   }

   [Table(typeof(Db))]
   public class Country {
      [Column(PrimaryKey = true), Data(2)] public string Code { get; set; }
      [Column, Data(20)] public string Name { get; set; }
      [Column, Data(3), Reference(typeof(Currency), "Code")] public string Currency { get; set; }
      [MasterByKey] public static Country[] ByKey {
         // After the V2 run FR is gone and JP added, while US keeps the name USA.
         get { return new[] { new Country { Code = "US", Name = "America", Currency = "USD" }, new Country { Code = "JP", Name = "Japan", Currency = "JPY" } }; }
      }
   }
}

namespace tattva2.Tests {
   public class SqlDbTests : iGetExe, iExecutionCallback {
      public static readonly string cConnection =
         Environment.GetEnvironmentVariable("TATTVA_DB_CONNECTION") ?? "Server=localhost;User ID=tattva;Password=tattva;Database=tattva";
      /// <summary>
      /// Accumulates the callback trace checked by ExecutionCommitsOrRollsBack.
      /// </summary>
      private string mCalls = "";

      public iExecutor GetExe() { return new Executor(new MySqlConnection(cConnection)); }
      void iExecutionCallback.Before(iExecutor exe, Execution pExecution) { mCalls += "Before " + pExecution.State + ";"; }
      void iExecutionCallback.After(iExecutor exe, Execution pExecution) { mCalls += "After " + pExecution.State + ";"; }

      /// <summary>
      /// The drop runs before each test, and IF EXISTS covers the case where the tables are not
      /// there.
      /// </summary>
      public SqlDbTests() {
         using (var lConn = new MySqlConnection(cConnection)) {
            lConn.Open();
            new MySqlCommand("DROP TABLE IF EXISTS Country, Currency", lConn).ExecuteNonQuery();
         }
      }

      private void Integrity<S>(IntegrityEvents pEvents) {
         // Runs one execution with an executor from this class, calling TotalIntegrity for schema
         // S with the given event handlers, or none when null.
         new VoidExecutionParam<IntegrityEvents>(pEvents, (exe, pEv) => exe.SchemaMgr.Integrity<S>(pEv).TotalIntegrity(), this).Execute();
      }

      private X[] Rows<X>() {
         // A fresh executor per read, disposed afterwards, so it sees what earlier executions
         // committed.
         using (iExecutor lExe = GetExe()) {
            return lExe.RowMgr.Select<X>(lExe.RowMgr.Selector<X>());
         }
      }

      private static string Text<X>(X[] pRows, Func<X, string> pText) {
         return string.Join(",", pRows.Select(pText));
      }

      [Fact]
      public void TotalIntegrityCreatesThenBringsTablesInLine() {
         Integrity<V1.Db>(null);
         // Rows are expected in key order, not in the order of the master list.
         Assert.Equal("EUR Euro 0.9,GBP Pound 0.8,USD Dollar 1", Text(Rows<V1.Currency>(), lC => lC.Code + " " + lC.Name + " " + lC.Rate));
         Assert.Equal("FR France,US USA", Text(Rows<V1.Country>(), lC => lC.Code + " " + lC.Name));

         Integrity<V2.Db>(null);
         Assert.Equal("EUR Euro ,JPY Yen ,USD US Dollar $", Text(Rows<V2.Currency>(), lC => lC.Code + " " + lC.Name + " " + lC.Symbol));
         Assert.Equal("JP Japan,US USA", Text(Rows<V2.Country>(), lC => lC.Code + " " + lC.Name));
         // After V2, the Currency metadata has no Rate column, and neither does the database's
         // COLUMNS view.
         Assert.Null(SqlUtils.Table<V2.Currency>().TableColumns["Rate"]);
         Assert.DoesNotContain(Rows<COLUMNS>(), lC => lC.TableName == "Currency" && lC.ColumnName == "Rate");
      }

      [Fact]
      public void CancelledTableCreateLeavesTableUncreated() {
         var lEvents = new IntegrityEvents();
         // Cancelling the create for Country must still let Currency be created.
         lEvents.TableCreateBefore += e => e.Cancel = e.Table.Name == "Country";
         Integrity<V1.Db>(lEvents);
         TABLES[] lTables = Rows<TABLES>();
         Assert.Contains(lTables, lT => lT.TableName == "Currency");
         Assert.DoesNotContain(lTables, lT => lT.TableName == "Country");
      }

      [Fact]
      public void ExecutionCommitsOrRollsBack() {
         Integrity<V1.Db>(null);
         var lGood = new VoidExecutionParam<string>("CHF", (exe, pCode) =>
            exe.RowMgr.InsertObjects(new[] { new V1.Currency { Code = pCode, Name = "Franc" } }), this);
         // With the callback set, Before sees Init and After the final state.
         lGood.Callback = this;
         lGood.Execute();
         Assert.Equal("Before Init;After Success;", mCalls);
         Assert.Equal(ExecutionState.Success, lGood.State);

         mCalls = "";
         var lBad = new ReturnExecutionVoid<int>(exe => {
            exe.RowMgr.InsertObjects(new[] { new V1.Currency { Code = "SEK", Name = "Krona" } });
            throw new InvalidOperationException("fails");
         }, this);
         lBad.Callback = this;
         // The InvalidOperationException comes back wrapped in SqlException, and the SEK insert is
         // rolled back, so only CHF was added.
         var lExc = Assert.Throws<SqlException>(() => lBad.Execute());
         Assert.IsType<InvalidOperationException>(lExc.InnerException);
         Assert.Equal(ExecutionState.Fail, lBad.State);
         Assert.Equal("Before Init;After Fail;", mCalls);
         Assert.Equal("CHF,EUR,GBP,USD", Text(Rows<V1.Currency>(), lC => lC.Code));
      }

      [Fact]
      public void SelectUpdateAndDeleteThroughTheExecutor() {
         Integrity<V1.Db>(null);
         using (iExecutor lExe = GetExe()) {
            iSelect lSelect = lExe.RowMgr.Selector<V1.Currency>();
            // The comparison with 0.95 is expected to keep EUR at 0.9 and GBP at 0.8.
            lSelect.Where.Add(new Comparison(SqlUtils.Table<V1.Currency>().TableColumns["Rate"], SqlUtils.Compare()[2], new Literal(0.95)));
            V1.Currency[] lCheap = lExe.RowMgr.Select<V1.Currency>(lSelect);
            Assert.Equal("EUR,GBP", Text(lCheap, lC => lC.Code));
            // Update takes the old row and the new one, and EUR keeps its key with a new name and
            // rate.
            lExe.RowMgr.Update(lCheap[0], new V1.Currency { Code = "EUR", Name = "Euro Coin", Rate = 1.1 });
            lExe.RowMgr.DeleteObjects(new[] { lCheap[1] });
            // Committed before dispose, so the fresh executor in Rows sees the update and the
            // delete.
            lExe.Commit();
         }
         Assert.Equal("EUR Euro Coin 1.1,USD Dollar 1", Text(Rows<V1.Currency>(), lC => lC.Code + " " + lC.Name + " " + lC.Rate));
      }
   }
}
