/*
 * Base for screen models: it raises PropertyChanged for its properties and keeps a back link to
 * its view model, which MvvmFactory sets.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SailPlayPlugin.App.Wpf.Base
{
    public class BaseModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public BaseViewModel ViewModel { get; set; }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Always raises the event, even when the value is unchanged; CallerMemberName fills in
            // the calling property's name.
            field = value;
            OnPropertyChanged(propertyName);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Does nothing here; subclasses override it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
