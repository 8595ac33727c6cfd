using Lie.Client.Domain.Base;
using System.Windows;
using System.Windows.Controls;
using Lie.Client.Domain;

namespace Lie.Client.Controls
{
    /// <summary>
    /// Control which is responsible, that the conflict of the ContentNode or the ContentNodeSection appears as an icon.
    /// </summary>
    public class ConflictControl : Control
    {
        /// <summary>
        /// Gets or sets the Conflict
        /// </summary>
        /// <value>
        /// The Conflict is the IMayHaveConflicts.
        /// </value>
        public IMayHaveConflicts Conflict
        {
            // Null unless set; the template decides how a missing conflict source is shown.
            get { return (IMayHaveConflicts)GetValue(ConflictProperty); }
            set { SetValue(ConflictProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="Conflict"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConflictProperty =
            DependencyProperty.Register("Conflict", typeof(IMayHaveConflicts), typeof(ConflictControl), new PropertyMetadata(null) );

    }
}
