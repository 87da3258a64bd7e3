using System.Collections.Generic;
using System.ComponentModel;

namespace DroidManager
{
    /// <summary>
    /// Class which stores variables referencing Android Device directory and For Copy, Delete, Move and Rename 
    /// functions.
    /// </summary>
    public class Addressing : INotifyPropertyChanged
    {
        #region fields
        /// <summary>
        /// Address to be viewed in the DirectoryList window
        /// </summary>
        private string _DirectoryListAddress;
        
        /// <summary>
        /// Item Under Focuse in ItemList Window 
        /// </summary>
        private string _CurrentItem;
        
        /// <summary>
        /// Title of new folder
        /// </summary>
        private string _newFolderTitle;
        
        ///<summary>
        /// Check if NewFolder Title textbox is visible to user.
        /// </summary>
        public bool isSetFolderTitleVisible;

        #endregion
        
        /// <summary>
        /// DirectoryListAddress variable after current DirectoryListAddress
        /// Set before DirectoryListAddress is changed
        /// </summary>
        public List<string> previousDirectory;
        
        /// <summary>
        /// DirectoryListAddress location variables after next DirectoryListAddress
        /// Set before DirectoryListAddress is changed
        /// </summary>
        public List<string> nextDirectory;
        
        #region constructor
        /// <summary>
        /// Creates new object of type addressing(sets DirectoryListAddress variable to "/"
        /// and both Next and Previous List to empty List type)
        /// </summary>
        public Addressing()
        {
            // This goes through the setter and raises the change event, but no handler can be
            // attached yet during construction. The setter never uses the history lists, so
            // creating them afterwards is fine.
            DirectoryListAddress = "/";
            nextDirectory = new List<string>();
            previousDirectory = new List<string>();
        }

        #endregion 


        /// <summary>
        /// Calls the event of property change
        /// </summary>
        protected void OnPropertyChanged(string DirectoryListAddress)
        {
            // Copying to a local keeps the null check and the call on the same delegate if a
            // handler is removed in between. Null means nothing is subscribed.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(DirectoryListAddress));
        }

        /// <summary>
        /// event declared by invoking inotifypropertychanged event
        /// </summary> 
        public event PropertyChangedEventHandler PropertyChanged;

        #region setterGetter

        /// <summary>
        /// Local APK directory backing variable
        /// </summary>
        private string _APKDirectory;

        /// <summary>
        /// Local APK directory variable
        /// </summary>
        public string APKLocalDirectory 
        {
            get { return _APKDirectory; }
            set { _APKDirectory = value; }
        }
        
        
        /// <summary>
        /// Only this property notifies listeners. Changes to CurrentItem, NewFolderTitle and
        /// APKLocalDirectory raise no event.
        /// </summary>
        public string DirectoryListAddress
        {
            set
            {
                // A null value is ignored, so the address keeps its previous value and no change
                // is raised.
                if (value != null)
                {
                    _DirectoryListAddress = value;
                    // The name passed must match the property name exactly, or bound WPF controls
                    // will not refresh. Setting an equal value still raises the event.
                    OnPropertyChanged("DirectoryListAddress"); //update the UI when DirectoryListAddress changes
                }
            }

            get
            {
                return _DirectoryListAddress;
            }

        }

        public string CurrentItem
        {
            set
            {
                _CurrentItem = value;
            }

            get
            {
                return _CurrentItem;
            }

        }

        public string NewFolderTitle
        {
            set
            {
                _newFolderTitle = value;
            }

            get
            {
                return _newFolderTitle;
            }

        }

        #endregion

    }
}
