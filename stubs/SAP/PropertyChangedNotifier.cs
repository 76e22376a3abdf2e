// Stand-in for the SAP.PropertyChangedNotifier base class: raises PropertyChanged by name.
using System.ComponentModel;

namespace SAP
{
    public abstract class PropertyChangedNotifier : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
