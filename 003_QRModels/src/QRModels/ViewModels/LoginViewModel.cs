/*
 * Login form view model. Username and Password read and write straight through to the wrapped
 * LoginInfoModel. The Login command fills the model's device info, checks both fields,
 * authenticates through SessionManager and reports the result through the success or failure
 * callback.
 */
using QRModels.ViewModels;
using ObvoRio.Infrastructure;
using ObvoRio.ViewModels;
using Taltevo.CommonTypes;
using CalroVex.Models;
using System;
using System.Windows.Input;

namespace ObvoRio.ViewModels
{
    public class LoginViewModel : InfoViewModel<LoginInfoModel, LoginViewModel>
    {
        string _password;
        string _username = string.Empty;
        /// <summary>
        /// The backing fields exist only so SetProperty can raise notifications; values are read
        /// from Model.
        /// </summary>
        public string Username {
            get { return Model.UserEmail; }
            set { Model.UserEmail = value; SetProperty(ref _username, value); }
        }
        public string Password
        {
            get { return Model.Password; }
            set { Model.Password = value; SetProperty(ref _password, value); }
        }
        public LoginViewModel() : base(null)
        {

        }
        public LoginViewModel(LoginInfoModel model) : base(model)
        {

        }

        public Action<AppSessionInfoModel> OnLoginSuccessful { get; set; }
        public Action<Exception> OnLoginFailed { get; set; }

        public ICommand Login
        {
            get
            {
                // A new command instance is created on every read of Login.
                return new QRDelegateCommand(async (o) => 
                    {
                        // collect device info
                        var device = QR.Instance.Plugins.Device;
                        
                    // Device info is filled before validation, so it is set on the model even when
                    // the attempt is rejected.
                    Model.DeviceInfo = new DeviceInfo
                    {
                        AppVersion = QR.Instance.Plugins.GetEnvConfig().AppVersion,
                        Model = device.GetModel(),
                        Platform = device.GetPlatform(),
                        UUID = device.GetMachineID(),
                        Manufacturer = device.GetManufacturer(),
                        Name = device.GetMachineName(),
                        Version = device.GetOSVersion()
                    };
                    
                    try
                    {
                        // Validation throws into the catch below, so missing fields reach
                        // OnLoginFailed just like authentication errors.
                        if (String.IsNullOrWhiteSpace(Model.UserEmail))
                        {
                            throw new Exception("Email address not provided");
                        }
                        if (String.IsNullOrWhiteSpace(Model.Password))
                        {
                            throw new Exception("password not provided");
                        }
                        IsBusy = true;
                        var session = await SessionManager.Instance.Authenticate(Model);
                        OnLoginSuccessful?.Invoke(session);
                    }
                    catch(Exception ex)
                    {
                        OnLoginFailed?.Invoke(ex);
                    }
                    finally
                    {
                        // Runs on success and failure alike, so IsBusy is always reset when the
                        // attempt ends.
                        IsBusy = false;
                    }
                });
            }
        }
    }
}
