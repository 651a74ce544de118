/*
 * Exposes a ConfigurationModel's settings and actions to a WPF configuration window. Each property
 * reads through to the model, returning null or AccessStatus.None when no model is set. Each
 * property writes straight to the model, so every setter needs a model to be present. Commands
 * wrap the model's access check and save methods, and a third command closes the window.
 */
namespace UniversalCommunicatorPlugin.App.Wpf.ViewModels
{
  using System.Windows;
  using Base;
  using Enums;
  using Models;

  internal class ConfigurationViewModel : BaseViewModel
  {
    /// <summary>
    /// Модель представления
    /// </summary>
    public new ConfigurationModel Model => base.Model as ConfigurationModel;

    public string UniversalCommunicatorToken
    {
      get => Model?.UniversalCommunicatorToken;
      set => Model.UniversalCommunicatorToken = value;
    }

    public string UniversalCommunicatorAddress
    {
      get => Model?.UniversalCommunicatorAddress;
      set => Model.UniversalCommunicatorAddress = value;
    }

    public string MenuUrl
    {
      get => Model?.MenuUrl;
      set => Model.MenuUrl = value;
    }

    public string MenuToken
    {
      get => Model?.MenuToken;
      set => Model.MenuToken = value;
    }

    public string OrganizationUrl
    {
      get => Model?.OrganizationUrl;
      set => Model.OrganizationUrl = value;
    }

    public string OrganizationToken
    {
      get => Model?.OrganizationToken;
      set => Model.OrganizationToken = value;
    }

    public string TerminalId
    {
      get => Model?.TerminalId;
      set => Model.TerminalId = value;
    }

    public AccessStatus AccessMenuItems
    {
      get => Model?.AccessMenuItems ?? AccessStatus.None;
      set => Model.AccessMenuItems = value;
    }

    public AccessStatus AccessOrganization
    {
      get => Model?.AccessOrganization ?? AccessStatus.None;
      set => Model.AccessOrganization = value;
    }

    public AccessStatus AccessUniversalCommunicator
    {
      get => Model?.AccessUniversalCommunicator ?? AccessStatus.None;
      set => Model.AccessUniversalCommunicator = value;
    }

    /// <summary>
    /// A new RelayCommand is built on every get, bound to the Model of that moment. If Model is
    /// null, building it throws.
    /// </summary>
    public RelayCommand CheckAccessCommand =>
      new RelayCommand(Model.CheckAccess, Model.CanCheckAccess);

    public RelayCommand ApplyCommand =>
      new RelayCommand(Model.ConfigSave, Model.CanConfigSave);

    public RelayCommand CloseCommand => new RelayCommand(Window.Close);

    public ConfigurationViewModel()
    {
      // Without an argument the view model starts with a fresh ConfigurationModel, so the getters
      // and commands have a model to use.
      base.Model = new ConfigurationModel();
    }

    public ConfigurationViewModel(ConfigurationModel model)
    {
      base.Model = model;
    }
  }
}
