/*
 * Tests the CSV layer. CsvSerializer is checked writing and reading objects with headers, named
 * value sets, indexes, formats, ignored members, trimming and bad-record events. The raw
 * CsvStreamWriter and CsvStreamReader are tested too, along with CsvConfig's checks on its
 * separators. Write and Read switch the thread to the invariant culture and restore the old one in
 * finally, so number and date text is the same on every machine and no other test is affected.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using tattva2.csv;
using Xunit;

namespace tattva2.Tests {
   public class CsvTests {
      /// <summary>
      /// With Csv and no indexes, properties are written in declaration order; Secret is left out,
      /// and Birth is headed Born and formatted as yyyy-MM-dd.
      /// </summary>
      [Csv]
      public class Person {
         public string Name { get; set; }
         public int Age { get; set; }
         [CsvIgnore]
         public string Secret { get; set; }
         [CsvValue(Header = "Born", Format = "yyyy-MM-dd")]
         public DateTime Birth { get; set; }
      }

      /// <summary>
      /// One member can carry one CsvValue per Set. With no set, Code, Cost and Qty are written in
      /// index order; the "short" set writes Cost then Code, heading Code as Id. NotCsv has no
      /// attribute and the class has no Csv attribute, so it is never written.
      /// </summary>
      public class Item {
         [CsvValue(1, Header = "Price", Format = "0.00")]
         [CsvValue(0, Set = "short")]
         public double Cost;
         [CsvValue(0)]
         [CsvValue(1, Set = "short", Header = "Id")]
         public string Code;
         [CsvValue]
         public int Qty;
         public string NotCsv;
      }

      /// <summary>
      /// Unindexed D and E form the starting list. B and C both insert at 0, then A at 2 gives
      /// C,B,A,D,E, and F's index 9 is past the end, so F is appended.
      /// </summary>
      public class Order {
         [CsvValue(9)] public string F;
         [CsvValue(2)] public string A;
         [CsvValue] public string D;
         [CsvValue(0)] public string B;
         [CsvValue(0)] public string C;
         [CsvValue] public string E;
      }

      public class Row {
         [CsvValue(0)] public string Name;
         [CsvValue(1)] public int Age;
         [CsvValue(2)] public int Qty;
      }

      /// <summary>
      /// Data(3) limits Text to three characters when MaxLength trimming is on.
      /// </summary>
      public class Short {
         [CsvValue, Data(3)] public string Text;
      }

      private static CsvConfig Cfg(bool pHeader) {
         // HeaderRow decides whether a header line is written on output and skipped on input.
         return new CsvConfig(",", "\"", "\n") { HeaderRow = pHeader };
      }

      private static string Write<T>(CsvSerializer<T> pSer, IEnumerable<T> pItems, string pSet) where T : new() {
         var lOld = Thread.CurrentThread.CurrentCulture;
         Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
         try {
            var lStream = new MemoryStream();
            pSer.Serialize(pItems, pSet, lStream);
            return Encoding.UTF8.GetString(lStream.ToArray());
         } finally {
            Thread.CurrentThread.CurrentCulture = lOld;
         }
      }

      private static T[] Read<T>(CsvSerializer<T> pSer, string pText) where T : new() {
         var lOld = Thread.CurrentThread.CurrentCulture;
         Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
         try {
            return pSer.DeSerialize(new MemoryStream(Encoding.UTF8.GetBytes(pText)));
         } finally {
            Thread.CurrentThread.CurrentCulture = lOld;
         }
      }

      [Fact]
      public void SerializeWritesDefaultSetWithHeaderAndNamedSetWithout() {
         var lPeople = new[] { new Person { Name = "Ann, B", Age = 30, Secret = "x", Birth = new DateTime(2001, 2, 3) } };
         // The name containing a comma is enclosed in quotes, Secret is absent, and the date uses
         // the Born format.
         Assert.Equal("Name,Age,Born\n\"Ann, B\",30,2001-02-03\n",
            Write(new CsvSerializer<Person>(Cfg(true)), lPeople, null));

         var lItems = new[] { new Item { Cost = 2.5, Code = "k1", Qty = 4, NotCsv = "n" } };
         var lSer = new CsvSerializer<Item>(Cfg(false));
         // Without a set, Price's 0.00 format gives 2.50; the short set has no format, so 2.5 is
         // written in the invariant culture.
         Assert.Equal("k1,2.50,4\n", Write(lSer, lItems, null));
         Assert.Equal("2.5,k1\n", Write(lSer, lItems, "short"));
         // The short set overrides only Code's header, so Cost keeps its member name.
         Assert.Equal("Cost,Id\n2.5,k1\n", Write(new CsvSerializer<Item>(Cfg(true)), lItems, "short"));
      }

      [Fact]
      public void DeSerializeSkipsHeaderAndTrimsWhiteSpace() {
         // Fields are trimmed, so "  Ann  " and " 30 " parse; the empty Born field leaves Birth at
         // DateTime.MinValue.
         var lPeople = Read(new CsvSerializer<Person>(Cfg(true)),
            "Name,Age,Born\n  Ann  , 30 ,2001-02-03\n\"Bo, C\",7,\n");
         Assert.Equal(2, lPeople.Length);
         Assert.Equal("Ann", lPeople[0].Name);
         Assert.Equal(30, lPeople[0].Age);
         Assert.Equal(new DateTime(2001, 2, 3), lPeople[0].Birth);
         Assert.Equal("Bo, C", lPeople[1].Name);
         Assert.Equal(DateTime.MinValue, lPeople[1].Birth);
         Assert.Null(lPeople[0].Secret);
      }

      [Fact]
      public void StreamWriterEnclosesAndReaderReadsItBack() {
         // Uses a two-character separator and terminator with a single-quote encloser.
         var lCfg = new CsvConfig("||", "'", ";;");
         var lStream = new MemoryStream();
         var lWriter = new CsvStreamWriter(lCfg, lStream);
         // Fields holding the separator or terminator, or starting with the encloser, are
         // enclosed, and enclosers inside them are doubled; "it's" has its quote mid-field and is
         // written bare.
         lWriter.WriteRecord(new[] { "a||b", "it's", "'q'", "x;;y" });
         // Two WriteField calls and an empty WriteRecord make one record of "p" and an empty
         // field, ended by the terminator.
         lWriter.WriteField("p");
         lWriter.WriteField("");
         lWriter.WriteRecord(new string[0]);
         var lText = Encoding.UTF8.GetString(lStream.ToArray());
         Assert.Equal("'a||b'||it's||'''q'''||'x;;y';;p||;;", lText);

         // An extra last record with no terminator checks that the reader still returns it at end
         // of stream, after which MoreRecords turns false.
         var lReader = new CsvStreamReader(new MemoryStream(Encoding.UTF8.GetBytes(lText + "f||'g''h'")), lCfg);
         Assert.Equal(new[] { "a||b", "it's", "'q'", "x;;y" }, lReader.ReadRecord());
         Assert.Equal("p", lReader.ReadField());
         // After ReadField took "p", ReadRecord returns the rest of that record, the one empty
         // field.
         Assert.Equal(new[] { "" }, lReader.ReadRecord());
         Assert.True(lReader.MoreRecords);
         Assert.Equal(new[] { "f", "g'h" }, lReader.ReadRecord());
         Assert.False(lReader.MoreRecords);
      }

      [Fact]
      public void ConfigRefusesEmptyEqualAndOverlappingSeparators() {
         const string cEmpty = "Configuration values cannot be null or empty";
         const string cEqual = "All configuration values must be distinct";
         const string cOverlap = "All configuration values must not overlap with each other";
         // Each case lists separator, encloser, terminator and the expected start of the message:
         // empty or null values, equal values, and values where one contains another.
         var lCases = new[] {
            new[] { "", "\"", "\n", cEmpty }, new[] { ",", "\"", null, cEmpty },
            new[] { ",", "\"", ",", cEqual }, new[] { ";", ";", "\n", cEqual }, new[] { ",", "\n", "\n", cEqual },
            new[] { ",", "\"", ",;", cOverlap }, new[] { ",;", "\"", ",", cOverlap },
            new[] { ",", "''", "'", cOverlap }, new[] { ",", "'", "'x", cOverlap }, new[] { ",", ",,", "\n", cOverlap },
         };
         foreach (var lCase in lCases) {
            var lEx = Assert.Throws<ArgumentException>(() => new CsvConfig(lCase[0], lCase[1], lCase[2]));
            Assert.StartsWith(lCase[3], lEx.Message);
         }
         // A null encloser is allowed and stored as empty, and trimming defaults to WhiteSpace.
         var lNoEncl = new CsvConfig(";", null, "\n");
         Assert.Equal("", lNoEncl.FieldEncloser);
         Assert.Equal(Trimming.WhiteSpace, lNoEncl.Trimming);
      }

      [Fact]
      public void IndexesInsertSortedIntoUnindexedColumns() {
         var lText = Write(new CsvSerializer<Order>(Cfg(true)),
            new[] { new Order { A = "a", B = "b", C = "c", D = "d", E = "e", F = "f" } }, null);
         // Stable sort keeps B before C, so C is inserted at 0 last and lands in front.
         Assert.Equal("C,B,A,D,E,F\nc,b,a,d,e,f\n", lText);
      }

      [Fact]
      public void TrimmingRunsWhiteSpaceBeforeMaxLength() {
         var lCfg = Cfg(false);
         var lSer = new CsvSerializer<Short>(lCfg);
         // Two spaces on each side of six letters, while Short.Text has Data(3).
         const string cText = "  abcdef  \n";
         // The default WhiteSpace trimming keeps all six letters, since MaxLength is not set.
         Assert.Equal("abcdef", Read(lSer, cText)[0].Text);
         lCfg.Trimming = Trimming.WhiteSpace | Trimming.MaxLength;
         // White space is trimmed first and the length cut after, giving "abc"; with MaxLength
         // alone the leading spaces count, giving "  a".
         Assert.Equal("abc", Read(lSer, cText)[0].Text);
         lCfg.Trimming = Trimming.MaxLength;
         Assert.Equal("  a", Read(lSer, cText)[0].Text);
         lCfg.Trimming = 0;
         Assert.Equal("  abcdef  ", Read(lSer, cText)[0].Text);
      }

      [Fact]
      public void BadRecordReportsAndStopParsingEndsLoop() {
         // Records b and d hold text where an int is expected; a, c and e are good.
         const string cText = "a,1,2\nb,x,3\nc,4,5\nd,6,y\ne,7,8";
         var lArgs = new List<CsvBadRecordArgs<Row>>();
         var lSer = new CsvSerializer<Row>(Cfg(false));
         lSer.BadRecord += (pSender, pArgs) => lArgs.Add(pArgs);
         var lRows = Read(lSer, cText);
         Assert.Equal(new[] { "a", "c", "e" }, Array.ConvertAll(lRows, pRow => pRow.Name));
         Assert.Equal(2, lArgs.Count);
         Assert.IsType<FormatException>(lArgs[0].Error);
         Assert.Equal(new[] { "b", "x", "3" }, lArgs[0].BadRecord);
         // BadObject holds the fields filled before the failing one: for b only the name, for d
         // the name and age 6.
         Assert.Equal("b", lArgs[0].BadObject.Name);
         Assert.Equal(0, lArgs[0].RecordsParsed);
         Assert.Equal(new[] { "d", "6", "y" }, lArgs[1].BadRecord);
         Assert.Equal(6, lArgs[1].BadObject.Age);
         Assert.Equal(1, lArgs[1].RecordsParsed);

         lArgs.Clear();
         // Handlers add up, so the first still records each report; the second sets StopParsing at
         // b, leaving only a read and one report.
         lSer.BadRecord += (pSender, pArgs) => pArgs.StopParsing = true;
         lRows = Read(lSer, cText);
         Assert.Single(lRows);
         Assert.Single(lArgs);
      }
   }
}
