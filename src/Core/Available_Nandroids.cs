/*
 * Carries the details of one nandroid backup: a name, a path and two recovery-support flags,
 * TWRPSupprt and CWMSupport. All four are plain stored properties with no checks, so any value,
 * null strings included, is kept as given.
 */
using System;

namespace DroidManager.Core
{ 
    class Available_Nandroids
    {
        private String _BackupName;
        public String BackupName
        {
            get { return _BackupName; }
            set { _BackupName = value; }
        }


        private String _BackupPath;
        public String BackupPath
        {
            get { return _BackupPath; }
            set { _BackupPath = value; }
        }

        private bool _TWRPSupport;
        public bool TWRPSupprt
        {
            get { return _TWRPSupport; }
            set { _TWRPSupport = value; }
        }

        private bool _CWMSupport;
        public bool CWMSupport
        {
            get { return _CWMSupport; }
            set { _CWMSupport = value; }
        }
    }
}
