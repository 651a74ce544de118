/*
 * Puts the model and window on the view model, then makes it the window's DataContext and returns
 * the same window.
 */
namespace UniversalCommunicatorPlugin.App.Wpf.Base
{
  using System.Windows;

  /// <summary>
  /// Связывает модель, модель представления и окно
  /// </summary>
  internal static class MvvmFactory
  {
    public static TView CreateWindow<TView>(object model, BaseViewModel viewModel, TView view)
      where TView : Window
    {
      viewModel.Model = model;
      viewModel.Window = view;
      view.DataContext = viewModel;
      return view;
    }
  }
}
