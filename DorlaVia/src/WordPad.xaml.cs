/*
 * Hosts a rich text editor with font, size and style controls, and loads and saves the whole
 * document as a XAML package. It prints a copy of the editor so that page settings never touch the
 * one on screen. FindAndReplace walks the document's text runs with CheckText, so a match may span
 * several runs, and either colours each match or replaces it. CheckKeywords resets all text to the
 * normal colour and runs FindAndReplace for every stored keyword. It runs from SetKeywords and
 * from a one-shot timer tick, and the Editing flag keeps it from running while a file is loading.
 */
using DorlaVia.Source;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading;
using System.Globalization;
using System.Xml;
using System.Windows.Markup;
using System.IO;
using System.Windows.Threading;

namespace DorlaVia
{
    /// <summary>
    /// Interaction logic for WordPad.xaml
    /// </summary>
    public partial class WordPad : UserControl
    {
        public WordPad()
        {
            InitializeComponent();

            // add font family to combobox
            cmbFontFamily.ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source);

            // add font size to combobox
            List<double> fontSizes = new List<double>() { 8, 9, 10, 11, 12, 14, 16, 18, 20, 22, 24, 26, 28, 36, 48, 72 };
            // These are only the listed choices; cmbFontSize_TextChanged also applies any other
            // size typed into the box.
            cmbFontSize.ItemsSource = fontSizes;

            // The culture is set on the calling thread, so number parsing and formatting
            // afterwards, such as the font size text, follow fa-IR for every control on that
            // thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fa-IR");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fa-IR");

            // Timer_Tick stops the timer before checking, so each start gives exactly one keyword
            // pass about a second later.
            timer.Tick += Timer_Tick;
            timer.Interval = new TimeSpan(0, 0, 0, 1);
        }

        /// <summary>
        /// While true, CheckKeywords does nothing; it is set during a file load and during a
        /// keyword pass itself.
        /// </summary>
        private bool Editing = false;
        Brush HighlitColor = Brushes.Red;
        /// <summary>
        /// Each entry pairs a search text with an optional replacement; an empty or null
        /// replacement means the match is only coloured with HighlitColor.
        /// </summary>
        List<RichKeyword> keywords = new List<RichKeyword>();
        DispatcherTimer timer = new DispatcherTimer();

        private void Timer_Tick(object sender, EventArgs e)
        {
            timer.Stop();
            CheckKeywords();
        }

        // manage the toggel state for each formatting button when selection changes
        private void rtbEditor_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // get active text selection
            object tmpSelection = rtbEditor.Selection.GetPropertyValue(Inline.FontWeightProperty);

            // if is not nothing, check if we can set bold button state to checked
            btnBold.IsChecked = (tmpSelection != DependencyProperty.UnsetValue) && (tmpSelection.Equals(FontWeights.Bold));

            // get font italic state
            tmpSelection = rtbEditor.Selection.GetPropertyValue(Inline.FontStyleProperty);

            // if selection is not nothing, check if it is italic and set toggle
            btnItalic.IsChecked = (tmpSelection != DependencyProperty.UnsetValue) && (tmpSelection.Equals(FontStyles.Italic));

            // get font underline value
            tmpSelection = rtbEditor.Selection.GetPropertyValue(Inline.TextDecorationsProperty);

            // if selection is not nothing, check if underline and set toggle
            btnUnderline.IsChecked = (tmpSelection != DependencyProperty.UnsetValue) && (tmpSelection.Equals(TextDecorations.Underline));

            // get font family value
            tmpSelection = rtbEditor.Selection.GetPropertyValue(Inline.FontFamilyProperty);

            // set font family combo to display family name from tmp selection
            cmbFontFamily.SelectedItem = tmpSelection;

            // get font size value
            double tmpFontSize = 0.0;
            // A selection with mixed sizes gives DependencyProperty.UnsetValue, whose text does
            // not parse, so the size box is cleared.
            tmpSelection = rtbEditor.Selection.GetPropertyValue(Inline.FontSizeProperty);

