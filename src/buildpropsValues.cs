/*
 * Holds two string lists, Keys and Values. The constructor creates neither, so both are null until
 * a caller assigns them, and nothing keeps their lengths matched.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DroidManager
{
    class buildpropsValues
    {
        List<string> _Keys;
        List<string> _Values;
        public List<string> Keys
        {
            get { return _Keys; }
            set { _Keys = value; }
        }

        public List<string> Values
        {
            get { return _Values; }
            set { _Values = value; }
        }
        public buildpropsValues()
        {

        }
    }
}
