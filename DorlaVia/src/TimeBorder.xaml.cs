/*
 * Draws one day's shifts as horizontal ShiftLine segments inside griTimeBorder, mapping each time
 * of day linearly onto an x range of 0 to 848. The AddTime overloads choose a brush from the
 * shift's selected, vacation and unsafe state and hand off to DrawTime, then CheckIntersection
 * rebuilds hatched overlay lines wherever segments overlap and sets HasIntersection. Mouse and
 * command events from each line are re-raised through this control's own events. DeselectBorder,
 * HighlightBorder and SelectBorder recolour the existing lines in place. Every grid child is
 * enumerated as a ShiftLine, so nothing else may be added to griTimeBorder.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using DorlaVia.Source;
using System.Windows.Automation;
using System.ComponentModel;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for TimeBorder.xaml
    /// </summary>
    public partial class TimeBorder : UserControl
    {
        #region Private members
        /// <summary>
        /// Brushes come in pairs: the first of each pair strokes work-time segments and the
        /// "Second" one strokes the non-work segments drawn around them.
        /// </summary>
        private SolidColorBrush MainColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4ab56a"));
        private SolidColorBrush SecondColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#9fd7af"));

        /// <summary>
        /// Hover brushes are applied only while the pointer is over an unselected, non-overlay
        /// line, or through HighlightBorder.
        /// </summary>
        private SolidColorBrush HoverColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4CB388"));
        private SolidColorBrush SecondHoverColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A4D8C2"));

        /// <summary>
        /// Selection brushes are used by AddTime when the shift is already selected, and by
        /// SelectShiftLine and SelectBorder.
        /// </summary>
        private SolidColorBrush SelectColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3EC1A8"));
        private SolidColorBrush SecondSelectColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#A4E2D6"));

        private SolidColorBrush HolidayColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#c93644"));
        private SolidColorBrush SecondHolidayColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#e6a3aa"));

        /// <summary>
        /// Only the TimeSpan paths and the recolouring methods check Shift.Unsafe; the DateTime
        /// AddTime overloads never pick these two brushes.
        /// </summary>
        private SolidColorBrush UnsafeColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ff7f00"));
        private SolidColorBrush SecondUnsafeColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffbb78"));

        /// <summary>
        /// Hatch fill for overlap overlays, built once in the constructor and shared by every
        /// overlay line.
        /// </summary>
        private VisualBrush IntersectionBrush = new VisualBrush();

        /// <summary>
        /// DateTime.Parse("00:00") gives midnight of the current date at construction, and DateTime
        /// positions are measured from it.
        /// </summary>
        private DateTime zero;
        private DateTime BorderDate;
        /// <summary>
        /// TimeSpan.Zero, so subtracting it leaves a TimeSpan unchanged; TimeSpan positions are
        /// therefore offsets from midnight.
        /// </summary>
        private TimeSpan zerot;
        #endregion
        #region Public members
        /// <summary>
        /// Stays true until the first AddTime; CheckIntersection does nothing while it is true.
        /// </summary>
        public bool IsEmpty = true;
        /// <summary>
        /// When false, clicks on lines neither select them nor raise Select or RightClick.
        /// </summary>
        public bool CanSelect { get; set; } = true;
        public bool HasIntersection;
        /// <summary>
        /// Latest work end seen by the DateTime AddTime overloads; it starts at DateTime.MinValue,
        /// so the first work end always replaces it.
        /// </summary>
        public DateTime EndWork;
        #endregion
        #region Constructor
        public TimeBorder()
        {
            InitializeComponent();

            // A DateTime that falls on a later date than this midnight yields more than 1440
            // minutes and so an x beyond 848.
            zero = DateTime.Parse("00:00");
            zerot = TimeSpan.Zero;

            // Builds a single diagonal stroke from the top-right to the bottom-left corner of a 20
            // by 20 box, over a black background with alpha 50 out of 255.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Geometry));
            Path p = new Path();
            p.StrokeThickness = 1;
            p.Stroke = Brushes.DimGray;
            p.Data = (Geometry)converter.ConvertFrom("M 20 0 L 0 20");

            Grid g = new Grid();
            g.Background = new SolidColorBrush(Color.FromArgb(50, 0, 0, 0));
            g.Children.Add(p);

            // With absolute units the 20 by 20 viewbox is drawn into 15 by 20 tiles that repeat,
            // which squeezes each diagonal horizontally and produces a continuous hatch along the
            // overlay line.
            IntersectionBrush.TileMode = TileMode.Tile;
            IntersectionBrush.ViewboxUnits = BrushMappingMode.Absolute;
            IntersectionBrush.ViewportUnits = BrushMappingMode.Absolute;
            IntersectionBrush.Viewbox = new Rect(0, 0, 20, 20);
            IntersectionBrush.Viewport = new Rect(0, 0, 15, 20);
            IntersectionBrush.Visual = g;


            HasIntersection = false;
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Copied onto each ShiftLine when it is created, so changing it later does not affect
        /// lines already drawn.
        /// </summary>
        public Visibility DisplayMenu { get; set; }
        /// <summary>
        /// Write-only; it sets the text of tbkDay directly.
        /// </summary>
        public string DayCaption { set { tbkDay.Text = value; } }
        #endregion
        #region Public events
        public event RoutedEventHandler MouseIn;
        public event RoutedEventHandler MouseOut;
        public event RoutedEventHandler Select;
        public event RoutedEventHandler RightClick;
        public event RoutedEventHandler Delete;
        public event RoutedEventHandler Repeat;
        public event RoutedEventHandler InsertAfter;
        public event RoutedEventHandler InsertBefore;
        #endregion
        #region Public properties
        /// <summary>
        /// The setter stamps the new date onto the Shift of every work-time line whose Shift has no
        /// date yet, so only lines already added when Date is assigned receive it.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return BorderDate;
            }
            set
            {
                BorderDate = value;

                // Overlay lines have no Shift, which is why the null check below is required
                // before Shift.Date is read.
                if (griTimeBorder.Children != null)
                {
                    foreach (ShiftLine item in griTimeBorder.Children)
                    {
                        if (item.Shift != null)
                        {
                            if (!item.Shift.Date.HasValue && item.IsWorkTime)
                                item.Shift.Date = value;
                        }
                    }
                }
            }
        }
        #endregion
        #region Public functions
        /// <summary>
        /// Rebuilds the overlap overlays from scratch: old overlays are removed first so they are
        /// not compared again, then every pair of remaining lines is tested and a hatched,
        /// non-clickable ShiftLine is added over the overlapping x range.
        /// </summary>
        private void CheckIntersection()
        {
            // Reset on every call, so the flag reflects only the overlaps found in this pass.
            HasIntersection = false;
            if (!IsEmpty)
            {
                List<ShiftLine> intersections = new List<ShiftLine>();
                List<ShiftLine> removing = new List<ShiftLine>();

                foreach (ShiftLine item in griTimeBorder.Children)
                {
                    if (item.HasIntersection)
                        removing.Add(item);
                }

                // Removal happens in a second loop because the children collection cannot be
                // changed while it is being enumerated.
                foreach (ShiftLine item in removing)
                {
                    griTimeBorder.Children.Remove(item);
                }

                // New overlays are collected in a list rather than added here, so the indices i
                // and j only ever reach real segments. Non-work segments are compared as well as
                // work-time ones.
                for (int i = 0; i < griTimeBorder.Children.Count; i++)
                {
                    ShiftLine a = griTimeBorder.Children[i] as ShiftLine;
                    for (int j = i + 1; j < griTimeBorder.Children.Count; j++)
                    {
                        ShiftLine b = griTimeBorder.Children[j] as ShiftLine;

                        // Four cases in order: b covers a, b lies inside a, b starts inside a, b
                        // ends inside a. Example a 100 to 200, b 150 to 300: only the third case
                        // matches, so the overlay spans 150 to 200.
                        if (b.X1 <= a.X1 && b.X2 >= a.X2)
                        {
                            intersections.Add(new ShiftLine() { Stroke = IntersectionBrush, X1 = a.X1, X2 = a.X2, HasIntersection = true, IsHitTestVisible = false, DisplayMenu = DisplayMenu });
                            // An overlay is added even for a touching pair, but only an overlap
                            // wider than one unit sets HasIntersection. For example, a 100 to 200
                            // and b 200 to 300 give an overlay from 200 to 200 with width 0, so
                            // the flag stays false.
                            if ((a.X2 - a.X1) > 1)
                                HasIntersection = true;
                        }
                        else if (b.X1 >= a.X1 && b.X2 <= a.X2)
                        {
                            intersections.Add(new ShiftLine() { Stroke = IntersectionBrush, X1 = b.X1, X2 = b.X2, HasIntersection = true, IsHitTestVisible = false, DisplayMenu = DisplayMenu });
                            if ((b.X2 - b.X1) > 1)
                                HasIntersection = true;
                        }
                        else if (b.X1 >= a.X1 && b.X1 <= a.X2)
                        {
                            intersections.Add(new ShiftLine() { Stroke = IntersectionBrush, X1 = b.X1, X2 = a.X2, HasIntersection = true, IsHitTestVisible = false, DisplayMenu = DisplayMenu });
                            if ((a.X2 - b.X1) > 1)
                                HasIntersection = true;
                        }
                        else if (b.X2 >= a.X1 && b.X2 <= a.X2)
                        {
                            intersections.Add(new ShiftLine() { Stroke = IntersectionBrush, X1 = a.X1, X2 = b.X2, HasIntersection = true, IsHitTestVisible = false, DisplayMenu = DisplayMenu });
                            if ((b.X2 - a.X1) > 1)
                                HasIntersection = true;
                        }

                    }
                }

                // Added last so that they are drawn above the segments they cover.
                foreach (ShiftLine item in intersections)
                {
                    griTimeBorder.Children.Add(item);
                }
            }
        }

        /// <summary>
        /// The overload for absolute times. Work time uses the selected, vacation or main brush, in
        /// that priority, and keeps the hidepart label choice; non-work time uses the matching
        /// second brush and always shows both labels.
        /// </summary>
        public void AddTime(string tooltip, DateTime start, DateTime end, bool timework, Shift shift, int hidepart = 0)
        {
            if (timework)
            {
                // Only work-time spans extend EndWork.
                if (end > EndWork)
                    EndWork = end;
                if (!shift.IsSelected)
                {
                    if (shift.Vacation)
                    {
                        DrawTime(tooltip, start, end, HolidayColor, true, shift, hidepart);
                    }
                    else
                    {
                        DrawTime(tooltip, start, end, MainColor, true, shift, hidepart);
                    }
                       
                }
                else
                {
                    DrawTime(tooltip, start, end, SelectColor, true, shift, hidepart);
                }
            }
            else
            {
                if (!shift.IsSelected)
                {
                    if (shift.Vacation)
                    {
                        DrawTime(tooltip, start, end, SecondHolidayColor, false, shift);
                    }
                    else
                    {
                        DrawTime(tooltip, start, end, SecondColor, false, shift);
                    }

                }
                else
                {
                    DrawTime(tooltip, start, end, SecondSelectColor, false, shift);
                }

            }
            // IsEmpty is still true on the first call, so the overlap check is skipped then, when
            // the only line is the one just drawn.
            CheckIntersection();
            IsEmpty = false;
        }

        /// <summary>
        /// The overload for offsets from midnight. Unsafe is checked before Vacation here, and
        /// EndWork is not updated.
        /// </summary>
        public void AddTime(string tooltip, TimeSpan start, TimeSpan end, bool timework, Shift shift, int hidepart = 0)
        {
            if (timework)
            {
                if (!shift.IsSelected)
                {
                    if (shift.Unsafe)
                    {
                        DrawTime(tooltip, start, end, UnsafeColor, true, shift, hidepart);
                    }
                    else if (shift.Vacation)
                    {
                        DrawTime(tooltip, start, end, HolidayColor, true, shift, hidepart);

                    }
                    else
                    {
                        DrawTime(tooltip, start, end, MainColor, true, shift, hidepart);
                    }    
                }
                else
                {
                    DrawTime(tooltip, start, end, SelectColor, true, shift, hidepart);
                }
            }
            else
            {
                if (!shift.IsSelected)
                {
                    if (shift.Unsafe)
                    {
                        DrawTime(tooltip, start, end, SecondUnsafeColor, false, shift);
                    }
                    else if (shift.Vacation)
                    {
                        DrawTime(tooltip, start, end, SecondHolidayColor, false, shift);

                    }
                    else
                    {
                        DrawTime(tooltip, start, end, SecondColor, false, shift);
                    }

                }
                else
                {
                    DrawTime(tooltip, start, end, SecondSelectColor, false, shift);
                }

            }
            CheckIntersection();
            IsEmpty = false;
        }

        /// <summary>
        /// Draws a work span from start to end plus two non-work spans, end to after and before to
        /// start, all in one brush family chosen by the shift's state.
        /// </summary>
        public void AddTime(string tooltip, DateTime start, DateTime end, DateTime before, DateTime after, Shift shift, int hidepart = 0)
        {

            // Set before drawing so that the CheckIntersection call at the end compares the three
            // new lines even on the first call.
            IsEmpty = false;
            if (end > EndWork)
                EndWork = end;
            if (!shift.IsSelected)
            {
                if (shift.Vacation)
                {
                    DrawTime(tooltip, start, end, HolidayColor, true, shift, hidepart);
                    // The surrounding spans get no hidepart, so they always show both their start
                    // and end labels.
                    DrawTime(tooltip, end, after, SecondHolidayColor, false, shift);
                    DrawTime(tooltip, before, start, SecondHolidayColor, false, shift);
                }
                else
                {
                    DrawTime(tooltip, start, end, MainColor, true, shift, hidepart);
                    DrawTime(tooltip, end, after, SecondColor, false, shift);
                    DrawTime(tooltip, before, start, SecondColor, false, shift);
                }


            }
            else
            {
                DrawTime(tooltip, start, end, SelectColor, true, shift, hidepart);
                DrawTime(tooltip, end, after, SecondSelectColor, false, shift);
                DrawTime(tooltip, before, start, SecondSelectColor, false, shift);
            }
            CheckIntersection();
        }
        #endregion
        #region Private functions
        /// <summary>
        /// Converts both times to minutes since the construction-day midnight and scales them by
        /// 848/1440, truncating to int. Example: 08:00 gives 480 minutes, and 480 / 1440 * 848 =
        /// 282.67, so X1 = 282; 17:30 gives 1050 minutes, so X2 = 618.
        /// </summary>
        private void DrawTime(string tooltip, DateTime start, DateTime end, SolidColorBrush color, bool timework, Shift shift, int hidepart = 0)
        {
            try
            {
                double startMinutes = start.Subtract(zero).TotalMinutes;
                double endMinutes = end.Subtract(zero).TotalMinutes;

                int startX = (int)(startMinutes / 1440 * 848);
                int endX = (int)(endMinutes / 1440 * 848);

                // The tooltip and the current DisplayMenu value are fixed onto the line here.
                ShiftLine line = new ShiftLine() { Stroke = color, X1 = startX, X2 = endX, Shift = shift, IsWorkTime = timework, DisplayMenu = DisplayMenu, ToolTip = tooltip };
                griTimeBorder.Children.Add(line);
                // hidepart 0 shows both labels, 1 clears Start, 2 clears End, and any other value
                // clears both.
                if (hidepart == 0)
                {
                    // "HH" is the 24-hour clock, so 17:30 is labelled 17:30 and not 05:30.
                    line.End = end.ToString("HH:mm");
                    line.Start = start.ToString("HH:mm");
                }
                else if (hidepart == 1)
                {
                    line.Start = "";
                    line.End = end.ToString("HH:mm");
                }
                else if (hidepart == 2)
                {
                    line.End = "";
                    line.Start = start.ToString("HH:mm");
                }
                else
                {
                    line.End = "";
                    line.Start = "";
                }

                // Every drawn segment forwards its commands and mouse events to the handlers
                // below; overlay lines created in CheckIntersection get no handlers.
                line.Delete += Line_Delete;
                line.Repeat += Line_Repeat;
                line.InsertAfter += Line_InsertAfter;
                line.InsertBefore += Line_InsertBefore;
                line.MouseEnter += Line_MouseEnter;
                line.MouseLeave += Line_MouseLeave;
                line.MouseLeftButtonDown += Line_MouseLeftButtonDown;
                line.MouseRightButtonDown += Line_MouseRightButtonDown;
            }
            catch
            { }
        }

        /// <summary>
        /// Same mapping as the DateTime version, taking offsets from midnight directly, so an
        /// offset of 6 hours gives 360 minutes and x = 212.
        /// </summary>
        private void DrawTime(string tooltip, TimeSpan start, TimeSpan end, SolidColorBrush color, bool timework, Shift shift, int hidepart = 0)
        {
            try
            {
                double startMinutes = start.Subtract(zerot).TotalMinutes;
                double endMinutes = end.Subtract(zerot).TotalMinutes;

                int startX = (int)(startMinutes / 1440 * 848);
                int endX = (int)(endMinutes / 1440 * 848);

                ShiftLine line = new ShiftLine() { Stroke = color, X1 = startX, X2 = endX, Shift = shift, IsWorkTime = timework, DisplayMenu = DisplayMenu, ToolTip = tooltip };
                griTimeBorder.Children.Add(line);
                if (hidepart == 0)
                {
                    // "hh" formats only the hours component of the TimeSpan, so an offset of
                    // exactly one day is labelled 00:00.
                    line.End = end.ToString(@"hh\:mm");
                    line.Start = start.ToString(@"hh\:mm");
                }
                else if (hidepart == 1)
                {
                    line.Start = "";
                    line.End = end.ToString(@"hh\:mm");
                }
                else if (hidepart == 2)
                {
                    line.End = "";
                    line.Start = start.ToString(@"hh\:mm");
                }
                else
                {
                    line.End = "";
                    line.Start = "";
                }

                line.Delete += Line_Delete;
                line.Repeat += Line_Repeat;
                line.InsertAfter += Line_InsertAfter;
                line.InsertBefore += Line_InsertBefore;
                line.MouseEnter += Line_MouseEnter;
                line.MouseLeave += Line_MouseLeave;
                line.MouseLeftButtonDown += Line_MouseLeftButtonDown;
                line.MouseRightButtonDown += Line_MouseRightButtonDown;
            }
            catch
            { }

        }

        /// <summary>
        /// Right and left clicks share SelectShiftLine; the flag decides which event is raised
        /// afterwards.
        /// </summary>
        private void Line_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectShiftLine(sender as ShiftLine, true);
        }

        /// <summary>
        /// The four command handlers pass the clicked ShiftLine as sender and null event args.
        /// </summary>
        private void Line_InsertBefore(object sender, RoutedEventArgs e)
        {
            if (InsertBefore != null)
                InsertBefore(sender, null);
        }

        private void Line_InsertAfter(object sender, RoutedEventArgs e)
        {
            if (InsertAfter != null)
                InsertAfter(sender, null);
        }

        private void Line_Repeat(object sender, RoutedEventArgs e)
        {
            if (Repeat != null)
                Repeat(sender, null);
        }

        private void Line_Delete(object sender, RoutedEventArgs e)
        {
            if (Delete != null)
                Delete(sender, null);
        }


        private void Line_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SelectShiftLine(sender as ShiftLine, false);
        }

        /// <summary>
        /// Marks the line's Shift as selected and gives it the selection brush. Other lines keep
        /// their strokes until DeselectBorder or SelectBorder recolours them. Select and RightClick
        /// are raised with the Shift as sender.
        /// </summary>
        private void SelectShiftLine(ShiftLine line, bool rightClick)
        {
            // Overlay lines are also hit-test invisible, so this check mainly keeps an overlay
            // from being treated as a selectable segment.
            if (CanSelect && !line.HasIntersection)
            {
                line.Shift.IsSelected = true;
                if (line.IsWorkTime)
                {
                    line.Stroke = SelectColor;
                }
                else
                {
                    line.Stroke = SecondSelectColor;
                }

                if (rightClick)
                {
                    if (RightClick != null)
                        RightClick(line.Shift, null);
                }
                else
                {
                    if (Select != null)
                        Select(line.Shift, null);
                }

            }
        }

        /// <summary>
        /// Restores the line's unselected brush, using the same Unsafe, then Vacation, then main
        /// priority as the recolouring methods. It does nothing for selected lines, so their
        /// selection colour survives hovering, and only then is MouseOut raised with the Shift.
        /// </summary>
        private void Line_MouseLeave(object sender, MouseEventArgs e)
        {
            ShiftLine line = sender as ShiftLine;
            if (!line.HasIntersection)
            {
                if (!line.Shift.IsSelected)
                {
                    if (line.IsWorkTime)
                    {
                        if (line.Shift.Unsafe)
                        {
                            line.Stroke = UnsafeColor;
                        }
                        else if (line.Shift.Vacation)
                        {
                            line.Stroke = HolidayColor;
                        }
                        else
                        {
                            line.Stroke = MainColor;
                        }
                    }
                    else
                    {
                        if (line.Shift.Unsafe)
                        {
                            line.Stroke = SecondUnsafeColor;
                        }
                        else if (line.Shift.Vacation)
                        {
                            line.Stroke = SecondHolidayColor;
                        }
                        else
                        {
                            line.Stroke = SecondColor;
                        }

                    }
                    if (MouseOut != null)
                        MouseOut(line.Shift, null);
                }
            }

        }

        /// <summary>
        /// Applies the hover brush and raises MouseIn with the Shift, but only for unselected,
        /// non-overlay lines.
        /// </summary>
        private void Line_MouseEnter(object sender, MouseEventArgs e)
        {
            ShiftLine line = sender as ShiftLine;
            if (!line.HasIntersection)
            {
                if (!line.Shift.IsSelected)
                {
                    if (line.IsWorkTime)
                    {
                        line.Stroke = HoverColor;
                    }
                    else
                    {
                        line.Stroke = SecondHoverColor;
                    }
                    if (MouseIn != null)
                        MouseIn(line.Shift, null);
                }
            }


        }

        /// <summary>
        /// Puts every line that has a Shift back to its unselected brush. Overlays have no Shift
        /// and keep the hatch. Shift.IsSelected is not cleared here.
        /// </summary>
        public void DeselectBorder()
        {
            foreach (ShiftLine line in griTimeBorder.Children)
            {
                if (line.Shift != null)
                {
                    if (line.IsWorkTime)
                    {
                        if (line.Shift.Unsafe)
                        {
                            line.Stroke = UnsafeColor;
                        }
                        else if (line.Shift.Vacation)
                        {
                            line.Stroke = HolidayColor;
                        }
                        else
                        {
                            line.Stroke = MainColor;
                        }
                    }
                    else
                    {
                        if (line.Shift.Unsafe)
                        {
                            line.Stroke = SecondUnsafeColor;
                        }
                        else if (line.Shift.Vacation)
                        {
                            line.Stroke = SecondHolidayColor;
                        }
                        else
                        {
                            line.Stroke = SecondColor;
                        }

                    }
                }
            }

        }

        /// <summary>
        /// Recolours only the lines whose Shift matches: hover true gives the hover brush, and
        /// false gives the unselected brush. IsSelected is not consulted, so a selected line is
        /// recoloured as well.
        /// </summary>
        public void HighlightBorder(Shift shift, bool hover)
        {
            foreach (ShiftLine line in griTimeBorder.Children)
            {
                if (!line.HasIntersection)
                {
                    if (line.Shift == shift)
                    {
                        if (line.IsWorkTime)
                        {
                            if (hover)
                                line.Stroke = HoverColor;
                            else
                            {
                                if (line.Shift.Unsafe)
                                {
                                    line.Stroke = UnsafeColor;
                                }
                                else if (line.Shift.Vacation)
                                {
                                    line.Stroke = HolidayColor;
                                }
                                else
                                {
                                    line.Stroke = MainColor;
                                }
                            }

                        }
                        else
                        {
                            if (hover)
                                line.Stroke = SecondHoverColor;
                            else
                            {
                                if (line.Shift.Unsafe)
                                {
                                    line.Stroke = SecondUnsafeColor;
                                }
                                else if (line.Shift.Vacation)
                                {
                                    line.Stroke = SecondHolidayColor;
                                }
                                else
                                {
                                    line.Stroke = SecondColor;
                                }
                            }



                        }
                    }
                }

            }
        }

        /// <summary>
        /// Gives the selection brush to each non-overlay line whose Shift is in the list, and the
        /// unselected brush to every other line. IsSelected is not changed, and an empty list
        /// recolours every line to its unselected brush.
        /// </summary>
        public void SelectBorder(List<Shift> shifts)
        {
            foreach (ShiftLine line in griTimeBorder.Children)
            {
                if (!line.HasIntersection)
                {
                    bool contains = false;
                    foreach (Shift shift in shifts)
                    {
                        // The inner search stops at the first match, so duplicates in the list
                        // have no extra effect.
                        if (line.Shift == shift)
                        {
                            contains = true;
                            break;
                        }
                    }

                    if (contains)
                    {
                        if (line.IsWorkTime)
                        {
                            line.Stroke = SelectColor;
                        }
                        else
                        {
                            line.Stroke = SecondSelectColor;
                        }
                    }
                    else
                    {
                        if (line.IsWorkTime)
                        {
                            if (line.Shift.Unsafe)
                            {
                                line.Stroke = UnsafeColor;
                            }
                            else if (line.Shift.Vacation)
                            {
                                line.Stroke = HolidayColor;
                            }
                            else
                            {
                                line.Stroke = MainColor;
                            }
                        }
                        else
                        {
                            if (line.Shift.Unsafe)
                            {
                                line.Stroke = SecondUnsafeColor;
                            }
                            else if (line.Shift.Vacation)
                            {
                                line.Stroke = SecondHolidayColor;
                            }
                            else
                            {
                                line.Stroke = SecondColor;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes segments and overlays alike; IsEmpty, EndWork and HasIntersection keep their
        /// values.
        /// </summary>
        public void RemoveAllTimes()
        {
            griTimeBorder.Children.Clear();
        }
        #endregion
    }
}
