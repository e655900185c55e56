/*
 * Tracks the content item currently shown, a stack of earlier items for back navigation, and the
 * current subject. Setting Content pushes the outgoing item and raises ContentChanged through the
 * dispatcher. PreviousContentCommand restores the last item and undoes the push that restoring
 * causes. Logout clears both the item and the stack.
 */
using System.Windows.Input;
using ObvoRio.ViewModels;

namespace QRModels.ViewModels
{
    using System;
    using System.Collections.Concurrent;

    public interface IContentManager
    {
        IContent Content { get; set; }

        bool CanNavigate { get; set; }

        ICommand PreviousContentCommand { get; }

        bool HasPrevious { get; }

        SubjectInfoViewModel CurrentSubject { get; set; }
    }


    public class ContentManager : BaseViewModel, IContentManager
    {
        private IContent _content;

        /// <summary>
        /// The first assignment pushes the initial null, so HasPrevious needs more than one entry.
        /// After showing A and then B, the stack holds null and A.
        /// </summary>
        private ConcurrentStack<IContent> _contentStack = new ConcurrentStack<IContent>();

        private SubjectInfoViewModel _currentSubject;

        public ContentManager()
        {
            ObvoRio.Infrastructure.GlobalEventManager.Instance.OnLogout += Instance_OnLogout;
            ObvoRio.Infrastructure.GlobalEventManager.Instance.SubjectsLoaded += Instance_SubjectsLoaded;
        }

        private void Instance_SubjectsLoaded(System.Collections.Generic.IList<SubjectInfoViewModel> obj)
        {
        }

        private void Instance_OnLogout()
        {
            Content = null;
            _contentStack.Clear();
        }

        public bool CanNavigate { get; set; } = true;

        public event Action ContentChanged;

        public IContent Content
        {
            get => _content;
            set
            {
                // The outgoing item is pushed even when it is null.
                if (value != _content) _contentStack.Push(_content);

                SetProperty(ref _content, value);
                Plugins.Dispatcher.BeginInvoke(ContentChanged);
            }
        }

        public ICommand PreviousContentCommand => new ObvoRio.Infrastructure.QRDelegateCommand(GetPreviousContent);

        public bool HasPrevious => _contentStack.Count > 1;

        public event Action<SubjectInfoViewModel> OnSubjectChanged;

        /// <summary>
        /// Setting Content to the popped item pushes the current one, which is popped again so
        /// going back never grows the stack. For example, with stack [null, A] and B shown: A is
        /// popped and shown, B is pushed and then removed, leaving [null].
        /// </summary>
        private void GetPreviousContent(object obj)
        {
            _contentStack.TryPop(out var c);
            if (c != null)
            {
                var pushed = c != _content;
                Content = c;
                if (pushed) _contentStack.TryPop(out _);
            }
        }

        public SubjectInfoViewModel CurrentSubject
        {
            get => _currentSubject;
            set
            {
                // OnSubjectChanged fires only when the reference actually changes.
                if (value != _currentSubject)
                {
                    _currentSubject = value;
                    if (OnSubjectChanged != null) OnSubjectChanged(_currentSubject);
                }
            }
        }
    }
}
