/*
 * Judges a bound server address by whether UriBuilder can parse it, and turns the parse exceptions
 * into validation messages for the WPF binding.
 */
namespace UniversalCommunicatorPlugin.App.Wpf.ValidationRules
{
  using System;
  using System.Globalization;
  using System.Windows.Controls;

  /// <summary>
  /// Правила валидации адреса сервера
  /// </summary>
  internal sealed class ServerAddressValidationRule : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      if (value is not string valueStr)
      {
        return new ValidationResult(false, "Адрес сервера не корректен");
      }

      try
      {
        // UriBuilder adds a scheme to a string that has none, so a bare host such as
        // "localhost:8080" passes. Only strings it cannot parse are rejected.
        new UriBuilder(valueStr); // Проверка строки на корректность URI
      }
      catch (UriFormatException)
      {
        return new ValidationResult(false, "Введен не корректный сервер");
      }
      catch (ArgumentNullException)
      {
        return new ValidationResult(false, "Необходимо ввести адрес сервера");
      }

      return new ValidationResult(true, null);
    }
  }
}
