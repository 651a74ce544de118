namespace UniversalCommunicatorPlugin.App.Wpf.Enums
{
  /// <summary>
  /// Результат проверки доступа к сервису
  /// </summary>
  internal enum AccessStatus
  {
    /// <summary>
    /// Не проверялся
    /// </summary>
    None,

    /// <summary>
    /// Доступ есть
    /// </summary>
    Allowed,

    /// <summary>
    /// Доступа нет
    /// </summary>
    Denied
  }
}
