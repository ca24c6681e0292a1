/*
 * Small helpers for the WPF windows and controls: range checks of typed numbers, Persian and
 * Arabic digits, focus moves, letting the UI draw, finding named parts and lists as DataTables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace BelroroUtils
{
    public static class Utils
    {
        /// <summary>-2 when the text is empty or no number, -1 below min, 1 above max, 0 in range.</summary>
        public static int CheckRange(string text, int min, int max)
        {
            long value;
            if (string.IsNullOrEmpty(text) || !long.TryParse(text, out value))
                return -2;
            if (value < min)
                return -1;
            if (value > max)
                return 1;
            return 0;
        }

        /// <summary>Persian (۰-۹) and Arabic (٠-٩) digits become ASCII digits.</summary>
        public static string CheckNonstandardDigits(string text)
        {
            if (text == null)
                return null;
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c >= '\u06F0' && c <= '\u06F9')
                    sb.Append((char)('0' + c - '\u06F0'));
                else if (c >= '\u0660' && c <= '\u0669')
                    sb.Append((char)('0' + c - '\u0660'));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Moves the keyboard focus to the next control in tab order.</summary>
        public static void GoToNextControl()
        {
            UIElement element = Keyboard.FocusedElement as UIElement;
            if (element != null)
                element.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        /// <summary>Lets the dispatcher draw what is pending before a long job goes on.</summary>
        public static void UpdateUI()
        {
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
        }

        /// <summary>
        /// The first element of type T named childName under parent in the visual tree, parts of
        /// applied templates included; null when there is none.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
                return null;
            FrameworkElement fe = parent as FrameworkElement;
            if (fe != null)
                fe.ApplyTemplate();
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                FrameworkElement element = child as FrameworkElement;
                if (child is T && (string.IsNullOrEmpty(childName) || (element != null && element.Name == childName)))
                    return (T)child;
                T found = FindChild<T>(child, childName);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>A table with one column per public property of T and one row per item.</summary>
        public static DataTable ToDataTable<T>(this IEnumerable<T> items)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable(typeof(T).Name);
            foreach (PropertyDescriptor prop in props)
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            foreach (T item in items)
            {
                DataRow row = table.NewRow();
                foreach (PropertyDescriptor prop in props)
                    row[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
