using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ObvoRio.Services;
using ObvoRio.ViewModels;

namespace QRModels.Infrastructure
{
    /// <summary>
    /// MCQ practice: the subjects that have questions (with the random test over all of them),
    /// the user's favourite questions (kept on the device), and learn/test runs of a subject.
    /// </summary>
    public class MCQManager
    {
        const string FavouritesKey = "MCQ-FAVOURITES";
        static MCQManager _instance;

        public static MCQManager Instance => _instance ?? (_instance = new MCQManager());

        public bool IsInitialized { get; private set; }

        public IList<IMCQSubject> Subjects { get; private set; } = new List<IMCQSubject>();

        public IList<long> Favourites { get; private set; } = new List<long>();

        IDataServices Services => QR.Instance.Plugins.Services;

        /// <summary>Loads the MCQ subjects (subjects with questions) and the favourites, in the background.</summary>
        public void Access()
        {
            Task.Run(async () =>
            {
                try
                {
                    var counts = await Services.Utils.GetMCQSubjectList2();
                    var subjects = new List<IMCQSubject>();
                    foreach (var subject in QR.Instance.Subjects)
                    {
                        if (counts.TryGetValue(subject.Name, out var info) && info.count > 0)
                            subjects.Add(new MCQSubjectViewModel(Services) { Subject = subject, Count = info.count });
                    }
                    subjects.Insert(0, new MCQAllSubjectsViewModel(Services)); // one random test (its ID is 0; the first chapter's, as its constructor defaults): Learn and Test find a subject by ID
                    Subjects = subjects;
                    var stored = QR.Instance.Plugins.Device.Get(FavouritesKey);
                    Favourites = string.IsNullOrEmpty(stored) ? new List<long>() : stored.Split(',').Select(long.Parse).ToList();
                    IsInitialized = true;
                    await ObvoRio.Infrastructure.GlobalEventManager.Instance.Fire_OnMCQInitialized();
                }
                catch (Exception ex)
                {
                    QR.Instance.Logger.Error(ex, ex.Message);
                }
            });
        }

        public bool IsFavourite(long pid) => Favourites.Contains(pid);

        public void AddFavourite(long pid)
        {
            if (!Favourites.Contains(pid)) Favourites.Add(pid);
            StoreFavourites();
        }

        public void RemoveFavourite(long pid)
        {
            Favourites.Remove(pid);
            StoreFavourites();
        }

        void StoreFavourites() => QR.Instance.Plugins.Device.Store(FavouritesKey, string.Join(",", Favourites));

        public async Task<IList<MCQInfoMiniVM>> Learn(long subjectID)
        {
            var subject = Subjects.Single(s => s.ID == subjectID);
            await subject.CheckAccess();
            return await subject.Learn();
        }

        public async Task<IList<MCQInfoMiniVM>> Test(long subjectID)
        {
            var subject = Subjects.Single(s => s.ID == subjectID);
            await subject.CheckAccess();
            return await subject.Quiz(subject.Count);
        }
    }
}
