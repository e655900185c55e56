/*
 * Holds a list of subject view models under one group label, both given at construction.
 */
using System.Collections.Generic;
using ObvoRio.ViewModels;
using Utilities;

namespace QRMobile.Views
{
    public class GroupedSubjects : SynchronizedObservableCollection<SubjectInfoViewModel>
    {
        public string Group { get; set; }

        /// <summary>
        /// The subjects go to the base constructor, and the name is stored as Group without checks.
        /// </summary>
        public GroupedSubjects(string name, IList<SubjectInfoViewModel> subjects)
            : base(subjects)
        {
            Group = name;
        }
    }
}
