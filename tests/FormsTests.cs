/*
 * Tests the WinForms helpers. FormBinding binds a Person's properties to named controls on a form,
 * including controls nested in a panel and the Address members reached through Contains.
 * DgvcHelper builds and validates DataGridView columns from DataGridViewColumn attributes, and
 * DgvUtils builds columns from DGVC attributes. xUnit makes a new instance per test, so each test
 * gets fresh controls and form, and Dispose releases the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using tattva2.forms;
using Xunit;

namespace tattva2.Tests {
   public class FormsTests : IDisposable {
      /// <summary>
      /// Street binds to the control named from prefix, name and suffix, txtRoad1; DataUpdate Never
      /// keeps typed text out of the object until WriteValue.
      /// </summary>
      public class Address {
         [Control("txt", "Road", "1", "Text", DataUpdate = DataSourceUpdateMode.Never)]
         public string Street { get; set; }
      }

      /// <summary>
      /// Name, Active and City bind to txtName, cbxActive and cmbCity by their attribute prefixes,
      /// and Contains makes the binding reach into Home. HelpFile and Data(4) feed the help and
      /// MaxLength tests.
      /// </summary>
      public class Person {
         [Control("txt", null, null, "Text", HelpFile = "none.chm", DataUpdate = DataSourceUpdateMode.Never)]
         [Data(4)]
         public string Name { get; set; }
         [CheckBox]
         public bool Active { get; set; }
         [ComboBox]
         public string City { get; set; }
         [Contains]
         public Address Home { get; set; }
      }

      /// <summary>
      /// Amount belongs to two column sets. In "s" it is second by Order, with width 50 and input
      /// length 5, and a row is invalid when it holds 0; in "u" it is the only column, headed Sum.
      /// </summary>
      public class Row {
         [DataGridViewColumn("s", "Amount", Order = 2, Width = 50, InputLength = 5, Validate = true, InvalidValue = 0)]
         [DataGridViewColumn("u", "Sum")]
         public int Amount { get; set; }
         /// <summary>
         /// Kind comes first in "s" by Order 1, is built as a combo column when a list is given,
         /// and is validated, so a null Kind fails.
         /// </summary>
         [DataGridViewColumn("s", "Kind", Order = 1, ColType = typeof(DataGridViewComboBoxColumn), Validate = true)]
         public string Kind { get; set; }
      }

      /// <summary>
      /// Qty sets every listed column property for table style t. Done has a check-box attribute
      /// for t and a plain one with no table style, which GetSet(null) picks.
      /// </summary>
      public class Line {
         [DGVC(TableStyle = "t", HeaderText = "Qty", Width = 40, InputLength = 3, Frozen = true, ReadOnly = true,
               SortMode = DataGridViewColumnSortMode.NotSortable, ToolTipText = "tip", Visible = false, DividerWidth = 2)]
         public int Qty { get; set; }
         [DGVC(typeof(DataGridViewCheckBoxColumn), TableStyle = "t", HeaderText = "Done")]
         [DGVC(HeaderText = "Plain")]
         public bool Done { get; set; }
      }

      private Form mForm = new Form();
      private TextBox mTxt = new TextBox { Name = "txtName" };
      private TextBox mStreet = new TextBox { Name = "txtRoad1" };
      private CheckBox mCbx = new CheckBox { Name = "cbxActive" };
      private ComboBox mCmb = new ComboBox { Name = "cmbCity" };
      private Person mPerson = new Person { Name = "Ann", Active = true, City = "Rome", Home = new Address { Street = "Main" } };

      /// <summary>
      /// The panel checks that controls are found below the form's top level, and the form is shown
      /// before FormBinding is built.
      /// </summary>
      private FormBinding<Person> NewBinding() {
         var lPanel = new Panel();
         lPanel.Controls.AddRange(new Control[] { mTxt, mCbx, mCmb, mStreet });
         mForm.Controls.Add(lPanel);
         mForm.Show();
         return new FormBinding<Person>(mForm);
      }

      public void Dispose() {
         mForm.Dispose();
      }

      [Fact]
      public void FormBinding_ShowsWritesReadsAndUnbinds() {
         var lBinding = NewBinding();
         lBinding.Bind(mPerson);
         Assert.Equal(new object[] { "Ann", true, "Rome", "Main" },
                      new object[] { mTxt.Text, mCbx.Checked, mCmb.Text, mStreet.Text });

         // Typed text does not reach mPerson.Name because of DataUpdate Never; WriteValue then
         // copies all four control values into the object.
         mTxt.Text = "Bob";
         mCbx.Checked = false;
         mCmb.Text = "Oslo";
         mStreet.Text = "High";
         Assert.Equal("Ann", mPerson.Name);
         lBinding.WriteValue(mPerson);
         Assert.Equal(new object[] { "Bob", false, "Oslo", "High" },
                      new object[] { mPerson.Name, mPerson.Active, mPerson.City, mPerson.Home.Street });

         // ReadValue refills the controls from the object, undoing Cy and Low, and binding a new
         // Person switches every control to it, nested Street included.
         mTxt.Text = "Cy";
         mStreet.Text = "Low";
         lBinding.ReadValue(mPerson);
         Assert.Equal("Bob", mTxt.Text);
         Assert.Equal("High", mStreet.Text);
         lBinding.Bind(new Person { Name = "Dan", Home = new Address { Street = "Side" } });
         Assert.Equal("Dan", mTxt.Text);
         Assert.Equal("Side", mStreet.Text);

         // Unbind must clear the bindings of every control.
         lBinding.Unbind();
         foreach (Control lCtrl in new Control[] { mTxt, mCbx, mCmb, mStreet }) {
            Assert.Empty(lCtrl.DataBindings);
         }
      }

      [Fact]
      public void FormBinding_RaisesChangedAndSetsLength() {
         var lBinding = NewBinding();
         lBinding.Bind(mPerson);
         var lCount = 0;
         // Changed fires once per edit, three in all, including Name and Street whose updates are
         // set to Never.
         lBinding.Changed += (pSender, pArgs) => lCount++;
         mTxt.Text = "Bob";
         mCbx.Checked = false;
         mStreet.Text = "High";
         Assert.Equal(3, lCount);

         // SetDataAttributes copies Data(4) into MaxLength; Street has no Data, so its text box
         // keeps the default length.
         lBinding.SetDataAttributes();
         Assert.Equal(4, mTxt.MaxLength);
         Assert.Equal(new TextBox().MaxLength, mStreet.MaxLength);
      }

      [Fact]
      public void HelpRequested_MarksHandled() {
         NewBinding();
         var lArgs = new HelpEventArgs(Point.Empty);
         // OnHelpRequested is protected, so reflection raises the event on txtName, whose
         // attribute sets HelpFile; the binding is expected to mark it handled.
         typeof(Control).GetMethod("OnHelpRequested", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(mTxt, new object[] { lArgs });
         Assert.True(lArgs.Handled);
      }

      [Fact]
      public void DgvcHelper_CreatesColumnsByOrder() {
         var lHelper = new DgvcHelper<Row>();
         // Combo data is looked up by property name, and "D" and "V" become the combo column's
         // DisplayMember and ValueMember.
         var lCmbList = new Dictionary<string, object> { { "Kind", new[] { "a", "b" } } };
         var lCols = lHelper.CreateGridViewColumns("s", lCmbList, "D", "V");

         var lCmb = Assert.IsType<DataGridViewComboBoxColumn>(lCols[0]);
         // The column name is "dgvc" plus the property name, and DataPropertyName is the property
         // name.
         Assert.Equal(new object[] { lCmbList["Kind"], "Kind", "dgvcKind", "Kind", "D", "V" },
                      new object[] { lCmb.DataSource, lCmb.HeaderText, lCmb.Name, lCmb.DataPropertyName, lCmb.DisplayMember, lCmb.ValueMember });
         var lTbx = Assert.IsType<DataGridViewTextBoxColumn>(lCols[1]);
         Assert.Equal(new object[] { "Amount", "Amount", 50, 5 },
                      new object[] { lTbx.HeaderText, lTbx.DataPropertyName, lTbx.Width, lTbx.MaxInputLength });

         // Called without combo lists, the first column of set "s" comes back as a text box
         // column.
         Assert.IsType<DataGridViewTextBoxColumn>(lHelper.CreateGridViewColumns("s")[0]);
         Assert.Equal("Sum", Assert.Single(lHelper.CreateGridViewColumns("u")).HeaderText);
      }

      [Fact]
      public void DgvcHelper_ValidatesWithAndAndOr() {
         var lHelper = new DgvcHelper<Row>();
         var lGood = new Row { Amount = 1, Kind = "a" };
         var lNoKind = new Row { Amount = 1 };
         var lBad = new Row { Amount = 0 };
         var lRows = new[] { lGood, lNoKind, lBad };

         // With true a row must pass every validated column, so only lGood remains. With false one
         // passing column is enough, so lNoKind passes on Amount, while lBad fails both.
         Assert.Equal(new[] { lGood }, lHelper.ValidateGridViewData(lRows, "s", true));
         Assert.Equal(new[] { lGood, lNoKind }, lHelper.ValidateGridViewData(lRows, "s", false));
      }

      [Fact]
      public void DgvUtils_GetSetBuildsColumnsFromDgvc() {
         // Columns come in declaration order, and Done's check-box attribute is the one that
         // belongs to t.
         var lCols = new DgvUtils().GetSet<Line>("t");

         Assert.Equal(2, lCols.Length);
         var lQty = Assert.IsType<DataGridViewTextBoxColumn>(lCols[0]);
         Assert.Equal(new object[] { "Qty", "Qty", 40, 3, true, true, DataGridViewColumnSortMode.NotSortable, "tip", false, 2 },
                      new object[] { lQty.DataPropertyName, lQty.HeaderText, lQty.Width, lQty.MaxInputLength, lQty.Frozen,
                                     lQty.ReadOnly, lQty.SortMode, lQty.ToolTipText, lQty.Visible, lQty.DividerWidth });
         var lDone = Assert.IsType<DataGridViewCheckBoxColumn>(lCols[1]);
         Assert.Equal("Done", lDone.HeaderText);

         var lPlain = Assert.Single(new DgvUtils().GetSet<Line>(null));
         Assert.Equal("Plain", lPlain.HeaderText);
      }
   }
}
