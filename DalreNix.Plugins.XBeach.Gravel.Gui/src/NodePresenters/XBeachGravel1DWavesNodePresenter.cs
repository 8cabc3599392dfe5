/*
 * Ties the shared presenter to wave input lists, whose nodes offer only Open and Properties.
 */
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Api.Models.WaveInput;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public class XBeachGravel1DWavesNodePresenter : XBeachGravel1DModelItemNodePresenter<XBeachWaveInputList>
    {
        public XBeachGravel1DWavesNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
        }
    }
}
