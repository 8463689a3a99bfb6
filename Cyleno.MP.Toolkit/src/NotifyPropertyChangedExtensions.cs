/*
 * Raises PropertyChanged for one property name. With no subscribers the handler is null and the
 * call does nothing.
 */
using System.ComponentModel;

namespace Cyleno.MP.Toolkit
{
    public static class NotifyPropertyChangedExtensions
    {
        public static void Notify(
            this PropertyChangedEventHandler handler,
            object sender, string propertyName)
        {
            handler?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
}
