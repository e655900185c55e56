/*
 * Resolves the IQRPlugins service once, at construction, and GetPlugin returns that same instance,
 * or null if the provider has none.
 */
using System;
using QRModels.ViewModels;

namespace QRModels.Interfaces
{
  public class QRPluginFactoryStd : IQRPluginFactory
  {
    IServiceProvider sp = null;
    public QRPluginFactoryStd(IServiceProvider sp)
    {
      this.sp = sp;
      Plugins = sp.GetService(typeof(IQRPlugins)) as IQRPlugins;
    }

    public IQRPlugins Plugins
    {
      get;
      set;
    }

    public IQRPlugins GetPlugin()
    {
      return Plugins;
    }
  }
}
