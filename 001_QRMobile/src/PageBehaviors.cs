/*
 * Extension methods that walk the Xamarin.Forms element tree. GetParent climbs Parent links to the
 * nearest element of a given type. GetChildren lazily yields matching descendants in depth-first
 * order, reading Content or Children properties through reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Xamarin.Forms;

namespace ObvoRio.Helpers
{
    public static class VisualTreeHelper
    {
        /// <summary>
        /// The element itself counts as a match, so a Page calling GetParent&lt;Page&gt; returns
        /// itself. Reaching the root without a match returns null.
        /// </summary>
        public static T GetParent<T>(this Element element) where T:Element
        {
            if (element is T)
            {
                return element as T;
            }
            if (element.Parent != null)
            {
                return GetParent<T>( element.Parent);
            }
            else
            {
                return default(T);
            }
        }

        public static IEnumerable<T> GetChildren<T>(this Element element) where T : Element
        {
            var properties = element.GetType().GetRuntimeProperties();
            // When a Content property exists, Children is never consulted, even if Content holds
            // null or a non-Element.
            var contentProperty = properties.FirstOrDefault(w => w.Name == "Content");
            if (contentProperty != null)
            {
                var content = contentProperty.GetValue(element) as Element;
                if (content != null)
                {
                    if (content is T)
                    {
                        // A match is yielded before its own descendants are searched, so outer
                        // elements come first.
                        yield return content as T;
                    }
                    foreach (T result in GetChildren<T>(content))
                    {
                        yield return result;
                    }
                }
            }
            else
            {
                var childrenProperty = properties.FirstOrDefault(w => w.Name == "Children");
                if (childrenProperty != null)
                {
                    var children = childrenProperty.GetValue(element) as System.Collections.IEnumerable;
                    // Entries that are not an Element are skipped without descending into them.
                    foreach (var child in children)
                    {
                        var content = child as Element;
                        if (content != null)
                        {
                            if (content is T)
                            {
                                yield return content as T;
                            }
                            foreach (T result in GetChildren<T>(content))
                            {
                                yield return result;
                            }
                        }
                    }
                }
            }
        }
    }
}
