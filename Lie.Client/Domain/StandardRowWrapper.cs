/*
 * Adapts one table row's data object for WPF binding. Every property reads from and writes to the
 * wrapped StandardRowPoco, and each setter raises PropertyChanged for itself and for any property
 * derived from it. Setters for content shown in the generated document also raise
 * DocumentUpdateRequired, so an owner listening to that event can rebuild the table. DisplayValue
 * is computed by the data object, so the wrapper only announces it again when Value,
 * ValueAsDouble, ValueMin, ValueMax or ValueType change.
 */
using System;
using System.Linq;
using Talsara.Wpf;
using VeldaZo;
using VeldaZo.Enums;
using Lie.Client.Domain.Base;
using ValueType = VeldaZo.Enums.ValueType;

namespace Lie.Client.Domain
{
    public class StandardRowWrapper : DataWrapper<StandardRowPoco>, INotifyDocumentChanged
    {
        /// <summary>
        /// Backing delegate for DocumentUpdateRequired. It stays null until the first subscriber is
        /// added, and OnDocumentUpdateRequired checks for that before invoking.
        /// </summary>
        private EventHandler documentUpdateRequired;
        public event EventHandler DocumentUpdateRequired
        {
            add
            {
                // A handler already in the invocation list (same target and method) is skipped, so
                // subscribing twice still gives one call per update, and a single remove detaches
                // it completely.
                if (documentUpdateRequired == null || !documentUpdateRequired.GetInvocationList().Contains(value))
                {
                    documentUpdateRequired += value;
                }
            }
            remove { documentUpdateRequired -= value; }
        }

        /// <summary>
        /// The data constructor runs first, then ValueType is set through the property, so the
        /// setter's equality check decides whether anything is raised; no handler can be attached
        /// yet at this point.
        /// </summary>
        public StandardRowWrapper():this(new StandardRowPoco())
        {
            ValueType = ValueType.String;
        }

        public StandardRowWrapper(StandardRowPoco data) : base(data)
        {             
        }

        public string Addon
        {
            get { return Data.Addon; }
            set
            {
                // Assigning the current value returns early, so a no-op edit raises neither
                // PropertyChanged nor DocumentUpdateRequired and triggers no table rebuild.
                if (Data.Addon == value)
                {
                    return;
                }
                Data.Addon = value;
                OnPropertyChanged(() => Addon);
                OnDocumentUpdateRequired();
            }
        }

        /// <summary>
        /// Only rows of type FreeRow can be deleted; rows of type DataRow can instead be hidden or
        /// retyped.
        /// </summary>
        public bool CanBeRemoved
        {
            get { return Data.RowType == RowType.FreeRow; }
        }

        public bool CanChangeVisibility
        {
            get { return Data.RowType == RowType.DataRow; }
        }

        public bool CanChangeType
        {
            get { return Data.RowType == RowType.DataRow; }
        }

        public string DisplayValue
        {
            get { return Data.DisplayValue; }
        }

        public bool IsNameReadOnly
        {
            get { return Data.IsNameReadOnly; }
        }

        public bool IsUnitReadOnly
        {
            get { return Data.IsUnitReadOnly; }
        }

        public bool IsVisible
        {
            get { return Data.IsVisible; }
            set
            {
                if (Data.IsVisible == value)
                {
                    return;
                }
                Data.IsVisible = value;
                OnPropertyChanged(() => IsVisible);
                OnDocumentUpdateRequired();
            }
        }

        public string Name
        {
            get { return Data.Name; }
            set
            {
                if (Data.Name == value)
                {
                    return;
                }
                Data.Name = value;
                OnPropertyChanged(() => Name);
                OnDocumentUpdateRequired();
            }
        }

        public int OrderKey
        {
            get { return Data.OrderKey; }
            // Unlike the other setters, this one notifies bindings but does not raise
            // DocumentUpdateRequired, so changing the order key alone never requests a document
            // update from this row.
            set
            {
                if (Data.OrderKey == value)
                {
                    return;
                }
                Data.OrderKey = value;
                OnPropertyChanged(() => OrderKey);
            }
        }

        public string Unit
        {
            get { return Data.Unit; }
            set
            {
                if (Data.Unit == value)
                {
                    return;
                }
                Data.Unit = value;
                OnPropertyChanged(() => Unit);
                OnDocumentUpdateRequired();
            }
        }

        public string Value
        {
            get { return Data.Value; }
            set
            {
                if (Data.Value == value)
                {
                    return;
                }
                Data.Value = value;
                OnPropertyChanged(() => Value);
                // DisplayValue is derived by the data object, so bindings to it must be told to
                // re-read it as well.
                OnPropertyChanged(() => DisplayValue);
                OnDocumentUpdateRequired();
            }
        }

        public double ValueAsDouble
        {
            get
            {
                return Data.ValueAsDouble;               
            }
            set
            {
                // There is no equality check here: every assignment, even of the same number,
                // raises all three notifications and a document update. Value is announced too, so
                // bindings to the text form re-read it after a numeric write.
                Data.ValueAsDouble = value;                
                OnPropertyChanged(() => Value);
                OnPropertyChanged(() => ValueAsDouble);
                OnPropertyChanged(() => DisplayValue);
                OnDocumentUpdateRequired();
            }
        }

        public double? ValueMax
        {
            get { return Data.ValueMax; }
            set
            {
                if (Data.ValueMax == value)
                {
                    return;
                }
                Data.ValueMax = value;
                OnPropertyChanged(() => ValueMax);
                OnPropertyChanged(() => DisplayValue);
                OnDocumentUpdateRequired();
            }
        }

        public double? ValueMin
        {
            get { return Data.ValueMin; }
            set
            {
                if (Data.ValueMin == value)
                {
                    return;
                }
                Data.ValueMin = value;
                OnPropertyChanged(() => ValueMin);
                OnPropertyChanged(() => DisplayValue);
                OnDocumentUpdateRequired();
            }
        }

        public ValueType ValueType
        {
            get { return Data.ValueType; }
            set
            {
                if (Data.ValueType == value)
                {
                    return;
                }
                Data.ValueType = value;
                OnPropertyChanged(() => ValueType);
                OnPropertyChanged(() => DisplayValue);
                OnDocumentUpdateRequired();
            }
        }

        public override string ToString()
        {
            // Appends the display value in brackets to the base text; for example, base text "Row"
            // and display value "5 kg" give "Row [5 kg]".
            return string.Format("{0} [{1}]", base.ToString(), DisplayValue);
        }

        private void OnDocumentUpdateRequired()
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            var handler = documentUpdateRequired;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
