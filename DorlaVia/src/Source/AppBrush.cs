/*
 * The colours the controls take as their DataContext; ControlBrush.SetBrush replaces the primary
 * one and bindings to it follow.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace DorlaVia.Source
{
    public class AppBrush : INotifyPropertyChanged
    {
        private SolidColorBrush primaryBrush;

        public event PropertyChangedEventHandler PropertyChanged;

        public SolidColorBrush PrimaryBrush
        {
            get { return primaryBrush; }
            set
            {
                primaryBrush = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(PrimaryBrush)));
            }
        }
    }
}
