/*
 * Keeps one message list per tab and shows waiting messages as Notification windows in three slots
 * stacked above the control. AddItem must run for a tab before DisplayNotification uses its index,
 * since tabs and lists grow in step. An entry's Hide flag turns true once it is shown or
 * suppressed, so entries still false wait for a slot. Each closed window frees its slot, and a
 * round-robin scan over the tabs shows the next waiting entry.
 */
using DorlaVia.Source;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for NotificationCenter.xaml
    /// </summary>
    public partial class NotificationCenter : UserControl
    {
        /// <summary>
        /// Occupancy of the three window slots; index 0 is the lowest, nearest the control.
        /// </summary>
        private bool[] place = new bool[3];
        private List<List<MessageItem>> Messages = new List<List<MessageItem>>();
        private int curitem = 0;

        public NotificationCenter()
        {
            DataContext = ControlBrush.AppBrush;

            InitializeComponent();
        }

        private void BtnList_Click(object sender, RoutedEventArgs e)
        {
            if (!this.popNotification.IsOpen)
                this.popNotification.IsOpen = true;
        }

        public void AddItem(string item)
        {
            Messages.Add(new List<MessageItem>());
            tabItems.Items.Add(item);
        }

        public void DisplayNotification(int item, int id, string msg, int distime, bool hide = false, bool ExistHide = false)
        {
            if (string.IsNullOrEmpty(msg))
                return;

            // An ID is unique only within one tab's list; a repeated ID updates that entry instead
            // of adding a new one.
            MessageItem mi = Messages[item].Where(r => r.ID == id).FirstOrDefault();
            if (mi != null)
            {
                mi.Message = msg;
                mi.DisplayTime = distime;
                // ExistHide forces an existing entry to stay hidden whatever hide says, so an
                // update can change the text without opening a window.
                if (ExistHide)
                    mi.Hide = true;
                else
                    mi.Hide = hide;
                DisplayNotificationWindow(mi);
            }
            else
            {
                // Number is the 1-based position at insertion, so two entries already listed gives
                // "3.  ". Time uses the 24-hour clock.
                MessageItem mitem = new MessageItem()
                {
                    ID = id,
                    Message = msg,
                    Hide = hide,
                    DisplayTime = distime,
                    Number = (Messages[item].Count + 1).ToString() + ".  ",
                    Time = DateTime.Now.ToString("HH:mm:ss"),
                };
                Messages[item].Add(mitem);
                DisplayNotificationWindow(mitem);
                if (tabItems.SelectedIndex == item)
                    UpdateMessageList();
            }
        }

        private void DisplayNotificationWindow(MessageItem mitem)
        {
            // Hide true means the entry was suppressed or already shown. When all three slots are
            // busy nothing below runs, so the entry stays false and waits.
            if (mitem.Hide)
                return;

            Point p = this.PointToScreen(new Point(0, 0));

            if (!place[0])
            {
                place[0] = true;
                mitem.Hide = true;

                Notification notification = new Notification();
                notification.NotificationClosed += Not_NotificationClosed;
                notification.Show(mitem.Message, mitem.DisplayTime);
                notification.SetID(0);

                notification.Left = p.X;
                // Slots stack upward with a 3-pixel gap: for a window 60 high, slot 0's top is p.Y
                // - 63, slot 1's is p.Y - 126 and slot 2's is p.Y - 189.
                notification.Top = p.Y - (notification.ActualHeight + 3);
            }
            else if (!place[1])
            {
                place[1] = true;
                mitem.Hide = true;

                Notification notification = new Notification();
                notification.NotificationClosed += Not_NotificationClosed;
                notification.Show(mitem.Message, mitem.DisplayTime);
                notification.SetID(1);

                notification.Left = p.X;
                notification.Top = p.Y - ((notification.ActualHeight + 3) * 2);
            }
            else if (!place[2])
            {
                place[2] = true;
                mitem.Hide = true;

                Notification notification = new Notification();
                notification.NotificationClosed += Not_NotificationClosed;
                notification.Show(mitem.Message, mitem.DisplayTime);
                notification.SetID(2);

                notification.Left = p.X;
                notification.Top = p.Y - ((notification.ActualHeight + 3) * 3);
            }
        }

        private void Not_NotificationClosed(int index)
        {
            place[index] = false;

            for (var i = 0; i < Messages.Count; i++)
            {
                // Checks at most one list per tab, wrapping curitem to 0. curitem is left on the
                // tab where an entry was found, so that tab is tried first next time.
                MessageItem meg = Messages[curitem].Where(r => r.Hide == false).FirstOrDefault();
                if (meg != null)
                {
                    DisplayNotificationWindow(meg);
                    break;
                }
                curitem++;
                if (curitem >= Messages.Count)
                    curitem = 0;
            }
        }

        private void UpdateMessageList()
        {
            if (lbxMessages != null && tabItems.SelectedIndex != -1)
            {
                // Clearing ItemsSource first makes the ListBox reread the List, which raises no
                // change notifications itself.
                this.lbxMessages.ItemsSource = null;
                this.lbxMessages.ItemsSource = Messages[tabItems.SelectedIndex];
            }
        }

        private void TabItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateMessageList();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
