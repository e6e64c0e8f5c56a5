/*
 * Base class for view models: when NotifyPropertyChanged is called inside a property setter, it
 * reports that property's name by default.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CyvaRia
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