            // conver to string to double
            if (Double.TryParse(tmpSelection.ToString(), out tmpFontSize))
            {
                cmbFontSize.Text = tmpFontSize.ToString();
            }
            else
            {
                cmbFontSize.Text = "";
            }
        }
        // change font family
        private void cmbFontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbFontFamily.SelectedItem != null)
            {
                // change font family to combo selected item
                rtbEditor.Selection.ApplyPropertyValue(Inline.FontFamilyProperty, cmbFontFamily.SelectedItem);
            }
        }


        // change font size
        private void cmbFontSize_TextChanged(object sender, TextChangedEventArgs e)
        {
            // check if value is a number and if so, change the font size
            try
            {
                // Partly typed or empty text fails to parse and is ignored, leaving the
                // selection's size as it was.
                double size = double.Parse(cmbFontSize.Text);
                rtbEditor.Selection.ApplyPropertyValue(Inline.FontSizeProperty, size);
            }
            catch { }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            Print();
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            // The filter offers .txt files, but Open always reads them as a XAML package, so files
            // in other formats go to the error handler.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) { Open(dlg.FileName, rtbEditor); }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) { Save(dlg.FileName); }
        }

        private void rtbEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        void Save(string filename)
        {
            TextRange range = new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd);
            FileStream fStream = new FileStream(filename, FileMode.Create);
            // The whole document, formatting included, is written as a XAML package;
            // FileMode.Create overwrites an existing file.
            range.Save(fStream, DataFormats.XamlPackage);
            fStream.Close();
        }
        void Open(string filename, RichTextBox richTextBox)
        {
            // A file that does not exist is ignored without a message.
            if (File.Exists(filename))
            {
                Editing = true;
                TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                FileStream fStream = new FileStream(filename, FileMode.OpenOrCreate);
                try
                {
                    range.Load(fStream, DataFormats.XamlPackage);
                }
                catch (Exception ex)
                {
                    // A file in another format is reported instead of thrown.
                    BelroroUtils.ErrorHandler.ErrorHandle(ex);
                }
                finally
                {
                    fStream.Close();
                    Editing = false;
                }
            }
        }
        public void Print()
        {
            System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();
            pd.SelectedPagesEnabled = true;
            pd.UserPageRangeEnabled = true;
            if (pd.ShowDialog() == true)
            {
                // A clone is printed so that padding and column width changes stay off the editor
                // on screen; setting the column width to the printable width keeps the text in one
                // column across the page.
                RichTextBox rc = CloneRichTextBox();
                rc.Document.PagePadding = new Thickness(50);
                rc.Document.ColumnWidth = pd.PrintableAreaWidth;
                pd.PrintDocument(((IDocumentPaginatorSource)rc.Document).DocumentPaginator, "printing as paginator");
            }
        }
        public void PrintPDF()
        {
            System.Windows.Controls.PrintDialog pd = new System.Windows.Controls.PrintDialog();
            // No dialog is shown, so the print uses the default settings of a new PrintDialog.
            RichTextBox rc = CloneRichTextBox();
            rc.Document.PagePadding = new Thickness(40);
            rc.Document.ColumnWidth = pd.PrintableAreaWidth;
            pd.PrintDocument(((IDocumentPaginatorSource)rc.Document).DocumentPaginator, "printing as paginator");
        }
        public void Empty()
        {
            TextRange range = new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd);
            // Setting the range text to empty removes all content in one step.
            range.Text = "";//remove the data.
        }
        public bool IsEmpty()
        {
            TextRange range = new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd);
            return string.IsNullOrEmpty(range.Text);
        }
        public void HighlightText(TextPointer start, TextPointer end, Brush color)
        {
            TextRange range = new TextRange(start, end);
            range.ApplyPropertyValue(TextElement.ForegroundProperty, color);
        }
        void Replace(TextPointer first, TextPointer last, string replace)
        {
            TextRange range = new TextRange(first, last);
            range.Text = replace;
        }
        /// <summary>
        /// Compares s1 from idx1 with s2 from idx2 one character at a time, advancing both indexes.
        /// It returns -1 on a mismatch, 1 when all of s2 has matched with idx1 just past the match,
        /// and 0 when s1 ran out first. For example, with s1 "abcd", s2 "bc", idx1 1 and idx2 0, it
        /// returns 1 with idx1 3 and idx2 2. With s1 "xab", s2 "abc" and idx1 1, it returns 0 with
        /// idx2 2, carried into the next run.
        /// </summary>
        int CheckText(string s1, string s2, ref int idx1, ref int idx2)
        {
            while (idx1 < s1.Length)
            {
                if (s1[idx1] != s2[idx2])
                {
                    return -1;
                }
                idx2++;
                if (idx2 >= s2.Length)
                {
                    idx1++;
                    return 1; // found
                }
                idx1++;
            }
            // Steps back so idx1 is the last index of s1 rather than one past it, which
            // FindAndReplace relies on when locating where a split match began.
            idx1--;
            return 0; // not finished
        }
        public void HighlightText(string text)
        {
        }
        /// <summary>
        /// text must not be empty, since text[0] is read. len carries the count of matched
        /// characters across runs, and textFinded records that a match began in an earlier run and
        /// must be continued from the start of the next one.
        /// </summary>
        public void FindAndReplace(string text, Brush highlight, string replace = null)
        {
            int index = 0;
            int len = 0;
            bool textFinded = false;
            var matchEnd = rtbEditor.Document.ContentStart;
            var matchStart = rtbEditor.Document.ContentStart;

            var navigator = rtbEditor.Document.ContentStart;
            while (navigator != null)
            {
                // Only text runs are searched; element starts and ends are skipped by the move at
                // the end of the loop.
                if (navigator.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    var textRun = navigator.GetTextInRun(LogicalDirection.Forward);
                    if (!textFinded)
                    {
                        // The first occurrence of the first character after the navigator is
                        // tried; a mismatch tries again from the next character, a match goes on
                        // after its end.
                        index = textRun.IndexOf(text[0]);
                        if (index > -1)
                        {
                            var result = CheckText(textRun, text, ref index, ref len);
                            if (result == 0)
                            {
                                // not finished, search in next parts
                                textFinded = true;
                                // Here index is the last index of the run, so the match began len
                                // - 1 characters earlier. With run "xab" and text "abc", index 2
                                // and len 2 give offset 1, the "a".
                                matchStart = navigator.GetPositionAtOffset(index + 1 - len);
                            }
                            else if (result == 1)
                            {
                                // found, we don't need looking to next parts
                                len = 0;
                                textFinded = false;
                                // index is one past the match end, so subtracting the full text
                                // length gives its start. With run "abcd" and text "bc", index 3
                                // puts the match at offsets 1 to 3.
                                matchStart = navigator.GetPositionAtOffset(index - text.Length);
                                matchEnd = navigator.GetPositionAtOffset(index, LogicalDirection.Forward);

                                if (string.IsNullOrEmpty(replace))
                                {
                                    HighlightText(matchStart, matchEnd, highlight);
                                }
                                else
                                {
                                    Replace(matchStart, matchEnd, replace);
                                }
                                // The search continues after the coloured or replaced text, so a
                                // replacement containing the keyword is not matched again.
                                navigator = matchEnd;
                                continue;
                            }
                            else
                            {
                                // Mismatch: the search goes on from the character after this try's
                                // first one.
                                navigator = navigator.GetPositionAtOffset(index - len + 1);
                                len = 0;
                                continue;
                            }
                        }
                    }
                    else
                        // it can be finded in other text (length is more than one part)
                    {
                        // The continuation always compares from the first character of this run
                        // against the rest of text, using the len already matched.
                        index = 0;
                        var result = CheckText(textRun, text, ref index, ref len);
                        if (result == 1)
                        {
                            // found, we don't need looking to next parts
                            len = 0;
                            textFinded = false;
                            // matchStart was set in the run where the match began, so the range
                            // spans all runs the match crosses.
                            matchEnd = navigator.GetPositionAtOffset(index, LogicalDirection.Forward);
                            if (string.IsNullOrEmpty(replace))
                            {
                                HighlightText(matchStart, matchEnd, highlight);
                            }
                            else
                            {
                                Replace(matchStart, matchEnd, replace);
                            }
                            navigator = matchEnd;
                            continue;
                        }
                        else if (result == -1)
                        {
                            // Mismatch: the partial match is dropped and the search starts again
                            // after its first character.
                            navigator = matchStart.GetPositionAtOffset(1);
                            len = 0;
                            textFinded = false;
                            continue;
                        }
                    }
                }
                // Moving to the next context position steps over formatting boundaries into the
                // next run; reaching the document end stops the search.
                var nextPointer = navigator.GetNextContextPosition(LogicalDirection.Forward);
                if (nextPointer == null)
                {
                    break;
                }
                navigator = nextPointer;
            }
        }

        public string GetClone()
        {
            // GetClone and SetClone convert the document to a XAML string and back, so the content
            // can be kept and restored with its formatting.
            return XamlWriter.Save(rtbEditor.Document);
        }
        public FlowDocument GetFlowDocument()
        {
            return rtbEditor.Document;
        }
        public void SetClone(string clone)
        {
            var doc = new XmlDocument();
            // With no resolver, parsing the string does not fetch external resources such as DTDs.
            doc.XmlResolver = null;
            doc.LoadXml(clone);

            rtbEditor.Document = (FlowDocument)XamlReader.Load(new XmlNodeReader(doc));
        }
        RichTextBox CloneRichTextBox()
        {
            // The round trip through XAML builds a separate RichTextBox whose document can be
            // changed without affecting the editor.
            var richTextBoxXaml = XamlWriter.Save(rtbEditor);
            var doc = new XmlDocument();
            doc.LoadXml(richTextBoxXaml);
            return (RichTextBox)XamlReader.Load(new XmlNodeReader(doc));
        }
        void CheckKeywords()
        {
            if (!Editing)
            {
                Editing = true;
                TextRange range = new TextRange(rtbEditor.Document.ContentStart, rtbEditor.Document.ContentEnd);
                // All text is first set back to the normal colour, so words that no longer match,
                // or keywords that were removed, lose their highlight before the pass.
                range.ApplyPropertyValue(TextElement.ForegroundProperty, SystemColors.ControlTextBrush);
                if (!string.IsNullOrEmpty(range.Text))
                {
                    foreach (var key in keywords)
                    {
                        // Keywords run in list order, so text written by one replacement can be
                        // matched by a later keyword.
                        FindAndReplace(key.Keyword, HighlitColor, key.Replace);
                    }
                }
                Editing = false;
            }
        }
        public void SetKeywords(List<RichKeyword> keys, Brush highlight)
        {
            // The list is kept by reference, so later changes by the caller apply on the next
            // check.
            keywords = keys;
            HighlitColor = highlight;
            CheckKeywords();
        }
        public void SetDocumentProperty(TextRange range)
        {
            // The family currently selected in the combo box is applied to the given range, which
            // may lie outside this editor.
            range.ApplyPropertyValue(TextElement.FontFamilyProperty, cmbFontFamily.SelectedItem);
        }
    }
}
