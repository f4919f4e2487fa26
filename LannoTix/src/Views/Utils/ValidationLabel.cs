/*
 * Red label for form validation messages, with its visibility bound to a property of the T source
 * through an InverseBoolConverter.
 */
using System;
using System.Linq.Expressions;
using Mobile.Forms.Core.Converters;
using LannoTix.Extensions;
using Xamarin.Forms;

namespace LannoTix.Views.Utils
{
    public class ValidationLabel<T>:Label
    {
        /// <summary>
        /// The message text is fixed here, and only the visibility comes from a binding.
        /// </summary>
        public ValidationLabel(string text, Expression<Func<T, object>>  isVisible)
        {
            Text = text;
            TextColor = Color.Red;
            SetBinding(IsVisibleProperty, Binding.Create(isVisible, BindingMode.Default, new InverseBoolConverter()));
            
            
        }

        /// <summary>
        /// Both the message text and the visibility are bound, so the message can change with the
        /// source.
        /// </summary>
        public ValidationLabel(Expression<Func<T, object>> text, Expression<Func<T, object>> isVisible)
        {
            
            TextColor = Color.Red;
            this.SetBinding(Label.TextProperty,text);
            SetBinding(IsVisibleProperty, Binding.Create(isVisible, BindingMode.Default, new InverseBoolConverter()));


        }
    }
}
