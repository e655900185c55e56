/*
 * Declares the shared vocabulary for content items: the actions that access is checked for, and
 * the contract each content kind presents to the lists and the viewer. Two marker interfaces split
 * rules from other content, one enum names the list views with their display names, and another
 * names the formats that content is fetched in. Access is asked per ContentAction. GetContent
 * returns the text together with a PID and a PushMemory flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using OMTypes;

namespace ObvoRio.ViewModels
{
    /// <summary>What is done with a piece of content; access is checked per action.</summary>
    public enum ContentAction
    {
        View,
        Fetch,
        Show,
        XRef,
        Download,
        Print,
        AskTaltevo,
        GoIToX
    }

    /// <summary>An item of content (OM, case law, forum query, rule, announcement) as the lists and the viewer use it.</summary>
    public interface IContent
    {
        string ContentTitle { get; }
        string ShortTitle { get; }
        string ShortTitleWithVersion { get; }
        string ContentHeading { get; }
        long ID { get; }
        long PID { get; }
        string Key { get; }
        EntityType Entity { get; }
        string Subject { get; }
        int? Year { get; }
        string DaysAgo { get; }
        DateTime? Dated { get; }
        DateTime LastUpdated { get; }
        string Content { get; }
        bool HasVersions { get; }
        bool IsLatestVersion { get; }
        bool IsNew { get; }
        bool IsGSR { get; }
        bool ContentHasTitle { get; }
        IList<string> Keywords { get; }
        bool IsAct { get; }
        bool IsRule { get; }
        /// <summary>
        /// ViewCount, OnSelectEntityCommand and IsBusy are the only settable properties here, so
        /// implementations must accept them from outside.
        /// </summary>
        int ViewCount { get; set; }
        string DownloadPurchaseID { get; }
        string DownloadIAPRef { get; }
        ICommand OnSelectEntityCommand { get; set; }
        bool IsBusy { get; set; }
        bool CanDownload { get; }
        bool CanPurchaseAccess { get; }
        string ShareUrl { get; }
        IEnumerable<IAPData> IAPRefAccess { get; }
        ICommand RequestDownloadCommand { get; }
        ICommand PurchaseAccessCommand { get; }
        bool IsBookmarked();
        Task<bool> Bookmark();
        string GetJson();
        /// <summary>
        /// View is the default, so a call without arguments asks about plain viewing.
        /// </summary>
        bool HasAccess(ContentAction action = ContentAction.View);
        void CheckAccess(ContentAction action = ContentAction.View, bool countForAccess = true);
        /// <summary>
        /// A named tuple: callers read Content, PID and PushMemory by name, so renaming an element
        /// breaks every caller that uses it.
        /// </summary>
        Task<(string Content, long PID, bool PushMemory)> GetContent(ContentAction action);
        Task<IList<ForumInfoViewModel>> GetRelatedQueries();
        Task RefreshModels();
        Task<string> RefreshMetaData();
    }

    /// <summary>Content other than rules: OMs, case laws, forum queries.</summary>
    public interface IOtherContent
    {
    }

    /// <summary>Rules and acts.</summary>
    public interface IRuleContent
    {
    }

    public enum ViewType
    {
        /// <summary>
        /// The Description text is the name shown for each view. The values are implicit positions
        /// starting at 0, so reordering the members changes them.
        /// </summary>
        [System.ComponentModel.Description("Office Memorandums")]
        OMView,
        [System.ComponentModel.Description("Case Laws")]
        CLView,
        [System.ComponentModel.Description("Reader's Forum")]
        RFView,
        [System.ComponentModel.Description("Rules")]
        RuleView
    }
}

namespace ObvoRio.Infrastructure
{
    /// <summary>The form content is fetched in.</summary>
    public enum StreamFormat
    {
        /// <summary>
        /// Values are implicit from 0, so inserting a member shifts the values of every member
        /// after it.
        /// </summary>
        PDF,
        HTML,
        CONTENT,
        JSON
    }
}
