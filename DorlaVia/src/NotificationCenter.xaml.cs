/*
 * Groups notification messages by category, one tab each, keeping a numbered, time-stamped
 * history. It shows at most three messages at once in Notification windows stacked above the
 * control. DisplayNotification stores or updates a message and shows it if a slot is free. Closing
 * a window frees its slot, and a round-robin scan over categories picks the next message that has
 * not been shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DorlaVia.Source;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for NotificationCenter.xaml
    /// </summary>
    public partial class NotificationCenter : UserControl
    {
        /// <summary>
        /// Occupancy flags for the three on-screen slots, set when a window takes a slot and
        /// cleared when that window closes.
        /// </summary>
        bool[] place = new bool[3];

        /// <summary>
        /// Per-category message lists; index i matches the tab added by the i-th AddItem call.
        /// </summary>
        List<List<MessageItem>> Messages = new List<List<MessageItem>>();
        /// <summary>
        /// Category index where the next scan for unshown messages begins; it wraps to zero past
        /// the last category.
        /// </summary>
        int curitem;

        public NotificationCenter()
        {
            this.DataContext = ControlBrush.AppBrush;

            InitializeComponent();
        }

        private void BtnList_Click(object sender, RoutedEventArgs e)
        {
            if (!popNotification.IsOpen)
            {
                popNotification.IsOpen = true;
            }
        }

        public void AddItem(string item)
        {
            Messages.Add(new List<MessageItem>());

            tabItems.Items.Add(item);
        }

        /// <summary>
        /// Empty messages are dropped and unknown categories ignored. An existing id gets its text,
        /// display time and Hide updated, then is shown if not hidden. A new id is appended with
        /// the next number and the current time.
        /// </summary>
        public void DisplayNotification(int item, int id, string msg, int distime, bool hide = false, bool ExistHide = false)
        {
            if (String.IsNullOrEmpty(msg) || Messages == null) { return; }

            if (item < Messages.Count)
            {
                MessageItem mitem = Messages[item].Where(r => r.ID == id).FirstOrDefault();

                if (mitem != null)
                {
                    mitem.Message = msg;
                    mitem.DisplayTime = distime;
                    if (ExistHide)
                    {
                        mitem.Hide = true;
                    }
                    else
                    {
                        mitem.Hide = hide;
                    }

                    DisplayNotificationWindow(mitem);
                    return;
                }

                MessageItem nmitem = new MessageItem() { ID = id, Message = msg, Hide = hide, DisplayTime = distime, Number = (Messages[item].Count + 1).ToString() + ".  ", Time = DateTime.Now.ToString("HH:mm:ss") };

                Messages[item].Add(nmitem);

                DisplayNotificationWindow(nmitem);

                // Only a new entry in the selected tab triggers a refresh of the list.
                if (tabItems.SelectedIndex == item)
                {
                    UpdateMessageList();
                }
            }
        }


        /// <summary>
        /// Hide doubles as "already shown", so an entry is displayed at most once. If all three
        /// slots are taken, nothing happens now and the entry waits for Not_NotificationClosed.
        /// </summary>
        private void DisplayNotificationWindow(MessageItem mitem)
        {
            if (mitem.Hide) { return; }

            var p = this.PointToScreen(new Point(0, 0));

            if (!place[0])
            {
                place[0] = true;
                mitem.Hide = true;
                Notification not = new Notification();
                not.NotificationClosed += Not_NotificationClosed;
                not.Show(mitem.Message, mitem.DisplayTime);
                not.SetID(0);

                not.Left = p.X;
                // SizeToContent has already sized the window during Show, so ActualHeight plus a
                // 3-pixel gap places it just above the control; higher slots multiply that step.
                not.Top = p.Y - (not.ActualHeight + 3);
            }
            else if (!place[1])
            {
                place[1] = true;
                mitem.Hide = true;
                Notification not = new Notification();
                not.NotificationClosed += Not_NotificationClosed;
                not.Show(mitem.Message, mitem.DisplayTime);
                not.SetID(1);

                not.Left = p.X;
                not.Top = p.Y - ((not.ActualHeight + 3) * 2);
            }
            else if (!place[2])
            {
                place[2] = true;
                mitem.Hide = true;
                Notification not = new Notification();
                not.NotificationClosed += Not_NotificationClosed;
                not.Show(mitem.Message, mitem.DisplayTime);
                not.SetID(2);

                not.Left = p.X;
                not.Top = p.Y - ((not.ActualHeight + 3) * 3);
            }
        }

        /// <summary>
        /// Slot indices outside the flag array are ignored. Otherwise the slot is freed and at most
        /// Messages.Count categories are checked for an entry that has not been shown.
        /// </summary>
        private void Not_NotificationClosed(int index)
        {
            if (place != null && index < place.Length)
            {
                place[index] = false;

                for (int i = 0; i < Messages.Count; i++)
                {
                    MessageItem mitem = Messages[curitem].Where(r => r.Hide == false).FirstOrDefault();

                    if (mitem != null)
                    {
                        DisplayNotificationWindow(mitem);
                        return;
                    }
                    else
                    {
                        curitem++;
                        if (curitem >= Messages.Count) { curitem = 0; }
                    }
                }
            }
        }

        private void UpdateMessageList()
        {
            if (lbxMessages != null && tabItems.SelectedIndex != -1)
            {
                // Clearing the source first forces the ListBox to rebuild from the plain List,
                // which sends no change notifications.
                lbxMessages.ItemsSource = null;
                lbxMessages.ItemsSource = Messages[tabItems.SelectedIndex];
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
