using System;
using System.Drawing;

namespace ObraZo.Controls
{
    /// <summary>
    /// A view of an object (its Data), opened by the host from a <see cref="ViewInfo"/>.
    /// </summary>
    public interface IView : IDisposable
    {
        object Data { get; set; }

        string Text { get; set; }

        Image Image { get; set; }

        bool Visible { get; }

        ViewInfo ViewInfo { get; set; }

        /// <summary>
        /// Brings the given part of the data into sight.
        /// </summary>
        void EnsureVisible(object item);
    }
}
