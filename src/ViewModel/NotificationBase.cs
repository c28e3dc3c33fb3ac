/*
 * Base for the view models. Notificar raises PropertyChanged, and when called without an argument
 * CallerMemberName supplies the calling member's name.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace TellaRa.ViewModel
{
    public abstract class NotificationBase : INotifyPropertyChanged
    { 

        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notificar([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
