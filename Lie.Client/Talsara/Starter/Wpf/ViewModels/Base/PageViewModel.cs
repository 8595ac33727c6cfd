using System;
using System.Linq;
using System.Threading.Tasks;
using Talsara.UI;
using Talsara.Wpf;
using Talsara.Animations.Controls;

namespace Talsara.Starter.Wpf.ViewModels.Base
{
    /// <summary>
    /// Partial Implementierung eines BaseViewModel für die einfache Implementierung einer Tabnavigation bzw. Fixierter Seitennavigation innerhalb einer Anwendung.
    /// </summary>
    public abstract class PageViewModel : PortableViewModel, IDelayedLoading
    {
        #region Member-Variables

        /// <summary>
        /// Diese Variable beinhaltet den EventHandler <see cref="ViewModelLoaded"/>.
        /// </summary>
        private EventHandler<System.EventArgs> viewModelLoaded;

        #endregion

        #region Constructors

        #region PageViewModel() - Standard Constructor

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="PageViewModel"/> Klasse.
        /// </summary>
        protected PageViewModel()
        {
            // A page starts disabled and is only enabled once Loaded runs. This gates commands
            // such as NavigateCommand.
            Enabled = false;
        }

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Tritt ein, wenn das ViewModel fertig geladen wurde. Ein Handler wird nur einmal registriert.
        /// </summary>
        public event EventHandler<System.EventArgs> ViewModelLoaded
        {
            add
            {
                // If the same delegate is added twice it is only registered once, so repeated
                // Loaded calls never run a handler twice.
                if (viewModelLoaded == null || !viewModelLoaded.GetInvocationList().Contains(value))
                {
                    viewModelLoaded += value;
                }
            }
            remove
            {
                viewModelLoaded -= value;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the maybe dirty item.
        /// </summary>
        /// <value>Gibt den möglicherweise veränderten Wert zurück.</value>
        public virtual DataWrapper MaybeDirtyItem
        {
            get
            {
                return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets whether the viewmodel can save its dirty item in its state.
        /// </summary>
        public virtual bool CanSaveDirtyItem()
        {
            return false;
        }

        /// <summary>
        /// Löst das <see cref="ViewModelLoaded"/> Event aus.
        /// </summary>
        public virtual void Loaded()
        {
            // Enabled is set before the event fires, so handlers already see the page as enabled.
            Enabled = true;

            if (viewModelLoaded != null)
            {
                viewModelLoaded(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Wird ausgelöst, wenn die Lokalisation des Projketes geändert wird
        /// </summary>
        internal virtual void OnLocalizationChanged()
        {
            
        }

        /// <summary>
        /// Versucht das aktuelle ViewModel zu verlassen, ohne zu speichern.
        /// </summary>
        public virtual void TryToEscape()
        {
        }

        /// <summary>
        /// Diese Methode ist für das Zurücksetzen des ViewModels zuständig.
        /// </summary>
        public virtual void Unloaded()
        {
            // Undoes the enabling done by Loaded. Reloading later requires calling Loaded again.
            Enabled = false;
        }

        #endregion

        #region IDirtyAwareViewModel methods

        /// <summary>
        /// Saves the current MaybeDirtyItem. 
        /// </summary>
        public Task SaveMaybeDirtyItem()
        {
            if (MaybeDirtyItem == null)
            {
                // MaybeDirtyItem is a virtual property and is read again on the next line.
                // Overrides should therefore return the same item on both reads.
                throw new InvalidOperationException(string.Format("{0} soll ein 'null' Objekt speichern!", this));
            }
                
            if (!MaybeDirtyItem.IsDirty)
            {
                // Saving with no changes counts as a caller error, not a no-op.
                throw new InvalidOperationException(string.Format("{0} soll ein Objekt speichern, dass keine Änderungen enthält!", this));
            }

            return SaveDirtyItem();
        }

        /// <summary>
        /// Saves the current MaybeDirtyItem without further checks.
        /// </summary>
        protected virtual Task SaveDirtyItem()
        {
            // The default performs no save and returns a task that runs an empty action.
            return Task.Factory.StartNew(() =>
            {
            });
        }

        

        #endregion

    }
}
