/*
 * Wraps a column definition so its visibility can be toggled, and each real change triggers both a
 * property notification and a document update request; the name is exposed read-only.
 */
using Lie.Client.Domain.Base;
using VeldaZo;

namespace Lie.Client.Domain
{
    public class LcaTableColumnWrapper : DocumentNotifyingDataWrapper<LcaColumnDefinitionPoco>
    {
        #region Public Constructors

        public LcaTableColumnWrapper(LcaColumnDefinitionPoco data) : base(data)
        {
        }
        #endregion

        #region Public Properties

        public bool IsVisible
        {
            get { return Data.IsVisible; }
            set
            {
                // Returning early on an unchanged value avoids a needless notification and
                // document refresh.
                if (Data.IsVisible == value) return;
                Data.IsVisible = value;
                OnPropertyChanged(() => IsVisible);
                OnDocumentUpdateRequired();
            }
        }

        public string Name => Data.Name;
        #endregion
    }
}
