/*
 * Rejects, for WPF binding validation, any value that is not a string or that is null, empty or
 * whitespace only, and reports every other string as valid.
 */
namespace UniversalCommunicatorPlugin.App.Wpf.ValidationRules
{
  using System.Globalization;
  using System.Windows.Controls;

  /// <summary>
  /// Правила валидации строки
  /// </summary>
  internal sealed class NotNullStringValidationRule : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // A null value fails this type test, so it gets the "must be a string" message, not the
      // "cannot be empty" one.
      if (value is not string valueStr)
      {
        return new ValidationResult(false, "Значение должно быть строкой");
      }

      if (string.IsNullOrWhiteSpace(valueStr))
      {
        return new ValidationResult(false, "Значение не может быть пустым");
      }

      return new ValidationResult(true, null);
    }
  }
}
