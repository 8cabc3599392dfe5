/*
 * Holds the display names and icons shared by the profile and parameters node presenters. The
 * fields are static and writable, so a change is seen only by presenters constructed afterwards.
 */
using System.Drawing;
using DalreNix.Plugins.XBeach.Gravel.Gui.Properties;

namespace DalreNix.Plugins.XBeach.Gravel.Gui.NodePresenters
{
    public static class XBeachGravelItemsHelper
    {
        public static string ProfileDefinitionName = "Profile";

        public static Image ProfileDefinitionImage = Resources.ProfileIcon_small;

        public static string ParametersName = "Parameters";

        public static Image ParametersImage = Resources.Parameters_small;
    }
}
