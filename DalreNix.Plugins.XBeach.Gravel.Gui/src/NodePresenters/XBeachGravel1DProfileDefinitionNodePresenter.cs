/*
 * Shows a model's ProfileDefinition in the project tree under the shared profile name and icon;
 * import is turned on while export stays off, unlike the parameters node, which has neither.
 */
using DalreNix.Plugins.XBeach.Common.Gui.NodePresenters;
using DalreNix.Plugins.XBeach.Gravel.Models;
using ObraZo.Controls;
using ObraZo.Shell.Gui;
using Mono.Addins;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public class XBeachGravel1DProfileDefinitionNodePresenter :
        XBeach1DModelItemNodePresenter<ProfileDefinition>
    {
        public XBeachGravel1DProfileDefinitionNodePresenter(GuiPlugin guiPlugin) : base(guiPlugin)
        {
            HasImport = true;
            HasExport = false;
            NodeText = XBeachGravelItemsHelper.ProfileDefinitionName;
            NodeImage = XBeachGravelItemsHelper.ProfileDefinitionImage;
        }
    }
}
