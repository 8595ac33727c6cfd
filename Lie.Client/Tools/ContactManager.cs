/*
 * Keeps one process-wide contact list loaded from EpdContactService and publishes it two ways.
 * ContactsChanged shares the latest snapshot as an array. Contacts is a read-only collection kept
 * in sync on the WPF dispatcher for UI binding. RefreshCommand starts a load only when it is
 * enabled and the user is logged in. Each load replaces the whole list, and any failure is logged
 * rather than thrown.
 */
namespace Lie.Client.Tools
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using System.Reactive.Linq;
  using System.Windows;
  using DynamicData;
  using Talsara.UI;
  using Talsara.UI.Commands;
  using VeldaZo;
  using OnlineServices;
  using ViewModels;
  using ClientEventSource = Shared.Logging.ClientEventSource;

  public sealed class ContactManager : ObservableObject
  {
    #region Singleton

    private static ContactManager _instance;
    private readonly SourceList<LegalPersonPoco> contactList = new SourceList<LegalPersonPoco>();
    private readonly ReadOnlyObservableCollection<LegalPersonPoco> observableContacts;
    private readonly IDisposable observableContactsUpdater;
    /// <summary>
    /// This lock guards both creation of the instance and the isLoading flag in Refresh.
    /// </summary>
    private static readonly object _instanceLock = new object();
    private bool isLoading;

    private ContactManager ()
    {
      RefreshCommand = new RelayCommand( Refresh, () => Enabled && MainViewModel.Instance.IsLoggedIn );
      // Replay(1).RefCount() hands each new subscriber the most recent array at once, while
      // sharing a single upstream subscription among all subscribers.
      ContactsChanged = contactList.Connect()          // picks up changes
        .ToCollection().Select( l => ( l?.ToArray() ) ?? new LegalPersonPoco[ 0 ] ) // Make array instead of list
        .Replay( 1 )
        .RefCount();
      // The constructor reads Application.Current.Dispatcher, so the first access to Instance
      // needs a running WPF application.
      observableContactsUpdater = contactList.Connect()                    // picks up changes
        .ObserveOn( Application.Current.Dispatcher ) // must be observed on UI
        .Bind( out observableContacts )              // update observable collection bindings
        .Subscribe();
    }

    #endregion

    #region Properties

    public IEnumerable<LegalPersonPoco> Contacts
    {
      get { return observableContacts; }
    }

    public IObservable<LegalPersonPoco[]> ContactsChanged { get; }

    public static ContactManager Instance
    {
      get
      {
        // Double-checked locking: the unlocked check skips the lock once the instance exists, and
        // the second check stops two threads from both creating one.
        if ( _instance == null )
        {
          lock ( _instanceLock )
          {
            if ( _instance == null )
            {
              _instance = new ContactManager();
            }
          }
        }
        return _instance;
      }
    }

    public RelayCommand RefreshCommand { get; }

    #endregion

    protected override void Dispose (bool disposeManaged)
    {
      if ( Disposed )
        return;
      observableContactsUpdater.Dispose();
      RefreshCommand.Dispose();
      base.Dispose( disposeManaged );
    }

    /// <summary>
    /// isLoading is checked outside the lock as a fast exit and again inside it, so overlapping
    /// calls start only one load.
    /// </summary>
    private async void Refresh ()
    {
      // single loading
      if ( isLoading ) return;
      if ( !MainViewModel.Instance.IsLoggedIn ) return;
      lock ( _instanceLock )
      {
        if ( isLoading ) return;
        isLoading = true;
      }
      try
      {
        // load data
        var contacts = await EpdContactService.Instance.GetContactListAsync();
        // A null result becomes an exception, so it goes through the logging path and the current
        // list is left unchanged.
        if ( contacts == null )
          throw new InvalidOperationException( "No contacts delivered from service!" );
        // Bulk updates are sent through in a single event
        contactList.Edit
        ( l =>
          {
            // Subscribers never see the cleared, empty list on its own, only the replaced
            // contents.
            l.Clear();
            l.AddRange( contacts );
          }
        );
      }
      catch ( Exception e )
      {
        ClientEventSource.Log.OnContactLoadFailed( e );
      }
      finally
      {
        // Resetting in finally lets later refreshes run after a failed load.
        isLoading = false;
      }
    }
  }
}
