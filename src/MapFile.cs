/*
 * Holds the map code as one string and raises PropertyChanged for MapCode on each set, so bindings
 * to it refresh.
 */
using System.ComponentModel;

namespace T4MMapPad
{
    // The map's code as the code pad holds it
    public class MapFile : INotifyPropertyChanged
    {
        private string _MapCode = "";

        public event PropertyChangedEventHandler PropertyChanged;

        public string MapCode
        {
            get { return _MapCode; }
            set
            {
                // The event is raised even when the new value equals the old one.
                _MapCode = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MapCode)));
            }
        }
    }
}
