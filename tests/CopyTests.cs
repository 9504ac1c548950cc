/*
 * Tests CopyBuilder's copiers. It checks renaming, ignoring, truncation and the after-copy
 * callback on OldRec to NewRec, and null results for type pairs without a matching Copy attribute.
 * It also checks that eight threads asking at once get one copier, and a two-step copy through
 * three Customer versions that differ only by namespace. All tests go through the shared
 * CopyBuilder.Value, so the same pair is asked for by several tests.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using tattva2.copy;
using Xunit;

namespace tattva2.Tests.V1 {
   public class Customer {
      public string Name { get; set; }
   }
}

namespace tattva2.Tests.V2 {
   [Copy(typeof(V1.Customer))]
   public class Customer {
      public string Name { get; set; }
   }
}

namespace tattva2.Tests.V3 {
   [Copy(typeof(V2.Customer))]
   public class Customer {
      public string Name { get; set; }
   }
}

namespace tattva2.Tests {
   public class CopyTests {
      public class OldRec {
         public string Name { get; set; }
         public int Code { get; set; }
         public string Secret { get; set; }
         public string Note { get; set; }
         public string Size { get; set; }
      }

      /// <summary>
      /// NewRec covers each rule: Ident takes Code, Secret keeps its initializer, Note is cut to 3
      /// characters by Data, and Size is not filled because the source is a string. Extra has no
      /// source, and Seen is set only by the callback.
      /// </summary>
      [Copy(typeof(OldRec))]
      public class NewRec {
         public string Name { get; set; }
         [CopyValue("Code")]
         public int Ident { get; set; }
         [CopyIgnore]
         public string Secret { get; set; } = "kept";
         [Data(3)]
         public string Note { get; set; }
         public int Size { get; set; }
         public string Extra { get; set; } = "own";
         public string Seen { get; set; }
      }

      public class Plain {
         public string Name { get; set; }
      }

      [Copy(typeof(OldRec))]
      public class NewOnce {
         public string Name { get; set; }
      }

      // Used by one test only, so its copier is first asked for there, on several threads at once.
      [Copy(typeof(Plain))]
      public class FromPlain {
         public string Name { get; set; }
      }

      private static OldRec OldOne() {
         return new OldRec { Name = "Ann", Code = 7, Secret = "x", Note = "abcdef", Size = "9" };
      }

      [Fact]
      public void Copy_CopiesRenamesIgnoresTruncatesAndCallsBack() {
         var lOld = OldOne();
         var lNew = CopyBuilder.Value.GetCopyType<OldRec, NewRec>()
            .Copy(lOld, (pO, pN) => pN.Seen = pO.Name + pN.Ident);

         Assert.Equal("Ann", lNew.Name);
         Assert.Equal(7, lNew.Ident);
         Assert.Equal("kept", lNew.Secret);
         // Data(3) cuts "abcdef" to "abc" in the copy only; the next asserts show the source keeps
         // its full note.
         Assert.Equal("abc", lNew.Note);
         // Size stays 0, since OldRec.Size is a string and this property an int.
         Assert.Equal(0, lNew.Size);
         Assert.Equal("own", lNew.Extra);
         // The callback sees Ident already set to 7, so it runs after the values are copied.
         Assert.Equal("Ann7", lNew.Seen);
         Assert.Equal("abcdef", lOld.Note);
      }

      [Fact]
      public void Copy_NullCallbackStillCopies() {
         var lNew = CopyBuilder.Value.GetCopyType<OldRec, NewRec>().Copy(OldOne(), null);

         Assert.Equal("Ann", lNew.Name);
         Assert.Null(lNew.Seen);
      }

      [Fact]
      public void GetCopyType_NullWithoutCopyOrForAnotherOldType() {
         // Plain has no Copy attribute, and NewOnce names only OldRec, so only the middle pair
         // yields a copier; asking again after it is built still gives null for Plain.
         Assert.Null(CopyBuilder.Value.GetCopyType<OldRec, Plain>());
         Assert.Null(CopyBuilder.Value.GetCopyType<Plain, NewOnce>());
         Assert.NotNull(CopyBuilder.Value.GetCopyType<OldRec, NewOnce>());
         Assert.Null(CopyBuilder.Value.GetCopyType<Plain, NewOnce>());
      }

      [Fact]
      public void GetCopyType_BuildsOneCopierForThreadsAskingAtOnce() {
         // The barrier releases all eight tasks together, and LongRunning gives each its own
         // thread so the calls overlap; Distinct leaving one element shows every thread got the
         // same copier.
         var lGo = new Barrier(8);
         var lTasks = Enumerable.Range(0, 8).Select(i => Task.Factory.StartNew(() => {
            lGo.SignalAndWait();
            return CopyBuilder.Value.GetCopyType<Plain, FromPlain>();
         }, TaskCreationOptions.LongRunning)).ToArray();
         Assert.Single(lTasks.Select(lTask => lTask.Result).Distinct());
      }

      [Fact]
      public void Copy_ChainOfSameNamedVersionsCopiesThroughBothSteps() {
         // Each step copies Name by its matching name.
         var lC2 = CopyBuilder.Value.GetCopyType<V1.Customer, V2.Customer>().Copy(new V1.Customer { Name = "z" }, null);
         var lC3 = CopyBuilder.Value.GetCopyType<V2.Customer, V3.Customer>().Copy(lC2, null);

         Assert.Equal("z", lC3.Name);
      }
   }
}
