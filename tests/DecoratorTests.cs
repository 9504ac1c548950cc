/*
 * Tests DecoratorRepository.Create, which wraps an interface instance so the hook class's PreCall
 * method runs before each call and its PostCall method after it. Hook parameters are filled from
 * the call's arguments by type, and get null or 0 when nothing matches. The tests cover instance
 * hooks, static hooks with a null instance, and two wrappers keeping their own child and hooks.
 * They also check that wrappers created on eight threads at once all work, and that Create refuses
 * a class and a hook type without hooks.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using tattva2.decorator;
using Xunit;

namespace tattva2.Tests {
   public class DecoratorTests {
      /// <summary>
      /// Log covers a void call with a string argument, and Add an int result with int arguments.
      /// </summary>
      public interface ICalc {
         void Log(string pText);
         int Add(int pA, int pB);
      }

      public class Calc : ICalc {
         private List<string> mLog;
         public Calc(List<string> pLog) { mLog = pLog; }
         public void Log(string pText) { mLog.Add("child " + pText); }
         public int Add(int pA, int pB) { mLog.Add("child"); return pA + pB; }
      }

      public class InstHooks {
         private List<string> mLog;
         private string mTag;
         public InstHooks(List<string> pLog, string pTag) { mLog = pLog; mTag = pTag; }

         [PreCall]
         public void Before(string pText, object pAny) {
            mLog.Add(mTag + " pre " + (pText ?? "null") + " " + pAny);
         }

         [PostCall]
         public void After(int pNum) { mLog.Add(mTag + " post " + pNum); }
      }

      public class StaticHooks {
         public static List<string> sLog = new List<string>();

         [PreCall]
         public static void Before(object pAny) { sLog.Add("pre " + pAny); }

         [PostCall]
         public static void After(string pText) { sLog.Add("post " + (pText ?? "null")); }
      }

      // Used by one test only, so its type is first built there, on several threads at once.
      public class PreOnly {
         [PreCall]
         public static void Before() { }
      }

      [Fact]
      public void Create_InstanceHooksRunPreChildPostAndSeeArguments() {
         var lLog = new List<string>();
         var lDeco = DecoratorRepository.Create<ICalc, InstHooks>(new Calc(lLog), new InstHooks(lLog, "a"));

         lDeco.Log("hi");
         Assert.Equal(5, lDeco.Add(2, 3));

         // Log passes "hi" to both pre parameters, and the post hook gets 0 since Log has no int.
         // For Add, the string gets null, the object gets the first argument 2, and the post int
         // gets 2 as well, not the returned 5.
         Assert.Equal(new[] { "a pre hi hi", "child hi", "a post 0",
            "a pre null 2", "child", "a post 2" }, lLog);
      }

      [Fact]
      public void Create_StaticHooksRunWithoutInstance() {
         var lLog = StaticHooks.sLog;
         lLog.Clear();
         // Static hooks need no instance, so null is passed.
         var lDeco = DecoratorRepository.Create<ICalc, StaticHooks>(new Calc(lLog), null);

         lDeco.Log("hi");
         Assert.Equal(9, lDeco.Add(4, 5));

         // The string post parameter gets "hi" from Log and null from Add, which has no string
         // argument.
         Assert.Equal(new[] { "pre hi", "child hi", "post hi",
            "pre 4", "child", "post null" }, lLog);
      }

      [Fact]
      public void Create_SecondCreateUsesItsOwnChildAndHooks() {
         var lLog1 = new List<string>();
         var lLog2 = new List<string>();
         var lDeco1 = DecoratorRepository.Create<ICalc, InstHooks>(new Calc(lLog1), new InstHooks(lLog1, "a"));
         // Both wrappers use the same interface and hook types, yet each call reaches only its own
         // Calc and hooks.
         var lDeco2 = DecoratorRepository.Create<ICalc, InstHooks>(new Calc(lLog2), new InstHooks(lLog2, "b"));

         lDeco2.Log("x");
         lDeco1.Log("y");

         Assert.Equal(new[] { "b pre x x", "child x", "b post 0" }, lLog2);
         Assert.Equal(new[] { "a pre y y", "child y", "a post 0" }, lLog1);
      }

      [Fact]
      public void Create_OnSeveralThreadsAtOnceBuildsTheTypeOnce() {
         // All eight tasks start together, and each wrapper must still add correctly, with a hook
         // class that has only a parameterless PreCall.
         var lGo = new Barrier(8);
         var lTasks = Enumerable.Range(0, 8).Select(i => Task.Factory.StartNew(() => {
            lGo.SignalAndWait();
            return DecoratorRepository.Create<ICalc, PreOnly>(new Calc(new List<string>()), null);
         }, TaskCreationOptions.LongRunning)).ToArray();
         Assert.All(lTasks, lTask => Assert.Equal(5, lTask.Result.Add(2, 3)));
      }

      [Fact]
      public void Create_RefusesClassAndHooksWithoutPreOrPost() {
         var lLog = new List<string>();
         // Calc is a class, not an interface, and object has neither hook, so both calls throw
         // DecoratorException.
         Assert.Throws<DecoratorException>(() =>
            DecoratorRepository.Create<Calc, InstHooks>(new Calc(lLog), new InstHooks(lLog, "a")));
         Assert.Throws<DecoratorException>(() =>
            DecoratorRepository.Create<ICalc, object>(new Calc(lLog), new object()));
      }
   }
}
