/*
 * Shows rich text from an application resource in a window: the URI given to the constructor is
 * read on Loaded and its RTF replaces the text box content, and the button closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelleTec.UI
{
    /// <summary>
    /// Interaction logic for rtfDocumentViewer.xaml
    /// </summary>
    public partial class rtfDocumentViewer : Window
    {
        private Uri _rtfUri;
        public Uri RtfUri
        {
            get { return _rtfUri; }
            set { _rtfUri = value; }
        }

        private System.IO.Stream _rtfStream;
        public System.IO.Stream rtfStream
        {
            get { return _rtfStream; }
            set { _rtfStream = value; }
        }
        public rtfDocumentViewer()
        {
            InitializeComponent();
            this.RtfUri = null;
        }
        public rtfDocumentViewer( Uri uri)
        {
            InitializeComponent();
            this.RtfUri = uri;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // With the parameterless constructor RtfUri is null and the box keeps its XAML
            // content.
            if (RtfUri != null)
            {
                System.Windows.Resources.StreamResourceInfo info;
                info = Application.GetResourceStream(RtfUri);
                // Selecting all first makes the loaded RTF replace the whole document instead of
                // inserting at the caret; the using block then disposes the stream.
                richTextBox1.SelectAll();
                using (info.Stream)
                    richTextBox1.Selection.Load(info.Stream, DataFormats.Rtf);
            }


        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
