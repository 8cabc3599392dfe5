/*
 * Ties the shared presenter to profile definitions, so their nodes offer Import as well as Open
 * and Properties.
 */
using ObraZo.Shell.Gui;
using DalreNix.Plugins.XBeach.Gravel.Models;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public class XBeachGravel1DProfileNodePresenter : XBeachGravel1DModelItemNodePresenter<ProfileDefinition>
    {
        public XBeachGravel1DProfileNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
        }
    }
}
