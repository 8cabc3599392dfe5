using System.ComponentModel;

namespace ObraZo.Controls.Swf
{
    /// <summary>
    /// A property change event kept by <see cref="UpdateBuffer"/> until it is sent on.
    /// </summary>
    public class SenderEventArgsPair
    {
        public object Sender { get; set; }

        public PropertyChangedEventArgs Args { get; set; }
    }
}
