// Stand-in for Microsoft.Expression.Interactions (Blend SDK): ChangePropertyAction, which sets the
// named property of its target (TargetObject, or else the element it is attached to) to Value when
// its trigger fires, so that PDFDietEasy's XAML (xmlns http://schemas.microsoft.com/expression/2010/interactions) compiles and works.
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactions", "Microsoft.Expression.Interactivity.Core")]

namespace Microsoft.Expression.Interactivity.Core
{
    public class ChangePropertyAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty PropertyNameProperty = DependencyProperty.Register(
            "PropertyName", typeof(string), typeof(ChangePropertyAction), new PropertyMetadata(null));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(ChangePropertyAction), new PropertyMetadata(null));
        public static readonly DependencyProperty TargetObjectProperty = DependencyProperty.Register(
            "TargetObject", typeof(object), typeof(ChangePropertyAction), new PropertyMetadata(null));

        public string PropertyName { get { return (string)GetValue(PropertyNameProperty); } set { SetValue(PropertyNameProperty, value); } }
        public object Value { get { return GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public object TargetObject { get { return GetValue(TargetObjectProperty); } set { SetValue(TargetObjectProperty, value); } }

        protected override void Invoke(object parameter)
        {
            object target = TargetObject ?? AssociatedObject;
            if (target == null || string.IsNullOrEmpty(PropertyName)) return;

            var property = target.GetType().GetProperty(PropertyName);
            if (property == null || !property.CanWrite) return;

            object value = Value;
            // A value written in XAML arrives as text; it is converted to the property's type.
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
                value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFrom(null, CultureInfo.InvariantCulture, value);
            property.SetValue(target, value, null);
        }
    }
}
