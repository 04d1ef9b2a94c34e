/*
 * Links the model, view model and window to each other and sets the view model as the window's
 * DataContext before returning the window.
 */
using System.Windows;

namespace SailPlayPlugin.App.Wpf.Base
{
    public static class MvvmFactory
    {
        public static TWindow CreateWindow<TWindow>(BaseModel model, BaseViewModel viewModel, TWindow view)
            where TWindow : Window
        {
            viewModel.Model = model;
            model.ViewModel = viewModel;
            viewModel.Window = view;
            view.DataContext = viewModel;
            return view;
        }
    }
}
