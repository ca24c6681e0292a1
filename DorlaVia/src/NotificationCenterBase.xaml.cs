/*
 * Keeps notification messages grouped by category, one tab per category, and shows up to three at
 * a time as stacked Notification windows above this control. DisplayNotification adds or updates a
 * message and tries to show it right away. When a window closes, its slot is freed and the next
 * unshown message is taken round-robin across categories. The popup list shows the full history of
 * the selected tab.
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
    /// One history entry. Hide is true once the entry has been shown in a window or was asked to be
    /// kept hidden, so it is never queued again; Number and Time are preformatted display strings.
    /// </summary>
    public class MessageItem
    {
        public int ID { get; set; }

        public string Message { get; set; }

        public bool Hide { get; set; }

        public int DisplayTime { get; set; }

        public string Number { get; set; }

        public string Time { get; set; }
    }

    /// <summary>
    /// Interaction logic for NotificationCenterBase.xaml
    /// </summary>
    public partial class NotificationCenterBase : UserControl
    {
        /// <summary>
        /// One flag per on-screen slot, true while a Notification window occupies it; slot n is
        /// drawn n+1 window heights above this control.
        /// </summary>
        bool[] place = new bool[3];

        /// <summary>
        /// One list per category, at the same index as its tab, because AddItem adds to both
        /// together.
        /// </summary>
        List<List<MessageItem>> Messages = new List<List<MessageItem>>();
        /// <summary>
        /// The category where the search for the next unshown message resumes.
        /// </summary>
        int curitem;

        public NotificationCenterBase()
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
        /// An item at or past the category count is ignored. An id already present in the category
        /// updates that entry in place; ExistHide forces it hidden, otherwise hide applies. A new
        /// id is appended and numbered, e.g. the third entry gets "3.  ".
        /// </summary>
        public void DisplayNotification(int item, int id, string msg, int distime, bool hide = false, bool ExistHide = false)
        {
            if (String.IsNullOrEmpty(msg)) { return; }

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

                // The list is refreshed only for a newly added entry in the visible tab.
                if (tabItems.SelectedIndex == item)
                {
                    UpdateMessageList();
                }
            }
        }


        /// <summary>
        /// Takes the lowest free slot. With a window 40 high, the slots sit at 43, 86 and 129 above
        /// the control's top. If all three are busy, the message keeps Hide false and waits for a
        /// slot to free.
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
        /// Frees the closed window's slot, then checks at most one pass over all categories
        /// starting at curitem, and shows the first entry not yet shown. With no categories,
        /// nothing is checked.
        /// </summary>
        private void Not_NotificationClosed(int index)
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

        private void UpdateMessageList()
        {
            if (lbxMessages != null && tabItems.SelectedIndex != -1)
            {
                // The source is reset to null first, because assigning the same List again would
                // not make the ListBox re-read it.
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
