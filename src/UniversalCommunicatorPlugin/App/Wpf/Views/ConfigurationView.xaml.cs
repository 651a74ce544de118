/*
 * Builds the configuration window, pairing a new view with a model that holds the view manager and
 * a view model built on that model.
 */
namespace UniversalCommunicatorPlugin.App.Wpf.Views
{
  using Base;
  using Models;
  using Resto.Front.Api.UI;
  using System.Windows;
  using ViewModels;

  /// <summary>
  /// Логика взаимодействия для ConfigurationView.xaml
  /// </summary>
  public partial class ConfigurationView : Window
  {
    public ConfigurationView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Each call creates a separate view, model and view model, and the factory joins them into the
    /// returned window.
    /// </summary>
    public static Window Generator(IViewManager viewManager)
    {
      var view = new ConfigurationView();
      var model = new ConfigurationModel(viewManager);
      var viewModel = new ConfigurationViewModel(model);
      return MvvmFactory.CreateWindow<ConfigurationView>(model, viewModel, view);
    }
  }
}
