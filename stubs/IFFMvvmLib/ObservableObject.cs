// Stand-in for IFFMvvmLib, which no registry serves: the base class of the view models,
// telling the bindings when a property changed.
using System.ComponentModel;

namespace IFFMvvmLib
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
