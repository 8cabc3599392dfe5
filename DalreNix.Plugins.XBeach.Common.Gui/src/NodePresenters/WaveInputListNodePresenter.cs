/*
 * Shows a 1D model's wave input list as a tree node with the shared waves label and icon; the node
 * offers neither import nor export actions.
 */
using ObraZo.Controls;
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Common.Gui.Wrappers;

namespace DalreNix.Plugins.XBeach.Common.Gui.NodePresenters
{
    public class WaveInputListNodePresenter : XBeach1DModelItemNodePresenter<XBeach1DModelWaveInputListWrapper>
    {
        public WaveInputListNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
            HasImport = false;
            HasExport = false;
            NodeImage = XBeachCommonItemsHelper.WavesInputImage;
            NodeText = XBeachCommonItemsHelper.WavesInputName;

        }
    }
}
