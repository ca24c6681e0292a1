/*
 * Draws one Persian-calendar year of shifts as a grid, with one row per month and each day in
 * column fricol + day, where fricol is the offset that PersianDate.GetDayNoPersianDate returns for
 * the month's first day. Each day gets a number, a clickable Border and, for each shift, a bar
 * placed across the cell width by time of day, plus translucent before and after tolerance
 * margins. SetList stores the shifts and builds every element on the dispatcher at Background
 * priority. Shifts that pass midnight, and their margins, span neighbouring columns and, at a
 * month edge, continue on the next or previous month's row. Clicking a cell or a bar fills
 * tptPattern and opens popShift, while the previous and next borders change Year and rebuild
 * through UpdateCalendar.
 */
#pragma warning disable CS1591

namespace DorlaVia
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using DorlaVia.Source;
    using BelroroUtils;

    /// <summary>
    /// Interaction logic for TimeCalendar.xaml
    /// </summary>
    public partial class TimeCalendar : UserControl
    {
        /// <summary>
        /// Year that is shown and drawn; it stays 1400 until SetList takes it from the first shift
        /// or is given one, and the navigation borders step it by one.
        /// </summary>
        private int Year = 1400;
        /// <summary>
        /// Number of grid children declared in XAML; every child at or beyond this index was added
        /// by SetList and is removed by Clear and UpdateCalendar.
        /// </summary>
        private int LastIndex;
        /// <summary>
        /// Midnight of the current day, because parsing a time-only string gives today's date;
        /// shift times, parsed the same way, are measured in minutes from it.
        /// </summary>
        private DateTime zero;
        /// <summary>
        /// Cell highlighted by the last cell click, kept so popShift_Closed can reset its
        /// background.
        /// </summary>
        private Border SelectedBorder;
        private SolidColorBrush HoverColor;
        /// <summary>
        /// Stroke of the hovered bar, saved on enter and restored on leave; one field is shared by
        /// all bars.
        /// </summary>
        private Brush TempBrush;

        /// <summary>
        /// The list given to SetList, stored by reference and reused by UpdateCalendar when the
        /// year changes.
        /// </summary>
        private List<Shift> ShiftList;

        public TimeCalendar()

        {
            this.InitializeComponent();
            this.zero = DateTime.Parse("00:00");
            // Must follow InitializeComponent so that only the XAML children are counted.
            this.LastIndex = this.griCalendar.Children.Count;

            // Colour a bar takes while the mouse is over it.
            this.HoverColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#41c723"));
        }

        /// <summary>
        /// Raised from a day's edit menu item.
        /// </summary>
        public event RoutedEventHandler CellEditing;

        /// <summary>
        /// Raised with null arguments before a year change rebuilds the grid.
        /// </summary>
        public event RoutedEventHandler Loading;

        /// <summary>
        /// Raised with null arguments once SetList has drawn all twelve months; SetList returns
        /// before this when it has no shifts or the first shift has no date.
        /// </summary>
        public event System.Windows.Navigation.LoadCompletedEventHandler LoadCompleted;

        /// <summary>
        /// Empties the stored list, which is the caller's own list object, and removes every
        /// runtime-added grid child; Year keeps its value.
        /// </summary>
        public void Clear()
        {
            if (this.ShiftList != null)
            {
                this.ShiftList.Clear();
            }

            this.griCalendar.Children.RemoveRange(this.LastIndex, this.griCalendar.Children.Count - this.LastIndex);
        }

        /// <summary>
        /// The argument goes straight to IsEnabled, so true enables both year navigation borders
        /// and false disables them.
        /// </summary>
        public void SetButtonsDisable(bool disable)
        {
            this.borPre.IsEnabled = disable;
            this.borNext.IsEnabled = disable;
        }

        /// <summary>
        /// Builds the year's grid from shifts; a year of -1 means the Persian year of the first
        /// shift's date. The work is queued on the application dispatcher, so the method returns
        /// before any element exists. It does not remove earlier elements itself; UpdateCalendar
        /// clears them before calling it.
        /// </summary>
        public void SetList(List<Shift> shifts, int year = -1)
        {
            _ = Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(
                   () =>
                   {
                       this.ShiftList = shifts;
                       if (this.ShiftList == null || this.ShiftList.Count == 0)
                       {
                           return;
                       }

                       // Only the first shift's date is checked here, because its Persian year
                       // becomes the default Year.
                       if (!this.ShiftList[0].Date.HasValue)
                       {
                           return;
                       }

                       if (year == -1)
                       {
                           this.Year = PersianDate.GetPersianYear(this.ShiftList[0].Date.Value);
                       }
                       else
                       {
                           this.Year = year;
                       }

                       this.tbkYear.Text = this.Year.ToString();
                       // Width of one day column, read when the queued work runs; every X position
                       // maps minutes of the day, 0 to 1439, onto this width.
                       double w = this.colFirst.ActualWidth;
                       var dic = new ResourceDictionary();
                       dic.Source = new Uri("/DorlaVia;component/Dictionaries/TextBlockStyle.xaml", UriKind.RelativeOrAbsolute);
                       // Red marks vacation shifts and green marks other shifts; the copies with
                       // 0x55 alpha colour the tolerance margins.
                       var red = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c43220"));
                       var green = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#31951a"));
                       var greenTransparent = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#5531951a"));
                       var redTransparent = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#55c43220"));

                       // Rows 1 to 12 are months; day j goes to column fricol + j, so day 1 lands
                       // at fricol + 1 and the month's last day at fricol + last_day.
                       for (int i = 1; i <= 12; i++)
                       {
                           int last_day = PersianDate.GetLastDayOfMonth(this.Year, i);
                           int fricol = PersianDate.GetDayNoPersianDate(this.Year, i, 1);
                           for (int j = 1; j <= last_day; j++)
                           {
                               var t = new TextBlock();
                               t.Style = dic["TBK_DAY_STYLE"] as Style;
                               t.Text = j.ToString();
                               Grid.SetRow(t, i);
                               Grid.SetColumn(t, fricol + j);

                               _ = this.griCalendar.Children.Add(t);
                               var cdata = new CalendarData();
                               // Date key in year/month/day form with two-digit month and day, for
                               // example "1400/03/07"; the cell, its menu item and every bar of
                               // the day share it.
                               cdata.Date = this.Year.ToString() + "/" + i.ToString("00") + "/" + j.ToString("00");

                               var mitem = new MenuItem() { Header = "ویرایش" };
                               // The item's Tag carries the cell's data into Mitem_Click; the same
                               // menu is attached to the cell and to each bar of that day.
                               mitem.Click += new RoutedEventHandler(this.Mitem_Click);
                               mitem.Tag = cdata;

                               var cm = new ContextMenu();
                               _ = cm.Items.Add(mitem);
                               // A Transparent rather than null background lets the Border receive
                               // hover and clicks over the whole cell.
                               var bor = new Border();
                               bor.MouseEnter += new MouseEventHandler(this.Border_MouseEnter);
                               bor.MouseLeave += new MouseEventHandler(this.Border_MouseLeave);
                               bor.MouseLeftButtonUp += new MouseButtonEventHandler(this.Border_MouseLeftButtonUp);
                               bor.ContextMenu = cm;
                               bor.Background = Brushes.Transparent;
                               bor.Tag = cdata;

                               Grid.SetRow(bor, i);
                               Grid.SetColumn(bor, fricol + j);

                               _ = this.griCalendar.Children.Add(bor);

                               // Selects the shifts on this Persian day by comparing the year,
                               // month and day of each shift's Date.Value; the result becomes the
                               // cell's data.
                               List<Shift> abscents = this.ShiftList.Where(
                                   p => PersianDate.GetPersianYear(p.Date.Value) == this.Year &&
                                       PersianDate.GetPersianMonth(p.Date.Value) == i &&
                                       PersianDate.GetPersianDay(p.Date.Value) == j).ToList();
                               cdata.Shift = abscents;
                               foreach (Shift line in abscents)
                               {
                                   int row2 = -1;
                                   int col2 = 0;

                                   // Each shift draws three lines in the day's cell: board for the
                                   // working time, sub_board1 for the tolerance before the start
                                   // and sub_board2 for the tolerance after the end.
                                   var board = new CalendarShiftLine();
                                   var sub_board1 = new Line();
                                   var sub_board2 = new Line();
                                   var slist = new List<Shift>();
                                   slist.Add(line);

                                   board.MouseLeftButtonUp += new MouseButtonEventHandler(this.Line_MouseLeftButtonUp);
                                   board.MouseEnter += new MouseEventHandler(this.Line_MouseEnter);
                                   board.MouseLeave += new MouseEventHandler(this.Line_MouseLeave);
                                   board.ContextMenu = cm;
                                   // The bar's own data holds only this shift, so clicking a bar
                                   // shows just it, while clicking the cell shows every shift of
                                   // the day.
                                   board.Tag = new CalendarData { Date = cdata.Date, Shift = slist };
                                   Panel.SetZIndex(board, 10);
                                   Panel.SetZIndex(sub_board1, 10);
                                   Panel.SetZIndex(sub_board2, 10);
                                   board.ToolTip = line.Name;
                                   sub_board1.ToolTip = line.Name;
                                   sub_board2.ToolTip = line.Name;
                                   sub_board1.StrokeThickness = 15;
                                   sub_board2.StrokeThickness = 15;
                                   // Example used below, with w = 100: StartTime 08:00, Duration
                                   // 540 and BeforeAcceptable 30 give st = 08:00, at = 17:00 and
                                   // bt = 07:30, and sbt is the midnight of bt's own day.
                                   var st = DateTime.Parse(line.StartTime);
                                   var at = st.AddMinutes(line.Duration);
                                   var bt = st.AddMinutes(-line.BeforeAcceptable);
                                   var sbt = bt.Date + TimeSpan.Zero;

                                   // _st and _at count minutes from today's midnight, so _at
                                   // passes 1439 when the shift ends after midnight; _bt is bt's
                                   // time of day, which wraps to the previous evening when the
                                   // margin starts before midnight.
                                   double _st = st.Subtract(this.zero).TotalMinutes;
                                   double _at = at.Subtract(this.zero).TotalMinutes;
                                   double _bt = bt.Subtract(sbt).TotalMinutes;

                                   // All three lines sit at y = 38 in the row, with thickness 15.
                                   sub_board1.Y1 = 38;
                                   sub_board1.Y2 = 38;
                                   sub_board2.Y1 = 38;
                                   sub_board2.Y2 = 38;

                                   // Minutes become pixels as minutes / 1439 * w, truncated; in
                                   // the example board.X1 = 33 and board.X2 = 70, while a shift
                                   // ending after midnight gets an X2 beyond w.
                                   board.X1 = (int)((_st / 1439) * w);
                                   board.X2 = (int)((_at / 1439) * w);

                                   // sub_board1 starts at bt's time of day and is BeforeAcceptable
                                   // long (07:30 gives 31 to 33); sub_board2 starts at at's time
                                   // of day, so after midnight it is measured from the next day's
                                   // start.
                                   sub_board1.X1 = (int)((_bt / 1439) * w);
                                   sub_board1.X2 = sub_board1.X1 + (int)((line.BeforeAcceptable / 1439d) * w);
                                   sub_board2.X1 = (int)((at.TimeOfDay.TotalMinutes / 1439) * w);
                                   sub_board2.X2 = sub_board2.X1 + (int)((line.AfterAcceptable / 1439d) * w);

                                   // Start and end labels in HH:mm; a bar split at a month end
                                   // moves its end label to the continuation.
                                   board.StartTime = st.ToString("HH:mm");
                                   board.EndTime = at.ToString("HH:mm");
                                   if (line.Vacation)
                                   {
                                       board.Stroke = red;
                                       sub_board1.Stroke = redTransparent;
                                       sub_board2.Stroke = redTransparent;
                                   }
                                   else
                                   {
                                       board.Stroke = green;
                                       sub_board1.Stroke = greenTransparent;
                                       sub_board2.Stroke = greenTransparent;
                                   }

                                   // Whole columns the bar reaches past its own: 0 while X2 < w,
                                   // and 1 for X2 = 108 with w = 100, which makes col the next
                                   // day's column.
                                   int jump = (int)(board.X2 / w);

                                   int col1 = fricol + j;
                                   int col = col1 + jump;

                                   int row = i;
                                   // The bar crosses midnight, so the bar and its after margin get
                                   // column spans, because their X values keep counting from this
                                   // cell's left edge.
                                   if (board.X2 > w)
                                   {
                                       int jump2 = (int)(sub_board2.X2 / w);
                                       col2 = jump;
                                       // A span must be at least 1, so a negative jump falls back
                                       // to 1.
                                       if (jump < 0)
                                       {
                                           Grid.SetColumnSpan(board, 1);
                                       }
                                       else
                                       {
                                           Grid.SetColumnSpan(board, jump + 1);
                                       }

                                       if (jump2 < 0)
                                       {
                                           Grid.SetColumnSpan(sub_board2, 1);
                                       }
                                       else
                                       {
                                           Grid.SetColumnSpan(sub_board2, jump2 + 1);
                                       }

                                       // Column of the month's last day; a span past it would run
                                       // into empty columns instead of the next month's row.
                                       int last_col = fricol + last_day;

                                       // The bar overflows the month. On the last day, 22:00 for
                                       // 240 minutes gives X1 = 91 and X2 = 108; jump becomes 0,
                                       // X2 is cut to (jump + 1) * w = 100, and wd keeps the 8
                                       // remaining pixels.
                                       if (col > last_col)
                                       {
                                           jump = last_col - col1;

                                           double wd = board.X2 - board.X1;
                                           board.X2 = board.X1 + (jump * w) + (w - board.X1);
                                           wd -= board.X2 - board.X1;

                                           if (jump == -1)
                                           {
                                               Grid.SetColumnSpan(board, 1);
                                           }
                                           else
                                           {
                                               Grid.SetColumnSpan(board, Math.Abs(jump + 1));
                                           }

                                           // The remainder continues from the next month's first
                                           // day; month 12 has no following row in this year, so
                                           // there the bar just ends at the month edge.
                                           if (i < 12)
                                           {
                                               var second_board = new CalendarShiftLine();
                                               second_board.ToolTip = line.Name;
                                               Panel.SetZIndex(second_board, 10);
                                               second_board.MouseLeftButtonUp += new MouseButtonEventHandler(this.Line_MouseLeftButtonUp);
                                               second_board.MouseEnter += new MouseEventHandler(this.Line_MouseEnter);
                                               second_board.MouseLeave += new MouseEventHandler(this.Line_MouseLeave);
                                               second_board.ContextMenu = cm;
                                               second_board.Tag = board.Tag;

                                               // The end label moves to the continuation and the
                                               // start label stays on the first part, so each time
                                               // is shown once.
                                               second_board.EndTime = board.EndTime;
                                               second_board.StartTime = string.Empty;
                                               board.EndTime = string.Empty;

                                               if (line.Vacation)
                                               {
                                                   second_board.Stroke = red;
                                               }
                                               else
                                               {
                                                   second_board.Stroke = green;
                                               }

                                               // Extra columns the remainder needs; in the example
                                               // wd = 8 gives 0, so one column.
                                               int w_jump = (int)(wd / w);

                                               second_board.X1 = 0;
                                               second_board.X2 = wd;

                                               int _row2 = i + 1;
                                               int _fricol = PersianDate.GetDayNoPersianDate(this.Year, _row2, 1);

                                               row2 = _row2;
                                               col2 = _fricol + 1 + jump;

                                               Grid.SetRow(second_board, _row2);
                                               Grid.SetColumn(second_board, _fricol + 1);
                                               Grid.SetColumnSpan(second_board, w_jump + 1);
                                               _ = this.griCalendar.Children.Add(second_board);
                                               // row now points at the next month, so sub_board2,
                                               // whose row is set from it below, follows the
                                               // continuation and starts after the remainder.
                                               row = _row2;

                                               Grid.SetColumn(sub_board2, _fricol + w_jump + 1);
                                               Grid.SetColumnSpan(sub_board2, jump2 + 1);
                                           }
                                       }
                                       else if (col + jump2 > last_col)
                                       {
                                           jump2 = col - last_col;

                                           double wd = sub_board2.X2 - sub_board2.X1;
                                           sub_board2.X2 = sub_board2.X1 + (jump2 * w) + (w - sub_board2.X1);
                                           wd -= sub_board2.X2 - sub_board2.X1;

                                           Grid.SetColumn(sub_board2, col);
                                           Grid.SetColumnSpan(sub_board2, jump2 + 1);
                                           if (i < 12)
                                           {
                                               var second_board = new Line();
                                               second_board.ToolTip = line.Name;
                                               second_board.StrokeThickness = 15;
                                               second_board.Y1 = 38;
                                               second_board.Y2 = 38;
                                               Panel.SetZIndex(second_board, 10);

                                               if (line.Vacation)
                                               {
                                                   second_board.Stroke = redTransparent;
                                               }
                                               else
                                               {
                                                   second_board.Stroke = greenTransparent;
                                               }

                                               int w_jump = (int)(wd / w);

                                               second_board.X1 = 0;
                                               second_board.X2 = wd;

                                               int _row2 = i + 1;
                                               int _fricol = PersianDate.GetDayNoPersianDate(this.Year, _row2, 1);

                                               Grid.SetRow(second_board, _row2);
                                               Grid.SetColumn(second_board, _fricol + 1);
                                               Grid.SetColumnSpan(second_board, w_jump + 1);
                                               _ = this.griCalendar.Children.Add(second_board);
                                           }
                                       }
                                       else
                                       {
                                           // Bar and after margin stay inside the month, so the
                                           // margin starts in the bar's end column.
                                           Grid.SetColumn(sub_board2, col);
                                       }
                                   }
                                   else
                                   {
                                       // No midnight crossing: jump is 0, so col is the day's own
                                       // column.
                                       Grid.SetColumn(sub_board2, col);
                                   }

                                   // The before margin reaches past the cell's right edge, as when
                                   // bt falls on the previous evening; the line moves jump1
                                   // columns left and spans jump1 + 1, so its X values line up
                                   // from that earlier column.
                                   if (sub_board1.X2 > w)
                                   {
                                       var x_n = (int)(sub_board1.X2 - sub_board1.X1);

                                       int jump1 = (int)(sub_board1.X2 / w);

                                       int col2_ = (fricol + j) - jump1;
                                       // Moving left would pass the month's first day, so the line
                                       // is clamped to fricol + 1 from X = 0, X2 loses w for each
                                       // dropped column, and the dropped part goes to the previous
                                       // month's row.
                                       if (col2_ <= fricol)
                                       {
                                           int _jump1 = jump1;
                                           // Example: on day 1, a start of 00:30 with 60 minutes
                                           // before and w = 100 gives X1 = 97, X2 = 101, jump1 = 1
                                           // and col2_ = fricol; jump1 becomes 0, this line covers
                                           // 0 to 1, and the previous month's last day gets 97 to
                                           // 100.
                                           jump1 -= (fricol - col2_) + 1;
                                           col2_ = fricol + 1;

                                           var x_s = sub_board1.X1;
                                           sub_board1.X1 = 0;
                                           sub_board1.X2 -= (_jump1 - jump1) * w;

                                           // Month 1 has no earlier row in this year, so there the
                                           // dropped part is not drawn.
                                           if (i > 1)
                                           {
                                               var second_board = new Line();
                                               second_board.ToolTip = line.Name;
                                               second_board.StrokeThickness = 15;
                                               second_board.Y1 = 38;
                                               second_board.Y2 = 38;
                                               Panel.SetZIndex(second_board, 10);

                                               if (line.Vacation)
                                               {
                                                   second_board.Stroke = redTransparent;
                                               }
                                               else
                                               {
                                                   second_board.Stroke = greenTransparent;
                                               }

                                               int x_s1 = x_n - (int)sub_board1.X2;
                                               int w_jump = (int)(x_s1 / w);

                                               second_board.X1 = x_s;
                                               second_board.X2 = x_s + x_s1;

                                               int _row2 = i - 1;
                                               int _lastday = PersianDate.GetLastDayOfMonth(this.Year, _row2);
                                               int _fricol = PersianDate.GetDayNoPersianDate(this.Year, _row2, 1);
                                               Grid.SetRow(second_board, _row2);
                                               // Places the piece so that it ends on the previous
                                               // month's last day.
                                               Grid.SetColumn(second_board, _lastday - w_jump + _fricol);
                                               Grid.SetColumnSpan(second_board, w_jump + 1);
                                               _ = this.griCalendar.Children.Add(second_board);
                                           }
                                       }

                                       Grid.SetColumn(sub_board1, col2_);
                                       Grid.SetColumnSpan(sub_board1, jump1 + 1);
                                   }
                                   else
                                   {
                                       Grid.SetColumn(sub_board1, col1);
                                   }

                                   if (row2 == -1)
                                   {
                                       row2 = i;
                                       col2 += col1;
                                   }

                                   // sub_board2 uses row, which is the next month only after a bar
                                   // split; the bar and the before margin stay on row i.
                                   Grid.SetRow(sub_board2, row);
                                   Grid.SetRow(board, i);
                                   Grid.SetColumn(board, fricol + j);

                                   // The lines are added after the day's number and Border, and
                                   // ZIndex 10 keeps them above both.
                                   _ = this.griCalendar.Children.Add(board);
                                   Grid.SetRow(sub_board1, i);
                                   _ = this.griCalendar.Children.Add(sub_board1);
                                   _ = this.griCalendar.Children.Add(sub_board2);
                                   // Alternative shifts get a thin yellow line at y = 41, from the
                                   // start of the before margin to the end of the after margin,
                                   // spanning two columns when the bar crosses midnight.
                                   if (line.Alternative)
                                   {
                                       var alternativeBoard = new Line();
                                       alternativeBoard.X1 = sub_board1.X1;
                                       alternativeBoard.X2 = sub_board2.X2;
                                       alternativeBoard.StrokeThickness = 4;
                                       alternativeBoard.Y1 = alternativeBoard.Y2 = 45 - alternativeBoard.StrokeThickness;
                                       alternativeBoard.Stroke = Brushes.Yellow;

                                       if (sub_board1.X1 < 0)
                                       {
                                           alternativeBoard.Margin = new Thickness(sub_board1.X1, 0, 0, 0);
                                       }

                                       if (board.X2 > w)
                                       {
                                           Grid.SetColumnSpan(alternativeBoard, 2);
                                       }

                                       Grid.SetRow(alternativeBoard, i);
                                       Grid.SetColumn(alternativeBoard, fricol + j);

                                       _ = this.griCalendar.Children.Add(alternativeBoard);
                                   }

                                   BelroroUtils.Utils.UpdateUI();
                               }
                           }
                       }

                       this.LoadCompleted?.Invoke(this, null);
                   }));
        }

        /// <summary>
        /// The cell's CalendarData, not the menu item, is passed as the CellEditing sender, with
        /// null arguments.
        /// </summary>
        private void Mitem_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as MenuItem).Tag as CalendarData;
            this.CellEditing?.Invoke(data, null);
        }

        private void Line_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as CalendarShiftLine).Stroke = this.TempBrush;
        }

        /// <summary>
        /// Saves the current red or green stroke in TempBrush before showing HoverColor, so
        /// Line_MouseLeave can put it back.
        /// </summary>
        private void Line_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var line = sender as CalendarShiftLine;
            this.TempBrush = line.Stroke;

            line.Stroke = this.HoverColor;
        }

        /// <summary>
        /// Clears any highlight, including the one that Border_MouseLeftButtonUp set on the
        /// selected cell.
        /// </summary>
        private void Border_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as Border).Background = Brushes.Transparent;
        }

        /// <summary>
        /// Hover highlight with alpha 100 of 255; a new brush is made on each enter.
        /// </summary>
        private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as Border).Background = new SolidColorBrush(Color.FromArgb(100, 255, 170, 0));
        }

        /// <summary>
        /// Highlights the clicked cell before checking its shifts, so an empty day is highlighted
        /// but opens no popup. Otherwise tptPattern is cleared, given each shift of the day in list
        /// order and captioned with the cell's date and offset 0, and popShift opens at the cell.
        /// </summary>
        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.SelectedBorder = (sender as Border);
            this.SelectedBorder.Background = new SolidColorBrush(Color.FromArgb(100, 255, 170, 0));

            var data = (sender as Border).Tag as CalendarData;
            if (data.Shift == null || data.Shift.Count == 0)
            {
                return;
            }

            this.tptPattern.ClearAllDays();

            foreach (Shift line in data.Shift)
            {
                this.tptPattern.AddShift(line.ID, line.Name, line.StartTime, line.Duration, line.BeforeAcceptable, line.AfterAcceptable, line.Vacation, line);
            }

            this.tptPattern.UpdateDayCaptions(data.Date, 0);

            this.popShift.PlacementTarget = sender as UIElement;
            this.popShift.IsOpen = true;
        }

        /// <summary>
        /// Same popup flow as a cell click, but using the bar's data, which holds only its own
        /// shift; SelectedBorder is left unchanged.
        /// </summary>
        private void Line_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var data = (sender as CalendarShiftLine).Tag as CalendarData;
            if (data.Shift == null || data.Shift.Count == 0)
            {
                return;
            }

            this.tptPattern.ClearAllDays();

            foreach (Shift line in data.Shift)
            {
                this.tptPattern.AddShift(line.ID, line.Name, line.StartTime, line.Duration, line.BeforeAcceptable, line.AfterAcceptable, line.Vacation, line);
            }

            this.tptPattern.UpdateDayCaptions(data.Date, 0);

            this.popShift.PlacementTarget = sender as UIElement;
            this.popShift.IsOpen = true;
        }

        /// <summary>
        /// Removes the click highlight once the popup closes; this acts only when a cell click set
        /// SelectedBorder.
        /// </summary>
        private void popShift_Closed(object sender, EventArgs e)
        {
            if (this.SelectedBorder != null)
            {
                this.SelectedBorder.Background = Brushes.Transparent;
                this.SelectedBorder = null;
            }
        }

        /// <summary>
        /// Passes Year explicitly so that the navigated year is not replaced by the first shift's
        /// year. With no stored shifts SetList returns early, leaving the grid empty and tbkYear
        /// unchanged.
        /// </summary>
        private void UpdateCalendar()
        {
            this.griCalendar.Children.RemoveRange(this.LastIndex, this.griCalendar.Children.Count - this.LastIndex);

            this.Loading?.Invoke(this, null);

            this.SetList(this.ShiftList, this.Year);
        }

        /// <summary>
        /// Shifts dated in other years match no day, so only empty cells are drawn for them.
        /// </summary>
        private void borPre_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Year--;

            this.UpdateCalendar();
        }

        private void borNext_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Year++;

            this.UpdateCalendar();
        }
    }
}
