/*
 * Drives the gravel views through GuiTestContext and checks that edits in the controls reach the
 * model. It covers the profile view, the parameter table with adding and removing, and the tide
 * generation dialog.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DalreNix.Plugins.XBeach.Common.Gui.Forms;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Gravel.Gui.Forms;
using DalreNix.Plugins.XBeach.Gravel.Models;
using ObraZo.Controls.Swf.Table;
using Xunit;

namespace DalreNix.Plugins.XBeach.Gui.Tests
{
    /// <summary>
    /// xUnit runs tests in the same collection one after another rather than in parallel.
    /// </summary>
    [Collection("Gui")]
    public class GravelViewsTest
    {
        [Fact]
        public void TheProfileViewEditsTheCharacteristicsAndImportsAMeasurement()
        {
            using (var gui = new GuiTestContext())
            {
                var view = gui.OpenView<ProfileDefinitionView>(gui.Model.ProfileDefinition);
                var crestLevel = (TextBox)view.Controls.Find("CrestLevel", true).Single();

                Assert.Equal("Profile", view.Text);
                Assert.Equal("5", crestLevel.Text);
                crestLevel.Text = "6.5";
                // Validation pushes the typed text into the profile definition; the top of the
                // calculation profile then follows the new crest level.
                view.ValidateChildren();
                Assert.Equal(6.5, gui.Model.ProfileDefinition.CrestLevel);
                Assert.Equal(6.5, gui.Model.ProfileDefinition.GetCalculationProfile().ZMaximal);

                // Clicking Import hands the profile definition's data item to the import in
                // GuiTestContext.
                view.Controls.OfType<Control>().SelectMany(c => c.Controls.OfType<Button>()).Single(b => b.Text == "Import...").PerformClick();
                Assert.Same(gui.Model.ProfileDefinition, gui.ImportedDataItem.Value);

                // Choosing construction from a measurement sets the flag and disables the crest
                // level box.
                view.Controls.OfType<Control>().SelectMany(c => c.Controls.OfType<RadioButton>()).Single(b => b.Text == "From measurement").Checked = true;
                Assert.True(gui.Model.ProfileDefinition.ConstructFromMeasurement);
                Assert.False(crestLevel.Enabled);
            }
        }

        [Fact]
        public void TheParameterViewEditsAddsAndRemovesParameters()
        {
            using (var gui = new GuiTestContext())
            {
                var view = gui.OpenView<ParameterInputView>(gui.Model.GravelParameters);
                var rows = (BindingList<ParameterInputView.ParameterRow>)GuiTestContext.Find<TableView>(view).Data;

                // The table holds one row per model parameter; a row's string value is converted
                // into the double parameter.
                Assert.Equal(gui.Model.Parameters.Count, rows.Count);
                rows.Single(r => r.Name == "D50").Value = "0.02";
                Assert.Equal(0.02, gui.Model.GetParameter<double>("D50").Value);

                view.AddParameter("tintm", "60");
                Assert.Equal("60", gui.Model.GetParameter<string>("tintm").Value);

                var front = ((BindingList<ParameterInputView.ParameterRow>)GuiTestContext.Find<TableView>(view).Data).Single(r => r.Name == "front");
                view.RemoveParameter(front);
                // Removing "front" leaves it on the model, while D50 is removed.
                Assert.True(gui.Model.HasParameter("front"));
                view.RemoveParameter(((BindingList<ParameterInputView.ParameterRow>)GuiTestContext.Find<TableView>(view).Data).Single(r => r.Name == "D50"));
                Assert.False(gui.Model.HasParameter("D50"));
            }
        }

        [Fact]
        public void TheTideGenerationControlGeneratesAHarmonicTide()
        {
            using (var dialog = new TideGenerationDialog())
            {
                var inputs = dialog.GenerationControl.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<NumericUpDown>().ToArray();
                inputs[0].Value = 1.5m;
                inputs[1].Value = 0.5m;
                inputs[2].Value = 7200;
                inputs[3].Value = 3600;
                inputs[4].Value = 7200;
                inputs[5].Value = 1800;

                // With inputs 1.5, 0.5, 7200, 3600, 7200 and 1800, the expected levels match 1.5 +
                // 0.5·cos(2π(t − 3600)/7200) at 1800 s steps: 1.0 at 0 s and 2.0 at 3600 s.
                Assert.Equal(new[] { 0.0, 1800.0, 3600.0, 5400.0, 7200.0 }, dialog.Times);
                // Rounding to ten decimals removes floating-point noise, such as cos(π/2) not
                // being exactly zero.
                Assert.Equal(new[] { 1.0, 1.5, 2.0, 1.5, 1.0 }, dialog.Levels.Select(l => Math.Round(l, 10)));
                Assert.Equal(DialogResult.Cancel, dialog.CancelButton.DialogResult);
            }
        }
    }
}
