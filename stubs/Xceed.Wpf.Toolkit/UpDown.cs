// Stand-in for the Xceed WPF toolkit (Xceed.Wpf.Toolkit): IntegerUpDown and DoubleUpDown as plain
// text boxes with a two-way Value, Minimum, Maximum and Increment (Up/Down keys), so that the XAML
// of PDF2Image and PDFDietEasy (xmlns http://schemas.xceed.com/wpf/xaml/toolkit) compiles and works.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// IntegerUpDown and DoubleUpDown here are plain text boxes: the typed text and Value follow
    /// each other, and the Up and Down keys step Value by Increment, clamped to Minimum..Maximum.
    /// In the Xceed toolkit these controls derive from Control and draw spinner buttons. In this
    /// stub they derive from TextBox and draw no buttons, so only the keys and typing change the
    /// value.
    /// </summary>
    public class IntegerUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MinValue));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(int.MaxValue));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(int), typeof(IntegerUpDown), new PropertyMetadata(1));

        public int? Value { get { return (int?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public int Minimum { get { return (int)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public int Maximum { get { return (int)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public int Increment { get { return (int)GetValue(IncrementProperty); } set { SetValue(IncrementProperty, value); } }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var c = (IntegerUpDown)d;
            if (value == null) return null;
            return Math.Max(c.Minimum, Math.Min(c.Maximum, (int)value));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (IntegerUpDown)d;
            int v;
            // Leaves the text alone while it already reads as the new value.
            if (e.NewValue == null) { if (c.Text != "") c.Text = ""; }
            else if (!int.TryParse(c.Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out v) || v != (int)e.NewValue)
                c.Text = ((int)e.NewValue).ToString(CultureInfo.CurrentCulture);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            int v;
            if (string.IsNullOrEmpty(Text)) Value = null;
            else if (int.TryParse(Text, NumberStyles.Integer, CultureInfo.CurrentCulture, out v)) Value = v;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up) { Value = (Value ?? 0) + Increment; e.Handled = true; }
            else if (e.Key == Key.Down) { Value = (Value ?? 0) - Increment; e.Handled = true; }
        }
    }

    public class DoubleUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(DoubleUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(DoubleUpDown), new PropertyMetadata(double.MinValue));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(DoubleUpDown), new PropertyMetadata(double.MaxValue));
        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(double), typeof(DoubleUpDown), new PropertyMetadata(1.0));

        public double? Value { get { return (double?)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double Minimum { get { return (double)GetValue(MinimumProperty); } set { SetValue(MinimumProperty, value); } }
        public double Maximum { get { return (double)GetValue(MaximumProperty); } set { SetValue(MaximumProperty, value); } }
        public double Increment { get { return (double)GetValue(IncrementProperty); } set { SetValue(IncrementProperty, value); } }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var c = (DoubleUpDown)d;
            if (value == null) return null;
            return Math.Max(c.Minimum, Math.Min(c.Maximum, (double)value));
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (DoubleUpDown)d;
            double v;
            // Leaves the text alone while it already reads as the new value (e.g. "1." being typed).
            if (e.NewValue == null) { if (c.Text != "") c.Text = ""; }
            else if (!double.TryParse(c.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v) || v != (double)e.NewValue)
                c.Text = ((double)e.NewValue).ToString(CultureInfo.CurrentCulture);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            double v;
            if (string.IsNullOrEmpty(Text)) Value = null;
            else if (double.TryParse(Text, NumberStyles.Float, CultureInfo.CurrentCulture, out v)) Value = v;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up) { Value = (Value ?? 0) + Increment; e.Handled = true; }
            else if (e.Key == Key.Down) { Value = (Value ?? 0) - Increment; e.Handled = true; }
        }
    }
}
