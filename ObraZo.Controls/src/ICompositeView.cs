using ObraZo.Utils.Collections.Generic;

namespace ObraZo.Controls
{
    /// <summary>
    /// A view made of child views.
    /// </summary>
    public interface ICompositeView : IView
    {
        IEventedList<IView> ChildViews { get; }

        bool HandlesChildViews { get; }

        void ActivateChildView(IView childView);
    }
}
