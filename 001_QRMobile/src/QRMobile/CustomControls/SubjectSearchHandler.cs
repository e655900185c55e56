/*
 * Filters a caller-supplied subject list as the search query changes and passes the chosen item to
 * a caller-supplied callback; both properties must be set for results or selection to have effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvoRio.ViewModels;
using Xamarin.Forms;

namespace QRMobile.CustomControls
{
    public class SubjectSearchHandler : SearchHandler
    {
        
        public IList<SubjectInfoViewModel> Subjects { get; set; }
        public Action<SubjectInfoViewModel> OnSubjectSelected { get; set; }

      
        public SubjectSearchHandler()
        {
            
        }

        protected override void OnQueryChanged(string oldValue, string newValue)
        {
            base.OnQueryChanged(oldValue, newValue);

            if (string.IsNullOrWhiteSpace(newValue))
            {
                ItemsSource = null;
            }
            else
            {
                // Upper-casing both sides makes the match case-insensitive, e.g. "mat" finds
                // "Mathematics"; a null Subjects list yields null, clearing results.
                ItemsSource = Subjects?.Where(s => s.Name.ToUpper().Contains(newValue.ToUpper())).ToList();
            }
        }

        protected override async void OnItemSelected(object item)
        {
            base.OnItemSelected(item);

            // An item that is not a SubjectInfoViewModel reaches the callback as null.
            OnSubjectSelected?.Invoke(item as SubjectInfoViewModel);
        }
    }
}
