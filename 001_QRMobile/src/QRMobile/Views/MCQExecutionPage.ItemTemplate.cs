/*
 * Builds the view for one choice of a multiple-choice question: a label showing the item's Choice
 * text, wrapped in a rounded RadBorder inside a StackLayout. Item bindings resolve against the
 * choice item, while bindings with source: this read mode flags and the ChoiceSelected command
 * from the page's BindingContext. Tapping the label sends the whole item to that command. Four
 * MultiTriggers recolor the label from the page mode together with the item's IsSelected and
 * Model.IsAnswer values.
 */
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace QRMobile.Views
{
    public partial class MCQExecutionPage : ContentPageBase
    {
        internal object LoadDataTemplate()
        {
            // The resource lookup and (double) cast throw if MCQChoiceFontSize is missing from the
            // application resources or is not a double.
            Label label = new Label
            {
                FontSize = (double)Application.Current.Resources["MCQChoiceFontSize"],
                Margin = new Thickness(0),
                Padding = new Thickness(10),
                VerticalTextAlignment = TextAlignment.Center
            };

            // Binds to Choice on the inherited binding context, which is the choice item rather
            // than the page.
            label.SetBinding(Label.TextProperty, new Binding("Choice"));

            #region Triggers for Card View

            TapGestureRecognizer tap = new TapGestureRecognizer();
            // The source: this binding reaches past the item to the page's own BindingContext,
            // because ChoiceSelected is defined there and not on each choice.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ChoiceSelected", source: this));
            // The path "." passes the bound choice item itself as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            label.GestureRecognizers.Add(tap);

            #region Answer Mode             

            // In answer mode every correct choice turns green and bold, whether or not it was
            // selected.
            label.Triggers.Add(new MultiTrigger(typeof(Label))
            {
                Conditions = {
                    new BindingCondition() {
                        Binding = new Binding("BindingContext.ShowAnswers", source: this),
                        Value="true" },
                    new BindingCondition() {
                        Binding = new Binding("Model.IsAnswer"),
                        Value="true" },
                },
                Setters = {
                    new Setter() { Property = Label.TextColorProperty, Value = Color.WhiteSmoke },
                    new Setter() { Property = Label.BackgroundColorProperty, Value = Color.LimeGreen },
                    new Setter() { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            });

            #endregion

            #region Test Mode

            // In test mode a selected choice is shown in orange, and whether it is correct is not
            // checked, so the answer is not revealed.
            label.Triggers.Add(new MultiTrigger(typeof(Label))
            {
                Conditions = {
                    new BindingCondition() {
                        Binding = new Binding("BindingContext.IsTestMode", source: this),
                        Value="true" },
                    new BindingCondition() {
                        Binding = new Binding("IsSelected"),
                        Value="true" }
                },
                Setters = {
                    new Setter() { Property = Label.TextColorProperty, Value = Color.WhiteSmoke },
                    new Setter() { Property = Label.BackgroundColorProperty, Value = Color.Orange },
                    new Setter() { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            });

            #endregion

            #region Learn Mode 

            // In learn mode a selected choice that is correct turns green.
            label.Triggers.Add(new MultiTrigger(typeof(Label))
            {
                Conditions = {
                    new BindingCondition() {
                        Binding = new Binding("BindingContext.IsLearnMode", source: this),
                        Value="true" },
                    new BindingCondition() {
                        Binding = new Binding("IsSelected"),
                        Value="true" },
                    new BindingCondition() {
                        Binding = new Binding("Model.IsAnswer"),
                        Value="true" }
                },
                Setters = {
                    new Setter() { Property = Label.TextColorProperty, Value = Color.WhiteSmoke },
                    new Setter() { Property = Label.BackgroundColorProperty, Value = Color.LimeGreen },
                    new Setter() { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            });

            #endregion

            #region Learn Mode 

            // This is the counterpart of the trigger above. In learn mode a selected wrong choice
            // (Model.IsAnswer false) turns red, so a choice that is selected in learn mode always
            // gets one of the two colors.
            label.Triggers.Add(new MultiTrigger(typeof(Label))
            {
                Conditions = {
                    new BindingCondition() {
                        Binding = new Binding("BindingContext.IsLearnMode", source: this),
                        Value="true" },
                    new BindingCondition() {
                        Binding = new Binding("IsSelected"),
                        Value="true" },
                    new BindingCondition() {
                        Binding = new Binding("Model.IsAnswer"),
                        Value="false" }
                },
                Setters = {
                    new Setter() { Property = Label.TextColorProperty, Value = Color.WhiteSmoke },
                    new Setter() { Property = Label.BackgroundColorProperty, Value = Color.IndianRed },
                    new Setter() { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            });

            #endregion

            #endregion

            // The rounded border uses the label as its content. Triggers change only the label's
            // background, so that background is the color seen inside the border.
            RadBorder rb = new RadBorder
            {
                CornerRadius = new Thickness(10),
                Content = label,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Returns the StackLayout as the root of the choice's view.
            return new StackLayout
            {
                Spacing = 5,
                Children = { rb }
            };
        }
    }
}
