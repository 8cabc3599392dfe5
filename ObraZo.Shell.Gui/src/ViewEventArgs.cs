using System;  
using ObraZo.Controls;

namespace ObraZo.Shell.Gui {
        
    /// <summary>
    /// Event sender wants to pass on a view.
    /// </summary>
    public class ViewEventArgs : EventArgs {
        
        /// <summary>
        /// new view
        /// </summary>
        public IView View {get;set;}
        
        /// <summary>
        /// old view
        /// </summary>
        public IView OldView {get;set;}
    }
}
