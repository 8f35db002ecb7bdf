/*
 * Base class that raises INotifyPropertyChanged events for derived types; calling
 * RaisePropertyChanged without an argument passes the calling member's name.
 */
using System.ComponentModel;
using System.Net.Http;
using System.Runtime.CompilerServices;

namespace OBBETIX.Standard.RESTServices
{
  public abstract class NotifyPropertyChanged : INotifyPropertyChanged
  {
    protected virtual void RaisePropertyChanged([CallerMemberName]string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangedEventHandler PropertyChanged;
  }
}
