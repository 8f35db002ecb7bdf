using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace PRITEDEX.Freedom.Domain
{
    public class NotifyPropertyChangedBaseClass : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        ///   <summary>
        ///   Notifies the change of a property, by raising the PropertyChanged event
        ///   </summary>
        ///   <param name="propertyName">
        ///   The name of the property whose value has changed.
        ///   </param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a handler removed between the check and the call
            // cannot leave a null to invoke.
            PropertyChangedEventHandler propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Uses EqualityComparer&lt;T&gt;.Default. An equal value raises nothing and returns false.
        /// The event fires after the field is written, so handlers read the new value.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Only a direct member access such as () =&gt; Name is accepted; any other lambda body
        /// throws ArgumentException.
        /// </summary>
        protected virtual void OnPropertyChanged<T>(Expression<Func<T>> selectorExpression)
        {
            if (selectorExpression == null)
                throw new ArgumentNullException("selectorExpression");

            var body = selectorExpression.Body as MemberExpression;
            if (body == null)
                throw new ArgumentException("The body must be a member expression");

            OnPropertyChanged(body.Member.Name);
        }

        /// <param name="selectorExpression">An expression that evaluates to the field parameter.</param>
        /// <returns>
        /// True if the value changed.
        /// </returns>
        protected bool SetField<T>(ref T field, T value, Expression<Func<T>> selectorExpression)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(selectorExpression);
            return true;
        }

    }
}
