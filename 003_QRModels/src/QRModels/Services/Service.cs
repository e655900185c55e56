/*
 * Groups the separate endpoint clients behind one IDataServices object. The constructor receives
 * each client ready-made and stores it in a property, and callers reach the server through those
 * properties. Nothing here makes requests or shares state between the clients.
 */
using Newtonsoft.Json;
using Types;
using Types.SysConfig;
using Types.DataTypes;
using Types.DataTypes.CQ;
using Taltevo.BaseClasses;
using Taltevo.BaseClasses.DI;
using Hydra.Library.Reflection;

using QRModels.Infrastructure;
using QRModels.Mobile;
using HydraLib;
using System.Net.Http;
using QRModels.ViewModels;
using QRModels.Services;

namespace ObvoRio.Services
{
    public class Service : IDataServices
    {
        private static Service _Instance;

        public ISessionService Session { get; private set; }
        public OMService OMS { get; private set; }
        public SubscriptionService Subscription { get; private set; }

        public QRModels.Services.EBookService Ebooks { get; private set; }
        public UtilityService Utils { get; private set; }
        public ItemsService Items { get; private set; }
        public QRModels.Services.WebService Web { get; private set; }
        public QRModels.Services.TeldaLiaService TeldaLia { get; private set; }
        public QRModels.Services.ShoppingCartService ShoppingCart { get; private set; }

        /// <summary>
        /// Each argument is stored as given, with no null checks, so a missing client only shows up
        /// when code reads its property. The private setters keep the set fixed once built, apart
        /// from changes made inside this class.
        /// </summary>
        public Service(ISessionService session, 
            OMService oms, 
            SubscriptionService subSvc, 
            QRModels.Services.EBookService ebs,
            UtilityService utility,
            ItemsService items,
            QRModels.Services.WebService web,
            QRModels.Services.TeldaLiaService teldalia,
            QRModels.Services.ShoppingCartService sc)
        {
            this.Session = session;
            this.OMS = oms;
            this.Subscription = subSvc;
            this.Ebooks = ebs;
            this.Utils = utility;
            this.Web = web;
            this.TeldaLia = teldalia;
            this.Items = items;
            this.ShoppingCart = sc;
        }
    }
}
