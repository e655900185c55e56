/*
 * Gives flyout items whose route contains "header", in any letter case, the header template, and
 * gives every other flyout item, and any other object, the item template.
 */
using System;
using Xamarin.Forms;

namespace QRMobile.Infrastructure
{
    public class FlyoutItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate HeaderTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is FlyoutItem flyoutItem)
            {
                if (flyoutItem.Route.ToLower().Contains("header"))
                {
                    return HeaderTemplate;
                }
                else
                    return ItemTemplate;
            }
            else
                return ItemTemplate;
        }
    }
}
