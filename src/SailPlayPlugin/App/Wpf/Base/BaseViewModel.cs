/*
 * Generic view model that passes on every change of its model and asks WPF to requery command
 * states.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace SailPlayPlugin.App.Wpf.Base
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private BaseModel _model;

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseModel Model
        {
            get => _model;
            set
            {
                // Unsubscribing the old model first stops it from still forwarding changes after
                // it has been replaced.
                if (_model != null)
                {
                    _model.PropertyChanged -= OnModelPropertyChanged;
                }
                _model = value;
                if (_model != null)
                {
                    _model.PropertyChanged += OnModelPropertyChanged;
                }
            }
        }

        public Window Window { get; set; }

        // The view model's properties carry the model's names, so a model change is passed on as it is.
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
            // BeginInvoke on the window's dispatcher lets model changes made on other threads,
            // such as the SMS countdown, refresh CanExecute; without a window nothing is
            // requeried.
            Window?.Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
        }
    }
}
