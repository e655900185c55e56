// Namespaces of the maker's libraries that files of this part import but take nothing from.
// Declaring them lets those using directives resolve; nothing is added to them.
namespace AlgoliaEntries { }
namespace Hydra.Library.Extensions { }
namespace Hydra.Library.Reflection { }
namespace HydraLib { }
namespace HydraLib.Attributes { }
namespace HydraLib.ORM { }
namespace Mobile.Models { }
namespace ObvoRio.Interfaces { }
namespace ObvoRio.Services.OM { }
namespace ObvoRio.ViewModels.Adhoc { }
namespace ObvoRio.ViewModels.Pages { }
namespace ObvoRio.Wrappers { }
namespace Plugins { }
namespace QRModels.Exceptions { }
namespace QRModels.Mobile { }
namespace QRModels.Models { }
namespace Taltevo.BaseClasses { }
namespace Taltevo.BaseClasses.DI { }
namespace Taltevo.BaseClasses.Models { }
namespace Taltevo.CommonTypes.ExternalBrowserModels { }
namespace Types.DataTypes { }
namespace Types.DataTypes.CQ { }
namespace Types.SysConfig { }
namespace Utilities.Storage { }
namespace ViewModels { }
