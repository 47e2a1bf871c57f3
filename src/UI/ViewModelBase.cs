/*
 * Gives view models change notification, appearing and disappearing hooks that do nothing until a
 * subclass overrides them, and a navigation service resolved again on every read rather than
 * stored.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BrideLor.Mobile.Core.DI;

namespace BrideLor.Mobile.UI
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public NavigationService NavigationService => DependencyResolver.Resolve<NavigationService>();

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        protected bool SetPropertyValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // An equal value, by the type's default comparer, leaves the field as it is, raises no
            // event and returns false.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
