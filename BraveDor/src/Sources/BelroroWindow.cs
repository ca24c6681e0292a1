/*
 * Provides a window base class that replaces the standard frame with a control template built
 * entirely in code. A two-row grid puts a grey header bar, the title text and a small grid of
 * close, maximize and minimize buttons in a 35-pixel top row, and presents the window's content in
 * the second row. Button clicks change WindowState directly, StateChanged swaps the maximize
 * image, and pressing then moving on the header drags the window. The lbdown and movelock flags
 * are shared by the header mouse handlers, the state handler and the mouse-up handler to decide
 * when a drag may start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using BelroroUtils;

namespace BraveDor.Sources
{
    public class BelroroWindow : System.Windows.Window
    {

        /// <summary>
        /// Set by a single left press on the header and consumed by the next mouse move, which
        /// starts the drag; cleared on release, after a drag and on maximize.
        /// </summary>
        bool lbdown;
        /// <summary>
        /// True while DragMove runs, so mouse moves raised during the drag cannot start a second,
        /// nested drag.
        /// </summary>
        bool movelock;
        /// <summary>
        /// Every template piece is created as a FrameworkElementFactory, wired together and only
        /// assigned to Template at the end, so an exception part-way leaves the default template in
        /// place while the style may already be applied.
        /// </summary>
        public BelroroWindow()
        {
            try
            {
                this.Loaded += BelroroWindow_Loaded;
                this.StateChanged += Window_StateChanged;
                this.MouseLeftButtonUp += Window_MouseLeftButtonUp;
                var resourceOne = new ResourceDictionary();
                resourceOne.Source = new Uri("Dictionaries/WindowStyle.xaml", UriKind.RelativeOrAbsolute);
                // The style comes from WindowStyle.xaml under the key WINSTYLE; the as cast leaves
                // Style null if that entry is not a Style.
                this.Style = resourceOne["WINSTYLE"] as Style;

                var resourceButton = new ResourceDictionary();
                // Supplies the MENUSTY style shared by the three caption buttons below.
                resourceButton.Source = new Uri("Dictionaries/ButtonStyle.xaml", UriKind.RelativeOrAbsolute);

                var resourceColor = new ResourceDictionary();
                resourceColor.Source = new Uri("Dictionaries/Color.xaml", UriKind.RelativeOrAbsolute);

                // Outer grid of the template; its rows and every frame piece are appended to it
                // near the end of the constructor.
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Grid));

                FrameworkElementFactory controlpannelgridfactory = new FrameworkElementFactory(typeof(Grid));

                FrameworkElementFactory imgCloseSet = new FrameworkElementFactory(typeof(Image)); //ClosedButton Images
                imgCloseSet.SetValue(Image.WidthProperty, (double)15);
                imgCloseSet.SetValue(Image.HeightProperty, (double)15);
                imgCloseSet.SetValue(Image.SourceProperty, new BitmapImage(new Uri(@"pack://application:,,,/../Images/CloseBtn.png", UriKind.Absolute)));

                FrameworkElementFactory imgRestoreSet = new FrameworkElementFactory(typeof(Image));   //Restore , Maximize image repetitive change
                imgRestoreSet.SetValue(Image.WidthProperty, (double)15);
                imgRestoreSet.SetValue(Image.HeightProperty, (double)15);
                // Named so Window_StateChanged can find this image and switch it between the
                // maximize and restore pictures.
                imgRestoreSet.SetValue(Image.NameProperty, "imgRestore");
                imgRestoreSet.SetValue(Image.SourceProperty, new BitmapImage(new Uri(@"pack://application:,,,/../Images/Maximize.png", UriKind.Absolute)));

                FrameworkElementFactory imgMiniSet = new FrameworkElementFactory(typeof(Image));       //Minimize Images
                imgMiniSet.SetValue(Image.WidthProperty, (double)15);
                imgMiniSet.SetValue(Image.HeightProperty, (double)15);
                imgMiniSet.SetValue(Image.SourceProperty, new BitmapImage(new Uri(@"pack://application:,,,/../Images/Minimize.png", UriKind.Absolute)));

                FrameworkElementFactory borderfactory01 = new FrameworkElementFactory(typeof(Border));   // Right Button Border
                // Both side borders span the two rows, drawing a frame around the header and the
                // content.
                borderfactory01.SetValue(Grid.RowSpanProperty, 2);
                borderfactory01.SetValue(Border.BorderBrushProperty, Brushes.Gray);
                borderfactory01.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));

                FrameworkElementFactory borderfactory02 = new FrameworkElementFactory(typeof(Border));   // Left Button Border
                borderfactory02.SetValue(Grid.RowSpanProperty, 2);
                borderfactory02.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));

                FrameworkElementFactory borderfactory03 = new FrameworkElementFactory(typeof(Border));   // Header Border
                borderfactory03.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 1));
                borderfactory03.SetValue(Border.BackgroundProperty, Brushes.LightGray);
                // The header bar is the drag surface: a press arms the drag or maximizes in
                // Border_MouseDown, and a move starts the drag in Border_MouseMove.
                borderfactory03.AddHandler(Border.MouseDownEvent, new MouseButtonEventHandler(Border_MouseDown));
                borderfactory03.AddHandler(Border.MouseMoveEvent, new MouseEventHandler(Border_MouseMove));

                FrameworkElementFactory rowfactory = new FrameworkElementFactory(typeof(RowDefinition));
                // Fixed 35-pixel header row; rowfactory2 gives the content row all remaining
                // height.
                rowfactory.SetValue(RowDefinition.HeightProperty, new GridLength(35, GridUnitType.Pixel));

                FrameworkElementFactory temppresenterfactory = new FrameworkElementFactory(typeof(ContentPresenter));  // ContentPresenter
                temppresenterfactory.SetValue(Grid.RowProperty, 1);
                // Binding to the templated parent's Content and ContentTemplate shows the window's
                // own content in row 1, below the header.
                temppresenterfactory.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding() { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent), Path = new PropertyPath("Content") });
                temppresenterfactory.SetBinding(ContentPresenter.ContentTemplateProperty, new System.Windows.Data.Binding() { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent), Path = new PropertyPath("ContentTemplate") });

                FrameworkElementFactory textfactory = new FrameworkElementFactory(typeof(TextBlock));     // Title Text bar
                textfactory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center);   //Main Title row alignment
                // The title sits at the right of the header, opposite the left-aligned button
                // grid, and is trimmed with an ellipsis when it does not fit.
                textfactory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Right);
                textfactory.SetValue(TextBlock.MarginProperty, new Thickness(15, 0, 15, 0));
                textfactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                textfactory.SetValue(TextBlock.ForegroundProperty, Brushes.DimGray);  // Title color
                // Bound to the window's Title, so changing Title at run time updates the header
                // text.
                textfactory.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding() { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent), Path = new PropertyPath("Title") });

                FrameworkElementFactory closebuttonfactory = new FrameworkElementFactory(typeof(Button)); // Close Button
                // Close, maximize and minimize go in columns 0, 2 and 4; columns 1 and 3 are
                // 12-pixel gaps between them.
                closebuttonfactory.SetValue(Grid.ColumnProperty, 0);
                closebuttonfactory.SetValue(Button.WidthProperty, (double)20);
                closebuttonfactory.SetValue(Button.HeightProperty, (double)20);
                closebuttonfactory.SetValue(Button.StyleProperty, resourceButton["MENUSTY"]);
                // BelroroWindow_Loaded looks up "btnMaximize" and "btnMini" by name to hide them,
                // so those names must stay in step; "btnClose" is never hidden.
                closebuttonfactory.SetValue(Button.NameProperty, "btnClose");
                closebuttonfactory.AppendChild(imgCloseSet);
                // Clicks go to BtnExit_Click, which closes the window.
                closebuttonfactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(BtnExit_Click));

                FrameworkElementFactory maximizebuttonfactory = new FrameworkElementFactory(typeof(Button)); // Maximize Button
                maximizebuttonfactory.SetValue(Grid.ColumnProperty, 2);
                maximizebuttonfactory.SetValue(Button.WidthProperty, (double)20);
                maximizebuttonfactory.SetValue(Button.HeightProperty, (double)20);
                maximizebuttonfactory.SetValue(Button.StyleProperty, resourceButton["MENUSTY"]);
                maximizebuttonfactory.SetValue(Button.NameProperty, "btnMaximize");
                maximizebuttonfactory.AppendChild(imgRestoreSet);
                // Clicks go to BtnMaximize_Click, which toggles between normal and maximized.
                maximizebuttonfactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(BtnMaximize_Click));

                FrameworkElementFactory minimizebuttonfactory = new FrameworkElementFactory(typeof(Button)); // Minimize Button
                minimizebuttonfactory.SetValue(Grid.ColumnProperty, 4);
                minimizebuttonfactory.SetValue(Button.WidthProperty, (double)20);
                minimizebuttonfactory.SetValue(Button.HeightProperty, (double)20);
                minimizebuttonfactory.SetValue(Button.StyleProperty, resourceButton["MENUSTY"]);
                minimizebuttonfactory.SetValue(Button.NameProperty, "btnMini");
                minimizebuttonfactory.AppendChild(imgMiniSet);
                minimizebuttonfactory.AddHandler(Button.ClickEvent, new RoutedEventHandler(BtnMinimize_Click));

                Brush lineBrush = new SolidColorBrush(Color.FromRgb((byte)(Brushes.LightGray.Color.R * 0.7), (byte)(Brushes.LightGray.Color.G * 0.7), (byte)(Brushes.LightGray.Color.B * 0.7)));

                FrameworkElementFactory rowfactory2 = new FrameworkElementFactory(typeof(RowDefinition));
                rowfactory2.SetValue(RowDefinition.HeightProperty, new GridLength(1, GridUnitType.Star));

                // Five columns for the control box: star, 12 pixels, star, 12 pixels, star,
                // matching the button column indexes 0, 2 and 4.
                FrameworkElementFactory columnfactorycp1 = new FrameworkElementFactory(typeof(ColumnDefinition));
                columnfactorycp1.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));

                FrameworkElementFactory columnfactorycp2 = new FrameworkElementFactory(typeof(ColumnDefinition));
                columnfactorycp2.SetValue(ColumnDefinition.WidthProperty, new GridLength(12, GridUnitType.Pixel));

                FrameworkElementFactory columnfactorycp3 = new FrameworkElementFactory(typeof(ColumnDefinition));
                columnfactorycp3.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));

                FrameworkElementFactory columnfactorycp4 = new FrameworkElementFactory(typeof(ColumnDefinition));
                columnfactorycp4.SetValue(ColumnDefinition.WidthProperty, new GridLength(12, GridUnitType.Pixel));

                FrameworkElementFactory columnfactorycp5 = new FrameworkElementFactory(typeof(ColumnDefinition));
                columnfactorycp5.SetValue(ColumnDefinition.WidthProperty, new GridLength(1, GridUnitType.Star));

                controlpannelgridfactory.SetValue(Grid.VerticalAlignmentProperty, VerticalAlignment.Center);
                // Left alignment places the buttons at the left end of the header row.
                controlpannelgridfactory.SetValue(Grid.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                controlpannelgridfactory.SetValue(Grid.MarginProperty, new Thickness(15, 0, 15, 0));

                controlpannelgridfactory.AppendChild(columnfactorycp1);
                controlpannelgridfactory.AppendChild(columnfactorycp2);
                controlpannelgridfactory.AppendChild(columnfactorycp3);
                controlpannelgridfactory.AppendChild(columnfactorycp4);
                controlpannelgridfactory.AppendChild(columnfactorycp5);
                controlpannelgridfactory.AppendChild(closebuttonfactory);
                controlpannelgridfactory.AppendChild(maximizebuttonfactory);
                controlpannelgridfactory.AppendChild(minimizebuttonfactory);
      
                // The outer grid takes the window's Background, so a derived window's Background
                // shows behind the frame and the content.
                factory.SetBinding(Panel.BackgroundProperty, new System.Windows.Data.Binding() { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent), Path = new PropertyPath("Background") });

                // Children without Grid.Row fall into row 0, and later children draw above earlier
                // ones, so the control box and title sit over the header border and take clicks
                // first, while the header takes presses elsewhere in the row.
                factory.AppendChild(rowfactory);      // 35 pixel row       // add a child to the factory
                factory.AppendChild(rowfactory2);                             // Content row
                factory.AppendChild(borderfactory01);                         // Right Button Border
                factory.AppendChild(borderfactory02);                         // Left Button Border
                factory.AppendChild(borderfactory03);                         // Header
                factory.AppendChild(controlpannelgridfactory);                // Control box Grid
                factory.AppendChild(textfactory);                             // Title Text Bar
                // Appended last and placed in row 1, below the header.
                factory.AppendChild(temppresenterfactory);                    // Content Presenter

                ControlTemplate controlTemplate = new ControlTemplate();
                controlTemplate.VisualTree = factory;
                // Assigning the template replaces the standard window frame; the named parts
                // inside it exist only once the template is applied, which is why the lookups wait
                // for Loaded and StateChanged.
                this.Template = controlTemplate;
            }
            catch (Exception ex)
            {
                // Construction errors are reported with a fixed support message instead of being
                // thrown, so the window object is still created.
                ErrorHandler.ErrorHandleCustomMessage(ex, "خطای شماره : 695 \n لطفا با پشتیبانی تماس بگیرید.");
            }
        }

        /// <summary>
        /// Runs after the template is applied, when the named buttons can be found in the visual
        /// tree.
        /// </summary>
        private void BelroroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender != null && sender is Window)
                {
                    Button btnMaximize = Utils.FindChild<Button>(sender as Window, "btnMaximize");
                    Button btnMinimize = Utils.FindChild<Button>(sender as Window, "btnMini");
                    // Maximize and minimize are both hidden only when ResizeMode is NoResize; the
                    // close button always stays, and a button that cannot be found is skipped.
                    if (btnMaximize != null && this.ResizeMode == System.Windows.ResizeMode.NoResize)
                    {
                        btnMaximize.Visibility = Visibility.Collapsed;
                    }
                    if (btnMinimize != null && this.ResizeMode == System.Windows.ResizeMode.NoResize)
                    {
                        btnMinimize.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorHandle(ex, false);
            }
        }

        public void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Toggles only between Normal and Maximized; a minimized window is left as it is, and a
        /// NoResize window ignores the click.
        /// </summary>
        public void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (this.ResizeMode != ResizeMode.NoResize)
            {
                if(this.WindowState == WindowState.Normal)
                {
                    this.WindowState = WindowState.Maximized;
                }else if(this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                }
            }
        }

        /// <summary>
        /// Keeps the maximize button's picture in step with WindowState; a change to Minimized
        /// leaves the picture alone.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender != null && sender is Window)
                {
                    Image img = Utils.FindChild<Image>(sender as Window, "imgRestore");
                    if (img != null)
                    {
                        if (this.WindowState == System.Windows.WindowState.Maximized)
                        {
                            // Clears a pending press so the mouse move that follows a double-click
                            // maximize does not immediately restore the window through
                            // Border_MouseMove.
                            this.lbdown = false;
                            img.Source = new BitmapImage(new Uri(@"..\Images\RestoreBtn.png", UriKind.Relative));
                        }
                        else if (this.WindowState == System.Windows.WindowState.Normal)
                            img.Source = new BitmapImage(new Uri(@"..\Images\Maximize.png", UriKind.Relative));
                    }
                }
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandle(ex, false);
            }
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e != null && e.ChangedButton == System.Windows.Input.MouseButton.Left)
                {
                    // A double-click only maximizes and never restores; the first click of that
                    // pair has already set lbdown, which Window_StateChanged then clears.
                    if (e.ClickCount == 2)
                    {
                        if (this.ResizeMode != ResizeMode.NoResize)
                        {
                            this.WindowState = System.Windows.WindowState.Maximized;
                        }
                    }
                    else
                    {
                        // A single press only arms the drag; nothing moves until the first mouse
                        // move, so a plain click on the header has no effect.
                        this.lbdown = true;
                    }
                }
            }
            catch (Exception ex)
            {
                BelroroUtils.ErrorHandler.ErrorHandle(ex, false);
            }
        }

        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.lbdown)
            {
                // Dragging a maximized window first restores it and moves it to the top edge, so
                // the drag continues from there.
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = System.Windows.WindowState.Normal;
                    this.Top = 0;
                }
                // movelock blocks re-entry while DragMove keeps raising mouse moves during its own
                // loop.
                if (!movelock)
                {
                    movelock = true;
                    // DragMove returns only once the left button is up and swallows that release,
                    // and throws if the button is no longer down (ignored), so the flags are cleared here.
                    try
                    {
                        this.DragMove();
                    }
                    catch
                    {
                    }
                    lbdown = false;
                    movelock = false;
                }
            }
        }

        /// <summary>
        /// Clears both flags when the left button is released without a drag, so a later move with
        /// no button pressed cannot start one.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            lbdown = false;
            movelock = false;
        }

    }
}
