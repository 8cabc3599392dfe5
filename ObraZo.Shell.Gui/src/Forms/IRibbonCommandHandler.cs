using System.Collections.Generic;
using ObraZo.Controls;

namespace ObraZo.Shell.Gui.Forms
{
    /// <summary>
    /// The ribbon of a plugin and the commands it drives.
    /// </summary>
    public interface IRibbonCommandHandler
    {
        IEnumerable<ICommand> Commands { get; }

        object GetRibbonControl();

        void ValidateItems();

        bool IsContextualTabVisible(string tabGroupName, string tabName);
    }
}
