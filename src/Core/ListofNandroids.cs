/*
 * An observable collection of Available_Nandroids that also holds a separate such collection,
 * exposed through AvailableBackupzz.
 */
using System.Collections.ObjectModel;

namespace DroidManager.Core
{
  internal class ListofNandroids : ObservableCollection<Available_Nandroids>
  {
    private ObservableCollection<Available_Nandroids> _AvailableBackupzz;

    public ObservableCollection<Available_Nandroids> AvailableBackupzz
    {
      get
      {
        return this._AvailableBackupzz;
      }
      set
      {
        this._AvailableBackupzz = value;
      }
    }
  }
}
