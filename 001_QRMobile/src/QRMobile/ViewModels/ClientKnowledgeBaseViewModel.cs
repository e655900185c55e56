/*
 * One view model serves three levels of the knowledge base, chosen by the constructor arguments.
 * No category shows the category list, a category without an article shows that category's
 * articles, and an article shows the article itself. Each instance parses the whole bundled JSON
 * again. OpenCommand pushes a new page one level deeper, passing its parameter as an article or as
 * a category name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Newtonsoft.Json;
using ObvoRio.Infrastructure;
using QRMobile.Views;
using Xamarin.Forms;

namespace QRMobile.ViewModels
{
    /// <summary>A help article of the client knowledge base.</summary>
    public class ArticleContainer
    {
        public string Category { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
    }

    /// <summary>
    /// The client knowledge base (shipped with the app as Properties.Resources.KnowledgeBase):
    /// its categories, the articles of a category, or one article.
    /// </summary>
    public class ClientKnowledgeBaseViewModel : BaseViewModelX
    {
        public ClientKnowledgeBaseViewModel(string category = "", ArticleContainer article = null)
        {
            var all = JsonConvert.DeserializeObject<List<ArticleContainer>>(QRMobile.Properties.Resources.KnowledgeBase);
            Category = category;
            Article = article;
            // The title prefers the article's title, then the category, then the fixed heading.
            // For example, category "Pay" with no article gives the title "Pay".
            Title = article?.Title ?? (string.IsNullOrEmpty(category) ? "Knowledge Base" : category);
            Categories = all.Select(a => a.Category).Distinct().ToList();
            // With the default empty category this list goes unused, because ShowArticles is then
            // false.
            Articles = all.Where(a => a.Category == category).ToList();
            OpenCommand = new QRDelegateCommand(async o =>
            {
                // An article parameter opens the article view under the article's own category.
                // Anything else is treated as a category name, and a non-string gives a null
                // category, which shows the category list again.
                var page = o is ArticleContainer a ? new ClientKnowledgeBasePage(a.Category, a) : new ClientKnowledgeBasePage(o as string);
                await Shell.Current.Navigation.PushAsync(page);
            });
        }

        public string Category { get; }
        public ArticleContainer Article { get; }
        public bool ShowCategories => string.IsNullOrEmpty(Category);
        public bool ShowArticles => !ShowCategories && Article == null;
        public bool ShowArticle => Article != null;
        public IList<string> Categories { get; }
        public IList<ArticleContainer> Articles { get; }
        public ICommand OpenCommand { get; }
    }
}
