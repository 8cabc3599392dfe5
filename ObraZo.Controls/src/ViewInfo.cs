using System;
using System.Drawing;

namespace ObraZo.Controls
{
    /// <summary>
    /// Tells the host which view shows data of a type: it creates the view, gives it the view data
    /// and a name, and lets the plugin finish it (AfterCreate).
    /// </summary>
    public abstract class ViewInfo
    {
        public string Description { get; set; }

        public Image Image { get; set; }

        public abstract Type DataType { get; }

        public abstract Type ViewType { get; }

        /// <summary>
        /// A new view showing the data, or null when the data is not of DataType.
        /// </summary>
        public IView CreateView(object data)
        {
            if (!DataType.IsInstanceOfType(data))
            {
                return null;
            }
            var view = (IView)Activator.CreateInstance(ViewType);
            var viewData = GetViewDataFor(data);
            view.Data = viewData;
            view.Text = GetViewNameFor(view, viewData) ?? Description;
            view.Image = Image ?? view.Image;
            view.ViewInfo = this;
            OnAfterCreate(view, data);
            return view;
        }

        /// <summary>
        /// The data that a view of this data shows.
        /// </summary>
        public abstract object GetViewDataFor(object data);

        protected abstract string GetViewNameFor(IView view, object viewData);

        protected abstract void OnAfterCreate(IView view, object data);
    }

    public class ViewInfo<TData, TView> : ViewInfo<TData, TData, TView> where TView : IView
    {
        public ViewInfo()
        {
            GetViewData = data => data;
        }
    }

    public class ViewInfo<TData, TViewData, TView> : ViewInfo where TView : IView
    {
        public Func<TData, TViewData> GetViewData { get; set; }

        public Func<TView, TViewData, string> GetViewName { get; set; }

        public Action<TView, TData> AfterCreate { get; set; }

        public override Type DataType
        {
            get { return typeof(TData); }
        }

        public override Type ViewType
        {
            get { return typeof(TView); }
        }

        public override object GetViewDataFor(object data)
        {
            return GetViewData((TData)data);
        }

        protected override string GetViewNameFor(IView view, object viewData)
        {
            return GetViewName != null ? GetViewName((TView)view, (TViewData)viewData) : null;
        }

        protected override void OnAfterCreate(IView view, object data)
        {
            if (AfterCreate != null)
            {
                AfterCreate((TView)view, (TData)data);
            }
        }
    }
}
