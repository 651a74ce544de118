namespace UniversalCommunicatorPlugin.App.Wpf.Base
{
  using System.ComponentModel;
  using System.Windows;

  /// <summary>
  /// Базовая модель представления окна
  /// </summary>
  internal class BaseViewModel : INotifyPropertyChanged
  {
    private object _model;

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Модель; при замене обновляются все привязки
    /// </summary>
    public object Model
    {
      get => _model;
      set
      {
        _model = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
      }
    }

    /// <summary>
    /// Окно представления
    /// </summary>
    public Window Window { get; set; }
  }
}
