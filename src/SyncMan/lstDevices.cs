/*
 * Holds the connected device names as a bindable property, raising PropertyChanged whenever the
 * list is assigned so bound views can refresh.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;

namespace DroidManager.SyncMan
{
    class lstDevices:INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private List<string> _ConnectedDevices;
        public List<string> ConnectedDevices
        {
            get
            {
                return _ConnectedDevices;
            }
            set
            {
                _ConnectedDevices= value;
                // Raised on every assignment, even when the same list is set again; adding or
                // removing items inside the list raises nothing.
                OnPropertyChanged("ConnectedDevices");

                
            }
        }

        void OnPropertyChanged(string p)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
            
        }
    }
   
}
