namespace DalreNix.Plugins.XBeach.Gravel.Gui.PropertyClasses
{
}
