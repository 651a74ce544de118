/*
 * Holds the settings window's values for the Universal Communicator and the Ixtano menu and
 * organization services, loaded from the two config helpers when the model is built. CheckAccess
 * gives the three service clients a factory that turns the current field values into a config,
 * stores each client's CheckAccess result as an AccessStatus and reports all three in one popup.
 * ConfigSave writes both configs through the helpers, then removes the AppCache entries keyed by
 * the two config type names. CanCheckAccess and CanConfigSave gate those two actions.
 */
namespace UniversalCommunicatorPlugin.App.Models
{
  using System;
  using System.Linq;
  using Clients.Ixtano.Clients;
  using Clients.Ixtano.Models;
  using Helpers;
  using Resto.Front.Api.UI;
  using UniversalCommunicatorClientLibrary;
  using UniversalCommunicatorClientLibrary.Models;
  using Wpf.Enums;

  /// <summary>
  /// Модель окна настроек: адреса и токены сервисов
  /// </summary>
  internal class ConfigurationModel
  {
    private readonly IViewManager _viewManager;

    public string UniversalCommunicatorAddress { get; set; }

    public string UniversalCommunicatorToken { get; set; }

    public string TerminalId { get; set; }

    public string MenuUrl { get; set; }

    public string MenuToken { get; set; }

    public string OrganizationUrl { get; set; }

    public string OrganizationToken { get; set; }

    public AccessStatus AccessMenuItems { get; set; }

    public AccessStatus AccessOrganization { get; set; }

    public AccessStatus AccessUniversalCommunicator { get; set; }

    /// <summary>
    /// With no view manager, CheckAccess and ConfigSave still run but skip their popups, since both
    /// call it through the null-conditional operator.
    /// </summary>
    public ConfigurationModel() : this(null)
    {
    }

    public ConfigurationModel(IViewManager viewManager)
    {
      _viewManager = viewManager;
      var universalCommunicatorConfig = UniversalCommunicatorConfigHelper.Load();
      UniversalCommunicatorAddress = universalCommunicatorConfig.Address;
      UniversalCommunicatorToken = universalCommunicatorConfig.Token;
      TerminalId = universalCommunicatorConfig.TerminalId;
      var ixtanoConfig = IxtanoConfigHelper.Load();
      MenuUrl = ixtanoConfig.MenuUrl;
      MenuToken = ixtanoConfig.MenuToken;
      OrganizationUrl = ixtanoConfig.OrganizationUrl;
      OrganizationToken = ixtanoConfig.OrganizationToken;
    }

    /// <summary>
    /// Проверка доступа к сервисам с введёнными значениями
    /// </summary>
    public void CheckAccess()
    {
      // CreateIxtanoConfig is passed as a method group, not called, so each client gets a delegate
      // that builds a config from the property values at the moment it is invoked.
      AccessMenuItems = GetStatus(new MenuItemsClient(CreateIxtanoConfig).CheckAccess());
      AccessOrganization = GetStatus(new OrganizationClient(CreateIxtanoConfig).CheckAccess());
      AccessUniversalCommunicator = GetStatus(new UniversalCommunicatorClient(CreateUniversalCommunicatorConfig).CheckAccess());
      // The popup comes only after all three checks have finished and their statuses are stored.
      _viewManager?.ShowOkPopup("Проверка доступа",
        $"Меню: {GetText(AccessMenuItems)}\nОрганизация: {GetText(AccessOrganization)}\nUniversal Communicator: {GetText(AccessUniversalCommunicator)}");
    }

    /// <summary>
    /// TerminalId is not required here; a single null, empty or whitespace-only value among the
    /// six, such as a token of "  ", makes this false.
    /// </summary>
    public bool CanCheckAccess() =>
      new[] { UniversalCommunicatorAddress, UniversalCommunicatorToken, MenuUrl, MenuToken, OrganizationUrl, OrganizationToken }
        .All(x => !string.IsNullOrWhiteSpace(x));

    /// <summary>
    /// Сохранение настроек; клиенты берут новые значения при следующем запросе
    /// </summary>
    public void ConfigSave()
    {
      UniversalCommunicatorConfigHelper.Save(CreateUniversalCommunicatorConfig());
      IxtanoConfigHelper.Save(CreateIxtanoConfig());
      // Runs after both saves, so the cache entries are dropped only once the new values are
      // written.
      PluginContext.AppCache.Remove(nameof(UniversalCommutatorConfig));
      PluginContext.AppCache.Remove(nameof(IxtanoConfig));
      _viewManager?.ShowOkPopup("Настройки", "Настройки сохранены");
    }

    /// <summary>
    /// Те же правила, что у ServerAddressValidationRule и NotNullStringValidationRule окна
    /// </summary>
    public bool CanConfigSave() =>
      CanCheckAccess() && !string.IsNullOrWhiteSpace(TerminalId)
      && new[] { UniversalCommunicatorAddress, MenuUrl, OrganizationUrl }.All(IsServerAddress);

    private UniversalCommutatorConfig CreateUniversalCommunicatorConfig() =>
      new UniversalCommutatorConfig { Address = UniversalCommunicatorAddress, Token = UniversalCommunicatorToken, TerminalId = TerminalId };

    private IxtanoConfig CreateIxtanoConfig() =>
      new IxtanoConfig { MenuUrl = MenuUrl, MenuToken = MenuToken, OrganizationUrl = OrganizationUrl, OrganizationToken = OrganizationToken };

    private static AccessStatus GetStatus(bool access) => access ? AccessStatus.Allowed : AccessStatus.Denied;

    private static string GetText(AccessStatus status) => status == AccessStatus.Allowed ? "доступ есть" : "нет доступа";

    /// <summary>
    /// From CanConfigSave this runs only after CanCheckAccess has passed, so value is never null
    /// there. UriBuilder assumes http for a bare host name with no scheme, so such a name passes,
    /// while text it cannot parse throws UriFormatException and gives false.
    /// </summary>
    private static bool IsServerAddress(string value)
    {
      try
      {
        new UriBuilder(value);
        return true;
      }
      catch (UriFormatException)
      {
        return false;
      }
    }
  }
}
