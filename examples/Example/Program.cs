/*
 * Runs a console walk-through of the tattva2 library in five steps. It writes two Item records as
 * CSV to memory and reads them back, copies one Item into a Product, and wraps a PriceList so
 * Hooks run around each call. It then brings the MySQL tables described by Shop in line and reads
 * the Book rows, and finally binds an Item to a WinForms text box and grid. Item carries the
 * attributes for the CSV, form and grid steps, while Product, Hooks, Shop, Author, Book and
 * Database feed the later steps. The sql step needs a reachable MySQL server.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MySqlConnector;
using tattva2;
using tattva2.copy;
using tattva2.csv;
using tattva2.decorator;
using tattva2.forms;
using tattva2.sql;

namespace Example {
   /// <summary>
   /// Marked with Csv, so its public properties become CSV columns without any CsvValue attributes,
   /// as the CSV tests show for Person.
   /// </summary>
   [Csv]
   public class Item {
      /// <summary>
      /// Name is used twice in the UI step: it is the first column of the "grid" set, and it is
      /// bound to the text box named "txt" plus the property name (txtName in Main).
      /// </summary>
      [DataGridViewColumn("grid", "Item name", Order = 0)]
      [Control("txt", null, null, "Text")]
      public string Name { get; set; }
      [DataGridViewColumn("grid", "Price", Order = 1)]
      public double Price { get; set; }
   }

   /// <summary>
   /// Copy(typeof(Item)) lets CopyBuilder build an Item-to-Product copier; properties match by name
   /// unless CopyValue renames them.
   /// </summary>
   [Copy(typeof(Item))]
   public class Product {
      /// <summary>
      /// Title is filled from Item.Name.
      /// </summary>
      [CopyValue("Name")] public string Title { get; set; }
      /// <summary>
      /// Same name and type as Item.Price, so it is copied as is.
      /// </summary>
      public double Price { get; set; }
   }

   public interface iPriceList {
      double PriceOf(string pName);
   }

   /// <summary>
   /// Returns 1.5 per character, so "Tea" gives 4.5.
   /// </summary>
   public class PriceList : iPriceList {
      public double PriceOf(string pName) { return pName.Length * 1.5; }
   }

   /// <summary>
   /// The hook methods are found by their PreCall and PostCall attributes, and pName receives the
   /// string argument of the decorated call.
   /// </summary>
   public class Hooks {
      [PreCall] public void Before(string pName) { Console.WriteLine("  before PriceOf(" + pName + ")"); }
      [PostCall] public void After(string pName) { Console.WriteLine("  after PriceOf(" + pName + ")"); }
   }

   /// <summary>
   /// Each property type names a table in the "tattva" schema that the integrity step creates or
   /// alters.
   /// </summary>
   [Schema(Name = "tattva")]
   public interface Shop {
      Author Author { get; }
      Book Book { get; }
   }

   /// <summary>
   /// The integrity step keeps this table equal to the Master list.
   /// </summary>
   [Table(typeof(Shop))]
   public class Author {
      [Column(PrimaryKey = true)] public int Id { get; set; }
      [Column, Data(40)] public string Name { get; set; }
      [MasterData] public static Author[] Master {
         get { return new[] { new Author { Id = 1, Name = "Austen" }, new Author { Id = 2, Name = "Tolstoy" } }; }
      }
   }

   /// <summary>
   /// Each initial AuthorId points at an Id from Author's master list.
   /// </summary>
   [Table(typeof(Shop))]
   public class Book {
      [Column(PrimaryKey = true)] public int Id { get; set; }
      [Column, Data(60)] public string Title { get; set; }
      [Column, Reference(typeof(Author), "Id")] public int AuthorId { get; set; }
      [InitialData] public static Book[] Initial {
         get { return new[] { new Book { Id = 1, Title = "Emma", AuthorId = 1 }, new Book { Id = 2, Title = "War and Peace", AuthorId = 2 } }; }
      }
   }

   /// <summary>
   /// Supplies executors to the execution helpers in Main, and each call wraps a new
   /// MySqlConnection; the connection string comes from the TATTVA_DB_CONNECTION environment
   /// variable, with a local fallback.
   /// </summary>
   public class Database : iGetExe {
      public static readonly string cConnection =
         Environment.GetEnvironmentVariable("TATTVA_DB_CONNECTION") ?? "Server=localhost;User ID=tattva;Password=tattva;Database=tattva";
      public iExecutor GetExe() { return new Executor(new MySqlConnection(cConnection)); }
   }

   public static class Program {
      [STAThread]
      public static void Main() {
         // With the invariant culture, Price is written as 2.5 and parsed back the same way
         // whatever the machine's locale.
         Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
         Item[] lItems = { new Item { Name = "Tea", Price = 2.5 }, new Item { Name = "Coffee, black", Price = 3 } };

         Console.WriteLine("csv:");
         // "Coffee, black" checks that a value containing a comma survives the round trip.
         CsvSerializer<Item> lCsv = new CsvSerializer<Item>();
         MemoryStream lStream = new MemoryStream();
         lCsv.Serialize(lItems, lStream);
         Console.Write(Encoding.UTF8.GetString(lStream.ToArray()));
         // Rewinds so DeSerialize reads from the start of what was just written.
         lStream.Position = 0;
         foreach (Item lItem in lCsv.DeSerialize(lStream)) {
            Console.WriteLine("  read back: " + lItem.Name + " at " + lItem.Price);
         }

         // GetCopyType returns null for a pair without a copier, so this chained call relies on
         // Product's Copy attribute naming Item; the null argument means no after-copy callback.
         Product lProduct = CopyBuilder.Value.GetCopyType<Item, Product>().Copy(lItems[0], null);
         Console.WriteLine("copy: Product " + lProduct.Title + " at " + lProduct.Price);

         Console.WriteLine("decorator:");
         // The wrapper forwards PriceOf to the PriceList and runs Hooks.Before and Hooks.After
         // around it, so the two hook lines print before the 4.5 result.
         iPriceList lPrices = DecoratorRepository.Create<iPriceList, Hooks>(new PriceList(), new Hooks());
         Console.WriteLine("  PriceOf(Tea) = " + lPrices.PriceOf("Tea"));

         Console.WriteLine("sql:");
         Database lDb = new Database();
         // Brings the database in line with Shop: it creates or alters the Author and Book tables
         // and writes their master and initial rows; the null IntegrityEvents means no event
         // handlers.
         new VoidExecutionParam<IntegrityEvents>(null, (exe, pEvents) => exe.SchemaMgr.Integrity<Shop>(pEvents).TotalIntegrity(), lDb).Execute();
         // A Selector with no Where clause selects every Book row; the array is held in
         // ReturnValue once Execute has run.
         ReturnExecutionVoid<Book[]> lRead = new ReturnExecutionVoid<Book[]>(exe => exe.RowMgr.Select<Book>(exe.RowMgr.Selector<Book>()), lDb);
         lRead.Execute();
         foreach (Book lBook in lRead.ReturnValue) {
            Console.WriteLine("  Book " + lBook.Id + ": " + lBook.Title + " by author " + lBook.AuthorId);
         }

         Console.WriteLine("forms:");
         using (Form lForm = new Form()) {
            TextBox lText = new TextBox { Name = "txtName" };
            // AutoGenerateColumns is off, so only the columns built from Item's "grid" attributes
            // appear, ordered by Order.
            DataGridView lGrid = new DataGridView { Top = 30, AutoGenerateColumns = false };
            lGrid.Columns.AddRange(new DgvcHelper<Item>().CreateGridViewColumns("grid"));
            lForm.Controls.AddRange(new Control[] { lText, lGrid });
            // Shown before binding, as in the form tests, so the controls exist when Bind fills
            // them.
            lForm.Show();
            // FormBinding finds txtName through Name's Control attribute and fills it from the
            // second item.
            new FormBinding<Item>(lForm).Bind(lItems[1]);
            lGrid.DataSource = lItems;
            // Prints "Coffee, black", since the text box is bound to lItems[1].
            Console.WriteLine("  text box: " + lText.Text);
            // Each row prints the header texts from the attributes ("Item name" and "Price") with
            // that row's values.
            foreach (DataGridViewRow lRow in lGrid.Rows) {
               Console.WriteLine("  grid row: " + lGrid.Columns[0].HeaderText + " = " + lRow.Cells[0].Value + ", " + lGrid.Columns[1].HeaderText + " = " + lRow.Cells[1].Value);
            }
            lForm.Close();
         }
      }
   }
}
