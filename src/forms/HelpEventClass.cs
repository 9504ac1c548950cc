using System.Windows.Forms;

namespace tattva2.forms {
   /// <summary>
   /// Shows a help file at a keyword when F1 is pressed on the control it is hung on.
   /// </summary>
   internal class HelpEventClass {
      private string mHelpFile = null;
      private string mKeyword = null;

      public HelpEventClass(string pHelpFile, string pKeyword) {
         mHelpFile = pHelpFile;
         mKeyword = pKeyword;
      }

      public void HelpRequested(object pSender, HelpEventArgs pArgs) {
         Help.ShowHelp(pSender as Control, mHelpFile, HelpNavigator.KeywordIndex, mKeyword);
         pArgs.Handled = true;
      }
   }
}
