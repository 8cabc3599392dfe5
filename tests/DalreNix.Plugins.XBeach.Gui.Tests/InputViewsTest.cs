/*
 * Checks that the tide and waves input views write their edits straight into the gravel model held
 * by GuiTestContext, and that the tide view's import button asks the command handler to import
 * into the shown tide.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DalreNix.Plugins.XBeach.Common.Gui.Forms;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;
using DalreNix.Plugins.XBeach.Common.Models;
using DalreNix.Plugins.XBeach.Common.Models.WaveInput;
using ObraZo.Controls.Swf.Table;
using ObraZo.Functions.Binding;
using Xunit;

namespace DalreNix.Plugins.XBeach.Gui.Tests
{
    /// <summary>
    /// All GUI test classes share the "Gui" collection, so xUnit does not run them in parallel with
    /// each other.
    /// </summary>
    [Collection("Gui")]
    public class InputViewsTest
    {
        [Fact]
        public void TheTideViewEditsTheTideSeriesAndTheBackBoundary()
        {
            using (var gui = new GuiTestContext())
            {
                var view = gui.OpenView<TideInputView>(gui.Model.Tide);
                // The cast fails if the first TableView found in the tide view holds anything
                // other than a FunctionBindingList.
                var rows = (FunctionBindingList)GuiTestContext.Find<TableView>(view).Data;

                Assert.Equal(5, rows.Count);
                Assert.Equal("Tide", view.Text);
                // Column 1 of the first row is written; the assertion below reads it back as the
                // first value of the tide's first component.
                rows[0][1] = 1.2;
                GuiTestContext.Find<ComboBox>(view).SelectedIndex = 2;

                Assert.Equal(1.2, gui.Model.Tide.Components[0].GetValues<double>().First());
                Assert.Equal(BackBoundaryType.Dry, gui.Model.Tide.BackBoundaryType);
            }
        }

        [Fact]
        public void TheTideViewsImportButtonImportsIntoTheShownTide()
        {
            using (var gui = new GuiTestContext())
            {
                var view = gui.OpenView<TideInputView>(gui.Model.Tide);

                view.Controls.Find("buttonImport", true).OfType<Button>().Single().PerformClick();

                // GuiTestContext.ImportToDataItem stored the data item that the button asked to
                // import into.
                Assert.Same(gui.Model.Tide, gui.ImportedDataItem.Value);
            }
        }

        [Fact]
        public void TheWavesViewAddsAndEditsSpectra()
        {
            using (var gui = new GuiTestContext())
            {
                var view = gui.OpenView<WavesInputView>(new XBeach1DModelWaveInputListWrapper(gui.Model));
                var rows = (BindingList<XBeachWaveInputSpectral>)GuiTestContext.Find<TableView>(view).Data;
                var spectra = ((XBeachWaveInputList)gui.Model.WaveInput).SpectrumList;

                var added = rows.AddNew();
                added.Time = 1800;
                added.SignificantWaveHeight = 2.0;
                // EndNew commits the row begun by AddNew. The model held one spectrum before, so
                // the new one lands at index 1 of SpectrumList.
                rows.EndNew(rows.IndexOf(added));
                rows[0].WavePeriod = 8;

                Assert.Equal(2, spectra.Count);
                Assert.Equal(2.0, spectra[1].SignificantWaveHeight);
                Assert.Equal(8.0, spectra[0].WavePeriod);
            }
        }
    }
}
